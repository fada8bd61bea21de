/*
 * Shows a stored document's file as an image. It loads the file from local app data or, failing
 * that, downloads it from the server and caches it locally. The raw bytes are kept for printing
 * and sharing, while ImageSource drives the view. Setting ImageSource re-evaluates both commands,
 * whose CanExecute requires it to be non-null.
 */
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Business.Repositories;
using garbeRex.Patient.Business.Translations;
using garbeRex.Patient.DependencyServices;
using garbeRex.Patient.Services;
using garbeRex.Patient.ViewModels;
using garbeRex.Shared.Commands;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace garbeRex.Patient.Sections.Documents.ViewModels {
    public class ImageViewerPageViewModel : ViewModelBase {
        #region Proprietati sincronizate cu pagina
        Document Document;

        /// <summary>
        /// The raw file bytes, filled by OnNavigatedTo and used by both Print and Share.
        /// </summary>
        private byte[] _fileData;

        /// <summary>
        /// The path of the temporary copy written by the most recent Share call.
        /// </summary>
        private string _imagePath;

        private ImageSource _imageSource;
        public ImageSource ImageSource {
            get => _imageSource;
            set {
                _imageSource = value;
                RaisePropertyChanged("ImageSource");
                ShareCommand.ChangeCanExecute();
                PrintCommand.ChangeCanExecute();
            }
        }
        #endregion

        #region Constructori

        public ImageViewerPageViewModel(Document document) {
            Document = document;
        }
        #endregion

        #region Navigation
        /// <summary>
        /// A local copy is used first. A download is attempted only when no local file exists and
        /// ServerId is positive. When neither applies, ImageSource stays null and printing and
        /// sharing remain disabled.
        /// </summary>
        public override async void OnNavigatedTo() {
            try {
                string filePath = Path.Combine(FileSystem.AppDataDirectory, Document.FileName);
                if (File.Exists(filePath)) {
                    _fileData = Storage.Read(Document.FileName);
                    ImageSource = ImageSource.FromFile(filePath);
                } else {
                    if (Document.ServerId > 0) {
                        var response = await ApiService.Current.GetDocumentFile(Document.ServerId);
                        if (response.IsSuccessStatusCode) {
                            _fileData = await response.Content.ReadAsByteArrayAsync();
                            // Storage.Save returns the path actually written, so FileName is taken
                            // from it, and the record is updated with a new SyncDate.
                            string path = Storage.Save(Document.FileName, _fileData);
                            Document.FileName = Path.GetFileName(path);
                            Document.SyncDate = DateTime.Now;
                            await DocumentsRepository.UpdateAsync(Document);

                            ImageSource = ImageSource.FromFile(path);
                        } else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized) {
                            await Shell.Current.DisplayAlert(
                                TextResource.Warning,
                                TextResource.TokenExpiredMessage,
                                TextResource.Close);
                        } else {
                            AppCenter.Current.LogException(new Exception($"{response.StatusCode} {response.ReasonPhrase}") {
                                Source = $"ImageViewerPageViewModel - OnNavigatedTo; documentId={Document.ServerId}"
                            });
                            await Shell.Current.DisplayAlert(
                                TextResource.Warning,
                                TextResource.ServerError,
                                TextResource.Close);
                        }
                    }
                }
            } catch (Exception ex) {
                AppCenter.Current.LogException(ex);
            }
        }
        #endregion

        #region Comenzi
        private TapCommand _printCommand;
        public TapCommand PrintCommand => _printCommand ?? (_printCommand = new TapCommand(Print, () => { return ImageSource != null; }, 1000));
        /// <summary>
        /// Sends the in-memory bytes to the IPrintService resolved from DependencyService; failures
        /// are only logged.
        /// </summary>
        private void Print() {
            try {
                var print = DependencyService.Get<IPrintService>();
                print.PrintImage(_fileData);
            } catch (Exception ex) {
                AppCenter.Current.LogException(ex);
            }
        }

        private TapCommand _shareCommand;
        public TapCommand ShareCommand => _shareCommand ?? (_shareCommand = new TapCommand(async () => { await Share(); }, () => { return ImageSource != null; }, 1000));
        private async Task Share() {
            try {
                // Writes the bytes to a temporary file because the share request needs a path.
                // Nothing is shared if SaveInTempFolder returns null.
                _imagePath = Storage.SaveInTempFolder(Document.FileName, _fileData);
                if (_imagePath != null) {
                    await Xamarin.Essentials.Share.RequestAsync(new ShareFileRequest("garbeRex", new ShareFile(_imagePath)));
                }
            } catch (Exception ex) {
                AppCenter.Current.LogException(ex);
            }
        }
        #endregion Comenzi
    }
}
