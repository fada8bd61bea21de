/*
 * Backs the conversation page with one physician: it loads the thread, marks received unread
 * messages as read on the server and locally, and shows attachments in overlay views handed over
 * on navigation. OnNavigatedTo must run first, since it stores the image and PDF views and the
 * physician that the commands rely on. ViewAttachment records the tapped thumbnail's screen
 * rectangle and message, and GetInputStream supplies the file from disk or by download.
 * CloseAttachment animates back into that same rectangle. A non-null PdfStream marks the PDF
 * overlay as open, and that stream is disposed on close or when the view model is disposed.
 */
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Business.Repositories;
using garbeRex.Patient.Business.Translations;
using garbeRex.Patient.DependencyServices;
using garbeRex.Patient.Models;
using garbeRex.Patient.Sections.Messages.ContentViews;
using garbeRex.Patient.Sections.Messages.Views;
using garbeRex.Patient.Services;
using garbeRex.Patient.Utils;
using garbeRex.Patient.ViewModels;
using garbeRex.Patient.Views;
using garbeRex.Shared.Commands;
using Polly;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace garbeRex.Patient.Sections.Messages.ViewModels
{
    public class MessagesPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Overlay views taken from the navigation parameters; ViewAttachment shows them and
        /// CloseAttachment hides them.
        /// </summary>
        private ImageView _imageView;
        private PdfView _pdfView;
        /// <summary>
        /// Screen rectangle of the thumbnail last tapped; the overlay grows out of it on open and
        /// shrinks back into it on close.
        /// </summary>
        private Rectangle _lastImageRectangle;
        /// <summary>
        /// Message of the attachment last opened; Share reads its attachment path, so sharing
        /// depends on an earlier ViewAttachment.
        /// </summary>
        private Message _lastMessage;
        private ImageSource _imageSource;
        /// <summary>
        /// Set only while a PDF is shown; CloseAttachment checks it to decide which overlay to
        /// hide.
        /// </summary>
        private Stream _pdfStream;
        private bool _isRefreshing;
        private List<Message> _messages;
        private Physician _physician;

        public ImageSource ImageSource
        {
            get => _imageSource;
            set
            {
                _imageSource = value;
                RaisePropertyChanged();
            }
        }

        public Stream PdfStream
        {
            get => _pdfStream;
            set
            {
                _pdfStream = value;
                RaisePropertyChanged();
            }
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                RaisePropertyChanged();
            }
        }

        public List<Message> Messages
        {
            get => _messages;
            set
            {
                _messages = value;
                RaisePropertyChanged();
            }
        }

        public Physician Physician
        {
            get => _physician;
            set
            {
                _physician = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Expects the parameters "message", "imageView" and "pdfView"; a missing key or a wrong
        /// type throws, and the catch below only logs it. IsRefreshing is cleared in finally on
        /// every path, including each early return.
        /// </summary>
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            try
            {
                IsRefreshing = true;

                var message = (Message)parameters["message"];
                _imageView = (ImageView)parameters["imageView"];
                // Both overlays stay hidden until ViewAttachment shows one.
                _imageView.IsVisible = false;
                _pdfView = (PdfView)parameters["pdfView"];
                _pdfView.IsVisible = false;

                Physician = message.Physician;
                // Physician is now set, so the command is asked to re-check CanCall and the call
                // button can become enabled.
                CallCommand.ChangeCanExecute();

                // Loads the whole thread between the message's patient and its physician.
                Messages = await MessagesRepository.GetAllAsync((int)message.PatientId, message.Physician.Id);

                // Only received messages that are still unread are marked; the patient's own sent
                // messages are left alone.
                var unreadMessages = Messages.Where(m => m.Status == MessageStatus.Unread && m.Received)
                                             .ToList();

                if (unreadMessages.Count > 0)
                {
                    // Without a token the server can't be updated; choosing to log in leaves here
                    // before any message is marked, while closing the alert lets the loop below
                    // run anyway.
                    if (App.Token == null)
                    {
                        var openLogin = await Shell.Current.DisplayAlert(TextResource.UnavailableFunctionality, TextResource.NotLoggedInMessages, TextResource.Authentication, TextResource.Close);

                        if (openLogin)
                        {
                            await Shell.Current.Navigation.PushAsync(new LoginPage());
                            return;
                        }
                    }

                    // Posts the messages one at a time and stops at the first failure; those
                    // posted before it stay read and saved locally.
                    foreach (var unreadMessage in unreadMessages)
                    {
                        var id = unreadMessage.Id;

                        // Status is set on the message itself before the post, so the request
                        // carries it as read.
                        unreadMessage.Status = MessageStatus.Read;
                        unreadMessage.PatientId = App.Patient.ServerId;
                        // The server expects its own ids, so the local Id and PatientId are
                        // swapped out for the post. They are restored once the post is done,
                        // whatever its result, so the object keeps its local keys.
                        unreadMessage.Id = unreadMessage.ServerId;

                        // Declared outside the try so the finally can restore the local ids before
                        // the response is checked; if the post throws, the ids are still restored
                        // and the exception reaches the outer catch.
                        System.Net.Http.HttpResponseMessage response;
                        try
                        {
                            response = await ApiService.Current.PostMessage(unreadMessage);
                        }
                        finally
                        {
                            unreadMessage.Id = id;
                            unreadMessage.PatientId = App.Patient.Id;
                        }

                        if (response.IsSuccessStatusCode)
                        {
                            // SyncDate is stamped and the message saved locally only after a
                            // successful post.
                            unreadMessage.SyncDate = DateTime.Now;

                            await MessagesRepository.UpdateAsync(unreadMessage);
                        }
                        else
                        {
                            // An expired token ends the loop with its own warning and no log
                            // entry; any other status is logged with its code and reason and ends
                            // with a general server warning.
                            if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                            {
                                await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.TokenExpiredMessage, TextResource.Close);
                                return;
                            }

                            AppCenter.Current.LogException(
                                new Exception(response.StatusCode + " " + response.ReasonPhrase)
                                {
                                    Source = "Messages - Send"
                                });

                            await Shell.Current.DisplayAlert(TextResource.Warning, $"{TextResource.ServerError} {TextResource.WarningLocalMessagesUpdate}", TextResource.Close);
                            return;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                AppCenter.Current.LogException(e);
            }
            finally
            {
                IsRefreshing = false;
            }
        }

        /// <summary>
        /// Releases a PDF stream that is still open when the page goes away without CloseAttachment
        /// having run.
        /// </summary>
        public override void OnDisposed()
        {
            if (PdfStream != null)
            {
                PdfStream.Dispose();
                PdfStream = null;
            }
        }

        private TapCommand _callCommand;

        /// <summary>
        /// Created on first read and then reused; CanCall gates it, and OnNavigatedTo re-checks it
        /// once Physician is known.
        /// </summary>
        public TapCommand CallCommand => _callCommand ?? (_callCommand = new TapCommand((async () => await Call()), CanCall, 1000));

        private async Task Call()
        {
            try
            {
                // Opens the device dialer; a device without one raises
                // FeatureNotSupportedException and gets a warning, while other errors are only
                // logged.
                PhoneDialer.Open(Physician.PhoneNo);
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

        private bool CanCall()
        {
            // Needs a physician with a non-blank phone number, so the call stays disabled until
            // OnNavigatedTo sets Physician.
            return Physician != null && !string.IsNullOrWhiteSpace(Physician.PhoneNo);
        }

        private Command<object> _viewAttachmentCommand;

        public Command<object> ViewAttachmentCommand => _viewAttachmentCommand ?? (_viewAttachmentCommand = new Command<object>(async (param) => await ViewAttachment(param)));

        /// <summary>
        /// The parameter is the tapped visual element, and its BindingContext is the Message. Its
        /// screen rectangle is taken before the file is fetched, so both the open and the close
        /// animations start from the thumbnail.
        /// </summary>
        private async Task ViewAttachment(object param)
        {
            try
            {
                var imageSender = param as VisualElement;

                _lastMessage = imageSender.BindingContext as Message;

                _lastImageRectangle = DependencyService.Get<ILocationInScreen>().GetRectangle(imageSender);

                var inputStream = await GetInputStream(_lastMessage);

                // A null result means GetInputStream has already alerted the user, or the server
                // answered Unauthorized; nothing opens.
                if (inputStream == null)
                    return;

                // The file path decides the viewer: PDFs and images open in the page's overlays,
                // and any other type goes to the platform launcher.
                if (inputStream.Item1.IsPdf())
                {
                    PdfStream = inputStream.Item2;

                    // These factors shrink the full overlay to thumbnail size: a 100x50 thumbnail
                    // over a 400x200 view gives 0.25 and 0.25. With anchors at 0 the scaling keeps
                    // the top-left corner fixed, and the translation then moves that corner to the
                    // thumbnail's X and Y.
                    double hscale = _lastImageRectangle.Width / _pdfView.Width;
                    double vscale = _lastImageRectangle.Height / _pdfView.Height;

                    _pdfView.AnchorX = _pdfView.AnchorY = 0;
                    _pdfView.ScaleX = hscale;
                    _pdfView.ScaleY = vscale;
                    _pdfView.TranslationX = _lastImageRectangle.X;
                    _pdfView.TranslationY = _lastImageRectangle.Y;
                    _pdfView.Opacity = 0;

                    _pdfView.IsVisible = true;

                    // Scales to full size and moves to the origin over 200 ms while fading in over
                    // 250 ms, with all four animations running together.
                    await Task.WhenAll
                    (
                        _pdfView.ScaleXTo(1, 200, Easing.CubicInOut),
                        _pdfView.ScaleYTo(1, 200, Easing.CubicInOut),
                        _pdfView.TranslateTo(0, 0, 200, Easing.CubicInOut),
                        _pdfView.FadeTo(1, 250)
                    );
                }
                else if (inputStream.Item1.IsImage())
                {
                    // Images keep no stream on the view model, which is how CloseAttachment tells
                    // an open image from an open PDF.
                    ImageSource = ImageSource.FromStream(() => inputStream.Item2);

                    double hscale = _lastImageRectangle.Width / _imageView.Width;
                    double vscale = _lastImageRectangle.Height / _imageView.Height;

                    _imageView.AnchorX = _imageView.AnchorY = 0;
                    _imageView.ScaleX = hscale;
                    _imageView.ScaleY = vscale;
                    _imageView.TranslationX = _lastImageRectangle.X;
                    _imageView.TranslationY = _lastImageRectangle.Y;
                    _imageView.Opacity = 0;

                    _imageView.IsVisible = true;

                    await Task.WhenAll
                    (
                        _imageView.ScaleXTo(1, 200, Easing.CubicInOut),
                        _imageView.ScaleYTo(1, 200, Easing.CubicInOut),
                        _imageView.TranslateTo(0, 0, 200, Easing.CubicInOut),
                        _imageView.FadeTo(1, 250)
                    );
                }
                else
                {
                    // Other file types are handed to another app through the stored path, with a
                    // title made of the file name without its extension.
                    var request = new OpenFileRequest
                    {
                        Title = Path.GetFileNameWithoutExtension(inputStream.Item1),
                        File = new ReadOnlyFile(inputStream.Item1)
                    };

                    await Launcher.OpenAsync(request);
                }
            }
            catch (Exception e)
            {
                AppCenter.Current.LogException(e);

                await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.ViewAttachmentErrorMessage, TextResource.Close);
            }
        }

        /// <summary>
        /// Returns the attachment path with a stream over its bytes, or null. A file already on
        /// disk is read directly. Otherwise the document is downloaded by the attachment's server
        /// id and saved, its stored file name is written back to the attachment, and the message is
        /// persisted.
        /// </summary>
        private async Task<Tuple<string, Stream>> GetInputStream(Message message)
        {
            try
            {
                if (File.Exists(message.Attachment.Path))
                {
                    return new Tuple<string, Stream>(message.Attachment.Path, new MemoryStream(Storage.ReadFromPath(message.Attachment.Path)));
                }
                else
                {
                    var response = await ApiService.Current.GetDocumentFile(message.Attachment.ServerId);

                    if (response.IsSuccessStatusCode)
                    {
                        var fileBytes = await response.Content.ReadAsByteArrayAsync();
                        // The server may quote the name (e.g. one with spaces); the quotes are not
                        // part of it.
                        var fileName = (response.Content.Headers.ContentDisposition.FileNameStar ?? response.Content.Headers.ContentDisposition.FileName).Trim('"');
                        var contentType = response.Content.Headers.ContentType;

                        // Storage.Save returns the path it stored to; only the file name part of
                        // that path is kept on the attachment.
                        fileName = Path.GetFileName(Storage.Save(fileName, fileBytes));

                        message.Attachment.FileNameWithExtension = fileName;
                        message.Attachment.RaiseThumbnailPropertyChanged();
                        await MessagesRepository.UpdateAsync(message);

                        return new Tuple<string, Stream>(message.Attachment.Path, new MemoryStream(fileBytes));
                    }
                    else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        // Unauthorized returns null without an alert or a log entry, while other
                        // statuses are logged with the document id and shown as a server error.
                        return null;
                    }
                    else
                    {
                        AppCenter.Current.LogException(
                            new Exception(response.StatusCode + " " + response.ReasonPhrase)
                            {
                                Source = "MessagesPage - ViewAttachment; documentId=" + message.Attachment.ServerId
                            });

                        await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.ServerError, TextResource.Close);
                        return null;
                    }
                }
            }
            catch (Exception e)
            {
                AppCenter.Current.LogException(e);
                await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.ViewAttachmentErrorMessage, TextResource.Close);
                return null;
            }
        }

        private Command _closeAttachmentCommand;

        public Command CloseAttachmentCommand => _closeAttachmentCommand ?? (_closeAttachmentCommand = new Command(async () => await CloseAttachment()));

        /// <summary>
        /// Plays the open animation in reverse into _lastImageRectangle, working out the scale
        /// factors the same way from the current view sizes. With no PDF stream set, the image
        /// overlay is the one closed.
        /// </summary>
        private async Task CloseAttachment()
        {
            if (PdfStream == null)
            {
                double hscale = _lastImageRectangle.Width / _imageView.Width;
                double vscale = _lastImageRectangle.Height / _imageView.Height;

                _imageView.AnchorX = _imageView.AnchorY = 0;

                await Task.WhenAll
                (
                    _imageView.ScaleXTo(hscale, 200, Easing.CubicInOut),
                    _imageView.ScaleYTo(vscale, 200, Easing.CubicInOut),
                    _imageView.TranslateTo(_lastImageRectangle.X, _lastImageRectangle.Y, 200, Easing.CubicInOut),
                    _imageView.FadeTo(0, 250)
                );

                _imageView.IsVisible = false;
            }

            if (PdfStream != null)
            {
                double hscale = _lastImageRectangle.Width / _pdfView.Width;
                double vscale = _lastImageRectangle.Height / _pdfView.Height;

                _pdfView.AnchorX = _pdfView.AnchorY = 0;

                await Task.WhenAll
                (
                    _pdfView.ScaleXTo(hscale, 200, Easing.CubicInOut),
                    _pdfView.ScaleYTo(vscale, 200, Easing.CubicInOut),
                    _pdfView.TranslateTo(_lastImageRectangle.X, _lastImageRectangle.Y, 200, Easing.CubicInOut),
                    _pdfView.FadeTo(0, 250)
                );

                _pdfView.IsVisible = false;

                // The stream is disposed and cleared only after the overlay is hidden, and
                // clearing it marks that no PDF is open.
                PdfStream.Dispose();
                PdfStream = null;
            }
        }

        private TapCommand _navigateToAddMessagePageCommand;

        public TapCommand NavigateToAddMessagePageCommand => _navigateToAddMessagePageCommand ?? (_navigateToAddMessagePageCommand = new TapCommand((async () => await NavigateToAddMessagePage()), 1000));

        private Task NavigateToAddMessagePage()
        {
            // Opens the compose page for the physician of this thread.
            return Shell.Current.Navigation.PushAsync(new AddMessagePage(Physician));
        }

        private TapCommand _shareCommand;

        public TapCommand ShareCommand => _shareCommand ?? (_shareCommand = new TapCommand((async () => await Share()), 1000));

        private Task Share()
        {
            try
            {
                // Shares the file at the last opened attachment's path; errors thrown while
                // building the request are logged, and a completed task is returned.
                return Xamarin.Essentials.Share.RequestAsync(new ShareFileRequest("garbeRex", new ShareFile(_lastMessage.Attachment.Path)));
            }
            catch (Exception e)
            {
                AppCenter.Current.LogException(e);
                return Task.CompletedTask;
            }
        }
    }
}
