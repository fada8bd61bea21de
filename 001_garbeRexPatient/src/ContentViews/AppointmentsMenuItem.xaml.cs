/*
 * Code-behind for a XAML-defined menu item view, compiled ahead of time, whose constructor only
 * loads its markup.
 */
using garbeRex.Patient.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppointmentsMenuItem
    {
        #region Constructors
        public AppointmentsMenuItem()
        {
            // Builds the elements declared in the paired XAML file, so named elements are null
            // until this runs.
            InitializeComponent();
        }
        #endregion
    }
}
