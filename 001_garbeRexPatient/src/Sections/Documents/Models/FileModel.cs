/*
 * Bindable description of a picked file. Setting Name, Description or ImageSource raises
 * PropertyChanged so that bound views refresh. Data holds the raw bytes and raises no
 * notification. IsPdf is recomputed from Name on every read and has no notification of its own.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using garbeRex.Patient.ViewModels;
using garbeRex.Patient.Utils;

namespace garbeRex.Patient.Sections.Documents.Models
{
    public class FileModel : INotifyPropertyChanged
    {
        private ImageSource _source;
        private string _name;
        private string _description;

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged();
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                RaisePropertyChanged();
            }
        }

        public ImageSource ImageSource
        {
            get { return _source; }
            set
            {
                _source = value;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// Plain auto-property: replacing the bytes does not notify bindings.
        /// </summary>
        public byte[] Data { get; set; }
        public bool IsPdf => this.Name.IsPdf();

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling setter's property name, so the setters pass no
        /// argument.
        /// </summary>
        protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
