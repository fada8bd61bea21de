/*
 * Code-behind for a Xamarin.Forms view whose layout comes from its XAML.
 */
using Xamarin.Forms;

namespace garbeRex.Patient.ContentViews.Account
{
	public partial class FilterView : ContentView
    {
        public FilterView()
        {
            // Builds the XAML-declared controls; omitting it leaves the view empty.
            InitializeComponent();
        }
    }
}
