/*
 * Backs a healthcare-report page. It builds year, term, employee and student pick-lists from the
 * in-memory AppCache, filters cached health reports into Healthcares, and sends add, update,
 * archive, unarchive and delete requests through the Api helper classes. Changes to filter
 * properties fire the generated On...Changed hooks, which start debounced load methods; each load
 * method owns a CancellationTokenSource, so a newer call cancels an older one that is still
 * waiting. The _isInitialized flag gates those hooks, so InitializeAsync and the write commands
 * can set several selections without triggering reloads. Every successful write syncs the returned
 * JSON into the local database and reruns InitializeAsync.
 */
using System.Collections.ObjectModel;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SchoolUI.Data.Entities;
using SchoolUI.Models;
using SchoolUI.Utilities;

namespace SchoolUI.PageModels
{
    public partial class HealthcarePageModel : ObservableObject
    {
        /// <summary>
        /// Years shown in both year pickers; InitializeAsync puts a "Select" placeholder with Id -1
        /// at index 0.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<SchoolYearModel> schoolYears;
#pragma warning disable
        /// <summary>
        /// Year chosen on the add form; changing it rebuilds SchoolTermsTwo through
        /// LoadAddYearTermsAsync once initialized.
        /// </summary>
        [ObservableProperty]
        private SchoolYearModel addYear;

        /// <summary>
        /// Year filter for the report list; LoadHealthcareAsync matches it against report rows by
        /// year name, not by id.
        /// </summary>
        [ObservableProperty]
        private SchoolYearModel selectedYear;

        /// <summary>
        /// Full term list with the placeholder at index 0; SchoolTerms and SchoolTermsTwo are both
        /// rebuilt from this list, never from each other.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<SchoolTermModel> allSchoolTerms;

        /// <summary>
        /// Terms offered to the list filter, narrowed to SelectedYear by
        /// LoadSelectedYearTermsAsync.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<SchoolTermModel> schoolTerms;

        /// <summary>
        /// Terms offered on the add form, narrowed to AddYear by LoadAddYearTermsAsync.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<SchoolTermModel> schoolTermsTwo;

        [ObservableProperty]
        private SchoolTermModel addTerm;

        [ObservableProperty]
        private SchoolTermModel selectedTerm;

        /// <summary>
        /// Student search results from LoadStudentsAsync; AddStudent is reset to the first of them
        /// on each load.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<StudentModel> students;

        [ObservableProperty]
        private ObservableCollection<StudentModel> allStudents;

        [ObservableProperty]
        private StudentModel addStudent;

        [ObservableProperty]
        private StudentModel selectedStudent;

        [ObservableProperty]
        private ObservableCollection<EmployeeModel> employees;

        /// <summary>
        /// Reset to the Id -1 placeholder on every InitializeAsync, so AddData's validation fails
        /// until an employee is picked again.
        /// </summary>
        [ObservableProperty]
        private EmployeeModel addEmployee;

        [ObservableProperty]
        private EmployeeModel selectedEmployee;

        [ObservableProperty]
        private ObservableCollection<HealthcareModel> healthcares;

        /// <summary>
        /// Toggled by ToggleFormVisibility and hidden after a successful add.
        /// </summary>
        [ObservableProperty]
        private bool isFormVisible;

        /// <summary>
        /// AddData sets this false and IsBusy true while it runs; its finally block swaps them
        /// back.
        /// </summary>
        [ObservableProperty]
        private bool isVisible = true;

        [ObservableProperty]
        private bool includeArchived;

        [ObservableProperty]
        private bool isBusy;

        /// <summary>
        /// IsFilterBusy and IsScreenBusy are always set as an opposite pair by the filter methods;
        /// IsScreenBusy starts true, the state held when no filter is running.
        /// </summary>
        [ObservableProperty]
        private bool isFilterBusy;
        [ObservableProperty]
        private bool isScreenBusy = true;
        /// <summary>
        /// True once InitializeAsync has built the lists; Refresh and each write command clear it
        /// first, so InitializeAsync does not return early and its own assignments trigger no
        /// loads, and they restore it in their finally blocks.
        /// </summary>
        private bool _isInitialized = false;
        [ObservableProperty]
        private string message;
        [ObservableProperty]
        private string report;

