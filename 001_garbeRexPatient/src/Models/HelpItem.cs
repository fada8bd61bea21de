using System.ComponentModel;
using Xamarin.Forms;

namespace garbeRex.Patient.Models
{
    /// <summary>
    /// One slide of the help tour; Position is its index in the tour.
    /// </summary>
    public class HelpItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public int Position { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        private HtmlWebViewSource _source;
        public HtmlWebViewSource Source
        {
            get => _source;
            set
            {
                _source = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Source)));
            }
        }

        /// <summary>
        /// Hands the web view a new source with the same page, so the slide's animation starts
        /// again.
        /// </summary>
        public void ReloadSource()
        {
            Source = new HtmlWebViewSource { Html = Source.Html };
        }
    }
}
