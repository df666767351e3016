/*
 * Drives an events screen: it builds year and term pickers from AppCache, filters the cached
 * events into the Events list, and sends add, update, archive, unarchive and delete requests
 * through the API helpers. InitializeAsync reloads the cache, fills the pickers with a leading
 * "Select" entry (Id -1), picks a default year and term, then loads events. The filter properties'
 * change handlers start debounced loaders, but only once _isInitialized is true. Each CRUD command
 * clears that flag while it runs, so the picker changes it makes stay quiet. On success it syncs
 * the returned JSON into the local database and calls InitializeAsync again.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using SchoolUI.Models;
using SchoolUI.Data;
using SchoolUI.Data.Entities;
using SchoolUI.Utilities;
using System.ComponentModel.Design;
using Microsoft.EntityFrameworkCore;
using System.Globalization;

namespace SchoolUI.PageModels;

public partial class EventsPageModel : ObservableObject
{

    #region Initialization
    [ObservableProperty]
    private bool isVisible = true;
    /// <summary>
    /// Gate for every On...Changed handler and the early return in InitializeAsync. While false,
    /// property changes don't start loaders, so InitializeAsync can set SelectedYear, SelectedTerm
    /// and AddYear without kicking off extra filtering.
    /// </summary>
    private bool _isInitialized;

    /// <summary>
    /// Set as the inverse of IsFilterBusy by the loaders: false while a filter pass runs, true once
    /// the list is replaced.
    /// </summary>
    [ObservableProperty]
    private bool isScreenBusy = true;

    /// <summary>
    /// Passed as the last argument to every Api...Helper call in this class.
    /// </summary>
    public string _module = "Events Module";

    [ObservableProperty]
    ObservableCollection<SchoolYearModel> schoolYears;

    [ObservableProperty]
    SchoolYearModel addYear;

    [ObservableProperty]
    SchoolYearModel selectedYear;

    [ObservableProperty]
    ObservableCollection<SchoolTermModel> allSchoolTerms;

    /// <summary>
    /// SchoolTerms backs the SelectedYear filter and SchoolTermsTwo backs the AddYear form. Each
    /// gets its own collection, so refiltering one picker leaves the other alone.
    /// </summary>
    [ObservableProperty]
    ObservableCollection<SchoolTermModel> schoolTerms;

    [ObservableProperty]
    ObservableCollection<SchoolTermModel> schoolTermsTwo;

    [ObservableProperty]
    SchoolTermModel addTerm;

    [ObservableProperty]
    SchoolTermModel selectedTerm;

    [ObservableProperty]
    ObservableCollection<EventModel> events;

    [ObservableProperty]
    EventModel addEvent;

    [ObservableProperty]
    EventModel selectedEvent;

    [ObservableProperty]
    bool isFormVisible;

    [ObservableProperty]
    bool includeArchived;

    [ObservableProperty]
    bool isBusy;

    [ObservableProperty]
    bool isFilterBusy;

    [ObservableProperty]
    private string message;

    [ObservableProperty]
    private string title;

    [ObservableProperty]
    private string location;

    [ObservableProperty]
    private string details;

    /// <summary>
    /// Starts at the current time so the add form has a date; AddData sets it back to now after a
    /// successful save.
    /// </summary>
    [ObservableProperty]
    private DateTime? date = DateTime.Now;

    [ObservableProperty]
    private string? startTime;

    [ObservableProperty]
    private string? endTime;

    [ObservableProperty]
    private string eventStatus;

    [ObservableProperty]
    string searchText;

    [ObservableProperty]
    DateTime? selectedDate;

    [ObservableProperty]
    bool isRefreshBusy;

    [ObservableProperty]
    bool isRefreshVisible = true;

    /// <summary>
    /// Full reload: clears both the page flag and the cache flag so that the cache initializer and
    /// InitializeAsync both redo their work. The refresh button's visibility and busy flags are
    /// swapped around the whole run.
    /// </summary>
    [RelayCommand]
    public async Task Refresh()
    {
        IsRefreshVisible = false;
        IsRefreshBusy = true;

        // Without this reset InitializeAsync would stop at its _isInitialized check and the
        // pickers would keep the old data.
        _isInitialized = false;

        AppCache.IsInitialized = false;

        await CacheInitializer.InitializeAsync();

        await InitializeAsync();

        IsRefreshVisible = true;
        IsRefreshBusy = false;
    }

    /// <summary>
    /// Every call re-runs the cache initializer and waits 1.5 seconds before checking
    /// _isInitialized. After the first full pass, a later call only rebuilds the pickers if a
    /// caller has cleared _isInitialized first, as Refresh and the CRUD commands do.
    /// </summary>
    public async Task InitializeAsync()
    {

        AppCache.IsInitialized = false;

        await CacheInitializer.InitializeAsync();

        await Task.Delay(1500);

        if (_isInitialized)
            return;

        var years = AppCache.Years.Select(e => new SchoolYearModel(e)).ToList();

        // Default entry
        var defaultYear = new SchoolYearModel(new SchoolYear { Id = -1, YearName = "Select" });
        // The placeholder sits at index 0 with Id -1. The filters treat -1 as "no year", and
        // AddData rejects Id <= 0, so the placeholder can never be saved.
        years.Insert(0, defaultYear);

        SchoolYears = new ObservableCollection<SchoolYearModel>(years);

        // The default year is the one marked IsCurrent "Yes", with any casing.
        var selectedYearFirst = SchoolYears.FirstOrDefault(y => string.Equals(y.IsCurrent, "Yes", StringComparison.OrdinalIgnoreCase));

        // If "Yes" is not found, select the first one that isn't the default entry.
        if (selectedYearFirst == null)
        {
            // If the cache has no years, only the placeholder remains, so this gives null and
            // SelectedYear and AddYear stay null.
            selectedYearFirst = SchoolYears.FirstOrDefault(x => x.Id != -1);
        }

        SelectedYear = selectedYearFirst;
        AddYear = selectedYearFirst;

        var terms = AppCache.Terms.Select(e => new SchoolTermModel(e)).ToList();

        // Default entry
        var defaultTerm = new SchoolTermModel(new SchoolTerm { Id = -1, Summary = "Select" });
        terms.Insert(0, defaultTerm);

        AllSchoolTerms = new ObservableCollection<SchoolTermModel>(terms);

        // Both pickers start from the full term list. They are narrowed only later, when the
        // loaders run after a year change.
        SchoolTerms = new ObservableCollection<SchoolTermModel>(AllSchoolTerms);
        SchoolTermsTwo = new ObservableCollection<SchoolTermModel>(AllSchoolTerms);

        // Same default rule as for years: the term marked current, otherwise the first real term.
        var selectedTermFirst = SchoolTerms.FirstOrDefault(y => string.Equals(y.IsCurrent, "Yes", StringComparison.OrdinalIgnoreCase));
        // If "Yes" is not found, select the first one that isn't the default entry.
        if (selectedTermFirst == null)
        {
            selectedTermFirst = SchoolTerms.FirstOrDefault(x => x.Id != -1);
        }

        SelectedTerm = selectedTermFirst;
        AddTerm = selectedTermFirst;

        // Set before LoadEventsAsync, so year or term changes made after this point trigger their
        // loaders again.
        _isInitialized = true;

        await LoadEventsAsync();
    }

    #endregion

    #region Terms Loader

    /// <summary>
    /// One token source per loader. A new call cancels only the pending run of the same loader,
    /// never the others.
    /// </summary>
    CancellationTokenSource? _ayrstFilterCts;
    CancellationTokenSource? _syrstFilterCts;
    CancellationTokenSource? _eventsFilterCts;

    /// <summary>
    /// Rebuilds SchoolTermsTwo for the add form from the terms whose YearId equals AddYear.Id. A
    /// null AddYear or the -1 placeholder keeps every term. The call waits 300 ms first; a newer
    /// call during that wait cancels this one, which then ends quietly in the catch.
    /// </summary>
    private async Task LoadAddYearTermsAsync()
    {
        // Example: picking three years in quick succession starts three calls. The first two are
        // cancelled during their delay, and only the last one filters.
        _ayrstFilterCts?.Cancel();
        _ayrstFilterCts = new CancellationTokenSource();
        var token = _ayrstFilterCts.Token;

        try
        {
            // Debounce (delay to allow batch updates)
            await Task.Delay(300, token);

            // Busy flags are set only after the delay, so a cancelled run never changes them.
            IsFilterBusy = true;
            IsScreenBusy = false;

            var selectedYearId = AddYear?.Id;

            token.ThrowIfCancellationRequested();

            // Filters the cached master list, not the current picker contents. Narrowing for one
            // year therefore never loses terms of another year.
            var filtered = (AllSchoolTerms ?? Enumerable.Empty<SchoolTermModel>())
                .Where(b =>
                    (selectedYearId == null || selectedYearId == -1 || b.YearId == selectedYearId)
                )
                .ToList();

            // Insert "Select" at the top
            var defaultSchoolTerm = new SchoolTermModel(new SchoolTerm { Id = -1, Summary = "Select" });
            filtered.Insert(0, defaultSchoolTerm);
            token.ThrowIfCancellationRequested();

            // A new collection is assigned instead of editing the old one, so the generated setter
            // raises a single change notification.
            SchoolTermsTwo = new ObservableCollection<SchoolTermModel>(filtered);

            // Select first item
            AddTerm = SchoolTermsTwo.FirstOrDefault();

            IsScreenBusy = true;
            IsFilterBusy = false;
        }
        catch (OperationCanceledException)
        {
            // Do Nothing
        }
    }

    /// <summary>
    /// Same debounce-and-filter steps as LoadAddYearTermsAsync, but keyed on SelectedYear and
    /// writing SchoolTerms and SelectedTerm for the list filter. Resetting SelectedTerm to "Select"
    /// here in turn starts a LoadEventsAsync through OnSelectedTermChanged.
    /// </summary>
    private async Task LoadSelectedYearTermsAsync()
    {
        _syrstFilterCts?.Cancel();
        _syrstFilterCts = new CancellationTokenSource();
        var token = _syrstFilterCts.Token;

        try
        {
            // Debounce (delay to allow batch updates)
            await Task.Delay(300, token);

            var selectedYearId = SelectedYear?.Id;

            token.ThrowIfCancellationRequested();

            var filtered = (AllSchoolTerms ?? Enumerable.Empty<SchoolTermModel>())
                .Where(b =>
                    (selectedYearId == null || selectedYearId == -1 || b.YearId == selectedYearId)
                )
                .ToList();

            // Insert "Select" at the top
            var defaultSchoolTerm = new SchoolTermModel(new SchoolTerm { Id = -1, Summary = "Select" });
            filtered.Insert(0, defaultSchoolTerm);
            token.ThrowIfCancellationRequested();

            SchoolTerms = new ObservableCollection<SchoolTermModel>(filtered);

            // Select first item
            SelectedTerm = SchoolTerms.FirstOrDefault();
        }
        catch (OperationCanceledException)
        {
            // Do Nothing
        }
    }

    #endregion

    #region Filters
    [RelayCommand]
    private void ToggleFormVisibility()
    {
        IsFormVisible = !IsFormVisible;
    }

    /// <summary>
    /// Switches a card between height "auto" and "46". Any other value becomes "auto".
    /// </summary>
    [RelayCommand]
    private void ToggleHeight(EventModel cls)
    {
        cls.Height = cls.Height == "auto" ? "46" : "auto";
    }

    /// <summary>
    /// The loader is started without awaiting. Its debounce means repeated changes collapse into
    /// one run.
    /// </summary>
    partial void OnAddYearChanged(SchoolYearModel value)
    {
        if (_isInitialized)
            LoadAddYearTermsAsync();
    }

    /// <summary>
    /// A year change refilters events and also rebuilds the term picker for that year.
    /// </summary>
    partial void OnSelectedYearChanged(SchoolYearModel value)
    {
        if (_isInitialized)
        {
            LoadEventsAsync();
            LoadSelectedYearTermsAsync();
        }
    }

    partial void OnSelectedTermChanged(SchoolTermModel value)
    {
        if (_isInitialized)
            LoadEventsAsync();
    }

    partial void OnIncludeArchivedChanged(bool value)
    {
        if (_isInitialized)
            LoadEventsAsync();
    }

    partial void OnSearchTextChanged(string value)
    {
        if (_isInitialized)
            LoadEventsAsync();
    }

    partial void OnSelectedDateChanged(DateTime? value)
    {
        if (_isInitialized)
            LoadEventsAsync();
    }

    /// <summary>
    /// The generated setter skips assignments of an equal value. If SelectedDate is already null,
    /// setting it to null alone would not fire the handler. Setting it to now first forces the
    /// change, and the second LoadEventsAsync call cancels the first during its debounce, so only
    /// the null-date filter runs.
    /// </summary>
    [RelayCommand]
    public Task ResetDate()
    {
        // Force reactivation of OnSelectedDateChanged
        SelectedDate = DateTime.Now;
        SelectedDate = null;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Builds Events from AppCache.Events by combining five filters with AND: date, archived, year
    /// name, term id and search text. Filter values are read after the 300 ms debounce, so a burst
    /// of changes is filtered once using the latest values.
    /// </summary>
    private async Task LoadEventsAsync()
    {
        _eventsFilterCts?.Cancel();
        _eventsFilterCts = new CancellationTokenSource();
        var token = _eventsFilterCts.Token;

        try
        {
            // Debounce (delay to allow batch updates)
            await Task.Delay(300, token);

            IsFilterBusy = true;
            IsScreenBusy = false;

            var selectedYearName = SelectedYear?.Name;
            var selectedTermId = SelectedTerm?.Id;
            // The text is lowered once here, and each event's title and location are lowered
            // inside the filter. Example: " Gym " becomes "gym" and matches a location "Main GYM".
            var searchTextChar = SearchText?.Trim().ToLower();

            // EvDate is compared as text, so this format must match the one the payloads send
            // ("M/d/yyyy", e.g. 3 March 2024 gives "3/3/2024"). The invariant culture keeps the
            // "/" on every machine.
            string? selectedDateString = SelectedDate?.ToString("M/d/yyyy", CultureInfo.InvariantCulture);

            token.ThrowIfCancellationRequested();

            var filtered = AppCache.Events
                .Where(b =>
                {
                    bool matchesDate = string.IsNullOrEmpty(selectedDateString)
                    || b.EvDate == selectedDateString;

                    // Events whose IsArchived is null or anything other than "yes" (any casing)
                    // count as active. Archived ones appear only when IncludeArchived is set.
                    bool matchesArchived = this.IncludeArchived || b.IsArchived?.ToLower() != "yes";

                    // Years are matched by name, not Id. A null name or the "Select" placeholder
                    // disables the year filter.
                    bool matchesSelectedYear = string.IsNullOrEmpty(selectedYearName)
                    || selectedYearName == "Select"
                    || b.YearName == selectedYearName;

                    // A null or -1 term means every term. Otherwise the event's AcademicTermId
                    // must equal the selected term Id.
                    bool matchesSelectedTerm = true;
                    if (selectedTermId != null && selectedTermId != -1)
                        matchesSelectedTerm = b.AcademicTermId == selectedTermId;

                    // Whitespace-only search text matches everything. A null title or location
                    // simply doesn't match through the == true check.
                    bool matchesSearch = string.IsNullOrWhiteSpace(searchTextChar) ||
                             b.EventTitle?.ToLower().Contains(searchTextChar) == true ||
                             b.EventLocation?.ToLower().Contains(searchTextChar) == true;

                    return matchesSelectedYear &&
                    matchesSelectedTerm &&
                    matchesSearch &&
                    matchesArchived &&
                    matchesDate;
                })
                .Select(a => new EventModel(a))
                .ToList();

            token.ThrowIfCancellationRequested();

            // Each filter pass creates new EventModel objects. Models held from earlier passes,
            // such as SelectedDetail, are therefore not the ones now shown in Events.
            Events = new ObservableCollection<EventModel>(filtered);

            IsScreenBusy = true;
            IsFilterBusy = false;
            
        }
        catch (OperationCanceledException)
        {
            // Do Nothing
        }
    }
    #endregion

    #region Details
    [ObservableProperty]
    EventModel selectedDetail;

    [ObservableProperty]
    bool isDetailsVisible;

    /// <summary>
    /// Opens the details panel for an event. It copies the stored values into the Edit* fields, so
    /// edits stay separate from the displayed values until UpdateData saves and reloads.
    /// </summary>
    [RelayCommand]
    private async Task ToggleDetails(EventModel eve)
    {
        if (Events == null)
            return;

        SelectedDetail = eve;

        // Retrieve data for editing
        eve.EditYear = SchoolYears?.FirstOrDefault(y => y.Id == eve.YearId);

        // The copy is repeated on every open, so any unsaved edit from an earlier opening is
        // discarded.
        eve.EditDetails = eve.EvDetails;
        eve.EditTitle = eve.EvTitle;
        eve.EditLocation = eve.EvLocation;
        eve.EditStartTime = eve.EvStartTime;
        eve.EditEndTime = eve.EvEndTime;

        // Try parsing date into DateTime from the string
        if (DateTime.TryParse(eve.EvDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsedDate))
        {
            // EvDate uses the "M/d/yyyy" form that the payloads send, and the invariant culture
            // reads it month first: "3/4/2024" is 4 March. If parsing fails, EditDate keeps
            // whatever value it had before.
            eve.EditDate = parsedDate;
        }

        // This awaits the model's own term loading for the chosen EditYear before the panel is
        // shown.
        await eve.LoadEditYearTermsAsync();

        IsDetailsVisible = true;
    }

    /// <summary>
    /// Clears the selection as well as hiding the panel, so nothing points at a stale model.
    /// </summary>
    [RelayCommand]
    private void CloseDetails()
    {
        IsDetailsVisible = false;
        SelectedDetail = null;
    }

    /// <summary>
    /// Gives null when Events is null or no event has that Id.
    /// </summary>
    EventModel GetClsById(int hId)
    {
        return Events?.FirstOrDefault(b => b.Id == hId);
    }

    #endregion

    #region CRUD Methods

    /// <summary>
    /// Validates the add form, posts a new event with status "Scheduled", syncs the returned record
    /// into the local database, clears the form and reloads the page. Each exit runs the finally
    /// block, which restores IsBusy, IsVisible and _isInitialized.
    /// </summary>
    [RelayCommand]
    public async Task AddData()
    {
        try
        {
            IsVisible = false;
            IsBusy = true;
            // Clearing the flag makes the InitializeAsync call below rebuild everything. It also
            // stops picker changes during the save from starting loaders.
            _isInitialized = false;

            // Validation
            if (string.IsNullOrWhiteSpace(Details) ||
                string.IsNullOrWhiteSpace(Title) ||
                string.IsNullOrWhiteSpace(Location) ||
                string.IsNullOrWhiteSpace(StartTime) ||
                string.IsNullOrWhiteSpace(EndTime) ||
                AddYear?.Id == null || AddYear.Id <= 0 ||
                AddTerm?.Id == null || AddTerm.Id <= 0 ||
                Date == null)
            {
                // Ids must be positive, so the "Select" placeholders (-1) are rejected along with
                // blank text fields and a missing date.
                MessageBox.Show("All fields are required and must be valid.",
                                "Validation Error",
                                MessageBoxButton.OK,
                                MessageBoxImage.Warning);

                // These resets repeat what the finally block does anyway, since finally also runs
                // after this return.
                IsBusy = false;
                IsVisible = true;
                return;
            }

            // Get API Key from secure file
            string apiKey = await UserDataHelper.GetApiKeyAsync();
            int? schoolId = await UserDataHelper.GetSchoolIdAsync();

            // If the key or school Id is missing, the method returns here, and finally puts the
            // busy flags back.
            if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // The casts are valid only because the checks above ruled out null.
            var schoolIdv = (int)schoolId;
            var yearIdv = AddYear.Id; 
            var termIdv = AddTerm.Id; 
            var dateIdv = (DateTime)Date;

            // Create payload
            var payloadData = new
            {
                school_id = schoolIdv,
                school_year = yearIdv,
                school_term = termIdv,
                ev_date = dateIdv.ToString("M/d/yyyy", CultureInfo.InvariantCulture), 
                event_title = Title,
                event_location = Location,
                event_details = Details,
                start_time = StartTime,
                end_time = EndTime,
                status = "Scheduled"
            };

            // The helper's result is used only through Success, DataJson and Message.
            var result = await ApiDataSaveHelper.SaveAndSyncAsync(
                payloadData,
                "events",
                apiKey,
                (int)schoolId, _module);

            // The local database is written only when the call succeeded and data came back.
            // Otherwise just the message is shown.
            if (result.Success && result.DataJson != null)
            {
                await LocalDbSyncHelper.SyncToLocalDbAsync<Event>(result.DataJson);

                IsFormVisible = false;
                Details = string.Empty;
                Title = string.Empty;
                Location = string.Empty;
                Date = null;
                StartTime = string.Empty;
                EndTime = string.Empty;

                // Date is cleared and then reset to the current time, so the form starts again
                // with today's date.
                Date = DateTime.Now;

                // Runs the full rebuild because _isInitialized is still false here. That rebuild
                // sets the flag to true again before it loads events.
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
            // Runs on every path, including the validation and missing-key returns and exceptions,
            // so the screen never stays busy.
            IsBusy = false;
            IsVisible = true;
            _isInitialized = true;
        }
    }

    /// <summary>
    /// Saves the Edit* fields of one event. The busy flags used are that model's own, not the
    /// page's. After a successful save it reloads the page and re-selects the year and term the
    /// event was saved under.
    /// </summary>
    [RelayCommand]
    public async Task UpdateData(EventModel eve)
    {
        try
        {
            eve.IsVisible = false;
            eve.IsBusy = true;
            // Stops picker changes from starting loaders until the save and reload are done. The
            // finally block sets it back.
            _isInitialized = false;

            // Validation
            if (string.IsNullOrWhiteSpace(eve.EditDetails) ||
                string.IsNullOrWhiteSpace(eve.EditTitle) ||
                string.IsNullOrWhiteSpace(eve.EditLocation) ||
                string.IsNullOrWhiteSpace(eve.EditStartTime) ||
                string.IsNullOrWhiteSpace(eve.EditEndTime) ||
                eve.EditYear?.Id == null || eve.EditYear.Id <= 0 ||
                eve.EditTerm?.Id == null || eve.EditTerm.Id <= 0 ||
                eve.EditDate == null ||
                eve.EditStartTime == null ||
                eve.EditEndTime == null)
            {
                MessageBox.Show("All fields are required and must be valid.",
                                "Validation Error",
                                MessageBoxButton.OK,
                                MessageBoxImage.Warning);

                eve.IsBusy = false;
                eve.IsVisible = true;
                return;
            }

            // Get API Key from secure file
            string apiKey = await UserDataHelper.GetApiKeyAsync();

            int? schoolId = await UserDataHelper.GetSchoolIdAsync();
            // The Id captured here selects the record that the update call changes.
            var Id = eve.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Create payload
            var payloadData = new
            {
                school_id = schoolId.Value,
                school_year = eve.EditYear.Id,
                school_term = eve.EditTerm.Id,
                ev_date = eve.EditDate?.ToString("M/d/yyyy", CultureInfo.InvariantCulture),
                event_title = eve.EditTitle,
                event_location = eve.EditLocation,
                event_details = eve.EditDetails,
                start_time = eve.EditStartTime,
                end_time = eve.EditEndTime,
                status = eve.EditStatus = eve.EvStatus,
            };

            // The same schoolId.Value is also sent inside the payload.
            var result = await ApiDataUpdateHelper.UpdateAndSyncAsync(
                payloadData,
                "events",
                apiKey,
                schoolId.Value,
                Id, _module);

            // The local sync must finish before InitializeAsync, because the reload reads from the
            // cache that the initializer fills.
            if (result.Success && result.DataJson != null)
            {
                await LocalDbSyncHelper.SyncToLocalDbAsync<Event>(result.DataJson);
                await InitializeAsync();

                // These run after InitializeAsync has set _isInitialized to true, so each
                // assignment fires its handler and starts a debounced event load.
                SelectedYear = SchoolYears?.FirstOrDefault(p => p.Id == payloadData.school_year);
                SelectedTerm = SchoolTerms?.FirstOrDefault(p => p.Id == payloadData.school_term);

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
            // The finally block reopens details for the same Id whenever the reload has put a
            // different model object into Events.
            eve.IsBusy = false;
            eve.IsVisible = true;
            _isInitialized = true;

            // Get current page data
            var currentCls = GetClsById(eve.Id);

            // The model is compared by reference because reloaded lists contain new objects with
            // the same Id. ToggleDetails is started here without being awaited.
            if (currentCls != null && !ReferenceEquals(currentCls, eve))
                ToggleDetails(currentCls);
        }
    }

    /// <summary>
    /// Sends an archive request for one event, syncs the answer into the local database and
    /// reloads. The details panel is closed first, because the archived event may drop out of the
    /// list when IncludeArchived is off.
    /// </summary>
    [RelayCommand]
    public async Task ArchiveData(EventModel eve)
    {
        try
        {
            // Same bracketing as the other commands: the model is marked busy and the page flag is
            // cleared until finally.
            eve.IsVisible = false;
            eve.IsBusy = true;
            _isInitialized = false;

            // Get API Key from secure file
            string apiKey = await UserDataHelper.GetApiKeyAsync();

            int? schoolId = await UserDataHelper.GetSchoolIdAsync();
            var Id = eve.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Define the payload
            var payloadData = new
            {
                function_id = "Event"
            };

            // The payload carries only function_id "Event". The record Id and school Id are passed
            // to the helper as separate arguments.
            var result = await ApiDataArchiveHelper.ArchiveAndSyncAsync(
                data: payloadData,
                archiveEndpoint: "archive-data",
                entityEndpoint: "events",
                apiKey: apiKey,
                schoolId: schoolId.Value,
                Id, _module);

            if (result.Success && result.DataJson != null)
            {
                await LocalDbSyncHelper.SyncToLocalDbAsync<Event>(result.DataJson);

                // Clearing these before the reload keeps the panel from holding a model that no
                // longer appears in Events.
                SelectedDetail = null;
                IsDetailsVisible = false;

                await InitializeAsync();

                // The year and term are read from the archived model, whose values are still
                // readable after the reload.
                SelectedYear = SchoolYears?.FirstOrDefault(p => p.Id == eve.YearId);
                SelectedTerm = SchoolTerms?.FirstOrDefault(p => p.Id == eve.TermId);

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
            eve.IsBusy = false;
            eve.IsVisible = true;
            _isInitialized = true;
        }
    }

    /// <summary>
    /// Mirrors ArchiveData, but calls the recovery endpoint and leaves the details panel as it is.
    /// </summary>
    [RelayCommand]
    public async Task UnarchiveData(EventModel eve)
    {
        try
        {
            eve.IsVisible = false;
            eve.IsBusy = true;
            _isInitialized = false;

            // Get API Key from secure file
            string apiKey = await UserDataHelper.GetApiKeyAsync();

            int? schoolId = await UserDataHelper.GetSchoolIdAsync();
            var Id = eve.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Define the payload
            var payloadData = new
            {
                function_id = "Event"
            };

            // Same argument shape as the archive call: a fixed function_id payload, an endpoint,
            // the entity name, then the key, school and record Id.
            var result = await ApiDataRecoveryHelper.UnarchiveAndSyncAsync(
                data: payloadData,
                recoveryEndpoint: "recover-data",
                entityEndpoint: "events",
                apiKey: apiKey,
                schoolId: schoolId.Value,
                Id, _module);

            if (result.Success && result.DataJson != null)
            {
                await LocalDbSyncHelper.SyncToLocalDbAsync<Event>(result.DataJson);

                await InitializeAsync();

                // Re-selects the event's year and term so the list is refiltered to where the
                // restored event lives.
                SelectedYear = SchoolYears?.FirstOrDefault(p => p.Id == eve.YearId);
                SelectedTerm = SchoolTerms?.FirstOrDefault(p => p.Id == eve.TermId);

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
            eve.IsBusy = false;
            eve.IsVisible = true;
            _isInitialized = true;
        }
    }

    /// <summary>
    /// Asks for confirmation, then sends a delete request and reloads the page. Unlike archive and
    /// unarchive, it does not re-select a year and term afterwards.
    /// </summary>
    [RelayCommand]
    public async Task DeleteData(EventModel eve)
    {
        try
        {
            eve.IsVisible = false;
            eve.IsBusy = true;
            _isInitialized = false;

            // Only an explicit Yes goes on. No or closing the dialog resets the busy flags and
            // returns, and finally still runs.
            if (MessageBox.Show("This action will permanently delete the record and any records connected to it so as to safeguard the integrity of the database.\n\n" +
                "It's safer to archive the record if it's linked to other data you may still need.\n\n" +
                "Are you sure you want to permanently delete this record?", "Warning!", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
            {
                eve.IsBusy = false;
                eve.IsVisible = true;
                return;
            }

            // Get API Key from secure file
            string apiKey = await UserDataHelper.GetApiKeyAsync();

            int? schoolId = await UserDataHelper.GetSchoolIdAsync();
            var Id = eve.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Define the payload
            var payloadData = new
            {
                function_id = "Event"
            };

            // Same argument shape as the archive and recovery calls, aimed at the delete endpoint.
            var result = await ApiDataDeletionHelper.DeleteAndSyncAsync(
                data: payloadData,
                deleteEndpoint: "delete-data",
                entityEndpoint: "events",
                apiKey: apiKey,
                schoolId: schoolId.Value,
                Id, _module);

            if (result.Success && result.DataJson != null)
            {
                await LocalDbSyncHelper.SyncToLocalDbAsync<Event>(result.DataJson);
                // The reload gives the pickers their default year and term again.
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
            // Restored on every exit of the delete path, including the declined confirmation.
            eve.IsBusy = false;
            eve.IsVisible = true;
            _isInitialized = true;
        }
    }
    #endregion
}