        /// <summary>
        /// Passed unchanged as the last argument of every Api helper call in this class.
        /// </summary>
        public string _module = "Healthcare Module";

        [ObservableProperty]
        private string searchText;

        [ObservableProperty]
        private string searchTextTwo;

        [ObservableProperty]
        private bool isRefreshVisible = true;

        [ObservableProperty]
        private bool isRefreshBusy;

        /// <summary>
        /// Record shown in the details pane; set by ToggleDetails and cleared by CloseDetails,
        /// ArchiveData and DeleteData.
        /// </summary>
        [ObservableProperty]
        private HealthcareModel selectedDetail;

        [ObservableProperty]
        private bool isDetailsVisible;
#pragma warning restore

        /// <summary>
        /// One source per load method. Each call cancels the stored source and replaces it, so only
        /// the latest pending call of that method gets past its 300 ms delay.
        /// </summary>
        private CancellationTokenSource? _ayrstFilterCts;
        private CancellationTokenSource? _syrstFilterCts;
        private CancellationTokenSource? _healthFilterCts;
        private CancellationTokenSource? _studsFilterCts;

        /// <summary>
        /// Only the add-form term list follows AddYear; the report list does not react to it.
        /// </summary>
        partial void OnAddYearChanged(SchoolYearModel value)
        {
            if (_isInitialized)
                _ = LoadAddYearTermsAsync();
        }

        /// <summary>
        /// A new year filter reloads reports and narrows SchoolTerms; after its delay
        /// LoadSelectedYearTermsAsync sets SelectedTerm to the first term of the narrowed list,
        /// which schedules another report load through OnSelectedTermChanged.
        /// </summary>
        partial void OnSelectedYearChanged(SchoolYearModel value)
        {
            if (_isInitialized)
            {
                _ = LoadHealthcareAsync();
                _ = LoadSelectedYearTermsAsync();
            }
        }

        partial void OnSelectedTermChanged(SchoolTermModel value)
        {
            if (_isInitialized)
                _ = LoadHealthcareAsync();
        }

        partial void OnIncludeArchivedChanged(bool value)
        {
            if (_isInitialized)
                _ = LoadHealthcareAsync();
        }

        /// <summary>
        /// Each keystroke calls LoadHealthcareAsync, and the debounce in that method means only the
        /// last keystroke within 300 ms actually filters.
        /// </summary>
        partial void OnSearchTextChanged(string value)
        {
            if (_isInitialized)
                _ = LoadHealthcareAsync();
        }

        /// <summary>
        /// The second search box affects only the student list used by the add form.
        /// </summary>
        partial void OnSearchTextTwoChanged(string value)
        {
            if (_isInitialized)
                _ = LoadStudentsAsync();
        }

        /// <summary>
        /// IsRefreshVisible and IsRefreshBusy swap states for the whole refresh; clearing
        /// _isInitialized lets InitializeAsync rebuild every list.
        /// </summary>
        [RelayCommand]
        public async Task Refresh()
        {
            IsRefreshVisible = false;
            IsRefreshBusy = true;
            _isInitialized = false;

            // InitializeAsync starts with the same flag reset and cache call, so during a refresh
            // the cache initializer runs twice.
            AppCache.IsInitialized = false;
            await CacheInitializer.InitializeAsync();
            await InitializeAsync();

            IsRefreshVisible = true;
            IsRefreshBusy = false;
        }

