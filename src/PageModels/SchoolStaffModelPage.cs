/*
 * Backs the staff page. It fills the department, position and station lists and the employee list
 * from AppCache, then filters employees in memory by department, position, name search and archive
 * state. Every change to a filter input starts LoadEmployeesAsync, which waits 300 ms and cancels
 * any earlier run, so only the latest run publishes. Add, update, archive, unarchive and delete
 * send data through API helpers, sync the returned JSON into the local store, then call
 * InitializeAsync again. _isInitialized is cleared during that work so InitializeAsync does a full
 * reload and its pick-list resets do not each start a filter run.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Win32;
using SchoolUI.Data.Entities;
using SchoolUI.Models;
using SchoolUI.Pages;
using SchoolUI.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SchoolUI.PageModels
{
    public partial class SchoolStaffModelPage : ObservableObject
    {

        /// <summary>
        /// The filtered employee list. LoadEmployeesAsync replaces it with a new collection on each
        /// completed run rather than editing items in place, so bindings see a whole new list.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<EmployeeModel>? employees;

        /// <summary>
        /// Department pick list. Index 0 is always a "Select" entry with Id -1, which the filter
        /// treats the same as no department chosen.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<DepartmentModel>? departments;

        /// <summary>
        /// The department filter chosen in the pick list. Once the page is initialized, each change
        /// reloads the employee list through OnSelectedDepartmentChanged.
        /// </summary>
        [ObservableProperty]
        private DepartmentModel? selectedDepartment;
        /// <summary>
        /// Copy of SelectedDepartment taken at the start of every filter run. Update, archive,
        /// unarchive and delete read it before InitializeAsync resets the pick list to "Select", so
        /// they can put the user's choice back afterwards.
        /// </summary>
        [ObservableProperty]
        private DepartmentModel? setDepartment;

        /// <summary>
        /// Position pick list, built like Departments with a "Select" entry of Id -1 at index 0.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<PositionModel>? positions;

        /// <summary>
        /// The position filter chosen in the pick list. Once initialized, each change reloads the
        /// employee list.
        /// </summary>
        [ObservableProperty]
        private PositionModel? selectedPosition;
        /// <summary>
        /// Copy of SelectedPosition taken at the start of every filter run, used to restore the
        /// choice after a reload.
        /// </summary>
        [ObservableProperty]
        private PositionModel? setPosition;

        /// <summary>
        /// Station rows, rebuilt from AppCache.EmployeeStations both in InitializeAsync and at the
        /// end of every completed filter run.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<EmployeeStationModel>? employeeStations;

        /// <summary>
        /// When false, employees whose IsArchived equals "yes" in any letter case are hidden.
        /// Changing it reloads the list.
        /// </summary>
        [ObservableProperty]
        private bool includeArchived;
        /// <summary>
        /// Shows or hides the add form. ToggleFormVisibility flips it, and AddData always sets it
        /// false when it ends.
        /// </summary>
        [ObservableProperty]
        private bool isFormVisible;
        /// <summary>
        /// Page-level flag that runs opposite to IsBusy while AddData works. It is set false at the
        /// start and true again in the finally block.
        /// </summary>
        [ObservableProperty]
        private bool isVisible = true;

        [ObservableProperty]
        private string? message;
        /// <summary>
        /// True while AddData runs. It is cleared in the finally block, so it resets on every exit
        /// path.
        /// </summary>
        [ObservableProperty]
        private bool isBusy;

        #region - - - - Form Controls - - - -  

        /// <summary>
        /// Base64 text of the photo file picked for the add form, or null when none is picked.
        /// AddData refuses to save while it is empty.
        /// </summary>
        [ObservableProperty]
        private string? employeeImage;
        [ObservableProperty]
        private string? employeeImageButtonText = "Select Image";
        [ObservableProperty]
        private System.Windows.Media.Color employeeImageButtonColor = System.Windows.Media.Colors.Gray;

        /// <summary>
        /// Add-form inputs, sent to the API as plain strings. AddData requires first name, last
        /// name, gender, birth date, ID number, first phone, home address and a photo. Middle name,
        /// other name, age, second phone and email may be empty.
        /// </summary>
        [ObservableProperty]
        private string? firstName;
        [ObservableProperty]
        private string? middleName;
        [ObservableProperty]
        private string? otherName;
        [ObservableProperty]
        private string? lastName;
        [ObservableProperty]
        private string? gender;
        [ObservableProperty]
        private string? birthDate;
        [ObservableProperty]
        private string? age;
        [ObservableProperty]
        private string? idNumber;
        [ObservableProperty]
        private string? phoneOne;
        [ObservableProperty]
        private string? phoneTwo;
        [ObservableProperty]
        private string? emailAddress;
        [ObservableProperty]
        private string? homeAddress;

        /// <summary>
        /// Label of the add-form photo button. It becomes "Change Photo" once a file has been
        /// picked.
        /// </summary>
        [ObservableProperty]
        private string uploadBtnText = "Upload Photo";
        #endregion - - - - Form Controls - - - -  

        /// <summary>
        /// Name search. It is trimmed and lowercased, then matched as a substring of the first or
        /// last name.
        /// </summary>
        [ObservableProperty]
        private string? searchText;
        /// <summary>
        /// True while a filter run works on the list. Only a run that completes sets it back to
        /// false.
        /// </summary>
        [ObservableProperty]
        private bool isFilterBusy;
        /// <summary>
        /// Runs opposite to IsFilterBusy: false during a filter run and true when a run completes.
        /// It starts as true.
        /// </summary>
        [ObservableProperty]
        private bool isScreenBusy = true;

        /// <summary>
        /// Gates reloads. The change handlers only start a filter run when it is true, and
        /// InitializeAsync skips its rebuild when it is true. Data operations set it false before
        /// they reload, and set it true again in their finally blocks.
        /// </summary>
        private bool _isInitialized;
        /// <summary>
        /// Module label passed to every save, update, archive, recover and delete helper call.
        /// </summary>
        public string _module = "Staff Module";
        /// <summary>
        /// Refresh button visibility. Refresh hides it while a reload is under way.
        /// </summary>
        [ObservableProperty]
        private bool isRefreshVisible = true;
        /// <summary>
        /// Spinner flag for Refresh, the inverse of IsRefreshVisible during a reload.
        /// </summary>
        [ObservableProperty]
        private bool isRefreshBusy;

        /// <summary>
        /// Frozen bitmap of the file picked for the add form, shown as a preview. It is null when
        /// no file is picked.
        /// </summary>
        [ObservableProperty]
        private BitmapSource? previewSource;
        [ObservableProperty]
        private bool canCapture = true;
        [ObservableProperty]
        private bool canRetake;


        #region details control
        /// <summary>
        /// The employee whose details overlay is open. ToggleDetails sets it and CloseDetails
        /// clears it.
        /// </summary>
        [ObservableProperty]
        private EmployeeModel? selectedDetail;
        [ObservableProperty]
        private bool isDetailsVisible;
        #endregion


        /// <summary>
        /// Token source of the most recent filter run. Each new run cancels the one stored here
        /// before replacing it, which is what makes rapid changes collapse into a single run.
        /// </summary>
        private CancellationTokenSource? _empFilterCts;


        // - - - - - - - - - Get Functions - - - - - - - - -
        [RelayCommand]
        private void UploadPhoto()
        {
            try
            {
                // One file only, limited to jpg, jpeg, png, webp, bmp and gif.
                var dialog = new OpenFileDialog
                {
                    Title = "Select a photo",
                    Filter = "Image Files|*.jpg;*.jpeg;*.png;*.webp;*.bmp;*.gif",
                    Multiselect = false
                };

                // ShowDialog returns a nullable bool, and only true means a file was chosen.
                // Cancelling or closing the dialog leaves the preview and image unchanged.
                if (dialog.ShowDialog() == true)
                {
                    var filePath = dialog.FileName;

                    // Show preview instantly
                    var bmp = new BitmapImage();
                    // OnLoad caching makes EndInit read the whole file at once, so the bitmap does
                    // not keep the file open. Freeze makes it read-only so it can be shared across
                    // threads.
                    bmp.BeginInit();
                    bmp.CacheOption = BitmapCacheOption.OnLoad;
                    bmp.UriSource = new Uri(filePath);
                    bmp.EndInit();
                    bmp.Freeze();

                    // The preview is set before the bytes are read. If reading fails after this
                    // point, the preview and button text have already changed while EmployeeImage
                    // keeps its previous value.
                    PreviewSource = bmp;
                    UploadBtnText = "Change Photo";

                    // Convert file to base64 for storage
                    var bytes = File.ReadAllBytes(filePath);
                    // The raw file bytes are stored as base64 with no resizing; each 3 bytes
                    // become 4 characters. For example, a 3000-byte file gives a 4000-character
                    // string.
                    EmployeeImage = Convert.ToBase64String(bytes);
                }
            }
            catch (Exception ex)
            {
                // Any failure here, such as a file that is not a valid image during EndInit or an
                // unreadable file, is shown in a message box and not rethrown.
                MessageBox.Show($"Error uploading photo: {ex.Message}");
            }
        }
        [RelayCommand]
        private void CancelPhotoUpload()
        {
            try
            {
                // Clearing EmployeeImage means AddData's validation fails until another photo is
                // picked.
                PreviewSource = null;
                UploadBtnText = "Uploadd Photo";
                EmployeeImage = null;
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error uploading photo: {ex.Message}");
            }
        }

        /// <summary>
        /// Same flow as UploadPhoto, but it writes to the given employee's Edit fields for the
        /// details panel, and its filter allows only jpg, jpeg, png and webp.
        /// </summary>
        [RelayCommand]
        private void UploadPhotoUpdate(EmployeeModel employee)
        {
            try
            {
                var dialog = new OpenFileDialog
                {
                    Title = "Select a photo",
                    Filter = "Image Files|*.jpg;*.jpeg;*.png;*.webp",
                    Multiselect = false
                };

                if (dialog.ShowDialog() == true)
                {
                    var filePath = dialog.FileName;

                    // Show preview instantly
                    var bmp = new BitmapImage();
                    bmp.BeginInit();
                    bmp.CacheOption = BitmapCacheOption.OnLoad;
                    bmp.UriSource = new Uri(filePath);
                    bmp.EndInit();
                    bmp.Freeze();

                    employee.EditUploadBtnText = "Change Photo";
                    // The preview is given the file path string, the same form ToggleDetails
                    // copies from Photo.
                    employee.EditPreviewSource = filePath;
                    // Convert file to base64 for storage
                    var bytes = File.ReadAllBytes(filePath);
                    // A non-empty EditEmployeeImage is what makes UpdateData add the photo field
                    // to its payload.
                    employee.EditEmployeeImage = Convert.ToBase64String(bytes);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error uploading photo: {ex.Message}");
            }
        }
        [RelayCommand]
        private void CancelPhotoUpdate(EmployeeModel employee)
        {
            try
            {
                // Restores the stored photo path as the preview and clears EditEmployeeImage, so a
                // later UpdateData sends no photo field.
                employee.EditUploadBtnText = "Change Photo";

                employee.EditUploadBtnText = "Update Photo";
                employee.EditPreviewSource = employee.Photo;
                employee.EditEmployeeImage = null;
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error uploading photo: {ex.Message}");
            }
        }
        // - - - - - - - - -
        [RelayCommand]
        public async Task Refresh()
        {
            // Swaps the refresh button for its spinner until the reload finishes.
            IsRefreshVisible = false;
            IsRefreshBusy = true;
            // Clearing the flag stops InitializeAsync from returning early, so the page
            // collections and the filter are rebuilt.
            _isInitialized = false;

            //// empty cache, set to false to reload everything
            AppCache.IsInitialized = false;
            //// initialize cache 
            await CacheInitializer.InitializeAsync();

            // InitializeAsync resets and initializes the cache once more before it rebuilds the
            // page.
            await InitializeAsync(); // <- reload your data into the page

            IsRefreshVisible = true;
            IsRefreshBusy = false;
        }

        // - - - - - - - - -
        public async Task InitializeAsync()
        {
            // empty cache, set to false to reload everything
            AppCache.IsInitialized = false;
            // initialize cache 
            await CacheInitializer.InitializeAsync();

            // Every call waits here, including calls that then return early, so each reload takes
            // at least 1.5 seconds.
            await Task.Delay(1500); // small delay to avoid spamming console with restricted error "security or legal concerns" to developer console

            // When the page is already initialized, only the cache is refreshed; the page lists
            // and the filter keep their current contents.
            if (_isInitialized)
                return;


            //--------------------
            //  ✅ load departments, positions and stations using AppCache
            var deptTask = AppDataHelper.GetAllDepartmentsAsync();
            // The three loads run at the same time. Their return values are not read; the lists
            // below are built from AppCache once all three are done.
            var posEmpTask = AppDataHelper.GetAllPositionsAsync();
            var stationEmpTask = AppDataHelper.GetAllEmployeeStationsAsync();

            await Task.WhenAll(deptTask, posEmpTask, stationEmpTask);



            // Wraps each cached department in a DepartmentModel for binding.
            List<DepartmentModel> filteredLine = AppCache.Departments
                .Select(x => new DepartmentModel(x))
                .ToList();

            // add a new clear/remove filter option item to the top of the filter pick list
            var filterLine = new DepartmentModel(new Department { Id = -1, Name = "Select" });
            // The "Select" entry goes first so it is the default and the way to clear the
            // department filter.
            filteredLine.Insert(0, filterLine);

            // Replaced as a whole collection, which drops any earlier selection object, so
            // SelectedDepartment is set again right below.
            Departments = new ObservableCollection<DepartmentModel>(filteredLine);

            // select the cleat filter set above
            SelectedDepartment = filterLine;


            // Same build as the department list: cached positions wrapped, with a "Select" entry
            // of Id -1 put first.
            List<PositionModel> filteredPosts = AppCache.EmployeePositions
                .Select(x => new PositionModel(x))
                .ToList();

            // add a new clear/remove filter option item to the top of the filter pick list
            var filterPost = new PositionModel(new EmployeePosition { Id = -1, Name = "Select" });
            filteredPosts.Insert(0, filterPost);

            Positions = new ObservableCollection<PositionModel>(filteredPosts);

            // select the cleat filter set above
            SelectedPosition = filterPost;

            // Station rows are loaded here so the station table has data before the first filter
            // run.
            var stationEntities = AppCache.EmployeeStations;
            EmployeeStations = new ObservableCollection<EmployeeStationModel>(
                stationEntities.Select(x => new EmployeeStationModel(x)).ToList());


            // The flag goes true only after both pick lists are reset. The SelectedDepartment and
            // SelectedPosition assignments above therefore ran while it was false, and their
            // handlers did not start filter runs.
            _isInitialized = true;

            // Exactly one filter run is awaited here. Its 300 ms wait then applies to every
            // reload.
            await LoadEmployeesAsync();
        }

        // - - - - - - - - -
        private async Task LoadEmployeesAsync()
        {

            // Cancel/dispose any previous pending or running filter request
            _empFilterCts?.Cancel();
            // The previous token source is cancelled but not replaced until here, so only this
            // run's token stays live.
            _empFilterCts = new CancellationTokenSource();
            var token = _empFilterCts.Token;
            try
            {
                // short delay to batch rapid changes
                await Task.Delay(300, token);

                // Set only after the wait, so a run that is cancelled during the wait never
                // touches the busy flags.
                IsFilterBusy = true;
                IsScreenBusy = false;

                // Snapshots the current choices for the data operations to restore later.
                SetDepartment = SelectedDepartment;
                SetPosition = SelectedPosition;

                // A null selection or Id -1 both mean no filter on that list.
                int? selectedDepartmentId = SelectedDepartment?.Id;
                int? selectedPositionId = SelectedPosition?.Id;
                string? searchText = SearchText?.Trim().ToLower();

                var empEntities = AppCache.Employees;
                var stationEntities = AppCache.EmployeeStations;

                // Checked again after the wait, before the in-memory query runs.
                token.ThrowIfCancellationRequested();

                // Department and position are each tested against any station of the employee, not
                // the same station. For example, an employee with a station in department 1 at
                // position 2 and another in department 3 at position 4 passes the filter
                // department 1 with position 4.
                var filtered = empEntities
                    .Where(b =>
                    {
                        // A null IsArchived gives null here, which is not equal to "yes", so such
                        // employees count as not archived.
                        bool archiveMatch = IncludeArchived || b.IsArchived?.ToLower() != "yes";
                        // Department filter
                        bool departmentMatch =
                            !selectedDepartmentId.HasValue || selectedDepartmentId.Value == -1 ||
                            stationEntities.Any(s => s.EmployeeId == b.Id && s.DepartmentId == selectedDepartmentId);

                        // Position filter
                        bool positionMatch =
                            !selectedPositionId.HasValue || selectedPositionId.Value == -1 ||
                            stationEntities.Any(s => s.EmployeeId == b.Id && s.PositionId == selectedPositionId);

                        // For example, a search of "  Ann " becomes "ann" and matches a first name
                        // "Joanne" or a last name "Hannon".
                        bool searchMatch = string.IsNullOrWhiteSpace(searchText) ||
                                             (((b.FirstName?.ToLower().Contains(searchText) ?? false) ||
                                              (b.LastName?.ToLower().Contains(searchText) ?? false)));

                        return (searchMatch && departmentMatch && positionMatch && archiveMatch);

                    })
                    .Select(a => new EmployeeModel(a))
                    .ToList();

                // A run cancelled while the query ran still publishes nothing.
                token.ThrowIfCancellationRequested();

                // Published as a new collection, replacing the previous list.
                Employees = new ObservableCollection<EmployeeModel>(filtered);

                //  ✅ reload the employee station table
                EmployeeStations =
                    new ObservableCollection<EmployeeStationModel>(stationEntities
                        .Select(s => new EmployeeStationModel(s)).ToList());

                // Always stop spinner 
                IsScreenBusy = true;
                // The flags are reset only by a run that completes. A cancelled run leaves them
                // for the newer run that cancelled it.
                IsFilterBusy = false;
            }
            catch (OperationCanceledException)
            {
                // Only the caret task will get to this point and continue correcly to the finall release of the flags 
            }
        }


        // - - - - - - - - -
        [RelayCommand]
        private void ToggleDetails(EmployeeModel employee)
        {
            // Does nothing until the employee list has been loaded at least once.
            if (Employees is null)
                return;


            SelectedDetail = employee;
            
            // The stored values are copied into the Edit fields, so the details panel edits copies
            // and the list shows the saved values until an update succeeds.
            employee.EditFirstName  =employee.FirstName ;
            employee.EditMiddleName =employee.MiddleName;
            employee.EditOtherName =employee.OtherName ;
            employee.EditLastName =employee.LastName;
            employee.EditGender = employee.Gender;
            employee.EditBirthDate = employee.BirthDate;
            employee.EditAge = employee.Age ;
            employee.EditIdNumber =employee.IdNumber ;
            employee.EditPhoneOne =employee.PhoneOne ;
            employee.EditPhoneTwo = employee.PhoneTwo;
            employee.EditEmailAddress =employee.Email;
            employee.EditHomeAddress =employee.Home;
            employee.EditPreviewSource =employee.Photo;
            // No new photo is pending when the panel opens; EditEmployeeImage stays null until
            // UploadPhotoUpdate picks one.
            employee.EditEmployeeImage = null;

            IsDetailsVisible = true; // our OverlayPanel Visibility
        }
        [RelayCommand]
        void CloseDetails()
        {
            // Clears the selection along with hiding the overlay. The employee's Edit fields keep
            // whatever was typed until ToggleDetails copies the stored values in again.
            IsDetailsVisible = false;
            SelectedDetail = null;
        }

        // - - - - - - - - -
        [RelayCommand]
        private void ToggleFormVisibility()
        {
            // Flips the add form on or off.
            IsFormVisible = !IsFormVisible;
        }

        //  Add 
        [RelayCommand]
        public async Task AddData()
        {
            try
            {
                IsVisible = false;
                IsBusy = true;
                // Cleared before any await so that filter changes during the save do not reload
                // the list, and so the later InitializeAsync does a full rebuild. The finally
                // block sets it true again on every exit.
                _isInitialized = false;

                // --------------------
                // ✅ Validate required fields
                // --------------------
                if (string.IsNullOrWhiteSpace(FirstName) ||
                    string.IsNullOrWhiteSpace(LastName) ||
                    string.IsNullOrWhiteSpace(Gender) ||
                    string.IsNullOrWhiteSpace(EmployeeImage) ||
                    string.IsNullOrWhiteSpace(BirthDate) ||
                    string.IsNullOrWhiteSpace(IdNumber) ||
                    string.IsNullOrWhiteSpace(PhoneOne) ||
                    string.IsNullOrWhiteSpace(HomeAddress)
                   )
                {
                    // This return still runs the finally block, so the busy flags are reset and
                    // the add form is closed even when validation fails.
                    MessageBox.Show("All fields are required and must be valid.",
                                    "Validation Error",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Warning);
                    return;
                }

                // --------------------
                // ✅ Retrieve security data
                // --------------------
                string? apiKey = await UserDataHelper.GetApiKeyAsync();
                // A missing school ID or a value of zero or less is treated as missing.
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.",
                                    "Error",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                    return;
                }

                // --------------------
                // ✅ Perform add + sync in one call
                // --------------------
                var result = await ApiDataSaveHelper.SaveAndSyncAsync(
                    new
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
                        photo = EmployeeImage
                    },
                    "employees",
                    apiKey,
                    schoolId.Value,
                    _module);


                // Success requires both a success flag and returned JSON. Either one missing shows
                // the helper's message as an error.
                if (result.Success && result.DataJson != null)
                {

                    // The returned JSON is written into the local Employee table before the page
                    // reloads from the cache.
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Employee>(result.DataJson);


                    // _isInitialized is still false at this point, so the page is fully rebuilt.
                    // Both filters go back to "Select", because AddData does not restore them.
                    await InitializeAsync(); // Reload data from SQLite

                    // Clear inputs after successful add
                    FirstName = string.Empty;
                    // The fields are cleared only after a successful save, so a failed save keeps
                    // the user's input for another try.
                    MiddleName = string.Empty;
                    OtherName = string.Empty;
                    LastName = string.Empty;
                    Gender = string.Empty;
                    BirthDate = string.Empty;
                    Age = string.Empty;
                    IdNumber = string.Empty;
                    PhoneOne = string.Empty;
                    PhoneTwo = string.Empty;
                    EmailAddress = string.Empty;
                    HomeAddress = string.Empty;
                    EmployeeImage = null;

                    MessageBox.Show(result.Message,
                                    "Success",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message,
                                    "Error",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An unexpected error occurred: " + ex.Message,
                                "Error",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
            }
            finally
            {
                // Runs on every exit path, including validation and credential failures, so the
                // add form always closes.
                IsBusy = false;
                IsVisible = true;
                IsFormVisible = false;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Looks up the employee by ID in the current filtered list. It returns null when the list
        /// is not loaded or the employee is filtered out.
        /// </summary>
        private EmployeeModel? GetClsById(int employeeId)
        {
            // -- selects main panel detail listbox item from Employees
            if (Employees is null)
                return null;

            // Returns the first match, or null when no row has that ID.
            return Employees.FirstOrDefault(b => b.Id == employeeId);
        }
        //  Update 
        [RelayCommand]
        public async Task UpdateData(EmployeeModel employee)
        {
            try
            {
                // Busy state is kept per row, on the employee being edited, instead of on the
                // page.
                employee .IsVisible = false;
                employee .IsBusy = true;

                // The filter choices are read before InitializeAsync resets both pick lists to
                // "Select", so they can be restored afterwards.
                int? setDepId = SetDepartment?.Id;
                int? setPosId = SetPosition?.Id;

                _isInitialized = false;
                // The employee's ID is the object ID passed to the update helper.
                int classId = employee.Id;

                // --------------------
                // ✅ Validate required fields
                // --------------------
                if (string.IsNullOrWhiteSpace(employee.EditFirstName) ||
                    string.IsNullOrWhiteSpace(employee.EditLastName) ||
                    string.IsNullOrWhiteSpace(employee.EditGender) ||
                    string.IsNullOrWhiteSpace(employee.EditBirthDate) ||
                    string.IsNullOrWhiteSpace(employee.EditIdNumber) ||
                    string.IsNullOrWhiteSpace(employee.EditPhoneOne) ||
                    string.IsNullOrWhiteSpace(employee.EditHomeAddress)
                   )
                {
                    MessageBox.Show("All fields are required and must be valid.",
                                    "Validation Error",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Warning);
                    return;
                }

                // --------------------
                // ✅ Retrieve security data
                // --------------------
                string? apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();


                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.",
                                    "Error",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                    return;
                }

                // An ExpandoObject is used so the photo key can be left out entirely when no new
                // image is picked, which an anonymous type cannot do.
                dynamic data = new ExpandoObject();
                data.school = schoolId.Value;
                data.fname = employee.EditFirstName;
                data.mname = employee.EditMiddleName;
                data.oname = employee.EditOtherName;
                data.lname = employee.EditLastName;
                data.gender = employee.EditGender;
                data.birth_date = employee.EditBirthDate;
                data.age = employee.EditAge;
                data.id_number = employee.EditIdNumber;
                data.phone_one = employee.EditPhoneOne;
                data.phone_two = employee.EditPhoneTwo;
                data.email = employee.EditEmailAddress;
                data.home = employee.EditHomeAddress;

                // The photo field is sent only when a new image was picked in the details panel.
                if (!string.IsNullOrWhiteSpace(employee.EditEmployeeImage))
                {
                    // Add the optional field
                    data.photo = employee.EditEmployeeImage;
                }
                // With a dynamic argument, the call and the returned result are bound at run time.
                var result = await ApiDataUpdateHelper.UpdateAndSyncAsync(
                    data,
                    "employees",
                    apiKey,
                    schoolId.Value,
                    classId,
                    _module);

                if (result.Success && result.DataJson != null)
                {
                    // Syncs the returned employee JSON locally, then rebuilds the page while
                    // _isInitialized is still false.
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Employee>(result.DataJson);
                    await InitializeAsync(); // Reload data from SQLite

                   
                    // InitializeAsync has set _isInitialized true, so each of these assignments
                    // starts a filter run. The second cancels the first during its 300 ms wait. A
                    // null snapshot ID finds nothing, and null means no filter.
                    SelectedDepartment = Departments?.FirstOrDefault(e => e.Id == setDepId);
                    SelectedPosition = Positions?.FirstOrDefault(e => e.Id == setPosId);


                    MessageBox.Show(result.Message,
                                    "Success",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message,
                                    "Error",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An unexpected error occurred: " + ex.Message,
                                "Error",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
            }
            finally
            {
                // Also runs after validation or credential failures, so the row's busy state is
                // always cleared.
                employee.IsBusy = false;
                employee.IsVisible = true;
                _isInitialized = true;

                // After a successful save, Employees has been rebuilt with new EmployeeModel
                // instances, so the details panel is reopened with the instance found by id. If
                // the employee is not in the filtered list, or the list was not rebuilt, the panel
                // stays as it is.
                EmployeeModel? detaiEmployee = GetClsById(employee.Id);
                if (detaiEmployee is not null && !ReferenceEquals(detaiEmployee, employee))
                    ToggleDetails(detaiEmployee);
            }


        }
        //  Archive
        [RelayCommand]
        public async Task ArchiveData(EmployeeModel employee)
        {
            // Archive uses the same flow as update but asks for no confirmation. The payload only
            // names the "Employee" table, and the row ID is passed separately.
            try
            {
                employee.IsVisible = false;
                employee.IsBusy = true;

                // Snapshots the filter choices before the reload resets them.
                int? setDepId = SetDepartment?.Id;
                int? setPosId = SetPosition?.Id;

                _isInitialized = false;
                

                string? apiKey = await UserDataHelper.GetApiKeyAsync();
                // read school id from secured local storage
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();

                // The ID of the row to archive, sent as the object ID.
                int selectedId = employee.Id;

                if (string.IsNullOrWhiteSpace(apiKey) ||
                    schoolId == null || schoolId <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.",
                                    "Error",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                    return;
                }

                // --------------------
                // ✅ Archive record + refresh local DB
                // --------------------
                var result = await ApiDataArchiveHelper.ArchiveAndSyncAsync(
                    data: new { table = "Employee" },
                    archiveEndpoint: "archive-data",
                    entityEndpoint: "employees",
                    apiKey: apiKey,
                    schoolId: schoolId.Value,
                    objectId: selectedId,
                    module: _module
                );


                // Success needs both a success flag and returned JSON before the local store is
                // synced.
                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Employee>(result.DataJson);

                    // Rebuilds from the cache. With IncludeArchived off, the archived employee
                    // drops out of the list after this.
                    await InitializeAsync(); // Reload data from SQLite

                    // Restores the filter choices, which starts the filter runs described in
                    // UpdateData.
                    SelectedDepartment = Departments?.FirstOrDefault(e => e.Id == setDepId);
                    SelectedPosition = Positions?.FirstOrDefault(e => e.Id == setPosId);

                    MessageBox.Show(result.Message,
                                    "Success",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message,
                                    "Error",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An unexpected error occurred: " + ex.Message,
                                "Error",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
            }
            finally
            {
                // Resets the row flags and the gate whether the call succeeded, failed or returned
                // early.
                employee.IsBusy = false;
                employee.IsVisible = true;

                _isInitialized = true;
            }
        }
        //  Unarchive 
        [RelayCommand]
        public async Task UnarchiveData(EmployeeModel employee)
        {
            // Mirrors ArchiveData, but calls the recovery helper with the "recover-data" endpoint.
            try
            {
                employee.IsVisible = false;
                employee.IsBusy = true;

                // Snapshots the filter choices before the reload resets them.
                int? setDepId = SetDepartment?.Id;
                int? setPosId = SetPosition?.Id;

                _isInitialized = false;

                string? apiKey = await UserDataHelper.GetApiKeyAsync();
                // read school id from secured local storage
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();

                int selectedId = employee.Id;

                if (string.IsNullOrWhiteSpace(apiKey) ||
                    schoolId == null || schoolId <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.",
                                    "Error",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                    return;
                }

                // --------------------
                // ✅ Unarchive record + refresh local DB
                // --------------------
                var result = await ApiDataRecoveryHelper.UnarchiveAndSyncAsync(
                    data: new { table = "Employee" },
                    recoveryEndpoint: "recover-data",
                    entityEndpoint: "employees",
                    apiKey: apiKey,
                    schoolId: schoolId.Value,
                    objectId: selectedId,
                    module: _module
                );


                // Only a success flag with returned JSON updates the local store and reloads the
                // page.
                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Employee>(result.DataJson);

                    await InitializeAsync(); // Reload data from SQLite

                    // Restores the filter choices after the rebuild.
                    SelectedDepartment = Departments?.FirstOrDefault(e => e.Id == setDepId);
                    SelectedPosition = Positions?.FirstOrDefault(e => e.Id == setPosId);

                    MessageBox.Show(result.Message,
                                    "Success",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message,
                                    "Error",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An unexpected error occurred: " + ex.Message,
                                "Error",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
            }
            finally
            {
                // Always clears the row's busy state and reopens the gate.
                employee.IsBusy = false;
                employee.IsVisible = true;

                _isInitialized = true;
            }
        }
        //  Delete
        [RelayCommand]
        public async Task DeleteData(EmployeeModel employee)
        {
            try
            {
                // The row is marked busy before the confirmation dialog, so it shows as busy while
                // the dialog is open.
                employee.IsVisible = false;
                employee.IsBusy = true;

                int? setDepId = SetDepartment?.Id;
                int? setPosId = SetPosition?.Id;

                _isInitialized = false;

                // A modal Yes/No warning. Any answer other than Yes, including closing the dialog,
                // cancels the delete.
                var result = MessageBox.Show(
                    "This action will permanently delete the record and any records connected to it so as to safeguard the integrity of the database.\n\n" +
                    "It's safer to archive the record if it's linked to other data you may still need.\n\n" +
                    "Are you sure you want to permanently delete this record?",
                    "Warning!",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Warning
                );


                // This return still runs the finally block, which clears the row flags again and
                // sets _isInitialized back to true.
                if (result != MessageBoxResult.Yes)
                {
                    employee.IsBusy = false;
                    employee.IsVisible = true;
                    return;
                }

                string? apiKey = await UserDataHelper.GetApiKeyAsync();
                // read school id from secured local storage
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();

                int selectedId = employee.Id;

                if (string.IsNullOrWhiteSpace(apiKey) ||
                    schoolId == null || schoolId <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.",
                                    "Error",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                    return;
                }

                // --------------------
                // ✅ Delete record + refresh local DB
                // --------------------
                var respond = await ApiDataDeletionHelper.DeleteAndSyncAsync(
                    data: new { table = "Employee" },
                    deleteEndpoint: "delete-data",
                    entityEndpoint: "employees",
                    apiKey: apiKey,
                    schoolId: schoolId.Value,
                    objectId: selectedId,
                    module: _module
                );

                // Only a success flag with returned JSON triggers the local sync and reload.
                if (respond.Success && respond.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Employee>(respond.DataJson);
                    // The confirmation text says connected records are deleted too, so the station
                    // table is fetched again; the department and position filters read stations.
                    await RefetchData.ReloadTableAsync<EmployeeStation>("employee-stations");

                    await InitializeAsync(); // Reload data from SQLite

                   
                    // Restores the filter choices after the rebuild, as in UpdateData.
                    SelectedDepartment = Departments?.FirstOrDefault(e => e.Id == setDepId);
                    SelectedPosition = Positions?.FirstOrDefault(e => e.Id == setPosId);


                    MessageBox.Show(respond.Message,
                                    "Success",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(respond.Message,
                                    "Error",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An unexpected error occurred: " + ex.Message,
                                "Error",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
            }
            finally
            {
                // Runs on every path, including a declined confirmation.
                employee.IsBusy = false;
                employee.IsVisible = true;

                _isInitialized = true;
            }
        }


        // - - - - - - - - -

        // on selection change from picklists, reload the employee table
        partial void OnSelectedDepartmentChanged(DepartmentModel? value)
        {
            // While _isInitialized is false, during InitializeAsync or a data operation, changes
            // are ignored. The caller reloads the list itself afterwards.
            if (!_isInitialized)
                return;


            _ = LoadEmployeesAsync();
        }

        /// <summary>
        /// Same gate and reload as the department handler, for the position pick list.
        /// </summary>
        partial void OnSelectedPositionChanged(PositionModel? value)
        {
            if (!_isInitialized)
                return;


            _ = LoadEmployeesAsync();
        }

        /// <summary>
        /// Toggling archived visibility reloads the list under the same gate.
        /// </summary>
        partial void OnIncludeArchivedChanged(bool value)
        {
            if (!_isInitialized)
                return;


            _ = LoadEmployeesAsync();
        }

        /// <summary>
        /// Each keystroke starts a run. Typing "ann" quickly cancels the first two runs during
        /// their 300 ms wait, and only the last one filters.
        /// </summary>
        partial void OnSearchTextChanged(string? value)
        {
            if (!_isInitialized)
                return;

            _ = LoadEmployeesAsync();
        }

        // - - - - EmployeeStation
        [RelayCommand]
        private void StaffDetailsAsync(EmployeeModel employee)
        {

            // Does nothing for a null employee.
            if (employee is null)
                return;

            // empty cache, set to false to reload everything
            AppCache.IsInitialized = false;

            // Stores the chosen employee in AppContextStore, where StaffDetailPage can read it
            // after navigation.
            AppContextStore.SelectedEmployee = employee;

            // Navigates only when the application's main window is a MainWindow; otherwise the
            // employee is stored but the page does not change.
            if (System.Windows.Application.Current.MainWindow is MainWindow mainWindow)
            {
                mainWindow.NavigateTo<StaffDetailPage>();
            }
        }

    }
}
