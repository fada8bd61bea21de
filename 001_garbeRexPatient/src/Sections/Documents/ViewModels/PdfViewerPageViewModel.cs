/*
 * Loads one document's PDF bytes for display and offers printing and sharing. On navigation it
 * reads the file from app storage if present. Otherwise it downloads the file by ServerId, saves
 * it, updates the stored record, and then sets PdfStream. Setting PdfStream re-evaluates Share and
 * Print, which are enabled only once a stream exists. Both use the byte copy in _fileData rather
 * than the stream, and the stream is disposed with the view model.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Business.Repositories;
using garbeRex.Patient.Business.Translations;
using garbeRex.Patient.DependencyServices;
using garbeRex.Patient.Services;
using garbeRex.Shared.Commands;

namespace garbeRex.Patient.Sections.Documents.ViewModels
{
    public class PdfViewerPageViewModel : garbeRex.Patient.ViewModels.ViewModelBase
    {
        /// <summary>
        /// The caller's Document object is modified in place: FileName and SyncDate change after a
        /// download.
        /// </summary>
        private Document Document;
        /// <summary>
        /// Raw PDF bytes, null until loading succeeds.
        /// </summary>
        private byte[] _fileData;
        private string _pdfPath;
        
        public PdfViewerPageViewModel(Document document)
        {
            this.Document = document;
        }

        private Stream _pdfStream;
        public Stream PdfStream
        {
            get { return _pdfStream; }
            set
            {
                _pdfStream = value;
                RaisePropertyChanged(nameof(PdfStream));
                // The two commands' CanExecute depends on PdfStream, so the buttons are re-enabled
                // or disabled whenever it changes.
                ShareCommand.ChangeCanExecute();
                PrintCommand.ChangeCanExecute();
            }
        }
        
        public override async void OnNavigatedTo()
        {
            try
            {
                //1. check local folder
                if (File.Exists(Path.Combine(FileSystem.AppDataDirectory, Document.FileName)))
                {
                    _fileData = Storage.Read(Document.FileName);
                    PdfStream = new MemoryStream(_fileData);
                    return;
                }

                //2. check api
                if (Document.ServerId > 0)
                {
                    var response = await ApiService.Current.GetDocumentFile(Document.ServerId);
                    if (response.IsSuccessStatusCode)
                    {
                        _fileData = await response.Content.ReadAsByteArrayAsync();
                        var path = Storage.Save(Document.FileName, _fileData);

                        // Only the saved file name is stored, because the local check above
                        // combines it with AppDataDirectory.
                        Document.FileName = Path.GetFileName(path);
                        Document.SyncDate = DateTime.Now;
                        await DocumentsRepository.UpdateAsync(Document);

                        PdfStream = new MemoryStream(_fileData);
                    }
                    else
                    {
                        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.TokenExpiredMessage, TextResource.Close);
                            return;
                        }

                        AppCenter.Current.LogException(new Exception($"{response.StatusCode} {response.ReasonPhrase}")
                        {
                            Source = "PdfViewerPage - OnNavigatedTo; documentId=" + Document.ServerId
                        });

                        await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.ServerError, TextResource.Close);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged without an alert, and the page stays without a PDF.
                AppCenter.Current.LogException(ex);
            }
        }

        public override void OnDisposed()
        {
            PdfStream?.Dispose();
        }
        
        private TapCommand _printCommand;
        public TapCommand PrintCommand
        {
            get
            {
                return _printCommand
                   ?? (_printCommand = new TapCommand(() => Print(), () => PdfStream != null, 1000));
            }
        }
        /// <summary>
        /// Prints through the platform's IPrintService, resolved at call time. It does nothing when
        /// no bytes were loaded.
        /// </summary>
        private void Print()
        {
            try
            {
                if (_fileData != null)
                {
                    DependencyService.Get<IPrintService>().PrintPdf(_fileData);
                }
            }
            catch (Exception ex)
            {
                AppCenter.Current.LogException(ex);
            }

        }

        private TapCommand _shareCommand;
        public TapCommand ShareCommand
        {
            get
            {
                return _shareCommand
                   ?? (_shareCommand = new TapCommand(async () => await Share(), () => PdfStream != null, 1000));
            }
        }
        /// <summary>
        /// Writes the bytes to a temp-folder file and shares that file. A null path from
        /// SaveInTempFolder skips sharing, and _pdfPath is overwritten on each share.
        /// </summary>
        private async Task Share()
        {
            try
            {
                _pdfPath = Storage.SaveInTempFolder(Document.FileName, _fileData);
                if (_pdfPath != null)
                {
                    await Xamarin.Essentials.Share.RequestAsync(new ShareFileRequest("garbeRex", new ShareFile(_pdfPath)));
                }
            }
            catch (Exception ex)
            {
                AppCenter.Current.LogException(ex);
            }
        }
    }
}
