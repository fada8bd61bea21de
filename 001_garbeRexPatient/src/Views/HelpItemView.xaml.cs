using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Views
{
    /// <summary>
    /// One slide of the help tour, bound to a HelpItem; its layout is HelpItemView.xaml.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpItemView : ContentView
    {
        public HelpItemView()
        {
            InitializeComponent();
        }
    }
}
