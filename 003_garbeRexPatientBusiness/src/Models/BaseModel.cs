/*
 * Gives models an Id and change notification; subclass setters call RaisePropertyChanged, which
 * does nothing while no handler is subscribed.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace garbeRex.Patient.Business.Models
{
    public class BaseModel : INotifyPropertyChanged
    {
        public long Id { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
