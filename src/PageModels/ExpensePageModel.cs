/*
 * Backs the expense page. It builds year, term and budget pick lists from AppCache and filters the
 * cached expenses by those picks, the archive flag, date text and search text. It also sends add,
 * update, archive, recover and delete requests through the API helpers. InitializeAsync fills the
 * lists, picks the default selections and then runs one expense load; after that, the generated
 * change hooks rerun the loads only while _isInitialized is true. Each loader is debounced by its
 * own CancellationTokenSource, so a newer call cancels the pending one. Each write command clears
 * _isInitialized, on success syncs the returned JSON to the local store and rebuilds through
 * InitializeAsync, and restores the flag in finally.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SchoolUI.Data.Entities;
using SchoolUI.Models;
using SchoolUI.Pages;
using SchoolUI.Utilities;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace SchoolUI.PageModels;

public partial class ExpensePageModel : ObservableObject
{
    /// <summary>
    /// Module label passed as the module argument to every API helper call below: save, update,
    /// archive, recover and delete.
    /// </summary>
    public string _module = "Expense Module";

    /// <summary>
    /// AddData sets IsVisible false and IsBusy true for the length of the request, and its finally
    /// block swaps them back.
    /// </summary>
    [ObservableProperty] private bool isVisible = true;
    /// <summary>
    /// Starts true. LoadExpenseAsync and LoadAddYearTermsAsync set it false while filtering and
    /// true afterwards, so it is always the inverse of IsFilterBusy at those points.
    /// </summary>
    [ObservableProperty] private bool isScreenBusy = true;
    /// <summary>
    /// Label and colour of the add form's image button. AddRecieptImageAsync turns it green on a
    /// pick, and AddData resets it to gray after a successful save.
    /// </summary>
    [ObservableProperty] private string recieptImageButtonText = "Select Image";
    [ObservableProperty] private Color recieptImageButtonColor = Colors.Gray;
    /// <summary>
    /// Refresh hides the refresh button while IsRefreshBusy is shown, and restores both when it
    /// finishes.
    /// </summary>
    [ObservableProperty] private bool isRefreshVisible = true;

    /// <summary>
    /// Year list with a "Select" placeholder (Id -1) at index 0. SelectedYear and AddYear both pick
    /// from it.
    /// </summary>
    [ObservableProperty] private ObservableCollection<SchoolYearModel>? schoolYears;
    [ObservableProperty] private SchoolYearModel? addYear;
    [ObservableProperty] private SchoolYearModel? selectedYear;
    /// <summary>
    /// AllSchoolTerms and AllBudgets hold every cached term and budget plus the placeholder. The
    /// year loaders filter from them into SchoolTerms/Budgets (list filter, keyed by SelectedYear)
    /// and into SchoolTermsTwo/BudgetsTwo (add form, keyed by AddYear).
    /// </summary>
    [ObservableProperty] private ObservableCollection<SchoolTermModel>? allSchoolTerms;
    [ObservableProperty] private ObservableCollection<SchoolTermModel>? schoolTerms;
    [ObservableProperty] private ObservableCollection<SchoolTermModel>? schoolTermsTwo;
    [ObservableProperty] private SchoolTermModel? addTerm;
    [ObservableProperty] private SchoolTermModel? selectedTerm;
    [ObservableProperty] private ObservableCollection<BudgetModel>? allBudgets;
    [ObservableProperty] private ObservableCollection<BudgetModel>? budgets;
    [ObservableProperty] private ObservableCollection<BudgetModel>? budgetsTwo;
    [ObservableProperty] private BudgetModel? selectedBudget;
    [ObservableProperty] private BudgetModel? addBudget;
    [ObservableProperty] private ObservableCollection<ExpenseModel>? expenses;
    /// <summary>
    /// Filter input read by LoadExpenseAsync. Changing IncludeArchived, SearchText or SelectedDate
    /// reruns the load through the change hooks.
    /// </summary>
    [ObservableProperty] private bool includeArchived;
    [ObservableProperty] private bool isFormVisible;
    [ObservableProperty] private string? message;
    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private bool isFilterBusy;
    /// <summary>
    /// Gate for the change hooks and for InitializeAsync. While it is false, property assignments
    /// start no filter loads and InitializeAsync rebuilds the lists. Once it is true,
    /// InitializeAsync skips the rebuild.
    /// </summary>
    private bool _isInitialized = false;
    /// <summary>
    /// Add form amounts are kept as text and parsed with decimal.TryParse in AddData.
    /// </summary>
    [ObservableProperty] private string expenseTotal = string.Empty;
    [ObservableProperty] private string expensePaid = string.Empty;
    [ObservableProperty] private string expenseDetails = string.Empty;
    [ObservableProperty] private string searchText = string.Empty;
    /// <summary>
    /// Free text matched as a substring of each expense's DateIncurred text; it is never parsed as
    /// a date.
    /// </summary>
    [ObservableProperty] private string? selectedDate;
    /// <summary>
    /// Add form date, sent as M/d/yyyy in the invariant culture.
    /// </summary>
    [ObservableProperty] private DateTime? addDate;
    /// <summary>
    /// Base64 text from ImageHelper. AddData refuses to save while it is blank.
    /// </summary>
    [ObservableProperty] private string? recieptImage;
    [ObservableProperty] private bool isRefreshBusy;
    [ObservableProperty] private DateTime expenseCreate;
    [ObservableProperty] private DateTime expenseUpdate;
    [ObservableProperty] private string? expenseImage;
    [ObservableProperty] private bool isDetailsVisible;
    [ObservableProperty] private ExpenseModel? selectedDetailExpense;

    /// <summary>
    /// One token source per debounced loader. A new call cancels only the pending run of the same
    /// loader and leaves the other loaders running.
    /// </summary>
    private CancellationTokenSource? _ayrstFilterCts;
    private CancellationTokenSource? _syrstFilterCts;
    private CancellationTokenSource? _bgtFilterCts;
    private CancellationTokenSource? _bgtsFilterCts;
    private CancellationTokenSource? _expensesFilterCts;

    /// <summary>
    /// Forces a full reload. Clearing _isInitialized makes InitializeAsync rebuild the pick lists
    /// instead of returning early. Clearing AppCache.IsInitialized before
    /// CacheInitializer.InitializeAsync lets the cache reload. The refresh button stays hidden and
    /// the spinner shown until both awaits finish.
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

    /// <summary>
    /// Rebuilds the page state from AppCache. The cache is reset and reloaded on every call, but
    /// the lists are built only when _isInitialized is false, so callers that want fresh lists
    /// clear it first. Selections are assigned while the flag is still false, so their change hooks
    /// do nothing; one LoadExpenseAsync at the end then applies them all.
    /// </summary>
    public async Task InitializeAsync()
    {
        AppCache.IsInitialized = false;
        await CacheInitializer.InitializeAsync();
        // Runs on every call, including calls that then return early. A rebuilding call therefore
        // takes at least 1.5 seconds plus the 300 ms debounce inside LoadExpenseAsync.
        await Task.Delay(1500);

        if (_isInitialized)
            return;

        var years = AppCache.Years
            .Select(e => new SchoolYearModel(e))
            .ToList();

        // Placeholder row with Id -1. The filters treat -1 as "no filter", and the write commands
        // reject it because they require Id > 0.
        var defaultYear = new SchoolYearModel(new SchoolYear
        {
            Id = -1,
            YearName = "Select"
        });
        years.Insert(0, defaultYear);
        SchoolYears = new ObservableCollection<SchoolYearModel>(years);

        // Prefers the year whose IsCurrent is "Yes" in any letter case, then the first real year.
        // The result is null when the cache has no years, which leaves the year filter off.
        var selectedYear = SchoolYears.FirstOrDefault(y => string.Equals(y.IsCurrent, "Yes", StringComparison.OrdinalIgnoreCase))
            ?? SchoolYears.FirstOrDefault(x => x.Id != -1);

        SelectedYear = selectedYear;
        AddYear = selectedYear;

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

        // Both term lists start unfiltered. They are narrowed only when a year selection changes
        // after initialization.
        SchoolTerms = new ObservableCollection<SchoolTermModel>(AllSchoolTerms);
        SchoolTermsTwo = new ObservableCollection<SchoolTermModel>(AllSchoolTerms);

        // Uses the same current-then-first rule as the year, but over all terms. The chosen term
        // can therefore belong to a different year than SelectedYear.
        var selectedTerm = SchoolTerms.FirstOrDefault(y => string.Equals(y.IsCurrent, "Yes", StringComparison.OrdinalIgnoreCase))
            ?? SchoolTerms.FirstOrDefault(x => x.Id != -1);

        SelectedTerm = selectedTerm;
        AddTerm = selectedTerm;

        var budgets = AppCache.Budgets
            .Select(e => new BudgetModel(e))
            .ToList();

        var defaultBgt = new BudgetModel(new SchoolBudget
        {
            Id = -1,
            BudgetDescription = "Select"
        });
        budgets.Insert(0, defaultBgt);

        AllBudgets = new ObservableCollection<BudgetModel>(budgets);

        Budgets = new ObservableCollection<BudgetModel>(AllBudgets);
        BudgetsTwo = new ObservableCollection<BudgetModel>(AllBudgets);

        // Budgets start on the placeholder, so the first expense load does not filter by budget.
        // The add form shows "Select" until a real budget is picked.
        SelectedBudget = defaultBgt;
        AddBudget = defaultBgt;

        // The flag is set before the load so that later selection changes reach the hooks.
        // LoadExpenseAsync is awaited, so Expenses is current when this returns, unless a newer
        // load cancelled this one.
        _isInitialized = true;
        await LoadExpenseAsync();
    }

    /// <summary>
    /// Debounced refilter of the add form's terms by AddYear. Each call cancels the previous
    /// pending one. The 300 ms delay throws OperationCanceledException if another call arrives
    /// first, and that exception is swallowed, so only the last call of a quick burst changes
    /// SchoolTermsTwo.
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

            // A null Id or -1 keeps every term. With AddYear.Id = 3, only terms whose YearId is 3
            // remain, and the placeholder stays only if its YearId passes the same test.
            var selectedYearId = AddYear?.Id;

            var list = (AllSchoolTerms ?? Enumerable.Empty<SchoolTermModel>())
                        .Where(b =>
                            (!selectedYearId.HasValue || selectedYearId.Value == -1 || b.YearId == selectedYearId.Value)
                        )
                        .ToList();

            token.ThrowIfCancellationRequested();

            SchoolTermsTwo = new ObservableCollection<SchoolTermModel>(list);
            // Resets the add form term to the first filtered entry. When the year has no terms
            // this is null, and AddData's Id > 0 check then rejects the form.
            AddTerm = SchoolTermsTwo.FirstOrDefault();

            IsFilterBusy = false;
            IsScreenBusy = true;
        }
        catch (OperationCanceledException)
        {

        }
    }
    /// <summary>
    /// Same debounce and year test as LoadAddYearTermsAsync, but driven by SelectedYear and writing
    /// the list filter's SchoolTerms. Replacing SelectedTerm here fires OnSelectedTermChanged,
    /// which queues another expense load.
    /// </summary>
    private async Task LoadSelectedYearTermsAsync()
    {
        _syrstFilterCts?.Cancel();
        _syrstFilterCts = new CancellationTokenSource();

        var token = _syrstFilterCts.Token;

        try
        {
            await Task.Delay(300, token);
            var selectedYearId = SelectedYear?.Id;

            var list = (AllSchoolTerms ?? Enumerable.Empty<SchoolTermModel>())
                        .Where(b =>
                            (!selectedYearId.HasValue || selectedYearId.Value == -1 || b.YearId == selectedYearId.Value)
                        )
                        .ToList();

            token.ThrowIfCancellationRequested();

            SchoolTerms = new ObservableCollection<SchoolTermModel>(list);
            SelectedTerm = SchoolTerms.FirstOrDefault();
        }
        catch (OperationCanceledException)
        {

        }
    }
    /// <summary>
    /// Budget counterpart of LoadSelectedYearTermsAsync. It filters AllBudgets by SelectedYear into
    /// Budgets and selects the first entry, which in turn reruns the expense load through
    /// OnSelectedBudgetChanged.
    /// </summary>
    private async Task LoadSelectedYearBudgetAsync()
    {
        _bgtFilterCts?.Cancel();
        _bgtFilterCts = new CancellationTokenSource();

        var token = _bgtFilterCts.Token;

        try
        {
            await Task.Delay(300, token);
            var selectedYearId = SelectedYear?.Id;

            var list = (AllBudgets ?? Enumerable.Empty<BudgetModel>())
                        .Where(b =>
                            (!selectedYearId.HasValue || selectedYearId.Value == -1 || b.YearId == selectedYearId.Value)
                        )
                        .ToList();

            token.ThrowIfCancellationRequested();

            Budgets = new ObservableCollection<BudgetModel>(list);
            SelectedBudget = Budgets?.FirstOrDefault();
        }
        catch (OperationCanceledException)
        {

        }
    }
    /// <summary>
    /// Filters AllBudgets by AddYear into BudgetsTwo for the add form. It has its own token source,
    /// so it never cancels the list-side budget filter.
    /// </summary>
    private async Task LoadAddYearBudgetAsync()
    {
        _bgtsFilterCts?.Cancel();
        _bgtsFilterCts = new CancellationTokenSource();

        var token = _bgtsFilterCts.Token;

        try
        {
            await Task.Delay(300, token);
            var selectedYearId = AddYear?.Id;

            var list = (AllBudgets ?? Enumerable.Empty<BudgetModel>())
                        .Where(b =>
                            (!selectedYearId.HasValue || selectedYearId.Value == -1 || b.YearId == selectedYearId.Value)
                        )
                        .ToList();

            token.ThrowIfCancellationRequested();

            BudgetsTwo = new ObservableCollection<BudgetModel>(list);
            AddBudget = BudgetsTwo?.FirstOrDefault();
        }
        catch (OperationCanceledException)
        {

        }
    }
    /// <summary>
    /// Applies every filter to the cached expenses and replaces Expenses with new ExpenseModel
    /// wrappers. The inputs are read after the 300 ms debounce, so a burst of changes is applied
    /// once, with the latest values.
    /// </summary>
    private async Task LoadExpenseAsync()
    {
        _expensesFilterCts?.Cancel();
        _expensesFilterCts = new CancellationTokenSource();

        var token = _expensesFilterCts.Token;

        try
        {
            await Task.Delay(300, token);
            IsScreenBusy = false;
            IsFilterBusy = true;

            // Year matches by trimmed name against each expense's YearName, while term and budget
            // match by Id. An empty name or "Select" turns the year test off.
            var selectedYearName = SelectedYear?.Name?.Trim();
            var selectedTermId = SelectedTerm?.Id;
            var selectedBudgetId = SelectedBudget?.Id;
            var selectedDateString = SelectedDate;
            var searchTextChar = SearchText?.Trim().ToLower();

            var all = AppCache.Expenses;

            token.ThrowIfCancellationRequested();

            // An expense passes only when all six tests hold. Archived rows (IsArchived equal to
            // "yes" in any letter case) are dropped unless IncludeArchived is set, and a null
            // IsArchived counts as not archived. Date and search are substring tests. For example,
            // a search of "Fuel " becomes "fuel" and matches details such as "Diesel FUEL top-up",
            // while a null ExpenseDetails never matches a non-empty search.
            var list = all
                .Where(b =>
                    (IncludeArchived || b.IsArchived?.ToLower() != "yes") &&
                    (string.IsNullOrEmpty(selectedYearName) || selectedYearName == "Select" || b.YearName == selectedYearName) &&
                    (!selectedTermId.HasValue || selectedTermId.Value == -1 || b.AcademicTermId == selectedTermId.Value) &&
                    (!selectedBudgetId.HasValue || selectedBudgetId.Value == -1 || b.BudgetId == selectedBudgetId.Value) &&
                    (string.IsNullOrWhiteSpace(selectedDateString) || b.DateIncurred?.Contains(selectedDateString.Trim()) == true) &&
                    (string.IsNullOrWhiteSpace(searchTextChar) || (b.ExpenseDetails?.ToLower().Contains(searchTextChar) == true))
                )
                .Select(a => new ExpenseModel(a))
                .ToList();

            token.ThrowIfCancellationRequested();

            Expenses = new ObservableCollection<ExpenseModel>(list);
            IsFilterBusy = false;
            IsScreenBusy = true;
        }
        catch (OperationCanceledException)
        {

        }
    }

    /// <summary>
    /// Validates the add form, posts a new expense and rebuilds the page on success. _isInitialized
    /// is cleared first so that the later InitializeAsync rebuilds the lists. Every exit, including
    /// a failed validation, goes through finally, which restores the flag and closes the form.
    /// </summary>
    [RelayCommand]
    public async Task AddData()
    {
        try
        {
            IsVisible = false;
            IsBusy = true;
            _isInitialized = false;

            // Year, term and budget must have Id > 0, so a null pick or the -1 placeholder fails
            // here.
            if (string.IsNullOrWhiteSpace(ExpenseTotal) || string.IsNullOrWhiteSpace(ExpensePaid) ||
                string.IsNullOrWhiteSpace(ExpenseDetails) || AddDate is null ||
                !(AddYear?.Id > 0) || !(AddTerm?.Id > 0) || !(AddBudget?.Id > 0) || string.IsNullOrWhiteSpace(RecieptImage))
            {
                MessageBox.Show("All fields are required and must be valid.",
                                "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // decimal.TryParse uses the current culture. Both amounts must be above zero, so "0"
            // or "-5" fails, and the paid amount is not compared with the total.
            if (!decimal.TryParse(ExpenseTotal, out var totalPayment) || totalPayment <= 0 ||
                !decimal.TryParse(ExpensePaid, out var amountPaid) || amountPaid <= 0)
            {
                MessageBox.Show("Expense Total and Amount Paid must be positive numbers.",
                                "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();

            // "schoolId is not > 0" is true for null, zero and negative values, so schoolId.Value
            // below never reads a null.
            if (string.IsNullOrWhiteSpace(apiKey) || schoolId is not > 0)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            int sch = schoolId.Value;
            int year = AddYear!.Id;
            int term = AddTerm!.Id;
            int budget = AddBudget!.Id;
            decimal totalcost = totalPayment;
            decimal totalpaid = amountPaid;
            string? description = ExpenseDetails;
            DateTime? incurred = AddDate;
            string? receiptImg = RecieptImage;

            // The date goes out as M/d/yyyy in the invariant culture, the same format
            // ToggleDetails parses back into the edit field.
            var result = await ApiDataSaveHelper.SaveAndSyncAsync(
                new
                {
                    school = sch,
                    school_year = year,
                    school_term = term,
                    school_budget = budget,
                    expense_total = totalcost,
                    amount_paid = totalpaid,
                    description = description ?? null,
                    date_incurred = incurred?.ToString("M/d/yyyy", CultureInfo.InvariantCulture) ?? null,
                    reciept_image = receiptImg ?? null
                },
                endpoint: "school-expenses",
                apiKey: apiKey,
                schoolId: schoolId ?? 0,
                module: _module
            );

            // Needs both the success flag and returned JSON. The JSON is written to the local
            // store before the page is rebuilt from the cache.
            if (result.Success && result.DataJson != null)
            {
                await LocalDbSyncHelper.SyncToLocalDbAsync<Expense>(result.DataJson);
                // AddDate is not cleared here. InitializeAsync below resets the year, term and
                // budget picks to its defaults.
                ExpenseTotal = string.Empty;
                ExpensePaid = string.Empty;
                ExpenseDetails = string.Empty;
                RecieptImage = null;
                RecieptImageButtonText = "Select Image";
                RecieptImageButtonColor = Colors.Gray;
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
            MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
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
    /// Opens the details panel for one expense and seeds its Edit* fields from the stored values,
    /// so edits stay on the model until UpdateData sends them. The year is looked up in
    /// SchoolYears, but the term and budget are looked up in SchoolTerms and Budgets, which
    /// SelectedYear narrows. A term or budget outside the current year filter therefore leaves
    /// EditTerm or EditBudget null, and UpdateData rejects the form until one is picked.
    /// </summary>
    [RelayCommand]
    private void ToggleDetails(ExpenseModel expense)
    {
        if (Expenses == null)
            return;

        SelectedDetailExpense = expense;

        expense.EditExpenseTotal = expense.ExpenseTotal;
        expense.EditExpensePaid = expense.ExpensePaid;
        expense.EditExpenseDetails = expense.ExpenseDetails;
        // "M/d/yyyy", as add and update store it, parses. Any other stored text puts
        // today's date in the edit field.
        expense.EditDateIncurred = DateTime.TryParseExact(
            expense.DateIncurred,
            "M/d/yyyy",
            CultureInfo.InvariantCulture,
            DateTimeStyles.None,
            out var dt) ? dt : (DateTime?)DateTime.Today;

        int? yearId = expense.YearId;
        int? termId = expense.TermId;
        int? budgetId = expense.BudgetId;

        expense.EditYear = SchoolYears?
            .FirstOrDefault(y => y.Id == yearId);

        expense.EditTerm = SchoolTerms?
            .FirstOrDefault(t => t.Id == termId);

        expense.EditBudget = Budgets?
            .FirstOrDefault(b => b.Id == budgetId);

        IsDetailsVisible = true;
    }

    /// <summary>
    /// Switches a row between the expanded "auto" height and the collapsed "46". Any other value
    /// becomes "auto".
    /// </summary>
    [RelayCommand]
    private void ToggleHeight(ExpenseModel cls)
    {
        cls.Height = cls.Height == "auto" ? "46" : "auto";
    }

    /// <summary>
    /// Hides the panel and drops the reference, so a later ToggleDetails always reseeds the Edit*
    /// fields.
    /// </summary>
    [RelayCommand]
    private void CloseDetails()
    {
        IsDetailsVisible = false;
        SelectedDetailExpense = null;
    }

    [RelayCommand]
    private void ToggleFormVisibility()
    {
        IsFormVisible = !IsFormVisible;
    }

    /// <summary>
    /// Picks a replacement receipt for an expense being edited. The button is reset to gray first.
    /// A blank result from the picker clears EditRecieptImage, and UpdateData then sends no
    /// reciept_image key at all.
    /// </summary>
    [RelayCommand]
    private async Task UpdateRecieptImage(ExpenseModel expense)
    {
        expense.EditRecieptImageButtonText = "Select Image";
        expense.EditRecieptImageButtonColor = Colors.Gray;

        var base64Image = await ImageHelper.PickAndConvertToBase64Async();
        if (!string.IsNullOrWhiteSpace(base64Image))
        {
            expense.EditRecieptImageButtonText = "New Image Selected";
            expense.EditRecieptImageButtonColor = Colors.Green;
            expense.EditRecieptImage = base64Image;
        }
        else
        {
            expense.EditRecieptImageButtonText = "Select Image";
            expense.EditRecieptImageButtonColor = Colors.Gray;
            expense.EditRecieptImage = null;
        }

    }
    /// <summary>
    /// Same pick flow for the add form. An empty pick leaves RecieptImage null, which fails
    /// AddData's validation.
    /// </summary>
    [RelayCommand]
    private async Task AddRecieptImageAsync()
    {
        RecieptImageButtonText = "Select Image";
        RecieptImageButtonColor = Colors.Gray;

        var base64Image = await ImageHelper.PickAndConvertToBase64Async();
        if (!string.IsNullOrWhiteSpace(base64Image))
        {
            RecieptImageButtonText = "Reciept Image Selected";
            RecieptImageButtonColor = Colors.Green;
            RecieptImage = base64Image;
        }
        else
        {
            RecieptImageButtonText = "Select Image";
            RecieptImageButtonColor = Colors.Gray;
            RecieptImage = null;
        }
    }
    /// <summary>
    /// Looks up by Id in the current Expenses, which may hold new model instances after a reload.
    /// Returns null when the row is filtered out or Expenses is null.
    /// </summary>
    private ExpenseModel? GetExpensesById(int expenseId) =>
    Expenses?.FirstOrDefault(b => b.Id == expenseId);

    /// <summary>
    /// Sends the Edit* values of one expense as an update. Validation matches AddData, except that
    /// an image is optional here.
    /// </summary>
    [RelayCommand]
    public async Task UpdateData(ExpenseModel expense)
    {
        try
        {
            expense.IsVisible = false;
            expense.IsBusy = true;
            _isInitialized = false;

            if (string.IsNullOrWhiteSpace(expense.EditExpenseTotal) ||
                string.IsNullOrWhiteSpace(expense.EditExpensePaid) ||
                string.IsNullOrWhiteSpace(expense.EditExpenseDetails) ||
                expense.EditDateIncurred is null ||
                !(expense.EditYear?.Id > 0) ||
                !(expense.EditTerm?.Id > 0) ||
                !(expense.EditBudget?.Id > 0))
            {
                MessageBox.Show("All fields are required and must be valid.",
                                "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (!decimal.TryParse(expense.EditExpenseTotal, out var totalPayment) || totalPayment <= 0 ||
                !decimal.TryParse(expense.EditExpensePaid, out var amountPaid) || amountPaid <= 0)
            {
                MessageBox.Show("Expense Total and Amount Paid must be positive numbers.",
                                "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();
            int expenseId = expense.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId is not > 0)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // ExpandoObject lets reciept_image be added only when a new image was picked. Because
            // the payload is dynamic, the helper call below is bound at run time and result is
            // dynamic too.
            dynamic payloadData = new ExpandoObject();
            payloadData.school = schoolId.Value;
            payloadData.school_year = expense.EditYear!.Id;
            payloadData.school_term = expense.EditTerm!.Id;
            payloadData.school_budget = expense.EditBudget!.Id;
            payloadData.expense_total = totalPayment;
            payloadData.amount_paid = amountPaid;
            payloadData.description = expense.EditExpenseDetails;
            payloadData.date_incurred = expense.EditDateIncurred?.ToString("M/d/yyyy", CultureInfo.InvariantCulture);

            if (!string.IsNullOrWhiteSpace(expense.EditRecieptImage))
            {
                payloadData.reciept_image = expense.EditRecieptImage;
            }

            var result = await ApiDataUpdateHelper.UpdateAndSyncAsync(
            payloadData,
            "school-expenses",
            apiKey,
            schoolId.Value,
            expenseId,
            _module
            );


            if (result.Success && result.DataJson != null)
            {
                await LocalDbSyncHelper.SyncToLocalDbAsync<Expense>(result.DataJson);
                await RefetchData.ReloadTableAsync<SchoolBudget>("school-budgets");
                // InitializeAsync runs with _isInitialized still false, rebuilds everything and
                // then sets the flag true. Each selection assigned below then fires its change
                // hook and queues LoadExpenseAsync, and the token source keeps only the last of
                // these loads. Setting SelectedYear also queues the term and budget refilters,
                // which 300 ms later replace SchoolTerms and Budgets and select their first
                // entries.
                await InitializeAsync();
                SelectedYear = this.SchoolYears?.FirstOrDefault(e => e.Id == payloadData.school_year);
                SelectedTerm = this.SchoolTerms?.FirstOrDefault(e => e.Id == payloadData.school_term);
                SelectedBudget = this.Budgets?.FirstOrDefault(e => e.Id == payloadData.school_budget);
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
            // Restores the row and the flag, then reopens details on the matching row from the
            // reloaded list, because the reload builds new ExpenseModel instances. When the match
            // is the same instance, or the row is no longer listed, the panel is left as it is.
            expense.IsBusy = false;
            expense.IsVisible = true;
            _isInitialized = true;
            var expensed = GetExpensesById(expense.Id);

            if (expensed != null && !ReferenceEquals(expensed, expense))
            {
                ToggleDetails(expensed);
            }
        }
    }

    /// <summary>
    /// Archives one expense through the archive-data endpoint for school-expenses, then rebuilds
    /// and returns the filters to the expense's own year, term and budget. Unlike add, update and
    /// delete, this does not refetch the budget table.
    /// </summary>
    [RelayCommand]
    public async Task ArchiveData(ExpenseModel expense)
    {
        try
        {
            expense.IsVisible = false;
            expense.IsBusy = true;
            _isInitialized = false;

            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();
            int expenseId = expense.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId is not > 0)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            var result = await ApiDataArchiveHelper.ArchiveAndSyncAsync(
            new { expense = "Expense" },
            "archive-data",
            "school-expenses",
            apiKey,
            schoolId.Value,
            expenseId,
            _module
            );


            if (result.Success && result.DataJson != null)
            {
                await LocalDbSyncHelper.SyncToLocalDbAsync<Expense>(result.DataJson);
                await InitializeAsync();
                // These run after InitializeAsync has set _isInitialized, so each assignment
                // queues a debounced expense load and the year change also refilters terms and
                // budgets.
                SelectedYear = this.SchoolYears?.FirstOrDefault(e => e.Id == expense.YearId);
                SelectedTerm = this.SchoolTerms?.FirstOrDefault(e => e.Id == expense.TermId);
                SelectedBudget = this.Budgets?.FirstOrDefault(e => e.Id == expense.BudgetId);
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
            expense.IsBusy = false;
            expense.IsVisible = true;
            _isInitialized = true;
        }
    }

    /// <summary>
    /// Mirror of ArchiveData that uses the recover-data endpoint. The restored selections make the
    /// recovered row's year, term and budget the active filters.
    /// </summary>
    [RelayCommand]
    public async Task UnarchiveData(ExpenseModel expense)
    {
        try
        {
            expense.IsVisible = false;
            expense.IsBusy = true;
            _isInitialized = false;

            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();
            int expenseId = expense.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId is not > 0)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            var result = await ApiDataRecoveryHelper.UnarchiveAndSyncAsync(
            new { expense = "Expense" },
            "recover-data",
            "school-expenses",
            apiKey,
            schoolId.Value,
            expenseId,
            _module
            );


            if (result.Success && result.DataJson != null)
            {
                await LocalDbSyncHelper.SyncToLocalDbAsync<Expense>(result.DataJson);
                await InitializeAsync();
                SelectedYear = this.SchoolYears?.FirstOrDefault(e => e.Id == expense.YearId);
                SelectedTerm = this.SchoolTerms?.FirstOrDefault(e => e.Id == expense.TermId);
                SelectedBudget = this.Budgets?.FirstOrDefault(e => e.Id == expense.BudgetId);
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
            expense.IsBusy = false;
            expense.IsVisible = true;
            _isInitialized = true;
        }
    }

    /// <summary>
    /// Hides the row before the confirmation dialog because IsVisible is cleared first. Answering
    /// No returns early, but finally still restores the row and the flag.
    /// </summary>
    [RelayCommand]
    public async Task DeleteData(ExpenseModel expense)
    {
        try
        {
            expense.IsVisible = false;
            expense.IsBusy = true;
            _isInitialized = false;

            var deletionConfirmation = MessageBox.Show(
                "This action will permanently delete the record and any records connected to it so as to safeguard the integrity of the database.\n\n" +
                "It's safer to archive the record if it's linked to other data you may still need.\n\n" +
                "Are you sure you want to permanently delete this record?",
                "Warning!",
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning
            );

            if (deletionConfirmation != MessageBoxResult.Yes)
                return;

            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();
            int expenseId = expense.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId is not > 0)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            var result = await ApiDataDeletionHelper.DeleteAndSyncAsync(
            new { expense = "Expense" },
            "delete-data",
            "school-expenses",
            apiKey,
            schoolId.Value,
            expenseId,
            _module
            );

            if (result.Success && result.DataJson != null)
            {
                await LocalDbSyncHelper.SyncToLocalDbAsync<Expense>(result.DataJson);
                await RefetchData.ReloadTableAsync<SchoolBudget>("school-budgets");
                await InitializeAsync();
                AppCache.IsInitialized = true;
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
            expense.IsBusy = false;
            expense.IsVisible = true;
            _isInitialized = true;
        }
    }

    /// <summary>
    /// Generated hooks run after the property changes. The _isInitialized guard keeps them silent
    /// while InitializeAsync and the write commands assign values in bulk. Each load is
    /// fire-and-forget, and the loaders' token sources collapse rapid changes into one run. The
    /// expense reload here filters by SelectedYear, not AddYear.
    /// </summary>
    partial void OnAddYearChanged(SchoolYearModel? value)
    {
        if (_isInitialized)
        {
            _ = LoadExpenseAsync();
            _ = LoadAddYearTermsAsync();
            _ = LoadAddYearBudgetAsync();
        }
    }
    /// <summary>
    /// A list-side year change refilters expenses, terms and budgets. The term and budget refilters
    /// then reselect their first entries, which fire their own hooks and restart the expense
    /// debounce.
    /// </summary>
    partial void OnSelectedYearChanged(SchoolYearModel? value)
    {
        if (_isInitialized)
        {
            _ = LoadExpenseAsync();
            _ = LoadSelectedYearTermsAsync();
            _ = LoadSelectedYearBudgetAsync();
        }
    }
    /// <summary>
    /// A term change alone only reloads expenses; the term lists are untouched.
    /// </summary>
    partial void OnSelectedTermChanged(SchoolTermModel? value)
    {
        if (_isInitialized)
        {
            _ = LoadExpenseAsync();
        }
    }
    partial void OnSelectedBudgetChanged(BudgetModel? value)
    {
        if (_isInitialized)
        {
            _ = LoadExpenseAsync();
        }
    }
    partial void OnIncludeArchivedChanged(bool value)
    {
        if (_isInitialized)
        {
            _ = LoadExpenseAsync();
        }
    }
    /// <summary>
    /// Each keystroke restarts the 300 ms debounce, so fast typing filters once, after the pause.
    /// </summary>
    partial void OnSearchTextChanged(string value)
    {
        if (_isInitialized)
        {
            _ = LoadExpenseAsync();
        }
    }
    /// <summary>
    /// The date text is matched as typed, trimmed, against DateIncurred; clearing it removes the
    /// date test.
    /// </summary>
    partial void OnSelectedDateChanged(string? value)
    {
        if (_isInitialized)
        {
            _ = LoadExpenseAsync();
        }
    }
}
