/*
 * Resource dictionary filled from its paired XAML, which is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace garbeRex.Patient.ResourceDictionaries
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Icons : ResourceDictionary
    {
        public Icons()
        {
            // Without this call the dictionary holds none of the XAML-defined resources.
            InitializeComponent();
        }
    }
}
