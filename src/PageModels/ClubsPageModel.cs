/*
 * Backs a page that lists school clubs and club memberships, lets the user filter both lists, and
 * adds, edits, archives, recovers or deletes records through API helpers. InitializeAsync builds
 * picker lists from AppCache, each headed by a "Select" placeholder with Id -1. It then runs the
 * two debounced filters that fill Clubs and ClubMemberships. Filter properties start those filters
 * through their generated change hooks, but only while _isInitialized is true. Every write command
 * clears that flag, calls the API, syncs the returned JSON into the local database, calls
 * InitializeAsync to rebuild the lists, and sets the flag again in its finally block.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SchoolUI.Data;
using SchoolUI.Data.Entities;
using SchoolUI.Models;
using SchoolUI.Utilities;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Windows.Media.Color;
using SolidColorBrush = System.Windows.Media.SolidColorBrush;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using MessageBoxResult = System.Windows.MessageBoxResult;

namespace SchoolUI.PageModels;

public partial class ClubsPageModel : ObservableObject
{
    /// <summary>
    /// The leading "Select" entry is the default of SelectedType, which the filters treat as no
    /// type filter; AddData refuses it as a club type.
    /// </summary>
    public ObservableCollection<string> ClubTypeOptions { get; } = new()
    {
        "Select","Academic", "Sports", "Arts", "Leadership", "Social"
    };

    /// <summary>
    /// Role choices for the membership forms; Role defaults to "Select", which AddClubmData and
    /// UpdateClubmData refuse.
    /// </summary>
    public ObservableCollection<string> RoleOptions { get; } = new()
    {
        "Select","Member", "President", "Vice President", "Secretary", "Treasurer"
    };

    /// <summary>
    /// Passed as the module argument to every club API helper call; membership calls use _modulez
    /// instead.
    /// </summary>
    public string _module = "Clubs Module";

    /// <summary>
    /// Type filter shared by both lists: clubs match on Type and memberships on ClubType, compared
    /// after trimming and lowercasing.
    /// </summary>
    [ObservableProperty]
    private string selectedType = "Select";

    /// <summary>
    /// Patron choices: every cached employee plus a "Select" placeholder with Id -1 at index 0,
    /// rebuilt by InitializeAsync.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<EmployeeModel> employees = [];

    /// <summary>
    /// Student choices for the membership form; InitializeAsync fills it with a placeholder first,
    /// while LoadStudentsAsync replaces it with search results that have no placeholder.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<StudentModel> students = [];

    [ObservableProperty]
    private StudentModel? addStudent;

    /// <summary>
    /// Clubs that pass the current filters, rebuilt as new ClubModel instances on every filter run,
    /// so references kept from an earlier run no longer belong to this collection.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<ClubModel> clubs = [];

    /// <summary>
    /// Every cached club plus the placeholder; backs the club pickers SelectedClub and AddClub,
    /// unlike Clubs, which holds only filtered rows.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<ClubModel> optionClubs = [];

    /// <summary>
    /// Club filter for both lists, matched by name; the placeholder named "Select" means no club
    /// filter.
    /// </summary>
    [ObservableProperty]
    private ClubModel? selectedClub;

    [ObservableProperty]
    private ClubModel? addClub;

    [ObservableProperty]
    private ObservableCollection<ClubMembershipModel> clubMemberships = [];

    /// <summary>
    /// Search text for the student picker; its change hook runs LoadStudentsAsync.
    /// </summary>
    [ObservableProperty]
    private string? searchTextTwo;

    [ObservableProperty]
    private bool isFormVisible;

    [ObservableProperty]
    private bool isMemFormVisible;

    [ObservableProperty]
    private bool isBusy;

    [ObservableProperty]
    private bool isFilterBusy;

    /// <summary>
    /// Gates every change hook: while false, filter and search changes start no reloads. It starts
    /// false, turns true once InitializeAsync has filled the pickers, and each write command clears
    /// it until its finally block.
    /// </summary>
    private bool _isInitialized;
    [ObservableProperty]
    private bool isVisible = true;

    [ObservableProperty]
    private string? message;

    [ObservableProperty]
    private string? name;

    /// <summary>
    /// Type for a new club; unlike SelectedType it starts on a real option, and AddData still
    /// rejects "Select".
    /// </summary>
    [ObservableProperty]
    private string clubType = "Academic";

    [ObservableProperty]
    private EmployeeModel? addPatron;

    [ObservableProperty]
    private string? slogan;

    [ObservableProperty]
    private string? mDay;

    [ObservableProperty]
    private string? mTime;

    [ObservableProperty]
    private string? mLocation;

    [ObservableProperty]
    private string? mMembers;

    [ObservableProperty]
    private string role = "Select";

    /// <summary>
    /// Search text shared by both lists: matched against club name or patron names for clubs, and
    /// against club name or student names for memberships.
    /// </summary>
    [ObservableProperty]
    private string? searchText;

    [ObservableProperty]
    private bool isRefreshVisible = true;

    [ObservableProperty]
    private bool isRefreshBusy;

    /// <summary>
    /// One token source per debounced loader, so a new call cancels only the pending run of the
    /// same loader.
    /// </summary>
    private CancellationTokenSource? _clubsFilterCts;

    private CancellationTokenSource? _clubmFilterCts;

    private CancellationTokenSource? _studsFilterCts;

    /// <summary>
    /// Club shown in the details panel; ToggleDetails sets it and copies its values into the Edit*
    /// fields.
    /// </summary>
    [ObservableProperty]
    private ClubModel? selectedDetail;

    [ObservableProperty]
    private bool isDetailsVisible;

    [ObservableProperty]
    private ClubMembershipModel? selectedDetailTwo;

    [ObservableProperty]
    private bool isDetailsTwoVisible;

    /// <summary>
    /// When false, records whose IsArchived reads "yes" in any letter case are left out of both
    /// lists.
    /// </summary>
    [ObservableProperty]
    private bool includeArchived;

    /// <summary>
    /// Set to false while a filter runs and back to true when it finishes, the reverse of
    /// IsFilterBusy.
    /// </summary>
    [ObservableProperty]
    private bool isScreenBusy = true;

    /// <summary>
    /// Clubs and memberships views; the two toggle commands set exactly one of them true.
    /// </summary>
    [ObservableProperty]
    private bool isClubsVisible = true;

    [ObservableProperty]
    private bool isMembershipsVisible;

    [ObservableProperty]
    private Brush clubColorBrush = new SolidColorBrush(Color.FromRgb(230, 126, 34));

    [ObservableProperty]
    private Brush membershipColorBrush = Brushes.DarkSlateGray;

    /// <summary>
    /// Four brushes restyled by the view toggles: Acolor and Bcolor swap between DarkCyan and
    /// Transparent, Tcolorone and Tcolortwo between DarkCyan and White.
    /// </summary>
    [ObservableProperty]
    private Brush acolor = Brushes.Transparent;

    [ObservableProperty]
    private Brush bcolor = Brushes.DarkCyan;

    [ObservableProperty]
    private Brush tcolorone = Brushes.DarkCyan;

    [ObservableProperty]
    private Brush tcolortwo = Brushes.White;

    [RelayCommand]
    private void ToggleClubsVisibility()
    {
            // Puts back the brush values the fields start with, then shows the clubs view and
            // hides memberships.
            Acolor = Brushes.Transparent;
            Tcolorone = Brushes.DarkCyan;
            Bcolor = Brushes.DarkCyan;
            Tcolortwo = Brushes.White;

            IsClubsVisible = true;
            IsMembershipsVisible = false;
    }

    [RelayCommand]
    private void ToggleMembershipsVisibility()
    {
        // Inverse of ToggleClubsVisibility: each brush takes its other value and the memberships
        // view is shown.
        Acolor = Brushes.DarkCyan;
            Tcolorone = Brushes.White;
            Bcolor = Brushes.Transparent;
            Tcolortwo = Brushes.DarkCyan;

            IsClubsVisible = false;
            IsMembershipsVisible = true;
    }

        [RelayCommand]
        public async Task Refresh()
        {
            // The refresh button is hidden and its spinner shown for the whole reload.
            IsRefreshVisible = false;
            IsRefreshBusy = true;

            // Cleared so InitializeAsync does not return early after refreshing the cache and
            // instead rebuilds every list.
            _isInitialized = false;

            // The cache flag is cleared before CacheInitializer runs; InitializeAsync then clears
            // it and calls the initializer once more.
            AppCache.IsInitialized = false;
            await CacheInitializer.InitializeAsync();

            await InitializeAsync();

            IsRefreshVisible = true;
            IsRefreshBusy = false;
        }

    /// <summary>
    /// Refreshes the cache on every call, waits 1.5 seconds, and stops there when _isInitialized is
    /// already true. Otherwise it builds the three picker lists on thread-pool tasks, assigns them
    /// with their placeholders, sets _isInitialized, and runs both filters one after the other.
    /// Write commands call it with _isInitialized cleared, so a full rebuild follows each save.
    /// </summary>
    public async Task InitializeAsync()
    {
        AppCache.IsInitialized = false;
        await CacheInitializer.InitializeAsync();
        await Task.Delay(1500);
        if (_isInitialized) return;

        // Each task maps the cache into models and prepends a placeholder with Id -1 shown as
        // "Select"; the task returns that placeholder too so it can become the selected item.
        var employeesTask = Task.Run(async () =>
        {
            var all = AppCache.Employees
                .Select(x => new EmployeeModel(x)).ToList();
            
            var allEmployees = new EmployeeModel(new Employee { Id = -1, FirstName = "Select", LastName = "" });
            all.Insert(0, allEmployees);

            return (new ObservableCollection<EmployeeModel>(all), allEmployees);
        });

        var clubsTask = Task.Run(async () =>
        {
            var all = AppCache.Clubs
                .Select(x => new ClubModel(x)).ToList();

            var allClubs = new ClubModel(new Club { Id = -1, Name = "Select" });
            all.Insert(0, allClubs);

            return (new ObservableCollection<ClubModel>(all), allClubs);
        });

        var studentsTask = Task.Run(async () =>
        {
            var all = AppCache.Students
                .Select(x => new StudentModel(x)).ToList();

            var allStudents = new StudentModel(new Student { Id = -1, FirstName = "Select", LastName = "" });
            all.Insert(0, allStudents);

            return (new ObservableCollection<StudentModel>(all), allStudents);
        });

        // The three builds run concurrently; the awaits that follow only unpack finished results.
        await Task.WhenAll(employeesTask, clubsTask, studentsTask);

        // Assigning AddPatron, AddStudent and the club selections resets the forms to their
        // placeholders, which validation rejects until the user picks a real item.
        var (employees, allEmployees) = await employeesTask;
        Employees = employees;
        AddPatron = allEmployees;

        var (students, allStudents) = await studentsTask;
        Students = students;
        AddStudent = allStudents;

        var (clubs, allClubs) = await clubsTask;
        OptionClubs = clubs;
        // _isInitialized is always false at this point, because true returned early above, so
        // setting SelectedClub starts no filter run; the two explicit loads below do that work
        // once.
        SelectedClub = allClubs;
        AddClub = allClubs;

        _isInitialized = true;
        // Awaited in turn; each waits through its own 300 ms debounce before filtering.
        await LoadClubsDataAsync();
        await LoadClubmDataAsync();
    }

    [RelayCommand]
    private void ToggleFormVisibility() => IsFormVisible = !IsFormVisible;

    [RelayCommand]
    private void ToggleMemFormVisibility() => IsMemFormVisible = !IsMemFormVisible;

    [RelayCommand]
    private void ToggleDetails(ClubModel data)
    {
        if (Clubs == null) return;

        // The form edits the Edit* copies, so the row keeps showing its saved values until an
        // update succeeds and the list is rebuilt.
        SelectedDetail = data;
        IsDetailsVisible = true;

        var id = data.PatronId;

        // EditPatron is looked up by Id in Employees and is null when no employee matches;
        // EditActive is true only when Active reads "yes" ignoring case, the mapping UpdateData
        // reverses into "Yes" or "No".
        data.EditPatron = Employees?.FirstOrDefault(e => e.Id == id);
        data.EditName = data.Name;
        data.EditType = data.Type;
        data.EditSlogan = data.Slogan;
        data.EditMday = data.MDay;
        data.EditMtime = data.MTime;
        data.EditMlocation = data.MLocation;
        data.EditMaxMembers = data.MaxMembers;
        data.EditActive = data.Active?.ToLower() == "yes";
    }

    [RelayCommand]
    private void CloseDetails()
    {
        IsDetailsVisible = false;
        SelectedDetail = null;
    }

    [RelayCommand]
    private async void ToggleDetailsTwo(ClubMembershipModel data)
    {
        // SelectedDetailTwo and the panel flag are set before the await, so the panel opens before
        // LoadEditStudentsAsync finishes and EditRole and EditActive are filled after it.
        if (ClubMemberships == null) return;

        SelectedDetailTwo = data;
        IsDetailsTwoVisible = true;

        if (Clubs != null && data != null)
        {
            // EditClub is searched in Clubs, the filtered list, and becomes null when that club is
            // not currently shown.
            data.EditClub = Clubs.FirstOrDefault(e => e.Id == data.ClubId);
        }
        
        await data.LoadEditStudentsAsync();
       
        data.EditRole = data.Role;
        data.EditActive = data.IsActive?.ToLower() == "yes";
    }

    [RelayCommand]
    private void CloseDetailsTwo()
    {
        IsDetailsTwoVisible = false;

        SelectedDetailTwo = null;
    }

    /// <summary>
    /// Both lookups search the currently filtered collections and return null when the record is
    /// filtered out or the collection is null.
    /// </summary>
    private ClubModel? GetClsById(int dId) => Clubs?.FirstOrDefault(b => b.Id == dId);

    private ClubMembershipModel? GetClsmById(int dId) => ClubMemberships?.FirstOrDefault(b => b.Id == dId);

    partial void OnSearchTextTwoChanged(string? value)
    {
        // Student search is ignored until the page is initialized; the discarded task is the
        // debounced loader.
        if (_isInitialized)
        {
            _ = LoadStudentsAsync();
        }
    }

    //filter load function
    private async Task LoadClubsDataAsync()
    {
        // Cancelling the previous source makes a pending call's Task.Delay throw, so within a
        // burst of changes less than 300 ms apart only the last call filters.
        _clubsFilterCts?.Cancel();
        _clubsFilterCts = new CancellationTokenSource();
        var token = _clubsFilterCts.Token;

        try
        {
            await Task.Delay(300, token);

            // Busy flags are set only once the debounce has passed; a run cancelled after this
            // leaves them set until the next run finishes. Both loaders share these flags.
            IsFilterBusy = true;
            IsScreenBusy = false;

            // Inputs are trimmed and lowercased once before filtering, so SearchText " Chess "
            // becomes "chess".
            var searchTextChar = SearchText?.Trim().ToLower();
            var selectedtype = SelectedType?.Trim().ToLower();
            var selectedClub = SelectedClub?.Name.Trim().ToLower();

            var allItems = AppCache.Clubs;
            token.ThrowIfCancellationRequested();

            var filteredList = allItems
                .Where(b =>
                {
                    // Worked case: with SelectedType "Sports", SelectedClub on "Select" and search
                    // "chess", a club named "Chess Club" of type "Academic" passes the text and
                    // club tests but fails matchesType and is left out.
                    bool shouldShow = IncludeArchived || b.IsArchived?.ToLower() != "yes";

                    bool matchesType =
                        string.IsNullOrWhiteSpace(selectedtype) ||
                        selectedtype == "select" ||
                        (b.Type?.Trim().ToLower() == selectedtype);

                    bool matchesClub =
                        string.IsNullOrWhiteSpace(selectedClub) ||
                        selectedClub == "select" ||
                        (b.Name?.Trim().ToLower() == selectedClub);

                    // Text matches when the search is contained in Name or PatronNames ignoring
                    // case; club and type use whole-value equality instead.
                    bool matchesText =
                        string.IsNullOrWhiteSpace(searchTextChar) ||
                        ((b.Name?.ToLower().Contains(searchTextChar) ?? false) ||
                         (b.PatronNames?.ToLower().Contains(searchTextChar) ?? false));

                    return matchesText && shouldShow && matchesClub && matchesType;
                })
                .Select(a => new ClubModel(a))
                .ToList();

            // Checked again after filtering so a superseded run never replaces Clubs.
            token.ThrowIfCancellationRequested();

            // A new collection is assigned rather than edited in place, so the view rebinds
            // through the property change.
            Clubs = new ObservableCollection<ClubModel>(filteredList);

            IsScreenBusy = true;
            IsFilterBusy = false;
        }
        catch (OperationCanceledException)
        {
            // debounce canceled, do nothing
        }
    }

    //filter load function
    private async Task LoadClubmDataAsync()
    {
        // Same debounce and busy-flag handling as LoadClubsDataAsync, with its own token source.
        _clubmFilterCts?.Cancel();
        _clubmFilterCts = new CancellationTokenSource();
        var token = _clubmFilterCts.Token;

        try
        {
            await Task.Delay(300, token);

            IsFilterBusy = true;
            IsScreenBusy = false;

            var searchTextChar = SearchText?.Trim().ToLower();
            var selectedClub = SelectedClub?.Name.Trim().ToLower();
            var selectedtype = SelectedType?.Trim().ToLower();

            var allItems = AppCache.ClubMemberships;
            token.ThrowIfCancellationRequested();

            var filteredList = allItems
                .Where(b =>
                {
                    bool shouldShow = IncludeArchived || b.IsArchived?.ToLower() != "yes";
                    // Only null or "select" switches these filters off; any other value must equal
                    // the trimmed, lowercased ClubName or ClubType.
                    bool matchesclub = selectedClub == null || selectedClub == "select" || b.ClubName?.Trim().ToLower() == selectedClub;
                    bool matchesto = selectedtype == null || selectedtype == "select" || b.ClubType?.Trim().ToLower() == selectedtype;
                    // Search text is matched within ClubName or StudentNames, so typing a
                    // student's name keeps that student's memberships.
                    bool ok =
                        string.IsNullOrWhiteSpace(searchTextChar) ||
                            ((b.ClubName?.ToLower().Contains(searchTextChar) ?? false) ||
                            (b.StudentNames?.ToLower().Contains(searchTextChar) ?? false));

                    return ok && shouldShow && matchesclub && matchesto;
                })
                .Select(a => new ClubMembershipModel(a))
                .ToList();

            token.ThrowIfCancellationRequested();

            ClubMemberships = new ObservableCollection<ClubMembershipModel>(filteredList);

            IsScreenBusy = true;
            IsFilterBusy = false;
        }
        catch (OperationCanceledException)
        {
            // debounce canceled, do nothing
        }
    }

    /// <summary>
    /// Each filter hook restarts both loaders, because SelectedType, SelectedClub, IncludeArchived
    /// and SearchText apply to clubs and memberships alike.
    /// </summary>
    partial void OnSelectedTypeChanged(string value)
    {
        if (_isInitialized)
        {
            _ = LoadClubsDataAsync();
            _ = LoadClubmDataAsync();
        }
    }
    partial void OnSelectedClubChanged(ClubModel? value)
    {
        if (_isInitialized)
        {
            _ = LoadClubsDataAsync();
            _ = LoadClubmDataAsync();
        }
    }

    partial void OnIncludeArchivedChanged(bool value)
    {
        if (_isInitialized)
        {
            _ = LoadClubsDataAsync();
            _ = LoadClubmDataAsync();
        }
    }

    partial void OnSearchTextChanged(string? value)
    {
        if (_isInitialized)
        {
            _ = LoadClubsDataAsync();
            _ = LoadClubmDataAsync();
        }
    }

    //API
    // ADD Data
    [RelayCommand]
    public async Task AddData()
    {
        try
        {
            // The add form goes behind a busy indicator, and _isInitialized is cleared so property
            // changes during the save and the rebuild start no filter runs.
            IsVisible = false;
            IsBusy = true;

            _isInitialized = false;

            // AddPatron?.Id > 0 is false for null and for the placeholder Id -1, so the negation
            // rejects both; every early return still passes through finally, which restores the
            // form.
            if (string.IsNullOrWhiteSpace(Name) ||
                string.IsNullOrWhiteSpace(ClubType) || ClubType == "Select" ||
                string.IsNullOrWhiteSpace(Slogan) ||
                string.IsNullOrWhiteSpace(MDay) ||
                string.IsNullOrWhiteSpace(MTime) ||
                string.IsNullOrWhiteSpace(MLocation) ||
                string.IsNullOrWhiteSpace(MMembers) ||
                !(AddPatron?.Id > 0))
            {
                MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Both credentials are read on each call; a missing key or a School ID that is null,
            // zero or negative stops the save before any request.
            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // The member names are the keys the server maps. MMembers is sent as raw text, while
            // UpdateData sends EditMaxMembers as a number that must be above zero.
            var result = await ApiDataSaveHelper.SaveAndSyncAsync(
                new
                {
                    schoolId = schoolId.Value,
                    name = Name,
                    club_type = ClubType,
                    patron = AddPatron?.Id,
                    slogan = Slogan,
                    meeting_day = MDay,
                    meeting_time = MTime,
                    meeting_location = MLocation,
                    max_members = MMembers
                },
                endpoint: "clubs",
                apiKey: apiKey,
                schoolId: schoolId.Value,
                module: _module);

            // Success needs both the flag and returned JSON; that JSON is written to the local
            // database before the lists are rebuilt from the cache.
            if (result.Success && result.DataJson != null)
            {
                await LocalDbSyncHelper.SyncToLocalDbAsync<Club>(result.DataJson);

                IsFormVisible = false;

                // Only the text inputs are cleared here; ClubType keeps its value and AddPatron
                // returns to the placeholder inside InitializeAsync.
                Name = string.Empty;
                Slogan = string.Empty;
                MDay = string.Empty;
                MTime = string.Empty;
                MLocation = string.Empty;
                MMembers = string.Empty;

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
            MessageBox.Show($"An error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        finally
        {
            IsBusy = false;
            IsVisible = true;
            // Restored last, after InitializeAsync has already set it on the success path, so
            // later filter changes reload again.
            _isInitialized = true;
        }
    }

    // EDIT Data
    [RelayCommand]
    public async Task UpdateData(ClubModel data)
    {
        try
        {
            // Busy state lives on the club row itself, so only that row shows progress.
            data.IsVisible = false;
            data.IsBusy = true;

            _isInitialized = false;

            // EditMaxMembers must be above zero and EditPatron must not be the placeholder; an
            // EditType of "Select" is refused as in AddData.
            if (string.IsNullOrWhiteSpace(data.EditName) ||
                string.IsNullOrWhiteSpace(data.EditSlogan) ||
                string.IsNullOrWhiteSpace(data.EditType) || data.EditType == "Select" ||
                string.IsNullOrWhiteSpace(data.EditMday) ||
                string.IsNullOrWhiteSpace(data.EditMtime) ||
                string.IsNullOrWhiteSpace(data.EditMlocation) ||
                !(data.EditMaxMembers > 0) ||
                !(data.EditPatron?.Id > 0))
            {
                MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();
            var dataId = data.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Only the Edit* values are sent; the row's displayed fields change only after the
            // synced data is reloaded into new instances.
            var result = await ApiDataUpdateHelper.UpdateAndSyncAsync(
                data: new
                {
                    schoolId = schoolId.Value,
                    name = data.EditName,
                    club_type = data.EditType,
                    patron = data.EditPatron?.Id,
                    slogan = data.EditSlogan,
                    meeting_day = data.EditMday,
                    meeting_time = data.EditMtime,
                    meeting_location = data.EditMlocation,
                    max_members = data.EditMaxMembers,
                    is_active = data.EditActive ? "Yes" : "No"
                },
                endpoint: "clubs",
                apiKey: apiKey,
                schoolId: schoolId.Value,
                objectId: dataId,
                module: _module);

            if (result.Success && result.DataJson != null)
            {
                await LocalDbSyncHelper.SyncToLocalDbAsync<Club>(result.DataJson);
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
            MessageBox.Show($"An error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        finally
        {
            data.IsBusy = false;
            data.IsVisible = true;
            _isInitialized = true;

            // This runs after success, failure and validation errors alike. After a successful
            // save InitializeAsync has replaced Clubs, so the panel reopens on the new instance
            // with the same Id and copies its stored values back into the Edit* fields. After a
            // validation error the same instance is found and not reopened, so the edits stay.
            // If the club is not in the filtered list, SelectedDetail keeps the old instance.
            var dataResult = GetClsById(data.Id);
            if (dataResult != null && !ReferenceEquals(dataResult, data))
            {
                ToggleDetails(dataResult);
            }
            IsDetailsVisible = true;
        }

    }

    // ARCHIVE Data
    [RelayCommand]
    public async Task ArchiveData(ClubModel data)
    {
        try
        {
            // Archiving sends only the model name "Club"; the helper receives the club Id
            // separately as objectId.
            data.IsVisible = false;
            data.IsBusy = true;

            _isInitialized = false;

            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();
            var dataId = data.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            var result = await ApiDataArchiveHelper.ArchiveAndSyncAsync(
                data: new { model = "Club" },
                archiveEndpoint: "archive-data",
                entityEndpoint: "clubs",
                apiKey: apiKey,
                schoolId: schoolId.Value,
                objectId: dataId,
                module: _module);

            if (result.Success && result.DataJson != null)
            {
                await LocalDbSyncHelper.SyncToLocalDbAsync<Club>(result.DataJson);
                // The details panel is closed before the lists are rebuilt, so it does not keep
                // the instance that InitializeAsync discards.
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
            MessageBox.Show($"An error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        finally
        {
            data.IsBusy = false;
            data.IsVisible = true;
            _isInitialized = true;
        }

    }

    // UNARCHIVE / RECOVER Data
    [RelayCommand]
    public async Task UnarchiveData(ClubModel data)
    {
        try
        {
            // Follows ArchiveData with the recover endpoint; on success the details panel is left
            // open with its current instance.
            data.IsVisible = false;
            data.IsBusy = true;

            _isInitialized = false;

            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();
            var dataId = data.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            var result = await ApiDataRecoveryHelper.UnarchiveAndSyncAsync(
                data: new { model = "Club" },
                recoveryEndpoint: "recover-data",
                entityEndpoint: "clubs",
                apiKey: apiKey,
                schoolId: schoolId.Value,
                objectId: dataId,
                module: _module);

            if (result.Success && result.DataJson != null)
            {
                await LocalDbSyncHelper.SyncToLocalDbAsync<Club>(result.DataJson);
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
            MessageBox.Show($"An error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        finally
        {
            data.IsBusy = false;
            data.IsVisible = true;
            _isInitialized = true;
        }

    }

    // DELETE Data
    [RelayCommand]
    public async Task DeleteData(ClubModel data)
    {
        try
        {
            data.IsVisible = false;
            data.IsBusy = true;

            _isInitialized = false;

            // The confirmation comes after the row is marked busy; answering No returns through
            // finally, which restores the row and closes the details panel.
            var confirm = MessageBox.Show(
                "This action will permanently delete the record and any connected data.\nIt's safer to archive if linked to other data.\n\nAre you sure you want to permanently delete this record?",
                "Warning!",
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning);

            if (confirm != MessageBoxResult.Yes)
                return;

            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();
            var dataId = data.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            var result = await ApiDataDeletionHelper.DeleteAndSyncAsync(
                data: new { model = "Club" },
                deleteEndpoint: "delete-data",
                entityEndpoint: "clubs",
                apiKey: apiKey,
                schoolId: schoolId.Value,
                objectId: dataId,
                module: _module);

            if (result.Success && result.DataJson != null)
            {
                await LocalDbSyncHelper.SyncToLocalDbAsync<Club>(result.DataJson);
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
            MessageBox.Show($"An error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        finally
        {
            data.IsBusy = false;
            data.IsVisible = true;
            // The details panel is closed on every path, including a declined confirmation and a
            // failed delete.
            SelectedDetail = null;
            IsDetailsVisible = false;
            _isInitialized = true;
        }

    }

    /// <summary>
    /// Module name passed to every membership API call.
    /// </summary>
    public string _modulez = "Club Membership Module";

    //filter load function
    private async Task LoadStudentsAsync()
    {
        // Debounced like the other loaders but with no busy flags; only the student picker
        // changes.
        _studsFilterCts?.Cancel();
        _studsFilterCts = new CancellationTokenSource();
        var token = _studsFilterCts.Token;

        try
        {
            await Task.Delay(300, token);

            // An empty or whitespace search keeps every cached student; otherwise a student stays
            // when the first, middle or last name contains the text, so "ann" keeps FirstName
            // "Joanne".
            var searchTextCharTwo = SearchTextTwo?.Trim().ToLower() ?? string.Empty;

            var allItems = AppCache.Students;
            token.ThrowIfCancellationRequested();

            var filteredList = allItems
                .Where(b =>
                {
                    if (!string.IsNullOrWhiteSpace(searchTextCharTwo))
                    {
                        if (!((b.FirstName?.ToLower().Contains(searchTextCharTwo) ?? false) ||
                            (b.MiddleName?.ToLower().Contains(searchTextCharTwo) ?? false) ||
                            (b.LastName?.ToLower().Contains(searchTextCharTwo) ?? false)))
                        {
                            return false;
                        }
                    }
                    return true;
                })
                .Select(a => new StudentModel(a))
                .ToList();

            token.ThrowIfCancellationRequested();

            // Results carry no placeholder, so AddStudent becomes the first match and passes
            // validation at once; with no match it is null, which AddClubmData rejects.
            Students = new ObservableCollection<StudentModel>(filteredList);
            if (Students.Any())
            {
                AddStudent = Students.First();
            }
            else
            {
                AddStudent = null;
            }
        }
        catch (OperationCanceledException)
        {
            // debounce canceled, do nothing
        }
    }

    // ADD Data
    [RelayCommand]
    public async Task AddClubmData()
    {
        try
        {
            IsVisible = false;
            IsBusy = true;

            _isInitialized = false;

            // AddClub and AddStudent must both be real items: null or the placeholder Id -1 fails
            // the > 0 test.
            if (
                string.IsNullOrWhiteSpace(Role) || Role == "Select" ||
                !(AddClub?.Id > 0) ||
                !(AddStudent?.Id > 0))
            {
                MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            var result = await ApiDataSaveHelper.SaveAndSyncAsync(
                new
                {
                    schoolId = schoolId.Value,
                    role = Role,
                    club = AddClub?.Id,
                    student = AddStudent?.Id
                },
                endpoint: "clubmemberships",
                apiKey: apiKey,
                schoolId: schoolId.Value,
                module: _modulez);

            if (result.Success && result.DataJson != null)
            {
                // After the membership is synced, the Club table is also reloaded from the "clubs"
                // endpoint before InitializeAsync rebuilds the lists from the cache.
                await LocalDbSyncHelper.SyncToLocalDbAsync<ClubMembership>(result.DataJson);
                await RefetchData.ReloadTableAsync<Club>("clubs");

                IsMemFormVisible = false;

                // Role is cleared to an empty string rather than "Select"; either value fails
                // validation on the next add.
                Role = string.Empty;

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
            MessageBox.Show($"An error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        finally
        {
            IsBusy = false;
            IsVisible = true;
            _isInitialized = true;
        }
    }

    // EDIT Data
    [RelayCommand]
    public async Task UpdateClubmData(ClubMembershipModel data)
    {
        try
        {
            data.IsVisible = false;
            data.IsBusy = true;

            _isInitialized = false;

            // Validated on the Edit* copies filled by ToggleDetailsTwo; an EditClub left null
            // because its club was filtered out fails here.
            if (
                string.IsNullOrWhiteSpace(data.EditRole) || data.EditRole == "Select" ||
                !(data.EditClub?.Id > 0) ||
                !(data.EditStudent?.Id > 0))
            {
                MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();
            var dataId = data.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            var result = await ApiDataUpdateHelper.UpdateAndSyncAsync(
                data: new
                {
                    schoolId = schoolId.Value,
                    role = data.EditRole,
                    club = data.EditClub?.Id,
                    student = data.EditStudent?.Id,
                    is_active = data.EditActive ? "Yes" : "No"
                },
                endpoint: "clubmemberships",
                apiKey: apiKey,
                schoolId: schoolId.Value,
                objectId: dataId,
                module: _modulez);

            if (result.Success && result.DataJson != null)
            {
                await LocalDbSyncHelper.SyncToLocalDbAsync<ClubMembership>(result.DataJson);
                await RefetchData.ReloadTableAsync<Club>("clubs");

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
            MessageBox.Show($"An error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        finally
        {
            data.IsBusy = false;
            data.IsVisible = true;
            _isInitialized = true;

            // As for clubs: the panel reopens on the rebuilt instance, and ToggleDetailsTwo looks up
            // EditClub again and reloads the student choices. A failed update finds the same
            // instance, which keeps the user's edits.
            var selectedDetail = GetClsmById(data.Id);
            if (selectedDetail != null && !ReferenceEquals(selectedDetail, data))
            {
                ToggleDetailsTwo(selectedDetail);
            }
            // Shown even when no row with this Id is found, in which case SelectedDetailTwo keeps
            // the old instance.
            IsDetailsTwoVisible = true;
        }

    }

    // ARCHIVE Data
    [RelayCommand]
    public async Task ArchiveClubmData(ClubMembershipModel data)
    {
        try
        {
            data.IsVisible = false;
            data.IsBusy = true;

            _isInitialized = false;

            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();
            var dataId = data.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            var result = await ApiDataArchiveHelper.ArchiveAndSyncAsync(
                data: new { model = "ClubMembership" },
                archiveEndpoint: "archive-data",
                entityEndpoint: "clubmemberships",
                apiKey: apiKey,
                schoolId: schoolId.Value,
                objectId: dataId,
                module: _modulez);

            if (result.Success && result.DataJson != null)
            {
                await LocalDbSyncHelper.SyncToLocalDbAsync<ClubMembership>(result.DataJson);
                await RefetchData.ReloadTableAsync<Club>("clubs");

                // On success this closes the club details panel; the membership panel and
                // SelectedDetailTwo are left as they are.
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
            MessageBox.Show($"An error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        finally
        {
            data.IsBusy = false;
            data.IsVisible = true;
            _isInitialized = true;
        }

    }

    // UNARCHIVE / RECOVER Data
    [RelayCommand]
    public async Task UnarchiveClubmData(ClubMembershipModel data)
    {
        try
        {
            // Same flow as ArchiveClubmData with the recover endpoint, and no panel is closed.
            data.IsVisible = false;
            data.IsBusy = true;

            _isInitialized = false;

            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();
            var dataId = data.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            var result = await ApiDataRecoveryHelper.UnarchiveAndSyncAsync(
                data: new { model = "ClubMembership" },
                recoveryEndpoint: "recover-data",
                entityEndpoint: "clubmemberships",
                apiKey: apiKey,
                schoolId: schoolId.Value,
                objectId: dataId,
                module: _modulez);

            if (result.Success && result.DataJson != null)
            {
                await LocalDbSyncHelper.SyncToLocalDbAsync<ClubMembership>(result.DataJson);
                await RefetchData.ReloadTableAsync<Club>("clubs");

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
            MessageBox.Show($"An error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        finally
        {
            data.IsBusy = false;
            data.IsVisible = true;
            _isInitialized = true;
        }

    }

    // DELETE Data
    [RelayCommand]
    public async Task DeleteClubmData(ClubMembershipModel data)
    {
        try
        {
            data.IsVisible = false;
            data.IsBusy = true;

            _isInitialized = false;

            // As in DeleteData, the prompt follows the busy marking, and a declined prompt still
            // runs finally, which closes the membership panel.
            var confirm = MessageBox.Show(
                "This action will permanently delete the record and any connected data.\nIt's safer to archive if linked to other data.\n\nAre you sure you want to permanently delete this record?",
                "Warning!",
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning);

            if (confirm != MessageBoxResult.Yes)
                return;

            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();
            var dataId = data.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            var result = await ApiDataDeletionHelper.DeleteAndSyncAsync(
                data: new { model = "ClubMembership" },
                deleteEndpoint: "delete-data",
                entityEndpoint: "clubmemberships",
                apiKey: apiKey,
                schoolId: schoolId.Value,
                objectId: dataId,
                module: _modulez);

            if (result.Success && result.DataJson != null)
            {
                await LocalDbSyncHelper.SyncToLocalDbAsync<ClubMembership>(result.DataJson);
                await RefetchData.ReloadTableAsync<Club>("clubs");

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
            MessageBox.Show($"An error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        finally
        {
            data.IsBusy = false;
            data.IsVisible = true;
            SelectedDetailTwo = null;
            IsDetailsTwoVisible = false;
            _isInitialized = true;
        }

    }
}
