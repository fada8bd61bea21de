/*
 * Code-behind for a build-time-compiled XAML resource dictionary whose entries load when it is
 * constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.ResourceDictionaries
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class GradientBrushes : ResourceDictionary
    {
        public GradientBrushes()
        {
            // Without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
