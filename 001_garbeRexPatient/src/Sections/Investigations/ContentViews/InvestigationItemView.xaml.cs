/*
 * Code-behind for a Xamarin.Forms view whose layout is defined in XAML.
 */
using Xamarin.Forms;

namespace garbeRex.Patient.Sections.Investigations.ContentViews
{
    public partial class InvestigationItemView : ContentView
    {
        /// <summary>
        /// InitializeComponent builds the XAML-declared content; without it the view renders empty.
        /// </summary>
        public InvestigationItemView() => InitializeComponent();
    }
}
