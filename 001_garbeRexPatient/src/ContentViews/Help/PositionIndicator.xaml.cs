/*
 * Code-behind for a Grid whose content is defined in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.ContentViews.Help
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PositionIndicator : Grid
    {
        public PositionIndicator()
        {
            // Loads the paired XAML's elements; without this call the grid stays empty.
            InitializeComponent();
        }
    }
}
