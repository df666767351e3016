/*
 * Backs the academic years page. It reloads the in-memory cache through CacheInitializer, filters
 * AppCache.Years by search text and archived flag, and wraps each result in a SchoolYearModel
 * inside SchoolYears. The add, update, archive, unarchive and delete commands each send a request
 * through an API helper, write the returned JSON into the local SchoolYear table and then call
 * InitializeAsync to rebuild the list. The private _isInitialized flag is shared by all of these:
 * mutations clear it so InitializeAsync does not return early, and search or archive toggles only
 * trigger a reload while it is set. Page-level flags drive the add form and filter spinners, while
 * row commands toggle IsBusy and IsVisible on the SchoolYearModel they act on.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SchoolUI.Data.Entities;
using SchoolUI.Models;
using SchoolUI.Pages;
using SchoolUI.Utilities;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace SchoolUI.PageModels
{
    /// <summary>
    /// Represents the ViewModel for managing school year page data and behavior.
    /// </summary>
    public partial class SchoolYearPageModel : ObservableObject
    {
        /// <summary>
        /// Module label passed as the last argument to every API helper call below.
        /// </summary>
        public string _module = "Academic Years Module";
        /// <summary>
        /// Collection of school years to be displayed in the UI.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<SchoolYearModel> schoolYears;

        /// <summary>
        /// The name of the school year entered by the user.
        /// </summary>
        [ObservableProperty]
        private string yearName;

        /// <summary>
        /// The start date of the school year.
        /// </summary>
        [ObservableProperty]
        private DateTime? yearStartDate = DateTime.Now;

        /// <summary>
        /// The end date of the school year.
        /// </summary>
        [ObservableProperty]
        private DateTime? yearEndDate = DateTime.Now;

        /// <summary>
        /// Indicates whether this school year is set as the current one.
        /// </summary>
        [ObservableProperty]
        private bool isCurrentYear;

        /// <summary>
        /// Controls whether the form for creating or editing a school year is visible.
        /// </summary>
        [ObservableProperty]
        private bool isFormVisible;
        /// <summary>
        /// Shown when no add request is running; AddData clears it while its request is running and
        /// sets it back in its finally block, paired with IsBusy.
        /// </summary>
        [ObservableProperty]
        private bool isVisible = true;
        [ObservableProperty]
        private bool isBusy;
        /// <summary>
        /// True only while YearsLoad is filtering, after its debounce delay has passed.
        /// </summary>
        [ObservableProperty]
        private bool isFilterBusy;
        /// <summary>
        /// Starts true; YearsLoad sets it false for the length of a filter pass and true again once
        /// SchoolYears is replaced.
        /// </summary>
        [ObservableProperty]
        private bool isScreenBusy = true;
        [ObservableProperty]
        private string? message;
        /// <summary>
        /// Gate shared by InitializeAsync and the search and archive change handlers; mutating
        /// commands clear it while a request is in flight and set it again in finally.
        /// </summary>
        private bool _isInitialized;
        /// <summary>
        /// Refresh sets this false and IsRefreshBusy true for as long as the reload runs.
        /// </summary>
        [ObservableProperty]
        private bool isRefreshVisible = true;
        [ObservableProperty]        
        private bool isRefreshBusy;
        /// <summary>
        /// Refresh UI page.
        /// </summary>
        [RelayCommand]
        public async Task Refresh()
        {
            // Hides the refresh button and shows the busy indicator until both awaits below
            // finish.
            IsRefreshVisible = false;
            IsRefreshBusy = true;
            // Cleared so the InitializeAsync call below does not take its early return.
            _isInitialized = false;

            AppCache.IsInitialized = false;
            await CacheInitializer.InitializeAsync();
            await InitializeAsync();

            IsRefreshVisible = true;
            IsRefreshBusy = false;
        }

        /// <summary>
        /// Loads school years from local database.
        /// </summary>
        public async Task InitializeAsync()
        {
            // Every call clears the cache flag and runs the initializer, even when the list load
            // below is then skipped.
            AppCache.IsInitialized = false;
            await CacheInitializer.InitializeAsync();
            // Fixed 1.5 second pause, so every call, including one that returns early, takes at
            // least that long.
            await Task.Delay(1500);

            // After the first successful load this returns without refiltering; callers that need
            // a rebuilt list clear _isInitialized first.
            if (_isInitialized) 
            { 
                return; 
            }

            // Set before loading so search and archive changes made during or after the load are
            // applied.
            _isInitialized = true;
            await YearsLoad();
        }     

        /// <summary>
        /// Search text used to filter school years.
        /// </summary>
        [ObservableProperty]
        private string? searchText;

        /// <summary>
        /// When false, rows whose IsArchived text equals "yes" in any case are left out of the
        /// list.
        /// </summary>
        [ObservableProperty]
        private bool includeArchived;

        /// <summary>
        /// Fire-and-forget reload; skipped before the first load and while a mutating command has
        /// the gate cleared.
        /// </summary>
        partial void OnSearchTextChanged(string? value)
        {
            if (!_isInitialized) 
            { 
                return; 
            }
            _ = YearsLoad();
        }
        partial void OnIncludeArchivedChanged(bool value)
        {
            if (!_isInitialized) 
            { 
                return; 
            }
            _ = YearsLoad();
        }

        /// <summary>
        /// Token source of the most recent YearsLoad call; each new call cancels the previous one.
        /// </summary>
        private CancellationTokenSource? _yearFilterCts;

        private async Task YearsLoad()
        {
            // Debounce: cancelling the earlier call stops it at its 100 ms delay, so with keys
            // typed 50 ms apart only the last call reaches the filter.
            _yearFilterCts?.Cancel();
            _yearFilterCts = new CancellationTokenSource();
            var token = _yearFilterCts.Token;

            try
            {
                // A cancelled call throws here and is swallowed by the catch below, leaving
                // SchoolYears as it was.
                await Task.Delay(100, token);// wait 0,1s

                IsScreenBusy = false;
                IsFilterBusy = true;

                // Lowercased and trimmed; a whitespace-only search becomes an empty string, which
                // the filter treats as no search. Example: " 2024 " becomes "2024" and matches
                // "2024/2025".
                var searchTextChar = SearchText?.Trim().ToLower();

                // Load years from the in-memory cache
                var years = AppCache.Years;

                token.ThrowIfCancellationRequested();

                // A null IsArchived counts as not archived; a null YearName never matches a
                // non-empty search.
                var filtered = years
                    .Where(y =>
                        (IncludeArchived || y.IsArchived?.ToLower() != "yes") &&
                        (string.IsNullOrWhiteSpace(searchTextChar) ||
                         (y.YearName?.ToLower().Contains(searchTextChar) ?? false)))
                    .Select(y => new SchoolYearModel(y))
                    .ToList();

                token.ThrowIfCancellationRequested();

                // A new collection replaces the old one, so the generated property raises its
                // change notification and every row is a fresh SchoolYearModel instance.
                SchoolYears = new ObservableCollection<SchoolYearModel>(filtered);

                IsScreenBusy = true;
                IsFilterBusy = false;
            }
            catch (OperationCanceledException)
            {
                // Silently ignore — a newer search triggered
            }
        }

        /// <summary>
        /// Toggles the visibility of the form to create or edit a school year.
        /// </summary>
        [RelayCommand]
        private void ToggleFormVisibility()
        {
            IsFormVisible = !IsFormVisible;
        }

        /// <summary>
        /// Selected school year details.
        /// </summary>
        [ObservableProperty]
        private SchoolYearModel? selectedDetail;
        /// <summary>
        /// Controls the details panel; ToggleDetails and the end of UpdateData show it, while
        /// CloseDetails and the end of DeleteData hide it.
        /// </summary>
        [ObservableProperty]
        private bool isDetailsVisible;

        /// <summary>
        /// Displays details of given school year.
        /// </summary>
        [RelayCommand]
        private void ToggleDetails(SchoolYearModel cls)
        {
            // Nothing is selected until a list has been loaded.
            if (SchoolYears == null)
            {
                return;
            }

            SelectedDetail = cls;

            // Copies display values into the edit fields, so the panel edits EditYearName,
            // EditStart, EditEnd and EditCurrent while the displayed values stay as they were.
            cls.EditYearName = cls.Name;

            // Parsed with the invariant culture, month first, so "9/2/2024" gives September 2; if
            // parsing fails, EditStart keeps whatever value it held before.
            if (DateTime.TryParse(cls.StartDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out var start))
                cls.EditStart = start;

            if (DateTime.TryParse(cls.EndDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out var end))
                cls.EditEnd = end;

            // Seeds the current-year edit flag from the row's Indicate value.
            cls.EditCurrent = cls.Indicate;

            IsDetailsVisible = true;
        }

        /// <summary>
        /// Closed details UI and clears selected item.
        /// </summary>
        [RelayCommand]
        private void CloseDetails()
        {
            IsDetailsVisible = false;
            // Clearing the selection here means ToggleDetails must run again before the panel
            // shows a row.
            SelectedDetail = null;
        }

        /// <summary>
        /// Adds a new school year to the database.
        /// </summary>
        [RelayCommand]
        public async Task AddData()
        {
            try
            {
                // Clearing _isInitialized makes the InitializeAsync call below rebuild the list
                // and keeps search changes from reloading midway.
                IsVisible = false;
                IsBusy = true;
                _isInitialized = false;


                // The early return still runs finally, so a failed validation also closes the
                // form.
                if (string.IsNullOrWhiteSpace(YearName) || YearStartDate == null || YearEndDate == null)
                {
                    MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();

                // Both values come from UserDataHelper; without them no request is sent.
                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }


                // Dates are sent as M/d/yyyy in the invariant culture, e.g. 2 September 2024
                // becomes "9/2/2024", and the current flag as the text "Yes" or "No".
                var newClass = new
                {
                    schoolId = schoolId.Value,
                    yearName = YearName,
                    startDate = YearStartDate?.ToString("M/d/yyyy", CultureInfo.InvariantCulture),
                    endDate = YearEndDate?.ToString("M/d/yyyy", CultureInfo.InvariantCulture),
                    isCurrent = IsCurrentYear ? "Yes" : "No",
                };

                var result = await ApiDataSaveHelper.SaveAndSyncAsync(
                    newClass,
                    endpoint: "school-years",
                    apiKey: apiKey,
                    schoolId: schoolId.Value,
                    _module
                );

                // A reply marked successful but without DataJson is reported through the error
                // branch.
                if (result.Success && result.DataJson != null)
                {
                    // Writes the returned JSON into the local SchoolYear table before the
                    // SchoolTerm table is reloaded from the "school-terms" endpoint.
                    await LocalDbSyncHelper.SyncToLocalDbAsync<SchoolYear>(result.DataJson);

                    await RefetchData.ReloadTableAsync<SchoolTerm>("school-terms");

                    // Reloads the list; this runs because _isInitialized was cleared at the start.
                    await InitializeAsync();

                    // Form fields are reset only after a successful save, so a failed request
                    // keeps the user's input.
                    YearName = string.Empty;
                    YearStartDate = DateTime.Now;
                    YearEndDate = DateTime.Now;
                    IsCurrentYear = false;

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
                // Runs on every exit path, including validation failures and exceptions.
                IsBusy = false;
                IsVisible = true;
                IsFormVisible = false;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Find school year by its Id.
        /// </summary>
        private SchoolYearModel? GetClsById(int clsId)
        {
            // Returns null when no list has been loaded yet.
            if (SchoolYears == null)
            {
                return null;
            }

            // Matches by Id, so it finds the freshly built model after a reload even though the
            // instance has changed.
            return SchoolYears.FirstOrDefault(b => b.Id == clsId);
        }

        /// <summary>
        /// Updates an existing school year entry.
        /// </summary>
        [RelayCommand]
        public async Task UpdateData(SchoolYearModel yr)
        {
            try
            {
                // Busy state is set on the row itself, so only that row shows a spinner.
                yr.IsVisible = false;
                yr.IsBusy = true;
                _isInitialized = false;

                // Only the name is checked; a null EditStart or EditEnd is sent as a null date.
                if (string.IsNullOrWhiteSpace(yr.EditYearName))
                {
                    MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var id = yr.Id;


                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }


                // Same payload shape and date format as AddData, taken from the row's edit fields.
                var updatedCls = new
                {
                    schoolId = schoolId.Value,
                    yearName = yr.EditYearName,
                    startDate = yr.EditStart?.ToString("M/d/yyyy", CultureInfo.InvariantCulture),
                    endDate = yr.EditEnd?.ToString("M/d/yyyy", CultureInfo.InvariantCulture),
                    isCurrent = yr.EditCurrent ? "Yes" : "No",
                };


                // The row's Id is passed separately as objectId rather than inside the payload.
                var result = await ApiDataUpdateHelper.UpdateAndSyncAsync(
                                        data: updatedCls,
                                        endpoint: "school-years",
                                        apiKey: apiKey,
                                        schoolId: schoolId.Value,
                                        objectId: id,
                                        _module
                                    );


                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<SchoolYear>(result.DataJson);

                    await RefetchData.ReloadTableAsync<SchoolTerm>("school-terms");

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
                yr.IsBusy = false;
                yr.IsVisible = true;
                _isInitialized = true;

                // After a reload SchoolYears holds new instances, so the row with the same Id is
                // usually a different object; ToggleDetails then reselects it and reseeds its edit
                // fields from the saved values.
                var clsUpdate = GetClsById(yr.Id);

                if (clsUpdate != null && !ReferenceEquals(clsUpdate, yr))
                {
                    ToggleDetails(clsUpdate);
                }
                // The details panel is kept open after every outcome, including validation failure
                // and errors.
                IsDetailsVisible = true;
            }
        }

        /// <summary>
        /// Archives one school year; the payload carries only the table name, and after the reload
        /// the row drops out of the list unless IncludeArchived is set.
        /// </summary>
        [RelayCommand]
        public async Task ArchiveData(SchoolYearModel yr)
        {
            try
            {
                yr.IsVisible = false;
                yr.IsBusy = true;
                _isInitialized = false;

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var id = yr.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                var tableName = new { tableName = nameof(SchoolYear) };

                // Unlike add, update and delete, no SchoolTerm reload follows archiving.
                var result = await ApiDataArchiveHelper.ArchiveAndSyncAsync(
                    data: tableName,
                    archiveEndpoint: "archive-data",
                    entityEndpoint: "school-years",
                    apiKey: apiKey,
                    schoolId: schoolId.Value,
                    objectId: id,
                    _module
                );

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<SchoolYear>(result.DataJson);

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
                yr.IsBusy = false;
                yr.IsVisible = true;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Reverses ArchiveData through the "recover-data" endpoint using the same table-name
        /// payload and row Id.
        /// </summary>
        [RelayCommand]
        public async Task UnarchiveData(SchoolYearModel yr)
        {
            try
            {
                yr.IsVisible = false;
                yr.IsBusy = true;
                _isInitialized = false;

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var id = yr.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                var tableName = new { tableName = nameof(SchoolYear) };

                var result = await ApiDataRecoveryHelper.UnarchiveAndSyncAsync(
                    data: tableName,
                    recoveryEndpoint: "recover-data",
                    entityEndpoint: "school-years",
                    apiKey: apiKey,
                    schoolId: schoolId.Value,
                    objectId: id,
                    _module
                );

                if (result.Success && result.DataJson != null)
                {

                    await LocalDbSyncHelper.SyncToLocalDbAsync<SchoolYear>(result.DataJson);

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
                yr.IsBusy = false;
                yr.IsVisible = true;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Deletes a school year entry from the database.
        /// </summary>
        [RelayCommand]
        public async Task DeleteData(SchoolYearModel yr)
        {
            try
            {
                yr.IsVisible = false;
                yr.IsBusy = true;
                _isInitialized = false;

                // Asked before any request is made; any answer other than Yes returns, and finally
                // still resets the row and hides the details panel.
                var confirm = MessageBox.Show("This action will permanently delete the record and any records connected to it so as to safeguard the integrity of the database.\n\nIt's safer to archive the record if it's linked to other data you may still need.\n\nAre you sure you want to permanently delete this record?", "Warning!", MessageBoxButton.YesNo, MessageBoxImage.Warning);

                if (confirm != MessageBoxResult.Yes)
                {
                    return;
                }

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var id = yr.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // The interpolated string gives the same value as nameof(SchoolYear) used in the
                // archive payloads.
                var tableName = new { tableName = $"{nameof(SchoolYear)}" };

                var result = await ApiDataDeletionHelper.DeleteAndSyncAsync(
                    data: tableName,
                    deleteEndpoint: "delete-data",
                    entityEndpoint: "school-years",
                    apiKey: apiKey,
                    schoolId: schoolId.Value,
                    objectId: id,
                    _module
                );

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<SchoolYear>(result.DataJson);

                    // Terms are reloaded after a delete, as after add and update.
                    await RefetchData.ReloadTableAsync<SchoolTerm>("school-terms");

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
                yr.IsBusy = false;
                yr.IsVisible = true;
                // Details are hidden after every outcome, so the panel never shows a deleted row.
                IsDetailsVisible = false;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Runs synchronously despite its name: it stores the year for the detail page, then
        /// navigates only when the main window is a MainWindow; otherwise just the stored selection
        /// changes.
        /// </summary>
        [RelayCommand]
        private void YearDetailsAsync(SchoolYearModel year)
        {
            if (year == null)
                return;

            AppContextStore.SelectedYear = year;

            if (Application.Current.MainWindow is MainWindow mainWin)
            {
                mainWin.NavigateTo<YearDetail>();
            }
        }
    }
}
