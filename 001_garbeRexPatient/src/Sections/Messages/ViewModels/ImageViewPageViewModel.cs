/*
 * Shows the image attached to the message passed as the "message" navigation parameter, loading it
 * from the attachment's local file path.
 */
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Models;
using garbeRex.Patient.Services;
using garbeRex.Patient.ViewModels;
using System;
using Xamarin.Forms;

namespace garbeRex.Patient.Sections.Messages.ViewModels {
    public class ImageViewPageViewModel : ViewModelBase {
        private ImageSource _imageSource;

        public ImageSource ImageSource {
            get { return _imageSource; }
            set {
                _imageSource = value;
                RaisePropertyChanged(nameof(ImageSource));
            }
        }

        public override void OnNavigatedTo(NavigationParameters parameters) {
            Message message = parameters["message"] as Message;
            ImageSource = ImageSource.FromFile(message.Attachment.Path);
        }

        /// <summary>
        /// Leaves the page by popping it from the modal stack without animation.
        /// </summary>
        protected override async System.Threading.Tasks.Task NavigateBackAsync() {
            await Shell.Current.Navigation.PopModalAsync(false);
        }
    }
}
