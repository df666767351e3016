/*
 * Backs a WPF parents screen: it builds year-level and parent lists from AppCache, filters the
 * parents by grade, archive state, balance and name, and runs add, update, archive, unarchive and
 * delete through API helpers whose returned JSON is then synced into local Parent data.
 * _isInitialized is the shared gate. InitializeAsync returns early while it is set, and the four
 * filter change hooks reload only while it is set. Each write command clears it first so that its
 * later InitializeAsync call rebuilds, and restores it in finally. All filtering goes through
 * LoadParentsAsync, which debounces and cancels earlier runs through one shared
 * CancellationTokenSource.
 */
using System;
using System.Dynamic;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SchoolUI.Data.Entities;
using SchoolUI.Models;
using SchoolUI.Utilities;
using System.Linq;
using System.Collections.ObjectModel;

namespace SchoolUI.PageModels
{
    public partial class ParentPageModel : ObservableObject
    {

        /// <summary>
        /// Picker entries with a placeholder (Id -1, name "Select") at index 0. AllYearLevels below
        /// is the same list without it, and InitializeAsync rebuilds both.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<YearLevelModel> yearLevels;

        [ObservableProperty]
        private ObservableCollection<YearLevelModel> allYearLevels;

        /// <summary>
        /// Assigning this while _isInitialized is true starts a filtered reload through
        /// OnSelectedYearLevelChanged. Null or the "Select" placeholder turns the grade filter off.
        /// </summary>
        [ObservableProperty]
        private YearLevelModel selectedYearLevel;

        /// <summary>
        /// The filtered list the view shows. Each filter run replaces it whole with fresh
        /// ParentModel objects, and GetParentById searches here, not in AppCache.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<ParentModel> parents;

        [ObservableProperty]
        private ObservableCollection<ParentModel> allParents;

        [ObservableProperty]
        private ParentModel selectedParent;

        /// <summary>
        /// The new-parent form fields read by AddData. After a successful save, all twelve text
        /// fields are set to empty strings.
        /// </summary>
        [ObservableProperty]
        private string firstName;

        [ObservableProperty]
        private string middleName;

        [ObservableProperty]
        private string lastName;

        [ObservableProperty]
        private string otherName;

        [ObservableProperty]
        private string gender;

        /// <summary>
        /// BirthDate and Age are plain strings sent as entered; nothing here parses them or derives
        /// one from the other.
        /// </summary>
        [ObservableProperty]
        private string birthDate;

        [ObservableProperty]
        private string age;

        [ObservableProperty]
        private string idNumber;

        [ObservableProperty]
        private string phoneOne;

        [ObservableProperty]
        private string phoneTwo;

        [ObservableProperty]
        private string emailAddress;

        [ObservableProperty]
        private string homeAddress;

        /// <summary>
        /// Passed as the module argument to every API helper call below.
        /// </summary>
        public string _module = "Parents Module";
        /// <summary>
        /// InitializeAsync returns early when this is true, and the filter change hooks reload only
        /// when it is true. Write commands set it false at their start so their InitializeAsync
        /// call rebuilds everything, and set it back in finally.
        /// </summary>
        private bool _isInitialized = false;

        /// <summary>
        /// Starts true, is cleared while LoadParentsAsync filters, and is set back to true when a
        /// run completes.
        /// </summary>
        [ObservableProperty]
        private bool isScreenBusy = true;

        /// <summary>
        /// When set, only parents whose TotalBalances is above zero are listed; a null balance
        /// counts as none.
        /// </summary>
        [ObservableProperty]
        private bool includeWithBalance;

        /// <summary>
        /// When clear, parents whose IsArchived reads "yes" in any letter case are hidden.
        /// </summary>
        [ObservableProperty]
        private bool includeArchived;

        [ObservableProperty]
        private bool isFormVisible;

        /// <summary>
        /// Trimmed, lowercased and matched as a substring against first and last names only.
        /// </summary>
        [ObservableProperty]
        private string searchText;

        [ObservableProperty]
        private bool isFilterBusy;

        [ObservableProperty]
        private string message;

