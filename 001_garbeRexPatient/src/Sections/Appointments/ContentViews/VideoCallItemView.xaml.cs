/*
 * Code-behind for a Xamarin.Forms content view whose layout is declared in XAML, compiled at build
 * time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Sections.Appointments.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VideoCallItemView : ContentView
    {
        public VideoCallItemView ()
        {
            // Builds the elements declared in the XAML, so named elements are null until this
            // runs.
            InitializeComponent ();
        }
    }
}