        public async Task InitializeAsync()
        {
            AppCache.IsInitialized = false;
            await CacheInitializer.InitializeAsync();

            // Initialize SchoolYears
            await Task.Delay(1500);
            // After the 1.5 s wait, a call made while the page is already initialized stops here
            // without rebuilding anything; callers that need a rebuild clear the flag beforehand.
            // Past this check the flag is false, so the selections set below fire no load hooks.
            if (_isInitialized) return;

            var tempSchoolYears = AppCache.Years
                .Select(e => new SchoolYearModel(e))
                .ToList();

            var defaultSchoolYear = new SchoolYearModel(new SchoolYear
            {
                Id = -1,
                YearName = "Select"
            });

            tempSchoolYears.Insert(0, defaultSchoolYear);

            SchoolYears = new ObservableCollection<SchoolYearModel>(tempSchoolYears);

            // Picks the first year whose IsCurrent is "Yes" in any casing, else the first real
            // year; null when the cache holds no years. Example: 2023 marked "No" and 2024 marked
            // "YES" gives 2024.
            var defaultDetailSchoolYear =
                SchoolYears.FirstOrDefault(y => string.Equals(y.IsCurrent, "Yes", StringComparison.OrdinalIgnoreCase))
                ?? SchoolYears.FirstOrDefault(x => x.Id != -1);

            SelectedYear = defaultDetailSchoolYear;
            AddYear = defaultDetailSchoolYear;

            // Initialize SchoolTerms
            // Initialize reference cache result
            var tempSchoolTerms = AppCache.Terms
                .Select(e => new SchoolTermModel(e))
                .ToList();

            // Add default "Select" model at top
            var defaultSchoolSummary = new SchoolTermModel(new SchoolTerm
            {
                Id = -1,
                Summary = "Select"
            });

            tempSchoolTerms.Insert(0, defaultSchoolSummary);

            // Three separate collections share the same term instances, so narrowing one list
            // never removes items from the others.
            AllSchoolTerms = new(tempSchoolTerms);
            SchoolTerms = new ObservableCollection<SchoolTermModel>(AllSchoolTerms);
            SchoolTermsTwo = new ObservableCollection<SchoolTermModel>(AllSchoolTerms);

            // Actual selected filter value
            var defaultDetailSchoolTerm =
                SchoolTerms.FirstOrDefault(y => string.Equals(y.IsCurrent, "Yes", StringComparison.OrdinalIgnoreCase))
                ?? SchoolTerms.FirstOrDefault(x => x.Id != -1);

            // Same default rule as for years, but SchoolTerms still holds every term here, so the
            // chosen term need not belong to SelectedYear until a later year change narrows the
            // list.
            SelectedTerm = defaultDetailSchoolTerm;
            AddTerm = defaultDetailSchoolTerm;

            // Initialize Employees
            var tempEmployees = AppCache.Employees
                .Select(e => new EmployeeModel(e))
                .ToList();

            var defaultEmployee = new EmployeeModel(new Employee
            {
                Id = -1,
                Names = "Select"
            });

            tempEmployees.Insert(0, defaultEmployee);
            // Both employee selections start on the placeholder rather than on any real employee.
            Employees = new ObservableCollection<EmployeeModel>(tempEmployees);

            // Actual selected filter value
            SelectedEmployee = defaultEmployee;
            AddEmployee = defaultEmployee;

            // Set cache-based filter state
            _isInitialized = true;

            // Load initial data
            await LoadHealthcareAsync();
            // The report load is awaited, so Healthcares is rebuilt before InitializeAsync returns
            // unless a newer call cancels it; the student load is not awaited and finishes after
            // its own delay.
            _ = LoadStudentsAsync();
        }

        [RelayCommand]
        private void ToggleFormVisibility() => IsFormVisible = !IsFormVisible;

        /// <summary>
        /// Copies the record's saved values into its Edit properties for the details form. Each
        /// lookup is by id in the current list, so EditTerm is null when the record's term is not
        /// in SchoolTerms as narrowed by SelectedYear, and any unmatched id gives null.
        /// </summary>
        [RelayCommand]
        private async Task ToggleDetails(HealthcareModel cls)
        {
            if (Healthcares == null) return;
            SelectedDetail = cls;

            // Load Edit Students to cls
            await cls.LoadEditStudentsAsync();

            cls.EditYear = SchoolYears?.FirstOrDefault(y => y.Id == cls.YearId);
            cls.EditTerm = SchoolTerms?.FirstOrDefault(t => t.Id == cls.TermId);
            cls.EditEmployee = Employees?.FirstOrDefault(e => e.Id == cls.ReportByEmployeeId);

            cls.EditReport = cls.Report;

            IsDetailsVisible = true;
        }

        /// <summary>
        /// "auto" becomes "46"; any other value, "46" included, becomes "auto".
        /// </summary>
        [RelayCommand]
        private void ToggleHeight(HealthcareModel cls) => cls.Height = cls.Height == "auto" ? "46" : "auto";