        [ObservableProperty]
        private bool isVisible = true;

        [ObservableProperty]
        private bool isBusy;

        [ObservableProperty]
        private bool isRefreshVisible = true;

        [ObservableProperty]
        private bool isRefreshBusy;

        /// <summary>
        /// Base64 text of the chosen photo file for a new parent. AddData refuses to save while it
        /// is empty, so a photo is required for every new record.
        /// </summary>
        [ObservableProperty]
        private string parentImage;

        [ObservableProperty]
        private ImageSource previewSource;

        [ObservableProperty]
        private string uploadBtnText = "Upload Photo";

        /// <summary>
        /// Set by ToggleDetails and cleared by CloseDetails, together with IsDetailsVisible.
        /// </summary>
        [ObservableProperty]
        private ParentModel selectedDetailParent;

        [ObservableProperty]
        private bool isDetailsVisible;

        /// <summary>
        /// Opens a single-file picker limited to jpg, jpeg, png and webp. On confirm, it shows a
        /// preview, relabels the button and stores the file as Base64. Dismissing the dialog
        /// changes nothing.
        /// </summary>
        [RelayCommand]
        private void UploadPhoto()
        {
            try
            {
                var openFileDialog = new Microsoft.Win32.OpenFileDialog
                {
                    Title = "Select a photo",
                    Filter = "Image Files|*.jpg;*.jpeg;*.png;*.webp",
                    Multiselect = false
                };

                if (openFileDialog.ShowDialog() == true)
                {
                    string selectedFile = openFileDialog.FileName;

                    // Update preview image
                    var bitmap = new System.Windows.Media.Imaging.BitmapImage();
                    bitmap.BeginInit();
                    // OnLoad decodes the whole file during EndInit, so the bitmap does not keep
                    // the file open afterwards. Freeze then makes it read-only, so it can be used
                    // from any thread.
                    bitmap.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    bitmap.UriSource = new Uri(selectedFile);
                    bitmap.EndInit();
                    bitmap.Freeze();

                    PreviewSource = bitmap;
                    UploadBtnText = "Change Photo";

                    // Convert to Base64
                    byte[] photoBytes = System.IO.File.ReadAllBytes(selectedFile);
                    // The file is read again here for upload. Base64 uses 4 characters per 3
                    // bytes, so a 300 KB photo becomes about 400 KB of text. If this read throws,
                    // the preview is already updated but ParentImage keeps its earlier value.
                    ParentImage = Convert.ToBase64String(photoBytes);
                }
            }
            catch (Exception ex)
            {
                // A failure at any step (bad path, undecodable image, unreadable file) shows a
                // message and skips the assignments that follow it.
                MessageBox.Show("Error uploading photo: " + ex.Message);
            }
        }

        /// <summary>
        /// Clearing ParentImage makes AddData's photo check fail until another photo is picked.
        /// </summary>
        [RelayCommand]
        private void CancelPhotoUpload()
        {
            try
            {
                PreviewSource = null;
                UploadBtnText = "Uploadd Photo";
                ParentImage = null;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error uploading photo: " + ex.Message);
            }

        }

