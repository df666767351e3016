/*
 * Backs a WPF payroll screen. It builds lookup lists from AppCache, filters cached payroll records
 * by year, term, budget, department, position, archive state and employee name, and sends create,
 * update, archive, unarchive and delete requests through API helper classes. InitializeAsync
 * reloads the cache, puts an Id -1 "Select" placeholder at the front of every lookup list except
 * employees, picks default selections and then loads payrolls. The toolkit-generated change hooks
 * start the filter methods, and all hooks but OnAddEmployeeChanged are gated by _isInitialized, so
 * bulk assignments during setup start no reloads. Each filter method cancels its own earlier run
 * and waits 300 ms, so in a burst of changes only the latest call writes its result. Each mutating
 * command clears _isInitialized, syncs the returned JSON into the local database on success, calls
 * InitializeAsync again and restores the flag in finally.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SchoolUI.Data;
using SchoolUI.Data.Entities;
using SchoolUI.Models;
using SchoolUI.Pages;
using SchoolUI.Utilities;
using System.Collections.ObjectModel;
using System.Windows;

namespace SchoolUI.PageModels
{
    public partial class PayrollPageModel : ObservableObject
    {
        /// <summary>
        /// Module label passed as the last argument to every API helper call in the save, update,
        /// archive, unarchive and delete commands.
        /// </summary>
        public string _module = "Payrolls Module";

        /// <summary>
        /// Set to false while AddPayrollData runs and back to true in its finally block, so
        /// bindings can hide the form content during a save.
        /// </summary>
        [ObservableProperty]
        private bool isVisible = true;

        /// <summary>
        /// Starts true. LoadPayrollsAsync and LoadAddYearTermsAsync set it to false while they
        /// filter and back to true when they finish, so in those methods it always holds the
        /// opposite of IsFilterBusy.
        /// </summary>
        [ObservableProperty]
        private bool isScreenBusy = true;

        /// <summary>
        /// Set to false while Refresh runs, so bindings can hide the refresh control until the
        /// reload finishes.
        /// </summary>
        [ObservableProperty]
        private bool isRefreshVisible = true;

        /// <summary>
        /// Clears both the cache flag and _isInitialized before reloading. If _isInitialized stayed
        /// true, InitializeAsync would return before rebuilding any list. The toolkit exposes this
        /// method as RefreshCommand.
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

        [ObservableProperty]
        private ObservableCollection<SchoolYearModel> schoolYears;

        /// <summary>
        /// Gate read by the change hooks: while it is false, setting a selection starts no filter
        /// reload. InitializeAsync sets it to true just before loading payrolls, and each command
        /// sets it to false at the start and back to true in finally.
        /// </summary>
        private bool _isInitialized = false;

        [ObservableProperty]
        private SchoolYearModel addYear;

        [ObservableProperty]
        private SchoolYearModel selectedYear;

        /// <summary>
        /// Unfiltered term list with the placeholder first. SchoolTerms and SchoolTermsTwo are
        /// rebuilt from it when SelectedYear or AddYear changes.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<SchoolTermModel> allSchoolTerms;

        /// <summary>
        /// Terms offered for the payroll filter, narrowed by SelectedYear.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<SchoolTermModel> schoolTerms;

        /// <summary>
        /// Terms offered in the add form, narrowed by AddYear.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<SchoolTermModel> schoolTermsTwo;

        [ObservableProperty]
        private SchoolTermModel addTerm;

        [ObservableProperty]
        private SchoolTermModel selectedTerm;

        [ObservableProperty]
        private ObservableCollection<EmployeeModel> employees;

        [ObservableProperty]
        private EmployeeModel selectedEmployee;

        [ObservableProperty]
        private EmployeeModel addEmployee;

        [ObservableProperty]
        private ObservableCollection<DepartmentModel> departments;

        [ObservableProperty]
        private DepartmentModel selectedDepartment;

        [ObservableProperty]
        private ObservableCollection<PositionModel> positions;

        [ObservableProperty]
        private PositionModel selectedPosition;

        [ObservableProperty]
        private ObservableCollection<EmployeeStationModel> employeeStations;

        [ObservableProperty]
        private EmployeeStationModel selectedEmployeeStation;

        [ObservableProperty]
        private EmployeeStationModel addEmployeeStation;

        /// <summary>
        /// Unfiltered budget source. Budgets follows SelectedYear for the filter bar and BudgetsTwo
        /// follows AddYear for the add form.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<BudgetModel> allBudgets;

        [ObservableProperty]
        private ObservableCollection<BudgetModel> budgets;

        [ObservableProperty]
        private ObservableCollection<BudgetModel> budgetsTwo;

        [ObservableProperty]
        private BudgetModel selectedBudget;

        [ObservableProperty]
        private BudgetModel addBudget;

        [ObservableProperty]
        private ObservableCollection<PayrollModel> payrolls;

        /// <summary>
        /// Filter switch. While it is false, payrolls whose IsArchived is "yes" in any letter case
        /// are left out of the list.
        /// </summary>
        [ObservableProperty]
        private bool includeArchived;

        [ObservableProperty]
        private bool isFormVisible;

        [ObservableProperty]
        private string message;

        [ObservableProperty]
        private bool isBusy;

        [ObservableProperty]
        private bool isFilterBusy;

        /// <summary>
        /// Raw text from the add form. AddPayrollData parses it with decimal.TryParse and accepts
        /// it only when the value is greater than zero.
        /// </summary>
        [ObservableProperty]
        private string payrollAmount;

        /// <summary>
        /// Sent unchanged as the month field. The only check is that it is not blank.
        /// </summary>
        [ObservableProperty]
        private string payrollMonth;

        /// <summary>
        /// Trimmed and lowercased before it is matched against employee names.
        /// </summary>
        [ObservableProperty]
        private string searchText;

        [ObservableProperty]
        private bool isRefreshBusy;

        [ObservableProperty]
        private bool isDetailsVisible;

        /// <summary>
        /// Payroll shown in the details panel. ToggleDetails sets it and CloseDetails clears it.
        /// </summary>
        [ObservableProperty]
        private PayrollModel selectedDetailPayroll;

        /// <summary>
        /// Rebuilds every lookup list from AppCache and then loads payrolls. A caller that wants a
        /// full rebuild must set _isInitialized to false first; otherwise only the cache reload and
        /// the delay run.
        /// </summary>
        public async Task InitializeAsync()
        {
            AppCache.IsInitialized = false;
            await CacheInitializer.InitializeAsync();

            // The delay comes before the early return, so every call waits about 1.5 seconds, even
            // a call that rebuilds nothing.
            await Task.Delay(1500);

            // The selections below are assigned while _isInitialized is still false, so their
            // change hooks skip the filter reloads. OnAddEmployeeChanged is the exception and
            // still runs.
            if (_isInitialized) return;

            var years = AppCache.Years
                .Select(e => new SchoolYearModel(e))
                .ToList();

            var defaultYear = new SchoolYearModel(new SchoolYear
            {
                Id = -1,
                YearName = "Select"
            });

            // The placeholder with Id -1 goes first. The filters treat Id -1 as no restriction,
            // and save validation rejects it because its Id is not above zero.
            years.Insert(0, defaultYear);

            SchoolYears = new ObservableCollection<SchoolYearModel>(years);

            // Prefers the year whose IsCurrent is "Yes" in any letter case, and otherwise takes
            // the first entry whose Id is not -1. With no years in the cache, both lookups come
            // back empty and the selection is null.
            var autoSelectedYear = SchoolYears.FirstOrDefault(y =>
                string.Equals(y.IsCurrent, "Yes", StringComparison.OrdinalIgnoreCase))
                ?? SchoolYears.FirstOrDefault(x => x.Id != -1);

            SelectedYear = autoSelectedYear;
            AddYear = autoSelectedYear;

            var terms = AppCache.Terms
                .Select(e => new SchoolTermModel(e))
                .ToList();

            var defaultTerm = new SchoolTermModel(new SchoolTerm
            {
                Id = -1,
                Summary = "Select"
            });

            terms.Insert(0, defaultTerm);

            AllSchoolTerms = new ObservableCollection<SchoolTermModel>(terms);

            // Each list gets its own copy, so filtering the list for the filter bar leaves the
            // add-form list unchanged.
            SchoolTerms = new ObservableCollection<SchoolTermModel>(AllSchoolTerms);
            SchoolTermsTwo = new ObservableCollection<SchoolTermModel>(AllSchoolTerms);

            // Picks the term by the same rule used for the year: current first, then the first
            // entry that is not the placeholder.
            var autoSelectedTerm = SchoolTerms.FirstOrDefault(y =>
                string.Equals(y.IsCurrent, "Yes", StringComparison.OrdinalIgnoreCase))
                ?? SchoolTerms.FirstOrDefault(x => x.Id != -1);

            SelectedTerm = autoSelectedTerm;
            AddTerm = autoSelectedTerm;

            var schoolBudgets = AppCache.Budgets
                .Select(e => new BudgetModel(e))
                .ToList();

            var defaultbudget = new BudgetModel(new SchoolBudget
            {
                Id = -1,
                BudgetDescription = "Select"
            });

            schoolBudgets.Insert(0, defaultbudget);

            AllBudgets = new ObservableCollection<BudgetModel>(schoolBudgets);
            Budgets = new ObservableCollection<BudgetModel>(AllBudgets);
            BudgetsTwo = new ObservableCollection<BudgetModel>(AllBudgets);

            // Budgets start on the placeholder, so the first payroll list is not narrowed by
            // budget.
            var autoSelectedbudget = defaultbudget;

            SelectedBudget = autoSelectedbudget;
            AddBudget = autoSelectedbudget;

            var employees = AppCache.Employees
                .Select(e => new EmployeeModel(e))
                .ToList();

            Employees = new ObservableCollection<EmployeeModel>(employees);

            // Employees get no placeholder; the first one is preselected. Assigning AddEmployee
            // fires OnAddEmployeeChanged, which fills EmployeeStations even during setup. With no
            // employees in the cache, both selections are null.
            SelectedEmployee = Employees.FirstOrDefault();
            AddEmployee = Employees.FirstOrDefault();

            var departments = AppCache.Departments
                .Select(e => new DepartmentModel(e))
                .ToList();

            var defaultdepartment = new DepartmentModel(new Department
            {
                Id = -1,
                Name = "Select"
            });

            departments.Insert(0, defaultdepartment);

            Departments = new ObservableCollection<DepartmentModel>(departments);

            // Department and position start on their placeholders, so at first they add no
            // restriction.
            SelectedDepartment = defaultdepartment;

            var positions = AppCache.EmployeePositions
                .Select(e => new PositionModel(e))
                .ToList();

            var defaultposition = new PositionModel(new EmployeePosition
            {
                Id = -1,
                Name = "Select"
            });

            positions.Insert(0, defaultposition);

            Positions = new ObservableCollection<PositionModel>(positions);

            SelectedPosition = defaultposition;

            // Set before the payroll load, so later selection changes by the user start filtering
            // again.
            _isInitialized = true;
            await LoadPayrollsAsync();
        }

        /// <summary>
        /// Builds the station list for one employee from AppCache, puts a flagged placeholder first
        /// and resets both station selections to it. The body contains no await, so all the work is
        /// done before the task is returned. The parameter may be null, and the filter then
        /// compares against a null id.
        /// </summary>
        private async Task LoadEmployeeStationsAsync(EmployeeModel selectedEmployee)
        {
            var stations = AppCache.EmployeeStations
                .Where(x => x.EmployeeId == selectedEmployee?.Id)
                .Select(x => new EmployeeStationModel(x))
                .ToList();

            var defaultStation = new EmployeeStationModel(new EmployeeStation
            {
                Id = -1,
                SummaryDetails = "Select"
            });

            // Only the station placeholder is flagged this way. The other placeholders are
            // recognised only by their Id of -1.
            defaultStation.IsPlaceholder = true;

            stations.Insert(0, defaultStation);

            EmployeeStations = new ObservableCollection<EmployeeStationModel>(stations);

            // Both selections land on the placeholder, so AddPayrollData rejects the form until a
            // real station is picked.
            SelectedEmployeeStation = EmployeeStations.FirstOrDefault();
            AddEmployeeStation = EmployeeStations.FirstOrDefault();
        }

        /// <summary>
        /// Token source of the latest LoadAddYearTermsAsync run. Each call cancels the previous
        /// source and replaces it.
        /// </summary>
        private CancellationTokenSource? _ayrstFilterCts;

        /// <summary>
        /// Debounced filter of the add-form terms by AddYear. A call cancelled during its 300 ms
        /// wait throws, and the catch below swallows it, so rapid year changes give one update.
        /// Example: an AddYear with Id 4 keeps the terms whose YearId is 4, while an AddYear that
        /// is null or the placeholder keeps all terms.
        /// </summary>
        private async Task LoadAddYearTermsAsync()
        {
            _ayrstFilterCts?.Cancel();
            _ayrstFilterCts = new CancellationTokenSource();

            var token = _ayrstFilterCts.Token;

            try
            {
                await Task.Delay(300, token);

                // The busy flags change only after the wait has passed, so a call cancelled during
                // the wait never touches them.
                IsFilterBusy = true;
                IsScreenBusy = false;

                int? selectedYearId = AddYear?.Id;
                var allTerms = AllSchoolTerms ?? Enumerable.Empty<SchoolTermModel>();

                token.ThrowIfCancellationRequested();

                var filtered = allTerms.Where(b =>
                    (!selectedYearId.HasValue || selectedYearId == -1 || b.YearId == selectedYearId.Value))
                    .ToList();

                var defaultTerm = new SchoolTermModel(new SchoolTerm
                {
                    Id = -1,
                    Summary = "Select"
                });

                // A new placeholder is put first and AddTerm is reset to it on the next line.
                // After changing the year, the user must choose a term again.
                filtered.Insert(0, defaultTerm);

                token.ThrowIfCancellationRequested();

                SchoolTermsTwo = new ObservableCollection<SchoolTermModel>(filtered);
                AddTerm = SchoolTermsTwo.FirstOrDefault();

                IsFilterBusy = false;
                IsScreenBusy = true;
            }
            catch (OperationCanceledException)
            {
                // Prevent older filters from polluting UI
            }
        }

        /// <summary>
        /// Token source of the latest LoadSelectedYearTermsAsync run.
        /// </summary>
        private CancellationTokenSource? _syrstFilterCts;

        /// <summary>
        /// Follows the same debounced pattern as LoadAddYearTermsAsync, but is driven by
        /// SelectedYear and writes SchoolTerms and SelectedTerm. It leaves the busy flags alone.
        /// Because SelectedTerm is reset to the placeholder, the term filter stops restricting
        /// after a year change.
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
                var allTerms = AllSchoolTerms ?? Enumerable.Empty<SchoolTermModel>();

                token.ThrowIfCancellationRequested();

                var filtered = allTerms.Where(b =>
                    (!selectedYearId.HasValue || selectedYearId == -1 || b.YearId == selectedYearId.Value))
                    .ToList();

                var defaultTerm = new SchoolTermModel(new SchoolTerm
                {
                    Id = -1,
                    Summary = "Select"
                });

                filtered.Insert(0, defaultTerm);

                token.ThrowIfCancellationRequested();

                SchoolTerms = new ObservableCollection<SchoolTermModel>(filtered);
                // When this changes SelectedTerm while _isInitialized is true,
                // OnSelectedTermChanged starts another LoadPayrollsAsync, which cancels any
                // payroll load still waiting.
                SelectedTerm = SchoolTerms.FirstOrDefault();
            }
            catch (OperationCanceledException)
            {
                // Prevent older filters from polluting UI
            }
        }

        /// <summary>
        /// Token source of the latest LoadSelectedYearBudgetAsync run.
        /// </summary>
        private CancellationTokenSource? _bgtFilterCts;

        /// <summary>
        /// Debounced filter of Budgets, matching SelectedYear's Id against each budget's YearId. It
        /// ends by putting SelectedBudget on the placeholder, which restarts the payroll load
        /// through OnSelectedBudgetChanged.
        /// </summary>
        private async Task LoadSelectedYearBudgetAsync()
        {
            _bgtFilterCts?.Cancel();
            _bgtFilterCts = new CancellationTokenSource();

            var token = _bgtFilterCts.Token;

            try
            {
                await Task.Delay(300, token);

                int? selectedYearId = SelectedYear?.Id;
                var allBudgets = AllBudgets ?? Enumerable.Empty<BudgetModel>();

                token.ThrowIfCancellationRequested();

                var filtered = allBudgets.Where(b =>
                    (!selectedYearId.HasValue || selectedYearId == -1 || b.YearId == selectedYearId.Value))
                    .ToList();

                var defaultbudget = new BudgetModel(new SchoolBudget
                {
                    Id = -1,
                    BudgetDescription = "Select"
                });

                filtered.Insert(0, defaultbudget);

                token.ThrowIfCancellationRequested();

                Budgets = new ObservableCollection<BudgetModel>(filtered);
                SelectedBudget = Budgets?.FirstOrDefault();
            }
            catch (OperationCanceledException)
            {
                // Prevent older filters from polluting UI
            }
        }

        /// <summary>
        /// Token source of the latest LoadAddYearBudgetAsync run.
        /// </summary>
        private CancellationTokenSource? _bgtsFilterCts;

        /// <summary>
        /// Add-form counterpart of LoadSelectedYearBudgetAsync. It filters AllBudgets by AddYear
        /// into BudgetsTwo and resets AddBudget to the placeholder, so the add form needs a budget
        /// choice after each year change.
        /// </summary>
        private async Task LoadAddYearBudgetAsync()
        {
            _bgtsFilterCts?.Cancel();
            _bgtsFilterCts = new CancellationTokenSource();

            var token = _bgtsFilterCts.Token;

            try
            {
                await Task.Delay(300, token);

                int? selectedYearId = AddYear?.Id;
                var allBudgets = AllBudgets ?? Enumerable.Empty<BudgetModel>();

                token.ThrowIfCancellationRequested();

                var filtered = allBudgets.Where(b =>
                    (!selectedYearId.HasValue || selectedYearId == -1 || b.YearId == selectedYearId.Value))
                    .ToList();

                var defaultbudget = new BudgetModel(new SchoolBudget
                {
                    Id = -1,
                    BudgetDescription = "Select"
                });

                filtered.Insert(0, defaultbudget);

                token.ThrowIfCancellationRequested();

                BudgetsTwo = new ObservableCollection<BudgetModel>(filtered);
                AddBudget = BudgetsTwo?.FirstOrDefault();
            }
            catch (OperationCanceledException)
            {
                // Prevent older filters from polluting UI
            }
        }

        /// <summary>
        /// Flips a payroll row between "auto" and "46". Any other starting value becomes "auto".
        /// </summary>
        [RelayCommand]
        private void ToggleHeight(PayrollModel cls)
        {
            cls.Height = cls.Height == "auto" ? "46" : "auto";
        }

        /// <summary>
        /// Shared by every caller of LoadPayrollsAsync, so a change to any filter cancels a payroll
        /// reload still waiting from another change.
        /// </summary>
        private CancellationTokenSource? _pyrFilterCts;

        /// <summary>
        /// Reads every selection id and the search text once, keeps the AppCache.Payrolls records
        /// that pass all checks and wraps each in a new PayrollModel. A null id or an Id of -1
        /// means that check is skipped. Example: year 2, term -1, budget -1, department 5, position
        /// -1 and empty search keep the unarchived records with AcademicYearId 2 and
        /// EmployeePostDepartmentId 5.
        /// </summary>
        private async Task LoadPayrollsAsync()
        {
            _pyrFilterCts?.Cancel();
            _pyrFilterCts = new CancellationTokenSource();

            var token = _pyrFilterCts.Token;

            try
            {
                // Calls arriving within 300 ms of each other leave only the last one running past
                // this wait.
                await Task.Delay(300, token);

                IsFilterBusy = true;
                IsScreenBusy = false;

                // The ids are read after the wait, so the filter uses the selections current at
                // that moment, not those current when the call started.
                int? selectedYearId = SelectedYear?.Id;
                int? selectedTermId = SelectedTerm?.Id;
                int? selectedDepartmentId = SelectedDepartment?.Id;
                int? selectedPositionId = SelectedPosition?.Id;
                int? selectedBudgetId = SelectedBudget?.Id;
                // Example: "  AN " becomes "an" and matches any employee name containing "an" in
                // any letter case.
                var searchTextChar = SearchText?.Trim()?.ToLower() ?? string.Empty;

                var allPayrolls = AppCache.Payrolls;

                token.ThrowIfCancellationRequested();

                var filtered = allPayrolls
                    .Where(b =>
                    {
                        // A record is dropped only when IsArchived equals "yes" in any letter case
                        // and IncludeArchived is false. A null IsArchived counts as not archived.
                        bool includeArchivedChar = IncludeArchived ||
                            !(b.IsArchived?.ToLower() == "yes");
                        
                        // Year, budget and term are checked against the record's AcademicYearId,
                        // RelatedBudgetId and AcademicTermId. Department and position are checked
                        // against the employee post fields.
                        bool yearMatch = !selectedYearId.HasValue ||
                                         selectedYearId == -1 ||
                                         b.AcademicYearId == selectedYearId.Value;

                        bool budgetMatch = !selectedBudgetId.HasValue ||
                                         selectedBudgetId == -1 ||
                                         b.RelatedBudgetId == selectedBudgetId.Value;

                        bool termMatch = !selectedTermId.HasValue ||
                                         selectedTermId == -1 ||
                                         b.AcademicTermId == selectedTermId.Value;

                        bool departmentMatch = !selectedDepartmentId.HasValue || selectedDepartmentId == -1 ||
                                         b.EmployeePostDepartmentId == selectedDepartmentId.Value;

                        bool positionMatch = !selectedPositionId.HasValue || selectedPositionId == -1 ||
                                         b.EmployeePostPositionId == selectedPositionId.Value;

                        bool searchMatches = string.IsNullOrWhiteSpace(searchTextChar) ||
                                             (b.EmployeeNames ?? string.Empty).ToLower()
                                             .Contains(searchTextChar ?? string.Empty);

                        return includeArchivedChar && yearMatch && budgetMatch && termMatch
                            && departmentMatch && positionMatch && searchMatches;
                    })
                    .Select(a => new PayrollModel(a))
                    .ToList();

                token.ThrowIfCancellationRequested();

                // Replaces the whole collection, so the row objects shown before are no longer in
                // Payrolls afterwards.
                Payrolls = new ObservableCollection<PayrollModel>(filtered);

                IsFilterBusy = false;
                IsScreenBusy = true;
            }
            catch (OperationCanceledException)
            {
                // Prevent older filters from polluting UI
            }
        }

        /// <summary>
        /// Opens the details panel for a row. It links EditEmployee and EditYear to the lookup
        /// entries with matching ids, runs the row's three edit loaders, then copies AmountPaid and
        /// Month into the edit fields. When no lookup entry matches, EditEmployee or EditYear
        /// becomes null.
        /// </summary>
        [RelayCommand]
        private async Task ToggleDetails(PayrollModel payroll)
        {
            // Does nothing until the first payroll load has produced a list.
            if (Payrolls == null)
                return;

            SelectedDetailPayroll = payroll;

            payroll.EditEmployee = Employees?.FirstOrDefault(x => x.Id == payroll.EmployeeId);
            payroll.EditYear = SchoolYears?.FirstOrDefault(x => x.Id == payroll.YearId);

            // These run after EditEmployee and EditYear are assigned, and each one is awaited
            // before the next starts.
            await payroll.LoadEditYearTermsAsync();
            await payroll.LoadEditYearBudgetAsync();
            await payroll.LoadEditEmployeeStationsAsync();

            payroll.EditAmount = payroll.AmountPaid;
            payroll.EditMonth = payroll.Month;

            // The panel is shown only after all edit fields are filled.
            IsDetailsVisible = true;
        }

        [RelayCommand]
        private void CloseDetails()
        {
            IsDetailsVisible = false;
            SelectedDetailPayroll = null;
        }

        [RelayCommand]
        private void ToggleFormVisibility()
        {
            IsFormVisible = !IsFormVisible;
        }

        /// <summary>
        /// Checks the add form, posts a new payroll, syncs the returned record into the local
        /// database, reloads the budgets table and the page, then clears the amount and month.
        /// Every early return still runs the finally block, which restores visibility, closes the
        /// form and sets _isInitialized back to true.
        /// </summary>
        [RelayCommand]
        public async Task AddPayrollData()
        {
            try
            {
                IsVisible = false;
                IsBusy = true;

                // Cleared so the InitializeAsync call after a save rebuilds the lists, and so
                // selection changes during that rebuild start no filter reloads.
                _isInitialized = false;

                // "is not > 0" is true both for a null selection and for the Id -1 placeholder, so
                // both fail. Example: an AddTerm with Id -1 shows this warning.
                if (string.IsNullOrWhiteSpace(PayrollAmount) ||
                    string.IsNullOrWhiteSpace(PayrollMonth) ||
                    AddYear?.Id is not > 0 ||
                    AddTerm?.Id is not > 0 ||
                    AddBudget?.Id is not > 0 ||
                    AddEmployee?.Id is not > 0 ||
                    AddEmployeeStation?.Id is not > 0)
                {
                    MessageBox.Show("All fields are required and must be valid.",
                        "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // Parsing uses the current culture. Example: "2500.75" passes where the dot is the
                // decimal separator, while "0", "-10" and "abc" are rejected.
                if (!decimal.TryParse(PayrollAmount, out decimal totalPay) || totalPay <= 0)
                {
                    MessageBox.Show("Budget amount must be a positive number.",
                        "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // Credentials are fetched only after the form has passed validation.
                string? apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.",
                        "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Anonymous object with snake_case field names, handed to the save helper.
                // created_by carries the school id.
                var payrollData = new
                {
                    created_by = (int)schoolId,
                    employee_id = AddEmployee.Id,
                    school_year = AddYear.Id,
                    school_term = AddTerm.Id,
                    school_budget = AddBudget.Id,
                    employee_station = AddEmployeeStation.Id,
                    amount_paid = totalPay,
                    month = PayrollMonth
                };

                var result = await ApiDataSaveHelper.SaveAndSyncAsync(
                    payrollData,
                    "school-payrolls",
                    apiKey,
                    (int)schoolId,
                    _module);

                // Success alone is not enough: without returned JSON nothing is synced, and the
                // error box shows result.Message.
                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Payroll>(result.DataJson);

                    // The school-budgets table is reloaded before InitializeAsync runs again.
                    await RefetchData.ReloadTableAsync<SchoolBudget>("school-budgets");

                    // The inputs are cleared only on success, so a failed save keeps what the user
                    // typed.
                    PayrollAmount = string.Empty;
                    PayrollMonth = string.Empty;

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
                MessageBox.Show("An unexpected error occurred: " + ex.Message,
                    "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                IsBusy = false;
                IsVisible = true;
                IsFormVisible = false;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Looks up a row in the current list by id. Returns null when the list is null or holds no
        /// row with that id.
        /// </summary>
        private PayrollModel? GetPayrollById(int payrollId)
        {
            return Payrolls?.FirstOrDefault(b => b.Id == payrollId);
        }

        /// <summary>
        /// Checks the row's edit fields, sends an update for that payroll id, syncs the local data,
        /// reloads budgets and rebuilds the page. It then sets year, term and budget as filter
        /// selections to the values just saved. After a successful update, the finally block
        /// reopens the details panel on the rebuilt row.
        /// </summary>
        [RelayCommand]
        public async Task UpdatePayrollData(PayrollModel payroll)
        {
            // Records success, so finally reopens the details only after an update that went
            // through.
            bool updated = false;
            try
            {
                payroll.IsVisible = false;
                payroll.IsBusy = true;

                _isInitialized = false;

                if (string.IsNullOrWhiteSpace(payroll.EditAmount) ||
                    string.IsNullOrWhiteSpace(payroll.EditMonth) ||
                    payroll.EditYear?.Id is not > 0 ||
                    payroll.EditTerm?.Id is not > 0 ||
                    payroll.EditBudget?.Id is not > 0 ||
                    payroll.EditEmployee?.Id is not > 0 ||
                    payroll.EditPosition?.Id is not > 0)
                {
                    MessageBox.Show("All fields are required and must be valid.",
                        "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                if (!decimal.TryParse(payroll.EditAmount, out decimal totalPay) || totalPay <= 0)
                {
                    MessageBox.Show("Amount must be a positive number.",
                        "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                string? apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();
                int id = payroll.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.",
                        "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                var payrollUpdateData = new
                {
                    created_by = (int)schoolId,
                    employee_id = payroll.EditEmployee.Id,
                    school_year = payroll.EditYear.Id,
                    school_term = payroll.EditTerm.Id,
                    school_budget = payroll.EditBudget.Id,
                    employee_station = payroll.EditPosition.Id,
                    amount_paid = totalPay,
                    month = payroll.EditMonth
                };

                var result = await ApiDataUpdateHelper.UpdateAndSyncAsync(
                    payrollUpdateData,
                    "school-payrolls",
                    apiKey,
                    (int)schoolId,
                    id,
                    _module);

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Payroll>(result.DataJson);

                    await RefetchData.ReloadTableAsync<SchoolBudget>("school-budgets");

                    // InitializeAsync sets _isInitialized to true, so the selection assignments
                    // below fire their change hooks and start filter reloads.
                    await InitializeAsync();

                    SelectedYear = SchoolYears?.FirstOrDefault(e => e.Id == payrollUpdateData.school_year);
                    SelectedTerm = SchoolTerms?.FirstOrDefault(e => e.Id == payrollUpdateData.school_term);
                    SelectedBudget = Budgets?.FirstOrDefault(e => e.Id == payrollUpdateData.school_budget);
                    updated = true;

                    MessageBox.Show(result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An unexpected error occurred: " + ex.Message,
                    "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                payroll.IsBusy = false;
                payroll.IsVisible = true;

                _isInitialized = true;

                // After a successful update Payrolls has been rebuilt from new objects, so the row
                // is looked up again by id. If the saved row no longer passes the filters, item is
                // null and the details stay closed.
                var item = GetPayrollById(payroll.Id);

                if (updated && item is not null)
                {
                    // Not awaited, so the finally block ends while the edit loaders are still
                    // running.
                    ToggleDetails(item);
                }
            }
        }

        /// <summary>
        /// Asks the server to archive this payroll, syncs the result, rebuilds the page and applies
        /// the row's year, term and budget as filter selections. Unlike add, update and delete, it
        /// does not reload the budgets table.
        /// </summary>
        [RelayCommand]
        public async Task ArchiveData(PayrollModel payroll)
        {
            try
            {
                payroll.IsVisible = false;
                payroll.IsBusy = true;

                _isInitialized = false;

                string? apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();
                int id = payroll.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.",
                        "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // The request body names only the model. The payroll id is passed as a separate
                // argument.
                var requestData = new { model = "Payroll" };

                var result = await ApiDataArchiveHelper.ArchiveAndSyncAsync(
                    requestData,
                    "archive-data",
                    "school-payrolls",
                    apiKey,
                    (int)schoolId,
                    id,
                    _module
                );

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Payroll>(result.DataJson);

                    await InitializeAsync();

                    // Uses YearId, TermId and BudgetId from the row object passed in, which still
                    // holds them after the list is rebuilt.
                    SelectedYear = SchoolYears?.FirstOrDefault(e => e.Id == payroll.YearId);
                    SelectedTerm = SchoolTerms?.FirstOrDefault(e => e.Id == payroll.TermId);
                    SelectedBudget = Budgets?.FirstOrDefault(e => e.Id == payroll.BudgetId);

                    MessageBox.Show(result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An unexpected error occurred: " + ex.Message,
                    "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                payroll.IsBusy = false;
                payroll.IsVisible = true;

                _isInitialized = true;
            }
        }

        /// <summary>
        /// Mirror of ArchiveData that calls the recovery helper with "recover-data" to bring an
        /// archived payroll back.
        /// </summary>
        [RelayCommand]
        public async Task UnarchiveData(PayrollModel payroll)
        {
            try
            {
                payroll.IsVisible = false;
                payroll.IsBusy = true;

                _isInitialized = false;

                string? apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();
                int id = payroll.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.",
                        "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                var requestData = new { model = "Payroll" };

                var result = await ApiDataRecoveryHelper.UnarchiveAndSyncAsync(
                    requestData,
                    "recover-data",
                    "school-payrolls",
                    apiKey,
                    (int)schoolId,
                    id,
                    _module
                );

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Payroll>(result.DataJson);

                    await InitializeAsync();

                    SelectedYear = SchoolYears?.FirstOrDefault(e => e.Id == payroll.YearId);
                    SelectedTerm = SchoolTerms?.FirstOrDefault(e => e.Id == payroll.TermId);
                    SelectedBudget = Budgets?.FirstOrDefault(e => e.Id == payroll.BudgetId);

                    MessageBox.Show(result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An unexpected error occurred: " + ex.Message,
                    "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                payroll.IsBusy = false;
                payroll.IsVisible = true;

                _isInitialized = true;
            }
        }

        /// <summary>
        /// Asks for confirmation first, then deletes on the server, syncs, reloads budgets and
        /// rebuilds the page. Any answer other than Yes returns early, and the finally block still
        /// restores the row's flags and _isInitialized.
        /// </summary>
        [RelayCommand]
        public async Task DeleteData(PayrollModel payroll)
        {
            try
            {
                payroll.IsVisible = false;
                payroll.IsBusy = true;

                _isInitialized = false;

                // The confirmation comes before the credentials are fetched, so nothing is
                // requested if the user declines.
                MessageBoxResult messageBoxResult = MessageBox.Show(
                    "This action will permanently delete the record and any records connected to it so as to safeguard the integrity of the database.\n\n" +
                    "It's safer to archive the record if it's linked to other data you may still need.\n\n" +
                    "Are you sure you want to permanently delete this record?",
                    "Warning!", MessageBoxButton.YesNo, MessageBoxImage.Warning);

                if (messageBoxResult != MessageBoxResult.Yes)
                {
                    return;
                }

                string? apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();
                int id = payroll.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.",
                        "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                var requestData = new { model = "Payroll" };

                var result = await ApiDataDeletionHelper.DeleteAndSyncAsync(
                    requestData,
                    "delete-data",
                    "school-payrolls",
                    apiKey,
                    (int)schoolId,
                    id,
                    _module
                );

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Payroll>(result.DataJson);

                    await RefetchData.ReloadTableAsync<SchoolBudget>("school-budgets");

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
                MessageBox.Show("An unexpected error occurred: " + ex.Message,
                    "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                payroll.IsBusy = false;
                payroll.IsVisible = true;

                _isInitialized = true;
            }
        }

        /// <summary>
        /// A change of the add-form year refilters both the add-form terms and budgets. The hook is
        /// skipped while _isInitialized is false. The returned tasks are not awaited, so the two
        /// debounced loads run side by side.
        /// </summary>
        partial void OnAddYearChanged(SchoolYearModel value)
        {
            if (_isInitialized)
            {
                LoadAddYearTermsAsync();
                LoadAddYearBudgetAsync();
            }
        }

        /// <summary>
        /// A change of the filter-bar year starts three loads: payrolls, terms and budgets. The
        /// term and budget loads later reset their selections to placeholders, and those changes
        /// restart the payroll load, cancelling any run still waiting.
        /// </summary>
        partial void OnSelectedYearChanged(SchoolYearModel value)
        {
            if (_isInitialized)
            {
                LoadPayrollsAsync();
                LoadSelectedYearTermsAsync();
                LoadSelectedYearBudgetAsync();
            }
        }

        partial void OnSelectedTermChanged(SchoolTermModel value)
        {
            if (_isInitialized)
            {
                LoadPayrollsAsync();
            }
        }

        /// <summary>
        /// Unlike the other hooks, this one ignores _isInitialized, so the station list follows
        /// AddEmployee during setup too.
        /// </summary>
        partial void OnAddEmployeeChanged(EmployeeModel value)
        {
            LoadEmployeeStationsAsync(value);
        }

        /// <summary>
        /// Department, position, budget, the archive switch and the search text each restart the
        /// debounced payroll load through the same shared token.
        /// </summary>
        partial void OnSelectedDepartmentChanged(DepartmentModel value)
        {
            if (_isInitialized)
            {
                LoadPayrollsAsync();
            }
        }

        partial void OnSelectedPositionChanged(PositionModel value)
        {
            if (_isInitialized)
            {
                LoadPayrollsAsync();
            }
        }

        partial void OnSelectedBudgetChanged(BudgetModel value)
        {
            if (_isInitialized)
            {
                LoadPayrollsAsync();
            }
        }

        partial void OnIncludeArchivedChanged(bool value)
        {
            if (_isInitialized)
            {
                LoadPayrollsAsync();
            }
        }

        /// <summary>
        /// Each keystroke cancels the reload still waiting, so filtering runs once typing pauses
        /// for 300 ms.
        /// </summary>
        partial void OnSearchTextChanged(string? value)
        {
            if (_isInitialized)
            {
                LoadPayrollsAsync();
            }
        }
    }
}
