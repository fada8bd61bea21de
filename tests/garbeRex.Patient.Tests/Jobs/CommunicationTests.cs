/*
 * Drives the communication section, where message threads and documents share one list, end to
 * end. It covers listing, two-way sync by pull to refresh, viewers, sharing, printing, deleting,
 * adding documents, files shared into the app, reading and writing messages, and message pushes.
 * Server data goes into the Store under its lock, as JSON rows plus file bytes keyed by id; phone
 * data is saved through the repositories under the patient id read on the main thread. Device
 * effects are checked through the phone's output and dialog lines. The Network class cuts requests
 * to one path, and PickedFile sets the file the camera, gallery and picker return through an
 * environment variable.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using Android.Content;
using ApiServer;
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Business.Repositories;
using garbeRex.Patient.Business.Translations;
using garbeRex.Patient.ContentViews;
using garbeRex.Patient.Sections.Documents.ContentViews;
using garbeRex.Patient.Sections.Documents.Models;
using garbeRex.Patient.Sections.Documents.Views;
using garbeRex.Patient.Sections.Messages.ContentViews;
using garbeRex.Patient.Sections.Messages.Views;
using garbeRex.Patient.Services;
using Syncfusion.SfImageEditor.XForms;
using Xamarin.Forms;
using Xunit;
using CommunicationPage = garbeRex.Patient.Sections.Documents.Views.MainPage;

namespace garbeRex.Patient.Tests.Jobs
{
    public class CommunicationTests
    {
        [Fact]
        public void D1_CommunicationListsThreadsUnreadFirstAndRefreshSyncsBothWays()
        {
            if (Isolation.Run(this)) return;
            using var phone = Phone.StartAtHome();
            // The dialog answer is set before the tile is tapped. While logged out, the tap ends
            // on the login page with the alert asserted below.
            phone.Device.AnswerDialog(TextResource.Authentication);
            TapDocumentsTile(phone);
            phone.Shown<Views.LoginPage>();
            Assert.Contains($"[alert] {TextResource.UnavailableFunctionality}: {TextResource.NotLoggedInDocument}", phone.Device.Dialogs);
            phone.Set("Username", Phone.User);
            phone.Set("Password", Phone.Password);
            phone.Execute("LoginCommand");
            phone.Shown<Views.MainPage>();

            // Read thread with Dr. Stan and a document, both newer than the unread threads.
            lock (phone.Store)
            {
                // Status 1 marks this message as read, unlike the seeded threads listed ahead of
                // it.
                phone.Store.Messages.Add(new JsonObject { ["Id"] = 20, ["PatientId"] = 1, ["PhysicianId"] = 4, ["Subject"] = "Control", ["Content"] = "Va astept.", ["Date"] = DateTime.Now.AddHours(-1), ["Received"] = true, ["Status"] = 1, ["DocumentId"] = 0 });
                phone.Store.Documents.Add(new JsonObject { ["Id"] = 31, ["PatientId"] = 1, ["MessageId"] = 0, ["Name"] = "analize", ["FileName"] = "analize.pdf", ["Medical"] = true, ["IssuedDate"] = DateTime.Now.AddHours(-2), ["LastModified"] = DateTime.Now.AddHours(-2) });
            }
            OpenCommunication(phone);
            // Expected order: threads with physicians 1 and 2, then the read thread with 4, then
            // the documents. Each item is named by its document or by its thread's last physician
            // id.
            Assert.Equal(new[] { "thread 1", "thread 2", "thread 4", "analize", "bilet_trimitere", "radiografie" },
                Items(phone).Select(i => i.Document?.Name ?? $"thread {i.GroupedMessage.LastMessage.Physician.Id}"));

            // Saved on the phone while offline: uploaded by the pull to refresh, which also brings the server's new ones.
            int patientId = phone.Device.RunOnMain(() => App.Patient.Id);
            byte[] pdf;
            lock (phone.Store)
            {
                // Seeded file 1 is reused as PDF bytes for both the new server document 30 and the
                // local letter.
                pdf = phone.Store.Files[1];
                phone.Store.Documents.Add(new JsonObject { ["Id"] = 30, ["PatientId"] = 1, ["MessageId"] = 0, ["Name"] = "ecografie", ["FileName"] = "ecografie.pdf", ["Medical"] = true, ["IssuedDate"] = DateTime.Now, ["LastModified"] = DateTime.Now });
                phone.Store.Files[30] = pdf;
            }
            // Storage.Save returns a path, and only its file name is stored on the row. Having no
            // server id, the document and the message below wait for the refresh to post them.
            DocumentsRepository.SaveAsync(new Document { Name = "scrisoare", FileName = Path.GetFileName(Storage.Save("scrisoare.pdf", pdf)), LastModified = DateTime.Now }, patientId).Wait();
            MessagesRepository.SaveAsync(new Message { Physician = new Physician { Id = 3, FirstName = "Elena", LastName = "Dumitrescu" }, Subject = "Programare", Content = "Se poate joi?", Date = DateTime.Now }, patientId).Wait();
            phone.Execute("RefreshCommand");
            phone.Until(() => !(bool)Phone.Get(phone.Page.BindingContext, "IsRefreshing"), "the refresh done");
            lock (phone.Store)
            {
                // Both local rows reached the server, the message addressed to physician 3.
                Assert.Contains(phone.Store.Documents, d => d.S("Name") == "scrisoare");
                Assert.Contains(phone.Store.Messages, m => m.S("Subject") == "Programare" && m.L("PhysicianId") == 3);
            }
            // After the refresh nothing is left marked as not uploaded, and the server's new
            // document 30 is listed.
            Assert.Empty(DocumentsRepository.GetAllNotUploadedAsync(patientId).Result);
            Assert.Empty(MessagesRepository.GetAllNotUploadedAsync(patientId).Result);
            Assert.Contains(Items(phone), i => i.Document?.ServerId == 30);
        }

        [Fact]
        public void D2_DocumentsOpenByTheirTypeAndAreSharedAndPrinted()
        {
            if (Isolation.Run(this)) return;
            using var phone = Phone.StartLoggedIn();
            lock (phone.Store)
            {
                // A document whose file is three bytes with a .txt name. Viewing it ends in the
                // device opening it with another app, as asserted last.
                phone.Store.Documents.Add(new JsonObject { ["Id"] = 30, ["PatientId"] = 1, ["MessageId"] = 0, ["Name"] = "ekg", ["FileName"] = "ekg.txt", ["Medical"] = true, ["IssuedDate"] = DateTime.Now, ["LastModified"] = DateTime.Now });
                phone.Store.Files[30] = new byte[] { 1, 2, 3 };
            }
            OpenCommunication(phone);

            var card = DocumentCard(phone, "bilet_trimitere.pdf");
            // The buttons grid is fetched before the expand tap; its first view with a gesture
            // opens the PDF viewer.
            var buttons = phone.Device.RunOnMain(() => card.FindByName<Grid>("ExpandableGrid"));
            phone.Tap(phone.Device.RunOnMain(() => card.FindByName<Frame>("ExpandFrame")));
            Assert.True(phone.Device.RunOnMain(() => buttons.IsVisible));
            phone.Tap(phone.All<View>(buttons).First(v => v.GestureRecognizers.Count > 0));
            phone.Shown<PdfViewerPage>();
            phone.Until(() => Phone.Get(phone.Page.BindingContext, "PdfStream") != null, "the PDF shown");
            phone.Execute("ShareCommand");
            phone.Execute("PrintCommand");
            // The share names the file with the PDF MIME type, and the print logs the byte count.
            Assert.Matches(@"\[device\] share .*bilet_trimitere\.pdf \(application/pdf\)", phone.Output);
            Assert.Matches(@"\[device\] print Print: document .*, \d+ bytes", phone.Output);

            // Downloaded once: opened again without the server's copy, it is read from the phone.
            lock (phone.Store)
                phone.Store.Files.Remove(1);
            phone.Back();
            phone.Shown<CommunicationPage>();
            // ViewCommand is run with the list item as its parameter instead of through a tap.
            phone.Execute((System.Windows.Input.ICommand)phone.Get("ViewCommand"), Items(phone).Single(i => i.Document?.Name == "bilet_trimitere"));
            phone.Shown<PdfViewerPage>();
            phone.Until(() => Phone.Get(phone.Page.BindingContext, "PdfStream") != null, "the PDF shown from the phone");

            phone.Back();
            phone.Shown<CommunicationPage>();
            phone.Execute((System.Windows.Input.ICommand)phone.Get("ViewCommand"), Items(phone).Single(i => i.Document?.Name == "radiografie"));
            phone.Shown<ImageViewerPage>();
            phone.Until(() => Phone.Get(phone.Page.BindingContext, "ImageSource") != null, "the image shown");
            phone.Execute("PrintCommand");
            // The image print is awaited through Until because its output line comes later than
            // the command returns.
            phone.Until(() => phone.Output.Contains("[device] print Print: image 16x16 (fit)"), "the image printed");

            phone.Back();
            phone.Shown<CommunicationPage>();
            phone.Execute((System.Windows.Input.ICommand)phone.Get("ViewCommand"), Items(phone).Single(i => i.Document?.Name == "ekg"));
            phone.Until(() => phone.Output.Contains("[device] open "), "the other app opened");
            // The text file is opened by its path with its name in quotes.
            Assert.Matches(@"\[device\] open .*ekg\.txt .*""ekg""", phone.Output);
        }

        [Fact]
        public void D3_DeletedDocumentLeavesTheListAndThePhone()
        {
            if (Isolation.Run(this)) return;
            using var phone = Phone.StartLoggedIn();
            OpenCommunication(phone);
            // Where the image is written when downloaded. The test waits for the file before
            // deleting so the delete has a file to remove.
            var path = Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "radiografie.png");
            phone.Execute((System.Windows.Input.ICommand)phone.Get("ViewCommand"), Items(phone).Single(i => i.Document?.Name == "radiografie"));
            phone.Shown<ImageViewerPage>();
            phone.Until(() => File.Exists(path), "the image downloaded");
            phone.Back();
            phone.Shown<CommunicationPage>();

            var card = DocumentCard(phone, "radiografie.png");
            phone.Tap(phone.Device.RunOnMain(() => card.FindByName<Frame>("ExpandFrame")));
            // The confirm dialog's answer is set before the delete tap that shows it.
            phone.Device.AnswerDialog(true);
            // The delete control is the last view with a gesture in the expanded grid.
            phone.Tap(phone.All<View>(phone.Device.RunOnMain(() => card.FindByName<Grid>("ExpandableGrid"))).Last(v => v.GestureRecognizers.Count > 0));
            phone.Until(() => !((List<CommunicationItem>)Phone.Get(phone.Page.BindingContext, "Items")).Any(i => i.Document?.Name == "radiografie"), "the document gone");
            Assert.Contains($"[alert] {TextResource.Warning}: {TextResource.ConfirmDeleteMessage}", phone.Device.Dialogs);
            int patientId = phone.Device.RunOnMain(() => App.Patient.Id);
            Assert.DoesNotContain(DocumentsRepository.GetAllAsync(patientId).Result, d => d.Name == "radiografie");
            // Deleting removes the list item, the repository row and the downloaded file.
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void D4_AddedDocumentIsOnePdfStoredAndUploaded()
        {
            if (Isolation.Run(this)) return;
            using var phone = Phone.StartLoggedIn();
            // The picked file is set before the page opens, so camera, gallery and files all
            // return the same picture.
            var picture = PickedFile(phone, "poza.png");
            OpenCommunication(phone);
            phone.Execute("NavigateToAddDocumentCommand");
            phone.Shown<AddDocumentPage>();
            foreach (var source in new[] { "AddFromCameraCommand", "AddFromLibraryCommand", "AddFromFilesCommand" })
            {
                // The last btnAdd button reveals the source buttons, checked before each source
                // command runs. WaitIdle lets each pick finish.
                phone.Tap(phone.All<Button>().Last(b => b.StyleId == "btnAdd"));
                Assert.True((bool)phone.Get("AddDocumentButtonsVisible"));
                phone.Execute(source);
                phone.Device.WaitIdle();
            }
            // A file of another type is refused (picked a while later: a second pick within 2 s is ignored).
            System.Threading.Thread.Sleep(2000);
            File.WriteAllText(Path.ChangeExtension(picture, ".txt"), "x");
            // The next pick returns the text file, which the page refuses with the allowed-types
            // warning.
            Environment.SetEnvironmentVariable("GARBEREX_DEVICE_PICK", Path.ChangeExtension(picture, ".txt"));
            phone.Execute("AddFromFilesCommand");
            Assert.Contains($"[alert] {TextResource.Warning}: {TextResource.AllowedMimeTypesWarning}", phone.Device.Dialogs);
            // The three pictures stay; the entry with no name is the empty Add slot, so it is left
            // out of the count.
            Assert.Equal(3, ((IEnumerable<FileModel>)phone.Get("Files")).Count(f => f.Name != null));
            // A late second result for the finished pick changes nothing.
            var activity = phone.Device.Activity;
            // A null result for the finished pick, delivered on the main thread to the picker
            // service's intent handler.
            phone.Device.RunOnMain(() => garbeRex.Patient.Droid.Services.CrossFilePickerService.ProcessIntent(activity, null));

            // MedicalButton shows the medical grid, where type, date, issuer and observations are
            // set.
            phone.Tap(phone.Named<Button>("MedicalButton"));
            var medical = phone.Named<Grid>("MedicalGrid");
            Assert.True(phone.Device.RunOnMain(() => medical.IsVisible));
            // The chosen type becomes the saved document's name, which is how it is found below.
            phone.Set("SelectedDocumentType", TextResource.LabResults);
            phone.Set("IssuedDate", DateTime.Today.AddDays(-2));
            phone.Set("Issuer", "Laborator Cluj");
            phone.Set("MedicalObservations", "Hemoleucograma");
            phone.Execute("SaveCommand");
            phone.Shown<CommunicationPage>();
            // A server id above zero on the listed document marks it as uploaded.
            phone.Until(() => ((List<CommunicationItem>)Phone.Get(phone.Page.BindingContext, "Items")).Any(i => i.Document?.Name == TextResource.LabResults && i.Document.ServerId > 0), "the document uploaded");

            int patientId = phone.Device.RunOnMain(() => App.Patient.Id);
            var saved = DocumentsRepository.GetAllAsync(patientId).Result.Single(d => d.Name == TextResource.LabResults);
            Assert.Equal(".pdf", Path.GetExtension(saved.FileName));
            // The three pictures are saved as a single PDF of three pages, one per picture.
            Assert.Equal(3, new Syncfusion.Pdf.Parsing.PdfLoadedDocument(new MemoryStream(Storage.Read(saved.FileName))).PageCount);
            lock (phone.Store)
            {
                // The server row with the same id carries the issuer, the observations under
                // Observations and the medical flag, and its file bytes equal the phone's.
                var uploaded = phone.Store.Documents.Single(d => d.L("Id") == saved.ServerId);
                Assert.Equal("Laborator Cluj", uploaded.S("Issuer"));
                Assert.Equal("Hemoleucograma", uploaded.S("Observations"));
                Assert.True(uploaded.B("Medical"));
                Assert.Equal(Storage.Read(saved.FileName), phone.Store.Files[saved.ServerId]);
            }

            // Not medical: a name and observations.
            Environment.SetEnvironmentVariable("GARBEREX_DEVICE_PICK", picture);
            phone.Execute("NavigateToAddDocumentCommand");
            phone.Shown<AddDocumentPage>();
            phone.Execute("AddFromFilesCommand");
            phone.Set("Name", "Vaccin");
            phone.Set("NonMedicalObservations", "Rapel");
            phone.Execute("SaveCommand");
            phone.Shown<CommunicationPage>();
            phone.Until(() => ((List<CommunicationItem>)Phone.Get(phone.Page.BindingContext, "Items")).Any(i => i.Document?.Name == "Vaccin" && i.Document.ServerId > 0), "the second document uploaded");
            lock (phone.Store)
                Assert.Contains(phone.Store.Documents, d => d.S("Name") == "Vaccin" && d.S("Observations") == "Rapel" && !d.B("Medical"));
        }

        [Fact]
        public void D5_FilesSharedIntoTheAppFillTheAddDocumentPage()
        {
            if (Isolation.Run(this)) return;
            using var phone = Phone.StartLoggedIn();
            var picture = PickedFile(phone, "poza.png");
            // A PDF next to the picture in the same temporary directory, with the bytes of the
            // server's file 1.
            var pdf = Path.Combine(Path.GetDirectoryName(picture), "scan.pdf");
            lock (phone.Store)
                File.WriteAllBytes(pdf, phone.Store.Files[1]);
            // An ActionSendMultiple intent with both file URIs in ExtraStream, delivered to the
            // app as a share from elsewhere.
            var intent = new Intent(Intent.ActionSendMultiple);
            intent.PutParcelableArrayListExtra(Intent.ExtraStream, new List<Android.OS.IParcelable>
            {
                Android.Net.Uri.FromFile(new Java.IO.File(picture)),
                Android.Net.Uri.FromFile(new Java.IO.File(pdf))
            });
            phone.Device.DeliverIntent(intent);

            phone.Shown<AddDocumentPage>();
            phone.Until(() => ((IEnumerable<FileModel>)Phone.Get(phone.Page.BindingContext, "Files")).Count() == 3, "the shared files");
            var files = ((IEnumerable<FileModel>)phone.Get("Files")).ToList();
            // Shared files are listed in the intent's order followed by the Add slot with no name,
            // and the PDF keeps its bytes unchanged.
            Assert.Equal(new[] { "poza.png", "scan.pdf", null }, files.Select(f => f.Name));
            Assert.Equal(File.ReadAllBytes(pdf), files[1].Data);
            phone.Back();
            phone.Shown<CommunicationPage>();

            // Only refused files shared: the page keeps its Add slot.
            var text = Path.ChangeExtension(picture, ".txt");
            File.WriteAllText(text, "x");
            var refused = new Intent(Intent.ActionSendMultiple);
            refused.PutParcelableArrayListExtra(Intent.ExtraStream, new List<Android.OS.IParcelable> { Android.Net.Uri.FromFile(new Java.IO.File(text)) });
            phone.Device.DeliverIntent(refused);
            phone.Shown<AddDocumentPage>();
            phone.Until(() => phone.Device.Dialogs.Contains($"[alert] {TextResource.Warning}: {TextResource.AllowedMimeTypesWarning}"), "the file refused");
            // The extra half second lets any late addition show before asserting that only the Add
            // slot remains.
            System.Threading.Thread.Sleep(500);
            Assert.Null(Assert.Single((IEnumerable<FileModel>)phone.Get("Files")).Name);
        }

        [Fact]
        public void D6_ThreadShowsMessagesMarksThemReadAndOpensAttachments()
        {
            if (Isolation.Run(this)) return;
            // Started on the home screen, so the rows seeded below are on the server before the
            // login.
            using var phone = Phone.StartAtHome();
            lock (phone.Store)
            {
                // Two messages with Status 0 from physician 2, each linked to its document through
                // DocumentId and MessageId. Their files reuse seeded files 2 and 1.
                phone.Store.Messages.Add(new JsonObject { ["Id"] = 20, ["PatientId"] = 1, ["PhysicianId"] = 2, ["Subject"] = "Ecografie", ["Content"] = "Imaginea.", ["Date"] = DateTime.Now.AddHours(-2), ["Received"] = true, ["Status"] = 0, ["DocumentId"] = 31 });
                phone.Store.Messages.Add(new JsonObject { ["Id"] = 21, ["PatientId"] = 1, ["PhysicianId"] = 2, ["Subject"] = "Ecografie", ["Content"] = "Raportul.", ["Date"] = DateTime.Now.AddHours(-1), ["Received"] = true, ["Status"] = 0, ["DocumentId"] = 32 });
                phone.Store.Documents.Add(new JsonObject { ["Id"] = 31, ["PatientId"] = 1, ["MessageId"] = 20, ["Name"] = "eco", ["FileName"] = "eco.png", ["Medical"] = false, ["IssuedDate"] = DateTime.Now, ["LastModified"] = DateTime.Now });
                phone.Store.Documents.Add(new JsonObject { ["Id"] = 32, ["PatientId"] = 1, ["MessageId"] = 21, ["Name"] = "raport", ["FileName"] = "raport.pdf", ["Medical"] = false, ["IssuedDate"] = DateTime.Now, ["LastModified"] = DateTime.Now });
                phone.Store.Files[31] = phone.Store.Files[2];
                phone.Store.Files[32] = phone.Store.Files[1];
            }
            phone.LogIn(Phone.User, Phone.Password);
            phone.Shown<Views.MainPage>();
            OpenCommunication(phone);
            // Finds the thread whose last message is from physician 2 and taps its first view with
            // a gesture.
            var row = phone.All<MessageItemView>().Single(v => phone.Device.RunOnMain(() => ((CommunicationItem)v.BindingContext).GroupedMessage.LastMessage.Physician.Id) == 2);
            phone.Tap(phone.All<View>(row).First(v => v.GestureRecognizers.Count > 0));
            phone.Shown<MessagesPage>();
            phone.Until(() => !(bool)Phone.Get(phone.Page.BindingContext, "IsRefreshing"), "the messages");
            var messages = (List<Message>)phone.Get("Messages");
            // The thread shows server ids 3, 4, 20 and 21 in that order.
            Assert.Equal(new long[] { 3, 4, 20, 21 }, messages.Select(m => m.ServerId));
            lock (phone.Store)
                Assert.All(phone.Store.Messages.Where(m => m.L("PhysicianId") == 2), m => Assert.Equal(1, m.L("Status")));
            int patientId = phone.Device.RunOnMain(() => App.Patient.Id);
            Assert.All(MessagesRepository.GetAllAsync(patientId, 2).Result, m => Assert.Equal(MessageStatus.Read, m.Status));

            phone.Execute("CallCommand");
            // CallCommand dials the thread physician's number.
            Assert.Contains("[device] dial 0264100102", phone.Output);

            // The PDF: opened, shared, closed; the second time from the phone.
            var pdfView = phone.Named<PdfView>("pdfView");
            OpenAttachment(phone, 21);
            phone.Until(() => pdfView.IsVisible && Phone.Get(phone.Page.BindingContext, "PdfStream") != null, "the PDF open");
            phone.Execute("ShareCommand");
            Assert.Matches(@"\[device\] share .*raport\.pdf", phone.Output);
            phone.Execute("CloseAttachmentCommand");
            phone.Until(() => !pdfView.IsVisible, "the PDF closed");
            lock (phone.Store)
                phone.Store.Files.Remove(32);
            OpenAttachment(phone, 21);
            phone.Until(() => pdfView.IsVisible, "the PDF open from the phone");
            phone.Execute("CloseAttachmentCommand");

            // The image: opened, turned a quarter, closed.
            var imageView = phone.Named<ImageView>("imageView");
            OpenAttachment(phone, 20);
            phone.Until(() => imageView.IsVisible && Phone.Get(phone.Page.BindingContext, "ImageSource") != null, "the image open");
            var editor = phone.All<SfImageEditor>(imageView).Single();
            // The only image button without a command is tapped once. The editor's private _angle
            // field, read by reflection, is then 90.
            phone.Tap(phone.All<ImageButton>(imageView).Single(b => b.Command == null));
            Assert.Equal(90, typeof(SfImageEditor).GetField("_angle", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(editor));
            phone.Execute("CloseAttachmentCommand");
            phone.Until(() => !imageView.IsVisible, "the image closed");

            // A new message that the server no longer has: marking it read fails; its attachment is still kept.
            lock (phone.Store)
            {
                // Message 22 with its attachment 33 reaches the phone through the refresh below
                // and is then removed from the server, so reopening the thread cannot mark it read
                // there.
                phone.Store.Messages.Add(new JsonObject { ["Id"] = 22, ["PatientId"] = 1, ["PhysicianId"] = 2, ["Subject"] = "Ecografie", ["Content"] = "Alta imagine.", ["Date"] = DateTime.Now.AddMinutes(-30), ["Received"] = true, ["Status"] = 0, ["DocumentId"] = 33 });
                phone.Store.Documents.Add(new JsonObject { ["Id"] = 33, ["PatientId"] = 1, ["MessageId"] = 22, ["Name"] = "eco2", ["FileName"] = "eco2.png", ["Medical"] = false, ["IssuedDate"] = DateTime.Now, ["LastModified"] = DateTime.Now });
                phone.Store.Files[33] = phone.Store.Files[2];
            }
            phone.Back();
            phone.Shown<CommunicationPage>();
            phone.Execute("RefreshCommand");
            phone.Until(() => !(bool)Phone.Get(phone.Page.BindingContext, "IsRefreshing"), "the refresh done");
            lock (phone.Store)
                phone.Store.Messages.RemoveAll(m => m.L("Id") == 22);
            row = phone.All<MessageItemView>().Single(v => phone.Device.RunOnMain(() => ((CommunicationItem)v.BindingContext).GroupedMessage.LastMessage.Physician.Id) == 2);
            phone.Tap(phone.All<View>(row).First(v => v.GestureRecognizers.Count > 0));
            phone.Shown<MessagesPage>();
            phone.Until(() => !(bool)Phone.Get(phone.Page.BindingContext, "IsRefreshing"), "the messages");
            // The failure shows the server error alert joined with the local update warning.
            Assert.Contains($"[alert] {TextResource.Warning}: {TextResource.ServerError} {TextResource.WarningLocalMessagesUpdate}", phone.Device.Dialogs);
            // The image view is fetched again because the thread page was opened anew.
            imageView = phone.Named<ImageView>("imageView");
            OpenAttachment(phone, 22);
            phone.Until(() => imageView.IsVisible, "the image open");
            // The local row still carries its attachment's file name even though the server no
            // longer has the message.
            Assert.Equal("eco2.png", MessagesRepository.GetAllAsync(patientId, 2).Result.Single(m => m.ServerId == 22).Attachment.FileNameWithExtension);
        }

        [Fact]
        public void D7_WrittenMessageIsSavedPostedWithItsAttachment()
        {
            if (Isolation.Run(this)) return;
            using var phone = Phone.StartLoggedIn();
            // The picked picture is what AddAttachmentCommand attaches.
            PickedFile(phone, "poza.png");
            OpenCommunication(phone);
            phone.Execute("NavigateToAddMessageCommand");
            phone.Shown<AddMessagePage>();
            // The page is ready once a physician is selected.
            phone.Until(() => Phone.Get(phone.Page.BindingContext, "SelectedPhysician") != null, "the physicians");
            phone.Execute("ShowFilterCommand");
            var filter = phone.Named<PhysiciansFilterView>("FilterView");
            var name = phone.All<Entry>(filter).Single();
            // Typing pop into the filter entry leaves only physician 2. Selecting it hides the
            // filter.
            phone.Device.RunOnMain(() => name.Text = "pop");
            var list = phone.All<ListView>(filter).Single();
            var found = phone.Device.RunOnMain(() => ((IEnumerable<Physician>)list.ItemsSource).ToList());
            Assert.Equal(new long[] { 2 }, found.Select(p => p.Id));
            phone.Device.RunOnMain(() => list.SelectedItem = found[0]);
            Assert.False(phone.Device.RunOnMain(() => filter.IsVisible));
            phone.Set("Subject", "Analize");
            phone.Set("Content", "Va trimit analizele.");
            phone.Execute("AddAttachmentCommand");
            phone.Until(() => Phone.Get(phone.Page.BindingContext, "Attachment") != null, "the attachment");

            // The network is lost for the message, then for its attachment; each send again posts what the server lacks.
            string serverError = $"[alert] {TextResource.Warning}: {TextResource.ServerError}";
            // The dialog counts tell the two failures apart. The cut moves from the messages path
            // to the documents path between sends, and after the using block ends the third send
            // goes through.
            using (var network = new Network { Lost = "/api/patient/messages" })
            {
                phone.Execute("SendCommand");
                phone.Until(() => phone.Device.Dialogs.Count(d => d == serverError) == 1, "the message not sent");
                network.Lost = "/api/patient/documents";
                phone.Execute("SendCommand");
                phone.Until(() => phone.Device.Dialogs.Count(d => d == serverError) == 2, "the attachment not sent");
            }
            phone.Execute("SendCommand");
            phone.Shown<CommunicationPage>();

            int patientId = phone.Device.RunOnMain(() => App.Patient.Id);
            var saved = MessagesRepository.GetAllAsync(patientId, 2).Result.Single(m => m.Subject == "Analize");
            lock (phone.Store)
            {
                var posted = phone.Store.Messages.Single(m => m.S("Subject") == "Analize");
                // The posted message keeps the local row's server id, physician 2 and the content.
                // Its DocumentId is the attachment's server id, and the stored file bytes equal
                // the phone's.
                Assert.Equal(saved.ServerId, posted.L("Id"));
                Assert.Equal(2, posted.L("PhysicianId"));
                Assert.Equal("Va trimit analizele.", posted.S("Content"));
                Assert.Equal(saved.Attachment.ServerId, posted.L("DocumentId"));
                Assert.Equal(Storage.Read(saved.Attachment.FileNameWithExtension), phone.Store.Files[saved.Attachment.ServerId]);
            }

            // From a thread the recipient is its physician.
            phone.Tap(phone.All<View>(phone.All<MessageItemView>().First()).First(v => v.GestureRecognizers.Count > 0));
            phone.Shown<MessagesPage>();
            var physician = (Physician)phone.Get("Physician");
            phone.Execute("NavigateToAddMessagePageCommand");
            phone.Shown<AddMessagePage>();
            Assert.Equal(physician.Id, ((Physician)phone.Get("SelectedPhysician")).Id);
            phone.Set("Subject", "Multumesc");
            phone.Set("Content", "Multumesc.");
            phone.Execute("SendCommand");
            phone.Shown<MessagesPage>();
            lock (phone.Store)
                Assert.Contains(phone.Store.Messages, m => m.S("Subject") == "Multumesc" && m.L("PhysicianId") == physician.Id);
        }

        [Fact]
        public void D8_MessagePushIsStoredOnceAndCountedOnHome()
        {
            if (Isolation.Run(this)) return;
            using var phone = Phone.StartLoggedIn();
            int patientId = phone.Device.RunOnMain(() => App.Patient.Id);
            // The home badge is expected to read this sum of local documents and messages plus one
            // after the push.
            int before = DocumentsRepository.CountAsync(patientId).Result + MessagesRepository.CountAsync(patientId).Result;
            var push = new Dictionary<string, string>
            {
                ["title"] = "Dr. Ionescu Maria",
                ["body"] = "Rezultate",
                ["MESSAGE_KEY"] = "{\"Id\":40,\"PatientId\":1,\"Subject\":\"Rezultate\",\"Content\":\"Sunt gata.\",\"Date\":\"" + DateTime.Now.ToString("s") + "\",\"Received\":true,\"Status\":0,\"Physician\":{\"Id\":1,\"FirstName\":\"Maria\",\"LastName\":\"Ionescu\"}}"
            };
            OpenCommunication(phone);
            // The same push with message id 40 is received and tapped twice. The badge stays at
            // before plus one both times, and a single row is stored.
            for (int i = 0; i < 2; i++)
            {
                // Received, then the user taps the notification: the app gets its data.
                phone.Device.RunOnMain(() => new Plugin.FirebasePushNotification.PNFirebaseMessagingService().OnMessageReceived(push));
                // The notification tap is an intent whose extras are the push's data pairs.
                var tap = new Intent();
                foreach (var pair in push)
                    tap.PutExtra(pair.Key, pair.Value);
                phone.Device.DeliverIntent(tap);
                // The tap lands on the home page, so the first round reopens the communication
                // list to start the second round from the same place.
                phone.Shown<Views.MainPage>();
                phone.Until(() => (int)Phone.Get(phone.Page.BindingContext, "DocumentNotificationValue") == before + 1, "the message counted");
                if (i == 0)
                    OpenCommunication(phone);
            }
            // The notification is logged with its title and body.
            Assert.Contains("[push] notification: Dr. Ionescu Maria Rezultate", phone.Output);
            Assert.Single(MessagesRepository.GetAllAsync(patientId, 1).Result, m => m.ServerId == 40);
        }

        /// <summary>Takes the network away from the app's requests to the path Lost, as a lost connection does.</summary>
        sealed class Network : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>, IDisposable
        {
            /// <summary>
            /// Holds the subscription to all listeners and the one to each HTTP handler listener,
            /// all disposed together.
            /// </summary>
            readonly List<IDisposable> _subscriptions = new List<IDisposable>();

            /// <summary>
            /// Subscribing in the constructor makes the cut active at once; AllListeners reports
            /// listeners created earlier as well as later ones.
            /// </summary>
            public Network() => _subscriptions.Add(DiagnosticListener.AllListeners.Subscribe(this));

            public string Lost { get; set; }

            public void OnNext(DiagnosticListener listener)
            {
                // Only the HTTP handler's listener is followed.
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    _subscriptions.Add(listener.Subscribe(this));
            }

            public void OnNext(KeyValuePair<string, object> e)
            {
                // At each outgoing request start, the request is read by reflection from the
                // payload's Request property. When its path equals Lost, the exception is thrown
                // inside the synchronous diagnostic write, so that request fails; while Lost is
                // null no path matches.
                if (e.Key == "System.Net.Http.HttpRequestOut.Start" && ((HttpRequestMessage)e.Value.GetType().GetProperty("Request").GetValue(e.Value)).RequestUri.AbsolutePath == Lost)
                    throw new HttpRequestException("No network.");
            }

            public void OnError(Exception error) { }

            public void OnCompleted() { }

            /// <summary>
            /// Ending every subscription stops the cut, so requests after disposal reach the
            /// server.
            /// </summary>
            public void Dispose() => _subscriptions.ForEach(s => s.Dispose());
        }

        /// <summary>Writes the server's seeded image to a file of the phone's user and lets the camera, the
        /// gallery and the file picker pick it.</summary>
        static string PickedFile(Phone phone, string name)
        {
            // Each call writes into a new temporary subdirectory, copying the server's file 2
            // under the given name.
            var path = Path.Combine(Directory.CreateTempSubdirectory("garbeRex-pick").FullName, name);
            lock (phone.Store)
                File.WriteAllBytes(path, phone.Store.Files[2]);
            Environment.SetEnvironmentVariable("GARBEREX_DEVICE_PICK", path);
            return path;
        }

        static void TapDocumentsTile(Phone phone) =>
            phone.Tap(phone.All<View>(phone.All<DocumentsMenuItem>().Single()).First(v => v.GestureRecognizers.Count > 0));

        /// <summary>Home → the Communication tile; waits for the list to load.</summary>
        static void OpenCommunication(Phone phone)
        {
            TapDocumentsTile(phone);
            phone.Shown<CommunicationPage>();
            phone.Until(() => !(bool)Phone.Get(phone.Page.BindingContext, "IsRefreshing"), "the communication loaded");
        }

        /// <summary>
        /// The current page's Items as the list of communication items.
        /// </summary>
        static List<CommunicationItem> Items(Phone phone) => (List<CommunicationItem>)phone.Get("Items");

        /// <summary>
        /// The document card whose bound document has exactly this file name with extension, read
        /// on the main thread.
        /// </summary>
        static DocumentItemView DocumentCard(Phone phone, string fileName) =>
            phone.All<DocumentItemView>().Single(v => phone.Device.RunOnMain(() => ((CommunicationItem)v.BindingContext).Document.FileName) == fileName);

        /// <summary>Taps the attachment of the message with that server id in the thread.</summary>
        static void OpenAttachment(Phone phone, long serverId)
        {
            // The attachment frame bound to the message with this server id. Other binding
            // contexts give null and never match, and Single requires exactly one.
            var frame = phone.All<Frame>().Single(f => f.StyleId == "AttachmentFrame" && phone.Device.RunOnMain(() => (f.BindingContext as Message)?.ServerId) == serverId);
            phone.Tap(frame);
        }
    }
}
