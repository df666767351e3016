/*
 * Page view model that lists school budgets, filters them by year, term and archive state, and
 * adds, edits, archives, restores and deletes them. InitializeAsync rebuilds AppCache through
 * CacheInitializer, fills the year and term lists (each headed by a "Select" placeholder with Id
 * -1), picks default selections and then filters AppCache.Budgets into Budgets. The
 * toolkit-generated change hooks re-run the filters only while _isInitialized is true, and each
 * filter cancels its previous run through its own CancellationTokenSource. Each write command
 * clears _isInitialized, calls an API helper with the stored API key and school id, syncs the
 * returned JSON into the local database, and then calls InitializeAsync, which rebuilds everything
 * only because the flag was cleared.
 */
using System.Collections.ObjectModel;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SchoolUI.Data.Entities;
using SchoolUI.Models;
using SchoolUI.Utilities;

namespace SchoolUI.PageModels;

public partial class BudgetPageModel : ObservableObject
{
    /// <summary>
    /// Passed as the module argument to every API helper call below.
    /// </summary>
    public string _module = "Budget Module";

    /// <summary>
    /// Years from AppCache, with the "Select" placeholder at index 0.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<SchoolYearModel>? schoolYears;

    /// <summary>
    /// Year chosen in the add form. A change reloads SchoolTermsTwo, not the budget list.
    /// </summary>
    [ObservableProperty]
    private SchoolYearModel? addYear;

    /// <summary>
    /// Year used to filter the budget list. A change reloads both Budgets and SchoolTerms.
    /// </summary>
    [ObservableProperty]
    private SchoolYearModel? selectedYear;

    /// <summary>
    /// Unfiltered master term list, including the placeholder. Both filtered term lists are copied
    /// from it and never modify it.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<SchoolTermModel>? allSchoolTerms;

    /// <summary>
    /// Terms for the filter bar, narrowed to SelectedYear by LoadSelectedYearTermsAsync.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<SchoolTermModel>? schoolTerms;

    /// <summary>
    /// Terms for the add form, narrowed to AddYear by LoadAddYearTermsAsync.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<SchoolTermModel>? schoolTermsTwo;

    [ObservableProperty]
    private SchoolTermModel? addTerm;

    [ObservableProperty]
    private SchoolTermModel? selectedTerm;

    /// <summary>
    /// Replaced with a new collection on every filter run rather than edited in place, so the item
    /// instances change after each reload.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<BudgetModel>? budgets;

    /// <summary>
    /// When true, archived budgets are kept in the list. A change re-runs the budget filter.
    /// </summary>
    [ObservableProperty]
    private bool includeArchived;

    [ObservableProperty]
    private BudgetModel? selectedDetailBudget;

    [ObservableProperty]
    private bool isFormVisible;

    /// <summary>
    /// Goes false when a filter starts and back to true when it finishes, so it moves opposite to
    /// IsFilterBusy.
    /// </summary>
    [ObservableProperty]
    private bool isScreenBusy = true;

    /// <summary>
    /// Hidden while AddData runs and shown again in its finally block.
    /// </summary>
    [ObservableProperty]
    private bool isVisible = true;

    [ObservableProperty]
    private string? message;

    [ObservableProperty]
    private bool isFilterBusy;

    /// <summary>
    /// Gate shared by every change hook and by InitializeAsync. When true, the hooks run filters
    /// and InitializeAsync returns early. When false, the hooks do nothing and InitializeAsync does
    /// a full rebuild.
    /// </summary>
    private bool _isInitialized;

    [ObservableProperty]
    private bool isRefreshVisible = true;

    [ObservableProperty]
    private bool isBusy;

    /// <summary>
    /// Raw text from the add form. AddData parses it with decimal.TryParse.
    /// </summary>
    [ObservableProperty]
    private string? budgetAmount;

    [ObservableProperty]
    private string? budgetDetails;

