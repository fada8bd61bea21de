/*
 * Code-behind for a Grid whose child layout comes from XAML compiled at build time.
 */
using garbeRex.Patient.Business.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Sections.Investigations.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ParameterValueItemView : Grid
    {
        public ParameterValueItemView()
        {
            // Without this call, the children declared in XAML are never created and the grid
            // stays empty.
            InitializeComponent();
        }
    }
}
