/*
 * Collects one or more images or PDFs with descriptive fields and saves them as a single document
 * record. Files come from the photo library, the camera, the file picker, or files shared into the
 * app and passed in on navigation. The shared-file and picker paths check both type and size, and
 * the camera path checks size only. Each path fills the placeholder entry whose ImageSource is
 * null and then appends a fresh placeholder. Files is always replaced as a whole so that its
 * setter re-evaluates SaveCommand. Save merges the named entries into one PDF, stores a Document
 * for the current patient and navigates back.
 */
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Business.Repositories;
using garbeRex.Patient.Business.Translations;
using garbeRex.Patient.DependencyServices;
using garbeRex.Patient.Models;
using garbeRex.Patient.Sections.Documents.Models;
using garbeRex.Patient.Sections.Documents.Views;
using garbeRex.Patient.Services;
using garbeRex.Patient.Utils;
using garbeRex.Patient.ViewModels;
using garbeRex.Shared.Commands;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace garbeRex.Patient.Sections.Documents.ViewModels {
    public class AddDocumentPageViewModel : ViewModelBase {
        #region Proprietati

        /// <summary>
        /// Each of the three add commands sets this to false as its first step, even when the
        /// permission check then stops the command.
        /// </summary>
        private bool _addDocumentButtonsVisible;
        public bool AddDocumentButtonsVisible {
            get => _addDocumentButtonsVisible;
            set {
                _addDocumentButtonsVisible = value;
                RaisePropertyChanged("AddDocumentButtonsVisible");
            }
        }

        /// <summary>
        /// A fixed list of localized type names offered for medical documents; the one selected
        /// becomes the document name.
        /// </summary>
        private List<string> _documentTypes;
        public List<string> DocumentTypes {
            get => _documentTypes;
            set {
				_documentTypes = value;
				RaisePropertyChanged("DocumentTypes");
			}
        }

		/// <summary>
		/// Used as the document name when IsMedical is true, so a change re-evaluates SaveCommand,
		/// because CanSave requires it for medical documents.
		/// </summary>
		private string _selectedDocumentType;
		public string SelectedDocumentType {
			get => _selectedDocumentType;
			set {
				_selectedDocumentType = value;
				RaisePropertyChanged("SelectedDocumentType");
				SaveCommand.ChangeCanExecute();
			}
		}

        /// <summary>
        /// Starts at DateTime.Now from the constructor and is copied to the saved document only
        /// when IsMedical is true.
        /// </summary>
        private DateTime _issuedDate;
        public DateTime IssuedDate {
            get => _issuedDate;
            set {
				_issuedDate = value;
				RaisePropertyChanged("IssuedDate");
			}
        }

        private string _issuer;
        public string Issuer {
            get => _issuer;
            set {
				_issuer = value;
				RaisePropertyChanged("Issuer");
			}
        }

		/// <summary>
		/// Holds the chosen files plus trailing placeholder entries that have no Name and no
		/// ImageSource, which the add paths fill in place. The setter re-evaluates SaveCommand, so
		/// new entries are added by assigning a new collection rather than by adding to this one.
		/// </summary>
		private ObservableCollection<FileModel> _files;
		public ObservableCollection<FileModel> Files {
			get => _files;
			set {
				_files = value;
				RaisePropertyChanged("Files");
				SaveCommand.ChangeCanExecute();
			}
		}

		/// <summary>
		/// Switches between two rule sets: medical documents need SelectedDocumentType and use
		/// MedicalObservations, while other documents need Name and use NonMedicalObservations.
		/// </summary>
		private bool _isMedical;
		public bool IsMedical {
			get => _isMedical;
			set {
				_isMedical = value;
				RaisePropertyChanged("IsMedical");
				SaveCommand.ChangeCanExecute();
			}
		}

        /// <summary>
        /// Copied unchanged to the saved document; no validation depends on it.
        /// </summary>
        private bool _isPublic;
        public bool IsPublic {
            get => _isPublic;
            set {
                _isPublic = value;
                RaisePropertyChanged("IsPublic");
            }
        }

        /// <summary>
        /// The document name for non-medical documents; CanSave requires it only when IsMedical is
        /// false.
        /// </summary>
        private string _name;
        public string Name {
            get => _name;
            set {
				_name = value;
				RaisePropertyChanged("Name");
				SaveCommand.ChangeCanExecute();
			}
        }

		private string _medicalObservations;
		public string MedicalObservations {
			get => _medicalObservations;
			set {
				_medicalObservations = value;
				RaisePropertyChanged("MedicalObservations");
			}
		}

		private string _nonMedicalObservations;
		public string NonMedicalObservations {
			get => _nonMedicalObservations;
			set {
				_nonMedicalObservations = value;
				RaisePropertyChanged("NonMedicalObservations");
			}
		}

		#endregion Proprietati

		#region Constructori

		/// <summary>
		/// Assigning Files goes through its setter, which creates SaveCommand on first access.
		/// CanSave then returns false because the only entry is the unnamed placeholder.
		/// </summary>
		public AddDocumentPageViewModel() {
			Files = new ObservableCollection<FileModel> {
				new FileModel() // elementul Add
			};

			DocumentTypes = new List<string> {
				TextResource.MedicalLetter,
				TextResource.HospitalDischargeThicket,
				TextResource.MedicalCertificate,
				TextResource.VaccinationCertificate,
				TextResource.LabResults,
				TextResource.MedicalReport,
				TextResource.ImagisticsResults,
				TextResource.OtherInvestigationResults,
				TextResource.Prescription,
				TextResource.OtherDocument
			};

            IssuedDate = DateTime.Now;
        }

		#endregion Constructori

		#region Navigation
		/// <summary>
		/// Re-evaluates SaveCommand each time the page is shown, so the button reflects the current
		/// field values.
		/// </summary>
		public override void OnNavigatedTo() {
            SaveCommand.ChangeCanExecute();
        }

		/// <summary>
		/// Runs off the UI thread. Alerts and the new Files are therefore marshalled with
		/// MainThread, and Files is replaced as a whole rather than changed item by item.
		/// </summary>
		public override async void OnNavigatedTo(NavigationParameters parameters) {
			await Task.Run(async () => {
				try {
					// Only the "shared_files" key is handled. Each rejected file raises its own
					// alert, and the loop moves on to the next file.
					if (parameters.ContainsKey("shared_files")) {
						var sharedFiles = parameters["shared_files"] as List<CrossShareFile>;
						var newFiles = new ObservableCollection<FileModel>();
					
						foreach (CrossShareFile file in sharedFiles) {
							if (!Storage.IsValidFileType(file.FileName)) {
								await MainThread.InvokeOnMainThreadAsync(async () => await Shell.Current.DisplayAlert(
									TextResource.Warning,
									TextResource.AllowedMimeTypesWarning,
									TextResource.Close));
								continue;
							}
							if (!Storage.IsValidFileSize(file.FileData)) {
								await MainThread.InvokeOnMainThreadAsync(async () => await Shell.Current.DisplayAlert(
									TextResource.Warning,
									TextResource.AllowedFileSizeWarning,
									TextResource.Close));
								continue;
							}
						
							var fileModel = new FileModel {
								Name = file.FileName,
								Data = file.FileData
							};

							// PDFs get the bundled pdf.png icon. Other files are previewed from
							// their bytes, and the factory builds a new MemoryStream each time the
							// image loads.
							if (fileModel.Name.IsPdf()) {
								fileModel.ImageSource = ImageSource.FromFile("pdf.png");
							} else {
								fileModel.ImageSource = ImageSource.FromStream(() => new MemoryStream(fileModel.Data));
							}
							newFiles.Add(fileModel);
						}

						// Files is replaced only when at least one file was accepted, with the Add
						// slot appended. If every file is rejected, Files keeps its Add slot.
						if (newFiles.Count > 0) {
							newFiles.Add(new FileModel());
							MainThread.BeginInvokeOnMainThread(() => Files = newFiles);
						}
					}
				} catch (Exception ex) {
					AppCenter.Current.LogException(ex);
				}
			});
		}
		#endregion

		/// <summary>
		/// Fills the first entry with a null ImageSource from a library or camera photo. It reads
		/// the bytes at once, so the caller can dispose the MediaFile afterwards.
		/// </summary>
		private void HandleMediaFile(MediaFile file) {
			FileModel fileModel = Files.FirstOrDefault(f => f.ImageSource == null);
			if (fileModel != null) {
				fileModel.Name = Path.GetFileName(file.Path);
				fileModel.Data = File.ReadAllBytes(file.Path);
				fileModel.ImageSource = ImageSource.FromStream(() => new MemoryStream(fileModel.Data));

				// A new placeholder is appended only when the filled entry was last and Files has
				// at most 10 entries. Example: [placeholder] becomes [photo, placeholder]. When
				// there are 11 entries and the last one is filled, no placeholder is added, so
				// this path stops at 11 files.
				if (Files.Count <= 10 && Files.Last() == fileModel) {
					var newFiles = new ObservableCollection<FileModel>(Files);
					newFiles.Add(new FileModel());
					Files = newFiles;
				}
			}
		}

		#region Commands
		private TapCommand _addFromLibraryCommand;
        public TapCommand AddFromLibraryCommand => _addFromLibraryCommand ?? (_addFromLibraryCommand = new TapCommand(async () => { await AddFromLibrary(); }, 2000));
        /// <summary>
        /// Picks a library photo, resized so its larger side is at most 1200 pixels at quality 90,
        /// and passes it straight to HandleMediaFile.
        /// </summary>
        private async Task AddFromLibrary() {
            try {
                AddDocumentButtonsVisible = false;

				// Without storage permission the method returns with nothing added and the buttons
				// still hidden.
				bool ok = await Shell.IsStoragePermissionGranted(Shell.Current);
                if (!ok) {
                    return;
                }

                var options = new PickMediaOptions {
                    CompressionQuality = 90,
                    PhotoSize = PhotoSize.MaxWidthHeight,
                    MaxWidthHeight = 1200,
                    RotateImage = true
                };

				MediaFile file = await CrossMedia.Current.PickPhotoAsync(options);
                if (file != null) {
                    HandleMediaFile(file);
                    // Disposed only after HandleMediaFile has copied the bytes into the FileModel.
                    file.Dispose();
                }
            } catch (Exception ex) {
                AppCenter.Current.LogException(ex);
            }
        }

        private TapCommand _addFromCameraCommand;
        public TapCommand AddFromCameraCommand => _addFromCameraCommand ?? (_addFromCameraCommand = new TapCommand(async () => { await AddFromCamera(); }, 2000));
        /// <summary>
        /// Takes a photo with the same resizing as AddFromLibrary, plus cropping. It adds the photo
        /// only if Storage.IsValidFileSize accepts its stream; otherwise it shows a size warning.
        /// </summary>
        private async Task AddFromCamera() {
            try {
                AddDocumentButtonsVisible = false;

				bool ok = await Shell.IsCameraPermissionGranted(Shell.Current);
                if (!ok) {
                    return;
                }

                var options = new StoreCameraMediaOptions {
                    CompressionQuality = 90,
                    PhotoSize = PhotoSize.MaxWidthHeight,
                    MaxWidthHeight = 1200,
                    RotateImage = true,
                    AllowCropping = true
                };

				MediaFile file = await CrossMedia.Current.TakePhotoAsync(options);
                if (file != null) {
					// The stream is used only for the size check and is closed before the
					// MediaFile is disposed.
					using (Stream stream = file.GetStream()) {
						if (Storage.IsValidFileSize(stream)) {
							HandleMediaFile(file);
						} else {
							await Shell.Current.DisplayAlert(
								TextResource.Warning,
								TextResource.AllowedFileSizeWarning,
								TextResource.Close);
						}
					}
					file.Dispose();
				}
            } catch (Exception ex) {
                AppCenter.Current.LogException(ex);
            }
        }

        private TapCommand _addFromFilesCommand;
        public TapCommand AddFromFilesCommand => _addFromFilesCommand ?? (_addFromFilesCommand = new TapCommand(async () => { await AddFromFiles(); }, 2000));
        /// <summary>
        /// Picks an image or PDF and rejects it with an alert if its name fails the type check or
        /// its data fails the size check. Otherwise it fills the first placeholder.
        /// </summary>
        private async Task AddFromFiles() {
            try {
                AddDocumentButtonsVisible = false;

				bool ok = await Shell.IsStoragePermissionGranted(Shell.Current);
                if (!ok) {
                    return;
                }

                ICrossFilePicker filePicker = CrossFilePicker.Current;
                var fileTypes = new List<CrossFilePickerFileType> {
                    CrossFilePickerFileType.Image,
                    CrossFilePickerFileType.Pdf
                };
                CrossFilePickerFile file = await filePicker.PickFile(fileTypes);
                if (file == null) {
                    return;
                }
				
				if (!Storage.IsValidFileType(file.FileName)) {
					await Shell.Current.DisplayAlert(
						TextResource.Warning,
						TextResource.AllowedMimeTypesWarning,
						TextResource.Close);
					return;
				}
				if (!Storage.IsValidFileSize(file.FileData)) {
					await Shell.Current.DisplayAlert(
						TextResource.Warning,
						TextResource.AllowedFileSizeWarning,
						TextResource.Close);
					return;
				}

				FileModel fileModel = Files.FirstOrDefault(f => f.ImageSource == null);
                if (fileModel != null) {
					fileModel.Name = file.FileName;
					fileModel.Data = file.FileData;
                    if (fileModel.Name.IsPdf()) {
                        fileModel.ImageSource = ImageSource.FromFile("pdf.png");
                    } else {
                        fileModel.ImageSource = ImageSource.FromStream(() => new MemoryStream(fileModel.Data));
                    }

                    // Appends a new placeholder regardless of position or count, then assigns the
                    // copy so that the Files setter re-evaluates SaveCommand.
                    var newFiles = new ObservableCollection<FileModel>(Files);
                    newFiles.Add(new FileModel());
                    Files = newFiles;
                }
            } catch (Exception ex) {
                AppCenter.Current.LogException(ex);
            }
        }
		
		private TapCommand _saveCommand;
		public TapCommand SaveCommand => _saveCommand ?? (_saveCommand = new TapCommand(async () => { await Save(); }, CanSave, 1000));
		/// <summary>
		/// Checks the same rules in the same order as CanSave, but shows an alert naming the first
		/// rule that fails.
		/// </summary>
		private async Task Save() {
			try {
				// Entries with a blank Name, such as the placeholder, are left out of the PDF.
				var files = Files.Where(f => !string.IsNullOrWhiteSpace(f.Name)).ToList();
				if (files.Count == 0) {
					await Shell.Current.DisplayAlert(
						TextResource.Warning,
						TextResource.FilesWarning,
						TextResource.Close);
					return;
				}
				if (!IsMedical && string.IsNullOrWhiteSpace(Name)) {
					await Shell.Current.DisplayAlert(
						TextResource.Warning,
						TextResource.NameWarning,
						TextResource.Close);
					return;
				}
				if (IsMedical) {
					if (string.IsNullOrWhiteSpace(SelectedDocumentType)) {
						await Shell.Current.DisplayAlert(
							TextResource.Warning,
							TextResource.DocumentTypeWarning,
							TextResource.Close);
						return;
					}
				}
				// All named files are merged into one PDF titled with the document name. A null
				// result stops the save with an error alert, and nothing is stored.
				var fileName = PdfGenerator.CreatePdf(IsMedical ? SelectedDocumentType : Name, files);
				if (fileName == null) {
					await Shell.Current.DisplayAlert(
						TextResource.Error,
						TextResource.PdfError,
						TextResource.Close);
					return;
				}

				var doc = new Document();
				doc.Name = IsMedical ? SelectedDocumentType : Name;
				if (IsMedical) {
					doc.IssuedDate = IssuedDate;
				}
				doc.Observations = IsMedical ? MedicalObservations : NonMedicalObservations;
				// Only the PDF's file name is stored, not its full path.
				doc.FileName = Path.GetFileName(fileName);
				doc.Medical = IsMedical;
				doc.Issuer = Issuer;
                doc.IsPublic = IsPublic;
                doc.LastModified = DateTime.Now;
                // Stored under the Id of the current App.Patient.
                await DocumentsRepository.SaveAsync(doc, App.Patient.Id);

                // Sets ForceRefresh on the page at index 1 of the navigation stack, cast to
                // MainPage, before navigating back.
                var page = Shell.Current.Navigation.NavigationStack[1] as MainPage;
                page.ForceRefresh = true;

                NavigateBackCommand.Execute(null);
			} catch (Exception ex) {
				AppCenter.Current.LogException(ex);
			}
		}
		/// <summary>
		/// Example: IsMedical false, Name "X-ray" and one named file gives true. The same values
		/// with IsMedical true and no SelectedDocumentType give false.
		/// </summary>
		private bool CanSave() {
			var count = Files.Where(f => !string.IsNullOrWhiteSpace(f.Name)).ToList().Count;
			if (count == 0) {
				return false;
			}
			if (!IsMedical && string.IsNullOrWhiteSpace(Name)) {
				return false;
			}
			if (IsMedical) {
				if (string.IsNullOrWhiteSpace(SelectedDocumentType)) {
					return false;
				}
			}
			return true;
		}
		#endregion Commands
	}
}