    [ObservableProperty]
    private bool isRefreshBusy;

    [ObservableProperty]
    private bool isDetailsVisible;

    /// <summary>
    /// One token source per filter, so each filter cancels only its own earlier run and never the
    /// others.
    /// </summary>
    private CancellationTokenSource? _ayrstFilterCts;
    private CancellationTokenSource? _syrstFilterCts;
    private CancellationTokenSource? _budgetsFilterCts;

    [RelayCommand]
    public async Task Refresh()
    {
        IsRefreshVisible = false;
        IsRefreshBusy = true;
        // Must be cleared, or InitializeAsync would return early and nothing would be reloaded.
        _isInitialized = false;
        // The cache is rebuilt here and again inside InitializeAsync, which also resets this flag.
        AppCache.IsInitialized = false;

        await CacheInitializer.InitializeAsync();     // Re-fetch and cache data
        await InitializeAsync(); // Re-initialize the view model

        IsRefreshVisible = true;
        IsRefreshBusy = false;
    }
    public async Task InitializeAsync()
    {
        // The cache is refetched on every call, including calls that then take the early return
        // below.
        AppCache.IsInitialized = false;
        await CacheInitializer.InitializeAsync();

        // Waits on every call before the gate is checked.
        await Task.Delay(1500);

        // Everything below rebuilds the lists, so a second call while initialized refreshes only
        // the cache.
        if (_isInitialized) return;

        // Load SchoolYears
        var years = AppCache.Years.Select(e => new SchoolYearModel(e)).ToList();

        // The placeholder Id of -1 means "no filter" to the filters, and AddData rejects it
        // because it checks Id <= 0.
        var dummyYear = new SchoolYearModel(new SchoolYear { Id = -1, YearName = "Select" });
        years.Insert(0, dummyYear);

        // If no year is marked "Yes" (case-insensitive), the first real year is used. If the cache
        // has no years, the default is null.
        SchoolYears = new ObservableCollection<SchoolYearModel>(years);

        // First try to find a "Current" year, otherwise fallback to first real year
        var defaultYear = SchoolYears.FirstOrDefault(y => string.Equals(y.IsCurrent, "Yes", StringComparison.OrdinalIgnoreCase))
                          ?? SchoolYears.FirstOrDefault(x => x.Id != -1);

        // Assign separately
        SelectedYear = defaultYear;
        // The same instance goes to both selectors. Because _isInitialized is still false here,
        // neither change hook fires.
        AddYear = defaultYear;

        // Load SchoolTerms
        var terms = AppCache.Terms.Select(e => new SchoolTermModel(e)).ToList();
        var dummyTerm = new SchoolTermModel(new SchoolTerm { Id = -1, Summary = "Select" });
        terms.Insert(0, dummyTerm);

        // Three separate collections, so narrowing the filter-bar list never changes the add-form
        // list.
        AllSchoolTerms = new ObservableCollection<SchoolTermModel>(terms);
            SchoolTerms = new ObservableCollection<SchoolTermModel>(AllSchoolTerms);
            SchoolTermsTwo = new ObservableCollection<SchoolTermModel>(AllSchoolTerms);
        // First try to find a "Current" term, otherwise fallback to first real term
        var defaultTerm = SchoolTerms.FirstOrDefault(y => string.Equals(y.IsCurrent, "Yes", StringComparison.OrdinalIgnoreCase))
                          ?? SchoolTerms.FirstOrDefault(x => x.Id != -1);

        // Assign separately
        SelectedTerm = defaultTerm;
        // As with years, a null default is possible when the cache has no terms.
        AddTerm = defaultTerm;

        // Set only after every selection above is assigned, so those assignments did not start
        // filters and budgets are loaded exactly once by the next line.
        _isInitialized = true;

        await LoadBudgetsAsync();
    }