        [RelayCommand]
        private void CloseDetails()
        {
            IsDetailsVisible = false;
            SelectedDetail = null;
        }

        /// <summary>
        /// After a reload, Healthcares holds new model instances; this finds the one with the given
        /// Id and sets its IsEditing to "Visible" and IsFormOn to "Collapsed". Returns null when
        /// the list is null or the id is absent.
        /// </summary>
        private HealthcareModel GetClsById(int hId)
        {
            if (Healthcares == null) return null;

            var item = Healthcares?.FirstOrDefault(b => b.Id == hId);
            if (item != null)
            {
                item.IsEditing = "Visible";
                item.IsFormOn = "Collapsed";
            }
            return item;
        }

        /// <summary>
        /// Rebuilds the add-form term list for AddYear and moves AddTerm to its first entry, or to
        /// null if nothing matches.
        /// </summary>
        private async Task LoadAddYearTermsAsync()
        {
            // Cancel previous filter task if running
            _ayrstFilterCts?.Cancel();
            _ayrstFilterCts = new CancellationTokenSource();
            var token = _ayrstFilterCts.Token;

            // Task.Delay throws OperationCanceledException when a newer call cancels during the
            // wait. Example: AddYear changed at 0 ms and 100 ms; the first call is cancelled at
            // 100 ms and only the second filters, at about 400 ms.
            try
            {
                // Small debounce to batch rapid changes (optional)
                await Task.Delay(300, token);

                // Show filter busy overlay
                IsFilterBusy = true;
                IsScreenBusy = false;

                // Prepare filter values
                var selectedYearId = AddYear?.Id;

                var source = AllSchoolTerms ?? Enumerable.Empty<SchoolTermModel>();

                // Check cancellation before heavy work
                token.ThrowIfCancellationRequested();

                // A null year or the -1 placeholder keeps every term, placeholder included;
                // otherwise only terms whose YearId equals the year's Id remain. Example: AddYear
                // Id 3 keeps only terms with YearId 3.
                var filtered = source
                    .Where(b =>
                       (!selectedYearId.HasValue || selectedYearId.Value == -1 || b.YearId == selectedYearId.Value)
                    ).ToList();

                // Check cancellation again after filtering
                token.ThrowIfCancellationRequested();

                // Obtain Addterms
                SchoolTermsTwo = new ObservableCollection<SchoolTermModel>(filtered);

                // Obtain Default Selected Term
                AddTerm = SchoolTermsTwo.FirstOrDefault();

                // Reached only when the filter completes; a cancelled call leaves the busy flags
                // for the newer call to reset.
                IsFilterBusy = false;
                IsScreenBusy = true;
            }
            catch (OperationCanceledException)
            {
                // Task was canceled, no action needed
            }
        }

        /// <summary>
        /// Same debounce and filter as LoadAddYearTermsAsync, applied to SelectedYear and
        /// SchoolTerms, without the busy overlay.
        /// </summary>
        private async Task LoadSelectedYearTermsAsync()
        {
            // Cancel previous filter task if running
            _syrstFilterCts?.Cancel();
            _syrstFilterCts = new CancellationTokenSource();
            var token = _syrstFilterCts.Token;

            try
            {
                // Small debounce to batch rapid changes (optional)
                await Task.Delay(300, token);

                // Prepare filter values
                var selectedYearId = SelectedYear?.Id;

                var source = AllSchoolTerms ?? Enumerable.Empty<SchoolTermModel>();

                // Check cancellation before heavy work
                token.ThrowIfCancellationRequested();

                // After this list replaces SchoolTerms, SelectedTerm moves to its first entry,
                // which fires OnSelectedTermChanged and another report load when initialized.
                var filtered = source
                    .Where(b =>
                       (!selectedYearId.HasValue || selectedYearId.Value == -1 || b.YearId == selectedYearId.Value)
                    ).ToList();

                // Check cancellation again after filtering
                token.ThrowIfCancellationRequested();

                // Obtain terms
                SchoolTerms = new ObservableCollection<SchoolTermModel>(filtered);

                // Obtain Default Selected Term
                SelectedTerm = SchoolTerms.FirstOrDefault();
            }
            catch (OperationCanceledException)
            {
                // Task was canceled, no action needed
            }
        }

