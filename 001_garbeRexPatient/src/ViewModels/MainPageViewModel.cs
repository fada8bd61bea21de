/*
 * Builds the home screen's patient header, per-section badge counts and feed cards from local
 * repositories, and routes taps on the menu, login and feed items to section pages. OnNavigatedTo
 * first loads the stored token and matching patient into the shared App.Token and App.Patient. It
 * then reads counts and latest entries section by section and publishes the finished list through
 * FeedItems in one assignment. On its first call in the process it also tries to fetch the
 * patient's server id and starts the share, VoIP and, when alerts are on, push notification
 * services. Commands are created on first access and cached.
 */
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Business.Models.Prescription;
using garbeRex.Patient.Business.Repositories;
using garbeRex.Patient.Business.Translations;
using garbeRex.Patient.Models;
using garbeRex.Patient.Services;
using garbeRex.Patient.Views;
using garbeRex.Shared.Commands;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace garbeRex.Patient.ViewModels
{
    public class MainPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Static, so it is shared by every instance of this view model: the startup work at the
        /// end of OnNavigatedTo runs once per process, not once per page instance.
        /// </summary>
        private static bool _initializationCompleted;
        private string _patientFullName;
        private string _patientPhoto;
        private List<FeedItem> _feedItems;
        /// <summary>
        /// Badge counts for the view, each set in OnNavigatedTo; the document and appointment
        /// values are sums of two repository counts.
        /// </summary>
        private int _documentNotificationValue;
        private int _prescriptionNotificationValue;
        private int _investigationNotificationValue;
        private int _appointmentNotificationValue;

        #region Properties

        public string PatientFullName
        {
            get { return _patientFullName; }
            set
            {
                _patientFullName = value;
                RaisePropertyChanged(nameof(PatientFullName));
            }
        }

        public string PatientPhoto
        {
            get { return _patientPhoto; }
            set
            {
                _patientPhoto = value;
                RaisePropertyChanged(nameof(PatientPhoto));
            }
        }

        /// <summary>
        /// A plain List raises no change events of its own, so the view only updates when a new
        /// list is assigned here and PropertyChanged fires.
        /// </summary>
        public List<FeedItem> FeedItems
        {
            get { return _feedItems; }
            set
            {
                _feedItems = value;
                RaisePropertyChanged(nameof(FeedItems));
            }
        }

        public int DocumentNotificationValue
        {
            get { return _documentNotificationValue; }
            set
            {
                _documentNotificationValue = value;
                RaisePropertyChanged(nameof(DocumentNotificationValue));
            }
        }

        public int PrescriptionNotificationValue
        {
            get { return _prescriptionNotificationValue; }
            set
            {
                _prescriptionNotificationValue = value;
                RaisePropertyChanged(nameof(PrescriptionNotificationValue));
            }
        }

        public int InvestigationNotificationValue
        {
            get { return _investigationNotificationValue; }
            set
            {
                _investigationNotificationValue = value;
                RaisePropertyChanged(nameof(InvestigationNotificationValue));
            }
        }

        public int AppointmentNotificationValue
        {
            get { return _appointmentNotificationValue; }
            set
            {
                _appointmentNotificationValue = value;
                RaisePropertyChanged(nameof(AppointmentNotificationValue));
            }
        }

        #endregion

        /// <summary>
        /// Requests the patient from the server only when a token exists, the local patient has
        /// ServerId 0 and the device reports internet access. On a successful reply the id is
        /// written to the local record, so later runs skip the request. A non-success reply is
        /// ignored and ServerId stays 0.
        /// </summary>
        private async Task TryUpdatePatientServerId()
        {
            try
            {
                if (App.Token != null && App.Patient.ServerId == 0)
                {
                    if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
                    {
                        HttpResponseMessage response = await ApiService.Current.GetPatient();
                        if (response.IsSuccessStatusCode)
                        {
                            PatientServer patient = await response.ReadAsAsync<PatientServer>();
                            App.Patient.ServerId = patient.Id;
                            await PatientsRepository.UpdateAsync(App.Patient);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so a failed lookup does not stop
                // OnNavigatedTo from going on to start the services.
                AppCenter.Current.LogException(ex);
            }
        }

        /// <summary>
        /// App.Token and App.Patient are set before anything else because every repository query
        /// below is keyed by App.Patient.Id.
        /// </summary>
        public override async void OnNavigatedTo()
        {
            // Get token
            App.Token = AppStore.GetToken();

            // Get patient
            if (App.Token != null)
                App.Patient = await PatientsRepository.GetAsync(App.Token.UserName);
            // With no token, or no stored patient for that user name, a new empty Patient is used
            // so the fields read below exist; the section queries then run with that object's Id.
            if (App.Patient == null)
                App.Patient = new Business.Models.Patient();

            // If both names are null or empty this gives " ", which IsNullOrWhiteSpace in
            // NavigateToLoginPageAsync treats as no name, so the account button opens LoginPage.
            PatientFullName = App.Patient.FirstName + " " + App.Patient.LastName;
            PatientPhoto = App.Patient.Photo;

            // Cards are appended in display order: prescriptions, appointments, documents or
            // messages, investigations, then login. The appointments card is the only one added on
            // every call.
            List<FeedItem> items = new List<FeedItem>();

            // Prescription
            FeedItem prescriptionsFeed = new FeedItem { Section = Section.Prescriptions };
            Prescription lastPrescription;

            // The badge counts all of the patient's prescriptions, while the card shows only the
            // latest one and is left out when there is none.
            PrescriptionNotificationValue = await PrescriptionsRepository.CountAsync(App.Patient.Id);
            lastPrescription = await PrescriptionsRepository.GetLastPrescriptionAsync(App.Patient.Id);
            if (lastPrescription != null)
            {
                prescriptionsFeed.Name = lastPrescription.PhysicianName;
                // The leading space in the format separates the localized prefix from the date,
                // written as two-digit day and month and four-digit year.
                prescriptionsFeed.Description = TextResource.LastPrescriptionFrom
                    + lastPrescription.Date.ToString(" dd.MM.yyyy");
                items.Add(prescriptionsFeed);
            }

            // Appointments
            FeedItem appointmentsFeed = new FeedItem { Section = Section.Appointments };

            int appointmentsCount = await AppointmentsRepository.CountAsync(App.Patient.Id);
            int videocallsCount = await VideoCallRepository.CountAsync(App.Patient.Id);
            // Video calls are added to the appointments badge, e.g. 2 appointments and 1 video
            // call show 3.
            AppointmentNotificationValue = appointmentsCount + videocallsCount;

            Appointment nextAppointment = await AppointmentsRepository.GetNextAppointmentAsync(App.Patient.Id);
            // A From equal to DateTime.MinValue is taken as no next appointment, and the card then
            // invites the user to make one.
            if (nextAppointment.From != DateTime.MinValue)
            {
                appointmentsFeed.Description = nextAppointment.From.ToString("dd.MM.yyyy HH:mm");
                // Without a physician the card's Name stays unset and only the date is shown.
                if (nextAppointment.Physician != null)
                    appointmentsFeed.Name = nextAppointment.Physician.FullName;
            }
            else
            {
                appointmentsFeed.Name = TextResource.NoAppointments;
                appointmentsFeed.Description = TextResource.MakeANewOne;
            }

            items.Add(appointmentsFeed);

            // Documents
            FeedItem documentsFeed = new FeedItem { Section = Section.Documents };
            int documentCount = await DocumentsRepository.CountAsync(App.Patient.Id);
            int messagesCount = await MessagesRepository.CountAsync(App.Patient.Id);

            // The documents badge sums both sources, e.g. 4 documents and 2 messages show 6; the
            // branches below test this sum and then each part.
            DocumentNotificationValue = documentCount + messagesCount;

            // With the sum at zero the card invites the user to add documents or messages.
            if (DocumentNotificationValue == 0)
            {
                documentsFeed.Name = TextResource.NoDocumentsOrMessages;
                documentsFeed.Description = TextResource.AddDocumentsOrMessagesText;
                items.Add(documentsFeed);
            }
            else
            {
                // Messages take precedence: with at least one message only the latest-message card
                // is added and documentsFeed is dropped, e.g. 3 documents and 1 message give just
                // the message card.
                if (messagesCount > 0)
                {
                    FeedItem messagesFeed = new FeedItem { Section = Section.Messages };
                    Message lastMessage = await MessagesRepository.GetLastMessageAsync(App.Patient.Id);
                    messagesFeed.Name = lastMessage.Physician.FullName;
                    messagesFeed.Description = lastMessage.Subject;
                    items.Add(messagesFeed);
                }
                else
                {
                    if (documentCount > 0)
                    {
                        // The document count fills the placeholder of the localized text, e.g. 3.
                        documentsFeed.Name = string.Format(TextResource.YouHaveDocumentsText, documentCount);
                        items.Add(documentsFeed);
                    }
                }
            }

            // Investigations
            FeedItem investigationsFeed = new FeedItem { Section = Section.Investigations };
            InvestigationNotificationValue = await InvestigationsRepository.CountAsync(App.Patient.Id);
            DateTime lastInvestigationDate = await InvestigationsRepository.GetLastInvestigationDateAsync(App.Patient.Id);
            // As with appointments, DateTime.MinValue means no investigation, and no card is
            // added.
            if (lastInvestigationDate != DateTime.MinValue)
            {
                investigationsFeed.Name = TextResource.LastResults;
                // Only day and month are shown here, unlike the prescription card, which includes
                // the year.
                investigationsFeed.Description = TextResource.InvestigationsFrom + lastInvestigationDate.ToString(" dd.MM");
                items.Add(investigationsFeed);
            }

            // Login
            if (App.Token == null)
            {
                // Without a token a login card is appended last.
                FeedItem loginFeed = new FeedItem
                {
                    Name = TextResource.FeedLoginTitle,
                    Description = TextResource.FeedLoginDescription,
                    Section = Section.Login
                };
                items.Add(loginFeed);
            }

            // Assigned once after every card is built, so the view receives one complete list and
            // never a partly built one.
            FeedItems = items;

            // The server-id lookup is awaited first, so it has finished or been logged as failed
            // before the share and VoIP managers start.
            if (!_initializationCompleted)
            {
                await TryUpdatePatientServerId();

                CrossShareManager.Initialize();
                CrossVoipManager.Initialize();
                // Push notifications are set up only when the stored alerts setting is on; the
                // platform ICrossFirebase service is skipped when DependencyService returns no
                // implementation.
                if (AppStore.GetAllertsState())
                {
                    FirebaseNotifications.Initialize();
                    garbeRex.Patient.DependencyServices.ICrossFirebase crossFirebase = DependencyService.Get<garbeRex.Patient.DependencyServices.ICrossFirebase>();
                    if (crossFirebase != null)
                        crossFirebase.Initialize();
                }
            }

            // Set only after the startup block has been attempted; if an earlier await throws, the
            // flag stays false and the next call runs the startup work again.
            _initializationCompleted = true;
        }

        #region Commands

        private TapCommand _navigateToLoginPageCommand;
        public TapCommand NavigateToLoginPageCommand
        {
            get
            {
                // Created on first access and cached, so every binding gets the same command
                // instance.
                return _navigateToLoginPageCommand ??
                    (_navigateToLoginPageCommand = new TapCommand(async () => await NavigateToLoginPageAsync(), 1000));
            }
        }

        private async Task NavigateToLoginPageAsync()
        {
            // The displayed name serves as the logged-in test: a blank name opens LoginPage, any
            // other name opens AccountPage.
            if (string.IsNullOrWhiteSpace(PatientFullName))
                await Shell.Current.Navigation.PushAsync(new LoginPage());
            else
                await Shell.Current.Navigation.PushAsync(new AccountPage());
        }

        private TapCommand _navigateToMenuPageCommand;
        public TapCommand NavigateToMenuPageCommand
        {
            get
            {
                return _navigateToMenuPageCommand ??
                    (_navigateToMenuPageCommand = new TapCommand(async () => await NavigateToMenuPageAsync(), 1000));
            }
        }

        private async Task NavigateToMenuPageAsync()
        {
            await Shell.Current.Navigation.PushAsync(new MenuPage());
        }

        private TapCommand<int> _navigateToSectionCommand;
        public TapCommand<int> NavigateToSectionCommand
        {
            get
            {
                return _navigateToSectionCommand ??
                    (_navigateToSectionCommand = new TapCommand<int>(async (section) => await NavigateToSectionMainPageAsync(section)));
            }
        }

        private async Task NavigateToSectionMainPageAsync(int section)
        {
            // The int from the view is cast to Section; a value matching no case pushes nothing.
            // Messages opens the same documents main page as Documents.
            switch ((Section)section)
            {
                case Section.Appointments:
                    Sections.Appointments.Views.MainPage appointmentsPage = new Sections.Appointments.Views.MainPage();
                    await Shell.Current.Navigation.PushAsync(appointmentsPage);
                    break;
                case Section.Documents:
                    Sections.Documents.Views.MainPage documentsPage = new Sections.Documents.Views.MainPage();
                    await Shell.Current.Navigation.PushAsync(documentsPage);
                    break;
                case Section.Investigations:
                    Sections.Investigations.Views.MainPage investigationsPage = new Sections.Investigations.Views.MainPage();
                    await Shell.Current.Navigation.PushAsync(investigationsPage);
                    break;
                case Section.Prescriptions:
                    Sections.Prescriptions.Views.MainPage prescriptionsPage = new Sections.Prescriptions.Views.MainPage();
                    await Shell.Current.Navigation.PushAsync(prescriptionsPage);
                    break;
                case Section.Login:
                    LoginPage loginPage = new LoginPage();
                    await Shell.Current.Navigation.PushAsync(loginPage);
                    break;
                case Section.Messages:
                    Sections.Documents.Views.MainPage messagesPage = new Sections.Documents.Views.MainPage();
                    await Shell.Current.Navigation.PushAsync(messagesPage);
                    break;
            }
        }

        private TapCommand<object> _handleFeedCommand;
        public TapCommand<object> HandleFeedCommand
        {
            get
            {
                return _handleFeedCommand ??
                    (_handleFeedCommand = new TapCommand<object>(async (feedItem) => await HandleFeed(feedItem)));
            }
        }

        public async Task HandleFeed(object parameter)
        {
            // A parameter that is not a FeedItem, including null, is ignored.
            FeedItem feedItem = parameter as FeedItem;
            if (feedItem != null)
                await NavigateToSectionMainPageAsync((int)feedItem.Section);
        }

        #endregion
    }
}
