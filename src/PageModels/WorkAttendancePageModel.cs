/*
 * Backs a staff attendance page. It builds year, term and employee pick lists from the in-memory
 * cache, filters cached attendance records into the visible list, and sends add, update, archive,
 * unarchive and delete requests through API helpers. InitializeAsync puts a "Select" placeholder
 * (Id -1) at the top of each pick list and then runs one filter pass. Later changes to the year,
 * term, archived flag, search text or date each start a new debounced pass, but only while
 * _isInitialized is true. The CRUD commands clear _isInitialized so that InitializeAsync rebuilds
 * everything after a successful sync, and they restore it in finally. A one-second dispatcher
 * timer keeps AddTime at the current time for new records.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SchoolUI.Data;
using SchoolUI.Data.Entities;
using SchoolUI.Models;
using SchoolUI.Utilities;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Threading;

namespace SchoolUI.PageModels
{
    public partial class WorkAttendancePageModel : ObservableObject
    {
        /// <summary>
        /// Module label passed to every API helper call below, along with the endpoint names.
        /// </summary>
        public string _module = "Staff Attendance Module";
        /// <summary>
        /// Alias for AddAttendanceStatus: reads and writes go to the same field, and change
        /// notifications are raised under AddAttendanceStatus's name, not this one.
        /// </summary>
        public string SelectedAttendanceStatus
        {
            get => AddAttendanceStatus;
            set => AddAttendanceStatus = value;
        }

        #region Observables
        [ObservableProperty]
        private ObservableCollection<SchoolYearModel> schoolYears;
        [ObservableProperty]
        private SchoolYearModel addYear;
        [ObservableProperty]
        private SchoolYearModel selectedYear;

        /// <summary>
        /// Guarded by _isInitialized so that the assignments InitializeAsync makes while building
        /// the lists don't each start a reload; InitializeAsync runs one load itself once the lists
        /// are ready.
        /// </summary>
        partial void OnSelectedYearChanged(SchoolYearModel value)
        {
            if (_isInitialized)
                _ = LoadWorkAttendancesAsync();
        }


        [ObservableProperty]
        private ObservableCollection<SchoolTermModel> allSchoolTerms;

        /// <summary>
        /// SchoolTerms and SchoolTermsTwo are separate copies of AllSchoolTerms built in
        /// InitializeAsync, so changing one list leaves the others as they were.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<SchoolTermModel> schoolTerms;
        [ObservableProperty]
        private ObservableCollection<SchoolTermModel> schoolTermsTwo;
        [ObservableProperty]
        private SchoolTermModel addTerm;
        [ObservableProperty]
        private SchoolTermModel selectedTerm;
        partial void OnSelectedTermChanged(SchoolTermModel value)
        {
            if (_isInitialized)
                _ = LoadWorkAttendancesAsync();
        }


        [ObservableProperty]
        private ObservableCollection<EmployeeModel> employees;
        [ObservableProperty]
        private EmployeeModel selectedEmployee;
        [ObservableProperty]
        private EmployeeModel addEmployee;


        [ObservableProperty]
        private ObservableCollection<WorkAttendanceModel> workAttendances;

        /// <summary>
        /// When false, records whose IsArchived is "yes" in any letter case are hidden; a null
        /// IsArchived counts as not archived.
        /// </summary>
        [ObservableProperty]
        private bool includeArchived;

        partial void OnIncludeArchivedChanged(bool value)
        {
            if (_isInitialized)
                _ = LoadWorkAttendancesAsync();
        }

        [ObservableProperty]
        private bool isFormVisible;

        [ObservableProperty]
        private string? message;

        [ObservableProperty]
        private bool isVisible = true;



        [ObservableProperty]
        private bool isBusy;

        [ObservableProperty]
        private bool isFilterBusy;

        /// <summary>
        /// Starts true and is cleared for the length of a filter pass, so it always holds the
        /// opposite of IsFilterBusy.
        /// </summary>
        [ObservableProperty]
        private bool isScreenBusy = true;

        /// <summary>
        /// Gates the property-change reloads and the early return in InitializeAsync. Refresh and
        /// each CRUD command set it false so that InitializeAsync rebuilds the lists instead of
        /// returning early; InitializeAsync and the finally blocks set it back to true.
        /// </summary>
        private bool _isInitialized;

        [ObservableProperty]
        private WorkAttendanceModel selectedDetail;

        [ObservableProperty]
        private bool isDetailsVisible;

        [ObservableProperty]
        private DateTime? addDate = DateTime.Today;
        /// <summary>
        /// Overwritten every second by the clock timer, so a new record takes the time shown when
        /// Add is pressed.
        /// </summary>
        [ObservableProperty]
        private TimeOnly? addTime;

        private DispatcherTimer _clockTimer;

        [ObservableProperty]
        private DateTime? selectedDate = DateTime.Today;
        [ObservableProperty]
        private string searchText;

        partial void OnSearchTextChanged(string value)
        {
            if (_isInitialized)
                _ = LoadWorkAttendancesAsync();
        }

        /// <summary>
        /// Matched as a substring of each record's date in yyyy-MM-dd form, so a full date keeps
        /// one day and a "yyyy-MM" prefix keeps a whole month; an empty or blank value turns the
        /// date filter off.
        /// </summary>
        [ObservableProperty]
        private string searchDate;

        partial void OnSearchDateChanged(string value)
        {
            if (_isInitialized)
                _ = LoadWorkAttendancesAsync();
        }

        [ObservableProperty]
        private string notes;

        [ObservableProperty]
        private string addAttendanceStatus = "Present";
        /// <summary>
        /// Status choices for both new and edited records; AddData and UpdateData compare against
        /// the literal "Absent" to require a note.
        /// </summary>
        public ObservableCollection<string> AttendanceStatusOptions { get; } = new()
{
    "Present",
    "Absent",
    "On Leave"
};

        [ObservableProperty]
        private bool isRefreshVisible = true;
        [ObservableProperty]
        private bool isRefreshBusy;
        #endregion


        #region Relay Commands

        [RelayCommand]
        public async Task Refresh()
        {
            // Hides the refresh button while it runs. Clearing both flags makes the cache reload
            // and lets InitializeAsync rebuild the lists instead of returning early.
            IsRefreshVisible = false;
            IsRefreshBusy = true;
            _isInitialized = false;
            AppCache.IsInitialized = false;
            await CacheInitializer.InitializeAsync();
            await InitializeAsync();
            IsRefreshVisible = true;
            IsRefreshBusy = false;
        }

        /// <summary>
        /// Reloads the cache on every call. Only when _isInitialized is false does it then rebuild
        /// the year, term and employee lists, pick defaults, set today as the date filter and run a
        /// filter pass. Setting _isInitialized just before the final load keeps the property
        /// assignments above it from triggering extra loads.
        /// </summary>
        public async Task InitializeAsync()
        {
            AppCache.IsInitialized = false;
            await CacheInitializer.InitializeAsync();
            // Pauses 1.5 seconds on every call, including the calls made after each successful
            // CRUD command.
            await Task.Delay(1500);
            // The page stops the clock when it unloads, so it restarts on every call.
            StartClock();
            if (_isInitialized) return;
            // Academic years
            var years = AppCache.Years
            .Select(e => new SchoolYearModel(e))
            .ToList();

            // Placeholder at index 0 with Id -1. The filter treats the name "Select" as no year
            // filter, and AddData rejects it because it requires Id > 0.
            var dummyAll = new SchoolYearModel(new SchoolYear
            {
                Id = -1,
                YearName = "Select"
            });

            years.Insert(0, dummyAll);
            SchoolYears = new ObservableCollection<SchoolYearModel>(years);

            // Select current year, else first real year (not "Select")
            var currentYear = SchoolYears
                .FirstOrDefault(y => string.Equals(y.IsCurrent, "Yes", StringComparison.OrdinalIgnoreCase))
                ?? SchoolYears.FirstOrDefault(x => x.Id != -1);
            // Picks the first year whose IsCurrent is "Yes", ignoring case, else the first
            // non-placeholder year. With no real years this is null, which the filter treats as no
            // year filter and AddData rejects.
            SelectedYear = currentYear;
            AddYear = currentYear;


            // School Terms
            var termsData = AppCache.Terms.Select(e => new SchoolTermModel(e)).ToList();
            var dummyTerm = new SchoolTermModel(new SchoolTerm
            {
                Id = -1,
                Summary = "Select"
            });
            termsData.Insert(0, dummyTerm);
            AllSchoolTerms = new ObservableCollection<SchoolTermModel>(termsData);
            SchoolTerms = new ObservableCollection<SchoolTermModel>(AllSchoolTerms);
            SchoolTermsTwo = new ObservableCollection<SchoolTermModel>(AllSchoolTerms);
            // Same rule as for the year: the term marked current, else the first real term, else
            // null.
            var currentTerm = SchoolTerms.FirstOrDefault(y => string.Equals(y.IsCurrent, "Yes", StringComparison.OrdinalIgnoreCase))
                ?? SchoolTerms.FirstOrDefault(x => x.Id != -1);
            SelectedTerm = currentTerm;
            AddTerm = currentTerm;


            // Employees
            var employeesData = AppCache.Employees.Select(e => new EmployeeModel(e)).ToList();
            var dummyEmployee = new EmployeeModel(new Employee
            {
                Id = -1,
                Names = "Select"
            });
            employeesData.Insert(0, dummyEmployee);
            Employees = new ObservableCollection<EmployeeModel>(employeesData);

            // Both start at the placeholder, so AddData refuses to save until AddEmployee is a
            // real employee (Id > 0). SelectedEmployee is not read by the filter.
            SelectedEmployee = dummyEmployee;
            AddEmployee = dummyEmployee;


            // Defaults the date filter to today, so the first load shows only today's records.
            SearchDate = DateTime.Today.ToString("yyyy-MM-dd");
            _isInitialized = true;
            await LoadWorkAttendancesAsync();
        }

        void StartClock()
        {
            // Returns if a timer already exists, so repeated InitializeAsync calls never stack
            // timers. StopClock clears the field so that the next call can create a new one.
            if (_clockTimer != null) return;

            _clockTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(1)
            };

            // DispatcherTimer ticks on the dispatcher thread, so AddTime can be set for binding
            // directly.
            _clockTimer.Tick += (s, e) =>
            {
                AddTime = TimeOnly.FromDateTime(DateTime.Now);
            };

            _clockTimer.Start();
        }

        [RelayCommand]
        public void ClockOut(WorkAttendanceModel edt)
        {
            // Only fills the edit field with the local time as "hh:mm tt", a 12-hour clock with
            // the current culture's AM/PM designator. Nothing is saved until UpdateData sends
            // EditTimeOut.
            edt.EditTimeOut = DateTime.Now.ToString("hh:mm tt");
        }

        public void StopClock()
        {
            _clockTimer?.Stop();
            _clockTimer = null;
        }

        /// <summary>
        /// Replaced on each load so that only the newest request runs to the end.
        /// </summary>
        CancellationTokenSource? _waFilterCts;
        private async Task LoadWorkAttendancesAsync()
        {
            // Cancelling the previous source stops a pending run at its 300 ms delay. A burst of
            // changes, such as typing in the search box, therefore yields one filter pass 300 ms
            // after the last change.
            _waFilterCts?.Cancel();
            _waFilterCts = new CancellationTokenSource();
            var token = _waFilterCts.Token;

            try
            {
                await Task.Delay(300, token);
                IsScreenBusy = false;
                IsFilterBusy = true;
                // Filter inputs are read once, after the delay, so the pass uses the values
                // current at that moment.
                var selectedYearName = SelectedYear?.Name?.Trim();
                var selectedTermId = SelectedTerm?.Id;
                var searchTextChar = SearchText?.Trim()?.ToLower();
                var selectedDateString = SearchDate;

                var attendance = AppCache.WorkAttendance;
                token.ThrowIfCancellationRequested();

                // A record is kept only when all five checks pass. Year is matched by name and
                // term by Id; a null selection or the placeholder (name "Select", Id -1) turns
                // that check off. The search text, lowercased, must be a substring of the
                // lowercased employee names.
                var filtered = attendance
                    .Where(b =>
                    {
                        // Archived check
                        bool archivedCheck = IncludeArchived || b.IsArchived?.ToLower() != "yes";

                        // Year filter
                        bool yearMatch =
                            selectedYearName is null ||
                            selectedYearName == "Select" ||
                            b.YearName == selectedYearName;

                        // Term filter
                        bool termMatch =
                            selectedTermId is null ||
                            selectedTermId == -1 ||
                            b.AcademicTermId == selectedTermId;

                        // Search: employees
                        string employeeNames = b.EmployeeNames?.ToLower() ?? string.Empty;

                        bool dateMatch;
                        if (!string.IsNullOrWhiteSpace(selectedDateString))
                        {
                            // A record with no date fails whenever a date filter is set.
                            dateMatch = b.Date?
                                .ToString("yyyy-MM-dd")
                                .Contains(selectedDateString.Trim()) == true;
                        }
                        else
                        {
                            dateMatch = true;
                        }
                        bool searchMatch =
                            string.IsNullOrWhiteSpace(searchTextChar) ||
                             (employeeNames.Contains(searchTextChar));

                        return archivedCheck && yearMatch && termMatch && searchMatch && dateMatch;
                    })
                    .Select(a => new WorkAttendanceModel(a))
                    .ToList();


                token.ThrowIfCancellationRequested();

                // A new collection replaces the old one rather than being changed in place, so
                // anything still holding the previous list keeps the old items.
                WorkAttendances = new ObservableCollection<WorkAttendanceModel>(filtered);
                IsFilterBusy = false;
                IsScreenBusy = true;
            }
            catch (OperationCanceledException)
            {
                // cancelled silently
            }
        }

        [RelayCommand] private void ToggleFormVisibility() { IsFormVisible = !IsFormVisible; }

        [RelayCommand]
        public async Task ClearDate()
        {
            // Resets the date filter to today rather than clearing it; the change handler reloads
            // when _isInitialized is true.
            SearchDate = DateTime.Today.ToString("yyyy-MM-dd");
        }

        [RelayCommand]
        private void ToggleDetails(WorkAttendanceModel workAttendance)
        {
            // Does nothing until a list has been loaded.
            if (WorkAttendances == null) return;

            SelectedDetail = workAttendance;

            // Populate edit model
            workAttendance.EditNotes = workAttendance.Notes;
            // Copies the stored values into the Edit* fields, which are what UpdateData sends. The
            // record's own values stay as loaded until a save succeeds and the list is rebuilt,
            // and reopening the panel discards unsaved edits.
            workAttendance.EditStatusOption = workAttendance.Status;
            workAttendance.EditTimeIn = workAttendance.TimeIn;
            workAttendance.EditTimeOut = workAttendance.TimeOut;

            // Matches by Id in the current lists; if the record's year, term or employee is
            // missing there, the field is null and UpdateData refuses to save.
            workAttendance.EditYear = SchoolYears?.FirstOrDefault(y => y.Id == workAttendance.YearId);
            workAttendance.EditTerm = SchoolTerms?.FirstOrDefault(t => t.Id == workAttendance.TermId);
            workAttendance.EditEmployee = Employees?.FirstOrDefault(e => e.Id == workAttendance.EmployeeId);

            IsDetailsVisible = true;
        }

        [RelayCommand]
        private void CloseDetails()
        {
            IsDetailsVisible = false;
            SelectedDetail = null;
        }

        #region Entity Retriever
        /// <summary>
        /// Finds a record in the current list by Id, or returns null if the list is not loaded or
        /// the Id is absent. When found, it also sets the record's IsEditing and IsFormOn display
        /// strings.
        /// </summary>
        private WorkAttendanceModel GetClsById(int cId)
        {
            if (WorkAttendances is null) return null;
            var item = WorkAttendances.FirstOrDefault(b => b.Id == cId);
            if (item != null) item.IsEditing = "Visible";
            if (item != null) item.IsFormOn = "Collapsed";
            return item;
        }
        #endregion


        #region CRUD Commands
        [RelayCommand]
        public async Task AddData()
        {
            try
            {
                IsVisible = false;
                // Clearing _isInitialized makes the InitializeAsync call after a successful save
                // rebuild every list.
                _isInitialized = false;
                IsBusy = true;

                // Checks the date, the status and a real (Id > 0) year, employee and term first,
                // then requires a note when the status is Absent; each failed check returns at
                // once.
                if (!AddDate.HasValue || AddAttendanceStatus == null || !(AddYear?.Id > 0)
                    || !(AddEmployee?.Id > 0) || !(AddTerm?.Id > 0))
                {
                    MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                if (AddAttendanceStatus == "Absent" && string.IsNullOrWhiteSpace(Notes))
                {
                    MessageBox.Show("Please provide a reason for the employee's absence.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId is null or <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Map model to anonymous object
                var data = new
                {
                    SchoolId = schoolId.Value,
                    YearId = AddYear.Id,
                    TermId = AddTerm.Id,
                    EmployeeId = AddEmployee.Id,
                    Status = AddAttendanceStatus,
                    Date = AddDate?.ToString("M/d/yyyy", CultureInfo.InvariantCulture),
                    TimeIn = AddTime?.ToString("hh:mm tt"),
                    TimeOut = "",
                    Notes = Notes
                };
                // Date is sent in invariant M/d/yyyy form with no leading zeros. TimeIn uses hh:mm
                // tt in the current culture, so 14:05 becomes 02:05 PM under en-US, and TimeOut is
                // sent empty. On success, the returned JSON goes to LocalDbSyncHelper before the
                // lists are rebuilt.
                var result = await ApiDataSaveHelper.SaveAndSyncAsync(data, "employee-attendance", apiKey, schoolId.Value, _module);

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<WorkPresence>(result.DataJson);
                    // Notes are cleared only on success, so a failed save keeps the typed reason.
                    Notes = string.Empty;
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
                // Also runs after a validation return, so the add form closes and _isInitialized
                // is restored in every case.
                IsBusy = false;
                IsVisible = true;
                IsFormVisible = false;
                _isInitialized = true;
            }
        }

        [RelayCommand]
        public async Task UpdateData(WorkAttendanceModel workAttendance)
        {
            // Set only after a successful save; the finally block checks it before calling
            // ToggleDetails.
            bool saved = false;
            try
            {
                workAttendance.IsVisible = false;
                workAttendance.IsBusy = true;
                _isInitialized = false;

                // Same checks as AddData minus the date, applied to the Edit* fields that
                // ToggleDetails fills.
                if (!(workAttendance.EditYear?.Id > 0) || !(workAttendance.EditEmployee?.Id > 0)
                    || !(workAttendance.EditTerm?.Id > 0) || workAttendance.EditStatusOption == null)
                {
                    MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                if (workAttendance.EditStatusOption == "Absent" && string.IsNullOrWhiteSpace(workAttendance.EditNotes))
                {
                    MessageBox.Show("Please provide a reason for the employee's absence.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var attId = workAttendance.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId is null or <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Map model to anonymous object
                var data = new
                {
                    SchoolId = schoolId.Value,
                    YearId = workAttendance.EditYear.Id,
                    TermId = workAttendance.EditTerm.Id,
                    EmployeeId = workAttendance.EditEmployee.Id,
                    Status = workAttendance.EditStatusOption,
                    TimeOut = workAttendance.EditTimeOut,
                    Notes = workAttendance.EditNotes
                };

                // Only year, term, employee, status, time-out and notes are sent, so the record's
                // date and time-in are not part of the update; attId selects the record.
                var result = await ApiDataUpdateHelper.UpdateAndSyncAsync(data, "employee-attendance", apiKey, schoolId.Value, attId, _module);

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<WorkPresence>(result.DataJson);
                    // InitializeAsync rebuilds the lists and sets _isInitialized back to true, so
                    // the year, term and date assignments below each start a debounced reload. The
                    // last one settles on the edited record's year, term and day.
                    await InitializeAsync();
                    saved = true;
                    SelectedYear = SchoolYears?.FirstOrDefault(e => e.Id == workAttendance.YearId);
                    SelectedTerm = SchoolTerms?.FirstOrDefault(e => e.Id == workAttendance.TermId);
                    SearchDate = workAttendance.Date?.ToString("yyyy-MM-dd");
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
                workAttendance.IsBusy = false;
                workAttendance.IsVisible = true;
                _isInitialized = true;
                // This runs in finally, so it also runs after a validation or API failure. The
                // lookup uses the list as it stands at this point. The stored values are copied
                // back into the edit fields only after a successful save. IsDetailsVisible is set
                // to true whether or not the record was found.
                var stuSelD = GetClsById(workAttendance.Id);
                if (stuSelD != null && saved) ToggleDetails(stuSelD);
                IsDetailsVisible = true;
            }
        }

        [RelayCommand]
        public async Task ArchiveData(WorkAttendanceModel workAttendance)
        {
            try
            {
                // Archiving runs without a confirmation prompt, unlike DeleteData.
                workAttendance.IsVisible = false;
                workAttendance.IsBusy = true;
                _isInitialized = false;

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                // The table name is the only body sent; the record is picked by attId and passed
                // along with the two endpoint names.
                var record = new { Table = "WorkPresence" };
                var attId = workAttendance.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId is null or <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                var result = await ApiDataArchiveHelper.ArchiveAndSyncAsync(record, "archive-data", "employee-attendance", apiKey, schoolId.Value, attId, _module);
                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<WorkPresence>(result.DataJson);
                    // The detail panel is closed before the reload, because the archived record is
                    // filtered out unless IncludeArchived is on.
                    SelectedDetail = null;
                    IsDetailsVisible = false;
                    await InitializeAsync();
                    // Moves the filters to the record's year, term and day; each assignment starts
                    // a debounced reload, since InitializeAsync has set _isInitialized back to
                    // true.
                    SelectedYear = SchoolYears?.FirstOrDefault(e => e.Id == workAttendance.YearId);
                    SelectedTerm = SchoolTerms?.FirstOrDefault(e => e.Id == workAttendance.TermId);
                    SearchDate = workAttendance.Date?.ToString("yyyy-MM-dd");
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
                workAttendance.IsBusy = false;
                workAttendance.IsVisible = true;
                _isInitialized = true;
            }
        }

        [RelayCommand]
        public async Task UnarchiveData(WorkAttendanceModel workAttendance)
        {
            try
            {
                workAttendance.IsVisible = false;
                workAttendance.IsBusy = true;
                _isInitialized = false;

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var record = new { Table = "WorkPresence" };
                var attId = workAttendance.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId is null or <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // Same flow as ArchiveData through the recovery endpoint, except that the detail
                // panel is left as it was.
                var result = await ApiDataRecoveryHelper.UnarchiveAndSyncAsync(record, "recover-data", "employee-attendance", apiKey, schoolId.Value, attId, _module);

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<WorkPresence>(result.DataJson);
                    await InitializeAsync();
                    SelectedYear = SchoolYears?.FirstOrDefault(e => e.Id == workAttendance.YearId);
                    SelectedTerm = SchoolTerms?.FirstOrDefault(e => e.Id == workAttendance.TermId);
                    SearchDate = workAttendance.Date?.ToString("yyyy-MM-dd");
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
                workAttendance.IsBusy = false;
                workAttendance.IsVisible = true;
                _isInitialized = true;
            }
        }

        [RelayCommand]
        public async Task DeleteData(WorkAttendanceModel workAttendance)
        {
            try
            {
                workAttendance.IsVisible = false;
                workAttendance.IsBusy = true;
                _isInitialized = false;

                // The prompt comes after the row is marked busy. Answering anything but Yes
                // returns, and the finally block restores the row and still closes the detail
                // panel.
                var result = MessageBox.Show(
                   "This action will permanently delete the record and any records connected to it so as to safeguard the integrity of the database." +
                   "\n\nIt's safer to archive the record if it's linked to other data you may still need." +
                   "\n\nAre you sure you want to permanently delete this record?",
                   "Warning!", MessageBoxButton.YesNo, MessageBoxImage.Warning);

                if (result != MessageBoxResult.Yes) return;

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var record = new { Table = "WorkPresence" };
                var attId = workAttendance.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId is null or <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                var apiresult = await ApiDataDeletionHelper.DeleteAndSyncAsync(record, "delete-data", "employee-attendance", apiKey, schoolId.Value, attId, _module);

                if (apiresult.Success && apiresult.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<WorkPresence>(apiresult.DataJson);
                    // Unlike update, archive and unarchive, the filters are not moved to the
                    // deleted record's year, term and day, so they stay at the defaults
                    // InitializeAsync picks.
                    await InitializeAsync();
                    MessageBox.Show(apiresult.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(apiresult.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                workAttendance.IsBusy = false;
                workAttendance.IsVisible = true;
                SelectedDetail = null;
                IsDetailsVisible = false;
                _isInitialized = true;
            }
        }
        #endregion

        #endregion
    }
}
