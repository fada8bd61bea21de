/*
 * Backs the prescription detail page and holds the prescription passed in at construction. Its two
 * commands either open the phone dialer with the physician's number or push the PDF page for the
 * prescription's Id.
 */
using System;
using System.Threading.Tasks;
using garbeRex.Patient.Business.Models.Prescription;
using garbeRex.Patient.Business.Translations;
using garbeRex.Patient.Sections.Prescriptions.Views;
using garbeRex.Patient.Services;
using garbeRex.Patient.ViewModels;
using garbeRex.Shared.Commands;
using Xamarin.Essentials;
using Xamarin.Forms;
using PrescriptionModel = garbeRex.Patient.Business.Models.Prescription.Prescription;

namespace garbeRex.Patient.Sections.Prescriptions.ViewModels
{
    public class PrescriptionPageViewModel : ViewModelBase
    {
        #region Fields

        private PrescriptionModel _prescription;

        private TapCommand _callCommand;
        private TapCommand _navigateToPdfPageCommand;

        #endregion

        #region Properties

        public PrescriptionModel Prescription
        {
            get => _prescription;
            set
            {
                _prescription = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        #region Commands

        public TapCommand CallCommand => _callCommand ??= new TapCommand(async () => await Call(), 1000);
        private async Task Call()
        {
            try
            {
                // A blank or missing number does nothing and shows no message.
                if (!string.IsNullOrWhiteSpace(Prescription.PhysicianPhoneNo))
                {
                    PhoneDialer.Open(Prescription.PhysicianPhoneNo);
                }
            }
            catch (FeatureNotSupportedException e)
            {
                AppCenter.Current.LogException(e);
                await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.UnavailableFunctionality, TextResource.Close);
            }
            catch (Exception e)
            {
                AppCenter.Current.LogException(e);
            }
        }

        public TapCommand NavigateToPdfPageCommand => _navigateToPdfPageCommand ??= new TapCommand(async () => await NavigateToPdfPage(), 1000);
        /// <summary>
        /// Only the prescription's Id goes to the PDF page, not the model itself.
        /// </summary>
        private Task NavigateToPdfPage() => Shell.Current.Navigation.PushAsync(new PrescriptionPdfPage(Prescription.Id));

        #endregion

        #region Constructors

        /// <summary>
        /// Prescription must not be null, because both commands dereference it.
        /// </summary>
        public PrescriptionPageViewModel(PrescriptionModel prescription)
        {
            Prescription = prescription;
        }

        #endregion
    }
}
