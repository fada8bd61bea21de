/*
 * Drives a page for writing a message to a physician, where the recipient either arrives as a
 * navigation parameter or is picked from a list fetched from the API. A filter text narrows that
 * list by name prefix. The subject, content, recipient and attachment setters each re-evaluate
 * whether sending is allowed. Sending stores the message locally once, posts it, and then uploads
 * any attached file linked to the server id that the post returned. The page closes only after
 * every needed upload succeeds, and the server ids written back to the stored message let a retry
 * skip whatever already reached the server.
 */
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Business.Repositories;
using garbeRex.Patient.Business.Translations;
using garbeRex.Patient.DependencyServices;
using garbeRex.Patient.Models;
using garbeRex.Patient.Sections.Documents.Models;
using garbeRex.Patient.Services;
using garbeRex.Patient.ViewModels;
using garbeRex.Patient.Views;
using garbeRex.Shared.Commands;
using garbeRex.Shared.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace garbeRex.Patient.Sections.Messages.ViewModels {

    public class AddMessagePageViewModel : ViewModelBase {

        /// <summary>
        /// Holds the full list from the last successful load; FilterText narrows it into
        /// Physicians, and an empty filter restores it.
        /// </summary>
        private List<Physician> _allPhysicians;
        /// <summary>
        /// Built and stored locally on the first send tap, then reused on every later tap, so edits
        /// to subject, content or recipient made after that tap do not change it.
        /// </summary>
        private Message _message;

        private bool _isBusy;
        private bool _filterVisible;
        private string _filterText;
        private Physician _selectedPhysician;
        private List<Physician> _physicians;
        private string _subject;
        private string _content;
        private FileModel _attachment;

        private TapCommand _showFilterCommand;
        private TapCommand _closeFilterCommand;
        private TapCommand _addAttachmentCommand;
        private TapCommand _sendCommand;

        public bool IsBusy {
            get { return _isBusy; }
            set {
                _isBusy = value;
                RaisePropertyChanged(nameof(IsBusy));
            }
        }

        public bool FilterVisible {
            get { return _filterVisible; }
            set {
                _filterVisible = value;
                RaisePropertyChanged(nameof(FilterVisible));
            }
        }

        /// <summary>
        /// Matching is a case-insensitive prefix test on FullName: a filter of "ma" keeps a
        /// physician whose FullName starts with "Ma" but not one with "ma" only in the middle. A
        /// null or blank filter shows the full list again, and a non-blank filter set before any
        /// load leaves Physicians as it is.
        /// </summary>
        public string FilterText {
            get {
                return _filterText;
            }
            set {
                _filterText = value;
                RaisePropertyChanged(nameof(FilterText));
                if(!string.IsNullOrWhiteSpace(_filterText)) {
                    if(_allPhysicians != null) {
                        Physicians = _allPhysicians.Where(c => c.FullName.ToLower().StartsWith(_filterText.ToLower())).ToList();
                    }
                } else {
                    Physicians = _allPhysicians;
                }
            }
        }

        /// <summary>
        /// Choosing a recipient also hides the filter panel and clears the filter, which through
        /// the FilterText setter restores the full list.
        /// </summary>
        public Physician SelectedPhysician {
            get { return _selectedPhysician; }
            set {
                _selectedPhysician = value;
                RaisePropertyChanged(nameof(SelectedPhysician));
                FilterText = null;
                FilterVisible = false;
                SendCommand.ChangeCanExecute();
            }
        }

        public List<Physician> Physicians {
            get { return _physicians; }
            set {
                _physicians = value;
                RaisePropertyChanged(nameof(Physicians));
            }
        }

        public string Subject {
            get { return _subject; }
            set {
                _subject = value;
                RaisePropertyChanged(nameof(Subject));
                SendCommand.ChangeCanExecute();
            }
        }

        public string Content {
            get { return _content; }
            set {
                _content = value;
                RaisePropertyChanged(nameof(Content));
                SendCommand.ChangeCanExecute();
            }
        }

        public FileModel Attachment {
            get { return _attachment; }
            set {
                _attachment = value;
                RaisePropertyChanged(nameof(Attachment));
                SendCommand.ChangeCanExecute();
            }
        }

        public override async void OnNavigatedTo(NavigationParameters parameters) {
            // The page sends this on every appearance, also when it returns from the file picker;
            // a recipient already chosen is kept.
            if(parameters.ContainsKey("physician") && SelectedPhysician == null) {
                SelectedPhysician = (Physician)parameters["physician"];
                // A null physician value means no recipient was fixed in advance, so the list is
                // fetched for the user to choose from; a missing key loads nothing.
                if(SelectedPhysician == null) {
                    await LoadPhysicians();
                }
            }
        }

        /// <summary>
        /// Fetches the physicians the patient may message and preselects the first. Without a token
        /// it offers the login page and stops, and without network it stops after
        /// CheckNetworkConnection. An expired token and other HTTP errors each show an alert, but
        /// only the other errors are logged. Any exception is logged and reported as a server
        /// error.
        /// </summary>
        public async Task LoadPhysicians() {
            try {
                if(App.Token == null) {
                    // DisplayAlert returns true when the user taps the Authentication button,
                    // which is the accept button of this alert.
                    if(await Shell.Current.DisplayAlert(TextResource.UnavailableFunctionality, TextResource.NotLoggedInMessages, TextResource.Authentication, TextResource.Close)) {
                        await Shell.Current.Navigation.PushAsync(new LoginPage());
                    }
                    return;
                }
                if(!await CheckNetworkConnection()) {
                    return;
                }

                var response = await ApiService.Current.GetPhysiciansForMessage();
                if(response.IsSuccessStatusCode) {
                    _allPhysicians = await JsonUtils.DeserializeAsync<List<Physician>>(await response.Content.ReadAsStringAsync());
                    Physicians = _allPhysicians;
                    // Selecting through the setter also resets the filter and refreshes
                    // SendCommand; an empty list leaves no recipient, so sending stays disabled.
                    if(_allPhysicians.Count > 0) {
                        SelectedPhysician = Physicians.First();
                    }
                }
                else if(response.StatusCode == System.Net.HttpStatusCode.Unauthorized) {
                    await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.TokenExpiredMessage, TextResource.Close);
                }
                else {
                    AppCenter.Current.LogException(new Exception($"{response.StatusCode} {response.ReasonPhrase}") { Source = "Physicians - LoadPhysicians" });
                    await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.ServerError, TextResource.Close);
                }
                // Runs after each handled response, whether success, expired token or other error,
                // so the send button reflects the outcome.
                SendCommand.ChangeCanExecute();
            }
            catch(Exception ex) {
                AppCenter.Current.LogException(ex);
                await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.ServerError, TextResource.Close);
            }
        }

        public TapCommand ShowFilterCommand {
            get {
                if(_showFilterCommand == null) {
                    _showFilterCommand = new TapCommand(() => {
                        // The filter opens only once Physicians holds a list.
                        if(Physicians != null) {
                            FilterVisible = true;
                        }
                    });
                }
                return _showFilterCommand;
            }
        }

        public TapCommand CloseFilterCommand {
            get {
                if(_closeFilterCommand == null) {
                    _closeFilterCommand = new TapCommand(() => {
                        FilterVisible = false;
                        // Clearing the text restores the full list through the FilterText setter.
                        FilterText = null;
                    });
                }
                return _closeFilterCommand;
            }
        }

        public TapCommand AddAttachmentCommand {
            get {
                if(_addAttachmentCommand == null) {
                    _addAttachmentCommand = new TapCommand(async () => { await AddAttachment(); });
                }
                return _addAttachmentCommand;
            }
        }

        /// <summary>
        /// Lets the user pick one image or PDF file and keeps it as the pending Attachment along
        /// with a preview. It stops silently if storage permission is not granted. Any exception is
        /// only logged, and the previous attachment stays in place.
        /// </summary>
        private async Task AddAttachment() {
            try {
                if(!await Shell.IsStoragePermissionGranted(Shell.Current)) {
                    return;
                }

                ICrossFilePicker crossFilePicker = CrossFilePicker.Current;
                List<CrossFilePickerFileType> crossFilePickerFileTypes = new List<CrossFilePickerFileType>();
                crossFilePickerFileTypes.Add(CrossFilePickerFileType.Image);
                crossFilePickerFileTypes.Add(CrossFilePickerFileType.Pdf);
                var file = await crossFilePicker.PickFile(crossFilePickerFileTypes);
                // A cancelled picker returns null, which removes any attachment chosen before.
                if(file == null) {
                    Attachment = null;
                    return;
                }

                // A file of the wrong type or size is rejected with an alert, and the previous
                // attachment stays.
                if(!Storage.IsValidFileType(file.FileName)) {
                    await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.AllowedMimeTypesWarning, TextResource.Close);
                    return;
                }

                if(!Storage.IsValidFileSize(file.FileData)) {
                    await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.AllowedFileSizeWarning, TextResource.Close);
                    return;
                }

                FileModel fileModel = new FileModel();
                fileModel.Name = file.FileName;
                fileModel.Data = file.FileData;
                // PDFs get a fixed icon. Images preview from their own bytes, and the factory
                // opens a new stream over that data each time the image source asks for one.
                if(fileModel.IsPdf) {
                    fileModel.ImageSource = ImageSource.FromFile("pdf.png");
                }
                else {
                    fileModel.ImageSource = ImageSource.FromStream(() => { return new MemoryStream(fileModel.Data); });
                }
                Attachment = fileModel;
            }
            catch(Exception ex) {
                AppCenter.Current.LogException(ex);
            }
        }

        public TapCommand SendCommand {
            get {
                if(_sendCommand == null) {
                    // CanSend is the execute guard; the setters and LoadPhysicians call
                    // ChangeCanExecute so the view asks it again.
                    _sendCommand = new TapCommand(async () => { await Send(); }, CanSend);
                }
                return _sendCommand;
            }
        }

        /// <summary>
        /// The login and network checks run before the busy flag is tested, so their alerts can
        /// appear even while an earlier send is still running.
        /// </summary>
        private async Task Send() {
            if(App.Token == null) {
                if(await Shell.Current.DisplayAlert(TextResource.UnavailableFunctionality, TextResource.NotLoggedInMessages, TextResource.Authentication, TextResource.Close)) {
                    await Shell.Current.Navigation.PushAsync(new LoginPage());
                }
                return;
            }

            if(!await CheckNetworkConnection()) {
                return;
            }

            // Stops a second tap from starting a parallel send while the first is still awaiting
            // the network.
            if(IsBusy) {
                return;
            }
            IsBusy = true;

            // On a retry after the message post succeeded but the attachment upload failed,
            // _message is already set and its ServerId is nonzero. The second tap therefore skips
            // both the local save and the message post, and uploads only the attachment again.
            if(_message == null) {
                _message = new Message();
                _message.Subject = Subject;
                _message.Content = Content;
                _message.Physician = SelectedPhysician;
                _message.Date = DateTime.Now;

                if(Attachment != null) {
                    if(_message.Attachment == null) {
                        _message.Attachment = new MessageAttachment();
                    }
                    // The file is copied into app storage and only its file name is kept on the
                    // message; if Save returns null, the attachment record is left without a name.
                    var filePath = Storage.Save(Attachment.Name, Attachment.Data);
                    if(filePath != null) {
                        _message.Attachment.FileNameWithExtension = Path.GetFileName(filePath);
                    }
                }
                
                // The message is stored before any upload, so it stays on the device even when
                // every post fails.
                await MessagesRepository.SaveAsync(_message, App.Patient.Id);
            }

            try {
                // The page is popped only when every needed upload succeeds; otherwise it stays
                // open so the user can tap send again, which sends what the server still lacks of
                // the same stored message.
                if(_message.ServerId != 0 || await SendMessageToApi(_message)) {
                    if(Attachment != null) {
                        if(await SendAttachmentToApi(_message)) {
                            await Shell.Current.Navigation.PopAsync();
                        }
                    }
                    else {
                        await Shell.Current.Navigation.PopAsync();
                    }
                }
            }
            catch(Exception ex) {
                AppCenter.Current.LogException(ex);
                await Shell.Current.DisplayAlert("", TextResource.ServerError, TextResource.Close);
            }
            finally {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Sending requires a chosen recipient and a subject and content that each contain
        /// non-whitespace text; the attachment is optional. For example, a subject made only of
        /// spaces keeps sending disabled.
        /// </summary>
        private bool CanSend() {
            if(SelectedPhysician != null && !string.IsNullOrWhiteSpace(Subject) && !string.IsNullOrWhiteSpace(Content)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Posts the message and, on success, records the server's id and a sync time in the stored
        /// row. It returns false after showing an alert for an expired token or for another HTTP
        /// error, and only the other errors are also logged.
        /// </summary>
        private async Task<bool> SendMessageToApi(Message message) {
            var idMessage = message.Id;
            // The server must receive Id 0 and the server-side patient id; the local Id is put
            // back and PatientId returns to the local patient id once the post is done, whatever
            // its result, so the stored row keeps its local keys.
            message.Id = 0;
            message.PatientId = App.Patient.ServerId;
            System.Net.Http.HttpResponseMessage response;
            try {
                response = await ApiService.Current.PostMessage(message);
            }
            finally {
                message.Id = idMessage;
                message.PatientId = App.Patient.Id;
            }
            if(response.IsSuccessStatusCode) {
                var createdMessage = await JsonUtils.DeserializeAsync<Message>(await response.Content.ReadAsStringAsync());
                // The created message comes back with the server's id in its Id field; it is kept
                // as ServerId so the local Id is not overwritten.
                message.ServerId = createdMessage.Id;
                message.SyncDate = DateTime.Now;
                await MessagesRepository.UpdateAsync(message);
                return true;
            }
            else if(response.StatusCode == System.Net.HttpStatusCode.Unauthorized) {
                await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.TokenExpiredMessage, TextResource.Close);
                return false;
            }
            else {
                AppCenter.Current.LogException(new Exception($"{response.StatusCode} {response.ReasonPhrase}") { Source = "Messages - SendMessageToApi" });
                await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.ServerError, TextResource.Close);
                return false;
            }
        }

        /// <summary>
        /// Uploads the pending attachment bytes as a non-medical document tied to the server
        /// message, then stores the returned document id on the local attachment record.
        /// </summary>
        private async Task<bool> SendAttachmentToApi(Message message) {
            Document document = new Document();
            document.FileName = message.Attachment.FileNameWithExtension;
            // The document name is the stored file name without its extension, so "scan.pdf"
            // becomes "scan".
            document.Name = Path.GetFileNameWithoutExtension(_message.Attachment.FileNameWithExtension);
            document.Medical = false;
            // Needs the ServerId set by SendMessageToApi, which is why Send calls this only after
            // the message post has succeeded.
            document.MessageId = message.ServerId;

            var response = await ApiService.Current.PostDocumentFile(Attachment.Data, document);
            if(response.IsSuccessStatusCode) {
                // The response body is a JSON string holding the id, which is parsed into a 64-bit
                // number; a non-numeric value throws, and Send's catch reports it as a server
                // error.
                var serverId = await JsonUtils.DeserializeAsync<string>(await response.Content.ReadAsStringAsync());
                message.Attachment.ServerId = Convert.ToInt64(serverId);
                await MessagesRepository.UpdateAsync(message);
                return true;
            }
            else if(response.StatusCode == System.Net.HttpStatusCode.Unauthorized) {
                await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.TokenExpiredMessage, TextResource.Close);
                return false;
            }
            else {
                AppCenter.Current.LogException(new Exception($"{response.StatusCode} {response.ReasonPhrase}") { Source = "Messages attachment - SendAttachmentToApi" });
                await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.ServerError, TextResource.Close);
                return false;
            }
        }
    }
}
