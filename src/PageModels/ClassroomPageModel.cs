/*
 * Drives a classroom page: it shows a filtered list of classrooms built from an in-memory
 * application cache, with a form for adding rooms and a details panel for editing them.
 * InitializeAsync reloads the cache, builds the room-type list with a placeholder entry, sets
 * _isInitialized and then calls ClassroomsLoad, which filters AppCache.Classrooms by SearchText
 * and IncludeArchived. The add, update, archive, unarchive and delete commands send a request
 * through an API helper and write the returned data into the local database. On success they call
 * InitializeAsync to rebuild the list. Each of these commands clears _isInitialized while it runs,
 * so property-change handlers do not start a filter, and sets it again in its finally block.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SchoolUI.Data.Entities;
using SchoolUI.Models;
using SchoolUI.Utilities;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace SchoolUI.PageModels;

public partial class ClassroomPageModel : ObservableObject
{
    /// <summary>
    /// Replaced as a whole by each completed ClassroomsLoad and null until the first load, which is
    /// why ToggleDetails and GetClsById check it first.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<ClassroomModel> classrooms;

    /// <summary>
    /// Index 0 always holds the "Select" placeholder with Id -1, followed by the cached types.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<ClassroomTypeModel> classroomTypes;

    /// <summary>
    /// Starts as the placeholder; AddData rejects the form unless the selected Id is greater than
    /// zero.
    /// </summary>
    [ObservableProperty]
    private ClassroomTypeModel selectedRoomType;

    [ObservableProperty]
    private string roomName;

    /// <summary>
    /// Nullable so the form can be empty; a null value becomes an empty string in AddData's
    /// TryParse check and fails validation.
    /// </summary>
    [ObservableProperty]
    private int? roomCapacity;

    /// <summary>
    /// Each change calls OnSearchTextChanged, which re-filters only once initialization has
    /// finished.
    /// </summary>
    [ObservableProperty]
    private string searchText;

    /// <summary>
    /// When false, rooms whose IsArchived text is "yes" in any letter case are filtered out.
    /// </summary>
    [ObservableProperty]
    private bool includeArchived;

    [ObservableProperty]
    private bool isClassroomFormVisible;

    /// <summary>
    /// AddData sets this false and IsBusy true while it runs, and restores both in finally.
    /// </summary>
    [ObservableProperty]
    private bool isVisible = true;

    [ObservableProperty]
    private bool isBusy;

    [ObservableProperty]
    private bool isFilterBusy;

    /// <summary>
    /// ClassroomsLoad sets this false when filtering starts and back to true once the new list is
    /// assigned.
    /// </summary>
    [ObservableProperty]
    private bool isScreenBusy = true;

    /// <summary>
    /// Gate for the change handlers and for the early return in InitializeAsync; the write commands
    /// clear it during their work.
    /// </summary>
    private bool _isInitialized;

    [ObservableProperty]
    private string message;

    /// <summary>
    /// Refresh hides its trigger and shows IsRefreshBusy until the reload completes.
    /// </summary>
    [ObservableProperty]
    private bool isRefreshVisible = true;

    [ObservableProperty]
    private bool isRefreshBusy;

    /// <summary>
    /// The room shown in the details panel; DeleteData's finally block always clears it.
    /// </summary>
    [ObservableProperty]
    private ClassroomModel selectedDetail;

    [ObservableProperty]
    private bool isDetailsVisible;

    /// <summary>
    /// Each ClassroomsLoad cancels the previous source, so only the most recent call that survives
    /// its delay assigns Classrooms.
    /// </summary>
    private CancellationTokenSource _roomFilterCts;
    /// <summary>
    /// Passed as the last argument to every API helper call on this page.
    /// </summary>
    public string _module = "Classrooms Module";

    [RelayCommand]
    public async Task Refresh()
    {
        IsRefreshVisible = false;
        IsRefreshBusy = true;

        // Both flags are cleared so that InitializeAsync rebuilds the lists instead of returning
        // after its delay.
        _isInitialized = false;
        AppCache.IsInitialized = false;
        await CacheInitializer.InitializeAsync();

        await InitializeAsync();

        IsRefreshVisible = true;
        IsRefreshBusy = false;
    }

    public async Task InitializeAsync()
    {
        // The cache flag is cleared on every call, even when _isInitialized is already set, so the
        // cache step always runs before the early-return check.
        AppCache.IsInitialized = false;
        await CacheInitializer.InitializeAsync();

        // This fixed wait of about 1.5 seconds applies on every call, including the early-return
        // path.
        await Task.Delay(1500);

        // Once initialized, the call ends after the cache step and the delay, without rebuilding
        // the types or the classrooms.
        if (_isInitialized)
            return;

        // Builds the type list on a pool thread from AppCache.ClassroomTypes and puts a
        // placeholder with Id -1 at index 0, so the picker shows "Select" and the Id > 0 checks
        // reject it.
        var result = await Task.Run(async () =>
        {
            var types = AppCache.ClassroomTypes.Select(x => new ClassroomTypeModel(x)).ToList();
            var selected = new ClassroomTypeModel(new Data.Entities.ClassroomType { Id = -1, Name = "Select" });
            types.Insert(0, selected);
            return (new ObservableCollection<ClassroomTypeModel>(types), selected);
        });

        // Assigned after the await, so the bound properties change outside the pool-thread work.
        ClassroomTypes = result.Item1;
        SelectedRoomType = result.selected;

        // Set before loading, so search or archive changes made from now on trigger a new filter.
        _isInitialized = true;
        await ClassroomsLoad();
    }

    [RelayCommand]
    private void ToggleFormVisibility()
    {
        IsClassroomFormVisible = !IsClassroomFormVisible;
    }

    [RelayCommand]
    private void ToggleDetails(ClassroomModel cls)
    {
        // Does nothing until the list has loaded; the cls argument itself is not null-checked.
        if (Classrooms == null)
            return;

        SelectedDetail = cls;

        // Finds the room's type in ClassroomTypes by Id; EditRoomType becomes null when no type
        // matches or the list is unset.
        var rtypeid = cls.RoomTypeId;

        cls.EditRoomType = ClassroomTypes
            ?.FirstOrDefault(t => t.Id == rtypeid);

        // Copies the current values into the Edit fields, so the displayed values stay unchanged
        // until an update succeeds and the list is rebuilt.
        cls.EditRoomName = cls.RoomName;
        cls.EditRoomCapacity = cls.RoomCapacity;

        IsDetailsVisible = true;
    }

    [RelayCommand]
    private void CloseDetails()
    {
        IsDetailsVisible = false;
        SelectedDetail = null;
    }

    private async Task ClassroomsLoad()
    {
        // Debounce: if typing "a" then "ab" starts two loads within 300 ms, the first one's delay
        // throws on cancellation and only the second filters.
        _roomFilterCts?.Cancel();
        _roomFilterCts = new CancellationTokenSource();
        var token = _roomFilterCts.Token;

        try
        {
            // Throws OperationCanceledException when a newer call cancels this token, which ends
            // this load in the catch below.
            await Task.Delay(300, token);

            IsScreenBusy = false;
            IsFilterBusy = true;

            // Cache trimmed lowercased search text outside LINQ
            var searchTextChar = SearchText?.Trim().ToLower() ?? string.Empty;

            // Keeps a room when both conditions hold. Example: search "lab" matches a RoomName
            // "Chem Lab" or a type name containing "lab". A null IsArchived counts as not
            // archived, because null is not equal to "yes".
            var filtered = AppCache.Classrooms
                .Where(c =>
                {
                    // Evaluate IncludeArchived FIRST (simple bool, no method call)
                    var archivedCondition = IncludeArchived || c.IsArchived?.ToLower() != "yes";

                    // An empty or whitespace search matches every room; null room or type names
                    // never match a non-empty search.
                    var searchCondition = string.IsNullOrWhiteSpace(searchTextChar) ||
                        (c.RoomName?.ToLower().Contains(searchTextChar) ?? false) ||
                        (c.ClassRoomTypeName?.ToLower().Contains(searchTextChar) ?? false);

                    return searchCondition && archivedCondition;
                })
                .Select(c => new ClassroomModel(c))
                .ToList();

            // Checks once more before assigning, so a load cancelled after its delay does not
            // replace the list.
            token.ThrowIfCancellationRequested();

            // Builds new ClassroomModel instances, so models held elsewhere, such as
            // SelectedDetail, are no longer in the list afterwards.
            Classrooms = new ObservableCollection<ClassroomModel>(filtered);

            IsScreenBusy = true;
            IsFilterBusy = false;
        }
        catch (OperationCanceledException)
        {
            // Debounced/cancelled — safe to ignore
        }
    }

    [RelayCommand]
    public async Task AddData()
    {
        try
        {
            IsVisible = false;
            IsBusy = true;
            _isInitialized = false;

            // Rejects the placeholder or a null type, an empty name, and a missing, zero or
            // negative capacity. Example: RoomCapacity 30 becomes "30", parses to 30 and passes;
            // null becomes "" and fails.
            if (!(SelectedRoomType?.Id > 0) || string.IsNullOrWhiteSpace(RoomName) || !int.TryParse(RoomCapacity.ToString(), out int capacity) || capacity <= 0)
            {
                MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                // Returning still runs finally, which restores the busy flags and also hides the
                // form.
                return;
            }

            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();

            // A null school Id counts as zero here, so it fails the same check as a non-positive
            // one.
            if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // The payload sends the nullable RoomCapacity property, not the parsed capacity; the
            // property names in the anonymous object are what the request carries.
            var result = await ApiDataSaveHelper.SaveAndSyncAsync(
               new {
                   schoolId = schoolId.Value,
                   RoomTypeID = SelectedRoomType!.Id,
                   RoomName,
                   RoomCapacity
               }, "classrooms", apiKey, schoolId.Value, _module);

            // Success without DataJson is treated as a failure, and result.Message is shown in the
            // error box.
            if (result.Success && result.DataJson != null)
            {
                // Writes the returned record locally first; InitializeAsync then reloads the cache
                // and rebuilds the list.
                await LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.Classroom>(result.DataJson);

                // Reset fields
                RoomName = string.Empty;
                RoomCapacity = null;
                IsClassroomFormVisible = false;

                // _isInitialized is false at this point, so InitializeAsync rebuilds the lists
                // instead of returning early.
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
            IsClassroomFormVisible = false;
            // Restores the gate even after validation failures or exceptions, so later search
            // edits re-filter again.
            _isInitialized = true;
        }
    }

    /// <summary>
    /// Linear search by Id over the current list; returns null when the list is unset or no room
    /// has that Id.
    /// </summary>
    private ClassroomModel? GetClsById(int clsId)
    {
        if (Classrooms == null)
            return null;

        return Classrooms.FirstOrDefault(b => b.Id == clsId);
    }

    [RelayCommand]
    public async Task UpdateData(ClassroomModel classroom)
    {
        try
        {
            classroom.IsVisible = false;
            classroom.IsBusy = true;
            _isInitialized = false;

            // Same rules as AddData, applied to the Edit fields that ToggleDetails filled in.
            if (!(classroom.EditRoomType?.Id > 0) || string.IsNullOrWhiteSpace(classroom.EditRoomName) || !int.TryParse(classroom.EditRoomCapacity.ToString(), out int capacity) || capacity <= 0)
            {
                MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();
            var clsId = classroom.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Unlike AddData, the room's Id is passed, so the helper targets an existing record.
            var result = await ApiDataUpdateHelper.UpdateAndSyncAsync(
               new
               {
                   schoolId = schoolId.Value,
                   RoomTypeID = classroom.EditRoomType!.Id,
                   RoomName = classroom.EditRoomName,
                   RoomCapacity = classroom.EditRoomCapacity
               }, "classrooms", apiKey, schoolId.Value, clsId, _module);

            if (result.Success && result.DataJson != null)
            {
                // After the local sync, the classes table is also reloaded through RefetchData
                // before this page rebuilds.
                await LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.Classroom>(result.DataJson);
                // RefreshTable in Classes
                await RefetchData.ReloadTableAsync<Data.Entities.Class>("classes");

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
            classroom.IsBusy = false;
            classroom.IsVisible = true;
            _isInitialized = true;

            // InitializeAsync rebuilds Classrooms with new ClassroomModel instances, so the open
            // detail is looked up again by Id. A failed validation or save finds the same
            // instance, which is not reopened, so the Edit fields keep what the user typed.
            var isExists = GetClsById(classroom.Id);
            if (isExists is not null && !ReferenceEquals(isExists, classroom))
                ToggleDetails(isExists);
        }
    }

    [RelayCommand]
    public async Task ArchiveData(ClassroomModel classroom)
    {
        try
        {
            classroom.IsVisible = false;
            classroom.IsBusy = true;
            _isInitialized = false;
            // Archiving needs no form data; the request names only the table, and the Id goes in
            // as a separate argument.
            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();
            var clsId = classroom.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Uses the "archive-data" route together with the "classrooms" resource name.
            var result = await ApiDataArchiveHelper.ArchiveAndSyncAsync(
                new
                {
                    Table = "Classroom"
                }, "archive-data", "classrooms", apiKey, schoolId.Value, clsId, _module);

            // The success path mirrors AddData: local sync, rebuild, then a success message;
            // otherwise the helper's message is shown as an error.
            if (result.Success && result.DataJson != null)
            {
                await LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.Classroom>(result.DataJson);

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
            classroom.IsBusy = false;
            classroom.IsVisible = true;
            _isInitialized = true;
        }
    }

    [RelayCommand]
    public async Task UnarchiveData(ClassroomModel classroom)
    {
        try
        {
            classroom.IsVisible = false;
            classroom.IsBusy = true;
            _isInitialized = false;
            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();
            var clsId = classroom.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Uses the "recover-data" route; the body and the flow otherwise match ArchiveData.
            var result = await ApiDataRecoveryHelper.UnarchiveAndSyncAsync(
                new
                {
                    Table = "Classroom"
                }, "recover-data", "classrooms", apiKey, schoolId.Value, clsId, _module);

            // A successful unarchive rebuilds the list; the room stays hidden unless
            // IncludeArchived is set or its IsArchived text changed.
            if (result.Success && result.DataJson != null)
            {
                await LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.Classroom>(result.DataJson);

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
            classroom.IsBusy = false;
            classroom.IsVisible = true;
            _isInitialized = true;
        }
    }

    [RelayCommand]
    public async Task DeleteData(ClassroomModel classroom)
    {
        try
        {
            classroom.IsVisible = false;
            classroom.IsBusy = true;
            _isInitialized = false;
            // Asks for confirmation before any credentials are read or any request is sent.
            var result = MessageBox.Show("This action will permanently delete the record and any records connected to it " +
                "so as to safeguard the integrity of the database.\n\n" +
                "It's safer to archive the record if it's linked to other data you may still need.\n\n" +
                "Are you sure you want to permanently delete this record?",
                "Warning!",
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning);

            // Declining still runs finally, which closes the details panel and clears
            // SelectedDetail.
            if (result != MessageBoxResult.Yes)
                return;

            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();
            var clsId = classroom.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Sends the delete to the "delete-data" route; the returned data is then synced the
            // same way as for the other commands.
            var deleteResult = await ApiDataDeletionHelper.DeleteAndSyncAsync(
                new {
                    Table = "Classroom",
                }, "delete-data", "classrooms", apiKey, schoolId.Value, clsId, _module);

            if (deleteResult.Success && deleteResult.DataJson != null)
            {
                // As with an update, the classes table is reloaded after the local sync and before
                // the page rebuilds.
                await LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.Classroom>(deleteResult.DataJson);
                // RefreshTable in Classes
                await RefetchData.ReloadTableAsync<Data.Entities.Class>("classes");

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
            MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        finally
        {
            classroom.IsBusy = false;
            classroom.IsVisible = true;
            _isInitialized = true;
            // The details panel closes after every delete attempt, whether it succeeded, failed or
            // was declined.
            SelectedDetail = null;
            IsDetailsVisible = false;
        }
    }

    /// <summary>
    /// The load task is not awaited; rapid changes are collapsed by the cancellation inside
    /// ClassroomsLoad.
    /// </summary>
    partial void OnSearchTextChanged(string value)
    {
        // Skips filtering before the first initialization and while a write command has the gate
        // cleared.
        if (!_isInitialized)
            return;

        ClassroomsLoad();
    }

    /// <summary>
    /// Same gate as for search changes, so toggling archived rooms only re-filters once the page is
    /// initialized.
    /// </summary>
    partial void OnIncludeArchivedChanged(bool value)
    {
        if (!_isInitialized)
            return;

        ClassroomsLoad();
    }
}