        /// <summary>
        /// Filters AppCache.HealthReports with the current list filters and replaces Healthcares
        /// with fresh HealthcareModel instances, after the same 300 ms cancellable delay as the
        /// other load methods.
        /// </summary>
        private async Task LoadHealthcareAsync()
        {
            // Cancel previous filter task if running
            _healthFilterCts?.Cancel();
            _healthFilterCts = new CancellationTokenSource();
            var token = _healthFilterCts.Token;

            try
            {
                // Small debounce to batch rapid changes (optional)
                await Task.Delay(300, token);

                // Show filter busy overlay
                IsFilterBusy = true;
                IsScreenBusy = false;

                // Prepare filter values
                var selectedYearName = SelectedYear?.Name;
                var selectedTermId = SelectedTerm?.Id;
                // Trimmed and lower-cased once so the filter below compares case-insensitively; "
                // Ann " becomes "ann" and matches "Joanne".
                var searchTextChar = SearchText?.Trim().ToLower();

                // Get heavy data from cache
                var source = AppCache.HealthReports;

                // Check cancellation before heavy work
                token.ThrowIfCancellationRequested();

                // A row passes when all four hold: it is not archived ("yes" in any casing) unless
                // IncludeArchived is set, and a null IsArchived counts as not archived; its
                // YearName equals the selected year name unless none or "Select" is chosen; its
                // AcademicTermId equals the term Id unless none or -1 is chosen; and an empty
                // search matches everything, otherwise StudentNames or ReportByEmployeeNames must
                // contain the text, with null names never matching.
                var filtered = source
                    .Where(b =>
                        (IncludeArchived || b.IsArchived?.ToLower() != "yes") &&
                        (string.IsNullOrEmpty(selectedYearName) || selectedYearName == "Select" || b.YearName == selectedYearName) &&
                        (!selectedTermId.HasValue || selectedTermId.Value == -1 || b.AcademicTermId == selectedTermId.Value) &&
                        (string.IsNullOrWhiteSpace(searchTextChar)
                            || b.StudentNames?.ToLower().Contains(searchTextChar) == true
                            || b.ReportByEmployeeNames?.ToLower().Contains(searchTextChar) == true)
                    )
                    .Select(a => new HealthcareModel(a))
                    .ToList();

                // Check cancellation again after filtering
                token.ThrowIfCancellationRequested();

                // A new collection replaces the old one, so row models created earlier, such as
                // one held by ToggleDetails, are no longer in the list.
                Healthcares = new ObservableCollection<HealthcareModel>(filtered);
                IsScreenBusy = true;
                IsFilterBusy = false;
            }
            catch (OperationCanceledException)
            {
                // Task was canceled, no action needed
            }
        }

        /// <summary>
        /// Fills Students from AppCache.Students using SearchTextTwo, with the same 300 ms
        /// cancellable delay as the other loads.
        /// </summary>
        private async Task LoadStudentsAsync()
        {
            // Cancel previous filter task if running
            _studsFilterCts?.Cancel();
            _studsFilterCts = new CancellationTokenSource();
            var token = _studsFilterCts.Token;

            try
            {
                // Small debounce to batch rapid changes (optional)
                await Task.Delay(300, token);

                // Prepare filter values
                var searchTextCharTwo = SearchTextTwo?.Trim().ToLower() ?? string.Empty;

                // Get heavy data from cache
                var source = AppCache.Students;

                // Check cancellation before heavy work
                token.ThrowIfCancellationRequested();

                // Each name field is tested on its own, so "ann" matches a first name "Annabel",
                // but "ann lee" matches only when one field contains that whole string.
                var filtered = source
                    .Where(b =>
                        (string.IsNullOrWhiteSpace(searchTextCharTwo)
                            || b.FirstName?.ToLower().Contains(searchTextCharTwo) == true
                            || b.MiddleName?.ToLower().Contains(searchTextCharTwo) == true
                            || b.LastName?.ToLower().Contains(searchTextCharTwo) == true)
                    )
                    .Select(a => new StudentModel(a))
                    .ToList();

                // Check cancellation again after filtering
                token.ThrowIfCancellationRequested();

                // AddStudent follows the search: the first match, or null when nothing matches,
                // which then fails AddData's validation.
                Students = new ObservableCollection<StudentModel>(filtered);
                if (Students.Any())
                    AddStudent = Students.First();
                else AddStudent = null;
            }
            catch (OperationCanceledException)
            {
                // Task was canceled, no action needed
            }
        }

