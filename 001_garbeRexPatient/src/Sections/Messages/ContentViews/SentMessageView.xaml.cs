/*
 * Code-behind for a Xamarin.Forms view whose layout comes from build-time compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Sections.Messages.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SentMessageView : ContentView
    {
        public SentMessageView()
        {
            // Builds the view's child elements from that markup.
            InitializeComponent();
        }
    }
}
