/*
 * Specialities grouped under a code, with a selectable flag for bound views. It implements
 * INotifyPropertyChanged itself rather than deriving from BaseModel; IsSelected raises a
 * notification only when the value actually changes, and CallerMemberName supplies the property
 * name.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace garbeRex.Patient.Business.Models
{
    public class GroupedSpecialities : INotifyPropertyChanged
    {
        public string Code { get; set; }
        public List<Speciality> Specialities { get; set; }

        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;

            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    RaisePropertyChanged();
                }

            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