        /// <summary>
        /// Validates the add form, posts the new record, syncs the returned data locally and
        /// rebuilds the page; every early return still runs the finally block that restores the
        /// flags.
        /// </summary>
        [RelayCommand]
        public async Task AddData()
        {
            try
            {
                IsVisible = false;
                IsBusy = true;
                // Cleared so InitializeAsync rebuilds fully after the save and the form resets
                // fire no filter loads.
                _isInitialized = false;

                // Validate fields
                if (string.IsNullOrWhiteSpace(Report) ||
                    !(AddYear?.Id > 0) ||
                !(AddTerm?.Id > 0) ||
                !(AddEmployee?.Id > 0) ||
                    !(AddStudent?.Id > 0))
                {
                    // Reached when Report is blank or any picker is null or the -1 placeholder:
                    // x?.Id > 0 is false for null and for -1, so the negation fails validation.
                    MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // Both values are needed by the Api helper; a missing key or a school id of zero
                // or less stops here before any request.
                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                if (string.IsNullOrWhiteSpace(apiKey) || !schoolId.HasValue || schoolId.Value <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Sent under the "healthcares" resource; only real ids reach this point because of
                // the validation above.
                var result = await ApiDataSaveHelper.SaveAndSyncAsync(
                    new
                    {
                        schoolId = schoolId.Value,
                        yearId = AddYear.Id,
                        termId = AddTerm.Id,
                        studentId = AddStudent.Id,
                        reportById = AddEmployee.Id,
                        report = Report,
                    },
                    "healthcares", apiKey, schoolId.Value, _module
                );

                // A success flag without returned data is shown as an error with the helper's
                // message.
                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Healthcare>(result.DataJson);

                    // The form is hidden and Report cleared before the rebuild, so a later add
                    // starts from an empty report.
                    IsFormVisible = false;
                    Report = string.Empty;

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
                MessageBox.Show($"An error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Runs after success, failure, validation errors and exceptions alike, restoring
                // the form and the load hooks.
                IsBusy = false;
                IsVisible = true;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Saves the details-form edits of one record through the update helper, with the same
        /// validation, credential checks and rebuild as AddData, using the record's own busy flags.
        /// </summary>
        [RelayCommand]
        public async Task UpdateData(HealthcareModel heal)
        {
            try
            {
                heal.IsVisible = false;
                heal.IsBusy = true;
                _isInitialized = false;

                // Validate fields
                if (string.IsNullOrWhiteSpace(heal.EditReport) ||
                    !(heal.EditYear?.Id > 0) ||
                    !(heal.EditTerm?.Id > 0) ||
                    !(heal.EditEmployee?.Id > 0) ||
                    !(heal.EditStudent?.Id > 0))
                {
                    MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                int id = heal.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || !schoolId.HasValue || schoolId.Value <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Values come from the Edit properties set by ToggleDetails or the details form,
                // and the record Id selects the row to update.
                var result = await ApiDataUpdateHelper.UpdateAndSyncAsync(
                    new
                    {
                        schoolId = schoolId.Value,
                        yearId = heal.EditYear?.Id,
                        termId = heal.EditTerm?.Id,
                        studentId = heal.EditStudent?.Id,
                        reportById = heal.EditEmployee?.Id,
                        report = heal.EditReport,
                    },
                    "healthcares", apiKey, schoolId.Value, id, _module
                );

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Healthcare>(result.DataJson);

                    await InitializeAsync();

                    // The filters return to the record's YearId and TermId, not the edited
                    // selections. InitializeAsync has already set _isInitialized true, so these
                    // assignments schedule new loads.
                    SelectedYear = SchoolYears?.FirstOrDefault(e => e.Id == heal.YearId);
                    SelectedTerm = SchoolTerms?.FirstOrDefault(e => e.Id == heal.TermId);
                    MessageBox.Show(result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                heal.IsBusy = false;
                heal.IsVisible = true;
                _isInitialized = true;

                // Reopens the details pane on the fresh instance that carries the same Id, since
                // the rebuild replaced heal in Healthcares; the search uses the list as it stands
                // when this block runs.
                var item = GetClsById(heal.Id);
                if (item != null && !ReferenceEquals(item, heal))
                    ToggleDetails(item);
            }
        }

        /// <summary>
        /// Marks one record archived on the server through the "archive-data" endpoint, then closes
        /// the details pane and rebuilds the page.
        /// </summary>
        [RelayCommand]
        public async Task ArchiveData(HealthcareModel heal)
        {
            try
            {
                heal.IsVisible = false;
                heal.IsBusy = true;
                _isInitialized = false;

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                int id = heal.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || !schoolId.HasValue || schoolId.Value <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // The payload names only the data type; the record itself is identified by id.
                var result = await ApiDataArchiveHelper.ArchiveAndSyncAsync(
                    new { dataType = "Healthcare" },
                    "archive-data", "healthcares", apiKey, schoolId.Value, id, _module
                );

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Healthcare>(result.DataJson);

                    // Remove from UI immediately
                    SelectedDetail = null;
                    IsDetailsVisible = false;
                    // After the rebuild, whether the record shows in the list depends on
                    // IncludeArchived and the IsArchived value the sync wrote.
                    await InitializeAsync();

                    SelectedYear = SchoolYears?.FirstOrDefault(e => e.Id == heal.YearId);
                    SelectedTerm = SchoolTerms?.FirstOrDefault(e => e.Id == heal.TermId);
                    MessageBox.Show(result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                heal.IsBusy = false;
                heal.IsVisible = true;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Mirror of ArchiveData using the "recover-data" endpoint; it leaves the details pane as
        /// it was.
        /// </summary>
        [RelayCommand]
        public async Task UnarchiveData(HealthcareModel heal)
        {
            try
            {
                heal.IsVisible = false;
                heal.IsBusy = true;
                _isInitialized = false;

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                int id = heal.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || !schoolId.HasValue || schoolId.Value <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                var result = await ApiDataRecoveryHelper.UnarchiveAndSyncAsync(
                    new { dataType = "Healthcare" },
                    "recover-data", "healthcares", apiKey, schoolId.Value, id, _module
                );

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Healthcare>(result.DataJson);

                    await InitializeAsync();

                    SelectedYear = SchoolYears?.FirstOrDefault(e => e.Id == heal.YearId);
                    SelectedTerm = SchoolTerms?.FirstOrDefault(e => e.Id == heal.TermId);
                    MessageBox.Show(result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                heal.IsBusy = false;
                heal.IsVisible = true;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Permanently deletes one record after a Yes/No confirmation, then rebuilds the page.
        /// </summary>
        [RelayCommand]
        public async Task DeleteData(HealthcareModel heal)
        {
            try
            {
                heal.IsVisible = false;
                heal.IsBusy = true;
                _isInitialized = false;

                // Warning for Permanent Deletion
                var warning = MessageBox.Show(
                    "This action will permanently delete the record and any connected data.\n" +
                    "It's safer to archive if linked to other data.\n\n" +
                    "Are you sure you want to permanently delete this record?",
                    "Warning!", MessageBoxButton.YesNo, MessageBoxImage.Warning
                );

                // Any answer other than Yes returns here; the finally block still runs and closes
                // the details pane.
                if (warning != MessageBoxResult.Yes)
                    return;

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                int id = heal.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || !schoolId.HasValue || schoolId.Value <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                var result = await ApiDataDeletionHelper.DeleteAndSyncAsync(
                    new { dataType = "Healthcare" },
                    "delete-data", "healthcares", apiKey, schoolId.Value, id, _module
                );

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Healthcare>(result.DataJson);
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
                MessageBox.Show($"An error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // The details pane is closed whatever the outcome, including a cancelled
                // confirmation or a failed request.
                heal.IsBusy = false;
                heal.IsVisible = true;
                SelectedDetail = null;
                IsDetailsVisible = false;
                _isInitialized = true;
            }
        }
    }
}
