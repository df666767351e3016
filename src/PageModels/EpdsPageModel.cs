/*
 * Lists staff login records, each with one permission row per module, filters them by search text
 * and an archived flag, and sends username, permission or password updates to the API.
 * InitializeAsync reloads the cache, maps employees and modules into view models, then starts
 * LoadEpdsAsync, which debounces and rebuilds Epds. The _isInitialized flag gates the
 * property-change handlers, so filter reloads only run once modules are loaded. The update
 * commands clear that flag while they work and set it again in finally. After a successful update
 * they write the returned rows locally and reinitialize the page.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SchoolUI.Data.Entities;
using SchoolUI.Models;
using SchoolUI.Utilities;
using System.Windows;
using System.Threading.Tasks;
using System.Threading;

namespace SchoolUI.PageModels
{
    public partial class EpdsPageModel : ObservableObject
    {
        /// <summary>
        /// Passed as the module argument to ApiDataUpdateHelper by both update commands.
        /// </summary>
        public string _module = "Credits";


        [ObservableProperty]
        private bool isVisible = true;

        [ObservableProperty]
        private ObservableCollection<EpdModel>? epds;

        [ObservableProperty]
        private ObservableCollection<ModuleModel>? modules;

        [ObservableProperty]
        private ObservableCollection<EmployeeModel>? employees;

        [ObservableProperty]
        private EmployeeModel? selectedEmployee;

        [ObservableProperty]
        private bool isFormVisible;

        [ObservableProperty]
        private bool includeArchived;

        [ObservableProperty]
        private bool isBusy;

        [ObservableProperty]
        private bool isFilterBusy;
        /// <summary>
        /// Starts true, is set false while LoadEpdsAsync is filtering, and is set back to true once
        /// Epds is replaced, so it runs opposite to IsFilterBusy during a filter.
        /// </summary>
        [ObservableProperty]
        private bool isScreenBusy = true;

        /// <summary>
        /// When false, InitializeAsync does a full remap and the IncludeArchived and SearchText
        /// handlers skip reloading. Refresh and both update commands clear it to force that path.
        /// </summary>
        private bool _isInitialized;

        [ObservableProperty]
        private string? message;
        [ObservableProperty]
        private string? title;
        [ObservableProperty]
        private string? location;
        [ObservableProperty]
        private string? details;
        [ObservableProperty]
        private DateTime? date = DateTime.Now;
        [ObservableProperty]
        private string? startTime;
        [ObservableProperty]
        private string? endTime;
        [ObservableProperty]
        private string? eventStatus;
        [ObservableProperty]
        private string? searchText;
        [ObservableProperty]
        private DateTime? selectedDate;
        [ObservableProperty]
        private bool isRefreshVisible = true;
        [ObservableProperty]
        private bool isRefreshBusy;
        [ObservableProperty]
        private EpdModel? selectedDetail;
        [ObservableProperty]
        private bool isDetailsVisible;


        /// <summary>
        /// Holds the source for the most recent LoadEpdsAsync run; each new run cancels the
        /// previous one, so only the latest filter can replace Epds.
        /// </summary>
        private CancellationTokenSource? _epdsFilterCts;



        [RelayCommand]
        public async Task Refresh()
        {
            // Hides the refresh button while it works and clears both flags so InitializeAsync
            // gets past its early return. The cache initializer then runs twice, here and inside
            // InitializeAsync.
            IsRefreshVisible = false;
            IsRefreshBusy = true;
            _isInitialized = false;
            AppCache.IsInitialized = false;
            await CacheInitializer.InitializeAsync();
            await InitializeAsync();
            IsRefreshVisible = true;
            IsRefreshBusy = false;
        }

        public async Task InitializeAsync()
        {
            // Load staff and modules in parallel
            // Wait for local cache
            AppCache.IsInitialized = false;
            await CacheInitializer.InitializeAsync();
            // Every call waits this fixed 1.5 seconds after the cache reload, including calls that
            // then return early.
            await Task.Delay(1500);

            // An already initialized page only reloads the cache and keeps its current Employees,
            // Modules and Epds.
            if (_isInitialized)
                return;

            // Both mappings run on the thread pool from AppCache snapshots, and their results are
            // assigned only after both finish.
            var staffTask = Task.Run(async () =>
            {
                var staffEntities = AppCache.Employees;

                // Map to ViewModel
                return new ObservableCollection<EmployeeModel>(
                    staffEntities.Select(x => new EmployeeModel(x)).ToList());
            });


            var msTask = Task.Run(async () =>
            {
                var modulesEntities = AppCache.Modules;

                // Map to ViewModel
                return new ObservableCollection<ModuleModel>(
                    modulesEntities.Select(x => new ModuleModel(x)).ToList());
            });

            // Wait for both to complete
            await Task.WhenAll(staffTask, msTask);

            // Assign results after all tasks complete (avoid blocking tasks with results)
            Employees = await staffTask;
            Modules = await msTask;

            // Set before the list load so later SearchText and IncludeArchived changes trigger
            // reloads.
            _isInitialized = true;

            // Not awaited, so InitializeAsync returns before the list is rebuilt; the 300 ms
            // debounce and the filtering finish in the background.
            LoadEpdsAsync();
        }


        [RelayCommand]
        [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Controlled command name")]
        private void ToggleHeight(EpdModel cls)
        {
            // Toggles the row height. "auto" becomes "46", while "46" or any other value, null
            // included, becomes "auto".
            cls.Height = cls.Height == "auto" ? "46" : "auto";
        }

        private async Task LoadEpdsAsync()
        {
            // Cancel previous debounce/filter
            _epdsFilterCts?.Cancel();
            // A fresh source per call. Typing "ab" quickly cancels the run for "a" during its 300
            // ms delay, so only the run for "ab" filters.
            _epdsFilterCts = new CancellationTokenSource();
            var token = _epdsFilterCts.Token;

            // If a run is cancelled during the delay, the busy flags are untouched. If it is
            // cancelled later, the newer run that cancelled it sets them again.
            try
            {
                // Debounce typing
                await Task.Delay(300, token);

                // Switch UI state
                IsFilterBusy = true;
                IsScreenBusy = false;

                // Lowercased and trimmed once; a null or whitespace-only term matches every
                // record.
                var searchTextChar = SearchText?.Trim().ToLower();

                // Both lists are read from AppCache as they stand when the debounce ends.
                var staffMembersEntities = AppCache.EmployeePasswords;
                var permitEntities = AppCache.Permits;

                token.ThrowIfCancellationRequested();

                // A record matches when its name or username contains the term. It is hidden when
                // IsArchived equals "yes" in any case, unless IncludeArchived is set; null or any
                // other value counts as active. For example, "YES" is hidden and null is shown.
                var viewModelList = staffMembersEntities
                    .Where(b => string.IsNullOrWhiteSpace(searchTextChar)
                             || (b.Names?.ToLower().Contains(searchTextChar) ?? false)
                             || (b.Username?.ToLower().Contains(searchTextChar) ?? false))
                    .Where(b => IncludeArchived || b.IsArchived?.ToLower() != "yes")

                    .Select(a =>
                    {
                        // Create the EpdModel
                        var epdModel = new EpdModel(a);

                        // Relies on Modules having been set by InitializeAsync. Each record gets
                        // exactly one PermitModel per module, in module order. The lookup scans
                        // the whole permit list for each module, so the work grows as records ×
                        // modules × permits.
                        var permitList = Modules
                        .Select(module =>
                        {
                            // Find the existing Permit for this UserId and Module
                            var existingPermit = permitEntities.FirstOrDefault(p =>
                                p.ProfileId == a.UserId &&
                                p.ModuleId == module.Id);

                            // A missing permit becomes an all-false placeholder carrying the
                            // module name, so every module shows a row. UpdateData sends these
                            // placeholders to the API along with real permits.
                            if (existingPermit != null)
                            {
                                // If a permit exists, use it
                                return new PermitModel(existingPermit);
                            }
                            else
                            {
                                // If no permit exists, create a default one with module info
                                return new PermitModel(new Permit
                                {
                                    ProfileId = a.UserId,
                                    ModuleId = module.Id,
                                    ModuleName = module.Name,
                                    CanView = false,
                                    CanAdd = false,
                                    CanEdit = false,
                                    CanDelete = false,
                                    CanArchive = false,
                                    CanUnarchive = false
                                });
                            }
                        })
                        .ToList();

                        // Attach permitList to epdModel
                        epdModel.Permits = new ObservableCollection<PermitModel>(permitList);

                        // Return EpdModel
                        return epdModel;
                    })
                    .ToList();

                // Checked again after the build so a run cancelled mid-filter cannot overwrite
                // results from a newer run.
                token.ThrowIfCancellationRequested();

                // Replace UI collection ONCE
                Epds = new ObservableCollection<EpdModel>(viewModelList);

                // Back to normal UI
                IsScreenBusy = true;
                IsFilterBusy = false;
            }
            catch (OperationCanceledException)
            {
                // ignored
            }
        }




        /// <summary>
        /// Generated change hook. It skips the reload while _isInitialized is false, that is,
        /// during initialization or an update.
        /// </summary>
        partial void OnIncludeArchivedChanged(bool value)
        {
            if (_isInitialized)
            {
                LoadEpdsAsync();
            }
        }
        /// <summary>
        /// Same gate as the archive hook. Each keystroke restarts the debounce in LoadEpdsAsync.
        /// </summary>
        partial void OnSearchTextChanged(string? value)
        {
            if (_isInitialized)
            {
                LoadEpdsAsync();
            }
        }



        /// <summary>
        /// Sends the record's names, username and every permit row, placeholders included, with the
        /// "update_username" action. On success it resyncs local data, permissions and the main
        /// window.
        /// </summary>
        [RelayCommand]
        public async Task UpdateData(EpdModel ep)
        {
            try
            {
                ep.IsBusy = true;
                // Cleared so the InitializeAsync call below remaps everything and filter changes
                // made meanwhile do not rebuild the list. The finally block restores it even after
                // the early return or an error.
                _isInitialized = false;

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var id = ep.Id;


                // The school id is nullable, and zero or negative values are rejected like a
                // missing one.
                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                //Build generic update payload

                var data = new
                {
                    SchoolId = schoolId.Value,
                    Names = ep.Names,
                    UserName = ep.UserName,
                    ActionFunc = "update_username",
                    Permits = ep.Permits?.Select(p => new
                    {
                        p.ProfileId,
                        p.ModuleId,
                        p.CanView,
                        p.CanAdd,
                        p.CanEdit,
                        p.CanDelete,
                        p.CanArchive,
                        p.CanUnarchive
                    }).ToList()
                };

                // Call central helper
                var result = await ApiDataUpdateHelper.UpdateAndSyncAsync(
                    data: data,
                    endpoint: "epds",
                    apiKey: apiKey,
                    schoolId: schoolId.Value,
                    objectId: id,
                    module: _module
                );

                // Local writes happen only when the API reports success and returns row data;
                // otherwise its message is shown as an error.
                if (result.Success && result.DataJson != null)
                {
                    // The order matters. The returned rows are written locally, permits are
                    // refetched and the cache and list are reloaded before PermissionManager reads
                    // AppCache. The main window then applies them.
                    await LocalDbSyncHelper.SyncToLocalDbAsync<EmployeePassword>(result.DataJson);
                    await RefetchData.ReloadTableAsync<Permit>("perms");
                    // Gets past InitializeAsync's early return because _isInitialized was cleared
                    // above, so Employees, Modules and Epds are rebuilt from the reloaded cache.
                    await InitializeAsync();

                    // Reload permissions from AppCache
                    await PermissionManager.InitializeAsync();

                    // Apply permissions immediately to update UI
                    ((MainWindow)Application.Current.MainWindow).ApplyPermissions();

             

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
                // Runs on every path, including the early return for a missing key or school id.
                ep.IsBusy = false;
                _isInitialized = true;
            }
        }





        /// <summary>
        /// Sends the school id, names and the "update_password" action for the record's id, with
        /// the same flag handling as UpdateData.
        /// </summary>
        [RelayCommand]
        public async Task UpdatePassword(EpdModel ep)
        {
            try
            {
                ep.IsBusy = true;
                _isInitialized = false;

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var id = ep.Id;


                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                //Build generic update payload
                var data = new
                {
                    SchoolId = schoolId.Value,
                    Names = ep.Names,
                    ActionFunc = "update_password"
                };

                // Call central helper
                var result = await ApiDataUpdateHelper.UpdateAndSyncAsync(
                    data: data,
                    endpoint: "epds",
                    apiKey: apiKey,
                    schoolId: schoolId.Value,
                    objectId: id,
                    module: _module
                );

                // Unlike UpdateData, success here only writes the returned rows and reinitializes
                // the page; permits are not refetched, and PermissionManager and the main window
                // are not refreshed.
                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<EmployeePassword>(result.DataJson);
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
                ep.IsBusy = false;
                _isInitialized = true;
            }
        }

    }
}