    [RelayCommand]
    void ToggleHeight(BudgetModel cls)
    {
        // Any value other than "auto" becomes "auto". For example, "46" becomes "auto", "auto"
        // becomes "46", and null becomes "auto".
        cls.Height = cls.Height == "auto" ? "46" : "auto";
    }
    partial void OnAddYearChanged(SchoolYearModel? value)
    {
        // Fire-and-forget. Exceptions other than cancellation are not observed by this hook.
        if (_isInitialized)
            _ = LoadAddYearTermsAsync();
    }

    /// <summary>
    /// Debounced reload of the add-form terms. A second year change within 300 ms cancels the first
    /// call's Task.Delay, whose OperationCanceledException is swallowed below, so only the last
    /// change is applied.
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
            // Read after the delay, so the latest AddYear is used.
            var selectedYearId = AddYear?.Id;

            var allTerms = AllSchoolTerms ?? Enumerable.Empty<SchoolTermModel>();
            token.ThrowIfCancellationRequested();

            // A null or placeholder year keeps every term, including the placeholder. For example,
            // a year with Id 3 keeps only terms whose YearId is 3.
            var filteredTerms = allTerms
                .Where(b => !selectedYearId.HasValue || selectedYearId == -1 || b.YearId == selectedYearId)
                .ToList();

            token.ThrowIfCancellationRequested();

            SchoolTermsTwo = new ObservableCollection<SchoolTermModel>(filteredTerms);
            // Defaults to the first term left by the filter. An empty result gives null, which
            // AddData rejects.
            AddTerm = SchoolTermsTwo.FirstOrDefault();

