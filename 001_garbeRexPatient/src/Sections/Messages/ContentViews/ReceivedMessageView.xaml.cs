/*
 * Code-behind for a Xamarin.Forms view whose XAML layout is compiled at build time.
 */
using garbeRex.Patient.Sections.Messages.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Sections.Messages.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceivedMessageView : ContentView
    {
        /// <summary>
        /// InitializeComponent loads the XAML-declared content; without it the view shows nothing.
        /// </summary>
        public ReceivedMessageView() => InitializeComponent();
    }
}
