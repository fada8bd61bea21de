/*
 * Drives the combined documents-and-messages list and its commands. Items are read only from local
 * repositories, merged and sorted with CommunicationComparer. A refresh checks the login token and
 * network, uploads local documents and messages not yet sent, saves the server's lists into the
 * repositories, then reloads the list locally. The static LastRefresh is shared by every instance
 * and limits automatic refreshes on navigation to one per five minutes. Viewing sends PDFs and
 * images to in-app pages and other files to an external app, downloading the file first when no
 * local copy exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Business.Repositories;
using garbeRex.Patient.Business.Translations;
using garbeRex.Patient.Sections.Documents.Helpers;
using garbeRex.Patient.Sections.Documents.Models;
using garbeRex.Patient.Sections.Documents.Views;
using garbeRex.Patient.Sections.Messages.Views;
using garbeRex.Patient.Services;
using garbeRex.Patient.Utils;
using garbeRex.Patient.Views;
using garbeRex.Shared.Commands;
using garbeRex.Shared.Utils;

namespace garbeRex.Patient.Sections.Documents.ViewModels
{
	public class MainPageViewModel : garbeRex.Patient.ViewModels.ViewModelBase
	{
		/// <summary>
		/// Because it starts at MinValue, the first navigation always exceeds the five-minute
		/// threshold and refreshes. It is set only after a refresh gets through all of its sync
		/// steps without throwing.
		/// </summary>
		public static DateTime LastRefresh = DateTime.MinValue;

		private List<CommunicationItem> _items;
		/// <summary>
		/// The list is not observable, so every reload assigns a new list and this notification is
		/// the only update signal to the view.
		/// </summary>
		public List<CommunicationItem> Items
		{
			get { return _items; }
			set
			{
				_items = value;
				RaisePropertyChanged(nameof(Items));
			}
		}

		private bool _isRefreshing;
		public bool IsRefreshing
		{
			get { return _isRefreshing; }
			set
			{
				_isRefreshing = value;
				RaisePropertyChanged(nameof(IsRefreshing));
			}
		}

		private bool _viewDocumentVisible;
		public bool ViewDocumentVisible
		{
			get { return _viewDocumentVisible; }
			set
			{
				_viewDocumentVisible = value;
				RaisePropertyChanged(nameof(ViewDocumentVisible));
			}
		}

		private Stream _pdfStream;
		public Stream PdfStream
		{
			get { return _pdfStream; }
			set
			{
				_pdfStream = value;
				RaisePropertyChanged(nameof(PdfStream));
			}
		}

		/// <summary>
		/// Reads only local repositories for the current patient and does no network work. Refresh
		/// calls it after syncing so the view shows the saved server data.
		/// </summary>
		private async Task LoadCommunicationItems()
		{
			var documents = await DocumentsRepository.GetAllAsync(App.Patient.Id);
			var groupedMessages = await MessagesRepository.GetAllGroupedAsync(App.Patient.Id);
			// The list is built on a pool thread and Items is assigned back on the caller's
			// thread, so the PropertyChanged notification is raised there.
			this.Items = await Task.Run(() =>
			{
				var list = new List<CommunicationItem>();
				// Each document becomes one entry dated by its LastModified value.
				foreach (var document in documents)
				{
					var item = new CommunicationItem()
					{
						Document = document,
						Date = document.LastModified
					};
					list.Add(item);
				}

				// Each thread is dated by its last message, so a thread with newer activity sorts
				// higher.
				foreach (var groupedMessage in groupedMessages)
				{
					var item = new CommunicationItem()
					{
						GroupedMessage = groupedMessage,
						Date = groupedMessage.LastMessage.Date
					};
					list.Add(item);
				}

				list.Sort(new CommunicationComparer());
				return list.ToList();
			});
		}

		/// <summary>
		/// Opens a document that is neither a PDF nor an image with the platform's default handler.
		/// A local copy in AppDataDirectory is used when present. Otherwise, for a document with a
		/// ServerId above zero, the file is downloaded, saved and recorded before opening. With
		/// neither, the method returns silently.
		/// </summary>
		private async Task OpenDocumentInAnotherApp(Document document)
		{
			try
			{
				var path = Path.Combine(FileSystem.AppDataDirectory, document.FileName);
				if (File.Exists(path))
				{
					await Launcher.OpenAsync(new OpenFileRequest()
					{
						Title = Path.GetFileNameWithoutExtension(document.Name),
						File = new ReadOnlyFile(path)
					});
					return;
				}

				if (document.ServerId > 0)
				{
					var response = await ApiService.Current.GetDocumentFile(document.ServerId);
					if (response.IsSuccessStatusCode)
					{
						var fileData = await response.Content.ReadAsByteArrayAsync();
						// FileName is replaced by the name of the path actually written, so the
						// File.Exists check above finds the file next time.
						var newPath = Storage.Save(document.FileName, fileData);

						document.FileName = Path.GetFileName(newPath);
						document.SyncDate = DateTime.Now;
						// SyncDate and the new FileName are persisted before the file is opened.
						await DocumentsRepository.UpdateAsync(document);

						await Launcher.OpenAsync(new OpenFileRequest()
						{
							Title = Path.GetFileNameWithoutExtension(document.Name),
							File = new ReadOnlyFile(newPath)
						});
					}
					else
					{
						// An unauthorized response shows the same warning as other failures but is
						// not logged.
						if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
						{
							await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.AllowedViewMimeTypesWarning, TextResource.Close);
						}
						else
						{
							AppCenter.Current.LogException(new Exception($"{response.StatusCode} {response.ReasonPhrase}")
							{
								Source = "OpenDocumentInAnotherApp; documentId=" + document.ServerId
							});
							
							await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.AllowedViewMimeTypesWarning, TextResource.Close);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Any exception from the download, the save or the launcher is logged and shown as
				// the same warning.
				AppCenter.Current.LogException(ex);
				await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.AllowedViewMimeTypesWarning, TextResource.Close);
			}
		}

		/// <summary>
		/// The indicator is shown and local data appears after a short delay. The server sync runs
		/// only when the last completed refresh is over five minutes old: if LastRefresh was four
		/// minutes ago, only the local load runs. Refresh also clears IsRefreshing in its finally
		/// block.
		/// </summary>
		public override async void OnNavigatedTo()
		{
			IsRefreshing = true;
			await Task.Delay(500);
			await LoadCommunicationItems();
			if (DateTime.Now.Subtract(LastRefresh).TotalMinutes > 5)
			{
				await this.Refresh();
			}
			IsRefreshing = false;
		}

		/// <summary>
		/// Only the force_refresh key triggers work here, and it syncs regardless of LastRefresh.
		/// Without that key this overload does nothing.
		/// </summary>
		public override async void OnNavigatedTo(garbeRex.Patient.Models.NavigationParameters parameters)
		{
			if (parameters.ContainsKey("force_refresh"))
			{
				IsRefreshing = true;
				await Task.Delay(500);
				await LoadCommunicationItems();
				await this.Refresh();
				IsRefreshing = false;
			}
		}

		public override void OnNavigatedFrom()
		{
			PdfStream?.Dispose();
		}

		private TapCommand _navigateToAddDocumentCommand;
		public TapCommand NavigateToAddDocumentCommand
		{
			get
			{
				// Created on first access and reused afterwards. The other command properties
				// below follow the same pattern.
				return _navigateToAddDocumentCommand
				   ?? (_navigateToAddDocumentCommand = new TapCommand(async () => await NavigateToAddDocumentPage(), 1000));
			}
		}
		private Task NavigateToAddDocumentPage()
		{
			return Shell.Current.Navigation.PushAsync(new AddDocumentPage());
		}

		private TapCommand _navigateToAddMessageCommand;
		public TapCommand NavigateToAddMessageCommand
		{
			get
			{
				return _navigateToAddMessageCommand
				   ?? (_navigateToAddMessageCommand = new TapCommand(async () => await NavigateToAddMessagePage(), 1000));
			}
		}
		private Task NavigateToAddMessagePage()
		{
			return Shell.Current.Navigation.PushAsync(new AddMessagePage());
		}

		private TapCommand _navigateToQuestionnairesCommand;
		public TapCommand NavigateToQuestionnairesCommand
		{
			get
			{
				return _navigateToQuestionnairesCommand
				   ?? (_navigateToQuestionnairesCommand = new TapCommand(async () => await NavigateToQuestionnaires(), 1000));
			}
		}
		private Task NavigateToQuestionnaires()
		{
			// Questionnaires are not available, so this only shows an informational alert.
			return Shell.Current.DisplayAlert(string.Empty, TextResource.NoQuestionnairesFunctionality, TextResource.Close);
		}

		private TapCommand<object> _deleteCommand;
		public TapCommand<object> DeleteCommand
		{
			get
			{
				return _deleteCommand
				   ?? (_deleteCommand = new TapCommand<object>(async (obj) => await Delete(obj)));
			}
		}
		/// <summary>
		/// Deletes only the document side of an entry. The user must confirm first; declining
		/// returns without changes. Exceptions are logged with no alert shown.
		/// </summary>
		private async Task Delete(object communicationItem)
		{
			try
			{
				if (!await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.ConfirmDeleteMessage, TextResource.Yes, TextResource.Cancel))
				{
					return;
				}

				var document = (communicationItem as CommunicationItem).Document;
				var result = await DocumentsRepository.DeleteAsync(document.Id);
				if (result)
				{
					// The local file is removed only after the repository reports a successful
					// delete, and the list is then rebuilt from the repositories.
					Storage.Delete(document.FileName);   //delete locally
					await LoadCommunicationItems();   //remove from view
				}
			}
			catch (Exception e)
			{
				AppCenter.Current.LogException(e);
			}
		}

		private TapCommand<object> _viewCommand;
		public TapCommand<object> ViewCommand
		{
			get
			{
				return _viewCommand
				   ?? (_viewCommand = new TapCommand<object>(async (obj) => await View(obj)));
			}
		}
		/// <summary>
		/// The file name decides the route: PDFs open in PdfViewerPage, images in ImageViewerPage,
		/// and anything else in an external app.
		/// </summary>
		private async Task View(object communicationItem)
		{
			var document = (communicationItem as CommunicationItem).Document;

			if (document.FileName.IsPdf())
			{
				await Shell.Current.Navigation.PushAsync(new PdfViewerPage(document));
			}
			else if (document.FileName.IsImage())
			{
				await Shell.Current.Navigation.PushAsync(new ImageViewerPage(document));
			}
			else
			{
				await OpenDocumentInAnotherApp(document);
			}
		}

		private TapCommand<object> _navigateToMessagesCommand;
		public TapCommand<object> NavigateToMessagesCommand
		{
			get
			{
				return _navigateToMessagesCommand
				   ?? (_navigateToMessagesCommand = new TapCommand<object>(async (obj) => await NavigateToMessagesPage(obj)));
			}
		}
		/// <summary>
		/// The conversation is opened through the thread's last message, which MessagesPage
		/// receives.
		/// </summary>
		private async Task NavigateToMessagesPage(object communicationItem)
		{
			var message = (communicationItem as CommunicationItem).GroupedMessage.LastMessage;
			await Shell.Current.Navigation.PushAsync(new MessagesPage(message));
		}

		private Command _refreshCommand;
		public Command RefreshCommand
		{
			get
			{
				return _refreshCommand
				   ?? (_refreshCommand = new Command(async () => await Refresh()));
			}
		}
		/// <summary>
		/// Pending local documents, then pending messages, are uploaded before the server's lists
		/// are downloaded and saved. The upload steps report their own HTTP failures by alert and
		/// return normally, so a failed upload does not stop the download step or the LastRefresh
		/// update. Returning early when not logged in or offline leaves LastRefresh unchanged.
		/// </summary>
		private async Task Refresh()
		{
			try
			{
				IsRefreshing = true;

				// A null token means no login. The user may open LoginPage, and the refresh ends
				// either way.
				if (App.Token == null)
				{
					var result = await Shell.Current.DisplayAlert(TextResource.UnavailableFunctionality, TextResource.NotLoggedInDocument, TextResource.Authentication, TextResource.Close);
					if (result)
					{
						await Shell.Current.Navigation.PushAsync(new LoginPage());
					}
					return;
				}

				if (!await this.CheckNetworkConnection())
				{
					return;
				}

				await this.RefreshNotUploadedDocuments();
				await this.RefreshNotUploadedMessages();
				await this.RefreshAllCommunication();

				LastRefresh = DateTime.Now;
				await LoadCommunicationItems();
			}
			catch (Exception ex)
			{
				AppCenter.Current.LogException(ex);
				await Shell.Current.DisplayAlert(string.Empty, TextResource.ServerError, TextResource.Close);
			}
			finally
			{
				// Runs on every path, including both early returns, so the indicator never stays
				// on.
				IsRefreshing = false;
			}
		}

		/// <summary>
		/// Uploads each pending document's stored bytes one at a time. The reply body is
		/// deserialized as a string id, converted to long and stored as ServerId together with the
		/// sync time. The first failed response stops the loop, while documents already uploaded
		/// keep their updates.
		/// </summary>
		private async Task RefreshNotUploadedDocuments()
		{
			var documents = await DocumentsRepository.GetAllNotUploadedAsync(App.Patient.Id);
			foreach (var document in documents)
			{
				var fileContent = Storage.Read(document.FileName);
				var response = await ApiService.Current.PostDocumentFile(fileContent, document);
				if (response.IsSuccessStatusCode)
				{
					var json = await response.Content.ReadAsStringAsync();
					var documentId = await JsonUtils.DeserializeAsync<string>(json);
					// A non-numeric id makes Convert.ToInt64 throw; Refresh catches this and shows
					// a server error.
					document.ServerId = Convert.ToInt64(documentId);
					document.SyncDate = DateTime.Now;
					await DocumentsRepository.UpdateAsync(document);
				}
				else
				{
					// An unauthorized response shows the token-expired alert and stops without
					// logging. Any other status is logged and shows a server error.
					if (response.StatusCode== System.Net.HttpStatusCode.Unauthorized)
					{
						await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.TokenExpiredMessage, TextResource.Close);
						return;
					}

					AppCenter.Current.LogException(new Exception($"{response.StatusCode} {response.ReasonPhrase}")
					{
						Source = "Documents - Upload"
					});
					await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.ServerError, TextResource.Close);
					return;
				}
			}
		}

		/// <summary>
		/// Posts each pending message one at a time and stops at the first failure, with the same
		/// unauthorized and other-status handling as the document upload.
		/// </summary>
		private async Task RefreshNotUploadedMessages()
		{
			var messages = await MessagesRepository.GetAllNotUploadedAsync(App.Patient.Id);
			foreach (var message in messages)
			{
				// The local key is kept aside because the message object itself is posted with Id
				// cleared and the patient's server id. After success the local Id and local
				// PatientId are restored, so the repository updates the same row.
				var messageIdReserve = message.Id;
				message.Id = 0;
				message.PatientId = App.Patient.ServerId;

				var response = await ApiService.Current.PostMessage(message);
				if (response.IsSuccessStatusCode)
				{
					var json = await response.Content.ReadAsStringAsync();
					var createdMessage = await JsonUtils.DeserializeAsync<Message>(json);
					message.Id = messageIdReserve;
					// The server assigns the id of the created message, and it is kept separately
					// as ServerId.
					message.ServerId = createdMessage.Id;
					message.PatientId = App.Patient.Id;
					message.SyncDate = DateTime.Now;
					await MessagesRepository.UpdateAsync(message);
				}
				else
				{
					if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
					{
						await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.TokenExpiredMessage, TextResource.Close);
						return;
					}

					AppCenter.Current.LogException(new Exception($"{response.StatusCode} {response.ReasonPhrase}" + "request message PatientId= "+ message.PatientId + " App.Patient.ServerId=" + App.Patient.ServerId)
					{
						Source = "Messages - Refresh not uploaded"
					});
					await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.ServerError, TextResource.Close);
					return;
				}
			}
		}

		/// <summary>
		/// Messages and documents are requested in parallel and both bodies are read in parallel.
		/// Index 0 is messages and index 1 is documents, following the array order. Each list is
		/// saved only if its own response succeeded, so one failing endpoint does not block the
		/// other; failures produce no alert or log here.
		/// </summary>
		private async Task RefreshAllCommunication()
		{
			var responses = await Task.WhenAll(new[]
			{
				ApiService.Current.GetMessages(),
				ApiService.Current.GetDocuments()
			});

			var jsons = await Task.WhenAll(new[]
			{
				responses[0].Content.ReadAsStringAsync(),
				responses[1].Content.ReadAsStringAsync()
			});

			if (responses[0].IsSuccessStatusCode)
			{
				var messages = await JsonUtils.DeserializeAsync<List<Message>>(jsons[0]);
				await MessagesRepository.SaveAllAsync(messages, App.Patient.Id);
			}

			if (responses[1].IsSuccessStatusCode)
			{
				var documents = await JsonUtils.DeserializeAsync<List<Document>>(jsons[1]);
				await DocumentsRepository.SaveAllAsync(documents, App.Patient.Id);
			}
		}
	}
}