            // Reached only when the run is not cancelled. A run cancelled after the busy flags
            // were set leaves them set until a later run completes.
            IsFilterBusy = false;
            IsScreenBusy = true;
        }
        catch (OperationCanceledException)
        {
            // Quietly fail/cancel
        }
    }

    partial void OnSelectedYearChanged(SchoolYearModel? value)
    {
        if (_isInitialized)
        {
            // Both calls run concurrently: budgets are filtered by the new year immediately, and
            // the term list follows after its 300 ms debounce.
            _ = LoadBudgetsAsync();
            _ = LoadSelectedYearTermsAsync();
        }

    }
    /// <summary>
    /// Same debounce as LoadAddYearTermsAsync, but for the filter-bar list and with its own token
    /// source. It sets no busy flags.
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

            var allTerms = AllSchoolTerms ?? Enumerable.Empty<SchoolTermModel>();
            token.ThrowIfCancellationRequested();

            var filteredTerms = allTerms
                .Where(b => !selectedYearId.HasValue || selectedYearId == -1 || b.YearId == selectedYearId)
                .ToList();

            token.ThrowIfCancellationRequested();

            SchoolTerms = new ObservableCollection<SchoolTermModel>(filteredTerms);
            // Replacing SelectedTerm fires OnSelectedTermChanged, which runs the budget filter
            // again with the new term.
            SelectedTerm = SchoolTerms.FirstOrDefault();
        }
        catch (OperationCanceledException)
        {
            // Quietly fail/cancel
        }
    }

    partial void OnSelectedTermChanged(SchoolTermModel? value)
    {
        if (_isInitialized)
            _ = LoadBudgetsAsync();
    }

    partial void OnIncludeArchivedChanged(bool value)
    {
        if (_isInitialized)
            _ = LoadBudgetsAsync();
    }

    /// <summary>
    /// Filters the cached budgets by archive state, year name and term Id. The method has no await,
    /// so it runs to completion before it returns, and cancellation is checked only once, after
    /// filtering.
    /// </summary>
    private async Task LoadBudgetsAsync()
    {
        _budgetsFilterCts?.Cancel();
        _budgetsFilterCts = new CancellationTokenSource();
        var token = _budgetsFilterCts.Token;

        try
        {
            IsScreenBusy = false;
            IsFilterBusy = true; // start busy

            // Years are matched by trimmed name against each budget's YearName, not by Id.
            var selectedYearName = SelectedYear?.Name?.Trim();
            var selectedTermId = SelectedTerm?.Id;
            

            var filteredBudgets = AppCache.Budgets
                   .Where(b =>
                   {
                       // A null IsArchived counts as not archived. For example, "YES" is hidden
                       // and null is shown while IncludeArchived is false.
                       bool showArchived = IncludeArchived || b.IsArchived?.ToLower() != "yes";
                       // An empty name or the "Select" placeholder matches every year.
                       bool yearMatches = string.IsNullOrEmpty(selectedYearName) ||
                                          selectedYearName == "Select" ||
                                          b.YearName == selectedYearName;
                       // A null term or the placeholder Id -1 matches every term.
                       bool termMatches = !selectedTermId.HasValue || selectedTermId == -1 ||
                                          b.AcademicTermId == selectedTermId;

                       return showArchived && yearMatches && termMatches;
                   })
                .Select(a => new BudgetModel(a))
                .ToList();

            token.ThrowIfCancellationRequested();

            Budgets = new ObservableCollection<BudgetModel>(filteredBudgets);

            IsFilterBusy = false;
            IsScreenBusy = true;
        }
        catch (OperationCanceledException)
        {
            // Ignore cancelled filter operations
        }
        finally
        {
            // Clears the filter flag even after a cancellation. IsScreenBusy is left false in that
            // case.
            IsFilterBusy = false;
        }
    }


    /// <summary>
    /// Copies a budget's current values into its edit fields and opens the details panel.
    /// UpdateData calls it again after a rebuild.
    /// </summary>
    [RelayCommand]
    async Task ToggleDetails(BudgetModel budget)
    {
        if (Budgets == null) return;

        // Set the selected budget
        SelectedDetailBudget = budget;

        var yearId = budget.YearId;

        // Find and assign EditYear
        budget.EditYear = SchoolYears?.FirstOrDefault(y => y.Id == yearId);
        // Awaited first, so the amount and details below are copied only after the terms have
        // loaded.
        await budget.LoadEditYearTermsAsync();
        // Assign edit fields
        budget.EditAmount = budget.BudgetTotal;
        budget.EditDetails = budget.BudgetDetails;

        // Show the details panel
        IsDetailsVisible = true;
    }


    [RelayCommand]
    void CloseDetails()
    {
        IsDetailsVisible = false;
        // Cleared so the panel no longer points at a budget that may be replaced on the next
        // reload.
        SelectedDetailBudget = null;
    }

    [RelayCommand]
    void ToggleFormVisibility()
    {
        IsFormVisible = !IsFormVisible;
    }

    [RelayCommand]
    public async Task AddData()
    {
        try
        {
            IsVisible = false;
            IsBusy = true;
            // Cleared before validation, so the hooks stay quiet and InitializeAsync does a full
            // rebuild. The finally block sets it back even when validation returns early.
            _isInitialized = false;
            // === Validation ===
            if (string.IsNullOrWhiteSpace(BudgetAmount) ||
                  string.IsNullOrWhiteSpace(BudgetDetails) ||
                  AddYear == null || AddYear.Id <= 0 ||
                  AddTerm == null || AddTerm.Id <= 0)
            {
                MessageBox.Show(
                    "All fields are required and must be valid.",
                    "Validation Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return; // Cannot continue, so exit method
            }

            // Parsed with the current culture. For example, "100.50" gives 100.50, while "0", "-5"
            // and "abc" are rejected.
            if (!decimal.TryParse(BudgetAmount, out var totalBudget) || totalBudget <= 0)
            {
                MessageBox.Show(
                    "Budget amount must be a positive number.",
                    "Validation Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }

            // === Get required user data ===
            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();

            // A null school id counts as 0 here and is rejected.
            if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
            {
                MessageBox.Show(
                    "API key or School ID is missing.",
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return;
            }

            // Anonymous payload. Its snake_case property names are the field names sent to the
            // API.
            var budgetData = new
            {
                school_id = (int)schoolId,
                school_year = AddYear.Id,
                school_term = AddTerm.Id,
                budget_total = totalBudget,
                budget_details = BudgetDetails
            };

            // === Perform full save workflow ===
            var result = await ApiDataSaveHelper.SaveAndSyncAsync(
                data: budgetData,
                endpoint: "school-budgets",
                apiKey: apiKey,
                schoolId: (int)schoolId,
                module:_module
            );

            // Success without DataJson is treated as a failure, and result.Message is shown as an
            // error.
            if (result.Success && result.DataJson != null)
            {
                // The local database is synced before the view is rebuilt.
                await LocalDbSyncHelper.SyncToLocalDbAsync<SchoolBudget>(result.DataJson);
                // Cleared only on success, so a failed attempt keeps the user's input.
                BudgetAmount = string.Empty;
                BudgetDetails = string.Empty;
                // Rebuilds because _isInitialized is false. It sets the flag back to true and
                // resets the selections to their defaults.
                await InitializeAsync();

                MessageBox.Show(
                    result.Message,
                    "Success",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }
            else
            {
                MessageBox.Show(
                    result.Message,
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show(
                $"An unexpected error occurred: {ex.Message}",
                "Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error);
        }
        finally
        {
            IsBusy = false;
            IsVisible = true;
            // The add form closes after every attempt, including rejected ones.
            IsFormVisible = false;
            _isInitialized = true;
        }
    }
    private BudgetModel? GetBudgetById(int budgetId)
    {
        // Returns null when Budgets is null or no budget has the Id. With duplicate Ids, the first
        // match is returned.
        return Budgets?.FirstOrDefault(b => b.Id == budgetId);

    }
    [RelayCommand]
    public async Task UpdateData(BudgetModel budget)
    {
        try
        {
            budget.IsVisible = false;
            budget.IsBusy = true;
            // Cleared so InitializeAsync below rebuilds and the hooks stay quiet until then.
            _isInitialized = false;
            if (string.IsNullOrWhiteSpace(budget.EditDetails) ||
                  budget.EditYear == null || budget.EditYear.Id <= 0 ||
                  budget.EditTerm == null || budget.EditTerm.Id <= 0)
            {
                MessageBox.Show(
                    "All fields are required and must be valid.",
                    "Validation Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return; // Cannot continue, so exit method
            }

            // EditAmount is compared as a number, so no parsing happens here, unlike AddData.
            if (budget.EditAmount <= 0)
            {
                MessageBox.Show(
                    "Enter a valid positive amount (e.g. 100.50).",
                    "Validation Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }

            // === Get required user data ===
            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();
            var budgetId = budget.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
            {
                MessageBox.Show(
                    "API key or School ID is missing.",
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return;
            }



            // Same payload shape as AddData, taken from the budget's edit fields, with its Id sent
            // separately as objectId.
            var budgetUpdateData = new
            {
                school_id = (int)schoolId,
                school_year = budget.EditYear.Id,
                school_term = budget.EditTerm.Id,
                budget_total = budget.EditAmount,
                budget_details = budget.EditDetails
            };

            // === Perform full update workflow ===
            var result = await ApiDataUpdateHelper.UpdateAndSyncAsync(
                data: budgetUpdateData,
                endpoint: "school-budgets",
                apiKey: apiKey,
                schoolId: (int)schoolId,
                objectId: budgetId,
                module:_module
            );

            if (result.Success && result.DataJson != null)
            {
                // === Sync to local DB ===
                await LocalDbSyncHelper.SyncToLocalDbAsync<SchoolBudget>(result.DataJson);



                // Rebuilds Budgets with new instances and leaves _isInitialized true, so the
                // selection changes below trigger their hooks.
                await InitializeAsync();

                // After updating SchoolYears collection from the API
                var matchingYear = SchoolYears?.FirstOrDefault(y => y.Id == budgetUpdateData.school_year);
                // Re-selects the year of the edited budget, which starts the budget filter and the
                // debounced filter-bar term reload.
                SelectedYear = matchingYear;

                // Searched in SchoolTerms as rebuilt by InitializeAsync, which is still the full
                // list at this point.
                var matchingTerm = SchoolTerms?.FirstOrDefault(t => t.Id == budgetUpdateData.school_term);
                SelectedTerm = matchingTerm;

                MessageBox.Show(
                    result.Message,
                    "Success",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }
            else
            {
                MessageBox.Show(
                    result.Message,
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show(
                $"An unexpected error occurred: {ex.Message}",
                "Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error);
        }
        finally
        {
            budget.IsBusy = false;
            budget.IsVisible = true;
            // Set before the lookup below, so any selection changes made while the panel reopens
            // run their filters.
            _isInitialized = true;
            // Looked up in the rebuilt Budgets by Id, so the details panel reopens with fresh
            // data. If the budget is no longer in the filtered list, the panel is not refreshed.
            // A failed or refused update finds the same instance, which is not reopened, so the
            // user's edits stay.
            var b = GetBudgetById(budget.Id);
            if (b != null && !ReferenceEquals(b, budget))
            {
                await ToggleDetails(b);
            }
        }
    }

    /// <summary>
    /// Archives a budget with no field validation. The payload only names the model, and the budget
    /// is identified by objectId.
    /// </summary>
    [RelayCommand]
    public async Task ArchiveData(BudgetModel budget)
    {
        try
        {
            // === Get required user data ===
            budget.IsVisible = false;
            budget.IsBusy = true;
            // Cleared so InitializeAsync below rebuilds, and restored in the finally block on
            // every path.
            _isInitialized = false;
            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();
            var budgetId = budget.Id;


            if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
            {
                MessageBox.Show(
                    "API key or School ID is missing.",
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return;
            }

            var schoolBudget = new
            {
                model = "SchoolBudget"
            };

            // === Perform full archive workflow ===
            var result = await ApiDataArchiveHelper.ArchiveAndSyncAsync(
                data: schoolBudget,
                archiveEndpoint: "archive-data",
                entityEndpoint: "school-budgets",
                apiKey: apiKey,
                schoolId: (int)schoolId,
                objectId: budgetId,
                module:_module
            );

            // As in AddData, a success without DataJson is shown as an error.
            if (result.Success && result.DataJson != null)
            {
                // === Sync to local DB ===
                await LocalDbSyncHelper.SyncToLocalDbAsync<SchoolBudget>(result.DataJson);



                await InitializeAsync();

                // Uses the year and term Ids of the old budget instance, which was captured before
                // the rebuild replaced Budgets.
                var matchingYear = SchoolYears?.FirstOrDefault(y => y.Id == budget.YearId);
                SelectedYear = matchingYear;

                var matchingTerm = SchoolTerms?.FirstOrDefault(t => t.Id == budget.TermId);
                SelectedTerm = matchingTerm;

                MessageBox.Show(
                    result.Message,
                    "Success",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }
            else
            {
                MessageBox.Show(
                    result.Message,
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show(
                $"An unexpected error occurred: {ex.Message}",
                "Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error);
        }
        finally
        {
            budget.IsBusy = false;
            budget.IsVisible = true;
            _isInitialized = true;
        }
    }

    /// <summary>
    /// Mirrors ArchiveData, but calls the recovery endpoint. The restored budget shows again when
    /// its year and term are re-selected.
    /// </summary>
    [RelayCommand]
    public async Task UnarchiveData(BudgetModel budget)
    {
        try
        {
            // === Get required user data ===
            budget.IsVisible = false;
            budget.IsBusy = true;
            // Same gate handling as ArchiveData: cleared here and restored in the finally block.
            _isInitialized = false;

            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();
            var budgetId = budget.Id;


            if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
            {
                MessageBox.Show(
                    "API key or School ID is missing.",
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return;
            }

            var schoolBudget = new
            {
                model = "SchoolBudget"
            };

            // === Perform full recovery workflow ===
            var result = await ApiDataRecoveryHelper.UnarchiveAndSyncAsync(
                data: schoolBudget,
                recoveryEndpoint: "recover-data",
                entityEndpoint: "school-budgets",
                apiKey: apiKey,
                schoolId: (int)schoolId,
                objectId: budgetId,
               module: _module
            );

            if (result.Success && result.DataJson != null)
            {
                // === Sync to local DB ===
                await LocalDbSyncHelper.SyncToLocalDbAsync<SchoolBudget>(result.DataJson);



                await InitializeAsync();

                // The Ids come from the budget passed in, not from the rebuilt list.
                var matchingYear = SchoolYears?.FirstOrDefault(y => y.Id == budget.YearId);
                SelectedYear = matchingYear;

                var matchingTerm = SchoolTerms?.FirstOrDefault(t => t.Id == budget.TermId);
                SelectedTerm = matchingTerm;

                MessageBox.Show(
                    result.Message,
                    "Success",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }
            else
            {
                MessageBox.Show(
                    result.Message,
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show(
                $"An unexpected error occurred: {ex.Message}",
                "Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error);
        }
        finally
        {
            budget.IsBusy = false;
            budget.IsVisible = true;
            _isInitialized = true;
        }
    }

    [RelayCommand]
    public async Task DeleteData(BudgetModel budget)
    {
        try
        {
            // The busy state is set before confirmation, so it is undone by the finally block even
            // when the user answers No.
            budget.IsVisible = false;
            _isInitialized = false;
            budget.IsBusy = true;
            // Confirm deletion
            var result = MessageBox.Show(
                   "This action will permanently delete the record and any records connected to it so as to safeguard the integrity of the database.\n\n" +
                   "It's safer to archive the record if it's linked to other data you may still need.\n\n" +
                   "Are you sure you want to permanently delete this record?",
                   "Warning!",
                   MessageBoxButton.YesNo,
                   MessageBoxImage.Warning);

            // Any answer other than Yes exits without a request.
            if (result != MessageBoxResult.Yes)
                return;


            // === Get required user data ===
            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();
            var budgetId = budget.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
            {
                MessageBox.Show(
                    "API key or School ID is missing.",
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return;
            }

            // The payload only names the model. The budget to delete is passed as objectId.
            var schoolBudget = new
            {
                model = "SchoolBudget"
            };

            // === Perform full deletion workflow ===
            var response = await ApiDataDeletionHelper.DeleteAndSyncAsync(
                data: schoolBudget,
                deleteEndpoint: "delete-data",
                entityEndpoint: "school-budgets",
                apiKey: apiKey,
                schoolId: (int)schoolId,
                objectId: budgetId,
               module: _module
            );

            if (response.Success && response.DataJson != null)
            {
                // === Sync to local DB ===
                await LocalDbSyncHelper.SyncToLocalDbAsync<SchoolBudget>(response.DataJson);



                // After the rebuild, the deleted budget is no longer in Budgets, because it is not
                // among the synced records.
                await InitializeAsync();

                // Reset here on success and again in the finally block.
                budget.IsVisible = true;
                budget.IsBusy = false;
                MessageBox.Show(
                    response.Message,
                    "Success",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }
            else
            {
                MessageBox.Show(
                    response.Message,
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show(
                $"An unexpected error occurred: {ex.Message}",
                "Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error);
        }
        finally
        {
            // Runs on every path, including a declined confirmation and a missing API key or
            // school id.
            budget.IsBusy = false;
            budget.IsVisible = true;
            _isInitialized = true;
        }
    }


}
