/*
 * Backs an account-editing page for the current patient. On navigation it loads country, county
 * and city lists from embedded CSV resources, refreshes App.Patient from the server when a token
 * exists, and copies the patient into bindable properties. One filter panel serves all three
 * address pickers: SetFilterItems fills it, FilterText narrows it, and SelectedFilterItem routes
 * the choice back and closes it. SelectPhoto turns a picked image into a data URI in Photo. Save
 * writes the fields into App.Patient, stores it locally, then posts it when logged in and online.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Business.Repositories;
using garbeRex.Patient.Business.Translations;
using garbeRex.Patient.Models;
using garbeRex.Patient.Services;
using garbeRex.Patient.Utils;
using garbeRex.Patient.Views;
using garbeRex.Shared.Commands;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;

namespace garbeRex.Patient.ViewModels
{
    public class AccountPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Full lists for the three address pickers, replaced on every OnNavigatedTo with rows read
        /// from embedded CSV files; SetPropertiesValues and SetFilterItems search them, so they
        /// must be loaded first.
        /// </summary>
        private List<Country> _countries;
        private List<County> _counties;
        private List<City> _cities;
        /// <summary>
        /// Unfiltered list for whichever picker is open; FilterText filters this copy, so
        /// FilterItems can shrink and grow back without rereading the source list.
        /// </summary>
        private List<ValueNameModel> _innerFilterItems;

        /// <summary>
        /// Country preselected when the stored patient has no positive CountryId.
        /// </summary>
        private const long ID_ROMANIA = 239;

        /// <summary>
        /// Once SelectPhoto sets this, OnNavigatedTo returns at once instead of reloading the page.
        /// </summary>
        bool onNavigatedToAfterPhotoSelection = false;

        public string Photo
        {
            get => _photo;
            set
            {
                _photo = value;
                RaisePropertyChanged();
            }
        }
        private string _photo;

        public string LastName
        {
            get => _lastName;
            set
            {
                _lastName = value;
                RaisePropertyChanged();
                // LastName, FirstName and PhoneNo re-evaluate the save command because CanSave
                // compares them with their Registered counterparts.
                SaveCommand.ChangeCanExecute();
            }
        }
        private string _lastName;

        /// <summary>
        /// The Registered values hold the name and phone as loaded by SetPropertiesValues, the
        /// baseline CanSave compares edits against.
        /// </summary>
        public string RegisteredLastName
        {
            get => _registeredLastName;
            set
            {
                _registeredLastName = value;
                RaisePropertyChanged();
            }
        }
        private string _registeredLastName;

        public string FirstName
        {
            get => _firstName;
            set
            {
                _firstName = value;
                RaisePropertyChanged();
                SaveCommand.ChangeCanExecute();
            }
        }
        private string _firstName;

        public string RegisteredFirstName
        {
            get => _registeredFirstName;
            set
            {
                _registeredFirstName = value;
                RaisePropertyChanged();
            }
        }
        private string _registeredFirstName;

        public string PhoneNo
        {
            get => _phoneNo;
            set
            {
                _phoneNo = value;
                RaisePropertyChanged();
                SaveCommand.ChangeCanExecute();
            }
        }
        private string _phoneNo;

        public string RegisteredPhoneNo
        {
            get => _registeredPhoneNo;
            set
            {
                _registeredPhoneNo = value;
                RaisePropertyChanged();
            }
        }
        private string _registeredPhoneNo;

        public string Email
        {
            get => _email;
            set
            {
                _email = value;
                RaisePropertyChanged();
            }
        }
        private string _email;

        public string Country
        {
            get => _country;
            set
            {
                _country = value;
                RaisePropertyChanged();
            }
        }
        private string _country;

        public string County
        {
            get => _county;
            set
            {
                _county = value;
                RaisePropertyChanged();
            }
        }
        private string _county;

        public string City
        {
            get => _city;
            set
            {
                _city = value;
                RaisePropertyChanged();
            }
        }
        private string _city;

        public string Street
        {
            get => _street;
            set
            {
                _street = value;
                RaisePropertyChanged();
            }
        }
        private string _street;

        public string StreetNo
        {
            get => _streetNo;
            set
            {
                _streetNo = value;
                RaisePropertyChanged();
            }
        }
        private string _streetNo;

        public string Block
        {
            get => _block;
            set
            {
                _block = value;
                RaisePropertyChanged();
            }
        }
        private string _block;

        public string Stair
        {
            get => _stair;
            set
            {
                _stair = value;
                RaisePropertyChanged();
            }
        }
        private string _stair;

        public string Appartment
        {
            get => _appartment;
            set
            {
                _appartment = value;
                RaisePropertyChanged();
            }
        }
        private string _appartment;

        public bool FilterVisible
        {
            get => _filterVisible;
            set
            {
                _filterVisible = value;
                RaisePropertyChanged();
            }
        }
        private bool _filterVisible;

        public string FilterTitle
        {
            get => _filterTitle;
            set
            {
                _filterTitle = value;
                RaisePropertyChanged();
            }
        }
        private string _filterTitle;

        public string FilterText
        {
            get => _filterText;
            set
            {
                _filterText = value;
                RaisePropertyChanged();

                // Blank text restores the whole list; otherwise a case-insensitive prefix match on
                // Name keeps items, e.g. "cl" keeps "Cluj" but not "Arad". ToLower uses the
                // current culture.
                if (string.IsNullOrWhiteSpace(_filterText))
                    FilterItems = _innerFilterItems;
                else
                {
                    var filter = _filterText.ToLower();
                    FilterItems = _innerFilterItems.Where(c => c.Name.ToLower().StartsWith(filter)).ToList();
                }
            }
        }
        private string _filterText;

        public List<ValueNameModel> FilterItems
        {
            get => _filterItems;
            set
            {
                _filterItems = value;
                RaisePropertyChanged();
            }
        }
        private List<ValueNameModel> _filterItems;

        public Country SelectedCountry
        {
            get => _selectedCountry;
            set
            {
                _selectedCountry = value;
                RaisePropertyChanged();
            }
        }
        private Country _selectedCountry;

        public County SelectedCounty
        {
            get => _selectedCounty;
            set
            {
                _selectedCounty = value;
                RaisePropertyChanged();
            }
        }
        private County _selectedCounty;

        public City SelectedCity
        {
            get => _selectedCity;
            set
            {
                _selectedCity = value;
                RaisePropertyChanged();
            }
        }
        private City _selectedCity;

        public ValueNameModel SelectedFilterItem
        {
            get => _selectedFilterItem;
            set
            {
                _selectedFilterItem = value;
                RaisePropertyChanged();

                // The chosen item's runtime type decides which selection it updates, which lets
                // one panel serve all three pickers; an item of none of these types changes only
                // SelectedFilterItem.
                if (_selectedFilterItem is Country country)
                    SelectedCountry = country;
                if (_selectedFilterItem is County county)
                    SelectedCounty = county;
                if (_selectedFilterItem is City city)
                    SelectedCity = city;

                // Clearing FilterText also resets FilterItems to the full list through its setter
                // before the panel is hidden.
                FilterText = null;
                FilterVisible = false;
            }
        }
        private ValueNameModel _selectedFilterItem;

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                RaisePropertyChanged();
            }
        }
        private bool _isBusy;

        /// <summary>
        /// Reads id,name rows from the embedded countries file on a worker thread. Split(',') cuts
        /// a name at its first comma, and a non-numeric id makes Convert.ToInt32 throw, faulting
        /// the task so the error reaches OnNavigatedTo's catch.
        /// </summary>
        private Task InitializeCountriesAsync()
        {
            return Task.Run(() =>
            {
                List<Country> countries = new List<Country>();

                var assembly = typeof(App).GetTypeInfo().Assembly;
                if (assembly != null)
                {
                    // GetManifestResourceStream returns null for an unknown resource name, and the
                    // StreamReader constructor then throws ArgumentNullException.
                    using (Stream resourceFileStream = assembly.GetManifestResourceStream("garbeRex.Patient.Assets.europe_countries.csv"))
                    {
                        using (StreamReader sr = new StreamReader(resourceFileStream))
                        {
                            while (!sr.EndOfStream)
                            {
                                var row = sr.ReadLine().Split(',');
                                countries.Add(new Country { Id = Convert.ToInt32(row[0]), Name = row[1] });
                            }
                        }
                    }
                }

                // Sorting by Name gives the picker alphabetical order, which the prefix filter
                // keeps.
                _countries = countries.OrderBy(c => c.Name).ToList();
            });
        }

        /// <summary>
        /// Same row format as the country loader, for the county list.
        /// </summary>
        private Task InitializeCountiesAsync()
        {
            return Task.Run(() =>
            {
                List<County> counties = new List<County>();

                var assembly = typeof(App).GetTypeInfo().Assembly;
                if (assembly != null)
                {
                    using (Stream resourceFileStream = assembly.GetManifestResourceStream("garbeRex.Patient.Assets.ro_counties.csv"))
                    {
                        using (StreamReader sr = new StreamReader(resourceFileStream))
                        {
                            while (!sr.EndOfStream)
                            {
                                var row = sr.ReadLine().Split(',');
                                counties.Add(new County { Id = Convert.ToInt32(row[0]), Name = row[1] });
                            }
                        }
                    }
                }

                _counties = counties.OrderBy(c => c.Name).ToList();
            });
        }

        /// <summary>
        /// City rows carry a third column, the county id, which SetFilterItems uses to narrow
        /// cities to the selected county; a row "12,Name,3" gives Id 12 and CountyId 3.
        /// </summary>
        private Task InitializeCitiesAsync()
        {
            return Task.Run(() =>
            {
                List<City> cities = new List<City>();

                var assembly = typeof(App).GetTypeInfo().Assembly;
                if (assembly != null)
                {
                    using (Stream resourceFileStream = assembly.GetManifestResourceStream("garbeRex.Patient.Assets.ro_cities.csv"))
                    {
                        using (StreamReader sr = new StreamReader(resourceFileStream))
                        {
                            while (!sr.EndOfStream)
                            {
                                var row = sr.ReadLine().Split(',');
                                cities.Add(new City { Id = Convert.ToInt32(row[0]), Name = row[1], CountyId = Convert.ToInt32(row[2]) });
                            }
                        }
                    }
                }

                _cities = cities.OrderBy(c => c.Name).ToList();
            });
        }

        /// <summary>
        /// Returns false without a token or on any logged exception, and true otherwise, including
        /// for a non-success response, which changes nothing. A server field replaces the local one
        /// only when it is non-blank or non-null and differs, so the server can never clear a local
        /// value; names are not taken from the server.
        /// </summary>
        private async Task<bool> TryUpdatePatientValues()
        {
            try
            {
                if (App.Token == null)
                    return false;

                var response = await ApiService.Current.GetPatient();
                if (response.IsSuccessStatusCode)
                {
                    // NullValueHandling.Ignore leaves members that are null in the JSON at their
                    // defaults instead of assigning null to them.
                    var serverPatient = JsonConvert.DeserializeObject<PatientServer>(await response.Content.ReadAsStringAsync(), new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

                    //Patient
                    if (!string.IsNullOrWhiteSpace(serverPatient.PhoneNumber) && serverPatient.PhoneNumber != App.Patient.PhoneNumber)
                        App.Patient.PhoneNumber = serverPatient.PhoneNumber;

                    if (!string.IsNullOrWhiteSpace(serverPatient.Email) && serverPatient.Email != App.Patient.Email)
                        App.Patient.Email = serverPatient.Email;

                    // The cast to long cannot throw because the same condition has already
                    // excluded null.
                    if (serverPatient.CountryId != null && serverPatient.CountryId != App.Patient.CountryId)
                        App.Patient.CountryId = (long)serverPatient.CountryId;

                    if (serverPatient.CountyId != null && serverPatient.CountyId != App.Patient.CountyId)
                        App.Patient.CountyId = (long)serverPatient.CountyId;

                    if (serverPatient.CityId != null && serverPatient.CityId != App.Patient.CityId)
                        App.Patient.CityId = (long)serverPatient.CityId;

                    if (!string.IsNullOrWhiteSpace(serverPatient.Street) && serverPatient.Street != App.Patient.Street)
                        App.Patient.Street = serverPatient.Street;

                    if (!string.IsNullOrWhiteSpace(serverPatient.StreetNo) && serverPatient.StreetNo != App.Patient.StreetNo)
                        App.Patient.StreetNo = serverPatient.StreetNo;

                    if (!string.IsNullOrWhiteSpace(serverPatient.Block) && serverPatient.Block != App.Patient.Block)
                        App.Patient.Block = serverPatient.Block;

                    if (!string.IsNullOrWhiteSpace(serverPatient.Stair) && serverPatient.Stair != App.Patient.Stair)
                        App.Patient.Stair = serverPatient.Stair;

                    if (!string.IsNullOrWhiteSpace(serverPatient.Appartment) && serverPatient.Appartment != App.Patient.Appartment)
                        App.Patient.Appartment = serverPatient.Appartment;

                    if (!string.IsNullOrWhiteSpace(serverPatient.Photo) && serverPatient.Photo != App.Patient.Photo)
                        App.Patient.Photo = serverPatient.Photo;
                }

                return true;
            }
            catch (Exception ex)
            {
                AppCenter.Current.LogException(ex);

                return false;
            }
        }

        /// <summary>
        /// Copies App.Patient into the bindable properties. It needs the three lists loaded, since
        /// it looks selections up in them by id.
        /// </summary>
        private void SetPropertiesValues()
        {
            // The right-hand assignment runs first, so each edited value and its baseline end up
            // equal and CanSave starts out true.
            FirstName = RegisteredFirstName = App.Patient.FirstName;
            LastName = RegisteredLastName = App.Patient.LastName;
            PhoneNo = RegisteredPhoneNo = App.Patient.PhoneNumber;
            Email = App.Patient.Email;

            //Adress filter items
            SelectedCountry = _countries.FirstOrDefault(c => c.Id == ID_ROMANIA);
            if (App.Patient.CountryId > 0)
                SelectedCountry = _countries.FirstOrDefault(c => c.Id == App.Patient.CountryId);

            // A county or city id missing from its list, such as 0, gives a null selection.
            SelectedCounty = _counties.FirstOrDefault(c => c.Id == App.Patient.CountyId);
            SelectedCity = _cities.FirstOrDefault(c => c.Id == App.Patient.CityId);

            Street = App.Patient.Street;
            StreetNo = App.Patient.StreetNo;
            Block = App.Patient.Block;
            Stair = App.Patient.Stair;
            Appartment = App.Patient.Appartment;

            Photo = App.Patient.Photo;
        }

        /// <summary>
        /// Being async void, it catches every exception here, and the finally clears IsBusy on all
        /// paths, including the early return. The result of TryUpdatePatientValues is not checked:
        /// the properties are filled from whatever App.Patient holds afterwards.
        /// </summary>
        public override async void OnNavigatedTo()
        {
            try
            {
                //if getting back from photo selection, skip
                if (onNavigatedToAfterPhotoSelection)
                    return;

                IsBusy = true;

                // The three loads run in parallel; if any fails, WhenAll rethrows, and both the
                // server refresh and SetPropertiesValues are skipped.
                await Task.WhenAll(InitializeCountriesAsync(),
                                   InitializeCountiesAsync(),
                                   InitializeCitiesAsync());

                await TryUpdatePatientValues();

                SetPropertiesValues();
            }
            catch (Exception ex)
            {
                AppCenter.Current.LogException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// The int parameter is compared with AccountPageFilterType values cast to int.
        /// </summary>
        public TapCommand<int> SetFilterItemsCommand => _setFilterItemsCommand ?? (_setFilterItemsCommand = new TapCommand<int>(async (param) => { await SetFilterItems(param); }));
        TapCommand<int> _setFilterItemsCommand;
        /// <summary>
        /// Each list is copied as ValueNameModel, so the panel and FilterText work on one element
        /// type without touching the source lists. For localities, a SelectedCounty with Id 3 shows
        /// only cities whose CountyId is 3; with no county, an alert appears and the panel stays
        /// hidden.
        /// </summary>
        private async Task SetFilterItems(int param)
        {
            if (param == (int)AccountPageFilterType.Country)
            {
                FilterTitle = TextResource.Countries;
                FilterItems = _innerFilterItems = _countries.ToList<ValueNameModel>();
            }
            if (param == (int)AccountPageFilterType.County)
            {
                FilterTitle = TextResource.Counties;
                FilterItems = _innerFilterItems = _counties.ToList<ValueNameModel>();
            }
            if (param == (int)AccountPageFilterType.Locality)
            {
                FilterTitle = TextResource.Localities;

                if (SelectedCounty != null)
                    FilterItems = _innerFilterItems = _cities.Where(c => c.CountyId == SelectedCounty.Id).ToList<ValueNameModel>();
                else
                {
                    await Shell.Current.DisplayAlert("", TextResource.SelectCountyMessage, TextResource.Close);
                    return;
                }
            }

            FilterVisible = true;
        }

        /// <summary>
        /// Closing without a choice leaves every selection as it was.
        /// </summary>
        public TapCommand CloseFilterCommand => _closeFilterCommand ?? (_closeFilterCommand = new TapCommand(() =>
        {
            FilterVisible = false;
            FilterText = null;
        }, delayMilliseconds: 1000));
        TapCommand _closeFilterCommand;


        public TapCommand SelectPhotoCommand => _selectPhotoCommand ?? (_selectPhotoCommand = new TapCommand(async () => { await SelectPhoto(); }, CanSelectPhoto, delayMilliseconds: 2000));
        TapCommand _selectPhotoCommand;

        /// <summary>
        /// Reports false while IsBusy is set, for example during a pick or a page load.
        /// </summary>
        private bool CanSelectPhoto()
        {
            return !IsBusy;
        }

        /// <summary>
        /// Photo changes only in memory; Save persists it. When storage permission is refused, the
        /// method returns early, and the finally still clears IsBusy.
        /// </summary>
        private async Task SelectPhoto()
        {
            try
            {
                IsBusy = true;

                // Set before the picker opens, because returning from it triggers OnNavigatedTo,
                // whose SetPropertiesValues would replace the new Photo with App.Patient.Photo.
                onNavigatedToAfterPhotoSelection = true;

                if (!await Shell.IsStoragePermissionGranted(Shell.Current))
                    return;

                // MaxWidthHeight with 100 asks the media plugin to scale the image so its larger
                // side is at most 100 pixels.
                PickMediaOptions options = new PickMediaOptions { PhotoSize = PhotoSize.MaxWidthHeight, MaxWidthHeight = 100 };

                MediaFile mediaFile = await CrossMedia.Current.PickPhotoAsync(options);

                // null when the user cancels the selection; the photo stays as it was
                if (mediaFile != null)
                {
                    byte[] byteData = StreamUtils.ReadFully(mediaFile.GetStream());
                    mediaFile.Dispose();
                    // The extension becomes the image subtype, so ".png" gives
                    // "data:image/png;base64,…". A path with no extension gives an empty string,
                    // and Substring(1) then throws, which the catch logs, leaving Photo unchanged.
                    string extension = Path.GetExtension(mediaFile.Path);
                    Photo = $"data:image/{extension.Substring(1)};base64,{Convert.ToBase64String(byteData)}";
                }
            }
            catch (Exception ex)
            {
                AppCenter.Current.LogException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public TapCommand SaveCommand => _saveCommand ?? (_saveCommand = new TapCommand(async () => { await Save(); }, CanSave, delayMilliseconds: 1000));
        TapCommand _saveCommand;
        /// <summary>
        /// patient refers to the same object as App.Patient, so the edited values apply locally as
        /// soon as they are assigned, even when the later post is skipped or fails.
        /// </summary>
        private async Task Save()
        {
            try
            {
                Business.Models.Patient patient = App.Patient;
                patient.FirstName = FirstName;
                patient.LastName = LastName;
                patient.PhoneNumber = PhoneNo;
                patient.Email = Email;

                patient.CountryId = SelectedCountry.Id;
                // A missing county or city is stored as id 0.
                patient.CountyId = SelectedCounty?.Id ?? 0;
                patient.CityId = SelectedCity?.Id ?? 0;
                patient.Street = Street;
                patient.StreetNo = StreetNo;
                patient.Block = Block;
                patient.Stair = Stair;
                patient.Appartment = Appartment;

                patient.Photo = Photo;

                // Id 0 marks a patient not yet stored locally, so it is inserted; otherwise the
                // stored row is updated.
                if (patient.Id == 0)
                    await PatientsRepository.SaveAsync(patient);
                else
                    await PatientsRepository.UpdateAsync(patient);

                App.Patient = patient;

                //try post patient
                if (App.Token == null)
                {
                    //remind the user he has to log in
                    if (await Shell.Current.DisplayAlert(TextResource.UnavailableFunctionality,
                                                         TextResource.NotLoggedInAccount,
                                                         TextResource.Authentication,
                                                         TextResource.Close))
                    {
                        await Shell.Current.Navigation.PushAsync(new LoginPage());
                    }

                    return;
                }

                // When CheckNetworkConnection returns false, the patient stays saved locally but
                // is not posted.
                if (!await CheckNetworkConnection())
                    return;

                var result = await ApiService.Current.PostPatient(patient);
                // A success returns to the root page; a 401 shows the expired-token message; any
                // other status is logged with its code and reason and shows a server error. The
                // local save remains in every case.
                if (result.IsSuccessStatusCode)
                {
                    await Shell.Current.Navigation.PopToRootAsync();
                    return;
                }

                if (result.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.TokenExpiredMessage, TextResource.Close);
                    return;
                }

                AppCenter.Current.LogException(new Exception(result.StatusCode.ToString() + " " + result.ReasonPhrase) { Source = "Account - Save" });
                await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.ServerError, TextResource.Close);
            }
            catch (Exception ex)
            {
                AppCenter.Current.LogException(ex);
            }
        }
        /// <summary>
        /// True only when both names equal the loaded values and the phone either equals the loaded
        /// one or is blank while the stored phone is blank too. With Ana/Pop loaded and a null
        /// phone, typing "" as the phone still gives true, while changing LastName to "Popa" gives
        /// false.
        /// </summary>
        private bool CanSave()
        {
            if (RegisteredLastName == LastName && RegisteredFirstName == FirstName)
                if (RegisteredPhoneNo == PhoneNo || (string.IsNullOrWhiteSpace(App.Patient.PhoneNumber) && string.IsNullOrWhiteSpace(PhoneNo)))
                    return true;

            return false;
        }
    }
}
