/*
 * Drives a five-slide help carousel. OnNavigatedTo builds the slide list, each slide holding a
 * localized title, a description and an HTML page that shows one image, and the view binds to
 * Items and Position. Changing Position reloads the new slide's web source. The next-slide command
 * advances until the last slide, then, unless CanNavigateBack is set, replaces the app's root page
 * with the main page.
 */
using System.Collections.Generic;
using garbeRex.Patient.Business.Translations;
using garbeRex.Patient.Models;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using garbeRex.Patient.Utils;
using garbeRex.Patient.Services;
using garbeRex.Shared.Commands;
using Application = Xamarin.Forms.Application;

namespace garbeRex.Patient.ViewModels
{
    public class HelpPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Format template whose {0} takes a bundled image file name such as "login.gif", so each
        /// slide renders one image at the web view's full width.
        /// </summary>
        private const string baseHTML = "<body\"><img src=\"{0}\" width=\"100%\"  alt=\"\" align=\"middle\" valign=\"middle\" /></body>";

        private List<HelpItem> _items;

        public List<HelpItem> Items
        {
            get => _items;
            set
            {
                _items = value;
                RaisePropertyChanged("Items");
            }
        }

        private int _position;
        public int Position
        {
            get => _position;
            set
            {
                // Reassigning the current index returns here, so no change notification fires and
                // the slide is not reloaded.
                if (value == _position)
                    return;

                _position = value;
                RaisePropertyChanged("Position");
                // Needs Items to be set and to hold an entry at the new index, otherwise the list
                // indexer throws.
                Items[_position].ReloadSource();
            }
        }

        private bool _canNavigateBack;
        public bool CanNavigateBack
        {
            get => _canNavigateBack;
            set
            {
                _canNavigateBack = value;
                RaisePropertyChanged("CanNavigateBack");
            }
        }


        public override void OnNavigatedTo()
        {
            // Rebuilt on every navigation to the page, which replaces the previous list and raises
            // a change for Items.
            Items = CreateHelpItems();
        }


        private List<HelpItem> CreateHelpItems()
        {
            // Each item's Position equals its list index, so the last slide is 4, the bound
            // GoToNextSlide checks against.
            List<HelpItem> items = new List<HelpItem>();

            items.Add(new HelpItem { Position = 0, Title = TextResource.HelpLoginTitle, Description = TextResource.HelpLoginDescription, Source = new HtmlWebViewSource { Html = string.Format(baseHTML, "login.gif") } });
            items.Add(new HelpItem { Position = 1, Title = TextResource.HelpPrescriptionsTitle, Description = TextResource.HelpPrescriptionsDescription, Source = new HtmlWebViewSource { Html = string.Format(baseHTML, "prescriptions.gif") } });
            items.Add(new HelpItem { Position = 2, Title = TextResource.HelpCommunicationTitle, Description = TextResource.HelpCommunicationDescription, Source = new HtmlWebViewSource { Html = string.Format(baseHTML, "communication.gif") } });
            items.Add(new HelpItem { Position = 3, Title = TextResource.HelpAppointmentsTitle, Description = TextResource.HelpAppointmentsDescription, Source = new HtmlWebViewSource { Html = string.Format(baseHTML, "appointments.gif") } });
            items.Add(new HelpItem { Position = 4, Title = TextResource.HelpSupportTitle, Description = TextResource.HelpSupportDescription, Source = new HtmlWebViewSource { Html = string.Format(baseHTML, "support.gif") } });

            return items;
        }


        TapCommand _goToNextSlideCommand;
        public TapCommand GoToNextSlideCommand
        {
            get
            {
                // Taps within 250 ms of the last one are ignored, so a double tap does not skip a
                // slide.
                return _goToNextSlideCommand ?? (_goToNextSlideCommand = new TapCommand(GoToNextSlide, 250));
            }
        }
        void GoToNextSlide()
        {
            // Example: at 2 a tap sets 3 and the setter reloads slide 3; at 4 control falls
            // through to the exit check.
            if (Position < 4)
            {
                Position++;
                return;
            }

            // CanNavigateBack defaults to false and nothing here sets it, so the last tap replaces
            // the root page on the main thread; when true, the tap does nothing.
            if (!CanNavigateBack)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    Application.Current.MainPage = new NavigationPage(new Views.MainPage());
                });
            }
        }
    }
}
