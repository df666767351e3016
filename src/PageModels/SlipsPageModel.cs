/*
 * Backs a page that lists, filters, adds, edits, archives, restores and deletes exit slips, using
 * years, terms, students and slip records held in AppCache plus employees fetched through
 * AppDataHelper. InitializeAsync builds each pick list with an Id -1 "Select" entry at the front,
 * picks defaults, then fills the slip list. After that, property-change handlers rerun debounced
 * loads, and each load cancels its own previous run through a private CancellationTokenSource. The
 * _isInitialized flag gates those handlers and decides whether InitializeAsync rebuilds. So every
 * command that changes data clears it, calls an API helper, writes the returned record to the
 * local database on success, and calls InitializeAsync to rebuild.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SchoolUI.Data.Entities;
using SchoolUI.Models;
using SchoolUI.Properties;
using SchoolUI.Utilities;
using System.Collections.ObjectModel;
using System.Windows;

namespace SchoolUI.PageModels
{
    public partial class SlipsPageModel : ObservableObject
    {
        /// <summary>
        /// Year choices, headed by the Id -1 "Select" entry, which the filters read as "no year".
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<SchoolYearModel> schoolYears;

        /// <summary>
        /// Year for a new slip. AddData only sends it when its Id is above zero, and changing it
        /// refilters SchoolTermsTwo.
        /// </summary>
        [ObservableProperty]
        private SchoolYearModel addYear;

        /// <summary>
        /// Year filter for the listed slips. LoadExitsAsync matches it by name rather than Id, and
        /// changing it refilters SchoolTerms.
        /// </summary>
        [ObservableProperty]
        private SchoolYearModel selectedYear;

        /// <summary>
        /// Every term plus the -1 placeholder. Both filtered term lists are cut from this list,
        /// never from each other.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<SchoolTermModel> allSchoolTerms;

        /// <summary>
        /// Terms for the list filter, narrowed to SelectedYear. ToggleDetails also looks up a
        /// slip's EditTerm here.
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
        /// Students offered on the add form, filtered by SearchTextTwo. AddStudent is moved to the
        /// first entry on each load.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<StudentModel> students;

        [ObservableProperty]
        private ObservableCollection<StudentModel> allStudents;

        [ObservableProperty]
        private StudentModel addStudent;

        [ObservableProperty]
        private StudentModel selectedStudent;

        /// <summary>
        /// Employees with the -1 placeholder first. AddEmployee starts on the placeholder, so
        /// AddData rejects the form until a real employee is picked.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<EmployeeModel> employees;

        [ObservableProperty]
        private EmployeeModel addEmployee;

        [ObservableProperty]
        private EmployeeModel selectedEmployee;

        /// <summary>
        /// The chosen status string is sent unchanged as the status field when a slip is added.
        /// </summary>
        public ObservableCollection<string> StatusOptions { get; } = new()
            {
                "Active",
                "Overdue",
                "Returned",
                "Returned Late"
            };

        [ObservableProperty]
        private string addStatus = "Active";

        /// <summary>
        /// The chosen string is sent unchanged as the expiration field of a new slip, whichever
        /// option it is.
        /// </summary>
        public ObservableCollection<string> ExpirationOptions { get; } = new()
            {
                "1 Day",
                "2 Days",
                "3 Days",
                "4 Days",
                "5 Days",
                "Custom"
            };

        [ObservableProperty]
        private string addExpiration = "1 Day";

        [ObservableProperty]
        private ObservableCollection<ExitSlipModel> exitSlips;

        /// <summary>
        /// Shows or hides the add form; AddData hides it after a successful save.
        /// </summary>
        [ObservableProperty]
        private bool isFormVisible;

        /// <summary>
        /// IsVisible and IsBusy are swapped while AddData runs, and its finally block restores them
        /// on every path.
        /// </summary>
        [ObservableProperty]
        private bool isVisible = true;

        [ObservableProperty]
        private bool includeArchived;

        [ObservableProperty]
        private bool isBusy;

        /// <summary>
        /// IsFilterBusy and IsScreenBusy are set as opposites during the slip and add-form term
        /// loads. A load cancelled after setting them leaves them as they are until a later load
        /// finishes.
        /// </summary>
        [ObservableProperty]
        private bool isFilterBusy;

        [ObservableProperty]
        private bool isScreenBusy = true;

        [ObservableProperty]
        private string message;

        /// <summary>
        /// Reason text for a new slip. It is required, and it is cleared after a successful add.
        /// </summary>
        [ObservableProperty]
        private string report;

        /// <summary>
        /// SearchText filters the listed slips by student name, while SearchTextTwo filters the add
        /// form's student list.
        /// </summary>
        [ObservableProperty]
        private string searchText;

        [ObservableProperty]
        private string searchTextTwo;

        [ObservableProperty]
        private bool isRefreshVisible = true;

        [ObservableProperty]
        private bool isRefreshBusy;

        [ObservableProperty]
        private ExitSlipModel selectedDetail;

        /// <summary>
        /// ToggleDetails sets both SelectedDetail and IsDetailsVisible. CloseDetails, a successful
        /// archive and every DeleteData run clear both.
        /// </summary>
        [ObservableProperty]
        private bool isDetailsVisible;

        /// <summary>
        /// Label passed to each save, update, archive, recover and delete helper call.
        /// </summary>
        public string _module = "School Passes Module";

        /// <summary>
        /// While false, the property-change handlers skip their reloads and InitializeAsync
        /// rebuilds everything. Once true, InitializeAsync only refreshes the cache, waits, and
        /// returns.
        /// </summary>
        private bool _isInitialized;

        [RelayCommand]
        public async Task Refresh()
        {
            AppCache.IsInitialized = false;
            // The refresh button is swapped for a busy indicator until the rebuild below
            // completes.
            IsRefreshVisible = false;
            IsRefreshBusy = true;
            // Clearing the flag makes the following InitializeAsync rebuild the lists instead of
            // returning early.
            _isInitialized = false;
            AppCache.IsInitialized = false;
            await CacheInitializer.InitializeAsync();
            await InitializeAsync();
            IsRefreshVisible = true;
            IsRefreshBusy = false;
            AppCache.IsInitialized = true;
        }

        public async Task InitializeAsync()
        {
            AppCache.IsInitialized = false;
            await CacheInitializer.InitializeAsync();
            // The cache refresh and this delay run on every call, even when the flag check below
            // ends the method.
            await Task.Delay(1500);
            if (_isInitialized)
            {
                return;
            }

            // School Year Data
            List<SchoolYearModel> years = [.. AppCache.Years.Select(e => new SchoolYearModel(e))];
            // Placeholder with Id -1 and name "Select". LoadExitsAsync reads either value as no
            // year filter, and AddData rejects it because it needs an Id above zero.
            SchoolYearModel allYear = new(new SchoolYear { Id = -1, YearName = "Select" });
            years.Insert(0, allYear);

            SchoolYears = new ObservableCollection<SchoolYearModel>(years);

            // Prefers the year whose IsCurrent is "Yes" in any letter case, otherwise the first
            // real year. With no real years, this is null.
            SchoolYearModel defaultYear = SchoolYears.FirstOrDefault(y =>
                string.Equals(y.IsCurrent, "Yes", StringComparison.OrdinalIgnoreCase))
                ?? SchoolYears.FirstOrDefault(x => x.Id != -1);

            // _isInitialized is false whenever this line runs, so these assignments do not trigger
            // the change handlers' reloads.
            SelectedYear = AddYear = defaultYear;

            // School Term Data
            List<SchoolTermModel> terms = [.. AppCache.Terms.Select(e => new SchoolTermModel(e))];
            SchoolTermModel allTerm = new(new SchoolTerm { Id = -1, Summary = "Select" });
            terms.Insert(0, allTerm);

            AllSchoolTerms = new ObservableCollection<SchoolTermModel>(terms);
            // Separate copies, so replacing or filtering one term list never alters the other or
            // AllSchoolTerms.
            SchoolTerms = new ObservableCollection<SchoolTermModel>(AllSchoolTerms);
            SchoolTermsTwo = new ObservableCollection<SchoolTermModel>(AllSchoolTerms);

            SchoolTermModel defaultTerm = SchoolTerms.FirstOrDefault(y =>
                string.Equals(y.IsCurrent, "Yes", StringComparison.OrdinalIgnoreCase))
                ?? SchoolTerms.FirstOrDefault(x => x.Id != -1);

            // The default term is chosen from all terms, not only those of the default year.
            SelectedTerm = AddTerm = defaultTerm;

            // Employees
            List<EmployeeModel> employee = [.. (await AppDataHelper.GetAllEmployeesAsync()).Select(e => new EmployeeModel(e))];
            EmployeeModel allEmployee = new(new Employee { Id = -1, Names = "Select" });
            employee.Insert(0, allEmployee);

            Employees = [.. employee];

            // The form and filter start on the placeholder employee, not on a real one.
            SelectedEmployee = AddEmployee = allEmployee;

            // Set before the loads below so that later edits by the user trigger the handlers.
            _isInitialized = true;
            // Both loads debounce and cancel any earlier run. The exit-slip load is awaited, so
            // that list is filled when InitializeAsync returns; the student load is not.
            await LoadExitsAsync();
            _ = LoadStudentsAsync();
        }

        CancellationTokenSource _ayrstFilterCts;
        /// <summary>
        /// Debounces add-form year changes by 300 ms. Each call cancels the previous token, so in a
        /// quick run of changes only the last call gets past the delay; the earlier ones end in the
        /// swallowed OperationCanceledException.
        /// </summary>
        private async Task LoadAddYearTermsAsync()
        {
            _ayrstFilterCts?.Cancel();
            _ayrstFilterCts = new CancellationTokenSource();
            var token = _ayrstFilterCts.Token;

            try
            {
                await Task.Delay(300, token);

                IsFilterBusy = true;
                IsScreenBusy = false;

                // Read after the delay, so the latest AddYear is the one used.
                int? selectedYearId = AddYear?.Id;

                token.ThrowIfCancellationRequested();

                // A null or -1 year keeps every term, placeholder included. Otherwise only terms
                // whose YearId matches remain, so an AddYear with Id 3 keeps just the terms with
                // YearId 3.
                var filteredTerm = (AllSchoolTerms ?? Enumerable.Empty<SchoolTermModel>())
                    .Where(b => !selectedYearId.HasValue || selectedYearId == -1 ||
                                b.YearId == selectedYearId.Value)
                    .ToList();

                token.ThrowIfCancellationRequested();

                SchoolTermsTwo = new ObservableCollection<SchoolTermModel>(filteredTerm);
                // AddTerm moves to the first remaining term. That is the placeholder when all
                // terms are kept, or null when no term matches.
                AddTerm = SchoolTermsTwo.FirstOrDefault();

                IsFilterBusy = false;
                IsScreenBusy = true;
            }
            catch (OperationCanceledException)
            {
            }
        }
        CancellationTokenSource _syrstFilterCts;
        /// <summary>
        /// Same debounce and filter as LoadAddYearTermsAsync, but applied to SelectedYear into
        /// SchoolTerms, and without touching the busy flags.
        /// </summary>
        private async Task LoadSelectedYearTermsAsync()
        {
            _syrstFilterCts?.Cancel();
            _syrstFilterCts = new CancellationTokenSource();
            var token = _syrstFilterCts.Token;

            try
            {
                await Task.Delay(300, token);

                int? selectedYearId = SelectedYear?.Id;

                token.ThrowIfCancellationRequested();

                List<SchoolTermModel> filteredTerm = [.. (AllSchoolTerms ?? Enumerable.Empty<SchoolTermModel>())
                    .Where(b => !selectedYearId.HasValue || selectedYearId == -1 ||
                                b.YearId == selectedYearId.Value)];

                token.ThrowIfCancellationRequested();

                SchoolTerms = new ObservableCollection<SchoolTermModel>(filteredTerm);
                // When this changes the value and _isInitialized is true, OnSelectedTermChanged
                // fires and reloads the slip list for the new term.
                SelectedTerm = SchoolTerms.FirstOrDefault();
            }
            catch (OperationCanceledException)
            {
            }
        }

        [RelayCommand]
        private void ToggleFormVisibility()
        {
            IsFormVisible = !IsFormVisible;
        }

        [RelayCommand]
        private async Task ToggleDetails(ExitSlipModel slip)
        {
            if (ExitSlips is null) return;
            SelectedDetail = slip;
            await slip.LoadEditStudentsAsync();
            slip.EditYear = SchoolYears?.FirstOrDefault(y => y.Id == slip.YearId);
            // Searches SchoolTerms, which is narrowed to SelectedYear, so a term outside that year
            // leaves EditTerm null.
            slip.EditTerm = SchoolTerms?.FirstOrDefault(t => t.Id == slip.TermId);
            slip.EditEmployee = Employees?.FirstOrDefault(e => e.Id == slip.IssuingEmployeeId);
            slip.EditStudent = slip.FilStudents?.FirstOrDefault(s => s.Id == slip.StudentId);
            slip.EditReason = slip.SlipReason;
            slip.EditStatus = slip.Status;
            slip.EditExpiration = slip.Expiration;
            IsDetailsVisible = true;
        }

        [RelayCommand]
        private void CloseDetails()
        {
            IsDetailsVisible = false;
            SelectedDetail = null;
        }

        /// <summary>
        /// Returns null when the slip list is not built yet or holds no slip with that Id.
        /// </summary>
        private ExitSlipModel GetClsById(int cId)
        {
            if (ExitSlips is null)
            {
                return null;
            }

            return ExitSlips.FirstOrDefault(b => b.Id == cId);
        }

        CancellationTokenSource _slipsFilterCts;
        /// <summary>
        /// Rebuilds the listed slips from AppCache.SchoolPasses after a 100 ms debounce, cancelling
        /// any earlier run still waiting or filtering.
        /// </summary>
        private async Task LoadExitsAsync()
        {
            _slipsFilterCts?.Cancel();
            _slipsFilterCts = new CancellationTokenSource();
            var token = _slipsFilterCts.Token;

            try
            {
                await Task.Delay(100, token);

                IsFilterBusy = true;
                IsScreenBusy = false;

                // Filters are captured once after the delay. The year is matched by name and the
                // term by Id.
                string selectedYearName = SelectedYear?.Name;
                int? selectedTermId = SelectedTerm?.Id;
                string searchTextChar = SearchText?.Trim().ToLower();

                var allexitsItems = AppCache.SchoolPasses;

                token.ThrowIfCancellationRequested();

                var exits = allexitsItems
                    .Where(b =>
                    {
                        // A null IsArchived counts as not archived. Only "yes", in any letter
                        // case, hides a record, and only while IncludeArchived is false.
                        bool archiveCheck = IncludeArchived || b.IsArchived?.ToLower() != "yes";
                        bool yearCheck = selectedYearName == null || selectedYearName == "Select" || b.YearName == selectedYearName;
                        bool termCheck = !selectedTermId.HasValue || selectedTermId == -1 || b.AcademicTermId == selectedTermId;
                        // Case-insensitive substring match on StudentNames: "  Ann " becomes "ann"
                        // and matches "Joanna Smith". A null StudentNames never matches a
                        // non-blank search.
                        bool searchCheck = string.IsNullOrWhiteSpace(searchTextChar) || b.StudentNames?.ToLower().Contains(searchTextChar) == true;

                        return yearCheck && termCheck && searchCheck && archiveCheck;
                    })
                    .Select(a => new ExitSlipModel(a))
                    .ToList();

                token.ThrowIfCancellationRequested();

                // A new collection is assigned rather than editing the old one. Bindings get one
                // change, and GetClsById then finds the new instances.
                ExitSlips = new ObservableCollection<ExitSlipModel>(exits);

                IsScreenBusy = true;

                IsFilterBusy = false;
            }
            catch (OperationCanceledException)
            {
            }
        }

        CancellationTokenSource _ldsFilterCts;
        /// <summary>
        /// Refilters AppCache.Students for the add form after a 300 ms debounce, cancelling any
        /// earlier run.
        /// </summary>
        private async Task LoadStudentsAsync()
        {
            _ldsFilterCts?.Cancel();
            _ldsFilterCts = new CancellationTokenSource();
            var token = _ldsFilterCts.Token;

            try
            {
                await Task.Delay(300, token);

                string searchTextCharTwo = SearchTextTwo?.Trim().ToLower() ?? string.Empty;

                var allStudentsTwoItems = AppCache.Students;

                token.ThrowIfCancellationRequested();

                // Blank or whitespace text keeps all students. Otherwise the trimmed lowercase
                // text is tested against the first, middle and last names separately, and any one
                // containing it is enough.
                var studentsTwo = allStudentsTwoItems
                    .Where(b =>
                            string.IsNullOrWhiteSpace(searchTextCharTwo)
                            || b.FirstName?.ToLower().Contains(searchTextCharTwo) == true
                            || b.MiddleName?.ToLower().Contains(searchTextCharTwo) == true
                            || b.LastName?.ToLower().Contains(searchTextCharTwo) == true)
                    .Select(a => new StudentModel(a))
                    .ToList();

                token.ThrowIfCancellationRequested();

                Students = new ObservableCollection<StudentModel>(studentsTwo);

                // AddStudent always points into the new list, or is null when the list is empty,
                // so AddData's validation catches an empty result.
                if (Students.Any())
                {
                    AddStudent = Students.First();
                }
                else
                {
                    AddStudent = null;
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        [RelayCommand]
        public async Task AddData()
        {
            try
            {
                // Disable add button
                IsVisible = false;
                IsBusy = true;
                // Cleared so the InitializeAsync after a successful save rebuilds the lists. The
                // finally block sets it back on every path.
                _isInitialized = false;

                // Validate fields
                if (string.IsNullOrWhiteSpace(Report) ||
                    !(AddYear?.Id > 0) ||
                    !(AddTerm?.Id > 0) ||
                    !(AddEmployee?.Id > 0) ||
                    !(AddStudent?.Id > 0))
                {
                    // Nulls and the -1 placeholders both fail the above-zero checks, so every pick
                    // must be a real record.
                    MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    IsBusy = false;
                    IsVisible = true;
                    return;
                }

                string apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();

                // A null or non-positive school Id stops here too. The finally block still
                // restores the button and the flag.
                if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // The payload's field names are what the exits endpoint receives; Report is sent
                // as the reason.
                var result = await ApiDataSaveHelper.SaveAndSyncAsync(
                    new
                    {
                        school_id = schoolId.Value,
                        year_id = AddYear.Id,
                        term_id = AddTerm.Id,
                        student_id = AddStudent.Id,
                        issuing_employee_id = AddEmployee.Id,
                        expiration = AddExpiration,
                        status = AddStatus,
                        reason = Report
                    },
                    "exits",
                    apiKey, schoolId.Value, _module);

                if (result.Success && result.DataJson != null)
                {
                    // The server's returned record is written to the local database as an
                    // ExitPermission before InitializeAsync refreshes the cache and rebuilds the
                    // lists.
                    await LocalDbSyncHelper.SyncToLocalDbAsync<ExitPermission>(result.DataJson);

                    IsFormVisible = false;
                    Report = string.Empty; // Reset report field
                    // Because _isInitialized is false, this rebuild also resets the year, term and
                    // employee selections to their defaults.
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
                MessageBox.Show("An unexpected error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Re-enable add button
                IsBusy = false;
                IsVisible = true;
                _isInitialized = true;
            }
        }

        [RelayCommand]
        public async Task UpdateData(ExitSlipModel slip)
        {
            try
            {
                // Disable edit button
                slip.IsVisible = false;
                slip.IsBusy = true;
                _isInitialized = false;

                // Validate fields
                if (string.IsNullOrWhiteSpace(slip.EditReason) ||
                    !(slip.EditYear?.Id > 0) ||
                    !(slip.EditTerm?.Id > 0) ||
                    !(slip.EditEmployee?.Id > 0) ||
                    !(slip.EditStudent?.Id > 0))
                {
                    MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    slip.IsBusy = false;
                    slip.IsVisible = true;
                    return;
                }

                string apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();
                int recordId = slip.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                var result = await ApiDataUpdateHelper.UpdateAndSyncAsync(
                    new
                    {
                        school_id = schoolId.Value,
                        year_id = slip.EditYear?.Id,
                        term_id = slip.EditTerm?.Id,
                        student_id = slip.EditStudent?.Id,
                        issuing_employee_id = slip.EditEmployee?.Id,
                        expiration = slip.EditExpiration,
                        status = slip.EditStatus,
                        reason = slip.EditReason
                    },
                    "exits",
                    apiKey, schoolId.Value, recordId, _module);

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<ExitPermission>(result.DataJson);

                    await InitializeAsync();
                    // InitializeAsync has just set _isInitialized to true, so these assignments
                    // run the change handlers' reloads. They use the slip's YearId and TermId.
                    SelectedYear = (SchoolYears)?.FirstOrDefault(e => e.Id == slip.YearId);
                    SelectedTerm = (SchoolTerms)?.FirstOrDefault(e => e.Id == slip.TermId);
                    MessageBox.Show(result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An unexpected error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                slip.IsBusy = false;
                slip.IsVisible = true;

                _isInitialized = true;
                // The slip is looked up again in the current list, so the details panel binds to
                // the listed instance; this is skipped when the slip is not listed, and after a
                // rejected or failed update, where the same instance keeps the user's edits.
                ExitSlipModel selectedDetail = GetClsById(slip.Id);
                if(selectedDetail != null && !ReferenceEquals(selectedDetail, slip))
                {
                    _ = ToggleDetails(selectedDetail);
                }
            }
        }

        [RelayCommand]
        public async Task ArchiveData(ExitSlipModel slip)
        {
            try
            {
                // Disable archive button
                slip.IsVisible = false;
                slip.IsBusy = true;
                _isInitialized = false;

                string apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();
                int recordId = slip.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                var result = await ApiDataArchiveHelper.ArchiveAndSyncAsync(
                    new { module = "ExitPermission" },
                    "archive-data",
                    "exits",
                    apiKey, schoolId.Value,
                    recordId, _module);

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<ExitPermission>(result.DataJson);

                    // The details panel is closed first, because after archiving the slip may
                    // leave the list while IncludeArchived is off.
                    SelectedDetail = null;
                    IsDetailsVisible = false;
                    await InitializeAsync();
                    SelectedYear = (SchoolYears)?.FirstOrDefault(e => e.Id == slip.YearId);
                    SelectedTerm = (SchoolTerms)?.FirstOrDefault(e => e.Id == slip.TermId);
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
                slip.IsBusy = false;
                slip.IsVisible = true;
                _isInitialized = true;
            }
        }

        [RelayCommand]
        public async Task UnarchiveData(ExitSlipModel slip)
        {
            try
            {
                // Disable unarchive button
                slip.IsVisible = false;
                slip.IsBusy = true;
                _isInitialized = false;

                string apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();
                int recordId = slip.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                var result = await ApiDataRecoveryHelper.UnarchiveAndSyncAsync(
                    new { module = "ExitPermission" },
                    "recover-data",
                    "exits",
                    apiKey, schoolId.Value,
                    recordId, _module);

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<ExitPermission>(result.DataJson);

                    await InitializeAsync();
                    SelectedYear = (SchoolYears)?.FirstOrDefault(e => e.Id == slip.YearId);
                    SelectedTerm = (SchoolTerms)?.FirstOrDefault(e => e.Id == slip.TermId);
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
                slip.IsBusy = false;
                slip.IsVisible = true;

                _isInitialized = true;
            }
        }

        [RelayCommand]
        public async Task DeleteData(ExitSlipModel slip)
        {
            try
            {
                // Disable delete button
                slip.IsVisible = false;
                slip.IsBusy = true;
                _isInitialized = false;

                // Any answer but Yes returns before the server is called. The finally block still
                // resets the slip and closes the details panel.
                MessageBoxResult choiceResult = MessageBox.Show("This action will permanently delete the record and any records connected to it so as to safeguard the integrity of the database."
                    + "\n\nIt's safer to archive the record if it's linked to other data you may still need."
                    + "\n\nAre you sure you want to permanently delete this record?", "Warning!", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                if (choiceResult != MessageBoxResult.Yes) return;
                
                string apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();
                int recordId = slip.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // The delete goes through the delete-data action on exits with module
                // ExitPermission; on success the returned data is synced locally and the page
                // rebuilt.
                var result = await ApiDataDeletionHelper.DeleteAndSyncAsync(
                    new { module = "ExitPermission" },
                    "delete-data",
                    "exits",
                    apiKey, schoolId.Value,
                    recordId, _module);

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<ExitPermission>(result.DataJson);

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
                slip.IsBusy = false;
                slip.IsVisible = true;
                // Runs on every path, including a declined confirmation or a failed delete.
                SelectedDetail = null;
                IsDetailsVisible = false;

                _isInitialized = true;
            }
        }

        /// <summary>
        /// Runs both loads only after initialization. The assignments InitializeAsync makes during
        /// a rebuild pass through without reloading.
        /// </summary>
        partial void OnAddYearChanged(SchoolYearModel value)
        {
            if (_isInitialized)
            {
                _ = LoadExitsAsync();
                _ = LoadAddYearTermsAsync();
            }
        }
        /// <summary>
        /// Reloads the slips at once. After its own debounce, the term load may pick a new
        /// SelectedTerm, which reloads the slips again.
        /// </summary>
        partial void OnSelectedYearChanged(SchoolYearModel value)
        {
            if (_isInitialized)
            {
                _ = LoadExitsAsync();
                _ = LoadSelectedYearTermsAsync();
            }

        }
        partial void OnSelectedTermChanged(SchoolTermModel value)
        {
            if (_isInitialized)
            {
                _ = LoadExitsAsync();
            }
        }
        /// <summary>
        /// Toggling archived records reruns the slip filter with the same year, term and search.
        /// </summary>
        partial void OnIncludeArchivedChanged(bool value)
        {
            if (_isInitialized)
            {
                _ = LoadExitsAsync();
            }
        }
        /// <summary>
        /// Each change restarts the 100 ms debounce in LoadExitsAsync, so changes closer together
        /// than that lead to a single filter pass.
        /// </summary>
        partial void OnSearchTextChanged(string value)
        {
            if (_isInitialized)
            {
                _ = LoadExitsAsync();
            }
        }
        /// <summary>
        /// Each change restarts the 300 ms debounce in LoadStudentsAsync, and the finished load
        /// moves AddStudent to the first match.
        /// </summary>
        partial void OnSearchTextTwoChanged(string value)
        {
            if (_isInitialized)
            {
                _ = LoadStudentsAsync();
            }
        }
    }
}