        /// <summary>
        /// Edit-form counterpart of UploadPhoto that also accepts bmp and gif. It writes to the
        /// given row's Edit properties, not to page fields, so each row keeps its own pending
        /// photo.
        /// </summary>
        [RelayCommand]
        private void UploadPhotoUpdate(ParentModel parent)
        {
            try
            {
                var openFileDialog = new Microsoft.Win32.OpenFileDialog
                {
                    Title = "Select a photo",
                    Filter = "Image Files|*.jpg;*.jpeg;*.png;*.webp;*.bmp;*.gif",
                    Multiselect = false
                };

                if (openFileDialog.ShowDialog() == true)
                {
                    string selectedFile = openFileDialog.FileName;

                    // Preview in UI
                    var bitmap = new System.Windows.Media.Imaging.BitmapImage();
                    bitmap.BeginInit();
                    bitmap.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    bitmap.UriSource = new Uri(selectedFile);
                    bitmap.EndInit();
                    bitmap.Freeze();

                    parent.EditUploadBtnText = "Change Photo";
                    // The edit preview holds the file path string, the same kind of value as
                    // Photo, which CancelPhotoUpdate and ToggleEdit copy back into it.
                    parent.EditPreviewSource = selectedFile;

                    // Convert to Base64
                    byte[] photoBytes = System.IO.File.ReadAllBytes(selectedFile);
                    // A non-empty EditParentImage is the only thing that makes UpdateData include
                    // a photo in its patch.
                    parent.EditParentImage = Convert.ToBase64String(photoBytes);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error uploading photo: " + ex.Message);
            }
        }

        /// <summary>
        /// Puts the row's preview back to its saved Photo and clears EditParentImage, so a
        /// following UpdateData sends no photo field.
        /// </summary>
        [RelayCommand]
        private void CancelPhotoUpdate(ParentModel parent)
        {
            try
            {
                parent.EditUploadBtnText = "Change Photo";
                parent.EditUploadBtnText = "Update Photo";
                parent.EditPreviewSource = parent.Photo;
                parent.EditParentImage = null;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error uploading photo: " + ex.Message);
            }
        }

        /// <summary>
        /// Hides the refresh button and shows the spinner, forces both the shared cache and this
        /// page to reload, then restores both flags. Clearing _isInitialized is what stops
        /// InitializeAsync from returning early.
        /// </summary>
        [RelayCommand]
        public async Task Refresh()
        {
            IsRefreshVisible = false;
            IsRefreshBusy = true;
            _isInitialized = false;
            AppCache.IsInitialized = false;
            await CacheInitializer.InitializeAsync();
            await InitializeAsync();
            IsRefreshVisible = true;
            IsRefreshBusy = false;
        }


        //General Data=======================================================================================
        public async Task InitializeAsync()
        {
            // The shared cache is reset and reloaded on every call, even when the early return
            // below keeps the page state. The method then waits 1.5 s before checking the gate.
            AppCache.IsInitialized = false;
            await CacheInitializer.InitializeAsync();
            await Task.Delay(1500);
            // Only Refresh and the write commands clear the gate before calling, so any other call
            // stops here after the cache reload.
            if (_isInitialized) return;

            //YEAR LEVELS
            var yearLevelList = AppCache.YearLevels
                .Select(x => new YearLevelModel(x))
                .ToList();

            // Placeholder with Id -1. The filter treats its name "Select" as no grade filter, and
            // AllYearLevels drops it by Id.
            var defaultYearLevel = new YearLevelModel(new YearLevel
            {
                Id = -1,
                LevelName = "Select"
            });

            yearLevelList.Insert(0, defaultYearLevel); // Add it to the beginning

            YearLevels = new ObservableCollection<YearLevelModel>(yearLevelList);

            AllYearLevels = new ObservableCollection<YearLevelModel>(
                YearLevels.Where(x => x.Id != -1)
            );

            // Defaults to the first real level, so the list opens filtered to that grade. With no
            // levels in the cache this is null and every grade shows. The gate is still false
            // here, so this assignment starts no load; the call below does.
            SelectedYearLevel = YearLevels.FirstOrDefault(x => x.Id != -1);

            _isInitialized = true; // Unlocks the filter

            // Awaited, so callers see Parents rebuilt before they continue, unless a newer filter
            // run cancels this one.
            await LoadParentsAsync();
        }

        /// <summary>
        /// Rebuilds Parents from AppCache.Parents by ANDing four filters. Each call cancels the
        /// previous run's token, so a burst of changes such as typing leaves only the last call to
        /// finish. A cancelled run ends quietly without touching Parents.
        /// </summary>
        private async Task LoadParentsAsync()
        {
            // cancel the previous task if it's still running
            _parentsFilterCts?.Cancel();

            // create a new cancellation token source for the current task
            _parentsFilterCts = new CancellationTokenSource();
            // Kept in a local so this run keeps checking its own token after a newer call replaces
            // the field.
            var token = _parentsFilterCts.Token;

            try
            {
                // debounce delay - wait before executing
                await Task.Delay(300, token);
                // These flags change only once the debounce delay survives, so a run cancelled
                // during the delay leaves them as they were.
                IsFilterBusy = true;
                IsScreenBusy = false;

                var yearLevel = SelectedYearLevel?.LevelName;
                // For example, "  AnN " becomes "ann", which matches first name "Anna" or last
                // name "Hannah".
                var search = SearchText?.Trim()?.ToLower() ?? string.Empty;

                // Grade: the selected name must appear in HasStudentsInGrades, ignoring case, so a
                // parent with null grades is dropped whenever a real grade is selected. Balance:
                // with IncludeWithBalance set, 150 passes while 0 or null is dropped. Search: an
                // empty term passes everyone.
                var parentsToDisplay = AppCache.Parents
                .Select(p => new ParentModel(p))
                .ToList()
                .Where(b =>
                    (string.IsNullOrWhiteSpace(yearLevel) || yearLevel == "Select" || (b.HasStudentsInGrades?.Contains(yearLevel, StringComparison.OrdinalIgnoreCase) == true)) &&
                    (IncludeArchived || b.IsArchived?.ToLower() != "yes") &&
                    (!IncludeWithBalance || (b.TotalBalances.HasValue && b.TotalBalances.Value > 0)) &&
                    (string.IsNullOrWhiteSpace(search) || (b.FirstName?.ToLower() ?? "").Contains(search) ||
                    (b.LastName?.ToLower() ?? "").Contains(search))
                )
                .ToList();

                // The filtering above never looks at the token, so this check discards the results
                // of a run that was superseded while it was filtering.
                token.ThrowIfCancellationRequested();

                // The collection is replaced rather than edited, so bound views receive a single
                // property change.
                Parents = new ObservableCollection<ParentModel>(parentsToDisplay);


                IsFilterBusy = false;
                IsScreenBusy = true;
            }
            catch (OperationCanceledException)
            {
                // Ignore cancels
            }
        }

        [RelayCommand]
        private void ToggleFormVisibility()
        {
            IsFormVisible = !IsFormVisible;
        }

        /// <summary>
        /// All four change hooks follow one rule: reload only while _isInitialized is set. The call
        /// is fire-and-forget because partial hooks are synchronous, and LoadParentsAsync catches
        /// its own cancellation.
        /// </summary>
        partial void OnSelectedYearLevelChanged(YearLevelModel value)
        {
            if (_isInitialized)
            {
                _ = LoadParentsAsync();
            }
        }

        partial void OnIncludeWithBalanceChanged(bool value)
        {
            if (_isInitialized)
            {
                _ = LoadParentsAsync();
            }
        }

        partial void OnIncludeArchivedChanged(bool value)
        {
            if (_isInitialized)
            {
                _ = LoadParentsAsync();
            }
        }

        partial void OnSearchTextChanged(string value)
        {
            if (_isInitialized)
            {
                _ = LoadParentsAsync();
            }
        }

        /// <summary>
        /// Ignores null. UpdateData's finally also calls this with the matching row from the
        /// rebuilt list.
        /// </summary>
        [RelayCommand]
        private void ToggleDetails(ParentModel parent)
        {
            if (parent == null)
                return;

            SelectedDetailParent = parent;
            IsDetailsVisible = true;
        }

        [RelayCommand]
        private void CloseDetails()
        {
            IsDetailsVisible = false;
            SelectedDetailParent = null;
        }

        /// <summary>
        /// IsEditing and IsFormOn hold visibility strings and are always set opposite to each
        /// other. Opening the form copies the saved values into every Edit field and resets the
        /// photo, so earlier unsaved edits are discarded. Closing the form leaves the edits on the
        /// row.
        /// </summary>
        [RelayCommand]
        private async Task ToggleEdit(ParentModel parent)
        {
            if (parent == null)
                return;

            if (parent.IsEditing == "Visible")
            {

                // Reset the edit form to values from current parent
                parent.IsEditing = "Collapsed";
                parent.IsFormOn = "Visible";
                parent.EditFirstName = parent.FirstName;
                parent.EditMiddleName = parent.MiddleName;
                parent.EditOtherName = parent.OtherName;
                parent.EditLastName = parent.LastName;
                parent.EditGender = parent.Gender;
                parent.EditBirthDate = parent.BirthDate;
                parent.EditAge = parent.Age;
                parent.EditIdNumber = parent.IdNumber;
                parent.EditPhoneOne = parent.PhoneOne;
                parent.EditPhoneTwo = parent.PhoneTwo;
                parent.EditEmailAddress = parent.Email;
                parent.EditHomeAddress = parent.Home;
                // The preview returns to the saved photo, and a null EditParentImage means no
                // photo is sent unless a new one is picked.
                parent.EditPreviewSource = parent.Photo;
                parent.EditParentImage = null;

            }
            else
            {
                parent.IsEditing = "Visible";
                parent.IsFormOn = "Collapsed";
            }
        }

        /// <summary>
        /// Validates the add form, posts it through ApiDataSaveHelper, syncs the returned JSON into
        /// local Parent data, rebuilds the page and clears the form. MiddleName, OtherName, Age,
        /// PhoneTwo and EmailAddress are optional and are sent as they are, possibly null.
        /// </summary>
        [RelayCommand]
        public async Task AddData()
        {
            try
            {
                IsVisible = false;
                IsBusy = true;
                // Cleared so the InitializeAsync call below rebuilds instead of returning early.
                _isInitialized = false;

                if (string.IsNullOrWhiteSpace(FirstName) ||
                    string.IsNullOrWhiteSpace(LastName) ||
                    string.IsNullOrWhiteSpace(Gender) ||
                    string.IsNullOrWhiteSpace(ParentImage) ||
                    string.IsNullOrWhiteSpace(BirthDate) ||
                    string.IsNullOrWhiteSpace(IdNumber) ||
                    string.IsNullOrWhiteSpace(PhoneOne) ||
                    string.IsNullOrWhiteSpace(HomeAddress))
                {
                    MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();

                // schoolId is nullable. A null id or a blank key stops the command before any
                // network call.
                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // The anonymous object's property names (fname, birth_date and so on) become the
                // request's field names. "school-parents" is the entity name the helper uses.
                var result = await ApiDataSaveHelper.SaveAndSyncAsync(new
                {
                    school = schoolId.Value,
                    fname = FirstName,
                    mname = MiddleName,
                    oname = OtherName,
                    lname = LastName,
                    gender = Gender,
                    birth_date = BirthDate,
                    age = Age,
                    id_number = IdNumber,
                    phone_one = PhoneOne,
                    phone_two = PhoneTwo,
                    email = EmailAddress,
                    home = HomeAddress,
                    photo = ParentImage
                }, "school-parents", apiKey, schoolId.Value, _module);

                // Both the success flag and returned JSON are required. A success without data is
                // shown in the error branch with result.Message.
                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Parent>(result.DataJson);

                    IsFormVisible = false;

                    // Rebuilds both lists from the refreshed cache, which resets the grade
                    // selection to the first real level.
                    await InitializeAsync();

                    // Reset input fields after successful save
                    FirstName = MiddleName = OtherName = LastName = Gender =
                    BirthDate = Age = IdNumber = PhoneOne = PhoneTwo = EmailAddress = HomeAddress = string.Empty;
                    ParentImage = null;

                    MessageBox.Show(result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // finally also runs after the validation and missing-key returns, so the busy
                // flags are restored and the form closes on every exit.
                IsBusy = false;
                IsVisible = true;
                IsFormVisible = false;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Searches the current Parents list rather than the cache, so a parent hidden by the
        /// filters gives null. A found row has its inline form closed, the same state ToggleEdit's
        /// else branch sets.
        /// </summary>
        private ParentModel GetParentById(int parentId)
        {
            if (Parents == null)
                return null;

            // find the first parent that has a matching id
            var parent = Parents.FirstOrDefault(z => z.Id == parentId);

            if (parent != null)
            {
                // set the parent back to edit mode
                parent.IsEditing = "Visible";
                parent.IsFormOn = "Collapsed";
            }

            return parent;
        }

        /// <summary>
        /// Works like AddData but on the row's Edit fields: it sends a patch with the parent's Id
        /// through ApiDataUpdateHelper, does not require a photo, and shows its busy state on the
        /// row itself.
        /// </summary>
        [RelayCommand]
        public async Task UpdateData(ParentModel parent)
        {
            try
            {
                parent.IsVisible = false;
                parent.IsBusy = true;
                _isInitialized = false;

                if (string.IsNullOrWhiteSpace(parent.EditFirstName) ||
                    string.IsNullOrWhiteSpace(parent.EditLastName) ||
                    string.IsNullOrWhiteSpace(parent.EditGender) ||
                    string.IsNullOrWhiteSpace(parent.EditBirthDate) ||
                    string.IsNullOrWhiteSpace(parent.EditIdNumber) ||
                    string.IsNullOrWhiteSpace(parent.EditPhoneOne) ||
                    string.IsNullOrWhiteSpace(parent.EditHomeAddress))
                {
                    MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var parentId = parent.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Build patch data
                dynamic patchData = new ExpandoObject();

                // Required fields
                patchData.school = schoolId.Value;
                // The ExpandoObject lets the photo be added only when present. The optional text
                // fields are always sent, even when null.
                patchData.fname = parent.EditFirstName;
                patchData.mname = parent.EditMiddleName;
                patchData.oname = parent.EditOtherName;
                patchData.lname = parent.EditLastName;
                patchData.gender = parent.EditGender;
                patchData.birth_date = parent.EditBirthDate;
                patchData.age = parent.EditAge;
                patchData.id_number = parent.EditIdNumber;
                patchData.phone_one = parent.EditPhoneOne;
                patchData.phone_two = parent.EditPhoneTwo;
                patchData.email = parent.EditEmailAddress;
                patchData.home = parent.EditHomeAddress;
                

                // Optional photo
                if (!string.IsNullOrWhiteSpace(parent.EditParentImage))
                {
                    // Without a newly picked photo, the patch carries no photo field at all.
                    patchData.photo = parent.EditParentImage;
                }

                // Perform API save and local sync
                var result = await ApiDataUpdateHelper.UpdateAndSyncAsync(
                    patchData,
                    "school-parents",
                    apiKey,
                    schoolId.Value,
                    parentId,
                    _module);

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Parent>(result.DataJson);
                    // After the parent sync, Guardian data is also reloaded from
                    // "student-guardian".
                    await RefetchData.ReloadTableAsync<Guardian>("student-guardian");

                    // Re-fetch data and refresh UI
                    await InitializeAsync();

                    // Grades are newline separated. For example, "Grade 3\nGrade 5" gives two
                    // names, and the first YearLevels entry matching either, ignoring case and in
                    // list order, becomes selected. If none match or the row has no grades, the
                    // selection becomes null and every grade shows. The row passed in holds grade
                    // text from before the save.
                    string[] grades = parent.HasStudentsInGrades?.Split('\n', StringSplitOptions.RemoveEmptyEntries);

                    // InitializeAsync has already set the gate to true, so if this changes the
                    // value it starts a new debounced LoadParentsAsync.
                    SelectedYearLevel = YearLevels?
                    .FirstOrDefault(e => grades?.Any(g => g.Equals(e.LevelName, StringComparison.OrdinalIgnoreCase)) == true);

                    MessageBox.Show(result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                parent.IsBusy = false;
                parent.IsVisible = true;
                _isInitialized = true;

                // This finds the row by Id in the rebuilt list and opens its details; if the row
                // is filtered out, nothing opens. After a failed save or a validation return the
                // same row is found and keeps its edits.
                var updatePerson = GetParentById(parent.Id);

                // Parents is rebuilt with new ParentModel objects, so a different reference means
                // the list was refreshed and the row found there is the one to open.
                if (updatePerson != null && !ReferenceEquals(updatePerson, parent))
                {
                    ToggleDetails(updatePerson);
                }
            }
        }

        /// <summary>
        /// Sends only the module name "Parent" as the body and identifies the record by objectId.
        /// Unlike delete, it asks for no confirmation. With IncludeArchived off, the archived
        /// parent drops out of the rebuilt list.
        /// </summary>
        [RelayCommand]
        public async Task ArchiveData(ParentModel parent)
        {
            try
            {
                parent.IsVisible = false;
                parent.IsBusy = true;
                _isInitialized = false;

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var parentId = parent.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                var result = await ApiDataArchiveHelper.ArchiveAndSyncAsync(
                    new { module = "Parent" },
                    archiveEndpoint: "archive-data",
                    entityEndpoint: "school-parents",
                    apiKey: apiKey,
                    schoolId: schoolId.Value,
                    objectId: parentId,
                    module: _module);

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Parent>(result.DataJson);

                    await InitializeAsync();

                    string[] grades = parent.HasStudentsInGrades?.Split('\n', StringSplitOptions.RemoveEmptyEntries);

                    // Same grade reselection as in UpdateData, driven by the row's grade text.
                    SelectedYearLevel = YearLevels?
                    .FirstOrDefault(e => grades?.Any(g => g.Equals(e.LevelName, StringComparison.OrdinalIgnoreCase)) == true);

                    MessageBox.Show(result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                parent.IsBusy = false;
                parent.IsVisible = true;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Mirror of ArchiveData through ApiDataRecoveryHelper and "recover-data", with the same
        /// grade reselection on success.
        /// </summary>
        [RelayCommand]
        public async Task UnarchiveData(ParentModel parent)
        {
            try
            {
                parent.IsVisible = false;
                parent.IsBusy = true;
                _isInitialized = false;

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var parentId = parent.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                var result = await ApiDataRecoveryHelper.UnarchiveAndSyncAsync(
                    new { module = "Parent" },
                    recoveryEndpoint: "recover-data",
                    entityEndpoint: "school-parents",
                    apiKey: apiKey,
                    schoolId: schoolId.Value,
                    objectId: parentId,
                    module: _module);

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Parent>(result.DataJson);

                    await InitializeAsync();

                    string[] grades = parent.HasStudentsInGrades?.Split('\n', StringSplitOptions.RemoveEmptyEntries);

                    SelectedYearLevel = YearLevels?
                    .FirstOrDefault(e => grades?.Any(g => g.Equals(e.LevelName, StringComparison.OrdinalIgnoreCase)) == true);

                    MessageBox.Show(result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);

                }
                else
                {
                    MessageBox.Show(result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                parent.IsBusy = false;
                parent.IsVisible = true;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Unlike the other writes, it reloads Guardian data but does not reselect a grade, so the
        /// default from InitializeAsync (the first real level) stays.
        /// </summary>
        [RelayCommand]
        public async Task DeleteData(ParentModel parent)
        {
            try
            {
                parent.IsVisible = false;
                parent.IsBusy = true;
                _isInitialized = false;

                var confirm = MessageBox.Show("This action will permanently delete the record and any connected data.\nIt's safer to archive the record if you might need it later.\n\nAre you sure you want to permanently delete this record?", "Warning!", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                // The confirmation appears after the busy flags are set. Any answer but Yes
                // returns through finally, which restores the flags without any API call.
                if (confirm != MessageBoxResult.Yes)
                    return;

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var parentId = parent.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                var result = await ApiDataDeletionHelper.DeleteAndSyncAsync(
                    new { module = "Parent" },
                    deleteEndpoint: "delete-data",
                    entityEndpoint: "school-parents",
                    apiKey: apiKey,
                    schoolId: schoolId.Value,
                    objectId: parentId,
                    module: _module);

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Parent>(result.DataJson);
                    await RefetchData.ReloadTableAsync<Guardian>("student-guardian");

                    await InitializeAsync();

                    MessageBox.Show(result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);

                }
                else
                {
                    MessageBox.Show(result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                parent.IsBusy = false;
                parent.IsVisible = true;
                _isInitialized = true;
            }
        }

        //End of General Data =================================================================================

        private CancellationTokenSource _parentsFilterCts;
    }
}
