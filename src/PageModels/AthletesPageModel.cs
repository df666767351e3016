/*
 * View model for the athletes page, reading its data from AppCache. It builds student and sport
 * pick lists, each headed by a "Select" entry with Id -1, and shows the cached athletes filtered
 * by sport, archive flag and search text. Its commands add, update, archive, unarchive or delete a
 * record through the API helpers, write the returned data to the local database with
 * LocalDbSyncHelper, and then rebuild every list through InitializeAsync. The _isInitialized flag
 * controls whether property-change handlers start a reload, and each command clears it while it
 * runs and sets it again in finally.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SchoolUI.Data.Entities;
using SchoolUI.Models;
using SchoolUI.Utilities;
using System.Collections.ObjectModel;
using System.Windows;

namespace SchoolUI.PageModels;

public partial class AthletesPageModel : ObservableObject
{
    /// <summary>
    /// Replaced as a whole, never edited in place: by InitializeAsync with the placeholder first,
    /// and by LoadStudentsAsync with filtered students and no placeholder.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<StudentModel> students;

    /// <summary>
    /// Student picked in the add form; AddData rejects it unless its Id is above zero, so the
    /// placeholder (Id -1) or null fails validation.
    /// </summary>
    [ObservableProperty]
    private StudentModel addStudent;

    [ObservableProperty]
    private ObservableCollection<SportModel> sports;

    [ObservableProperty]
    private ObservableCollection<AthleteModel> athletes;

    /// <summary>
    /// Placeholder "Select" means no sport filter, since LoadAthletesDataAsync treats a lowercased
    /// "select" as matching every athlete.
    /// </summary>
    [ObservableProperty]
    private SportModel selectedSport;

    [ObservableProperty]
    private bool isFormVisible;

    [ObservableProperty]
    private bool includeArchived;

    [ObservableProperty]
    private bool isBusy;

    [ObservableProperty]
    private bool isFilterBusy;

    /// <summary>
    /// Gate for the change handlers: while false, changes to the sport, archive flag and search
    /// boxes start no reload, and InitializeAsync rebuilds its lists instead of returning early.
    /// </summary>
    private bool _isInitialized = false;

    [ObservableProperty]
    private bool isVisible = true;

    [ObservableProperty]
    private string message;

    [ObservableProperty]
    private string age;

    [ObservableProperty]
    private string height;

    [ObservableProperty]
    private string weight;

    [ObservableProperty]
    private string searchText;

    [ObservableProperty]
    private string searchTextTwo;

    [ObservableProperty]
    private bool isRefreshVisible = true;

    [ObservableProperty]
    private bool isRefreshBusy;

    [ObservableProperty]
    private AthleteModel selectedDetail;

    [ObservableProperty]
    private bool isDetailsVisible;
    /// <summary>
    /// Module label passed to every API helper call along with the request.
    /// </summary>
    public string _module = "Athletes Module";

    [ObservableProperty]
    private bool isScreenBusy = true;

    /// <summary>
    /// Tracks the pending athlete filter run so that a newer run can cancel it.
    /// </summary>
    private CancellationTokenSource? _athletesFilterCts;
    /// <summary>
    /// Kept apart from the athlete token so a student search and an athlete filter never cancel
    /// each other.
    /// </summary>
    private CancellationTokenSource? _studsFilterCts;

    [RelayCommand]
    public async Task Refresh()
    {
        // Load all sports data
        await AppDataHelper.GetAllSportsAsync();
        // Refresh button is hidden and its spinner shown until the rebuild below finishes.
        IsRefreshVisible = false;
        IsRefreshBusy = true;
        // Clear cache. Cache will re-initialize.
        _isInitialized = false;
        // Clearing both flags makes the cache initializer and InitializeAsync below do a full
        // rebuild rather than return early.
        AppCache.IsInitialized = false;
        await CacheInitializer.InitializeAsync();
        await InitializeAsync();
        IsRefreshVisible = true;
        IsRefreshBusy = false;
    }

    public async Task InitializeAsync()
    {
        // Runs on every call, before the _isInitialized check, so the shared cache is initialized
        // again even when this view model then returns early.
        AppCache.IsInitialized = false;
        await CacheInitializer.InitializeAsync();
        // Already initialized and not refreshed yet.
        if (_isInitialized)
            return;

        // Fixed 1.5 second pause before the lists are rebuilt, on every full initialization.
        await Task.Delay(1500);
        try
        {
            // === Students ===
            var studs = AppCache.Students
                .Select(s => new StudentModel(s))
                .ToList();

            // Placeholder student with Id -1 goes at index 0 and is selected, so the form starts
            // on "Select" and fails AddData validation until a real student is picked.
            var selectPlaceholder = new StudentModel(new Student
            {
                Id = -1,
                FirstName = "Select",
                LastName = ""
            });

            studs.Insert(0, selectPlaceholder);
            Students = new ObservableCollection<StudentModel>(studs);
            // Set while _isInitialized is still false, so this and the SelectedSport change below
            // start no filter run of their own.
            AddStudent = selectPlaceholder;

            // === Sports ===
            var sp = AppCache.Sports
                .Select(s => new SportModel(s))
                .ToList();

            var selectSportPlaceholder = new SportModel(new Sport
            {
                Id = -1,
                Name = "Select"
            });

            sp.Insert(0, selectSportPlaceholder);
            Sports = new ObservableCollection<SportModel>(sp);
            SelectedSport = selectSportPlaceholder;

            // === Athletes ===
            _isInitialized = true;
            // The flag is set first so later filter changes work; this explicit call loads the
            // athlete list once.
            await LoadAthletesDataAsync();
        }
        catch (Exception ex)
        {
            // Any failure while building the lists ends up here, and _isInitialized stays false,
            // so the next call tries the whole rebuild again.
            System.Windows.MessageBox.Show(
                $"Initialization failed: {ex.Message}", "Error",
                MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    [RelayCommand]
    private void ToggleFormVisibility()
    {
        IsFormVisible = !IsFormVisible;
    }

    [RelayCommand]
    private void ToggleDetails(AthleteModel cls)
    {
        // With no student list the edit picker could not be filled, so the panel is not opened.
        if (cls == null || Students == null)
            return;
        SelectedDetail = cls;
        IsDetailsVisible = true;

        // Ensure edit data is populated
        cls.LoadEditStudents(Students);
        // Gives null when the athlete's student is not in the current Students list, for instance
        // after a name search in the second search box narrowed it.
        cls.EditStudent = Students.FirstOrDefault(s => s.Id == cls.StudentId);
        // Current values are copied into separate edit fields, so the form starts from what is
        // saved and UpdateData sends only the Edit values.
        cls.EditAge = cls.Age;
        cls.EditHeight = cls.Height;
        cls.EditWeight = cls.Weight;
    }

    [RelayCommand]
    private void CloseDetails()
    {
        IsDetailsVisible = false;
        SelectedDetail = null;
    }

    /// <summary>
    /// Gives null when no athlete list exists yet or no entry has that Id; UpdateData uses it to
    /// find the fresh copy of a record after a reload.
    /// </summary>
    private AthleteModel GetClsById(int dId)
    {
        if (Athletes == null)
            return null;

        return Athletes.FirstOrDefault(b => b.Id == dId);
    }

    partial void OnSelectedSportChanged(SportModel value)
    {
        if (!_isInitialized)
            return;
        // Started without waiting; the debounce and cancellation inside LoadAthletesDataAsync
        // merge quick successive changes into one run.
        _ = LoadAthletesDataAsync();
    }

    partial void OnIncludeArchivedChanged(bool value)
    {
        if (!_isInitialized)
            return;
        _ = LoadAthletesDataAsync();
    }

    partial void OnSearchTextChanged(string value)
    {
        if (!_isInitialized)
            return;
        _ = LoadAthletesDataAsync();
    }

    /// <summary>
    /// Debounced filter over AppCache.Athletes that replaces Athletes with matching AthleteModel
    /// items.
    /// </summary>
    private async Task LoadAthletesDataAsync()
    {
        // Cancels the run still in progress, whose Delay or token checks then throw
        // OperationCanceledException, which is ignored below.
        _athletesFilterCts?.Cancel();
        _athletesFilterCts = new CancellationTokenSource();
        var token = _athletesFilterCts.Token;

        try
        {
            IsFilterBusy = true;
            // 300 ms debounce: typing "ann" quickly cancels the runs for "a" and "an", so only the
            // "ann" run filters.
            await Task.Delay(300, token);

            // Normalize search term and sport
            string searchTextChar = SearchText?.Trim().ToLower();
            // Both terms are trimmed and lowercased to match the lowercased fields below; " Ann "
            // becomes "ann".
            string selectedSport = SelectedSport?.Name?.Trim().ToLower();

            var source = AppCache.Athletes;
            token.ThrowIfCancellationRequested();

            var studs = source
                .Where(b =>
                {
                    // Filter Criteria
                    // Return items if isArchived == no
                    bool isArchived = IncludeArchived || b.IsArchived?.ToLower() != "yes";

                    // Return items if user selected sport
                    bool matchesSport =
                        string.IsNullOrWhiteSpace(selectedSport) || selectedSport == "select" ||
                        (b.AthleteSports?.ToLower() ?? string.Empty).Contains(selectedSport);

                    // Return items if user search a name or sport
                    bool matchesSearch =
                        string.IsNullOrWhiteSpace(searchTextChar) ||
                        (b.AthleteNames?.ToLower().Contains(searchTextChar) ?? false) ||
                        (b.AthleteSports?.ToLower().Contains(searchTextChar) ?? false);

                    return isArchived && matchesSport && matchesSearch;
                })
                .Select(a => new AthleteModel(a))
                .ToList();

            // A run cancelled during filtering stops here, so it cannot overwrite the list
            // produced by a newer run.
            token.ThrowIfCancellationRequested();
            // If throw exception, the process will stop.
            // Rewrite the observable collection in one go.
            Athletes = new ObservableCollection<AthleteModel>(studs);
        }
        catch (OperationCanceledException) { /* Ignore */ }
        finally
        {
            // Runs for cancelled runs too, so the busy flag is cleared when any run ends.
            IsFilterBusy = false;
        }
    }

    [RelayCommand]
    public async Task AddData()
    {
        try
        {
            // Form hidden and busy shown first; the early returns below still pass through
            // finally, which restores both.
            IsVisible = false;
            IsBusy = true;
            // Cleared so InitializeAsync after a save does a full rebuild instead of returning
            // early.
            _isInitialized = false;

            // Validation
            if (string.IsNullOrWhiteSpace(Age) ||
                string.IsNullOrWhiteSpace(Height) ||
                string.IsNullOrWhiteSpace(Weight) ||
                AddStudent?.Id is not > 0)
            {
                System.Windows.MessageBox.Show(
                    "All fields are required and must be valid.",
                    "Validation Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }

            string? apiKey = await UserDataHelper.GetApiKeyAsync();
            int? schoolId = await UserDataHelper.GetSchoolIdAsync();

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId is not > 0)
            {
                System.Windows.MessageBox.Show(
                    "API key or School ID is missing.",
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return;
            }

            // Sent to the "athletes" endpoint; the local database is only changed when the API
            // reports success and returns data.
            var result = await ApiDataSaveHelper.SaveAndSyncAsync(
                new
                {
                    SchoolId = schoolId.Value,
                    Age,
                    Height,
                    Weight,
                    StudentId = AddStudent?.Id
                },
                "athletes",
                apiKey,
                schoolId.Value,
                _module
            );

            if (result.Success && result.DataJson != null)
            {
                // Local database is written before InitializeAsync so the rebuilt lists include
                // the new athlete.
                await LocalDbSyncHelper.SyncToLocalDbAsync<Athlete>(result.DataJson);

                IsFormVisible = false;
                // Form fields are cleared; the student picker goes back to the placeholder when
                // InitializeAsync rebuilds Students.
                Age = string.Empty;
                Height = string.Empty;
                Weight = string.Empty;
                // === Refresh in-memory data ===
                await InitializeAsync();

                System.Windows.MessageBox.Show(
                    result.Message,
                    "Success",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }
            else
            {
                System.Windows.MessageBox.Show(
                    result.Message,
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show(
                $"An error occurred: {ex.Message}",
                "Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error);
        }
        finally
        {
            IsBusy = false;
            IsVisible = true;
            // Set back in every path, including failed validation, so filtering keeps working
            // after the command ends.
            _isInitialized = true;
        }
    }

    [RelayCommand]
    public async Task UpdateData(AthleteModel data)
    {
        // Tells finally whether Athletes was rebuilt, which makes the data argument a stale
        // object.
        bool refreshed = false;
        try
        {
            // Busy state is shown on the row being edited, not on the page.
            data.IsVisible = false;
            data.IsBusy = true;
            _isInitialized = false;

            // Validation
            if (string.IsNullOrWhiteSpace(data.EditAge) ||
                string.IsNullOrWhiteSpace(data.EditHeight) ||
                string.IsNullOrWhiteSpace(data.EditWeight) ||
                data.EditStudent?.Id is not > 0)
            {
                System.Windows.MessageBox.Show(
                    "All fields are required and must be valid.",
                    "Validation Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }

            string? apiKey = await UserDataHelper.GetApiKeyAsync();
            int? schoolId = await UserDataHelper.GetSchoolIdAsync();
            // Record Id is read before the call so the update targets the athlete the details
            // panel was opened for.
            int id = data.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId is not > 0)
            {
                System.Windows.MessageBox.Show(
                    "API key or School ID is missing.",
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return;
            }

            var result = await ApiDataUpdateHelper.UpdateAndSyncAsync(
                new
                {
                    SchoolId = schoolId.Value,
                    Age = data.EditAge,
                    Height = data.EditHeight,
                    Weight = data.EditWeight,
                    StudentId = data.EditStudent?.Id
                },
                "athletes",
                apiKey,
                schoolId.Value,
                id,
                _module
            );

            if (result.Success && result.DataJson != null)
            {
                await LocalDbSyncHelper.SyncToLocalDbAsync<Athlete>(result.DataJson);
                // Replaces Athletes with new AthleteModel objects, so data no longer belongs to
                // the shown list.
                await InitializeAsync();
                refreshed = true;

                System.Windows.MessageBox.Show(
                    result.Message,
                    "Success",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }
            else
            {
                System.Windows.MessageBox.Show(
                    result.Message,
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show(
                $"An error occurred: {ex.Message}",
                "Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error);
        }
        finally
        {
            // These flags are reset on the passed object, which after a reload is no longer in
            // Athletes.
            data.IsBusy = false;
            data.IsVisible = true;
            _isInitialized = true;

            // Raises a change notice for SelectedDetail so bindings read it again even if the
            // instance is unchanged.
            OnPropertyChanged(nameof(SelectedDetail));
            if (refreshed)
            {
                // Finds the fresh copy by Id and refills its edit fields through ToggleDetails; if
                // the current filter hides it, ToggleDetails gets null and returns at once.
                SelectedDetail = GetClsById(data.Id);
                ToggleDetails(SelectedDetail);
            }
            // The details panel stays open after success, failed validation or an error.
            IsDetailsVisible = true;
        }
    }

    [RelayCommand]
    public async Task ArchiveData(AthleteModel data)
    {
        try
        {
            data.IsVisible = false;
            data.IsBusy = true;
            _isInitialized = false;

            string? apiKey = await UserDataHelper.GetApiKeyAsync();
            int? schoolId = await UserDataHelper.GetSchoolIdAsync();
            int id = data.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId is not > 0)
            {
                System.Windows.MessageBox.Show(
                    "API key or School ID is missing.",
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return;
            }

            // Payload names only the table; the record is picked by id, sent to the "archive-data"
            // route under "athletes".
            var result = await ApiDataArchiveHelper.ArchiveAndSyncAsync(
                new
                {
                    TableName = "Athlete"
                },
                "archive-data",
                "athletes",
                apiKey,
                schoolId.Value,
                id,
                _module
            );

            if (result.Success && result.DataJson != null)
            {
                await LocalDbSyncHelper.SyncToLocalDbAsync<Athlete>(result.DataJson);

                // Panel is closed before the reload, because the archived row may drop out of the
                // list when IncludeArchived is off.
                SelectedDetail = null;
                IsDetailsVisible = false;
                await InitializeAsync();

                System.Windows.MessageBox.Show(
                    result.Message,
                    "Success",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }
            else
            {
                System.Windows.MessageBox.Show(
                    result.Message,
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show(
                $"An error occurred: {ex.Message}",
                "Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error);
        }
        finally
        {
            data.IsBusy = false;
            data.IsVisible = true;
            _isInitialized = true;
        }
    }

    [RelayCommand]
    public async Task UnarchiveData(AthleteModel data)
    {
        try
        {
            data.IsVisible = false;
            data.IsBusy = true;
            _isInitialized = false;

            string? apiKey = await UserDataHelper.GetApiKeyAsync();
            int? schoolId = await UserDataHelper.GetSchoolIdAsync();
            int id = data.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId is not > 0)
            {
                System.Windows.MessageBox.Show(
                    "API key or School ID is missing.",
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return;
            }

            // Same call shape as archiving, sent to the "recover-data" route.
            var result = await ApiDataRecoveryHelper.UnarchiveAndSyncAsync(
                new
                {
                    TableName = "Athlete"
                },
                "recover-data",
                "athletes",
                apiKey,
                schoolId.Value,
                id,
                _module
            );

            if (result.Success && result.DataJson != null)
            {
                await LocalDbSyncHelper.SyncToLocalDbAsync<Athlete>(result.DataJson);

                // Reload brings the recovered row back into the unfiltered view, since it is no
                // longer marked archived.
                await InitializeAsync();
                System.Windows.MessageBox.Show(
                    result.Message,
                    "Success",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }
            else
            {
                System.Windows.MessageBox.Show(
                    result.Message,
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show(
                $"An error occurred: {ex.Message}",
                "Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error);
        }
        finally
        {
            data.IsBusy = false;
            data.IsVisible = true;
            _isInitialized = true;
        }
    }

    [RelayCommand]
    public async Task DeleteData(AthleteModel data)
    {
        try
        {
            // Busy state is set before the dialog, so the row stays busy while the user decides.
            data.IsVisible = false;
            data.IsBusy = true;
            _isInitialized = false;

            var confirm = System.Windows.MessageBox.Show(
                "This action will permanently delete the record and any connected data.\nIt's safer to archive if linked to other data.\n\nAre you sure you want to permanently delete this record?",
                "Warning!",
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning);

            // Any answer but Yes ends the command here, and finally still closes the details
            // panel.
            if (confirm != MessageBoxResult.Yes)
                return;

            string? apiKey = await UserDataHelper.GetApiKeyAsync();
            int? schoolId = await UserDataHelper.GetSchoolIdAsync();
            int id = data.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId is not > 0)
            {
                System.Windows.MessageBox.Show(
                    "API key or School ID is missing.",
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return;
            }

            // Same call shape as archive and recover, sent to the "delete-data" route.
            var result = await ApiDataDeletionHelper.DeleteAndSyncAsync(
                new
                {
                    TableName = "Athlete"
                },
                "delete-data",
                "athletes",
                apiKey,
                schoolId.Value,
                id,
                _module
            );

            if (result.Success && result.DataJson != null)
            {
                await LocalDbSyncHelper.SyncToLocalDbAsync<Athlete>(result.DataJson);
                await InitializeAsync();

                System.Windows.MessageBox.Show(
                    result.Message,
                    "Success",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }
            else
            {
                System.Windows.MessageBox.Show(
                    result.Message,
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show(
                $"An error occurred: {ex.Message}",
                "Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error);
        }
        finally
        {
            data.IsBusy = false;
            data.IsVisible = true;
            // Panel is closed in every outcome, including a cancelled or failed delete.
            SelectedDetail = null;
            IsDetailsVisible = false;
            _isInitialized = true;
        }
    }

    partial void OnSearchTextTwoChanged(string value)
    {
        if (!_isInitialized)
        {
            return;
        }

        // Started without waiting; LoadStudentsAsync has its own token, so it does not cancel a
        // pending athlete filter.
        _ = LoadStudentsAsync();
    }

    /// <summary>
    /// Debounced search over AppCache.Students that feeds the student picker.
    /// </summary>
    private async Task LoadStudentsAsync()
    {

        _studsFilterCts?.Cancel();
        _studsFilterCts = new CancellationTokenSource();
        var token = _studsFilterCts.Token;
        try
        {
            // Same 300 ms debounce as the athlete filter; a newer keystroke cancels this run.
            await Task.Delay(300, token);
            // Normalize search term
            string searchTextCharTwo = SearchTextTwo?.Trim().ToLower() ?? string.Empty;

            var source = AppCache.Students;
            token.ThrowIfCancellationRequested();

            // A student matches when the term is inside their first, middle or last name; a blank
            // term keeps every cached student.
            var studs = source
                .Where(b =>
                {
                    // Filter Criteria
                    // Return items if user search a first, middle or last name
                    bool matchesSearch =
                        string.IsNullOrWhiteSpace(searchTextCharTwo) ||
                        (b.FirstName?.ToLower().Contains(searchTextCharTwo) ?? false) ||
                        (b.MiddleName?.ToLower().Contains(searchTextCharTwo) ?? false) ||
                        (b.LastName?.ToLower().Contains(searchTextCharTwo) ?? false);

                    return matchesSearch;
                })
                .Select(a => new StudentModel(a))
                .ToList();
            // A superseded run stops here and leaves the newer results in place.
            token.ThrowIfCancellationRequested();
            // If throw exception, the process will stop.
            // Rewrite the observable collection in one go.

            Students = new ObservableCollection<StudentModel>(studs);
            // The rebuilt list has no "Select" placeholder, so the first match is preselected;
            // with no match AddStudent is null and AddData rejects the form.
            AddStudent = Students.FirstOrDefault();
        }
        catch (OperationCanceledException) { /* Ignore */ }
    }
}
