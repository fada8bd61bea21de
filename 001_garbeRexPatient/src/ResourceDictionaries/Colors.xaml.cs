/*
 * Code-behind for a build-time-compiled XAML resource dictionary.
 */
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.ResourceDictionaries {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Colors : global::Xamarin.Forms.ResourceDictionary {
        public Colors() {
            // Loads the resources declared in the matching XAML.
            this.InitializeComponent();
        }
    }
}
