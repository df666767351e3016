/*
 * Backs the sports page by building an employee picker list and a filtered sports list from
 * AppCache, and by exposing commands that add, edit, archive, unarchive and delete sports through
 * the API helpers. After each successful server call, the returned JSON is written to the local
 * database with LocalDbSyncHelper, and InitializeAsync rebuilds the cache and both view lists. The
 * _isInitialized flag gates the search and archive-toggle hooks; each mutating command clears it
 * at the start and sets it again in its finally block. LoadSportsDataAsync shares one
 * CancellationTokenSource across calls, so a newer filter run cancels an older one that is still
 * waiting out its delay.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LiveChartsCore.SkiaSharpView.Painting;
using SchoolUI.Data.Entities;
using SchoolUI.Models;
using SchoolUI.Pages;
using SchoolUI.Utilities;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows;
using System.Windows.Threading;

namespace SchoolUI.PageModels;

public partial class SportsPageModel : ObservableObject
{
    /// <summary>
    /// Source for the coach and assistant pickers. After InitializeAsync, its first entry is a
    /// placeholder with Id -1, which the Id &gt; 0 validation rejects.
    /// </summary>
    [ObservableProperty] private ObservableCollection<EmployeeModel> employees;
    /// <summary>
    /// Sent as the module argument on every API helper call in this class.
    /// </summary>
    public string _module = "Sports Module";
    [ObservableProperty] private ObservableCollection<SportModel> sports;

    /// <summary>
    /// Forces a full reload by clearing both this model's flag and AppCache.IsInitialized before
    /// initializing. IsRefreshVisible and IsRefreshBusy swap the refresh button for a busy
    /// indicator while the reload runs.
    /// </summary>
    [RelayCommand]
    public async Task Refresh()
    {
        IsRefreshVisible = false;
        IsRefreshBusy = true;
        _isInitialized = false;
        AppCache.IsInitialized = false;
        await CacheInitializer.InitializeAsync();
        await InitializeAsync();
        IsRefreshVisible = true;
        IsRefreshBusy = false;
    }

    /// <summary>
    /// Always clears AppCache.IsInitialized and re-runs CacheInitializer, then waits 1.5 seconds.
    /// Only after that does it check _isInitialized, so the cache is reloaded even when the view
    /// lists are already built and the method returns early.
    /// </summary>
    public async Task InitializeAsync()
    {
        AppCache.IsInitialized = false;
        await CacheInitializer.InitializeAsync();
        await Task.Delay(1500);

        if (_isInitialized) return;

        // Builds the employee models on the thread pool and returns the collection together with
        // the placeholder, so both can be assigned on the calling context.
        var employeesTask = Task.Run(() =>
        {
            var employeesList = AppCache.Employees
                .Select(e => new EmployeeModel(e))
                .ToList();

            var selectEmployee = new EmployeeModel(new Employee { Id = -1, FirstName = "Select", LastName = "" });
            employeesList.Insert(0, selectEmployee);

            return (new ObservableCollection<EmployeeModel>(employeesList), selectEmployee);
        });

        await Task.WhenAll(employeesTask);


        (Employees, AddCoach) = await employeesTask;

        // Set before the sports load, so that later SearchText or IncludeArchived changes trigger
        // a refilter.
        _isInitialized = true;
        await LoadSportsDataAsync();
    }

    [RelayCommand]
    private void ToggleFormVisibility()
    {
        IsFormVisible = !IsFormVisible;
    }

    /// <summary>
    /// Opens the details panel for the clicked sport and seeds its Edit* properties, so edits are
    /// staged apart from the displayed Name and coach values. Coach ids are matched to entries in
    /// Employees by Id; a null id or an id with no match leaves the edit picker null.
    /// </summary>
    [RelayCommand]
    private void ToggleDetails(SportModel cls)
    {
        if (Sports == null) return;

        SelectedDetail = cls;
        IsDetailsVisible = true;

        int? coachId = cls.Coach;
        int? assistId = cls.AssistantCoach;

        cls.EditCoach = Employees?.FirstOrDefault(e => e.Id == coachId);

        cls.EditAssistant = Employees?.FirstOrDefault(e => e.Id == assistId);

        cls.EditName = cls.Name;
    }

    [RelayCommand]
    private void CloseDetails()
    {
        IsDetailsVisible = false;
        SelectedDetail = null;
    }

    /// <summary>
    /// Returns null when the list is not loaded or when no sport has the given Id.
    /// </summary>
    private SportModel GetClsById(int dId)
    {
        if (Sports == null) return null;
        return Sports.FirstOrDefault(b => b.Id == dId);
    }

    [ObservableProperty] private bool isFormVisible;
    [ObservableProperty] private bool isVisible = true;
    [ObservableProperty] private bool includeArchived;
    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private bool isFilterBusy;
    [ObservableProperty] private bool isScreenBusy = true;
    /// <summary>
    /// True only when the view lists are built and no mutating command is running; the
    /// property-change hooks refilter only while it is true.
    /// </summary>
    private bool _isInitialized;

    [ObservableProperty] private string message;
    [ObservableProperty] private string name;
    [ObservableProperty] private EmployeeModel? addCoach;
    [ObservableProperty] private EmployeeModel? addAssistant;

    [ObservableProperty] private string? searchText;
    [ObservableProperty] private bool isRefreshVisible = true;
    [ObservableProperty] private bool isRefreshBusy;

    [ObservableProperty] private SportModel? selectedDetail;
    [ObservableProperty] private bool isDetailsVisible;

    /// <summary>
    /// Shared by successive LoadSportsDataAsync calls, so each new call can cancel the previous
    /// run.
    /// </summary>
    private CancellationTokenSource? _sportsFilterCts;

    /// <summary>
    /// Filters AppCache.Sports into Sports after a 300 ms pause that acts as a debounce. A
    /// cancellation raised by the delay or by either token check is swallowed, and the newer run
    /// then sets the busy flags.
    /// </summary>
    private async Task LoadSportsDataAsync()
    {
        _sportsFilterCts?.Cancel();
        _sportsFilterCts = new CancellationTokenSource();
        var token = _sportsFilterCts.Token;

        try
        {
            await Task.Delay(300, token);

            IsScreenBusy = false;
            IsFilterBusy = true;

            // Trimmed and lower-cased for case-insensitive matching; an empty result matches every
            // sport. For example, " BASK " becomes "bask" and matches a Name of "Basketball".
            var searchTextChar = SearchText?.Trim().ToLower() ?? string.Empty;
            var sportsFromDb = AppCache.Sports;
            token.ThrowIfCancellationRequested();

            // Rows whose IsArchived equals "yes" in any case are hidden unless IncludeArchived is
            // set, and a null IsArchived counts as not archived. The search term is matched
            // against Name, CoachNames and AssistantNames, and null fields never match.
            var sportList = sportsFromDb
                .Where(b =>
                    (IncludeArchived || b.IsArchived?.ToLower() != "yes") &&
                    (string.IsNullOrWhiteSpace(searchTextChar) ||
                        (b.Name?.ToLower().Contains(searchTextChar) ?? false) ||
                        (b.CoachNames?.ToLower().Contains(searchTextChar) ?? false) ||
                        (b.AssistantNames?.ToLower().Contains(searchTextChar) ?? false))
                )
                .Select(s => new SportModel(s))
                .ToList();

            // Checked again after the list is built, so a cancelled run never replaces the
            // collection shown by a newer one.
            token.ThrowIfCancellationRequested();
            Sports = new ObservableCollection<SportModel>(sportList);

            IsScreenBusy = true;
            IsFilterBusy = false;
        }
        catch (OperationCanceledException)
        {
            //  Ignore 
        }
    }


    /// <summary>
    /// Validates the add form, posts a new sport, syncs the response locally and rebuilds the
    /// lists. The early returns still pass through finally, which restores IsBusy, IsVisible and
    /// _isInitialized.
    /// </summary>
    [RelayCommand]
    public async Task AddData()
    {
        try
        {
            IsVisible = false;
            IsBusy = true;
            _isInitialized = false;
            // Needs a non-blank Name and a real coach; the placeholder (Id -1) and a null
            // selection both fail the Id > 0 test.
            if (string.IsNullOrWhiteSpace(Name) ||
                !(AddCoach?.Id > 0))
            {
                MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // The assistant is optional: a null selection, or one with Id <= 0 such as the
            // placeholder, is sent as null.
            var result = await ApiDataSaveHelper.SaveAndSyncAsync(
                data: new
                {
                    SchoolId = schoolId.Value,
                    Name,
                    Coach = AddCoach?.Id,
                    AssistantCoach = AddAssistant?.Id > 0 ? AddAssistant?.Id : (int?)null
                },
                endpoint: "sports",
                apiKey: apiKey,
                schoolId: schoolId.Value,
                module: _module
            );
            if (result.Success && result.DataJson != null)
            {
                await LocalDbSyncHelper.SyncToLocalDbAsync<Sport>(result.DataJson);

                IsFormVisible = false;
                // Only Name is cleared here; AddCoach is reset to the placeholder by
                // InitializeAsync on the line below.
                Name = string.Empty;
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
            MessageBox.Show("An error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        finally
        {
            IsBusy = false;
            IsVisible = true;
            _isInitialized = true;
        }
    }

    /// <summary>
    /// Sends the staged Edit* values for an existing sport, identified by data.Id, with the same
    /// validation and assistant rules as AddData.
    /// </summary>
    [RelayCommand]
    public async Task UpdateData(SportModel data)
    {
        try
        {
            data.IsVisible = false;
            data.IsBusy = true;
            _isInitialized = false;
            if (string.IsNullOrWhiteSpace(data.EditName) ||
                !(data.EditCoach?.Id > 0))
            {
                MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();
            var clssId = data.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            var result = await ApiDataUpdateHelper.UpdateAndSyncAsync(
                data: new
                {
                    SchoolId = schoolId.Value,
                    Name = data.EditName,
                    Coach = data.EditCoach?.Id,
                    AssistantCoach = data.EditAssistant?.Id > 0 ? data.EditAssistant?.Id : (int?)null
                },
                endpoint: "sports",
                apiKey: apiKey,
                schoolId: schoolId.Value,
                objectId: clssId,
                module: _module
            );
            if (result.Success && result.DataJson != null)
            {
                await LocalDbSyncHelper.SyncToLocalDbAsync<Sport>(result.DataJson);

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
            MessageBox.Show("An error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        finally
        {
            data.IsBusy = false;
            data.IsVisible = true;
            _isInitialized = true;
            // InitializeAsync replaces Sports with new SportModel instances, so data may now be a
            // detached copy. The fresh instance is looked up by Id and passed to ToggleDetails,
            // which re-seeds the edit fields from the saved values.
            var sport = GetClsById(data.Id);
            if (sport != null && !ReferenceEquals(sport, data))
            {
                ToggleDetails(sport);
            }
            // Keeps the details panel open even when no fresh instance was found or the update
            // failed.
            IsDetailsVisible = true;

        }
    }

    /// <summary>
    /// Archives the sport on the server and syncs the returned data. It then reloads the employee,
    /// athlete-sport, practice, scheduled-game and performance tables through RefetchData, closes
    /// the details panel and rebuilds the lists.
    /// </summary>
    [RelayCommand]
    public async Task ArchiveData(SportModel data)
    {
        try
        {
            data.IsVisible = false;
            data.IsBusy = true;
            _isInitialized = false;
            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();
            var clssId = data.Id;


            if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            var result = await ApiDataArchiveHelper.ArchiveAndSyncAsync(
                data: new
                {
                    TableName = "Sport"
                },
                archiveEndpoint: "archive-data",
                entityEndpoint: "sports",
                apiKey: apiKey,
                schoolId: schoolId.Value,
                objectId: clssId,
                module: _module
            );
            if (result.Success && result.DataJson != null)
            {
                await LocalDbSyncHelper.SyncToLocalDbAsync<Sport>(result.DataJson);
                await RefetchData.ReloadTableAsync<Employee>("employees");
                await RefetchData.ReloadTableAsync<AthleteSport>("athletesports");
                await RefetchData.ReloadTableAsync<PracticeSession>("practices");
                await RefetchData.ReloadTableAsync<ScheduleGame>("schedulegames");
                await RefetchData.ReloadTableAsync<Performance>("performances");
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
            MessageBox.Show("An error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        finally
        {
            data.IsBusy = false;
            data.IsVisible = true;
            _isInitialized = true;
        }
    }

    /// <summary>
    /// Recovers an archived sport through the recovery endpoint. Unlike archive and delete, it
    /// syncs only the sport data and reloads no related tables.
    /// </summary>
    [RelayCommand]
    public async Task UnarchiveData(SportModel data)
    {
        try
        {
            data.IsVisible = false;
            data.IsBusy = true;
            _isInitialized = false;
            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();
            var clssId = data.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            var result = await ApiDataRecoveryHelper.UnarchiveAndSyncAsync(
                data: new
                {
                    TableName = "Sport"
                },
                recoveryEndpoint: "recover-data",
                entityEndpoint: "sports",
                apiKey: apiKey,
                schoolId: schoolId.Value,
                objectId: clssId,
                module: _module
            );
            if (result.Success && result.DataJson != null)
            {
                await LocalDbSyncHelper.SyncToLocalDbAsync<Sport>(result.DataJson);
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
            MessageBox.Show("An error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        finally
        {
            data.IsBusy = false;
            data.IsVisible = true;
            _isInitialized = true;
        }
    }

    /// <summary>
    /// Asks for confirmation before deleting. Declining returns at once, but finally still restores
    /// the row flags and closes the details panel.
    /// </summary>
    [RelayCommand]
    public async Task DeleteData(SportModel data)
    {
        try
        {
            data.IsVisible = false;
            data.IsBusy = true;
            _isInitialized = false;
            var confirm = MessageBox.Show(
                    "This action will permanently delete the record and any connected data.\n" +
                    "It's safer to archive if linked to other data.\n\nAre you sure you want to permanently delete this record?",
                    "Warning!", MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (confirm != MessageBoxResult.Yes) return;


            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();
            var clssId = data.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            var result = await ApiDataDeletionHelper.DeleteAndSyncAsync(
                data: new
                {
                    TableName = "Sport"
                },
                deleteEndpoint: "delete-data",
                entityEndpoint: "sports",
                apiKey: apiKey,
                schoolId: schoolId.Value,
                objectId: clssId,
                module: _module
            );
            // On success, this follows the same reload sequence as ArchiveData: sync the sport
            // data, refetch the five related tables, then rebuild the lists.
            if (result.Success && result.DataJson != null)
            {
                await LocalDbSyncHelper.SyncToLocalDbAsync<Sport>(result.DataJson);
                await RefetchData.ReloadTableAsync<Employee>("employees");
                await RefetchData.ReloadTableAsync<AthleteSport>("athletesports");
                await RefetchData.ReloadTableAsync<PracticeSession>("practices");
                await RefetchData.ReloadTableAsync<ScheduleGame>("schedulegames");
                await RefetchData.ReloadTableAsync<Performance>("performances");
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
            MessageBox.Show("An error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        finally
        {
            data.IsBusy = false;
            data.IsVisible = true;
            // Clears the details panel whatever the outcome, including a declined confirmation or
            // a failed call.
            SelectedDetail = null;
            IsDetailsVisible = false;
            _isInitialized = true;
        }
    }

    /// <summary>
    /// Stores the chosen sport in AppContextStore for the detail page to read, then navigates.
    /// Navigation happens only when the application's main window is a MainWindow.
    /// </summary>
    [RelayCommand]
    private void SportDetailsAsync(SportModel sport)
    {
        if (sport == null) return;
        AppContextStore.SelectedSport = sport;

        if (Application.Current.MainWindow is MainWindow main)
        {
            main.NavigateTo<SportDetail>();
        }
    }

    /// <summary>
    /// Refilters when the archive toggle changes, unless initialization or a mutating command is in
    /// progress. The returned task is not awaited.
    /// </summary>
    partial void OnIncludeArchivedChanged(bool value)
    {
        if (_isInitialized)
        {
            LoadSportsDataAsync();
        }
    }
    /// <summary>
    /// Refilters on each search-text change under the same _isInitialized gate; rapid typing is
    /// coalesced by the 300 ms delay and the cancellation in LoadSportsDataAsync.
    /// </summary>
    partial void OnSearchTextChanged(string? value)
        {
            if (_isInitialized)
            {
                LoadSportsDataAsync();
            }
        }

}
