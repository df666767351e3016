/*
 * Holds the state behind a fees page: tuition fees filtered by school year, term, grade level,
 * archive status and search text, and the student balances still owed under the same filters.
 * InitializeAsync builds the year, term and grade lists from AppCache, picks default selections
 * and then loads both result lists. Changing a filter property calls the matching partial change
 * handler, which starts debounced reloads that each read AppCache again. The add, update, archive,
 * unarchive and delete commands call the API helpers, write the returned rows into the local
 * database, rebuild the page through InitializeAsync and report the outcome in a message box.
 * While these batches of assignments run, the _isInitialized flag stops the year handlers from
 * reloading after each single assignment.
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
using SchoolUI.Models;
using SchoolUI.Utilities;

namespace SchoolUI.PageModels
{
    public partial class TuitionPageModel : ObservableObject
    {
        /// <summary>
        /// Passed as the last argument to every API helper call below, so each add, update,
        /// archive, recovery and delete request carries this module label.
        /// </summary>
        public string _module = "Fees Module";

        /// <summary>
        /// School years for the filter bar and the add form, built from AppCache.Years on each
        /// InitializeAsync. AddYear drives the add form's term list and SelectedYear drives the
        /// filter.
        /// </summary>
        [ObservableProperty]
        public partial ObservableCollection<SchoolYearModel>? SchoolYears { get; set; } = null;
        [ObservableProperty]
        public partial SchoolYearModel? AddYear { get; set; } = null;
        [ObservableProperty]
        public partial SchoolYearModel? SelectedYear { get; set; } = null;

        /// <summary>
        /// The unfiltered term list. SchoolTerms and SchoolTermsTwo are both rebuilt from it
        /// whenever a year selection changes.
        /// </summary>
        [ObservableProperty]
        public partial ObservableCollection<SchoolTermModel>? AllSchoolTerms { get; set; }

        /// <summary>
        /// Terms of SelectedYear, refiltered by LoadSelectedYearTermsAsync. The edit form also
        /// looks up its term here.
        /// </summary>
        [ObservableProperty]
        public partial ObservableCollection<SchoolTermModel>? SchoolTerms { get; set; } = null;

        /// <summary>
        /// A separate copy of the terms for the add form, filtered by AddYear. Because it is a
        /// copy, narrowing it does not change the filter bar's SchoolTerms.
        /// </summary>
        [ObservableProperty]
        public partial ObservableCollection<SchoolTermModel>? SchoolTermsTwo { get; set; } = null;

        [ObservableProperty]
        public partial SchoolTermModel? AddTerm { get; set; } = null;

        [ObservableProperty]
        public partial SchoolTermModel? SelectedTerm { get; set; } = null;

        /// <summary>
        /// Year levels for the filter, with a "Select" entry of Id -1 at index 0 that turns the
        /// grade filter off.
        /// </summary>
        [ObservableProperty]
        public partial ObservableCollection<YearLevelModel>? YearLevels { get; set; } = null;

        [ObservableProperty]
        public partial ObservableCollection<YearLevelModel>? AllYearLevels { get; set; } = null;

        [ObservableProperty]
        public partial YearLevelModel? SelectedYearLevel { get; set; } = null;

        [ObservableProperty]
        public partial ObservableCollection<TuitionModel>? Tuitions { get; set; } = null;

        /// <summary>
        /// Student balance rows that match the current filters and have an amount above zero.
        /// </summary>
        [ObservableProperty]
        public partial ObservableCollection<StudentTuitionModel>? TuitionBalances { get; set; } = null;

        /// <summary>
        /// When false, rows whose IsArchived text equals "yes" in any letter case are hidden. Rows
        /// with a null IsArchived stay visible.
        /// </summary>
        [ObservableProperty]
        public partial bool IncludeArchived { get; set; } = false;

        /// <summary>
        /// IsVisible and IsBusy swap while AddData runs. The finally block in AddData puts them
        /// back on every path, including early returns after a failed check.
        /// </summary>
        [ObservableProperty]
        public partial bool IsVisible { get; set; } = true;
        [ObservableProperty]
        public partial bool IsFormVisible { get; set; } = false;

        [ObservableProperty]
        public partial string? Message { get; set; } = null;

        [ObservableProperty]
        public partial string? FeeName { get; set; } = null;
        /// <summary>
        /// Held as text from the form and parsed with decimal.TryParse in AddData. Values that are
        /// not positive numbers are rejected there.
        /// </summary>
        [ObservableProperty]
        public partial string? FeeAmount { get; set; } = null;

        [ObservableProperty]
        public partial bool IsBusy { get; set; } = false;
        [ObservableProperty]
        public partial bool IsFilterBusy { get; set; } = false;
        /// <summary>
        /// IsScreenBusy and IsFilterBusy hold opposite values while LoadTuitionsAsync or
        /// LoadAddYearTermsAsync is filtering.
        /// </summary>
        [ObservableProperty]
        public partial bool IsScreenBusy { get; set; } = true;

        /// <summary>
        /// HasNoBalance, HasBalance and HasBalanceCount are set together at the end of
        /// LoadTuitionBalancesAsync from the size of the filtered list.
        /// </summary>
        [ObservableProperty]
        public partial bool HasNoBalance { get; set; } = false;
        [ObservableProperty]
        public partial bool HasBalance { get; set; } = false;
        [ObservableProperty]
        public partial int? HasBalanceCount { get; set; } = 0;

        /// <summary>
        /// True once InitializeAsync has built the lists. Each command clears it before it changes
        /// several selections in a row and sets it again in its finally block. While it is false,
        /// the year change handlers skip their reloads and InitializeAsync does the full build
        /// instead of returning early.
        /// </summary>
        private bool _isInitialized = false;

        [ObservableProperty]
        public partial string? SearchText { get; set; } = null;
        [ObservableProperty]
        public partial bool IsRefreshVisible { get; set; } = true;
        [ObservableProperty]
        public partial bool IsRefreshBusy { get; set; } = false;

        /// <summary>
        /// IsDetailsVisible and SelectedDetailTuition control the details and edit panel, which
        /// ToggleDetails opens and CloseDetails closes.
        /// </summary>
        [ObservableProperty]
        public partial bool IsDetailsVisible { get; set; } = false;
        [ObservableProperty]
        public partial TuitionModel? SelectedDetailTuition { get; set; } = null;

        /// <summary>
        /// Each loader owns one of these four sources. A new call cancels the previous call's
        /// source, so only the last call in a quick burst gets past its 300 ms delay and writes its
        /// result.
        /// </summary>
        private CancellationTokenSource? _ayrstFilterCts;
        private CancellationTokenSource? _syrstFilterCts;
        private CancellationTokenSource? _ttnFilterCts;
        private CancellationTokenSource? _ttbFilterCts;

        /// <summary>
        /// Rebuilds the cache and the page on request, hiding the refresh button and showing a busy
        /// marker until both steps finish.
        /// </summary>
        [RelayCommand]
        public async Task Refresh()
        {
            IsRefreshVisible = false;
            IsRefreshBusy = true;

            // Clearing the flag first makes InitializeAsync do the full rebuild instead of
            // returning right after its delay.
            _isInitialized = false;
            AppCache.IsInitialized = false;
            await CacheInitializer.InitializeAsync();
            await InitializeAsync();

            IsRefreshVisible = true;
            IsRefreshBusy = false;
        }

        /// <summary>
        /// Reloads the cache on every call, then rebuilds all lists and default selections only
        /// when _isInitialized is false. When the page is already built, a call just refreshes the
        /// cache, waits, and returns with the lists unchanged.
        /// </summary>
        public async Task InitializeAsync()
        {
            AppCache.IsInitialized = false;
            await CacheInitializer.InitializeAsync();
            await Task.Delay(1500);

            if (_isInitialized) return;

            // Every call creates new YearLevelModel objects, so selections made on earlier objects
            // are not carried over.
            var yearLevels = AppCache.YearLevels
                .Select(e => new YearLevelModel(e))
                .ToList();
            // Example: cached levels "Grade 1" and "Grade 2" become the list Select(-1), Grade 1,
            // Grade 2. The placeholder has no matching cache row.
            yearLevels.Insert(0, new YearLevelModel(new SchoolUI.Data.Entities.YearLevel { Id = -1, LevelName = "Select" }));

            YearLevels = new ObservableCollection<YearLevelModel>(yearLevels);
            // The grade checkboxes for the add and edit forms come from AllYearLevels, which omits
            // the "Select" placeholder.
            AllYearLevels = new ObservableCollection<YearLevelModel>(yearLevels.Skip(1));

            // The default grade filter is the first real level, not the placeholder. With no
            // cached levels this is null, and null turns the grade filter off.
            var realSelectedYearLevel = YearLevels?
                .FirstOrDefault(x => x.Id != -1);
            SelectedYearLevel = realSelectedYearLevel;

            var years = AppCache.Years
                .Select(e => new SchoolYearModel(e))
                .ToList();
            SchoolYears = new ObservableCollection<SchoolYearModel>(years);

            // The year whose IsCurrent is "Yes" in any letter case is chosen first. Otherwise the
            // first year with an Id other than -1 is used, and the result is null when there are
            // no years.
            var currentSchoolYear = SchoolYears?
                .FirstOrDefault(y => string.Equals(y.IsCurrent, "Yes", StringComparison.OrdinalIgnoreCase))
                ?? SchoolYears?.FirstOrDefault(x => x.Id != -1);

            // _isInitialized is still false here, so OnSelectedYearChanged and OnAddYearChanged
            // start no reloads for these two assignments.
            SelectedYear = currentSchoolYear;
            AddYear = currentSchoolYear;

            var terms = AppCache.Terms
                .Select(e => new SchoolTermModel(e))
                .ToList();
            AllSchoolTerms = new ObservableCollection<SchoolTermModel>(terms);
            // Both term lists begin with every term. They are narrowed only later, when the user
            // changes SelectedYear or AddYear.
            SchoolTerms = new ObservableCollection<SchoolTermModel>(AllSchoolTerms);
            SchoolTermsTwo = new ObservableCollection<SchoolTermModel>(AllSchoolTerms);

            // Uses the same rule as the year: the term marked current, or else the first term with
            // an Id other than -1.
            var currentSchoolTerm = SchoolTerms?
                .FirstOrDefault(y => string.Equals(y.IsCurrent, "Yes", StringComparison.OrdinalIgnoreCase))
                ?? SchoolTerms?.FirstOrDefault(x => x.Id != -1);

            // OnSelectedTermChanged starts a balance reload even while _isInitialized is false.
            // The LoadTuitionBalancesAsync call at the end of this method cancels that pending
            // reload during its 300 ms delay.
            SelectedTerm = currentSchoolTerm;
            AddTerm = currentSchoolTerm;

            // The flag is set before the two loads so that later filter changes trigger reloads
            // again.
            _isInitialized = true;

            await LoadTuitionsAsync();
            await LoadTuitionBalancesAsync();
        }

        /// <summary>
        /// Debounced rebuild of the add form's term list for AddYear. Afterwards AddTerm is reset
        /// to the first term in the new list, or to null if the list is empty.
        /// </summary>
        private async Task LoadAddYearTermsAsync()
        {
            _ayrstFilterCts?.Cancel();
            _ayrstFilterCts = new CancellationTokenSource();
            var token = _ayrstFilterCts.Token;

            try
            {
                // A second call within 300 ms cancels this delay, and the
                // OperationCanceledException is caught below, so only the last year choice is
                // applied.
                await Task.Delay(300, token);

                IsFilterBusy = true;
                IsScreenBusy = false;

                var selectedYearId = AddYear?.Id;
                var allTerms = AllSchoolTerms ?? Enumerable.Empty<SchoolTermModel>();
                token.ThrowIfCancellationRequested();

                // Example: AddYear Id 4 keeps only terms with YearId 4. A null AddYear or Id -1
                // keeps every term.
                var filtered = allTerms
                    .Where(b =>
                        selectedYearId.HasValue && selectedYearId.Value != -1
                            ? b.YearId == selectedYearId.Value
                            : true
                    )
                    .ToList();

                token.ThrowIfCancellationRequested();

                SchoolTermsTwo = new ObservableCollection<SchoolTermModel>(filtered);
                AddTerm = SchoolTermsTwo.FirstOrDefault();

                IsFilterBusy = false;
                IsScreenBusy = true;
            }
            catch (OperationCanceledException) { }
        }

        /// <summary>
        /// Debounced rebuild of the filter bar's term list for SelectedYear. The same year rule as
        /// LoadAddYearTermsAsync is applied to SchoolTerms.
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

                var filtered = allTerms
                    .Where(b =>
                        selectedYearId.HasValue && selectedYearId.Value != -1
                            ? b.YearId == selectedYearId.Value
                            : true
                    )
                    .ToList();

                token.ThrowIfCancellationRequested();

                SchoolTerms = new ObservableCollection<SchoolTermModel>(filtered);
                // This assignment fires OnSelectedTermChanged, which starts another tuition and
                // balance reload for the new term.
                SelectedTerm = SchoolTerms.FirstOrDefault();
            }
            catch (OperationCanceledException) { }
        }

        /// <summary>
        /// Debounced filter over AppCache.Tuitions. A row is kept only when all five conditions
        /// hold, and the result replaces Tuitions with new TuitionModel objects.
        /// </summary>
        private async Task LoadTuitionsAsync()
        {
            _ttnFilterCts?.Cancel();
            _ttnFilterCts = new CancellationTokenSource();
            var token = _ttnFilterCts.Token;

            try
            {
                await Task.Delay(300, token);

                IsScreenBusy = false;
                IsFilterBusy = true;

                // The filter values are read once after the delay, so the list reflects the
                // selections at that point and not when the call started.
                var selectedYearName = SelectedYear?.Name?.Trim();
                var selectedTermId = SelectedTerm?.Id;
                var selectedYearLevelName = SelectedYearLevel?.LevelName;
                var searchTextChar = SearchText?.Trim().ToLower();

                var tuitions = AppCache.Tuitions;
                token.ThrowIfCancellationRequested();

                var filtered = tuitions
                    .Where(b =>
                    {
                        // Example: IsArchived "Yes" with IncludeArchived false gives "yes" !=
                        // "yes", which is false, so the row is hidden. IsArchived null gives null
                        // != "yes", which is true, so the row stays.
                        var isArchivedFilter = IncludeArchived || b.IsArchived?.ToLower() != "yes";
                        // The year is matched by trimmed name text against YearName, not by Id. An
                        // empty name or "Select" turns this test off.
                        var isYearMatch = string.IsNullOrEmpty(selectedYearName) || selectedYearName == "Select" || b.YearName == selectedYearName;
                        // The term is matched by Id against AcademicTermId. A null selection or Id
                        // -1 turns this test off.
                        var isTermMatch = selectedTermId.HasValue && selectedTermId.Value != -1
                            ? b.AcademicTermId == selectedTermId
                            : true;

                        var relatedGradesLower = b.RelatedGrades?.ToLower() ?? string.Empty;
                        // The grade filter matches whole comma-separated entries of the lowercased
                        // RelatedGrades text, as the balance list does. An empty level name or the
                        // "Select" placeholder disables it.
                        var isYearLevelMatch = string.IsNullOrEmpty(selectedYearLevelName) || selectedYearLevelName == "Select" || relatedGradesLower.Split(',', StringSplitOptions.TrimEntries).Contains(selectedYearLevelName.ToLower());

                        // The search is a case-insensitive substring test on the name. Example:
                        // SearchText "  Lab " becomes "lab" and matches "Science Lab Fee". Blank
                        // text matches every row.
                        var nameLower = b.Name?.ToLower() ?? string.Empty;
                        var isSearchMatch = string.IsNullOrWhiteSpace(searchTextChar) || nameLower.Contains(searchTextChar);

                        return isArchivedFilter && isYearMatch && isTermMatch && isSearchMatch && isYearLevelMatch;
                    })
                    .Select(a => new SchoolUI.Models.TuitionModel(a))
                    .ToList();

                token.ThrowIfCancellationRequested();

                // The collection is replaced rather than edited, so bindings get one change
                // notification for the whole list.
                Tuitions = new ObservableCollection<TuitionModel>(filtered);

                IsFilterBusy = false;
                IsScreenBusy = true;
            }
            catch (OperationCanceledException) { }
        }

        /// <summary>
        /// Debounced filter over AppCache.StudentTuitions. It uses the same archive, year, search
        /// and grade tests as LoadTuitionsAsync, adds a test for a positive balance, and updates
        /// the three balance flags.
        /// </summary>
        private async Task LoadTuitionBalancesAsync()
        {
            _ttbFilterCts?.Cancel();
            _ttbFilterCts = new CancellationTokenSource();
            var token = _ttbFilterCts.Token;
            try
            {
                await Task.Delay(300, token);

                var selectedYearName = SelectedYear?.Name?.Trim();
                // Unlike the tuition list, the term here is compared by the selected term's
                // TermNumber against RelatedTerm. Example: a term with Id 12 and TermNumber 2
                // keeps balances whose RelatedTerm is 2.
                var selectedTermId = SelectedTerm?.TermNumber;
                var selectedYearLevelName = SelectedYearLevel?.LevelName;
                var searchTextChar = SearchText?.Trim().ToLower();

                var tuitionBalances = AppCache.StudentTuitions;
                token.ThrowIfCancellationRequested();

                var filtered = tuitionBalances
                    .Where(b =>
                    {
                        var isArchivedFilter = IncludeArchived || b.IsArchived?.ToLower() != "yes";
                        var isYearMatch = string.IsNullOrEmpty(selectedYearName) || selectedYearName == "Select" || b.RelatedYear == selectedYearName;
                        var isTermMatch = selectedTermId.HasValue && selectedTermId.Value != -1
                            ? b.RelatedTerm == selectedTermId
                            : true;
                        // Each comma-separated entry of RelatedTuitionGrades is trimmed and
                        // compared with the level name, ignoring letter case. Example: "Grade 1,
                        // Grade 10" matches "grade 10" but not "Grade 2". A null grade text counts
                        // as no match while a grade is selected.
                        var isYearLevelMatch = !string.IsNullOrEmpty(selectedYearLevelName) && selectedYearLevelName != "Select"
                            ? (b.RelatedTuitionGrades?.Split(',', StringSplitOptions.None)
                                .Select(g => g.Trim())
                                .Contains(selectedYearLevelName!, StringComparer.OrdinalIgnoreCase) ?? false)
                            : true;

                        var tuitionNameLower = b.TuitionName?.ToLower() ?? string.Empty;
                        var isSearchMatch = string.IsNullOrWhiteSpace(searchTextChar) || tuitionNameLower.Contains(searchTextChar);
                        // The balance text must parse as a decimal greater than zero. Example:
                        // "150.50" is kept, while "0.00", an empty string or text that does not
                        // parse are dropped.
                        var isBalanceFilter = decimal.TryParse(b.AmountBalance, out var ab) && ab > 0;

                        return isArchivedFilter && isYearMatch && isTermMatch && isSearchMatch && isBalanceFilter && isYearLevelMatch;
                    })
                    .Select(a => new SchoolUI.Models.StudentTuitionModel(a))
                    .ToList();

                token.ThrowIfCancellationRequested();

                TuitionBalances = new ObservableCollection<StudentTuitionModel>(filtered);

                // The count is of the list just assigned, so it is 0 when nothing matched.
                HasBalanceCount = TuitionBalances?.Count();

                // An empty result sets HasNoBalance; one or more rows set HasBalance. The two
                // flags always hold opposite values after this block.
                if (!TuitionBalances?.Any() ?? true)
                {
                    HasNoBalance = true;
                    HasBalance = false;
                }
                else
                {
                    HasNoBalance = false;
                    HasBalance = true;
                }
            }
            catch (OperationCanceledException) { }
        }

        /// <summary>
        /// Opens the details panel for one tuition and fills its edit fields from the stored
        /// values. The fee name and amount are copied, the year and term are looked up by Id, and
        /// the grade checkboxes are marked from RelatedGrades.
        /// </summary>
        [RelayCommand]
        private void ToggleDetails(TuitionModel tuition)
        {
            if (Tuitions == null) return;

            SelectedDetailTuition = tuition;

            tuition.EditFeeAmount = tuition.TotalAmount;
            tuition.EditFeeName = tuition.Name;
            var yearId = tuition.YearId;
            var termId = tuition.TermId;

            tuition.EditYear = SchoolYears?.FirstOrDefault(y => y.Id == yearId);
            // The term is looked up in the year-filtered SchoolTerms. If the tuition's term is not
            // in that list, EditTerm is null, and UpdateData then rejects the edit until a term is
            // chosen.
            tuition.EditTerm = SchoolTerms?.FirstOrDefault(t => t.Id == termId);

            // When RelatedGrades is blank or AllYearLevels is null, this block is skipped and each
            // level's IsEditSelected keeps its earlier value.
            if (!string.IsNullOrWhiteSpace(tuition.RelatedGrades) && AllYearLevels != null)
            {
                // Example: " Grade 1,Grade 2, " becomes the set {Grade 1, Grade 2}, and membership
                // ignores letter case. The level "grade 2" is therefore checked.
                var grades = tuition.RelatedGrades
                    .Split(',', StringSplitOptions.RemoveEmptyEntries)
                    .Select(s => s.Trim())
                    .ToHashSet(StringComparer.OrdinalIgnoreCase);

                foreach (var level in AllYearLevels)
                {
                    level.IsEditSelected = grades.Contains(level.LevelName);
                }
            }

            IsDetailsVisible = true;
        }

        [RelayCommand]
        private void CloseDetails()
        {
            IsDetailsVisible = false;
            SelectedDetailTuition = null;
        }

        [RelayCommand]
        private void ToggleFormVisibility()
        {
            IsFormVisible = !IsFormVisible;
        }

        /// <summary>
        /// Validates the add form, posts the new fee through ApiDataSaveHelper, writes the returned
        /// row to the local database, then clears the form and rebuilds the page. Any failed check
        /// shows a message and returns, and the finally block still restores the flags and closes
        /// the form.
        /// </summary>
        [RelayCommand]
        public async Task AddData()
        {
            try
            {
                IsVisible = false;
                IsBusy = true;
                _isInitialized = false;

                // AddYear?.Id > 0 is false when AddYear is null, because a null compared with 0
                // gives false. A missing year or term, the Id -1 placeholder, or Id 0 therefore
                // all fail this check.
                if (string.IsNullOrWhiteSpace(FeeName) ||
                    string.IsNullOrWhiteSpace(FeeAmount) ||
                    !(AddYear?.Id > 0) ||
                    !(AddTerm?.Id > 0))
                {
                    MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // Example: "1500" parses and passes, while "0", "-5" and "abc" show the amount
                // warning.
                if (!decimal.TryParse(FeeAmount, out decimal totalAmount) || totalAmount <= 0)
                {
                    MessageBox.Show("Amount must be a positive number.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // The grades sent are the Ids of the levels checked in the add form through
                // IsSelected. The edit form uses IsEditSelected instead, so the two forms keep
                // separate checkbox state.
                var yearLevels = AllYearLevels?
                                .Where(y => y.IsSelected)
                                .Select(y => y.Id)
                                .ToList() ?? new List<int>();

                if (!yearLevels.Any())
                {
                    MessageBox.Show("Please select at least one grade level.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // The payload sends year, term and grade levels as Ids and the fee as the parsed
                // decimal.
                var result = await ApiDataSaveHelper.SaveAndSyncAsync(
                    new
                    {
                        SchoolId = schoolId!.Value,
                        AcademicYear = AddYear!.Id,
                        AcademicTerm = AddTerm!.Id,
                        FeeName = FeeName,
                        FeeAmount = totalAmount,
                        RelatedGrades = yearLevels
                    },
                    endpoint: "tuitions",
                    apiKey: apiKey,
                    schoolId: schoolId.Value,
                    _module
                );

                // The local database is written only when the call succeeds and returns data.
                // Otherwise the helper's message is shown and nothing local changes.
                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<SchoolUI.Data.Entities.Tuition>(result.DataJson);

                    FeeName = string.Empty;
                    FeeAmount = string.Empty;
                    // Clears the add form's grade checkboxes so the next new fee starts with none
                    // checked.
                    foreach (var term in AllYearLevels!)
                        term.IsSelected = false;

                    // _isInitialized is false here, so this call rebuilds every list and reselects
                    // the current year and term before the success message is shown.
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
                IsBusy = false;
                IsVisible = true;
                IsFormVisible = false;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Finds a tuition in the current Tuitions list by Id. Returns null when the list is null
        /// or has no row with that Id.
        /// </summary>
        private TuitionModel? GetTuitionById(int tuitionId)
        {
            if (Tuitions == null)
                return null;

            return Tuitions.FirstOrDefault(b => b.Id == tuitionId);
        }

        /// <summary>
        /// Validates the edit fields of one tuition, sends the update, reloads the local tables,
        /// rebuilds the page and then restores the filters to the tuition's year, term and grade.
        /// The busy markers and the Edit fields live on the tuition row itself, not on the page.
        /// </summary>
        [RelayCommand]
        public async Task UpdateData(TuitionModel tuition)
        {
            try
            {
                tuition.IsVisible = false;
                tuition.IsBusy = true;
                _isInitialized = false;

                if (string.IsNullOrWhiteSpace(tuition.EditFeeName) ||
                    string.IsNullOrWhiteSpace(tuition.EditFeeAmount) ||
                    !(tuition.EditYear?.Id > 0) ||
                    !(tuition.EditTerm?.Id > 0))
                {
                    MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                if (!decimal.TryParse(tuition.EditFeeAmount, out decimal totalAmount) || totalAmount <= 0)
                {
                    MessageBox.Show("Amount must be a positive number.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var id = tuition.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Only levels checked in the edit panel through IsEditSelected are sent.
                // ToggleDetails sets these from the tuition's stored grades.
                var yearLevels = AllYearLevels?
                                .Where(y => y.IsEditSelected)
                                .Select(y => y.Id)
                                .ToList() ?? new List<int>();

                if (!yearLevels.Any())
                {
                    MessageBox.Show("Please select at least one grade level.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                var result = await ApiDataUpdateHelper.UpdateAndSyncAsync(
                    new
                    {
                        SchoolId = schoolId!.Value,
                        AcademicYear = tuition.EditYear!.Id,
                        AcademicTerm = tuition.EditTerm!.Id,
                        FeeName = tuition.EditFeeName,
                        FeeAmount = totalAmount,
                        RelatedGrades = yearLevels
                    },
                    endpoint: "tuitions",
                    apiKey: apiKey,
                    schoolId: schoolId.Value,
                    objectId: id,
                    _module
                );

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<SchoolUI.Data.Entities.Tuition>(result.DataJson);
                    // The student tuition and parent tables are reloaded from the API as well,
                    // because the server's change to the fee can alter rows in those tables.
                    await RefetchData.ReloadTableAsync<SchoolUI.Data.Entities.StudentTuition>("student-tuition");
                    await RefetchData.ReloadTableAsync<SchoolUI.Data.Entities.Parent>("school-parents");

                    // The rebuild resets the filters to the current year and term. The steps below
                    // then point them back at this tuition's year, term and grade, and because
                    // _isInitialized is now true, each assignment starts its own debounced reload.
                    await InitializeAsync();

                    var selectedYear = SchoolYears?
                            .FirstOrDefault(e => e.Id == tuition.YearId);

                    SelectedYear = selectedYear;

                    var selectedTerm = SchoolTerms?
                            .FirstOrDefault(e => e.Id == tuition.TermId);

                    SelectedTerm = selectedTerm;

                    // Example: RelatedGrades "Grade 2, Grade 3" selects the first entry in
                    // YearLevels whose name is one of those, here Grade 2. With no match or no
                    // grades, the grade filter becomes null and is turned off.
                    var grades = tuition.RelatedGrades?.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                    var selectedYearLevel = YearLevels?
                            .FirstOrDefault(e => grades?.Any(g => g.Equals(e.LevelName, StringComparison.OrdinalIgnoreCase)) == true);

                    SelectedYearLevel = selectedYearLevel;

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
                tuition.IsBusy = false;
                tuition.IsVisible = true;
                _isInitialized = true;

                // The rebuild created new model objects. If the list now holds a different
                // instance with the same Id, the details panel is reopened on it so that it shows
                // the stored values. Nothing is reopened when the Id is no longer listed.
                var updatedTuition = GetTuitionById(tuition.Id);
                if (updatedTuition != null && !ReferenceEquals(updatedTuition, tuition))
                {
                    ToggleDetails(updatedTuition);
                }
            }
        }

        /// <summary>
        /// Archives one tuition through ApiDataArchiveHelper, syncs the returned row locally,
        /// rebuilds the page and restores the filters to the tuition's year, term and grade. The
        /// payload only names the module, and the row is identified by objectId.
        /// </summary>
        [RelayCommand]
        public async Task ArchiveData(TuitionModel tuition)
        {
            try
            {
                tuition.IsVisible = false;
                tuition.IsBusy = true;
                _isInitialized = false;

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var id = tuition.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                var result = await ApiDataArchiveHelper.ArchiveAndSyncAsync(
                    new { Module = "Tuition" },
                    archiveEndpoint: "archive-data",
                    entityEndpoint: "tuitions",
                    apiKey: apiKey,
                    schoolId: schoolId!.Value,
                    objectId: id,
                    _module
                );

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<SchoolUI.Data.Entities.Tuition>(result.DataJson);

                    // If IncludeArchived is false, the archived row no longer appears in Tuitions
                    // after this rebuild.
                    await InitializeAsync();

                    var selectedYear = SchoolYears?
                            .FirstOrDefault(e => e.Id == tuition.YearId);

                    SelectedYear = selectedYear;

                    var selectedTerm = SchoolTerms?
                            .FirstOrDefault(e => e.Id == tuition.TermId);

                    SelectedTerm = selectedTerm;

                    // The grade filter is restored by the same first-match rule that UpdateData
                    // uses.
                    var grades = tuition.RelatedGrades?.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                    var selectedYearLevel = YearLevels?
                            .FirstOrDefault(e => grades?.Any(g => g.Equals(e.LevelName, StringComparison.OrdinalIgnoreCase)) == true);

                    SelectedYearLevel = selectedYearLevel;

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
                tuition.IsBusy = false;
                tuition.IsVisible = true;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// The reverse of ArchiveData: it calls the recovery endpoint, syncs the returned row and
        /// restores the filters in the same way, so the row shows again without IncludeArchived.
        /// </summary>
        [RelayCommand]
        public async Task UnarchiveData(TuitionModel tuition)
        {
            try
            {
                tuition.IsVisible = false;
                tuition.IsBusy = true;
                _isInitialized = false;

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var id = tuition.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                var result = await ApiDataRecoveryHelper.UnarchiveAndSyncAsync(
                    new { Module = "Tuition" },
                    recoveryEndpoint: "recover-data",
                    entityEndpoint: "tuitions",
                    apiKey: apiKey,
                    schoolId: schoolId!.Value,
                    objectId: id,
                    _module
                );

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<SchoolUI.Data.Entities.Tuition>(result.DataJson);

                    await InitializeAsync();

                    var selectedYear = SchoolYears?
                            .FirstOrDefault(e => e.Id == tuition.YearId);

                    SelectedYear = selectedYear;

                    var selectedTerm = SchoolTerms?
                            .FirstOrDefault(e => e.Id == tuition.TermId);

                    SelectedTerm = selectedTerm;

                    var grades = tuition.RelatedGrades?.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                    var selectedYearLevel = YearLevels?
                            .FirstOrDefault(e => grades?.Any(g => g.Equals(e.LevelName, StringComparison.OrdinalIgnoreCase)) == true);

                    SelectedYearLevel = selectedYearLevel;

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
                tuition.IsBusy = false;
                tuition.IsVisible = true;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Asks for confirmation, then deletes the tuition through ApiDataDeletionHelper and
        /// reloads the dependent local tables. Unlike archive and unarchive, it leaves the filters
        /// at the defaults that InitializeAsync picks.
        /// </summary>
        [RelayCommand]
        public async Task DeleteData(TuitionModel tuition)
        {
            try
            {
                tuition.IsVisible = false;
                tuition.IsBusy = true;
                _isInitialized = false;

                var result = MessageBox.Show(
                    "This action will permanently delete the record and any records connected to it so as to safeguard the integrity of the database.\n\nIt's safer to archive the record if it's linked to other data you may still need.\n\nAre you sure you want to permanently delete this record?",
                    "Warning!",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Warning);
                // Choosing No returns here, and the finally block still restores the row's busy
                // flags and sets _isInitialized again.
                if (result != MessageBoxResult.Yes) return;

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var id = tuition.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                var deleteResult = await ApiDataDeletionHelper.DeleteAndSyncAsync(
                    new { Module = "Tuition" },
                    deleteEndpoint: "delete-data",
                    entityEndpoint: "tuitions",
                    apiKey: apiKey,
                    schoolId: schoolId!.Value,
                    objectId: id,
                    _module
                );

                if (deleteResult.Success && deleteResult.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<SchoolUI.Data.Entities.Tuition>(deleteResult.DataJson);
                    // Student tuition and parent data are reloaded because the delete can remove
                    // records connected to this fee.
                    await RefetchData.ReloadTableAsync<SchoolUI.Data.Entities.StudentTuition>("student-tuition");
                    await RefetchData.ReloadTableAsync<SchoolUI.Data.Entities.Parent>("school-parents");

                    await InitializeAsync();

                    MessageBox.Show(deleteResult.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(deleteResult.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An unexpected error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                tuition.IsBusy = false;
                tuition.IsVisible = true;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// A change of the add form's year reloads both result lists and narrows the add form's
        /// terms. The term step sets AddTerm, which has no change handler in this class.
        /// </summary>
        partial void OnAddYearChanged(SchoolYearModel? value)
        {
            if (_isInitialized)
            {
                _ = LoadTuitionsAsync();
                _ = LoadTuitionBalancesAsync();
                _ = LoadAddYearTermsAsync();
            }
        }

        /// <summary>
        /// A change of the filter year reloads both lists and narrows SchoolTerms. The resulting
        /// change of SelectedTerm starts a second round of loads, which cancels the first during
        /// its 300 ms delay.
        /// </summary>
        partial void OnSelectedYearChanged(SchoolYearModel? value)
        {
            if (_isInitialized)
            {
                _ = LoadTuitionsAsync();
                _ = LoadTuitionBalancesAsync();
                _ = LoadSelectedYearTermsAsync();
            }
        }

        /// <summary>
        /// Only the tuition reload is gated by _isInitialized. Balances reload on every term
        /// change, including the assignments made inside InitializeAsync and the commands.
        /// </summary>
        partial void OnSelectedTermChanged(SchoolTermModel? value)
        {
            if (_isInitialized)
                _ = LoadTuitionsAsync();

            _ = LoadTuitionBalancesAsync();
        }

        /// <summary>
        /// Follows the same pattern as the term handler: the tuition reload is gated and the
        /// balance reload is not.
        /// </summary>
        partial void OnSelectedYearLevelChanged(YearLevelModel? value)
        {
            if (_isInitialized)
                _ = LoadTuitionsAsync();

            _ = LoadTuitionBalancesAsync();
        }

        /// <summary>
        /// Turning the archive switch on or off re-runs both filters, with the tuition reload gated
        /// by _isInitialized.
        /// </summary>
        partial void OnIncludeArchivedChanged(bool value)
        {
            if (_isInitialized)
                _ = LoadTuitionsAsync();

            _ = LoadTuitionBalancesAsync();
        }

        /// <summary>
        /// Each keystroke restarts both 300 ms delays, so the lists are filtered only after typing
        /// pauses.
        /// </summary>
        partial void OnSearchTextChanged(string? value)
        {
            if (_isInitialized)
                _ = LoadTuitionsAsync();

            _ = LoadTuitionBalancesAsync();
        }
    }
}
