/*
 * Shows one prescription and, while the page is attached to a parent and the device reports
 * animations enabled, pulses the QR image button in a background loop that a shared flag starts
 * and stops.
 */
using System.Threading.Tasks;
using garbeRex.Patient.Business.Models.Prescription;
using garbeRex.Patient.DependencyServices;
using garbeRex.Patient.Sections.Prescriptions.ViewModels;
using Xamarin.Forms;

namespace garbeRex.Patient.Sections.Prescriptions.Views
{
    public partial class PrescriptionPage : ContentPage
    {
        /// <summary>
        /// The loop checks this flag before each pulse, so clearing it ends the loop only after the
        /// current pulse finishes.
        /// </summary>
        private bool _isQrButtonAnimationRunning;

        public PrescriptionPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        public PrescriptionPage(Prescription prescription) : this()
        {
            BindingContext = new PrescriptionPageViewModel(prescription);
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // A null parent means the page was detached, so the running loop is told to stop.
            if (Parent == null)
            {
                _isQrButtonAnimationRunning = false;
                return;
            }

            if (DependencyService.Get<IAnimationsChecker>().AreAnimationsEnabled)
            {
                _isQrButtonAnimationRunning = true;
                RunAnimation();
            }
        }

        private void RunAnimation()
        {
            Task.Run(async () =>
            {
                // Each pass shrinks the button to 0.8 and back to 1 over 400 ms each, making one
                // pulse 800 ms.
                while (_isQrButtonAnimationRunning)
                {
                    await ImageButtonQr.ScaleTo(0.8, 400);
                    await ImageButtonQr.ScaleTo(1, 400);
                }
            });
        }
    }
}
