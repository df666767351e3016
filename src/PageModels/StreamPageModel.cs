/*
 * Backs a WPF screen that lists school streams, filters them, and adds, edits, archives, restores
 * and deletes them. InitializeAsync reloads the shared AppCache and fills the employee and
 * year-level pickers, each with a leading "Select" entry of Id -1. It then builds the visible list
 * through StreamsLoad. Changes to the employee, level, search or archive filters also call
 * StreamsLoad, which waits 300 ms and cancels any earlier pending call, so only the last change in
 * a burst rebuilds Streams_ from AppCache.Streams. Each write command checks the API key and
 * school id, calls a server helper, writes the returned JSON into the local database and reruns
 * InitializeAsync. The _isInitialized flag is cleared while a write runs and set again afterwards,
 * so InitializeAsync does a full reload.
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
    public partial class StreamPageModel : ObservableObject
    {
        #region Observable Properties

        /// <summary>
        /// Source for the visible grid. StreamsLoad replaces the whole collection on each pass
        /// instead of editing it, so any StreamModel held elsewhere, such as SelectedDetail, is no
        /// longer an item of the list after a reload.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<StreamModel>? streams_;

        /// <summary>
        /// Picker items built by InitializeAsync, with a "Select" placeholder of Id -1 at index 0.
        /// The same list feeds the filter (SelectedEmployee), the add form (AddEmployee) and the
        /// edit lookup in ToggleDetails.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<EmployeeModel>? employees;

        /// <summary>
        /// Filter value. A null or Id -1 selection means no teacher filter, and changing it after
        /// initialization starts a StreamsLoad.
        /// </summary>
        [ObservableProperty]
        private EmployeeModel? selectedEmployee;

        /// <summary>
        /// Teacher chosen in the add form. AddData accepts it only when its Id is above zero, so
        /// the placeholder fails validation.
        /// </summary>
        [ObservableProperty]
        private EmployeeModel? addEmployee;

        /// <summary>
        /// Built like Employees, with its own Id -1 placeholder first.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<YearLevelModel>? yearLevels_;

        /// <summary>
        /// Level filter. A null or Id -1 selection shows streams of every level.
        /// </summary>
        [ObservableProperty]
        private YearLevelModel? selectedLevel;

        /// <summary>
        /// Level chosen in the add form, validated the same way as AddEmployee.
        /// </summary>
        [ObservableProperty]
        private YearLevelModel? addLevel;

        [ObservableProperty]
        private string? streamName;

        /// <summary>
        /// Nullable so the input can be blank. AddData rejects null, zero and negative values,
        /// because a lifted comparison with null yields false.
        /// </summary>
        [ObservableProperty]
        private int? streamCapacity;

        /// <summary>
        /// StreamsLoad trims and lower-cases this text, then matches it as a substring of the
        /// stream name or the teacher names.
        /// </summary>
        [ObservableProperty]
        private string? searchText;

        /// <summary>
        /// When false, streams whose IsArchived equals "yes" in any letter case are left out. A
        /// null IsArchived counts as not archived.
        /// </summary>
        [ObservableProperty]
        private bool includeArchived;

        /// <summary>
        /// The finally block of AddData sets this to false on every exit, including a failed
        /// validation, while the typed values stay in place.
        /// </summary>
        [ObservableProperty]
        private bool isFormVisible;

        [ObservableProperty]
        private bool isVisible = true;

        [ObservableProperty]
        private bool isBusy;

        /// <summary>
        /// StreamsLoad sets this to true while a filter pass runs, and back to false once the list
        /// is assigned.
        /// </summary>
        [ObservableProperty]
        private bool isFilterBusy;

        /// <summary>
        /// Starts true. StreamsLoad sets it to false during a filter pass and back to true after
        /// assigning the list.
        /// </summary>
        [ObservableProperty]
        private bool isScreenBusy = true;

        [ObservableProperty]
        private string? message;

        [ObservableProperty]
        private bool isRefreshVisible = true;

        /// <summary>
        /// Raised by Refresh for the duration of the cache and list reload.
        /// </summary>
        [ObservableProperty]
        private bool isRefreshBusy;

        [ObservableProperty]
        private StreamModel? selectedDetail;

        /// <summary>
        /// Opened by ToggleDetails. CloseDetails and DeleteData both clear it together with
        /// SelectedDetail.
        /// </summary>
        [ObservableProperty]
        private bool isDetailsVisible;

        #endregion




        #region Private Fields

        /// <summary>
        /// Passed as the module argument to every API helper call below.
        /// </summary>
        public string _module = "Streams Module";
        /// <summary>
        /// Stays false until InitializeAsync has filled both pickers. While it is false, the four
        /// filter change hooks return without loading, and InitializeAsync does a full rebuild
        /// instead of returning early.
        /// </summary>
        private bool _isInitialized = false;

        /// <summary>
        /// Holds the source of the newest pending StreamsLoad. Each new call cancels the one stored
        /// here before replacing it.
        /// </summary>
        private CancellationTokenSource? _streamFilterCts;

        #endregion



        #region Commands

        /// <summary>
        /// Clearing _isInitialized before InitializeAsync is what makes the pickers and list get
        /// rebuilt. Without it, InitializeAsync would reload the cache and then return early. The
        /// button flags are restored only after both awaits finish.
        /// </summary>
        [RelayCommand]
        public async Task Refresh()
        {
            IsRefreshVisible = false; // Hide the refresh button while processing
            IsRefreshBusy = true;
            _isInitialized = false; // Reset initialization to check for changes in the data

            AppCache.IsInitialized = false; // Reset the cache to ensure fresh data is loaded
            await CacheInitializer.InitializeAsync();

            await InitializeAsync();
            IsRefreshVisible = true; // Show the refresh button again
            IsRefreshBusy = false;
        }

        [RelayCommand]
        private void ToggleFormVisibility() => IsFormVisible = !IsFormVisible;

        #endregion





        #region Load Data

        /// <summary>
        /// Every call resets and reloads AppCache and then waits. Only when _isInitialized is false
        /// does it go on to rebuild the pickers, select the placeholders and load the list.
        /// </summary>
        public async Task InitializeAsync()
        {
            AppCache.IsInitialized = false; // Reset the cache to ensure fresh data is loaded
            await CacheInitializer.InitializeAsync();
            await Task.Delay(1500); // Wait for 1.5 seconds


            // When the page is already initialized, the call ends here: the cache has been
            // refreshed, but Employees, YearLevels_ and Streams_ keep their current contents.
            if (_isInitialized)
                return;

            // --------------------------------------------- EMPLOYEES ---------------------------------------------
            var employeeModels = AppCache.Employees!
                                .Select(e => new EmployeeModel(e))
                                .ToList();

            // Placeholder entry. Because its Id is -1, StreamsLoad treats it as "no teacher
            // filter" and AddData rejects it as a teacher choice.
            var selectAllEmployees = new EmployeeModel(new Data.Entities.Employee
            {
                Id = -1,
                Names = "Select"
            });

            // Inserted at index 0 so the placeholder is the first picker item.
            employeeModels.Insert(0, selectAllEmployees);

            Employees = new ObservableCollection<EmployeeModel>(employeeModels);
            // These assignments run while _isInitialized is still false, so
            // OnSelectedEmployeeChanged returns at once and starts no load. The single StreamsLoad
            // at the end does the loading. Both the filter and the add form are reset to the
            // placeholder.
            SelectedEmployee = selectAllEmployees;
            AddEmployee = selectAllEmployees;

            // --------------------------------------------- YEAR LEVELS ---------------------------------------------
            var yearLevelModels = AppCache.YearLevels!
                                .Select(e => new YearLevelModel(e))
                                .ToList();

            var selectAllYearLevels = new YearLevelModel(new Data.Entities.YearLevel
            {
                Id = -1,
                LevelName = "Select"
            });

            // Placed first, matching the employee list.
            yearLevelModels.Insert(0, selectAllYearLevels);

            YearLevels_ = new ObservableCollection<YearLevelModel>(yearLevelModels);
            // Resets both the level filter and the add-form level, in the same way as the employee
            // selections above.
            SelectedLevel = selectAllYearLevels;
            AddLevel = selectAllYearLevels;

            // Set only after both pickers are filled. From here on, filter changes start
            // StreamsLoad.
            _isInitialized = true;



            // Awaited, so InitializeAsync returns after the list is filled. The first load
            // also waits the 300 ms debounce.
            await StreamsLoad();
        }

        /// <summary>
        /// Generated hook that the toolkit calls when SelectedEmployee changes. The returned task
        /// is discarded, and the debounce in StreamsLoad merges quick successive changes into one
        /// pass.
        /// </summary>
        partial void OnSelectedEmployeeChanged(EmployeeModel? value)
        {
            if (!_isInitialized) return;
            _ = StreamsLoad();

        }

        /// <summary>
        /// Same as the employee hook, for the level filter.
        /// </summary>
        partial void OnSelectedLevelChanged(YearLevelModel? value)
        {
            if (!_isInitialized) return;
            _ = StreamsLoad();

        }

        /// <summary>
        /// Runs on each change to SearchText, which can mean every keystroke. The 300 ms wait in
        /// StreamsLoad keeps only the last one.
        /// </summary>
        partial void OnSearchTextChanged(string? value)
        {
            if (!_isInitialized) return;
            _ = StreamsLoad();
        }

        /// <summary>
        /// Same guard and discarded task as the other hooks.
        /// </summary>
        partial void OnIncludeArchivedChanged(bool value)
        {
            if (!_isInitialized) return;
            _ = StreamsLoad();
        }


        /// <summary>
        /// Debounced filter pass over AppCache.Streams. For example, typing "ab" within 300 ms
        /// starts two calls: the second cancels the first during its delay, so only the second
        /// builds the list.
        /// </summary>
        private async Task StreamsLoad()
        {
            // Cancelling the previous source makes an earlier call still in Task.Delay throw
            // OperationCanceledException, which the catch below absorbs.
            _streamFilterCts?.Cancel();
            _streamFilterCts = new CancellationTokenSource();

            var token = _streamFilterCts.Token;

            try
            {
                // Pending calls can be cancelled only here and at the check after filtering.
                // Everything in between runs without awaiting.
                await Task.Delay(300, token); // Wait 300ms before proceeding

                IsScreenBusy = false;
                IsFilterBusy = true;

                // The filters are read after the delay, so the values in effect when the wait ends
                // are the ones used.
                var employeeFilter = SelectedEmployee?.Id;
                var levelFilter = SelectedLevel?.Id;
                // Example: "  Blue " becomes "blue" and matches a stream named "Blue North". A
                // null SearchText becomes empty, which turns the search condition off.
                var searchTextChar = SearchText?.Trim().ToLower() ?? string.Empty;

                // Four conditions combined with AND: the archive flag, the teacher id, the level
                // id and the search text. A null or -1 filter id, or empty search text, lets every
                // stream through that condition. A null name cannot match the search.
                var filtered = AppCache.Streams!
                     .Where(a => IncludeArchived || a.IsArchived?.ToLower() != "yes")
                     .Where(a =>
                           (!employeeFilter.HasValue || employeeFilter == -1 || a.TeacherId == employeeFilter)
                        && (!levelFilter.HasValue || levelFilter == -1 || a.LevelId == levelFilter)
                        && (string.IsNullOrWhiteSpace(searchTextChar) || (a.StreamName?.ToLower().Contains(searchTextChar) ?? false) || (a.TeacherNames?.ToLower().Contains(searchTextChar) ?? false))
                     )
                     .Select(a => new StreamModel(a))
                     .ToList();

                // A call cancelled after its delay stops here, before replacing Streams_ or
                // resetting the busy flags.
                token.ThrowIfCancellationRequested();

                Streams_ = new ObservableCollection<StreamModel>(filtered);

                IsScreenBusy = true;
                IsFilterBusy = false;
            }
            catch (OperationCanceledException)
            {
                // Previous filtering cancelled, do nothing
            }
        }


        #endregion




        #region Add Data

        /// <summary>
        /// Adds a stream from the form fields. Clearing _isInitialized for the whole call stops
        /// filter changes from loading, and makes the InitializeAsync on success do a full rebuild.
        /// The finally block restores the flag and the button state on every exit.
        /// </summary>
        [RelayCommand]
        public async Task AddData()
        {
            try
            {
                IsVisible = false;
                IsBusy = true;
                _isInitialized = false;

                // Each check fails on null: a lifted comparison such as null > 0 is false.
                // Placeholder ids of -1 and a capacity of 0 are rejected too.
                if (!(AddEmployee?.Id > 0) || !(AddLevel?.Id > 0) || string.IsNullOrWhiteSpace(StreamName) || !(StreamCapacity > 0))
                {
                    MessageBox.Show(
                        "All fields are required and must be valid.",
                        "Validation Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return;
                }

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();

                // A null school id gives 0 through GetValueOrDefault, so it fails the same check
                // as a zero or negative id. That is why schoolId.Value can be used below.
                if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
                {
                    MessageBox.Show(
                        "API key or School ID is missing.",
                        "Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                    return;
                }

                // The payload is an anonymous object. Its camelCase property names are the field
                // names the helper receives, and the ids come from the models that passed
                // validation.
                var result = await ApiDataSaveHelper.SaveAndSyncAsync(
                    data: new
                    {
                        schoolId = schoolId.Value,
                        teacherId = AddEmployee?.Id,
                        levelId = AddLevel?.Id,
                        streamName = StreamName,
                        streamCapacity = StreamCapacity,
                    },
                    endpoint: "streams",
                    apiKey: apiKey,
                    schoolId: schoolId.Value,
                    module: _module);

                // Success needs both a success flag and returned JSON. Otherwise the helper's
                // message is shown as an error, and nothing is synced or reloaded.
                if (result.Success && result.DataJson != null)
                {
                    // Writes the returned record locally before InitializeAsync rebuilds the
                    // cache, so the reload runs after the new data is stored.
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.Streamm>(result.DataJson);

                    // The name and capacity are cleared only after a successful save. Failures
                    // keep what the user typed.
                    StreamName = string.Empty;
                    StreamCapacity = null;
                    IsFormVisible = false;

                    // The reload resets all three pickers to their placeholders, so any active
                    // teacher or level filter is dropped.
                    await InitializeAsync(); // Reload the stream list after saving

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
                // Runs after every return inside try, including failed validation and a missing
                // API key or school id.
                IsBusy = false;
                IsVisible = true;
                IsFormVisible = false;
                _isInitialized = true;
            }
        }

        #endregion





        #region View Details

        /// <summary>
        /// Opens the details panel for one stream. Copying the current values into the Edit* fields
        /// lets the user edit them while the displayed values stay unchanged until UpdateData
        /// succeeds.
        /// </summary>
        [RelayCommand]
        private void ToggleDetails(StreamModel cls)
        {
            if (Streams_ == null)
                return;

            SelectedDetail = cls;

            // Looks up the picker item by id, so the edit picker shows the stream's current
            // teacher. It is null if the teacher is not in Employees.
            cls.EditEmployee = Employees?.FirstOrDefault(t => t.Id == cls.TeacherId);
            cls.EditLevel = YearLevels_?.FirstOrDefault(t => t.Id == cls.LevelId);
            cls.EditStreamName = cls.StreamName;
            cls.EditStreamCapacity = cls.StreamCapacity;

            IsDetailsVisible = true;
        }

        [RelayCommand]
        private void CloseDetails()
        {
            IsDetailsVisible = false;
            SelectedDetail = null;
        }

        /// <summary>
        /// Finds a stream in the current filtered list by Id. It returns null when the list is
        /// missing or the stream is filtered out.
        /// </summary>
        private StreamModel? GetStreamById(int clsId)
        {
            if (Streams_ == null) return null;

            return Streams_.FirstOrDefault(b => b.Id == clsId);

        }
        #endregion




        #region Update Data

        /// <summary>
        /// Saves the Edit* fields of one stream. The busy flags are set on that StreamModel, so
        /// only its row shows progress. isUpdated records a successful reload for the finally
        /// block.
        /// </summary>
        [RelayCommand]
        public async Task UpdateData(StreamModel stm)
        {
            var isUpdated = false;
            try
            {
                stm.IsVisible = false;
                stm.IsBusy = true;
                _isInitialized = false;

                // Same rules as AddData, applied to the edit fields.
                if (!(stm.EditEmployee?.Id > 0) || !(stm.EditLevel?.Id > 0) || string.IsNullOrWhiteSpace(stm.EditStreamName) || !(stm.EditStreamCapacity > 0))
                {
                    MessageBox.Show(
                        "All fields are required and must be valid.",
                        "Validation Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return;
                }

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var id = stm.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
                {
                    MessageBox.Show(
                        "API key or School ID is missing.",
                        "Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                    return;
                }

                // The ! on EditEmployee relies on the validation above, which already rejected a
                // null EditEmployee.
                var result = await ApiDataUpdateHelper.UpdateAndSyncAsync(
                    data: new
                    {
                        schoolId = schoolId.Value,
                        teacherId = stm.EditEmployee!.Id,
                        levelId = stm.EditLevel?.Id,
                        streamName = stm.EditStreamName,
                        streamCapacity = stm.EditStreamCapacity
                    },
                    endpoint: "streams",
                    apiKey: apiKey,
                    schoolId: schoolId.Value,
                    objectId: id,
                    module: _module);

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.Streamm>(result.DataJson);

                    // After the local sync, the streams table is reloaded again before
                    // InitializeAsync rebuilds the cache.
                    await RefetchData.ReloadTableAsync<Data.Entities.Streamm>("streams");

                    await InitializeAsync(); // Reload the stream list after saving
                    isUpdated = true;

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
                stm.IsBusy = false;
                stm.IsVisible = true;
                _isInitialized = true;

                // InitializeAsync replaces Streams_ with new StreamModel objects, so the edited
                // stream is looked up again by Id, only after a successful update and reload. If
                // the current filters exclude it, the lookup returns null and the details panel
                // stays on the old object.
                var updatedStream = isUpdated ? GetStreamById(stm.Id) : null;
                if (updatedStream != null)
                {
                    ToggleDetails(updatedStream); // Reopen the details view with updated data
                }
            }
        }

        #endregion





        #region Archive Data

        /// <summary>
        /// Archives one stream on the server. The payload names only the model type, and objectId
        /// selects the record. No confirmation is asked, unlike DeleteData.
        /// </summary>
        [RelayCommand]
        public async Task ArchiveData(StreamModel stm)
        {
            try
            {
                stm.IsVisible = false;
                stm.IsBusy = true;
                _isInitialized = false;

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var hId = stm.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
                {
                    MessageBox.Show(
                        "API key or School ID is missing.",
                        "Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                    return;
                }

                // archiveEndpoint and entityEndpoint are separate arguments, so the helper
                // receives both the shared archive route and the streams route.
                var result = await ApiDataArchiveHelper.ArchiveAndSyncAsync(
                    new
                    {
                        Model = "SchoolStream"
                    },
                    archiveEndpoint: "archive-data",
                    entityEndpoint: "streams",
                    apiKey: apiKey,
                    schoolId: schoolId.Value,
                    objectId: hId,
                    module: _module);

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.Streamm>(result.DataJson);

                    // With IncludeArchived false, the archived stream drops out of the rebuilt
                    // list.
                    await InitializeAsync(); // Reload the stream list after updating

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
                stm.IsBusy = false;
                stm.IsVisible = true;
                _isInitialized = true;
            }
        }

        #endregion





        #region Unarchive Data

        /// <summary>
        /// Mirror of ArchiveData that uses the recovery helper and endpoint. The success and
        /// failure handling is the same.
        /// </summary>
        [RelayCommand]
        public async Task UnarchiveData(StreamModel stm)
        {
            try
            {
                stm.IsVisible = false;
                stm.IsBusy = true;
                _isInitialized = false;

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var hId = stm.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
                {
                    MessageBox.Show(
                        "API key or School ID is missing.",
                        "Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                    return;
                }

                var result = await ApiDataRecoveryHelper.UnarchiveAndSyncAsync(
                       new
                       {
                           Model = "SchoolStream"
                       },
                       recoveryEndpoint: "recover-data",
                       entityEndpoint: "streams",
                       apiKey: apiKey,
                       schoolId: schoolId.Value,
                       objectId: hId,
                       module: _module);

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.Streamm>(result.DataJson);

                    await InitializeAsync(); // Reload the stream list after updating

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
                stm.IsBusy = false;
                stm.IsVisible = true;
                _isInitialized = true;
            }
        }

        #endregion






        #region Delete Data

        /// <summary>
        /// Permanently deletes one stream after a Yes/No prompt. The finally block runs even when
        /// the user answers No, so the details panel closes in every case.
        /// </summary>
        [RelayCommand]
        public async Task DeleteData(StreamModel stm)
        {
            try
            {
                stm.IsVisible = false;
                stm.IsBusy = true;
                _isInitialized = false;

                var result = MessageBox.Show(
                    "This action will permanently delete the record and any records connected to it so as to safeguard the integrity of the database.\n\nIt's safer to archive the record if it's linked to other data you may still need.\n\nAre you sure you want to permanently delete this record?",
                    "Warning!",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Warning);

                // Any answer other than Yes ends the call here. No server request is made.
                if (result != MessageBoxResult.Yes) return;


                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var tId = stm.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
                {
                    MessageBox.Show(
                        "API key or School ID is missing.",
                        "Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                    return;
                }

                var apiResult = await ApiDataDeletionHelper.DeleteAndSyncAsync(
                       new
                       {
                           Model = "SchoolStream"
                       },
                       deleteEndpoint: "delete-data",
                       entityEndpoint: "streams",
                       apiKey: apiKey,
                       schoolId: schoolId.Value,
                       objectId: tId,
                       module: _module);

                if (apiResult.Success && apiResult.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.Streamm>(apiResult.DataJson);

                    // The classes and employees tables are reloaded as well, since the warning
                    // states that records connected to the stream are deleted with it.
                    await RefetchData.ReloadTableAsync<Data.Entities.Class>("classes");
                    await RefetchData.ReloadTableAsync<Data.Entities.Employee>("employees");

                    await InitializeAsync(); // Reload the stream list after updating

                    MessageBox.Show(
                        apiResult.Message,
                        "Success",
                        MessageBoxButton.OK,
                        MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(
                        apiResult.Message,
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
                stm.IsBusy = false;
                stm.IsVisible = true;
                _isInitialized = true;

                // Cleared on every exit, because the selected stream may no longer exist.
                SelectedDetail = null;
                IsDetailsVisible = false;
            }
        }

        #endregion


    }
}
