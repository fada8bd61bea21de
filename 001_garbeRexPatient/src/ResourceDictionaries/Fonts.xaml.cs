/*
 * Resource dictionary compiled from its paired XAML; the constructor loads those entries.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.ResourceDictionaries
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Fonts : ResourceDictionary
    {
        public Fonts()
        {
            // Without this call, the entries declared in XAML never get added.
            InitializeComponent();
        }
    }
}
