/*
 * Backs a page that lists, adds, edits, archives, restores and deletes the terms of one school
 * year. Terms are read from AppCache and filtered by the selected year, the archive switch and the
 * search text. Every write goes through an API helper, syncs the returned JSON into the local
 * database, then calls InitializeAsync, which reruns cache initialisation and rebuilds the list.
 * _isInitialized gates the search and archive change handlers, and each write command clears it
 * while running. TermsLoad cancels any earlier pass, so only the newest pass replaces SchoolTerms.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using SchoolUI.Data.Entities;
using SchoolUI.Models;
using SchoolUI.Utilities;

namespace SchoolUI.PageModels
{
    public partial class YearDetailPageModel : ObservableObject
    {
        /// <summary>
        /// Year whose terms are shown; TermsLoad keeps only terms whose AcademicYearId equals its
        /// Id, and writes send its Id as AcademicYearId.
        /// </summary>
        [ObservableProperty]
        private SchoolYearModel? selectedYear;

        /// <summary>
        /// Replaced with a new collection on every load rather than edited in place, so instances
        /// held elsewhere go stale after a reload.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<SchoolTermModel>? schoolTerms;

        /// <summary>
        /// TermNum, the two dates and IsCurrentTerm are the add-form inputs; AddData resets them
        /// only after a successful save.
        /// </summary>
        [ObservableProperty]
        private int? termNum;

        [ObservableProperty]
        private DateTime? termStartDate = DateTime.Now;

        [ObservableProperty]
        private DateTime? termEndDate = DateTime.Now;

        [ObservableProperty]
        private bool isCurrentTerm = false;

        /// <summary>
        /// Flipped by ToggleFormVisibility and set false in AddData's finally block whatever the
        /// outcome.
        /// </summary>
        [ObservableProperty]
        private bool isFormVisible;

        [ObservableProperty]
        private bool isVisible = true;

        [ObservableProperty]
        private bool isBusy = false;

        /// <summary>
        /// During a filter pass IsFilterBusy is true and IsScreenBusy false; both flip back when
        /// the pass completes.
        /// </summary>
        [ObservableProperty]
        private bool isFilterBusy = false;

        [ObservableProperty]
        private bool isScreenBusy = true;

        [ObservableProperty]
        private string? message;

        /// <summary>
        /// When false, OnSearchTextChanged and OnIncludeArchivedChanged do nothing; write commands
        /// clear it while running and set it back in finally, so property changes made meanwhile
        /// start no reload.
        /// </summary>
        private bool _isInitialized = false;

        [ObservableProperty]
        private bool isRefreshVisible = true;

        [ObservableProperty]
        private bool isRefreshBusy = false;

        /// <summary>
        /// Matched against the term number as text and against the year name; blank or whitespace
        /// shows every term of the year.
        /// </summary>
        [ObservableProperty]
        private string? searchText;

        /// <summary>
        /// When false, terms whose IsArchived equals "yes" in any letter case are hidden; a null
        /// IsArchived counts as not archived.
        /// </summary>
        [ObservableProperty]
        private bool includeArchived = false;

        [ObservableProperty]
        private SchoolTermModel? selectedDetail;

        [ObservableProperty]
        private bool isDetailsVisible;

        /// <summary>
        /// One source per TermsLoad call; the previous one is cancelled and replaced at the start
        /// of each call.
        /// </summary>
        private CancellationTokenSource? _termFilterCts;

        /// <summary>
        /// Passed as the module name to every API helper call below.
        /// </summary>
        public string _module = "Academic Years Module";

        [RelayCommand]
        public async Task Refresh()
        {
            // Without a year there is nothing to filter on, so the button state is left untouched.
            if (SelectedYear == null)
                return;

            IsRefreshVisible = false;
            IsRefreshBusy = true;

            // Clearing _isInitialized keeps the change handlers from starting a reload
            // mid-refresh; InitializeAsync sets it true again.
            _isInitialized = false;
            AppCache.IsInitialized = false;

            // InitializeAsync clears AppCache.IsInitialized and calls CacheInitializer again
            // itself, so a refresh initialises the cache twice.
            await CacheInitializer.InitializeAsync();

            await InitializeAsync(SelectedYear);

            IsRefreshVisible = true;
            IsRefreshBusy = false;
        }

        /// <summary>
        /// Exceptions are shown in a message box and not rethrown, so callers carry on to their
        /// success message. forceReload changes nothing in effect: _isInitialized ends true either
        /// way.
        /// </summary>
        public async Task InitializeAsync(SchoolYearModel year, bool forceReload = false)
        {
            try
            {
                AppCache.IsInitialized = false;

                await CacheInitializer.InitializeAsync();

                // Fixed 1.5 second pause on every call, including the reload after each write.
                await Task.Delay(1500);

                // Set before TermsLoad so the filter uses this year's Id.
                SelectedYear = year;

                if (!_isInitialized || forceReload)
                {
                    _isInitialized = true;
                }

                await TermsLoad();
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An error occurred while initializing student data: {ex.Message}",
                    "Initialization Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private async Task TermsLoad()
        {
            // Cancelling the previous pass makes it throw at its delay or at
            // ThrowIfCancellationRequested, so a stale pass never writes SchoolTerms or resets the
            // busy flags.
            _termFilterCts?.Cancel();
            _termFilterCts = new CancellationTokenSource();
            var token = _termFilterCts.Token;

            try
            {
                // This 100 ms delay debounces typing: each keystroke within it cancels the pass
                // before it.
                await Task.Delay(100, token);

                IsScreenBusy = false;
                IsFilterBusy = true;

                // Example: " 2 " becomes "2" and matches term numbers 2 or 12, or any year name
                // containing "2"; the year-name check ignores case.
                var searchTextChar = SearchText?.Trim().ToLower();

                var terms = AppCache.Terms
                    .Where(b =>
                        (b.AcademicYearId == SelectedYear?.Id) &&
                        (IncludeArchived || b.IsArchived?.ToLower() != "yes") &&
                        (string.IsNullOrWhiteSpace(searchTextChar) ||
                            b.TermNumber.ToString().Contains(searchTextChar) ||
                            (b.YearName?.Contains(searchTextChar, StringComparison.OrdinalIgnoreCase) ?? false))
                    )
                    .Select(a =>
                    {
                        return new SchoolTermModel(a);
                    })
                    .ToList();

                // The LINQ query runs synchronously and cannot stop midway, so cancellation is
                // checked only once it finishes.
                token.ThrowIfCancellationRequested();

                SchoolTerms = new ObservableCollection<SchoolTermModel>(terms);

                IsScreenBusy = true;
                IsFilterBusy = false;
            }
            catch (OperationCanceledException)
            {
                // Expected when user changes filter quickly; ignore.
            }
        }

        /// <summary>
        /// Hook generated for SearchText; the task is discarded because TermsLoad swallows its own
        /// cancellation.
        /// </summary>
        partial void OnSearchTextChanged(string? value)
        {
            if (!_isInitialized)
                return;

            _ = TermsLoad();
        }

        /// <summary>
        /// Same as the search hook: toggling the archive switch re-filters once initialised.
        /// </summary>
        partial void OnIncludeArchivedChanged(bool value)
        {
            if (!_isInitialized)
                return;

            _ = TermsLoad();
        }

        [RelayCommand]
        private void ToggleFormVisibility()
        {
            IsFormVisible = !IsFormVisible;
        }

        /// <summary>
        /// Copies a term's stored values into its Edit fields used by the detail form; dates are
        /// parsed with the invariant culture, and an unparsable date leaves the matching Edit field
        /// unchanged.
        /// </summary>
        [RelayCommand]
        private void ToggleDetails(SchoolTermModel? cls)
        {
            // Only SchoolTerms is checked here; cls itself is used without a null check.
            if (SchoolTerms == null) return;

            SelectedDetail = cls;
            if (DateTime.TryParse(cls.StartDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out var sd))
                cls.EditStart = sd;

            if (DateTime.TryParse(cls.EndDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out var ed))
                cls.EditEnd = ed;

            cls.EditCurrent = cls.Indicate;
            cls.EditNum = cls.TermNumber;

            IsDetailsVisible = true;
        }

        [RelayCommand]
        private void CloseDetails()
        {
            // Clearing SelectedDetail detaches the panel from the term it was showing.
            IsDetailsVisible = false;
            SelectedDetail = null;
        }

        [RelayCommand]
        public async Task AddData()
        {
            try
            {
                // Busy flags are set before validation; the finally block restores them and hides
                // the form even when validation returns early.
                IsVisible = false;
                IsBusy = true;
                _isInitialized = false;

                if (TermStartDate == null || TermEndDate == null)
                {
                    MessageBox.Show("All fields are required and must be valid.",
                        "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // A null TermNum is caught by the first test; the lifted comparison alone would be
                // false for null.
                if (TermNum == null || TermNum <= 0)
                {
                    MessageBox.Show("Term Number must be a positive integer.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Dates go out as "M/d/yyyy" in the invariant culture, e.g. 3 September 2024
                // becomes "9/3/2024"; IsCurrentTerm becomes "Yes" or "No".
                var result = await ApiDataSaveHelper.SaveAndSyncAsync(
                    new
                    {
                        SchoolId = schoolId.Value,
                        TermNumber = TermNum,
                        AcademicYearId = SelectedYear?.Id,
                        StartDate = TermStartDate?.ToString("M/d/yyyy", CultureInfo.InvariantCulture),
                        EndDate = TermEndDate?.ToString("M/d/yyyy", CultureInfo.InvariantCulture),
                        Indicate = IsCurrentTerm ? "Yes" : "No"
                    },
                    "school-terms", apiKey, schoolId.Value, _module);

                // A success without DataJson counts as failure. The returned term is written
                // locally, the school-years table is reloaded, then the cache and list are
                // rebuilt.
                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<SchoolTerm>(result.DataJson);
                    await RefetchData.ReloadTableAsync<SchoolYear>("school-years");
                    await InitializeAsync(SelectedYear);

                    // Inputs are cleared only here, so after a failed save the user keeps what was
                    // typed.
                    TermNum = null;
                    TermStartDate = DateTime.Now;
                    TermEndDate = DateTime.Now;
                    IsCurrentTerm = false;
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
                IsBusy = false;
                IsVisible = true;
                IsFormVisible = false;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Finds a term in the current list by Id; after a reload this returns the new instance,
        /// not the one passed to a command.
        /// </summary>
        private SchoolTermModel? GetClsById(int clsId)
        {
            if (SchoolTerms == null) return null;

            return SchoolTerms.FirstOrDefault(b => b.Id == clsId);
        }

        [RelayCommand]
        public async Task UpdateData(SchoolTermModel? tr)
        {
            try
            {
                // The row's own flags show progress, so only that row looks busy during the
                // update.
                tr.IsVisible = false;
                tr.IsBusy = true;
                _isInitialized = false;

                if (tr.EditStart == null || tr.EditEnd == null)
                {
                    MessageBox.Show("All fields are required and must be valid.",
                        "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                if (tr.EditNum == null || tr.EditNum <= 0)
                {
                    MessageBox.Show("Term Number must be a positive integer.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var Id = tr.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Sends the Edit values, not the displayed ones, under the term's Id, with the
                // same date and Yes/No formats as AddData.
                var result = await ApiDataUpdateHelper.UpdateAndSyncAsync(
                    new
                    {
                        SchoolId = schoolId.Value,
                        AcademicYearId = SelectedYear?.Id,
                        TermNumber = tr.EditNum,
                        StartDate = tr.EditStart?.ToString("M/d/yyyy", CultureInfo.InvariantCulture),
                        EndDate = tr.EditEnd?.ToString("M/d/yyyy", CultureInfo.InvariantCulture),
                        Indicate = tr.EditCurrent ? "Yes" : "No"
                    },
                    "school-terms", apiKey, schoolId.Value, Id, _module);

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<SchoolTerm>(result.DataJson);
                    await InitializeAsync(SelectedYear);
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
                tr.IsBusy = false;
                tr.IsVisible = true;
                _isInitialized = true;

                // InitializeAsync replaced every SchoolTermModel, so the panel is repointed to the
                // reloaded instance with the same Id and its Edit fields are refilled; if none is
                // found, or it is the same object, SelectedDetail stays on tr.
                var cls = GetClsById(tr.Id);
                if (cls != null && !ReferenceEquals(cls, tr))
                {
                    ToggleDetails(cls);
                }
                // The detail panel is shown after the update whatever the outcome, including
                // validation failures.
                IsDetailsVisible = true;
            }
        }

        /// <summary>
        /// Archives one term through the "archive-data" endpoint, naming the table in the body;
        /// once reloaded, the term drops out of the list while IncludeArchived is false.
        /// </summary>
        [RelayCommand]
        public async Task ArchiveData(SchoolTermModel? tr)
        {
            try
            {
                tr.IsVisible = false;
                tr.IsBusy = true;
                _isInitialized = false;

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var Id = tr.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // The term is named only by Id and by the table name in the body; no form values
                // are sent.
                var result = await ApiDataArchiveHelper.ArchiveAndSyncAsync(
                    new { Table = "SchoolTerm" },
                    "archive-data", "school-terms", apiKey, schoolId.Value, Id, _module);

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<SchoolTerm>(result.DataJson);
                    await InitializeAsync(SelectedYear);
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
                tr.IsBusy = false;
                tr.IsVisible = true;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Reverses ArchiveData through the "recover-data" endpoint, with the same sync, reload and
        /// flag handling.
        /// </summary>
        [RelayCommand]
        public async Task UnarchiveData(SchoolTermModel? tr)
        {
            try
            {
                tr.IsVisible = false;
                tr.IsBusy = true;
                _isInitialized = false;

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var Id = tr.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                var result = await ApiDataRecoveryHelper.UnarchiveAndSyncAsync(
                    new { Table = "SchoolTerm" },
                    "recover-data", "school-terms", apiKey, schoolId.Value, Id, _module);

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<SchoolTerm>(result.DataJson);
                    await InitializeAsync(SelectedYear);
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
                tr.IsBusy = false;
                tr.IsVisible = true;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Asks for confirmation after the row is marked busy; answering No returns early and the
        /// finally block restores the row.
        /// </summary>
        [RelayCommand]
        public async Task DeleteData(SchoolTermModel? yr)
        {
            try
            {
                yr.IsVisible = false;
                yr.IsBusy = true;
                _isInitialized = false;

                // The warning says linked records are deleted too, which is why archiving is
                // offered as the alternative.
                var result = MessageBox.Show(
                    "This action will permanently delete the record and any records connected to it so as to safeguard the integrity of the database.\n\nIt's safer to archive the record if it's linked to other data you may still need.\n\nAre you sure you want to permanently delete this record?",
                    "Warning!",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Warning);

                if (result != MessageBoxResult.Yes) return;

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var Id = yr.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                var resvalidate = await ApiDataDeletionHelper.DeleteAndSyncAsync(
                    new { Table = "SchoolTerm" },
                    "delete-data", "school-terms", apiKey, schoolId.Value, Id, _module);

                if (resvalidate.Success && resvalidate.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<SchoolTerm>(resvalidate.DataJson);

                    // As in AddData, the school-years table is reloaded after terms change, before
                    // the list is rebuilt.
                    await RefetchData.ReloadTableAsync<SchoolYear>("school-years");

                    await InitializeAsync(SelectedYear);
                    MessageBox.Show(resvalidate.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(resvalidate.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Null check only here; the try block uses yr without one.
                if (yr != null)
                {
                    yr.IsBusy = false;
                    yr.IsVisible = true;
                }
                // The detail panel is closed in every outcome, since the term shown may no longer
                // exist.
                IsDetailsVisible = false;
                _isInitialized = true;
            }
        }
    }
}
