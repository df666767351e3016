/*
 * Backs a WPF page for managing vehicles and the students assigned to them, and every list it
 * shows is built from AppCache. InitializeAsync reloads the cache and builds picker lists that
 * start with a "Select" entry whose Id is -1. It then runs the loaders for the full vehicle list,
 * the student picker and the filtered assignment list. Changes to the search texts, the chosen
 * vehicle and IncludeArchived rerun the debounced loaders through the generated change hooks, but
 * only while _isInitialized is true. Each command checks the stored API key and school ID, and the
 * add and update commands also validate their fields. The command then calls a helper, writes the
 * returned JSON locally and calls InitializeAsync to rebuild the lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SchoolUI.Data.Entities;
using SchoolUI.Models;
using SchoolUI.Utilities;

namespace SchoolUI.PageModels
{
    public partial class TransportationPageModel : ObservableObject
    {
        // Observable properties...
        public String _module = "Transportation Module";
        /// <summary>
        /// Driver picker source with the "Select" placeholder at index 0; ToggleTrpDetails also
        /// looks up a vehicle's current driver here by id.
        /// </summary>
        [ObservableProperty] private ObservableCollection<EmployeeModel> employees;
        [ObservableProperty] private EmployeeModel selectedEmployee;
        [ObservableProperty] private EmployeeModel addEmployee;

        /// <summary>
        /// Starts with the "Select" placeholder from InitializeAsync, but LoadStudentsAsync
        /// replaces it with a search-filtered list that has no placeholder, so AddStudent then
        /// defaults to a real student.
        /// </summary>
        [ObservableProperty] private ObservableCollection<StudentModel> students;
        [ObservableProperty] private StudentModel addStudent;
        [ObservableProperty] private StudentModel selectedStudent;

        /// <summary>
        /// Replaced by LoadStudentTransportsAsync with a new collection of new
        /// StudentTransportModel wrappers on each rebuild, so references kept from an earlier build
        /// point at instances no longer listed.
        /// </summary>
        [ObservableProperty] private ObservableCollection<StudentTransportModel> studentTransports;
        [ObservableProperty] private StudentTransportModel addStudentTransport;
        [ObservableProperty] private StudentTransportModel selectedStudentTransport;

        /// <summary>
        /// Vehicle picker list with the "Select" placeholder first; SelectedTransport, AddTransport
        /// and each assignment's EditCar are taken from it, and the assignment filter treats the
        /// placeholder's vehicle number "Select" as no vehicle filter.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<TransportModel> transports;

        /// <summary>
        /// The same cached vehicles as Transports, built by LoadTransportsAsync without the
        /// placeholder.
        /// </summary>
        [ObservableProperty] private ObservableCollection<TransportModel> allTransports;
        [ObservableProperty] private TransportModel addTransport;
        [ObservableProperty] private TransportModel selectedTransport;

        /// <summary>
        /// Like SelectedTransport and SearchStudentText, a change here reruns
        /// LoadStudentTransportsAsync through its change hook once _isInitialized is true.
        /// </summary>
        [ObservableProperty] private bool includeArchived = false;
        [ObservableProperty] private bool isTrpFormVisible = false;
        [ObservableProperty] private bool isFormVisible = false;
        /// <summary>
        /// IsVisible and IsBusy are swapped by AddVeData and AddData while they run; the per-row
        /// commands use the flags of the same names on the passed model instead.
        /// </summary>
        [ObservableProperty] private bool isVisible = true;
        [ObservableProperty] private bool isBusy = false;
        [ObservableProperty] private bool isFilterBusy = false;
        /// <summary>
        /// Runs opposite to IsFilterBusy: LoadStudentTransportsAsync sets it false while filtering
        /// and back to true once the filtered list is assigned.
        /// </summary>
        [ObservableProperty] private bool isScreenBusy = true;
        /// <summary>
        /// Gate shared by InitializeAsync and the change hooks: while false, hooks do not reload
        /// and InitializeAsync rebuilds the lists; while true, InitializeAsync stops after
        /// reloading the cache. Commands clear it before their work and set it again in their
        /// finally blocks.
        /// </summary>
        private bool _isInitialized = false;

        [ObservableProperty] private string message;
        /// <summary>
        /// SearchText filters the student picker through LoadStudentsAsync; SearchStudentText
        /// filters the assignment list through LoadStudentTransportsAsync.
        /// </summary>
        [ObservableProperty] private string searchText;
        [ObservableProperty] private string searchStudentText;

        /// <summary>
        /// Nullable so an empty capacity box can be held; AddVeData rejects null, zero and
        /// negatives because a lifted comparison with null yields false.
        /// </summary>
        [ObservableProperty] private int? vehicleCapacity;
        [ObservableProperty] private string vehicleNumber;
        /// <summary>
        /// Inputs for a new assignment; AddData requires both and clears them in its finally block
        /// whatever the outcome.
        /// </summary>
        [ObservableProperty] private string pickUp;
        [ObservableProperty] private string dropOff;

        [ObservableProperty] private bool isRefreshVisible = true;
        [ObservableProperty] private bool isRefreshBusy = false;

        /// <summary>
        /// Vehicle shown in the details panel; its Edit fields hold the working copy that
        /// UpdateVeData sends.
        /// </summary>
        [ObservableProperty] private TransportModel selectedTrpDetail;
        [ObservableProperty] private bool isTrpDetailsVisible = false;

        /// <summary>
        /// Assignment shown in the details panel, filled in by ToggleDetails.
        /// </summary>
        [ObservableProperty] private StudentTransportModel selectedDetail;
        [ObservableProperty] private bool isDetailsVisible = false;

        /// <summary>
        /// One token source per debounced loader: each call cancels the previous one, so when calls
        /// arrive less than 300 ms apart only the last one writes its list.
        /// </summary>
        private CancellationTokenSource _stdFilterCts;
        private CancellationTokenSource _stdtpFilterCts;

        /// <summary>
        /// Forces a full reload: CacheInitializer.InitializeAsync runs here and again inside
        /// InitializeAsync, and clearing _isInitialized first makes InitializeAsync rebuild every
        /// list instead of stopping at its guard. IsRefreshVisible, IsRefreshBusy and
        /// AppCache.IsInitialized are restored only after both awaits complete.
        /// </summary>
        [RelayCommand]
        public async Task Refresh()
        {
            AppCache.IsInitialized = false;
            IsRefreshVisible = false;
            IsRefreshBusy = true;
            _isInitialized = false;
            AppCache.IsInitialized = false;
            await CacheInitializer.InitializeAsync();
            await InitializeAsync();
            IsRefreshVisible = true;
            IsRefreshBusy = false;
            AppCache.IsInitialized = true;
        }

        /// <summary>
        /// Reloads the cache, then, unless already initialized, builds the picker lists and runs
        /// the three loaders. The commands clear _isInitialized before calling it, so each
        /// successful change ends in a full rebuild; a call made while _isInitialized is true still
        /// reloads the cache and waits but changes no list.
        /// </summary>
        public async Task InitializeAsync()
        {
            AppCache.IsInitialized = false;
            await CacheInitializer.InitializeAsync();

            // The cache reload and this wait both come before the guard, so even a call that
            // returns early takes 1.5 s; a rebuilding call also awaits the 100 ms and 300 ms
            // loader delays, at least 1500 + 100 + 300 = 1900 ms in all.
            await Task.Delay(1500);
            
            if (_isInitialized)
                return;

            // Load Cache Data
            var employeesTask = Task.Run(async () =>
            {
                // The three projections run concurrently on thread-pool threads, and the lambdas
                // touch only their own results, never the bindable properties.
                var items = AppCache.Employees.Select(x => new EmployeeModel(x)).ToList();

                // Id -1 fails every "Id > 0" check in the commands, so leaving "Select" chosen
                // brings up the validation message.
                var placeholder = new EmployeeModel(new Employee { Id = -1, Names = "Select" });
                items.Insert(0, placeholder);

                return (new ObservableCollection<EmployeeModel>(items), placeholder);
            });

            var transportsTask = Task.Run(async () =>
            {
                var items = AppCache.Transports.Select(x => new TransportModel(x)).ToList();

                var placeholder = new TransportModel(new Transportation { Id = -1, VehicleNumber = "Select" });
                items.Insert(0, placeholder);

                return (new ObservableCollection<TransportModel>(items), placeholder);
            });

            var studentsTask = Task.Run(async () =>
            {
                var items = AppCache.Students.Select(x => new StudentModel(x)).ToList();

                var placeholder = new StudentModel(new Student { Id = -1, Names = "Select" });
                items.Insert(0, placeholder);

                return (new ObservableCollection<StudentModel>(items), placeholder);
            });

            // Once WhenAll completes, the three awaits below return the finished results at once,
            // and the assignments run in the awaiting context.
            await Task.WhenAll(employeesTask, transportsTask, studentsTask);

            // Assign results back to bindable properties
            var (emps, defaultEmp) = await employeesTask;
            Employees = emps;
            AddEmployee = defaultEmp;

            var (trs, defaultTrp) = await transportsTask;
            Transports = trs;
            AddTransport = defaultTrp;
            // _isInitialized was false at the guard and is set true only below, so the change hook
            // fired by this assignment does not reload; the awaited call further down loads the
            // assignment list instead.
            SelectedTransport = defaultTrp;

            var (stds, defaultStd) = await studentsTask;
            Students = stds;
            AddStudent = defaultStd;

            _isInitialized = true;
            // The vehicle and student-transport loaders are awaited, so those lists are rebuilt
            // when this method returns. The two debounced loaders take at least 300 ms.
            await LoadTransportsAsync();
            // Not awaited: InitializeAsync can return while the student search is pending, and
            // when it completes it replaces the placeholder list assigned above and, if any
            // student matches, moves AddStudent to the first one.
            LoadStudentsAsync();
            await LoadStudentTransportsAsync();
        }

        /// <summary>
        /// Waits 100 ms and rebuilds AllTransports from AppCache.Transports; it has no
        /// cancellation, so overlapping calls each assign their own list.
        /// </summary>
        private async Task LoadTransportsAsync()
        {
            await Task.Delay(100);

            var allTrans = AppCache.Transports.Select(x => new TransportModel(x)).ToList();

            AllTransports = new ObservableCollection<TransportModel>(allTrans);
        }

        /// <summary>
        /// Debounced student search: a call cancels the pending one and waits 300 ms, and a
        /// canceled call ends quietly in the catch without touching Students or AddStudent.
        /// </summary>
        private async Task LoadStudentsAsync()
        {
            _stdFilterCts?.Cancel();
            _stdFilterCts = new CancellationTokenSource();
            var token = _stdFilterCts.Token;

            try
            {
                await Task.Delay(300, token); // debounce

                // Case-insensitive substring match on first or last name: SearchText "  Ann "
                // becomes "ann" and keeps any student whose first or last name contains it, while
                // null or blank text keeps every student.
                var searchTextChar = SearchText?.Trim().ToLower() ?? string.Empty;
                var data = AppCache.Students;

                // These checks let a superseded call stop before it writes Students.
                token.ThrowIfCancellationRequested();

                var allStudents = data
                    .Where(b =>
                        string.IsNullOrWhiteSpace(searchTextChar) ||
                        (b.FirstName?.ToLower() ?? string.Empty).Contains(searchTextChar) ||
                        (b.LastName?.ToLower() ?? string.Empty).Contains(searchTextChar))
                    .Select(a => new StudentModel(a))
                    .ToList();

                token.ThrowIfCancellationRequested();

                Students = new ObservableCollection<StudentModel>(allStudents);

                // With no match, AddStudent keeps its previous value, which may be a student no
                // longer in the list.
                if (Students.Any())
                {
                    AddStudent = Students[0];
                }
            }
            catch (OperationCanceledException)
            {
                // Do nothing
            }
        }

        /// <summary>
        /// Opens the vehicle details panel and copies the driver, number and capacity into the Edit
        /// fields, so edits stay on the copy until UpdateVeData saves them. Expects a non-null
        /// vehicle.
        /// </summary>
        [RelayCommand]
        void ToggleTrpDetails(TransportModel cls)
        {
            if (Transports == null)
                return;
            
            SelectedTrpDetail = cls;
            var empId = cls.DriverEmployeeId;
            // Matched by id so EditDriver is an instance from Employees rather than a new object;
            // it becomes null when no employee has that id or Employees is null.
            cls.EditDriver = Employees?.FirstOrDefault(e => e.Id == empId);
            cls.EditVNumber = cls.VehicleNumber;
            cls.EditCapacity = cls.Capacity;
            
            IsTrpDetailsVisible = true;
        }

        [RelayCommand]
        void CloseTrpDetails()
        {
            IsTrpDetailsVisible = false;
            SelectedTrpDetail = null;
        }
        /// <summary>
        /// Finds a vehicle by id in the current Transports, returning null when it is absent or
        /// Transports is null, and sets the found row's IsEditing and IsFormOn strings on the way.
        /// </summary>
        private TransportModel GetTpClsById(int trpId)
        {
            if (Transports == null) return null;

            var cls = Transports.FirstOrDefault(b => b.Id == trpId);
            if (cls != null)
            {
                cls.IsEditing = "Visible";
                cls.IsFormOn = "Collapsed";
            }
            return cls;
        }

        /// <summary>
        /// Debounced rebuild of the assignment list from AppCache.StudentTransports, filtered by
        /// IncludeArchived, SelectedTransport and SearchStudentText; as in LoadStudentsAsync, a
        /// call cancels the pending one and a canceled call exits quietly.
        /// </summary>
        private async Task LoadStudentTransportsAsync()
        {
            _stdtpFilterCts?.Cancel();
            _stdtpFilterCts = new CancellationTokenSource();
            var token = _stdtpFilterCts.Token;

            try
            {
                await Task.Delay(300, token); // debounce
                // The busy flags change only after the debounce, so a call canceled during the
                // wait leaves them as they were.
                IsScreenBusy = false;
                IsFilterBusy = true;

                var searchTextChar = SearchStudentText?.Trim().ToLower() ?? string.Empty;
                var selectedCar = SelectedTransport?.VehicleNumber;

                // A row is kept when it is not archived or IncludeArchived is on, when no vehicle
                // is chosen or its vehicle number matches exactly, and when its student names
                // contain the search text. A null IsArchived counts as not archived. With vehicle
                // "V12", IncludeArchived off and search "jo", an archived "V12" row naming a
                // student that contains "jo" is dropped, and the active one is kept.
                var allStudentTransports = AppCache.StudentTransports
                    .Where(b =>
                        (IncludeArchived || b.IsArchived?.ToLower() != "yes") &&
                        (selectedCar == "Select" || selectedCar == null || b.VehicleNumber == selectedCar) &&
                        (string.IsNullOrWhiteSpace(searchTextChar) ||
                            (b.StudentNames?.ToLower() ?? string.Empty).Contains(searchTextChar))
                        )
                    .Select(a => new StudentTransportModel(a))
                    .ToList();

                // A call superseded during filtering stops here without writing StudentTransports;
                // the latest call resets the busy flags when it finishes.
                token.ThrowIfCancellationRequested();

                StudentTransports = new ObservableCollection<StudentTransportModel>(allStudentTransports);

                IsFilterBusy = false;
                IsScreenBusy = true;
            }
            catch (OperationCanceledException)
            {
                // Do nothing
            }
        }

        /// <summary>
        /// Generated property hooks; the reload is started without awaiting because a partial void
        /// method cannot await. The _isInitialized check keeps property assignments made inside
        /// InitializeAsync, and those a command makes before its rebuild, from starting reloads.
        /// </summary>
        partial void OnSelectedTransportChanged(TransportModel value)
        {
            if (_isInitialized)
            {
                LoadStudentTransportsAsync();
            }
            
        }

        partial void OnIncludeArchivedChanged(bool value)
        {
            if (_isInitialized)
            {
                LoadStudentTransportsAsync();
            }
        }

        /// <summary>
        /// SearchText reloads the student picker, whereas SearchStudentText below reloads the
        /// assignment list.
        /// </summary>
        partial void OnSearchTextChanged(string value)
        {
            if (_isInitialized)
            {
                LoadStudentsAsync();
            }
        }

        partial void OnSearchStudentTextChanged(string value)
        {
            if (_isInitialized)
            {
                LoadStudentTransportsAsync();
            }
        }

        /// <summary>
        /// Plain toggles for the vehicle form and the assignment form; hiding a form does not clear
        /// its inputs.
        /// </summary>
        [RelayCommand]
        void ToggleTrpFormVisibility()
        {
            IsTrpFormVisible = !IsTrpFormVisible;
        }

        [RelayCommand]
        void ToggleFormVisibility()
        {
            IsFormVisible = !IsFormVisible;
        }

        /// <summary>
        /// Creates a vehicle: validates the form, reads the stored API key and school ID, posts to
        /// "transportations", writes the returned record locally and rebuilds the page. Early
        /// returns and exceptions still pass through the finally block, which restores the flags
        /// and _isInitialized.
        /// </summary>
        [RelayCommand]
        public async Task AddVeData()
        {
            try
            {
                IsVisible = false;
                IsBusy = true;
                // Cleared so the InitializeAsync call below rebuilds the lists rather than
                // stopping at its guard, and so hooks fired in the meantime do not reload.
                _isInitialized = false;

                //Client-side validation
                if (!(AddEmployee?.Id > 0) || !(VehicleCapacity > 0) || string.IsNullOrWhiteSpace(VehicleNumber))
                {
                    // Reached when no real driver is chosen, the capacity is null, zero or
                    // negative, or the vehicle number is blank; for example, AddEmployee left on
                    // the placeholder with Id -1 fails even with capacity 14.
                    MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // Get saved key
                string apiKey = await UserDataHelper.GetApiKeyAsync();

                // Get saved school ID
                int? schId = await UserDataHelper.GetSchoolIdAsync();

                // Confirming schoolID and ApiKey were retrieved correctly
                if (string.IsNullOrWhiteSpace(apiKey) || schId.GetValueOrDefault() <= 0)
                {
                    // A blank key or a school ID that is null, zero or negative stops the command
                    // before the API helper is called.
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Create data to send
                var vehicleData = new
                {
                    school_id = schId.Value,
                    driver_id = AddEmployee.Id,
                    capacity = VehicleCapacity,
                    vehicle_number = VehicleNumber,
                };

                // Call the universal helper
                var result = await ApiDataSaveHelper.SaveAndSyncAsync(vehicleData, "transportations", apiKey, schId.Value, _module);

                // Success needs both the flag and returned JSON; a success without data is
                // reported as a failure using the helper's message.
                if (result.Success && result.DataJson != null)
                {
                    // Written locally as a Transportation record before the rebuild below reloads
                    // the cache.
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Transportation>(result.DataJson);

                    IsTrpFormVisible = false;
                    // Inputs are cleared only on success, so a rejected save leaves the entered
                    // values for correction.
                    VehicleCapacity = null;
                    VehicleNumber = string.Empty;

                    await InitializeAsync();

                    MessageBox.Show(result.Message ?? "Record saved successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message ?? "Failed to save record.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Runs on every path, including validation failures, so the form flags and
                // _isInitialized return to their idle values.
                IsBusy = false;
                IsVisible = true;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Saves one vehicle's Edit fields under its id; progress shows through the passed row's
        /// own IsVisible and IsBusy flags rather than the page-level ones.
        /// </summary>
        [RelayCommand]
        public async Task UpdateVeData(TransportModel transport)
        {
            try
            {
                transport.IsVisible = false;
                transport.IsBusy = true;
                _isInitialized = false;

                //Client-side validation
                if (!(transport.EditDriver?.Id > 0) || !(transport.EditCapacity > 0) || string.IsNullOrWhiteSpace(transport.EditVNumber))
                {
                    // Validation uses the Edit copies, not the displayed values; a null
                    // EditDriver, such as one left by a driver missing from Employees, fails here.
                    MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // Get saved key
                string apiKey = await UserDataHelper.GetApiKeyAsync();

                // Get saved school ID
                int? schId = await UserDataHelper.GetSchoolIdAsync();

                // get record to be updated id
                int trpId = transport.Id;

                // Confirming schoolID and ApiKey were retrieved correctly
                if (string.IsNullOrWhiteSpace(apiKey) || schId.GetValueOrDefault() <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Create data to send
                var vehicleData = new
                {
                    school_id = schId.Value,
                    driver_id = transport.EditDriver.Id,
                    capacity = transport.EditCapacity,
                    vehicle_number = transport.EditVNumber,
                };

                // Call the universal helper
                var result = await ApiDataUpdateHelper.UpdateAndSyncAsync(vehicleData, "transportations", apiKey, schId.Value, trpId, _module);

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Transportation>(result.DataJson);

                    // The rebuild replaces Transports with new instances, which is why the finally
                    // block looks the vehicle up again by id.
                    await InitializeAsync();

                    MessageBox.Show(result.Message ?? "Record updated successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                    
                }
                else
                {
                    MessageBox.Show(result.Message ?? "Failed to save record.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                transport.IsBusy = false;
                transport.IsVisible = true;
                _isInitialized = true;
                // After a successful update, InitializeAsync has replaced Transports with new
                // instances, so the panel reopens on the matching new instance rather than the
                // parameter. Reopening re-copies the saved values into the edit fields; after a
                // failed update the same instance is found and keeps its edits. If the id is no
                // longer listed, SelectedTrpDetail keeps the old instance.
                var update = GetTpClsById(transport.Id);
                // GetTpClsById has already set the found row's IsEditing and IsFormOn, whether or
                // not the panel is reopened here.
                if (update != null && !ReferenceEquals(update, transport)) this.ToggleTrpDetails(update);
            }
        }

        /// <summary>
        /// Archives a vehicle through the "archive-data" route with the table name in the body;
        /// there is no confirmation and no field validation, and the details panel is left as it
        /// is.
        /// </summary>
        [RelayCommand]
        public async Task ArchiveVeData(TransportModel transport)
        {
            try
            {
                transport.IsVisible = false;
                transport.IsBusy = true;
                _isInitialized = false;

                // Get saved key
                string apiKey = await UserDataHelper.GetApiKeyAsync();

                // Get saved school ID
                int? schId = await UserDataHelper.GetSchoolIdAsync();

                // get record to be updated id
                int trpId = transport.Id;

                // Confirming schoolID and ApiKey were retrieved correctly
                if (string.IsNullOrWhiteSpace(apiKey) || schId.GetValueOrDefault() <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Create data to send
                var archData = new
                {
                    table = "Transportation"
                };

                // Call the universal helper
                var result = await ApiDataArchiveHelper.ArchiveAndSyncAsync(archData, "archive-data", "transportations", apiKey, schId.Value, trpId, _module);

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Transportation>(result.DataJson);

                    // After this rebuild, the passed instance may no longer be listed, yet the
                    // finally block still restores its flags.
                    await InitializeAsync();

                    MessageBox.Show(result.Message ?? "Record archived successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                    
                }
                else
                {
                    MessageBox.Show(result.Message ?? "Failed to archive record.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                transport.IsBusy = false;
                transport.IsVisible = true;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Same flow as ArchiveVeData, sending the same body through the "recover-data" route.
        /// </summary>
        [RelayCommand]
        public async Task UnarchiveVeData(TransportModel transport)
        {
            try
            {
                transport.IsVisible = false;
                transport.IsBusy = true;
                _isInitialized = false;

                // Get saved key
                string apiKey = await UserDataHelper.GetApiKeyAsync();

                // Get saved school ID
                int? schId = await UserDataHelper.GetSchoolIdAsync();

                // get record to be updated id
                int trpId = transport.Id;

                // Confirming schoolID and ApiKey were retrieved correctly
                if (string.IsNullOrWhiteSpace(apiKey) || schId.GetValueOrDefault() <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Create data to send
                var archData = new
                {
                    table = "Transportation",
                };

                // Call the universal helper
                var result = await ApiDataRecoveryHelper.UnarchiveAndSyncAsync(archData, "recover-data", "transportations", apiKey, schId.Value, trpId, _module);

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Transportation>(result.DataJson);

                    await InitializeAsync();

                    MessageBox.Show(result.Message ?? "Record unarchived successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                    
                }
                else
                {
                    MessageBox.Show(result.Message ?? "Failed to unarchive record.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                transport.IsBusy = false;
                transport.IsVisible = true;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Deletes a vehicle after a Yes/No warning. The row is marked busy before the dialog
        /// opens, and the finally block closes the vehicle details panel whatever the answer or
        /// result.
        /// </summary>
        [RelayCommand]
        public async Task DeleteVeData(TransportModel transport)
        {
            try
            {
                transport.IsVisible = false;
                transport.IsBusy = true;
                _isInitialized = false;

                var result1 = MessageBox.Show("This action will permanently delete the record and any linked data.\nIt's safer to archive if the record is connected to other data.\n\nAre you sure you want to delete?","Warning!", MessageBoxButton.YesNo, MessageBoxImage.Warning);

                // Any answer other than Yes returns here, and the finally block still runs.
                if (result1 != MessageBoxResult.Yes)
                {
                    return;
                }

                // Get saved key
                string apiKey = await UserDataHelper.GetApiKeyAsync();

                // Get saved school ID
                int? schId = await UserDataHelper.GetSchoolIdAsync();

                // get record to be updated id
                int trpId = transport.Id;

                // Confirming schoolID and ApiKey were retrieved correctly
                if (string.IsNullOrWhiteSpace(apiKey) || schId.GetValueOrDefault() <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Create data to send
                var delData = new
                {
                    table = "Transportation",
                };

                // Call the universal helper
                var result = await ApiDataDeletionHelper.DeleteAndSyncAsync(delData, "delete-data", "transportations", apiKey, schId.Value, trpId, _module);

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Transportation>(result.DataJson);

                    await InitializeAsync();

                    MessageBox.Show(result.Message ?? "Record deleted successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                    
                }
                else
                {
                    MessageBox.Show(result.Message ?? "Failed to delete record.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                transport.IsBusy = false;
                transport.IsVisible = true;
                SelectedTrpDetail = null;
                IsTrpDetailsVisible = false;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Opens the assignment details panel. LoadEditStudentsAsync is awaited before the Edit
        /// fields are copied and the panel is shown; EditCar becomes null when Transports has no
        /// vehicle with the assignment's TransportationId.
        /// </summary>
        [RelayCommand]
        private async Task ToggleDetails(StudentTransportModel trp)
        {
            if (StudentTransports == null)
                return;

            SelectedDetail = trp;
            await trp.LoadEditStudentsAsync();
            var carId = trp.TransportationId;
            trp.EditCar = Transports?.FirstOrDefault(e => e.Id == carId);
            trp.EditPick = trp.PickUpLocation;
            trp.EditDrop = trp.DropOffLocation;
            
            IsDetailsVisible = true;
        }

        [RelayCommand]
        void CloseDetails()
        {
            IsDetailsVisible = false;
            SelectedDetail = null;
        }

        /// <summary>
        /// Same lookup as GetTpClsById over StudentTransports, with the same IsEditing and IsFormOn
        /// side effect.
        /// </summary>
        private StudentTransportModel GetClsById(int trpId)
        {
            if (StudentTransports == null) return null;

            var cls = StudentTransports.FirstOrDefault(b => b.Id == trpId);
            if (cls != null)
            {
                cls.IsEditing = "Visible";
                cls.IsFormOn = "Collapsed";
            }
            return cls;
        }

        /// <summary>
        /// Assigns a student to a vehicle, then reloads the transportations table before rebuilding
        /// the page.
        /// </summary>
        [RelayCommand]
        public async Task AddData()
        {
            try
            {
                IsVisible = false;
                IsBusy = true;
                _isInitialized = false;

                //Client-side validation
                if (!(AddStudent?.Id > 0) || !(AddTransport?.Id > 0) || VehicleCapacity <= 0 || string.IsNullOrWhiteSpace(DropOff) || string.IsNullOrWhiteSpace(PickUp))
                {
                    // Reached when the student or vehicle is a placeholder, pick-up or drop-off is
                    // blank, or VehicleCapacity holds zero or a negative number. VehicleCapacity
                    // is not sent by this command, and null passes because a lifted <= with null
                    // yields false; a capacity of 0 left in the vehicle form blocks the save.
                    MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // Get saved key
                string apiKey = await UserDataHelper.GetApiKeyAsync();

                // Get saved school ID
                int? schId = await UserDataHelper.GetSchoolIdAsync();

                // Confirming schoolID and ApiKey were retrieved correctly
                if (string.IsNullOrWhiteSpace(apiKey) || schId.GetValueOrDefault() <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Create data to send
                var studentTransportData = new
                {
                    school_id = schId.Value,
                    transportation_id = AddTransport.Id,
                    student_id = AddStudent.Id,
                    pickup_location =  PickUp,
                    dropoff_location = DropOff,
                };

                // Call the universal helper
                var result = await ApiDataSaveHelper.SaveAndSyncAsync(studentTransportData, "student-transportation", apiKey, schId.Value, _module);

                if (result.Success && result.DataJson != null)
                {
                    // Order matters: write the new assignment locally, reload transportations
                    // through RefetchData, then rebuild the page from the refreshed cache.
                    await LocalDbSyncHelper.SyncToLocalDbAsync<StudentTransportation>(result.DataJson);

                    // Force refresh transportations to pull reset capacity
                    await RefetchData.ReloadTableAsync<Transportation>("transportations");

                    await InitializeAsync();

                    MessageBox.Show(result.Message ?? "Record saved successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message ?? "Failed to save record.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Unlike AddVeData, the form is hidden and pick-up and drop-off are cleared on
                // every path, including a validation failure or a failed save.
                IsFormVisible = false;
                DropOff = string.Empty;
                PickUp = string.Empty;
                IsBusy = false;
                IsVisible = true;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Saves an assignment's Edit fields under its id, reloads transportations, rebuilds the
        /// page, reselects a vehicle and reopens the details panel on the rebuilt instance.
        /// </summary>
        [RelayCommand]
        public async Task UpdateData(StudentTransportModel studentTransport)
        {
            try
            {
                studentTransport.IsVisible = false;
                studentTransport.IsBusy = true;
                _isInitialized = false;

                //Client-side validation
                if (!(studentTransport.EditCar?.Id > 0) || !(studentTransport.EditStudent?.Id > 0) || string.IsNullOrWhiteSpace(studentTransport.EditDrop) || string.IsNullOrWhiteSpace(studentTransport.EditPick))
                {
                    // Both EditCar and EditStudent need Ids above zero, so either placeholder
                    // fails.
                    MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // Get saved key
                string apiKey = await UserDataHelper.GetApiKeyAsync();

                // Get saved school ID
                int? schId = await UserDataHelper.GetSchoolIdAsync();

                // get record to be updated id
                int trpId = studentTransport.Id;

                // Confirming schoolID and ApiKey were retrieved correctly
                if (string.IsNullOrWhiteSpace(apiKey) || schId.GetValueOrDefault() <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Create data to send
                var studentTransportData = new
                {
                    school_id = schId.Value,
                    transportation_id = studentTransport.EditCar.Id,
                    student_id = studentTransport.EditStudent.Id,
                    pickup_location =  studentTransport.EditPick,
                    dropoff_location = studentTransport.EditDrop,
                };

                // Call the universal helper
                var result = await ApiDataUpdateHelper.UpdateAndSyncAsync(studentTransportData, "student-transportation", apiKey, schId.Value, trpId, _module);

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<StudentTransportation>(result.DataJson);

                    // Force refresh transportations to pull reset capacity
                    await RefetchData.ReloadTableAsync<Transportation>("transportations");

                    await InitializeAsync();

                    // Set after the rebuild, when _isInitialized is true again, so the change hook
                    // reruns LoadStudentTransportsAsync for this vehicle. The id comes from the
                    // passed instance's TransportationId, not EditCar; with no match,
                    // SelectedTransport becomes null and the vehicle filter is off.
                    SelectedTransport = Transports?.FirstOrDefault(b=>b.Id==studentTransport.TransportationId);

                    // Unlike the vehicle commands, no fallback text is supplied when the helper
                    // returns no message.
                    MessageBox.Show(result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                    
                }
                else
                {
                    MessageBox.Show(result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                studentTransport.IsBusy = false;
                studentTransport.IsVisible = true;
                _isInitialized = true;
                var update = GetClsById(studentTransport.Id);
                // Same reopen logic as UpdateVeData: after a successful update the rebuilt
                // instance is found and the panel reopens with re-copied Edit fields.
                // ToggleDetails is not awaited, so UpdateData can finish before the reopened panel
                // has loaded.
                if (update != null && !ReferenceEquals(update, studentTransport)) ToggleDetails(update);
            }
        }

        /// <summary>
        /// Archives an assignment and reselects its vehicle after the rebuild; unlike AddData,
        /// UpdateData and DeleteData, it does not reload the transportations table.
        /// </summary>
        [RelayCommand]
        public async Task ArchiveData(StudentTransportModel studentTransport)
        {
            try
            {
                studentTransport.IsVisible = false;
                studentTransport.IsBusy = true;
                _isInitialized = false;

                // Get saved key
                string apiKey = await UserDataHelper.GetApiKeyAsync();

                // Get saved school ID
                int? schId = await UserDataHelper.GetSchoolIdAsync();

                // get record to be updated id
                int trpId = studentTransport.Id;

                // Confirming schoolID and ApiKey were retrieved correctly
                if (string.IsNullOrWhiteSpace(apiKey) || schId.GetValueOrDefault() <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Create data to send
                var archData = new
                {
                    table = "StudentTransportation"
                };

                // Call the universal helper
                var result = await ApiDataArchiveHelper.ArchiveAndSyncAsync(archData, "archive-data", "student-transportation", apiKey, schId.Value, trpId, _module);

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<StudentTransportation>(result.DataJson);

                    await InitializeAsync();

                    SelectedTransport = Transports?.FirstOrDefault(b=>b.Id==studentTransport.TransportationId);

                    MessageBox.Show(result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                    
                }
                else
                {
                    MessageBox.Show(result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                studentTransport.IsBusy = false;
                studentTransport.IsVisible = true;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Same flow as ArchiveData through the "recover-data" route, including the vehicle
        /// reselection.
        /// </summary>
        [RelayCommand]
        public async Task UnarchiveData(StudentTransportModel studentTransport)
        {
            try
            {
                studentTransport.IsVisible = false;
                studentTransport.IsBusy = true;
                _isInitialized = false;

                // Get saved key
                string apiKey = await UserDataHelper.GetApiKeyAsync();

                // Get saved school ID
                int? schId = await UserDataHelper.GetSchoolIdAsync();

                // get record to be updated id
                int trpId = studentTransport.Id;

                // Confirming schoolID and ApiKey were retrieved correctly
                if (string.IsNullOrWhiteSpace(apiKey) || schId.GetValueOrDefault() <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Create data to send
                var archData = new
                {
                    table = "StudentTransportation"
                };

                // Call the universal helper
                var result = await ApiDataRecoveryHelper.UnarchiveAndSyncAsync(archData, "recover-data", "student-transportation", apiKey, schId.Value, trpId, _module);

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<StudentTransportation>(result.DataJson);

                    await InitializeAsync();

                    SelectedTransport = Transports?.FirstOrDefault(b=>b.Id==studentTransport.TransportationId);

                    MessageBox.Show(result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                    
                }
                else
                {
                    MessageBox.Show(result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                studentTransport.IsBusy = false;
                studentTransport.IsVisible = true;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Deletes an assignment after a Yes/No warning, with the row marked busy while the dialog
        /// is open. Unlike DeleteVeData it leaves the details panel open, and unlike ArchiveData it
        /// does not reselect a vehicle.
        /// </summary>
        [RelayCommand]
        public async Task DeleteData(StudentTransportModel studentTransport)
        {
            try
            {
                studentTransport.IsVisible = false;
                _isInitialized = false;
                studentTransport.IsBusy = true;

                var result1 = MessageBox.Show("This action will permanently delete the record and any records connected to it so as to safeguard the integrity of the database.\n\nIt's safer to archive the record if it's linked to other data you may still need.\n\nAre you sure you want to permanently delete this record?","Warning!", MessageBoxButton.YesNo, MessageBoxImage.Warning);

                if (result1 != MessageBoxResult.Yes)
                {
                    return;
                }

                // Get saved key
                string apiKey = await UserDataHelper.GetApiKeyAsync();

                // Get saved school ID
                int? schId = await UserDataHelper.GetSchoolIdAsync();

                // get record to be updated id
                int trpId = studentTransport.Id;

                // Confirming schoolID and ApiKey were retrieved correctly
                if (string.IsNullOrWhiteSpace(apiKey) || schId.GetValueOrDefault() <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Create data to send
                var delData = new
                {
                    table = "StudentTransportation"
                };

                // Call the universal helper
                var result = await ApiDataDeletionHelper.DeleteAndSyncAsync(delData, "delete-data", "student-transportation", apiKey, schId.Value, trpId, _module);

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<StudentTransportation>(result.DataJson);

                    // Force refresh transportations to pull reset capacity
                    await RefetchData.ReloadTableAsync<Transportation>("transportations");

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
                MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Restored on every path, including a No answer, so the row always leaves its busy
                // state.
                studentTransport.IsBusy = false;
                studentTransport.IsVisible = true;
                _isInitialized = true;
            }
        }
    }
}
