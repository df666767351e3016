/*
 * Backs a WPF page that shows one subject's course units and lets the user filter, add, edit,
 * archive, unarchive and delete them. Each load rebuilds the shared AppCache through
 * CacheInitializer. It then filters AppCache.CourseUnits by the selected subject's Id, the search
 * text and the archive flag into CourseUnits. Every write command reads the API key and school Id,
 * sends a payload for "courseunits" through a helper, syncs the returned JSON into the local
 * database and calls InitializeAsync again. The _isInitialized flag is cleared during writes and
 * refreshes, so search and archive-filter changes do not start a reload then.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SchoolUI.Data.Entities;
using SchoolUI.Models;
using SchoolUI.Utilities;


namespace SchoolUI.PageModels;

public partial class SubjectDetailPageModel : ObservableObject
{
    /// <summary>
    /// Module label passed as the last argument to every save, update, archive, recover and delete
    /// helper call.
    /// </summary>
    public string _module = "Subjects Module";

    [ObservableProperty]
    ObservableCollection<SubjectModel> subjects = [];

    [ObservableProperty]
    private SubjectModel? selectedSubject;

    /// <summary>
    /// Set to the same instance as SelectedSubject whenever InitializeAsync runs.
    /// </summary>
    [ObservableProperty]
    private SubjectModel? addSubject;
    [ObservableProperty]
    ObservableCollection<CourseUnitModel> courseUnits = [];


    [ObservableProperty]
    private bool isFormVisible;

    [ObservableProperty]
    private string? searchText;

    [ObservableProperty]
    private bool includeArchived;

    /// <summary>
    /// Gate for the SearchText and IncludeArchived change handlers: while it is false, changing
    /// either property does not reload the list. Write commands set it false at the start and true
    /// again in finally, whatever the outcome.
    /// </summary>
    private bool _isInitialized = false;

    [ObservableProperty]
    string message;

    [ObservableProperty]
    bool isVisible = true;

    /// <summary>
    /// IsRefreshVisible and IsScreenBusy start as true; isBusy, isRefreshBusy and isFilterBusy
    /// start false.
    /// </summary>
    [ObservableProperty]
    bool isBusy, isRefreshVisible = true,
        isRefreshBusy, isFilterBusy,
        isScreenBusy = true;

    [ObservableProperty]
    private CourseUnitModel? selectedDetail;

    [ObservableProperty]
    private bool isDetailsVisible;

    /// <summary>
    /// Bound to the add form. AddData validates them and clears them after a successful save.
    /// CreditUnits is kept as text and parsed only on save.
    /// </summary>
    [ObservableProperty]
    string? name, code, creditUnits, description;


    /// <summary>
    /// Shows the refresh spinner in place of the button while it reloads the cache and the course
    /// list for the current subject. It does nothing when no subject is selected.
    /// </summary>
    [RelayCommand]
    public async Task Refresh()
    {
        if (SelectedSubject == null)
            return;

        IsRefreshVisible = false;
        IsRefreshBusy = true;

        // Cleared so InitializeAsync also runs the one-time initialisation step, as if the page
        // were opened fresh.
        _isInitialized = false;

        AppCache.IsInitialized = false;
        await CacheInitializer.InitializeAsync();

        // InitializeAsync catches its own exceptions, so the indicators below are restored even
        // when loading fails there.
        await InitializeAsync(SelectedSubject);

        IsRefreshVisible = true;
        IsRefreshBusy = false;
    }

    /// <summary>
    /// Loads the page for a subject. It marks the shared cache stale and rebuilds it, then stores
    /// the subject. It runs the one-time step on first use or when forceReload is true, and then
    /// fills CourseUnits. Any exception is shown in a message box and is not thrown to the caller.
    /// </summary>
    public async Task InitializeAsync(SubjectModel subject, bool forceReload = false)
    {
        try
        {
            AppCache.IsInitialized = false;
            await CacheInitializer.InitializeAsync();
            // Together with the 300 ms debounce in LoadCoursesAsync, each call waits at least 1.8
            // s before the list changes.
            await Task.Delay(1500);

            SelectedSubject = subject;
            AddSubject = subject;

            // Setting the flag here enables the search and archive-filter handlers from this point
            // on.
            if (!_isInitialized || forceReload) { await InitializeOnceAsync(); _isInitialized = true; }

            await Task.WhenAll([LoadCoursesAsync(SelectedSubject)]);
        }
        catch (Exception ex) { MessageBox.Show($"An error occurred while initializing student data: {ex.Message}", "Initialization Error", MessageBoxButton.OK, MessageBoxImage.Error); }
    }

    private async Task InitializeOnceAsync() => await Task.WhenAll();

    [RelayCommand]
    private void ToggleFormVisibility() => IsFormVisible = !IsFormVisible;

    /// <summary>
    /// Opens the detail panel for a unit and copies its current values into the Edit fields that
    /// the panel edits. Changes stay off the displayed values until UpdateData saves them.
    /// </summary>
    [RelayCommand]
    private void ToggleDetails(CourseUnitModel cls)
    {
        if (Subjects == null)
            return;

        SelectedDetail = cls;

        cls.EditName = cls.Name;
        cls.EditCode = cls.Code;
        // Credit units are edited as text; UpdateData parses them back to an int.
        cls.EditCreditUnits = cls.CreditUnits.ToString();
        // Exact comparison: only "Yes" ticks the box, so "yes" or "YES" opens as inactive.
        cls.EditActive = cls.Active == "Yes";
        cls.EditDescription = cls.Description;

        IsDetailsVisible = true;
    }

    [RelayCommand]
    private void CloseDetails()
    {
        IsDetailsVisible = false;
        SelectedDetail = null;
    }

    /// <summary>
    /// Shared by every LoadCoursesAsync call, so a newer call can cancel one that is still waiting
    /// or filtering.
    /// </summary>
    private CancellationTokenSource? _courseFilterCts;

    /// <summary>
    /// Filters the cached course units for a subject into CourseUnits, with a debounce. Each call
    /// cancels the previous one, waits 300 ms and checks the token before and after filtering. Only
    /// the last of several quick calls replaces the list. A cancelled call only writes a debug
    /// line.
    /// </summary>
    private async Task LoadCoursesAsync(SubjectModel subject)
    {
        _courseFilterCts?.Cancel();
        _courseFilterCts = new CancellationTokenSource();
        var token = _courseFilterCts.Token;

        try
        {
            // Optional: small delay to avoid flooding while typing
            await Task.Delay(300, token);

            // While filtering, IsScreenBusy is false and IsFilterBusy is true; the two are swapped
            // back once the list is replaced.
            IsScreenBusy = false;
            IsFilterBusy = true;

            // Example: "  Math " becomes "math", which matches a unit named "Applied Mathematics".
            // A null or blank search keeps every unit of the subject.
            string searchTextChar = SearchText?.Trim().ToLower() ?? string.Empty;

            var allCourses = AppCache.CourseUnits;

            token.ThrowIfCancellationRequested();

            var filteredPretuitions = allCourses
                .Where(p =>
                {
                    bool match = p.SubjectId == subject.Id;
                    // IsArchived is compared case-insensitively, so "Yes" and "YES" both hide a
                    // unit unless IncludeArchived is set. A null IsArchived counts as not
                    // archived.
                    bool notArchived = IncludeArchived || p.IsArchived?.ToLower() != "yes";

                    return (string.IsNullOrWhiteSpace(searchTextChar) ||
                        p.Name?.ToLower().Contains(searchTextChar) == true) && match && notArchived;
                })
                .Select(p => new CourseUnitModel(p)).ToList();

            token.ThrowIfCancellationRequested();

            // A new collection is assigned rather than the old one being changed, so the generated
            // property raises its change notification and the bound list redraws. Earlier row
            // instances are dropped.
            CourseUnits = new ObservableCollection<CourseUnitModel>(filteredPretuitions);

            IsScreenBusy = true;
            IsFilterBusy = false;
        }
        catch (OperationCanceledException)
        {
            Debug.WriteLine("Search canceled because user typed again.");
        }
    }

    /// <summary>
    /// Creates a course unit under the selected subject from the form fields. Any early return
    /// still runs finally, which restores the busy flags.
    /// </summary>
    [RelayCommand]
    public async Task AddData()
    {
        try
        {
            IsVisible = false;
            IsBusy = true;
            _isInitialized = false;

            if (string.IsNullOrWhiteSpace(Name) ||
                string.IsNullOrWhiteSpace(Code) ||
                string.IsNullOrWhiteSpace(Description))
            {
                MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Examples: " 3 " is accepted as 3; "0", "-2", "3.5" and blank are rejected.
            if (!int.TryParse(CreditUnits?.Trim(), out int creditUnitsValue) || creditUnitsValue <= 0)
            {
                MessageBox.Show("Credit Units must be a positive whole number.");
                return;
            }

            string? apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();

            // Rejects a missing key and a school Id that is null, zero or negative.
            if (string.IsNullOrWhiteSpace(apiKey) || schoolId is null or <= 0)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // New units are always sent as active.
            var payload = new
            {
                schoolid = schoolId.Value,
                subjectid = SelectedSubject?.Id,
                code = Code,
                name = Name,
                description = Description,
                creditunits = creditUnitsValue,
                active = "Yes"
            };

            var result = await ApiDataSaveHelper.SaveAndSyncAsync(payload, "courseunits", apiKey, schoolId.Value, _module);

            if (result.Success && result.DataJson != null)
            {
                // The server's returned record is written to the local database before the cache
                // is rebuilt, so the reload in InitializeAsync sees the new unit.
                await LocalDbSyncHelper.SyncToLocalDbAsync<CourseUnit>(result.DataJson);

                IsFormVisible = false;
                Name = string.Empty;
                Description = string.Empty;
                Code = string.Empty;
                CreditUnits = string.Empty;

                // Subjects are reloaded before InitializeAsync rebuilds the cache and the course
                // list.
                await RefetchData.ReloadTableAsync<SchoolUI.Data.Entities.Subject>("subjects");
                await InitializeAsync(SelectedSubject);

                MessageBox.Show(result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                MessageBox.Show(result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show($"An error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        finally
        {
            IsBusy = false;
            IsVisible = true;
            _isInitialized = true;
        }
    }

    /// <summary>
    /// Finds a row of the current CourseUnits by Id. It returns null when no row has that Id or
    /// when the list is null.
    /// </summary>
    private CourseUnitModel? GetClsById(int dId) => CourseUnits?.FirstOrDefault(b => b.Id == dId);
    /// <summary>
    /// Saves the Edit fields of a unit shown in the detail panel. The busy flags are set on the row
    /// itself, so only that row shows progress.
    /// </summary>
    [RelayCommand]
    public async Task UpdateData(CourseUnitModel data)
    {
        // Set only after the sync and reload succeed; finally reads it to decide whether to reopen
        // the details.
        bool saved = false;
        try
        {
            data.IsVisible = false;
            data.IsBusy = true;
            _isInitialized = false;

            if (string.IsNullOrWhiteSpace(data.EditName) ||
                string.IsNullOrWhiteSpace(data.EditCode) ||
                string.IsNullOrWhiteSpace(data.EditDescription))
            {
                MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (!int.TryParse(data.EditCreditUnits?.Trim(), out int creditUnitsValue) || creditUnitsValue <= 0)
            {
                MessageBox.Show("Credit Units must be a positive whole number.");
                return;
            }

            string? apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();
            int id = data.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId is null or <= 0)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // The tick box is sent as "Yes" or "No", the reverse of the mapping in ToggleDetails.
            var payload = new
            {
                schoolid = schoolId.Value,
                subjectid = SelectedSubject?.Id,
                code = data.EditCode,
                name = data.EditName,
                description = data.EditDescription,
                creditunits = creditUnitsValue,
                active = data.EditActive ? "Yes" : "No"
            };

            // id selects the record to update; the payload carries the new values.
            var result = await ApiDataUpdateHelper.UpdateAndSyncAsync(payload, "courseunits", apiKey, schoolId.Value, id, _module);

            if (result.Success && result.DataJson != null)
            {
                await LocalDbSyncHelper.SyncToLocalDbAsync<CourseUnit>(result.DataJson);

                await RefetchData.ReloadTableAsync<SchoolUI.Data.Entities.Subject>("subjects");
                await InitializeAsync(SelectedSubject);
                saved = true;

                MessageBox.Show(result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                MessageBox.Show(result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show($"An error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        finally
        {
            data.IsBusy = false;
            data.IsVisible = true;
            _isInitialized = true;
            // The reload replaced every row instance, so the unit is looked up again by Id to
            // reopen its details. This runs only after a successful save, so edits that were not
            // saved stay in the edit fields.
            var subject = GetClsById(data.Id);
            if (saved && subject != null)
                ToggleDetails(subject);
        }
    }

    /// <summary>
    /// Archives a unit on the server through the "archive-data" action. The payload names only the
    /// table, and id picks the row. Unlike add, update and delete, it does not reload the subjects
    /// table before reloading the page.
    /// </summary>
    [RelayCommand]
    public async Task ArchiveData(CourseUnitModel data)
    {
        try
        {
            data.IsVisible = false;
            data.IsBusy = true;
            _isInitialized = false;

            string? apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();
            int id = data.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId is null or <= 0)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            var payload = new
            {
                table = "CourseUnit"
            };

            var result = await ApiDataArchiveHelper.ArchiveAndSyncAsync(payload, "archive-data", "courseunits", apiKey, schoolId.Value, id, _module);

            if (result.Success && result.DataJson != null)
            {
                await LocalDbSyncHelper.SyncToLocalDbAsync<CourseUnit>(result.DataJson);
                // After this reload, an archived unit drops out of the list unless IncludeArchived
                // is set.
                await InitializeAsync(SelectedSubject);

                MessageBox.Show(result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                MessageBox.Show(result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show($"An error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        finally
        {
            data.IsBusy = false;
            data.IsVisible = true;
            _isInitialized = true;
        }
    }
    /// <summary>
    /// Recovers an archived unit through the "recover-data" action, following the same steps as
    /// ArchiveData.
    /// </summary>
    [RelayCommand]
    public async Task UnarchiveData(CourseUnitModel data)
    {
        try
        {
            data.IsVisible = false;
            data.IsBusy = true;
            _isInitialized = false;

            string? apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();
            int id = data.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId is null or <= 0)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            var payload = new
            {
                table = "CourseUnit"
            };

            var result = await ApiDataRecoveryHelper.UnarchiveAndSyncAsync(payload, "recover-data", "courseunits" 
                ,apiKey, schoolId.Value ,id, _module);

            if (result.Success && result.DataJson != null)
            {
                await LocalDbSyncHelper.SyncToLocalDbAsync<CourseUnit>(result.DataJson);
                await InitializeAsync(SelectedSubject);
                MessageBox.Show(result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                MessageBox.Show(result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show($"An error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        finally
        {
            data.IsBusy = false;
            data.IsVisible = true;
            _isInitialized = true;
        }
    }
    /// <summary>
    /// Permanently deletes a unit after the user confirms. The row is marked busy before the
    /// dialog, and answering No returns through finally, which clears the flags again.
    /// </summary>
    [RelayCommand]
    public async Task DeleteData(CourseUnitModel data)
    {
        try
        {
            data.IsVisible = false;
            data.IsBusy = true;
            _isInitialized = false;

            var confirm = MessageBox.Show(
                "This action will permanently delete the record and any connected data.\nIt's safer to archive if linked to other data.\n\nAre you sure you want to permanently delete this record?",
                "Warning!", MessageBoxButton.YesNo, MessageBoxImage.Warning);

            if (confirm != MessageBoxResult.Yes) return;

            string? apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();
            int id = data.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId is null or <= 0)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            var payload = new
            {
                table = "CourseUnit"
            };

            var result = await ApiDataDeletionHelper.DeleteAndSyncAsync(payload, "delete-data", "courseunits", 
                apiKey, schoolId.Value, id, _module);

            if (result.Success && result.DataJson != null)
            {
                // The returned JSON is synced locally, as in the other commands, before subjects
                // and the page are reloaded.
                await LocalDbSyncHelper.SyncToLocalDbAsync<CourseUnit>(result.DataJson);

                await RefetchData.ReloadTableAsync<SchoolUI.Data.Entities.Subject>("subjects");
                await InitializeAsync(SelectedSubject);
                MessageBox.Show(result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                MessageBox.Show(result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show($"An error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        finally
        {
            data.IsBusy = false;
            data.IsVisible = true;
            _isInitialized = true;
        }
    }

    /// <summary>
    /// Reloads the list when the search text changes once the page is initialised. The task is not
    /// awaited; the debounce in LoadCoursesAsync means only the last of a burst of keystrokes
    /// reaches the filter.
    /// </summary>
    partial void OnSearchTextChanged(string? value)
    {
        if (!_isInitialized) return;
        _ = LoadCoursesAsync(SelectedSubject);
    }
    /// <summary>
    /// Runs the same reload when the archive filter is toggled. The change is ignored while a
    /// command has _isInitialized cleared.
    /// </summary>
    partial void OnIncludeArchivedChanged(bool value)
    {
        if (!_isInitialized) return;
        _ = LoadCoursesAsync(SelectedSubject);
    }
}
