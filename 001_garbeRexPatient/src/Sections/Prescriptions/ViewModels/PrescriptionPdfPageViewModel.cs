/*
 * Downloads one prescription's PDF on navigation and exposes it as a stream for the viewer, along
 * with print and share commands. OnNavigatedTo sets the screen brightness, fetches the file as a
 * base64 string inside JSON, keeps the decoded bytes in _fileData and wraps them in PdfStream.
 * Print and Share stay disabled until PdfStream is set, then work from _fileData, and Share also
 * writes a temp file whose path it records. OnDisposed resets brightness, disposes the stream,
 * deletes the temp file if one was written and drops the bytes.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using garbeRex.Patient.Business.Translations;
using garbeRex.Patient.DependencyServices;
using garbeRex.Patient.Services;
using garbeRex.Patient.ViewModels;
using garbeRex.Shared.Commands;
using garbeRex.Shared.Utils;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace garbeRex.Patient.Sections.Prescriptions.ViewModels
{
    public class PrescriptionPdfPageViewModel : ViewModelBase
    {
        #region Fields

        private readonly long _prescriptionId;
        /// <summary>
        /// Set only by Share. A non-null value tells OnDisposed there is a temp file to delete.
        /// </summary>
        private string _pdfPath;
        private const string FILE_NAME = "prescription.pdf";
        /// <summary>
        /// The decoded PDF bytes, used by PdfStream, Print and Share.
        /// </summary>
        private byte[] _fileData;

        private Stream _pdfStream;
        private bool _isBusy;

        private TapCommand _printCommand;
        private TapCommand _shareCommand;

        #endregion

        #region Properties

        public Stream PdfStream
        {
            get => _pdfStream;
            set
            {
                _pdfStream = value;
                RaisePropertyChanged();
            }
        }
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        #region Page Events

        public override async void OnNavigatedTo()
        {
            try
            {
                IsBusy = true;
                await Task.Delay(500);
                // Brightness is set before the network check, so it stays changed on every path
                // until OnDisposed resets it.
                DependencyService.Get<IBrightness>().SetBrightness(100);

                // Returning here still runs the finally block, which clears IsBusy.
                if (!await CheckNetworkConnection())
                    return;

                using HttpResponseMessage response = await ApiService.Current.GetPrescriptionFile(_prescriptionId);
                if (response.IsSuccessStatusCode)
                {
                    string jsonStr = await response.Content.ReadAsStringAsync();
                    // The body is a JSON string whose value is the base64 file content.
                    string base64 = await JsonUtils.DeserializeAsync<string>(jsonStr);

                    // Invalid base64 throws FormatException, which lands in the catch below and
                    // shows a server error.
                    _fileData = Convert.FromBase64String(base64);
                    PdfStream = new MemoryStream(_fileData);

                    // Both commands' can-execute checks test PdfStream, so they must be re-queried
                    // now that it is set.
                    ShareCommand.ChangeCanExecute();
                    PrintCommand.ChangeCanExecute();
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    await Shell.Current.DisplayAlert(string.Empty, TextResource.TokenExpiredMessage, TextResource.Close);
                }
                else
                {
                    // Logs the status, the reason and the request URI with the prescription id
                    // appended.
                    AppCenter.Current.LogException(new Exception($"{response.StatusCode}, {response.ReasonPhrase}, {response.RequestMessage.RequestUri.OriginalString}/{_prescriptionId}") { Source = "Prescriptions - Pdf" });
                    await Shell.Current.DisplayAlert(string.Empty, TextResource.ServerError, TextResource.Close);
                }
            }
            catch (Exception exception)
            {
                AppCenter.Current.LogException(exception);
                await Shell.Current.DisplayAlert(string.Empty, TextResource.ServerError, TextResource.Close);
            }
            finally
            {
                IsBusy = false;
            }
        }
        public override void OnDisposed()
        {
            try
            {
                DependencyService.Get<IBrightness>().ResetBrightness();
                PdfStream?.Dispose();
                if (_pdfPath != null)
                {
                    // Deletes by FILE_NAME rather than by _pdfPath.
                    Storage.Delete(FILE_NAME);
                }

                _fileData = null;
            }
            catch (Exception e)
            {
                AppCenter.Current.LogException(e);
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Prints from _fileData, which is set together with PdfStream.
        /// </summary>
        public TapCommand PrintCommand => _printCommand ??= new TapCommand(Print, () => PdfStream != null, 1000);
        private void Print()
        {
            try
            {
                DependencyService.Get<IPrintService>().PrintPdf(_fileData);
            }
            catch (Exception e)
            {
                AppCenter.Current.LogException(e);
            }
        }

        public TapCommand ShareCommand => _shareCommand ??= new TapCommand(async () => await Share(), () => PdfStream != null, 1000);
        private async Task Share()
        {
            try
            {
                // Each share rewrites the same file name, and if saving returns null nothing is
                // shared.
                _pdfPath = Storage.SaveInTempFolder(FILE_NAME, _fileData);
                if (_pdfPath != null)
                {
                    await Xamarin.Essentials.Share.RequestAsync(new ShareFileRequest("garbeRex", new ShareFile(_pdfPath)));
                }
            }
            catch (Exception e)
            {
                AppCenter.Current.LogException(e);
            }
        }

        #endregion

        #region Constructors

        public PrescriptionPdfPageViewModel(long prescriptionId)
        {
            _prescriptionId = prescriptionId;
        }

        #endregion
    }
}
