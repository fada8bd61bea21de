using System.ComponentModel;

namespace garbeRex.Patient.Models
{
    /// <summary>
    /// A stored patient in the settings list; IsSelected marks the one to switch to.
    /// </summary>
    public class SelectablePatient : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public Business.Models.Patient Patient { get; set; }

        public string FullName { get; set; }

        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
            }
        }
    }
}
