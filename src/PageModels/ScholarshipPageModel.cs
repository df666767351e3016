/*
 * Drives a WPF page with three tabs: scholarships, scholarship applications, and students holding
 * scholarships. Each tab shows an observable list rebuilt from cached or fetched rows and filtered
 * by one shared search box and an include-archived switch; applications are also filtered by
 * status. Edit, archive, unarchive and delete commands send the change to the server through the
 * API helpers, write the returned JSON into the local database, then call InitializeAsync to
 * rebuild the lists. The _isInitialized flag keeps InitializeAsync and the filter handlers from
 * loading before the first load and during a write. Each loader cancels its own earlier run, so
 * rapid filter changes leave only the latest result.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LiveChartsCore.SkiaSharpView.Extensions;
using SchoolUI.Data.Entities;
using SchoolUI.Models;
using SchoolUI.Utilities;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace SchoolUI.PageModels;

public partial class ScholarshipPageModel : ObservableObject
{
    /// <summary>
    /// Does nothing, so every list stays null until InitializeAsync or one of the loaders assigns
    /// it; the view has to call InitializeAsync before any data appears.
    /// </summary>
    public ScholarshipPageModel()
    {
    }

    /// <summary>
    /// Replaced as a whole by LoadApplicationsAsync on each filter pass rather than edited in
    /// place, so any model reference held from an earlier pass is stale after a reload.
    /// </summary>
    [ObservableProperty]
    public partial ObservableCollection<ScholarshipApplicationModel> ScholarshipApplications { get; set; }

    /// <summary>
    /// Rebuilt as a new collection by LoadScholarshipsAsync; the detail panel finds items again by
    /// Id after a reload.
    /// </summary>
    [ObservableProperty]
    public partial ObservableCollection<ScholarshipModel> Scholarships { get; set; }

    [ObservableProperty]
    public partial ObservableCollection<ApplicationerModel> Applicationers { get; set; }
    
    /// <summary>
    /// Filled only by LoadStudentScholarshipsAsync, which reads through AppDataHelper instead of
    /// AppCache.
    /// </summary>
    [ObservableProperty]
    public partial ObservableCollection<StudentScholarshipModel> StudentScholarships { get; set; }

    /// <summary>
    /// Passed as the module argument to every save, update, archive, recovery and delete helper
    /// call in this class.
    /// </summary>
    public string _module = "Scholarship Applications Module";
    /// <summary>
    /// Bound to the status picker; "Select" is the starting value and means the list is not
    /// filtered by status.
    /// </summary>
    [ObservableProperty]
    public partial string? SelectedScholarshipStatus { get; set; } = "Select";
    /// <summary>
    /// The first entry, "Select", turns the status filter off; the other three are compared
    /// case-insensitively with each application's Status.
    /// </summary>
    public ObservableCollection<string> ScholarshipStatus { get; } = new ObservableCollection<string> { "Select", "Pending", "Approved", "Rejected" };

    partial void OnSelectedScholarshipStatusChanged(string? value)
    {
        // Reloads only after the first InitializeAsync has run and while no write command has
        // cleared the flag, so setting the default value does not start a load.
        if (_isInitialized)
            _ = LoadApplicationsAsync();
    }

    /// <summary>
    /// Shows or hides the form panel; the commands in this class never set it.
    /// </summary>
    [ObservableProperty]
    public partial bool IsFormVisible { get; set; }
    [ObservableProperty]
    public partial bool IsAddScholarshipFormVisible { get; set; }
    /// <summary>
    /// IsVisible and IsBusy swap the add-scholarship button for a busy indicator while
    /// AddScholarshipData runs, and both are restored in its finally block.
    /// </summary>
    [ObservableProperty]
    public partial bool IsVisible { get; set; } = true;
    [ObservableProperty]
    public partial bool IsBusy { get; set; }
    [ObservableProperty]
    public partial bool IsFilterBusy { get; set; }
    /// <summary>
    /// Goes false while a loader is filtering and back to true when it finishes, the opposite
    /// direction from IsFilterBusy.
    /// </summary>
    [ObservableProperty]
    public partial bool IsScreenBusy { get; set; } = true;
    /// <summary>
    /// When true, rows whose IsArchived is "yes" in any letter case are kept by all three loaders.
    /// </summary>
    [ObservableProperty]
    public partial bool IncludeArchived { get; set; }
    partial void OnIncludeArchivedChanged(bool value)
    {
        // A new value rebuilds the lists with archived rows added or dropped; each loader cancels
        // any earlier run of the same kind.
        if (_isInitialized)
            _ = LoadApplicationsAsync();
        _ = LoadScholarshipsAsync();
        _ = LoadStudentScholarshipsAsync();
    }

    [ObservableProperty]
    public partial string? Message { get; set; }
    [ObservableProperty]
    public partial string? SearchText { get; set; }
    /// <summary>
    /// One search box drives all three tabs, so a new value rebuilds each list, each with its own
    /// matched fields.
    /// </summary>
    partial void OnSearchTextChanged(string? value)
    {
        if (_isInitialized)
            _ = LoadApplicationsAsync();
        _ = LoadScholarshipsAsync();
        _ = LoadStudentScholarshipsAsync();
    }

    /// <summary>
    /// False until the first InitializeAsync completes its loads. Write commands set it to false so
    /// that their own call to InitializeAsync reloads instead of returning early, and set it back
    /// to true in finally.
    /// </summary>
    private bool _isInitialized;
   
    /// <summary>
    /// IsRefreshVisible and IsRefreshBusy swap the refresh button for a busy indicator while
    /// Refresh runs.
    /// </summary>
    [ObservableProperty]
    public partial bool IsRefreshVisible { get; set; } = true;

    [ObservableProperty]
    public partial bool IsRefreshBusy { get; set; } 


    [RelayCommand]
    public async Task Refresh()
    {
        // The flags are restored only if both awaits complete; an exception from either call
        // leaves the button hidden and the indicator showing.
        IsRefreshVisible = false;
        IsRefreshBusy = true;
        // Clearing the flag is what makes InitializeAsync go past its early return and reload all
        // three lists.
        _isInitialized = false;
        // Marking the cache uninitialized makes CacheInitializer fill it again instead of keeping
        // the data it already holds.
        AppCache.IsInitialized = false;
        await CacheInitializer.InitializeAsync();
        await InitializeAsync();
        IsRefreshVisible = true;
        IsRefreshBusy = false;
    }

    /// <summary>
    /// Refills the cache on every call, then loads the lists only when _isInitialized is false. A
    /// second call on an open page therefore refreshes AppCache but does not rebuild the lists.
    /// </summary>
    public async Task InitializeAsync()
    {
        AppCache.IsInitialized = false;
        await CacheInitializer.InitializeAsync();
        await Task.Delay(1500);

        // Checked only after the cache refill and delay, so callers that cleared the flag get
        // fresh data in the rebuilt lists.
        if (_isInitialized)
            return;

        // Set before the loads start, so filter-change handlers that fire during them run their
        // own reloads instead of being skipped.
        _isInitialized = true;

        // The application and scholarship loads are awaited, so those lists are filled when this
        // method returns; the student-scholarship load is not awaited and swaps in its own
        // collection when it finishes.
        await LoadApplicationsAsync();
        await LoadScholarshipsAsync();
        LoadStudentScholarshipsAsync();
    }

    // Add Scholarship
    [ObservableProperty]
    public partial bool IsDetailsVisible { get; set; }

    /// <summary>
    /// Expands or collapses a scholarship row: "auto" becomes "46", and any other value, including
    /// null, becomes "auto".
    /// </summary>
    [RelayCommand]
    private void ToggleHeightOne(ScholarshipModel? cls)
    {
        cls.Height = cls.Height == "auto" ? "46" : "auto";
    }

    /// <summary>
    /// Does the same height switch for an application row.
    /// </summary>
    [RelayCommand]
    private void ToggleHeightTwo(ScholarshipApplicationModel? cls)
    {
        cls.Height = cls.Height == "auto" ? "46" : "auto";
    }

    /// <summary>
    /// Flips the add-scholarship form between shown and hidden; a successful save also hides it.
    /// </summary>
    [RelayCommand]
    private void ToggleAddScholarshipFormVisibility()
    {
        IsAddScholarshipFormVisible = !IsAddScholarshipFormVisible;
    }

    /// <summary>
    /// Each list has its own token source, so a new load of one list cancels only the earlier load
    /// of that same list.
    /// </summary>
    private CancellationTokenSource? _applicationsFilterCts;
    private CancellationTokenSource? _scholarshipFilterCts;
    private CancellationTokenSource? _studentscholarshipFilterCts;

    /// <summary>
    /// Rebuilds Scholarships from AppCache.SchoolScholarships. It cancels the previous run, waits
    /// 100 ms as a debounce, then filters by archived state and search text. If search text changes
    /// from "a" to "ab" within 100 ms, the "a" run is cancelled during its delay and only the "ab"
    /// run assigns the list.
    /// </summary>
    private async Task LoadScholarshipsAsync()
    {
        _scholarshipFilterCts?.Cancel();
        _scholarshipFilterCts = new CancellationTokenSource();
        var token = _scholarshipFilterCts.Token;

        try
        {
            // Cancellation during this delay throws OperationCanceledException, which the catch
            // below absorbs silently.
            await Task.Delay(100, token);
            IsScreenBusy = false;
            IsFilterBusy = true;
            // Trimmed and lowercased once, so " Merit " is compared as "merit".
            var query = SearchText?.Trim().ToLower();

            var all = AppCache.SchoolScholarships;

            // Checked before and after the filter, so a run cancelled during it never replaces the
            // newer run's list.
            token.ThrowIfCancellationRequested();

            var filtered = all
                .Where(a =>
                {
                    // A null IsArchived is not "yes", so such rows count as active and always stay
                    // in the list.
                    var archivedMatch = IncludeArchived || a.IsArchived?.ToLower() != "yes";
                    // Matches substrings in Title or Amount; a null field never matches. Example:
                    // query "500" keeps an item whose Amount is "1500".
                    var queryMatch = string.IsNullOrWhiteSpace(query) ||
                                    a.Title?.ToLower().Contains(query) == true ||
                                    a.Amount?.ToLower().Contains(query) == true;

                    return archivedMatch && queryMatch;
                })
                .Select(a => new ScholarshipModel(a))
                .ToList();

            token.ThrowIfCancellationRequested();

            // Assigning a new collection raises one property change for the whole list instead of
            // one per item.
            Scholarships = new ObservableCollection<ScholarshipModel>(filtered);
            // If a run is cancelled after setting the busy flags, they stay set until the newer
            // run reaches these lines.
            IsScreenBusy = true;
            IsFilterBusy = false;
        }
        catch (OperationCanceledException) { }
    }

    /// <summary>
    /// Opens the scholarship detail panel. It copies the current values into the Edit fields so
    /// that changes are made on drafts, and closing without saving leaves the displayed values
    /// unchanged.
    /// </summary>
    [RelayCommand]
    private void ScholarshipsToggle(ScholarshipModel dt)
    {
        // Nothing opens before the first load has created the list.
        if (Scholarships == null)
            return;

        SelectedScholarshipDetail = dt;

        dt.EditTitle = dt.Title;
        dt.EditAmount = dt.Amount;
        dt.EditElig = dt.Elig; 
        dt.EditDeadline = dt.Deadline;
        dt.EditDetails = dt.Details;  
        IsScholarshipDetailsVisible = true;            
    }

    /// <summary>
    /// Hides the panel and clears the selection; any Edit values left on the model are overwritten
    /// the next time it opens.
    /// </summary>
    [RelayCommand]
    private void CloseScholarshipDetails()
    {
        IsScholarshipDetailsVisible = false;
        SelectedScholarshipDetail = null;
    }

    /// <summary>
    /// Finds a scholarship in the current list by Id. Returns null when the list does not exist yet
    /// or the Id was filtered out.
    /// </summary>
    private ScholarshipModel? GetScholarshipById(int id)
    {
        if (Scholarships == null)
            return null;

        return Scholarships.FirstOrDefault(b => b.Id == id);
    }

    /// <summary>
    /// Creates a scholarship on the server from the add form. On success it writes the returned
    /// JSON into the local database, clears the form and rebuilds the lists. The button state and
    /// _isInitialized are restored in finally on every path.
    /// </summary>
    [RelayCommand]
    public async Task AddScholarshipData()
    {
        try
        {
            IsVisible = false;
            IsBusy = true;
            // Cleared first so that the InitializeAsync call after a successful save reloads the
            // lists.
            _isInitialized = false;
            // Validate inputs
            if (string.IsNullOrWhiteSpace(STitle) || string.IsNullOrWhiteSpace(SDetails) || string.IsNullOrWhiteSpace(SAmount))
            {
                // Title, amount and details are required; eligibility and deadline may be empty.
                MessageBox.Show("Scholarship Title, Scholarship Amount and Scholarship Detail fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                IsBusy = false;
                IsVisible = true;
                return;
            }


            // The API key and school Id are read on each save rather than cached in this class.
            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();           

            // Check if API key and School ID are available
            if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
            {
                // This early return still runs the finally block, which restores the button and
                // _isInitialized.
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // For creating a new record, do not include a `UniqueRecordId`
            var dataObject = new 
            {
                schoolId = (int)schoolId!, 
                sname = STitle, 
                samount = SAmount,
                sdetails = SDetails,
                selig = SElig,
                deadline = SDeadline
            };

            // With no record Id in the payload, the "iships" endpoint treats the request as a
            // create; the helper returns Success, Message and DataJson.
            var result = await ApiDataSaveHelper.SaveAndSyncAsync(
                data: dataObject,
                endpoint: "iships",
                apiKey: apiKey!,
                schoolId: (int)schoolId,
                module: _module
            );
                        
            // A success flag with no DataJson is treated as a failure, and its Message is shown as
            // an error.
            if (result.Success && result.DataJson != null)
            {
                // Call syncing logic with the tracked JSON response
                await LocalDbSyncHelper.SyncToLocalDbAsync<SchoolScholarship>(result.DataJson);

                IsAddScholarshipFormVisible = false;

                // The form fields are cleared only after a successful save, so after a failure the
                // user can correct the input and submit again.
                SDetails = string.Empty;
                STitle = string.Empty;               
                SElig = string.Empty;
                SDeadline = string.Empty;

                // Runs while _isInitialized is still false, so it rebuilds all lists with the new
                // record.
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
            _isInitialized = true;
        }
    }

    /// <summary>
    /// Sends a scholarship's Edit fields to the server as an update of record data.Id. The local
    /// SchoolScholarship table is synced from the response, and the application and scholarship
    /// tables are re-pulled before the lists are rebuilt.
    /// </summary>
    [RelayCommand]
    public async Task UpdateScholarshipData(ScholarshipModel data)
    {
        try
        {
            data.IsVisible = false;
            data.IsBusy = true;
            // Cleared so that InitializeAsync reloads after the update; finally sets it back to
            // true.
            _isInitialized = false;
            // Validate inputs
            if (string.IsNullOrWhiteSpace(data.EditDetails) || string.IsNullOrWhiteSpace(data.EditTitle) || string.IsNullOrWhiteSpace(data.EditAmount))
            {
                // Details, title and amount must be present; eligibility and deadline may be
                // blank.
                MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                data.IsBusy = false;
                data.IsVisible = true;
                return;
            }


            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();
            // Read before the list reload, because the reload replaces every model and this Id is
            // how the panel finds the record again.
            var detailId = data.Id;
            // Check if API key and School ID are available
            if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Carries the Edit values, not the displayed ones, so the card keeps showing the old
            // values until the reload brings back the saved record.
            var dataObject = new
            {
                schoolId = (int)schoolId!,
                sname = data.EditTitle,
                samount = data.EditAmount,
                sdetails = data.EditDetails,
                selig = data.EditElig,
                deadline = data.EditDeadline
            };

            // The object Id names which record the "iships" endpoint updates.
            var result = await ApiDataUpdateHelper.UpdateAndSyncAsync(
                data: dataObject,
                endpoint: "iships",
                apiKey: apiKey!,
                schoolId: (int)schoolId,
                objectId: detailId,
                module: _module
            );


            if (result.Success && result.DataJson != null)
            {
                // Call syncing logic with the tracked JSON response
                await LocalDbSyncHelper.SyncToLocalDbAsync<SchoolScholarship>(result.DataJson);

                // Re-pulls these two tables so that their local copies match the server after the
                // change, before InitializeAsync reads the cache.
                await RefetchData.ReloadTableAsync<ScholarshipApplication>("scholarshipapps");
                await RefetchData.ReloadTableAsync<Scholarship>("scholarships");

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
            data.IsBusy = false;
            data.IsVisible = true;
            _isInitialized = true;
            // The reload replaced every ScholarshipModel, so the panel is reopened on the new
            // instance found by Id. If the record is now filtered out, nothing is reopened. After
            // validation failures and errors the same instance is found and keeps its edits.
            var updatedData = GetScholarshipById(data.Id);
            if(updatedData != null && !ReferenceEquals(updatedData, data))
                ScholarshipsToggle(updatedData);
        }
    }

    /// <summary>
    /// Asks the server to archive one scholarship. Only the table name goes in the body; the
    /// resource "iships" and the record Id travel as separate arguments. The returned record is
    /// synced locally, and the lists are rebuilt.
    /// </summary>
    [RelayCommand]
    public async Task ArchiveScholarshipData(ScholarshipModel data)
    {
        try
        {
            data.IsVisible = false;
            data.IsBusy = true;
            // Cleared so that InitializeAsync rebuilds the lists; restored in finally whether the
            // call succeeds or fails.
            _isInitialized = false;
            
            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();
            var detailId = data.Id;
            // Check if API key and School ID are available
            if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // The archive endpoint is shared by several tables, so the body names which table the
            // Id belongs to.
            var dataObject = new
            {
                tableName = "SchoolScholarship"
            };

            var result = await ApiDataArchiveHelper.ArchiveAndSyncAsync(
                data: dataObject,
                archiveEndpoint: "archive-data",
                "iships",
                apiKey: apiKey!,
                schoolId: (int)schoolId,
                objectId: detailId,
                module: _module
            );
            // On success the record comes back with its archived state, and the next filter pass
            // hides it unless IncludeArchived is on.
            if (result.Success && result.DataJson != null)
            {
                // Call syncing logic with the tracked JSON response
                
                await LocalDbSyncHelper.SyncToLocalDbAsync<SchoolScholarship>(result.DataJson);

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
            data.IsBusy = false;
            data.IsVisible = true;
            _isInitialized = true;
        }
    }

    /// <summary>
    /// Mirrors ArchiveScholarshipData through the "recover-data" endpoint, returning an archived
    /// scholarship to the active set.
    /// </summary>
    [RelayCommand]
    public async Task UnarchiveScholarshipData(ScholarshipModel data)
    {
        try
        {
            data.IsVisible = false;
            data.IsBusy = true;
            _isInitialized = false;

            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();
            var detailId = data.Id;
            // Check if API key and School ID are available
            if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            var dataObject = new
            {
                tableName = "SchoolScholarship"
            };

            // Like archiving, the body carries only the table name, and the resource and Id are
            // passed separately.
            var result = await ApiDataRecoveryHelper.UnarchiveAndSyncAsync(
                data: dataObject,
                recoveryEndpoint: "recover-data",
                "iships",
                apiKey: apiKey!,
                schoolId: (int)schoolId,
                objectId: detailId,
                module: _module
            );
            if (result.Success && result.DataJson != null)
            {
                // Call syncing logic with the tracked JSON response
               
                await LocalDbSyncHelper.SyncToLocalDbAsync<SchoolScholarship>(result.DataJson);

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
            data.IsBusy = false;
            data.IsVisible = true;
            _isInitialized = true;
        }
    }

    /// <summary>
    /// Permanently deletes a scholarship after a Yes/No confirmation. The local table is synced
    /// from the response, and the application and scholarship tables are re-pulled before the lists
    /// are rebuilt.
    /// </summary>
    [RelayCommand]
    public async Task DeleteScholarshipData(ScholarshipModel data)
    {
        try
        {
            data.IsVisible = false;
            data.IsBusy = true;
            _isInitialized = false;

            // Shown after the busy state is set, so the card stays in its busy state while the
            // dialog is open.
            var result = MessageBox.Show(
               "This action will permanently delete the record and any records connected to it so as to safeguard the integrity of the database.\n\nIt's safer to archive the record if it's linked to other data you may still need.\n\nAre you sure you want to permanently delete this record?",
               "Warning!",
               MessageBoxButton.YesNo,
               MessageBoxImage.Warning);

            // Any answer other than Yes returns here, and finally restores the card and
            // _isInitialized without contacting the server.
            if (result != MessageBoxResult.Yes)
            {
               
                return;
            }


            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();
            var detailId = data.Id;
            // Check if API key and School ID are available
            if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            var dataObject = new
            {
                tableName = "SchoolScholarship"
            };

            // The body names the table, and "iships" and the record Id identify what the shared
            // delete endpoint removes.
            var del_result = await ApiDataDeletionHelper.DeleteAndSyncAsync(
                data: dataObject,
                deleteEndpoint: "delete-data",
                "iships",
                apiKey: apiKey!,
                schoolId: (int)schoolId,
                objectId: detailId,
                module: _module
            );

            if (del_result.Success && del_result.DataJson != null)
            {
                // Call syncing logic with the tracked JSON response              

                await LocalDbSyncHelper.SyncToLocalDbAsync<SchoolScholarship>(del_result.DataJson);

                // Re-pulled because the confirmation text says connected records are deleted as
                // well, so the local copies of these tables must be refreshed.
                await RefetchData.ReloadTableAsync<ScholarshipApplication>("scholarshipapps");
                await RefetchData.ReloadTableAsync<Scholarship>("scholarships");

                await InitializeAsync();

                MessageBox.Show(del_result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                MessageBox.Show(del_result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        finally
        {            
            data.IsBusy = false;
            data.IsVisible = true;
            _isInitialized = true;
        }
    }





    // Applications
    private async Task LoadApplicationsAsync()
    {
        // Rebuilds ScholarshipApplications from AppCache.ScholarshipApplications, filtering by
        // archived state, status and search text. It uses the same cancel, debounce and assign
        // sequence as LoadScholarshipsAsync.
        _applicationsFilterCts?.Cancel();
        _applicationsFilterCts = new CancellationTokenSource();
        var token = _applicationsFilterCts.Token;

        try
        {
            // The 100 ms wait collapses quick successive filter changes into one pass.
            await Task.Delay(100, token);

            IsScreenBusy = false;
            IsFilterBusy = true;

            // Normalized so that "Approved" from the picker matches a stored status of "approved"
            // or "APPROVED".
            var selectedStatus = SelectedScholarshipStatus?.Trim().ToLower();
            var query = SearchText?.Trim().ToLower();

            var all = AppCache.ScholarshipApplications;
            token.ThrowIfCancellationRequested();

            var filtered = all
                .Where(a =>
                {
                    // Rows whose IsArchived is null count as active.
                    var archivedMatch = IncludeArchived || a.IsArchived?.ToLower() != "yes";

                    // An empty selection or "select" disables the status filter; otherwise only an
                    // exact, case-insensitive match passes, so "approved" does not match
                    // "pre-approved".
                    var statusMatch = string.IsNullOrEmpty(selectedStatus) ||
                                     selectedStatus == "select" ||
                                     a.Status?.ToLower() == selectedStatus;

                    // Search matches substrings of the record number or applicant names; rows with
                    // null values in both never match a non-empty query.
                    var queryMatch = string.IsNullOrWhiteSpace(query) ||
                                    a.RecordIdNumber?.ToLower().Contains(query) == true ||
                                    a.ApplicantNames?.ToLower().Contains(query) == true;



                    return archivedMatch && statusMatch && queryMatch;
                })
                .Select(a => new ScholarshipApplicationModel(a))
                .ToList();

            token.ThrowIfCancellationRequested();
            // Reached only if no newer load started during the filter, so an older result never
            // overwrites a newer one.
            ScholarshipApplications = new ObservableCollection<ScholarshipApplicationModel>(filtered);

            IsScreenBusy = true;
            IsFilterBusy = false;
        }
        catch (OperationCanceledException) { }
    }

    [ObservableProperty]
    public partial string? Bcolor { get; set; } = "LightGray";

    /// <summary>
    /// Shows the document viewer; DocumentDisplay sets it, and CloseDocument or a missing document
    /// clears it.
    /// </summary>
    [ObservableProperty]
    public partial bool IsDocumentFormVisible { get; set; }

    /// <summary>
    /// Holds the path of the document being viewed, taken from the application's matching field.
    /// </summary>
    [ObservableProperty]
    public partial string? SelectedDocument { get; set; }

    [ObservableProperty]
    public partial string? SelectedDocumentName { get; set; }

    /// <summary>
    /// Hides all three tab panels; each tab command then shows its own panel, so exactly one is
    /// visible after any tab switch.
    /// </summary>
    private void ResetTabs()
    {
        IsScholarshipsVisible =
        IsApplicationVisible =
        IsScholarshipStudentsVisible = false;
        
    }


    [ObservableProperty]
    public partial string? TabOneColor { get; set; } = "#012";
    [ObservableProperty]
    public partial string? TabOneText { get; set; } = "WhiteSmoke";
    [ObservableProperty]
    public partial string? TabTwoColor { get; set; } = "White";
    [ObservableProperty]
    public partial string? TabTwoText { get; set; } = "#012";
  
    [ObservableProperty]
    public partial string? TabThreeColor { get; set; } = "White";
    [ObservableProperty]
    public partial string? TabThreeText { get; set; } = "#012";
  

    /// <summary>
    /// The scholarships panel is visible at start, matching the starting brushes, which mark tab
    /// one as active.
    /// </summary>
    [ObservableProperty]
    public partial bool IsScholarshipsVisible { get; set; } = true;
    [ObservableProperty]
    public partial bool IsApplicationVisible { get; set; }
    [ObservableProperty]
    public partial bool IsScholarshipStudentsVisible { get; set; }   

    public string ActiveScholarTab { get; set; } = "One";

    /// <summary>
    /// Acolorz and Tcolorone style tab one, Bcolorz and Tcolortwo tab two, Ccolorz and Tcolorthree
    /// tab three. The active tab has a Transparent background and DarkCyan text; the inactive tabs
    /// have a DarkCyan background and White text.
    /// </summary>
    [ObservableProperty]
    public partial Brush? Acolorz { get; set; } = Brushes.Transparent;

    [ObservableProperty]
    public partial Brush? Bcolorz { get; set; } = Brushes.DarkCyan;

    [ObservableProperty]
    public partial Brush? Ccolorz { get; set; } = Brushes.DarkCyan;

    [ObservableProperty]
    public partial Brush? Tcolorone { get; set; } = Brushes.DarkCyan;

    [ObservableProperty]
    public partial Brush? Tcolortwo { get; set; } = Brushes.White;

    [ObservableProperty]
    public partial Brush? Tcolorthree { get; set; } = Brushes.White;


    /// <summary>
    /// Activates the scholarships tab. All six brushes are set on every switch, so the result does
    /// not depend on which tab was active before.
    /// </summary>
    [RelayCommand]
    private void ScholarOne()
    {
        ResetTabs();
        Acolorz = Brushes.Transparent;  // Set the Acolor to Transparent
        Tcolorone = Brushes.DarkCyan;  // Set the Tcolorone to DarkCyan for text
        Bcolorz = Brushes.DarkCyan;  // Set the Bcolor to DarkCyan for the border
        Tcolortwo = Brushes.White; // Set the Tcolortwo to White for the text
        Ccolorz = Brushes.DarkCyan;
        Tcolorthree = Brushes.White;

        IsScholarshipsVisible = true;
    }

    /// <summary>
    /// Activates the applications tab, with tab two styled as active and the other two as inactive.
    /// </summary>
    [RelayCommand]
    private void ScholarTwo()
    {
        ResetTabs();
        Bcolorz = Brushes.Transparent;  // Set the Bcolor to Transparent
        Tcolortwo = Brushes.DarkCyan;  // Set the Tcolortwo to DarkCyan for text
        Acolorz = Brushes.DarkCyan;  // Set the Acolor to DarkCyan for the border
        Tcolorone = Brushes.White; // Set the Tcolorone to White for the text
        Ccolorz = Brushes.DarkCyan;
        Tcolorthree = Brushes.White;

        IsApplicationVisible = true;
    }

    /// <summary>
    /// Activates the students-with-scholarships tab, with tab three styled as active.
    /// </summary>
    [RelayCommand]
    private void ScholarThree()
    {
        ResetTabs();
        Ccolorz = Brushes.Transparent;  // Set the Ccolor to Transparent
        Tcolorthree = Brushes.DarkCyan;  // Set the Tcolorthree to DarkCyan for text
        Acolorz = Brushes.DarkCyan;  // Set the Acolor to DarkCyan for the border
        Tcolorone = Brushes.White; // Set the Tcolorone to White for the text
        Bcolorz = Brushes.DarkCyan;
        Tcolortwo = Brushes.White;

        IsScholarshipStudentsVisible = true;
    }

    

    /// <summary>
    /// Bound to the add-scholarship form and read by AddScholarshipData as sname, samount, selig,
    /// deadline and sdetails.
    /// </summary>
    [ObservableProperty] public partial string? STitle { get; set; }
    [ObservableProperty] public partial string? SAmount { get; set; }
    [ObservableProperty] public partial string? SElig { get; set; }
    [ObservableProperty] public partial string? SDeadline { get; set; }
    [ObservableProperty] public partial string? SDetails { get; set; }


    /// <summary>
    /// The scholarship shown in the detail panel; it is set together with
    /// IsScholarshipDetailsVisible and cleared on close.
    /// </summary>
    [ObservableProperty]
    public partial ScholarshipModel? SelectedScholarshipDetail { get; set; }

    [ObservableProperty]
    public partial bool IsScholarshipDetailsVisible { get; set; }
    /// <summary>
    /// The application shown in the application detail panel, set by ToggleDetails and cleared when
    /// the panel closes or the record is archived or deleted.
    /// </summary>
    [ObservableProperty]
    public partial ScholarshipApplicationModel? SelectedDetail { get; set; }

    /// <summary>
    /// Rebuilds StudentScholarships from AppDataHelper rather than from AppCache, matching search
    /// text against student and scholarship names. It shares the cancel-and-debounce sequence of
    /// the other two loaders.
    /// </summary>
    private async Task LoadStudentScholarshipsAsync()
    {
        _studentscholarshipFilterCts?.Cancel();
        _studentscholarshipFilterCts = new CancellationTokenSource();
        var token = _studentscholarshipFilterCts.Token;

        try
        {
            await Task.Delay(100, token);
            IsScreenBusy = false;
            IsFilterBusy = true;
            var query = SearchText?.Trim().ToLower();

            // Because this fetch is awaited, a newer call can cancel this run while it waits; the
            // check below then drops this result.
            var all = await AppDataHelper.GetAllStudentScholarshipsAsync();

            token.ThrowIfCancellationRequested();

            // Archived filtering follows the same rule as the other lists: null or anything other
            // than "yes" counts as active.
            var filtered = all
                .Where(a =>
                {
                    var archivedMatch = IncludeArchived || a.IsArchived?.ToLower() != "yes";
                    var queryMatch = string.IsNullOrWhiteSpace(query) ||
                                    a.StudentNames?.ToLower().Contains(query) == true ||
                                    a.ScholarshipName?.ToLower().Contains(query) == true;

                    return archivedMatch && queryMatch;
                })
                .Select(a => new StudentScholarshipModel(a))
                .ToList();

            token.ThrowIfCancellationRequested();

            StudentScholarships = new ObservableCollection<StudentScholarshipModel>(filtered);
            IsScreenBusy = true;
            IsFilterBusy = false;
        }
        catch (OperationCanceledException) { }
    }

    /// <summary>
    /// Receives a tuple of application and document key from the view. It looks up the stored path
    /// for that key and opens the viewer under a readable title.
    /// </summary>
    [RelayCommand]
    private void DocumentDisplay((ScholarshipApplicationModel item, string type) data)
    {
        var (item, type) = data;

        // An unknown key yields null, so it takes the same missing-document path as an empty
        // field.
        string? path = type switch
        {
            "photo" => item.Photo,
            "nationalid" => item.NationalId,
            "bcert" => item.Bcert,
            "pid" => item.ParentNationalId,
            "tscript" => item.Transcript,
            "rpcard" => item.ReportCard,
            "adminletter" => item.AdmissionLetter,
            "schidcard" => item.SchoolIdCard,
            "recletter" => item.RecommendationLetter,
            "finrep" => item.FinancialReport,
            "achieve" => item.Achievements,
            "essay" => item.Essay,
            "med" => item.MedicalReport,
            _ => null
        };

        // Whitespace-only paths count as missing. The viewer is hidden so that an earlier document
        // is not left showing under the wrong application.
        if (string.IsNullOrWhiteSpace(path))
        {
            MessageBox.Show("The document was not provided by the applicant.",
                            "Missing Document", MessageBoxButton.OK, MessageBoxImage.Information);
            IsDocumentFormVisible = false;
            return;
        }

        // Set before the title, and both are set before the viewer is shown, so the view binds a
        // complete pair.
        SelectedDocument = path;

        // Uses the same keys as the path lookup above; "Document" is the fallback title for
        // unknown keys, which are already rejected before this point.
        string? friendlyName = type switch
        {
            "photo" => "Passport Photo",
            "nationalid" => "National ID",
            "bcert" => "Birth Certificate",
            "pid" => "Parent ID",
            "tscript" => "Transcript",
            "rpcard" => "Report Card",
            "adminletter" => "Admission Letter",
            "schidcard" => "School ID Card",
            "recletter" => "Recommendation Letter",
            "finrep" => "Financial Report",
            "achieve" => "Achievements",
            "essay" => "Essay",
            "med" => "Medical Report",
            _ => "Document"
        };

        SelectedDocumentName = friendlyName;
        IsDocumentFormVisible = true;
    }



    /// <summary>
    /// Hides the viewer but keeps SelectedDocument, which the next DocumentDisplay call overwrites.
    /// </summary>
    [RelayCommand]
    private void CloseDocument()
    {
        IsDocumentFormVisible = false;
    }

    /// <summary>
    /// Opens the application detail panel and copies Status and Notes into the Edit fields, so a
    /// status change is a draft until UpdateData sends it.
    /// </summary>
    [RelayCommand]
    private void ToggleDetails(ScholarshipApplicationModel? cls)
    {
        if (ScholarshipApplications == null)
            return;

        SelectedDetail = cls;

        cls.EditStatus = cls.Status;
        cls.EditNotes = cls.Notes;
        IsDetailsVisible = true;        
    }

    [RelayCommand]
    private void CloseDetails()
    {
        IsDetailsVisible = false;
        SelectedDetail = null;
    }

    /// <summary>
    /// Finds an application in the current list by Id, or returns null when there is no list yet or
    /// the record was filtered out.
    /// </summary>
    private ScholarshipApplicationModel? GetClsById(int appId)
    {
        if (ScholarshipApplications == null)
            return null;

        return ScholarshipApplications.FirstOrDefault(b => b.Id == appId);
    }

    /// <summary>
    /// Sends an application's new status and notes to the "scholarshipapps" endpoint. It syncs the
    /// local application table, re-pulls the "iships" table, rebuilds the lists, and leaves the
    /// detail panel open on the refreshed record.
    /// </summary>
    [RelayCommand]
    public async Task UpdateData(ScholarshipApplicationModel? ap)
    {
        try
        {
            ap.IsVisible = false;
            ap.IsBusy = true;
            // Cleared so that the InitializeAsync call reloads the lists; restored in finally.
            _isInitialized = false;
            // Validate inputs
            if (ap.EditStatus == "Approved" || ap.EditStatus == "Rejected")
            {
                // Remarks are required only when the new status is Approved or Rejected; a Pending
                // update may have empty notes.
                if (string.IsNullOrWhiteSpace(ap.EditNotes) )
                {
                    MessageBox.Show("Must Provide Remarks on application status update.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    ap.IsBusy = false;
                    ap.IsVisible = true;
                    return;
                }
            }
            

            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();
            var appId = ap.Id;
            // Check if API key and School ID are available
            if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Only status and notes are sent, along with the school Id; the other application
            // fields are not part of this update.
            var dataObject = new
            {
                schoolId = (int)schoolId!,                
                status = ap.EditStatus,
                notes = ap.EditNotes
            };

            // The same update helper used for scholarships, here pointed at the applications
            // endpoint with the application's Id.
            var result = await ApiDataUpdateHelper.UpdateAndSyncAsync(
                data: dataObject,
                endpoint: "scholarshipapps",
                apiKey: apiKey!,
                schoolId: (int)schoolId,
                objectId: appId,
                module: _module
            );


            if (result.Success && result.DataJson != null)
            {
                // Call syncing logic with the tracked JSON response
                await LocalDbSyncHelper.SyncToLocalDbAsync<ScholarshipApplication>(result.DataJson);

                // Update LocalDB
                await RefetchData.ReloadTableAsync<SchoolScholarship>("iships");

                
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
            ap.IsBusy = false;
            ap.IsVisible = true;
            _isInitialized = true;
            // The reload replaced every model, so the panel is reopened on the new instance, which
            // carries the saved status and notes in its Edit fields.
            var upClass = GetClsById(ap.Id);
            if (upClass is not null && !ReferenceEquals(upClass, ap))
                ToggleDetails(upClass);

            // Forces the panel open on every path, including validation failures and errors, where
            // the original instance still holds the user's draft.
            IsDetailsVisible = true;
        }
    }

    /// <summary>
    /// Archives one application through the shared archive endpoint, then closes its detail panel
    /// and rebuilds the lists.
    /// </summary>
    [RelayCommand]
    public async Task ArchiveData(ScholarshipApplicationModel? ap)
    {
        try
        {
            ap.IsVisible = false;
            ap.IsBusy = true;
            _isInitialized = false;

            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();
            var appId = ap.Id;
            // Check if API key and School ID are available
            if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            var dataObject = new
            {
                tableName = "ScholarshipApplication"
            };

            var result = await ApiDataArchiveHelper.ArchiveAndSyncAsync(
                data: dataObject,
                archiveEndpoint: "archive-data",
                "scholarshipapps",
                apiKey: apiKey!,
                schoolId: (int)schoolId,
                objectId: appId,
                module: _module
            );
            if (result.Success && result.DataJson != null)
            {
                // Call syncing logic with the tracked JSON response
                await LocalDbSyncHelper.SyncToLocalDbAsync<ScholarshipApplication>(result.DataJson);

                // The panel is closed before the reload, because the archived record disappears
                // from the list unless IncludeArchived is on.
                SelectedDetail = null;
                IsDetailsVisible = false;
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
            ap.IsBusy = false;
            ap.IsVisible = true;
            _isInitialized = true;

        }
    }

    /// <summary>
    /// Restores an archived application through the "recover-data" endpoint, syncs the returned
    /// record locally and rebuilds the lists.
    /// </summary>
    [RelayCommand]
    public async Task UnarchiveData(ScholarshipApplicationModel? ap)
    {
        try
        {
            ap.IsVisible = false;
            ap.IsBusy = true;
            _isInitialized = false;

            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();
            var appId = ap.Id;
            // Check if API key and School ID are available
            if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            var dataObject = new
            {
                tableName = "ScholarshipApplication"
            };

            // The body carries only the table name; "scholarshipapps" and the application Id are
            // passed separately.
            var result = await ApiDataRecoveryHelper.UnarchiveAndSyncAsync(
                data: dataObject,
                recoveryEndpoint: "recover-data",
                "scholarshipapps",
                apiKey: apiKey!,
                schoolId: (int)schoolId,
                objectId: appId,
                module: _module
            );
            if (result.Success && result.DataJson != null)
            {
                // Call syncing logic with the tracked JSON response
                await LocalDbSyncHelper.SyncToLocalDbAsync<ScholarshipApplication>(result.DataJson);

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
            ap.IsBusy = false;
            ap.IsVisible = true;
            _isInitialized = true;

        }
    }

    /// <summary>
    /// Permanently deletes an application after a Yes/No confirmation. It syncs the local table,
    /// re-pulls the scholarship table and rebuilds the lists; the detail panel is closed whatever
    /// the outcome.
    /// </summary>
    [RelayCommand]
    public async Task DeleteData(ScholarshipApplicationModel? ap)
    {
        try
        {
            ap.IsVisible = false;
            ap.IsBusy = true;
            _isInitialized = false;

            var result = MessageBox.Show(
               "This action will permanently delete the record and any records connected to it so as to safeguard the integrity of the database.\n\nIt's safer to archive the record if it's linked to other data you may still need.\n\nAre you sure you want to permanently delete this record?",
               "Warning!",
               MessageBoxButton.YesNo,
               MessageBoxImage.Warning);

            // A No answer still passes through finally, which closes the detail panel even though
            // nothing was deleted.
            if (result != MessageBoxResult.Yes)
            {

                return;
            }


            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();
            var appId = ap.Id;
            // Check if API key and School ID are available
            if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            var dataObject = new
            {
                tableName = "ScholarshipApplication"
            };

            var del_result = await ApiDataDeletionHelper.DeleteAndSyncAsync(
                data: dataObject,
                deleteEndpoint: "delete-data",
                "scholarshipapps",
                apiKey: apiKey!,
                schoolId: (int)schoolId,
                objectId: appId,
                module: _module
            );

            if (del_result.Success && del_result.DataJson != null)
            {
                // Call syncing logic with the tracked JSON response              

                await LocalDbSyncHelper.SyncToLocalDbAsync<ScholarshipApplication>(del_result.DataJson);

                // The local scholarship table is re-pulled after an application is deleted, before
                // the lists are rebuilt.
                await RefetchData.ReloadTableAsync<SchoolScholarship>("iships");

                await InitializeAsync();

                MessageBox.Show(del_result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                MessageBox.Show(del_result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        finally
        {
            ap.IsBusy = false;
            ap.IsVisible = true;
            // Cleared on every path, because a deleted record's model no longer exists in the
            // rebuilt list.
            SelectedDetail = null;
            IsDetailsVisible = false;
            _isInitialized = true;
        }
    }
}
