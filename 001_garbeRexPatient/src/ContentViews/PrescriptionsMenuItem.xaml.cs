using garbeRex.Patient.Controls;
using garbeRex.Patient.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.ContentViews
{
    /// <summary>
    /// Prescriptions garbeRex menu item extended frame control that implements gradient by GradientEffect effect
    /// </summary>
    public partial class PrescriptionsMenuItem : ExtendedFrame
    {
        /// <summary>
        /// Prescriptions garbeRex menu item constructor
        /// </summary>
        public PrescriptionsMenuItem()
        {
            // Loads the XAML tree; the tap command, gradient and new-prescription badge all bind
            // to a MainPageViewModel set as BindingContext.
            InitializeComponent();
        }
    }
}
