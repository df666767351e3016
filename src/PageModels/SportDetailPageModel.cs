/*
 * Runs a WPF screen for one sport with four tabs: the athletes assigned to the sport, practice
 * sessions, scheduled games and performances. The loaders read the shared in-memory AppCache, keep
 * rows for the selected sport, hide archived rows unless asked, apply the search text, and replace
 * the bound observable collections. Each data-changing command checks its input, reads the API key
 * and school id, calls a Utilities API helper, and on success writes the returned JSON into the
 * local database. It then calls InitializeAsync, which refreshes the cache and rebuilds every
 * list. The _isInitialized flag stops the search and archive handlers from reloading before the
 * first load and while a command is running.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Linq;
using SchoolUI.Models;
using SchoolUI.Utilities;
using System.Windows.Media;

namespace SchoolUI.PageModels;

public partial class SportDetailPageModel : ObservableObject
{
    [ObservableProperty]
    private ObservableCollection<SportModel> sports = new();

    /// <summary>
    /// The sport every tab is filtered by. InitializeAsync sets it, and Refresh and every command
    /// hand it back to InitializeAsync after a successful save.
    /// </summary>
    [ObservableProperty]
    private SportModel selectedSport;

    /// <summary>
    /// InitializeAsync assigns the same sport here as it assigns to SelectedSport.
    /// </summary>
    [ObservableProperty]
    private SportModel selectedAddFormSport;

    [ObservableProperty]
    private ObservableCollection<StudentModel> students = new();

    [ObservableProperty]
    private StudentModel addStudent;

    /// <summary>
    /// Picker list for the add-athlete form. LoadCrucialAsync builds it from every cached athlete
    /// with a "Select" placeholder (Id -1) at index 0. LoadAthletesAsync replaces it with a
    /// search-filtered list that has no placeholder.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<AthleteModel> athletes = new();

    /// <summary>
    /// Athlete chosen in the add-athlete form. AddData accepts only Id &gt; 0, so the placeholder
    /// (Id -1) and null both fail validation.
    /// </summary>
    [ObservableProperty]
    private AthleteModel addAthlete;

    /// <summary>
    /// Free-text position that AddData requires and sends with the new athlete-sport link. It is
    /// cleared after a successful save.
    /// </summary>
    [ObservableProperty]
    private string position;

    /// <summary>
    /// Practice rows shown for the selected sport, rebuilt whole by LoadPracticesAsync.
    /// GetClsTwoById searches this list to find the edited row again after a reload.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<PracticeSessionModel> practices = new();

    /// <summary>
    /// Game rows shown on the games tab, rebuilt by LoadGamesAsync with the archive and search
    /// filters applied.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<ScheduleGameModel> games = new();

    /// <summary>
    /// Game picker for the performance forms, built only by LoadCrucialAsync. It holds every cached
    /// game of the sport with no archive or search filter, headed by a "Select" placeholder with Id
    /// -1.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<ScheduleGameModel> gamesTwo = new();

    /// <summary>
    /// Performance rows shown on the performance tab, rebuilt by LoadPerformanceAsync.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<PerformanceModel> performances = new();

    /// <summary>
    /// Athlete-sport rows shown on the athletes tab, filtered by archive flag and search text in
    /// LoadAthletesSportsAsync.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<AthleteSportModel> sportAthletes = new();

    /// <summary>
    /// Athlete picker for the performance forms, built by LoadCrucialAsync from the sport's
    /// athlete-sport rows plus a "Select" placeholder. ToggleEditFour looks up a performance's
    /// athlete here by Id.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<AthleteSportModel> sportAthletesTwo = new();

    [ObservableProperty]
    private ScheduleGameModel addGame;

    /// <summary>
    /// Game chosen for a new performance. It starts on the GamesTwo placeholder, and AddDataFour
    /// requires Id &gt; 0.
    /// </summary>
    [ObservableProperty]
    private ScheduleGameModel addGameTwo;

    /// <summary>
    /// Athlete-sport link chosen for a new performance. It starts on the SportAthletesTwo
    /// placeholder, and AddDataFour requires Id &gt; 0.
    /// </summary>
    [ObservableProperty]
    private AthleteSportModel addSportAthlete;

    /// <summary>
    /// Passed as the last argument to every save, update, archive, recover and delete helper call
    /// in this class.
    /// </summary>
    public string _module = "Sports Module";

    /// <summary>
    /// Search text shared by all four tabs. A change triggers OnSearchTextChanged, which re-runs
    /// the four debounced loaders. The loaders trim and lowercase it before matching.
    /// </summary>
    [ObservableProperty]
    private string searchText;

    /// <summary>
    /// Search text for the athlete picker only. Its change handler runs LoadAthletesAsync and
    /// nothing else.
    /// </summary>
    [ObservableProperty]
    private string searchTextTwo;

    /// <summary>
    /// When false, the loaders drop rows whose IsArchived, lowercased, equals "yes". A null
    /// IsArchived counts as not archived. The picker lists built by LoadCrucialAsync ignore this
    /// flag.
    /// </summary>
    [ObservableProperty]
    private bool includeArchived;

    /// <summary>
    /// False until InitializeAsync has built the picker lists. Each data-changing command sets it
    /// false at the start and true in finally. While it is false, the change handlers for
    /// SearchText, SearchTextTwo and IncludeArchived return early. Because a command leaves it
    /// false when it calls InitializeAsync, the picker lists are rebuilt after every successful
    /// save.
    /// </summary>
    private bool _isInitialized = false;

    [ObservableProperty]
    private string message;

    /// <summary>
    /// IsVisible and IsBusy are flipped together by the four add commands: IsVisible becomes false
    /// and IsBusy true while the command runs, and finally restores both.
    /// </summary>
    [ObservableProperty]
    private bool isVisible = true;

    [ObservableProperty]
    private bool isBusy;

    /// <summary>
    /// Used only by Refresh: the refresh button is hidden and its busy indicator shown until the
    /// reload finishes.
    /// </summary>
    [ObservableProperty]
    private bool isRefreshVisible = true;

    [ObservableProperty]
    private bool isRefreshBusy;

    /// <summary>
    /// Each loader sets IsScreenBusy false and IsFilterBusy true before filtering, then reverses
    /// both after assigning its list. The four loaders run concurrently, so the first to finish
    /// resets the pair while the others may still be working.
    /// </summary>
    [ObservableProperty]
    private bool isFilterBusy;

    [ObservableProperty]
    private bool isScreenBusy = true;

    /// <summary>
    /// Tab flags. After any Toggle*Visibility command exactly one of the four is true. The athletes
    /// tab starts as the visible one.
    /// </summary>
    [ObservableProperty]
    private bool isAthletesVisible = true;

    [ObservableProperty]
    private bool isPracticeVisible;

    [ObservableProperty]
    private bool isGameVisible;

    [ObservableProperty]
    private bool isPerformanceVisible;

    /// <summary>
    /// Initial tab accent brushes. The athletes brush is the RGB colour (230, 126, 34), and the
    /// other three start as DarkSlateGray.
    /// </summary>
    [ObservableProperty]
    private Brush athleteColorBrush = new SolidColorBrush(Color.FromRgb(230, 126, 34));

    [ObservableProperty]
    private Brush practiceColorBrush = Brushes.DarkSlateGray;

    [ObservableProperty]
    private Brush gameColorBrush = Brushes.DarkSlateGray;

    [ObservableProperty]
    private Brush performanceColorBrush = Brushes.DarkSlateGray;

    /// <summary>
    /// Acolor through Dcolor are the background brushes for the athletes, practice, games and
    /// performance tab headers, in that order, as the toggle methods below use them. The active tab
    /// gets Transparent and the rest DarkCyan. The initial values match the athletes tab being
    /// active.
    /// </summary>
    [ObservableProperty]
    private Brush acolor = Brushes.Transparent;

    [ObservableProperty]
    private Brush bcolor = Brushes.DarkCyan;

    [ObservableProperty]
    private Brush ccolor = Brushes.DarkCyan;

    [ObservableProperty]
    private Brush dcolor = Brushes.DarkCyan;

    /// <summary>
    /// Tcolorone through Tcolorfour are the text brushes for the same four headers. The active one
    /// is DarkCyan and the others White, the reverse of the background rule.
    /// </summary>
    [ObservableProperty]
    private Brush tcolorone = Brushes.DarkCyan;

    [ObservableProperty]
    private Brush tcolortwo = Brushes.White;

    [ObservableProperty]
    private Brush tcolorthree = Brushes.White;

    [ObservableProperty]
    private Brush tcolorfour = Brushes.White;

    /// <summary>
    /// Makes the athletes tab active. Like the other three toggle methods, it sets all eight header
    /// brushes and all four tab flags, so no brush or flag from the previously active tab is left
    /// behind.
    /// </summary>
    [RelayCommand]
    private void ToggleAthletesVisibility()
    {
        // Colors
        Acolor = Brushes.Transparent;
        Tcolorone = Brushes.DarkCyan;

        // The three inactive headers each get a DarkCyan background with White text.
        Bcolor = Brushes.DarkCyan;
        Tcolortwo = Brushes.White;

        Ccolor = Brushes.DarkCyan;
        Tcolorthree = Brushes.White;

        Dcolor = Brushes.DarkCyan;
        Tcolorfour = Brushes.White;

        // Booleans
        IsAthletesVisible = true;
        // Only IsAthletesVisible stays true. The other tabs are switched off explicitly, not by
        // toggling.
        IsPracticeVisible = false;
        IsGameVisible = false;
        IsPerformanceVisible = false;
    }

    /// <summary>
    /// Makes the practice tab active. It uses the same brush pattern with Bcolor and Tcolortwo as
    /// the active pair.
    /// </summary>
    [RelayCommand]
    private void TogglePracticeVisibility()
    {
        // Colors
        Bcolor = Brushes.Transparent;
        Tcolortwo = Brushes.DarkCyan;

        Acolor = Brushes.DarkCyan;
        Tcolorone = Brushes.White;

        Ccolor = Brushes.DarkCyan;
        Tcolorthree = Brushes.White;

        Dcolor = Brushes.DarkCyan;
        Tcolorfour = Brushes.White;

        // Booleans
        IsAthletesVisible = false;
        // The practice tab becomes the only visible one.
        IsPracticeVisible = true;
        IsGameVisible = false;
        IsPerformanceVisible = false;
    }

    /// <summary>
    /// Makes the games tab active, with Ccolor and Tcolorthree as the active pair.
    /// </summary>
    [RelayCommand]
    private void ToggleGamesVisibility()
    {
        // Colors
        Ccolor = Brushes.Transparent;
        Tcolorthree = Brushes.DarkCyan;

        Acolor = Brushes.DarkCyan;
        Tcolorone = Brushes.White;

        Bcolor = Brushes.DarkCyan;
        Tcolortwo = Brushes.White;

        Dcolor = Brushes.DarkCyan;
        Tcolorfour = Brushes.White;

        // Booleans
        IsAthletesVisible = false;
        IsPracticeVisible = false;
        // The games tab becomes the only visible one.
        IsGameVisible = true;
        IsPerformanceVisible = false;
    }

    /// <summary>
    /// Makes the performance tab active, with Dcolor and Tcolorfour as the active pair.
    /// </summary>
    [RelayCommand]
    private void TogglePerformanceVisibility()
    {
        // Colors
        Dcolor = Brushes.Transparent;
        Tcolorfour = Brushes.DarkCyan;

        Ccolor = Brushes.DarkCyan;
        Tcolorthree = Brushes.White;

        Acolor = Brushes.DarkCyan;
        Tcolorone = Brushes.White;

        Bcolor = Brushes.DarkCyan;
        Tcolortwo = Brushes.White;

        // Booleans
        IsAthletesVisible = false;
        IsPracticeVisible = false;
        IsGameVisible = false;
        // The performance tab becomes the only visible one.
        IsPerformanceVisible = true;
    }

    /// <summary>
    /// Visibility of the add-athlete form. ToggleFormVisibility flips it, and AddData closes it
    /// after a successful save.
    /// </summary>
    [ObservableProperty]
    private bool isFormVisible;

    [RelayCommand]
    private void ToggleFormVisibility()
    {
        IsFormVisible = !IsFormVisible;
    }

    /// <summary>
    /// Visibility of the add-practice form. AddDataTwo closes it after a successful save.
    /// </summary>
    [ObservableProperty]
    private bool isFormTwoVisible;

    [RelayCommand]
    private void ToggleFormTwoVisibility()
    {
        IsFormTwoVisible = !IsFormTwoVisible;
    }

    /// <summary>
    /// Visibility of the add-game form. AddDataThree closes it after a successful save.
    /// </summary>
    [ObservableProperty]
    private bool isFormThreeVisible;

    [RelayCommand]
    private void ToggleFormThreeVisibility()
    {
        IsFormThreeVisible = !IsFormThreeVisible;
    }

    /// <summary>
    /// Visibility of the add-performance form. AddDataFour closes it after a successful save.
    /// </summary>
    [ObservableProperty]
    private bool isFormFourVisible;

    [RelayCommand]
    private void ToggleFormFourVisibility()
    {
        IsFormFourVisible = !IsFormFourVisible;
    }

    /// <summary>
    /// Reloads everything for the current sport and does nothing when no sport is selected. The
    /// cache is refreshed here, and InitializeAsync resets AppCache.IsInitialized and calls
    /// CacheInitializer.InitializeAsync a second time before rebuilding the lists.
    /// </summary>
    [RelayCommand]
    public async Task Refresh()
    {
        if (SelectedSport is null) { return; }

        IsRefreshVisible = false;
        IsRefreshBusy = true;

        // Clearing the flag makes InitializeAsync rebuild the picker lists through
        // InitializeOnceAsync, not just the four tab lists.
        _isInitialized = false;
        // Resetting the shared cache flag before calling CacheInitializer.InitializeAsync asks it
        // to load again rather than treat the cache as ready.
        SchoolUI.Utilities.AppCache.IsInitialized = false;

        await Utilities.CacheInitializer.InitializeAsync();
        await InitializeAsync(SelectedSport);

        // The button is restored only after InitializeAsync returns. InitializeAsync reports its
        // own errors in a message box, so a failed reload still reaches these lines.
        IsRefreshVisible = true;
        IsRefreshBusy = false;
    }

    /// <summary>
    /// Choices for a practice rotation. "Select" is the placeholder, and AddDataTwo and
    /// UpdateDataTwo reject it along with blank values.
    /// </summary>
    public ObservableCollection<string> RotationOptions { get; } = new()
    {
        "Select", "Every Monday", "Every Tuesday",
        "Every Wednesday", "Every Thursday",
        "Every Friday", "Every Saturday",
        "Every Sunday", "Custom Schedule"
    };

    /// <summary>
    /// Starts on the placeholder and is set back to "Select" after each successful practice save.
    /// </summary>
    [ObservableProperty]
    private string rotation = "Select";

    /// <summary>
    /// StartTime, EndTime and Location are the add-practice inputs. They are kept as strings,
    /// required non-blank by AddDataTwo, sent unparsed, and cleared after success.
    /// </summary>
    [ObservableProperty]
    private string startTime;

    [ObservableProperty]
    private string endTime;

    [ObservableProperty]
    private string location;

    /// <summary>
    /// Choices for a game status. "Select" is the placeholder, and the add and update game commands
    /// both reject it.
    /// </summary>
    public ObservableCollection<string> GameStatusOptions { get; } =
        new() { "Select", "Upcoming", "Completed", "Cancelled" };

    [ObservableProperty]
    private string gameStatus = "Select";

    /// <summary>
    /// Date and the *Two time and location fields are the add-game inputs. They are separate from
    /// the practice fields so the two forms do not share values. All are sent as plain strings.
    /// </summary>
    [ObservableProperty]
    private string date;

    [ObservableProperty]
    private string startTimeTwo;

    [ObservableProperty]
    private string endTimeTwo;

    [ObservableProperty]
    private string locationTwo;

    /// <summary>
    /// Opponent is required by AddDataThree and searched by LoadGamesAsync.
    /// </summary>
    [ObservableProperty]
    private string opponent;

    /// <summary>
    /// Starts as "No data" and is sent with a new game. AddDataThree does not validate it and sets
    /// it to an empty string after success, so later adds send empty notes unless the user types
    /// some.
    /// </summary>
    [ObservableProperty]
    private string outcomeNotes = "No data";

    /// <summary>
    /// Score and Note are the add-performance inputs. AddDataFour requires both to be non-blank and
    /// clears both after a successful save.
    /// </summary>
    [ObservableProperty]
    private string score;

    [ObservableProperty]
    private string note;

    /// <summary>
    /// Loads a sport's screen. It resets the shared cache flag, calls the cache initializer, waits
    /// a fixed 1500 ms, stores the sport, rebuilds the picker lists when needed, then runs the four
    /// tab loaders together. Each loader adds its own 300 ms debounce, so a call takes at least
    /// about 1.8 seconds. Any exception, including one from a loader, ends up in the error message
    /// box here and is not rethrown.
    /// </summary>
    public async Task InitializeAsync(SportModel sport, bool forceReload = false)
    {
        try
        {
            // Ensure AppCache.IsInitialized triggers a fresh cache load
            SchoolUI.Utilities.AppCache.IsInitialized = false;

            // Awaited before any list is built, so every loader below reads the refreshed AppCache
            // collections.
            await Utilities.CacheInitializer.InitializeAsync();

            await Task.Delay(1500);

            // SelectedSport must be set before InitializeOnceAsync runs, because LoadCrucialAsync
            // filters by SelectedSport and not by the sport parameter.
            SelectedSport = sport;
            SelectedAddFormSport = sport;

            // The picker lists are rebuilt on first use, on forceReload, or whenever a command or
            // Refresh has cleared _isInitialized beforehand.
            if (!_isInitialized || forceReload)
            {
                await InitializeOnceAsync();
                _isInitialized = true;
            }

            // The four loaders run concurrently. Each one first cancels any earlier pending run of
            // itself, so a reload here supersedes a filter started by a keystroke moments before.
            await Task.WhenAll
            (
            LoadAthletesSportsAsync(sport),
            LoadGamesAsync(sport),
            LoadPerformanceAsync(sport),
            LoadPracticesAsync(sport)
            );
        }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show(
                $"An error occurred while initializing student data: {ex.Message}",
                "Initialization Error",
                System.Windows.MessageBoxButton.OK,
                System.Windows.MessageBoxImage.Error);
        }
    }

    /// <summary>
    /// Awaiting a WhenAll over one task behaves like awaiting LoadCrucialAsync directly.
    /// </summary>
    private async Task InitializeOnceAsync()
    {
        await Task.WhenAll(
            LoadCrucialAsync()
        );
    }

    /// <summary>
    /// Builds the three picker lists (all athletes, the sport's athlete-sport links, and the
    /// sport's games) on thread-pool tasks. It assigns them to the bound properties only after all
    /// three finish. Each list gets a "Select" placeholder with Id -1 at index 0, and that
    /// placeholder becomes the initial selection, which the add commands reject because they
    /// require Id &gt; 0.
    /// </summary>
    private async Task LoadCrucialAsync()
    {
        // Each cached athlete is wrapped in a new AthleteModel and copied into a list before the
        // placeholder is inserted, so AppCache.Athletes itself is not modified.
        var athletesTask = Task.Run(async () =>
        {
            var athletes = AppCache.Athletes
                .Select(x => new AthleteModel(x))
                .ToList(); // Copy source collection first

            // Id -1 marks the placeholder. AddData's AddAthlete?.Id > 0 check turns it away.
            var selectAthlete = new AthleteModel(new Data.Entities.Athlete { Id = -1, AthleteNames = "Select" });
            athletes.Insert(0, selectAthlete);

            // The placeholder is returned alongside the list so the caller can select the exact
            // instance that sits in the collection.
            return (new ObservableCollection<AthleteModel>(athletes), selectAthlete);
        });

        var sportAthletesTask = Task.Run(async () =>
        {
            // Without a selected sport the picker is empty and its selection null, so
            // AddDataFour's Id check fails until a sport is loaded.
            if (SelectedSport == null)
                return (new ObservableCollection<AthleteSportModel>(), null as AthleteSportModel);

            // No archive filter is applied here. For example, three cached links for sport 5
            // produce a four-item picker whose first item is the placeholder.
            var sportAths = AppCache.AthleteSports
                .Where(x => x.SportId == SelectedSport.Id)
                .Select(x => new AthleteSportModel(x))
                .ToList(); // Copy before iterating

            var select = new AthleteSportModel(new Data.Entities.AthleteSport { Id = -1, AthleteNames = "Select" });
            sportAths.Insert(0, select);

            return (new ObservableCollection<AthleteSportModel>(sportAths), select);
        });

        var sportGamesTask = Task.Run(async () =>
        {
            // As with the athlete picker, no sport means an empty game list and a null selection.
            if (SelectedSport == null)
                return (new ObservableCollection<ScheduleGameModel>(), null as ScheduleGameModel);

            // Games are matched only on SportId, so archived games still appear in the performance
            // form's game picker.
            var sportGames = AppCache.ScheduledGames
                .Where(x => x.SportId == SelectedSport.Id)
                .Select(x => new ScheduleGameModel(x))
                .ToList(); // Copy before iterating

            var selectGame = new ScheduleGameModel(new Data.Entities.ScheduleGame { Id = -1, Details = "Select" });
            sportGames.Insert(0, selectGame);

            return (new ObservableCollection<ScheduleGameModel>(sportGames), selectGame);
        });

        // All three tasks finish before anything is assigned. The awaits below then only unwrap
        // finished results, and the property changes happen after the await, on whatever context
        // InitializeAsync was called on.
        await Task.WhenAll(athletesTask, sportAthletesTask, sportGamesTask);

        var (athletes, selectAth) = await athletesTask;
        // Replacing Athletes and AddAthlete together keeps the selection pointing at an item
        // inside the new list.
        Athletes = athletes;
        AddAthlete = selectAth;

        var (sportAthletesResult, selectSportAthlete) = await sportAthletesTask;
        // SportAthletesTwo and GamesTwo are the lists that ToggleEditFour later searches by Id.
        SportAthletesTwo = sportAthletesResult;
        AddSportAthlete = selectSportAthlete;

        var (gamesResult, selectGameResult) = await sportGamesTask;
        GamesTwo = gamesResult;
        AddGameTwo = selectGameResult;
    }


    /// <summary>
    /// One cancellation source per loader. A new call cancels the previous call's token, so within
    /// a 300 ms burst only the last call gets past the delay. For example, typing "a" then "b" 100
    /// ms apart cancels the "a" run during its delay, and only the "ab" filter runs.
    /// </summary>
    private CancellationTokenSource _athletesFilterCts;

    /// <summary>
    /// Rebuilds SportAthletes for the given sport from AppCache.AthleteSports. A row is kept when
    /// its SportId matches, it is not archived (or IncludeArchived is on), and the search text is
    /// empty or appears in AthleteNames or Position. With a null sport, each SportId is compared
    /// with null.
    /// </summary>
    private async Task LoadAthletesSportsAsync(SportModel sport)
    {
        // Cancelling the previous source makes its pending Task.Delay throw
        // OperationCanceledException, which that run's catch block swallows.
        _athletesFilterCts?.Cancel();
        _athletesFilterCts = new CancellationTokenSource();
        var token = _athletesFilterCts.Token;

        try
        {
            // The delay gives later keystrokes a chance to cancel this run before any filtering
            // happens.
            await Task.Delay(300, token); // ✨ Debounce delay

            IsScreenBusy = false;
            IsFilterBusy = true;

            // Trimmed and lowercased, with null treated as empty. For example, "  Forward "
            // becomes "forward", which matches a Position of "Forward". An empty or whitespace
            // search keeps every row.
            var searchTextChar = SearchText?.Trim().ToLower() ?? string.Empty;

            var sourceData = AppCache.AthleteSports;
            // This check and the one after filtering stop a superseded run from assigning its
            // result over a newer one.
            token.ThrowIfCancellationRequested();

            // The filter reads IncludeArchived and the sport when ToList runs, not when the search
            // text was captured. Filtering runs synchronously after the delay.
            var athSprt = sourceData
                .Where(x =>
                    x.SportId == sport?.Id &&
                    (IncludeArchived || x.IsArchived?.ToLower() != "yes") &&
                    (string.IsNullOrWhiteSpace(searchTextChar)
                        || (x.AthleteNames?.ToLower().Contains(searchTextChar) ?? false)
                        || (x.Position?.ToLower().Contains(searchTextChar) ?? false)
                ))
                .Select(a => new AthleteSportModel(a))
                .ToList();

            token.ThrowIfCancellationRequested();

            // A new collection is assigned rather than the old one being edited, so the binding
            // sees one property change.
            SportAthletes = new ObservableCollection<AthleteSportModel>(athSprt);

            // The flags are not reset when the run is cancelled. The newer run that cancelled it
            // resets them when it finishes.
            IsScreenBusy = true;
            IsFilterBusy = false;
        }
        catch (OperationCanceledException)
        {
            // Cancelled due to new keystroke → ignore
        }
    }

    private CancellationTokenSource _practiceFilterCts;

    /// <summary>
    /// Same debounce and cancel pattern as LoadAthletesSportsAsync, over AppCache.PracticeSession.
    /// It matches the search text against Rotation, StartTime and EndTime. A null sport compares
    /// each SportId with null.
    /// </summary>
    private async Task LoadPracticesAsync(SportModel sport)
    {
        // Each loader owns its own source, so cancelling practices never cancels the other three
        // tabs.
        _practiceFilterCts?.Cancel();
        _practiceFilterCts = new CancellationTokenSource();
        var token = _practiceFilterCts.Token;

        try
        {
            await Task.Delay(300, token);

            IsScreenBusy = false;
            IsFilterBusy = true;

            var searchTextChar = SearchText?.Trim().ToLower() ?? string.Empty;

            var sourceData = AppCache.PracticeSession;
            token.ThrowIfCancellationRequested();

            // A practice is searchable by rotation or time text. For example, "monday" matches a
            // Rotation of "Every Monday".
            var pract = sourceData
                .Where(x =>
                    x.SportId == sport?.Id &&
                    (IncludeArchived || x.IsArchived?.ToLower() != "yes") &&
                    (string.IsNullOrWhiteSpace(searchTextChar)
                        || (x.Rotation?.ToLower().Contains(searchTextChar) ?? false)
                        || (x.StartTime?.ToLower().Contains(searchTextChar) ?? false)
                        || (x.EndTime?.ToLower().Contains(searchTextChar) ?? false)
                ))
                .Select(p => new PracticeSessionModel(p))
                .ToList();
            token.ThrowIfCancellationRequested();

            // The tab list is replaced, so Practices holds new model instances after every run.
            // GetClsTwoById relies on looking rows up again by Id for this reason.
            Practices = new ObservableCollection<PracticeSessionModel>(pract);

            IsScreenBusy = true;
            IsFilterBusy = false;
        }
        catch (OperationCanceledException)
        {
            // Cancelled due to new keystroke
        }
    }

    private CancellationTokenSource _gamesFilterCts;

    /// <summary>
    /// Rebuilds Games for the sport. Unlike the other loaders, a null sport removes the sport
    /// filter, so every cached game passes it. The search text is matched against Opponent,
    /// Details, StartTime, EndTime and Date.
    /// </summary>
    private async Task LoadGamesAsync(SportModel sport)
    {
        _gamesFilterCts?.Cancel();
        _gamesFilterCts = new CancellationTokenSource();
        var token = _gamesFilterCts.Token;

        try
        {
            await Task.Delay(300, token); // ✨ debounce delay

            IsScreenBusy = false;
            IsFilterBusy = true;

            var searchTextChar = SearchText?.Trim().ToLower() ?? string.Empty;

            var sourceData = AppCache.ScheduledGames;
            token.ThrowIfCancellationRequested();

            // The sport check is skipped entirely when sport is null. The archive and search rules
            // are the same as in the other loaders.
            var gam = sourceData
                .Where(x =>
                    (sport == null ||
                    x.SportId == sport.Id)
                    && (IncludeArchived || x.IsArchived?.ToLower() != "yes") &&
                    (string.IsNullOrWhiteSpace(searchTextChar)
                        || (x.Opponent?.ToLower().Contains(searchTextChar) ?? false)
                        || (x.Details?.ToLower().Contains(searchTextChar) ?? false)
                        || (x.StartTime?.ToLower().Contains(searchTextChar) ?? false)
                        || (x.EndTime?.ToLower().Contains(searchTextChar) ?? false)
                        || (x.Date?.ToLower().Contains(searchTextChar) ?? false)
                        )
                )
                .Select(g => new ScheduleGameModel(g))
                .ToList();
            token.ThrowIfCancellationRequested();


            // Games holds new instances after each run, so GetClsThreeById finds edited rows again
            // by Id.
            Games = new ObservableCollection<ScheduleGameModel>(gam);

            IsScreenBusy = true;
            IsFilterBusy = false;
        }
        catch (OperationCanceledException)
        {
            // Cancelled due to new keystroke
        }
    }

    private CancellationTokenSource _performanceFilterCts;

    /// <summary>
    /// Rebuilds Performances for the sport, matching the search text against AthleteNames,
    /// GameDetails, AthletePosition and Score. It reads sport.Id without a null check, so a null
    /// sport raises NullReferenceException when ToList runs. The catch below handles only
    /// cancellation.
    /// </summary>
    private async Task LoadPerformanceAsync(SportModel sport)
    {
        _performanceFilterCts?.Cancel();
        _performanceFilterCts = new CancellationTokenSource();
        var token = _performanceFilterCts.Token;

        try
        {
            // Same 300 ms debounce as the other tab loaders.
            await Task.Delay(300, token);

            IsScreenBusy = false;
            IsFilterBusy = true;

            var searchTextChar = SearchText?.Trim().ToLower() ?? string.Empty;

            var sourceData = AppCache.Performances;
            token.ThrowIfCancellationRequested();

            // For example, searching "10" keeps any performance whose score text contains "10",
            // such as "10" or "110".
            var performan = sourceData
                .Where(x =>
                    x.SportId == sport.Id &&
                    (IncludeArchived || x.IsArchived?.ToLower() != "yes") &&
                    (string.IsNullOrWhiteSpace(searchTextChar)
                        || (x.AthleteNames?.ToLower().Contains(searchTextChar) ?? false)
                        || (x.GameDetails?.ToLower().Contains(searchTextChar) ?? false)
                        || (x.AthletePosition?.ToLower().Contains(searchTextChar) ?? false)
                        || (x.Score?.ToLower().Contains(searchTextChar) ?? false)
                ))
                .Select(p => new PerformanceModel(p))
                .ToList();
            token.ThrowIfCancellationRequested();

            // The whole list is replaced, which is why UpdateDataFour looks the edited row up
            // again with GetClsFourById.
            Performances = new ObservableCollection<PerformanceModel>(performan);

            IsScreenBusy = true;
            IsFilterBusy = false;
        }
        catch (OperationCanceledException)
        {
            // Cancelled due to new keystroke
        }
    }

    private CancellationTokenSource _athsFilterCts;

    /// <summary>
    /// Filters the athlete picker by SearchTextTwo, matching against AthleteNames only. Unlike
    /// LoadCrucialAsync, it adds no "Select" placeholder and leaves the busy flags alone. It uses
    /// its own cancellation source with the same 300 ms debounce.
    /// </summary>
    private async Task LoadAthletesAsync()
    {
        _athsFilterCts?.Cancel();
        _athsFilterCts = new CancellationTokenSource();
        var token = _athsFilterCts.Token;

        try
        {
            await Task.Delay(300, token); // ✨ Debounce delay

            var searchTextCharTwo = SearchTextTwo?.Trim().ToLower() ?? string.Empty;

            var sourceData = AppCache.Athletes;
            token.ThrowIfCancellationRequested();

            // An empty search keeps every cached athlete, still without a placeholder.
            var ath = sourceData
                .Where(b => string.IsNullOrWhiteSpace(searchTextCharTwo)
                || (b.AthleteNames?.ToLower().Contains(searchTextCharTwo) ?? false))
                .Select(a => new AthleteModel(a))
                .ToList();
            token.ThrowIfCancellationRequested();

            // The first match becomes the selection. For example, a search with two matches
            // selects the first, so AddData can proceed at once. No match gives a null AddAthlete,
            // which AddData rejects.
            Athletes = new ObservableCollection<AthleteModel>(ath);

            if (Athletes.Any())
                AddAthlete = Athletes.First();
            else
                AddAthlete = null;

        }
        catch (OperationCanceledException)
        {
            // Cancelled due to new keystroke → ignore
        }
    }


    /// <summary>
    /// Links the chosen athlete to the selected sport with a position. It requires a non-blank
    /// Position and an AddAthlete with Id &gt; 0, which excludes the placeholder and null. It needs
    /// the API key and a positive school id. On success it writes to the local database, reloads
    /// the sports and athletes tables, and rebuilds the screen.
    /// </summary>
    [RelayCommand]
    public async Task AddData()
    {
        try
        {
            // The busy state is set before validation, so every early return still passes through
            // finally, which restores it.
            IsVisible = false;
            IsBusy = true;
            // Keeps the search handlers from reloading while the save is in progress. It also
            // makes the InitializeAsync call below rebuild the picker lists.
            _isInitialized = false;

            // AddAthlete?.Id > 0 is false for a null selection, because a lifted comparison with
            // null yields false.
            if (!string.IsNullOrWhiteSpace(Position) && AddAthlete?.Id > 0)
            {
                var apiKey = await Utilities.UserDataHelper.GetApiKeyAsync();
                var schoolId = await Utilities.UserDataHelper.GetSchoolIdAsync();

                // A null or non-positive school id, or a blank key, stops the save before any
                // request is sent.
                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
                {
                    System.Windows.MessageBox.Show("API key or School ID is missing.", "Error",
                        System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    return;
                }

                // SportId is null-conditional, so with no selected sport the payload carries a
                // null SportId.
                var payload = new
                {
                    SchoolId = schoolId.Value,
                    AthleteId = AddAthlete.Id,
                    SportId = SelectedSport?.Id,
                    Position
                };

                // "athletesports" selects the resource the helper saves to.
                var result = await Utilities.ApiDataSaveHelper.SaveAndSyncAsync(payload,
                    "athletesports", apiKey, schoolId.Value, _module);

                // Success needs both the flag and returned JSON. A successful result without JSON
                // still takes the error branch and shows result.Message.
                if (result.Success && result.DataJson != null)
                {
                    // The returned rows go into the local database before any reload, so the
                    // reloads below can see the new link.
                    await Utilities.LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.AthleteSport>(result.DataJson);

                    // The form is closed and Position cleared only on success. After an error the
                    // user's input stays for a retry.
                    IsFormVisible = false;
                    Position = string.Empty;

                    // AppCache.Athletes shoul be refetch and replaced exactly here!
                    await Utilities.RefetchData.ReloadTableAsync<Data.Entities.Sport>("sports");
                    await Utilities.RefetchData.ReloadTableAsync<Data.Entities.Athlete>("athletes");

                    // Because _isInitialized is false, this reload rebuilds the picker lists as
                    // well as the four tabs.
                    await InitializeAsync(SelectedSport);
                    System.Windows.MessageBox.Show(result.Message, "Success",
                        System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                }
                else
                {
                    System.Windows.MessageBox.Show(result.Message, "Error",
                        System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
            }
            else
            {
                System.Windows.MessageBox.Show("All fields are required and must be valid.", "Validation Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
            }
        }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show($"An error occurred: {ex.Message}",
                "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }
        finally
        {
            // Runs on every path, including validation failures and missing credentials, so the
            // form's busy state and the search handlers are always restored.
            IsBusy = false;
            IsVisible = true;
            _isInitialized = true;
        }
    }

    /// <summary>
    /// Archives one athlete-sport row. The row's own IsVisible and IsBusy flags show the progress
    /// instead of the screen-level flags. The helper gets a TableName object, the "archive-data"
    /// route and the "athletesports" resource.
    /// </summary>
    [RelayCommand]
    public async Task ArchiveData(AthleteSportModel data)
    {
        try
        {
            data.IsVisible = false;
            data.IsBusy = true;
            // Blocks search and archive-filter reloads until finally runs.
            _isInitialized = false;

            var apiKey = await Utilities.UserDataHelper.GetApiKeyAsync();
            var schoolId = await Utilities.UserDataHelper.GetSchoolIdAsync();
            var id = data.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
            {
                System.Windows.MessageBox.Show("API key or School ID is missing.", "Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }

            // The table name is sent inside an object, separate from the route and resource
            // strings.
            var tableNameObj = new { TableName = "AthleteSports" };

            var result = await Utilities.ApiDataArchiveHelper.ArchiveAndSyncAsync(tableNameObj,
                "archive-data", "athletesports", apiKey, schoolId.Value, id, _module);

            if (result.Success && result.DataJson != null)
            {
                await Utilities.LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.AthleteSport>(
                    result.DataJson);
                // After the rebuild, the archived row disappears from the athletes tab unless
                // IncludeArchived is on.
                await InitializeAsync(SelectedSport);
                System.Windows.MessageBox.Show(result.Message, "Success",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }
            else
            {
                System.Windows.MessageBox.Show(result.Message,
                    "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show($"An error occurred: {ex.Message}"
                , "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }
        finally
        {
            // The flags are reset on the instance that was passed in. After a successful reload
            // that instance is no longer in SportAthletes.
            data.IsBusy = false;
            data.IsVisible = true;
            _isInitialized = true;
        }
    }

    /// <summary>
    /// Restores an archived athlete-sport row through ApiDataRecoveryHelper with the "recover-data"
    /// route. The flow otherwise mirrors ArchiveData.
    /// </summary>
    [RelayCommand]
    public async Task UnarchiveData(AthleteSportModel data)
    {
        try
        {
            data.IsVisible = false;
            data.IsBusy = true;
            _isInitialized = false;

            var apiKey = await Utilities.UserDataHelper.GetApiKeyAsync();
            var schoolId = await Utilities.UserDataHelper.GetSchoolIdAsync();
            var id = data.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
            {
                System.Windows.MessageBox.Show("API key or School ID is missing.", "Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }

            var tableNameObj = new { TableName = "AthleteSports" };

            var result = await Utilities.ApiDataRecoveryHelper.UnarchiveAndSyncAsync(tableNameObj,
                "recover-data", "athletesports", apiKey, schoolId.Value, id, _module);

            if (result.Success && result.DataJson != null)
            {
                // The recovered row is written locally first, so the rebuild shows it even when
                // IncludeArchived is off.
                await Utilities.LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.AthleteSport>(
                    result.DataJson);

                await InitializeAsync(SelectedSport);

                System.Windows.MessageBox.Show(result.Message, "Success",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }
            else
            {
                System.Windows.MessageBox.Show(result.Message,
                    "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show($"An error occurred: {ex.Message}",
                "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }
        finally
        {
            data.IsBusy = false;
            data.IsVisible = true;
            _isInitialized = true;
        }
    }

    /// <summary>
    /// Permanently deletes an athlete-sport row after a Yes/No confirmation. On success it also
    /// reloads the sports, athletes and performances tables. Performance rows refer to
    /// athlete-sport ids (AddDataFour sends AthleteSportId), and the dialog warns that connected
    /// data is deleted too.
    /// </summary>
    [RelayCommand]
    public async Task DeleteData(AthleteSportModel data)
    {
        try
        {
            // The row is marked busy before the dialog, and answering No returns through finally,
            // which clears it again.
            data.IsVisible = false;
            data.IsBusy = true;
            _isInitialized = false;

            var confirm = System.Windows.MessageBox.Show(
                "This action will permanently delete the record and any connected data.\n" +
                "It's safer to archive if linked to other data.\n\n" +
                "Are you sure you want to permanently delete this record?",
                "Warning!",
                System.Windows.MessageBoxButton.YesNo,
                System.Windows.MessageBoxImage.Warning);

            // Any answer other than Yes, including closing the dialog, cancels the delete.
            if (confirm != System.Windows.MessageBoxResult.Yes)
                return;

            var apiKey = await Utilities.UserDataHelper.GetApiKeyAsync();
            var schoolId = await Utilities.UserDataHelper.GetSchoolIdAsync();
            var id = data.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
            {
                System.Windows.MessageBox.Show("API key or School ID is missing.", "Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }

            var tableNameObj = new { TableName = "AthleteSports" };

            var result = await Utilities.ApiDataDeletionHelper.DeleteAndSyncAsync(tableNameObj,
                "delete-data", "athletesports", apiKey, schoolId.Value, id, _module);

            if (result.Success && result.DataJson != null)
            {
                await Utilities.LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.AthleteSport>(
                result.DataJson);

                // The extra table reloads run before InitializeAsync so the rebuilt lists read the
                // updated tables.
                await Utilities.RefetchData.ReloadTableAsync<Data.Entities.Sport>("sports");
                await Utilities.RefetchData.ReloadTableAsync<Data.Entities.Athlete>("athletes");
                await Utilities.RefetchData.ReloadTableAsync<Data.Entities.Performance>("performances");

                await InitializeAsync(SelectedSport);

                System.Windows.MessageBox.Show(result.Message, "Success",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }
            else
            {
                System.Windows.MessageBox.Show(result.Message,
                    "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show($"An error occurred: {ex.Message}"
                , "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }
        finally
        {
            data.IsBusy = false;
            data.IsVisible = true;
            _isInitialized = true;
        }
    }

    /// <summary>
    /// Adds a practice session for the selected sport. Rotation must not be blank or "Select", and
    /// StartTime, EndTime and Location must not be blank. Validation runs before credentials are
    /// read, so invalid input never triggers those lookups.
    /// </summary>
    [RelayCommand]
    public async Task AddDataTwo()
    {
        try
        {
            IsVisible = false;
            IsBusy = true;
            _isInitialized = false;

            // Blank or whitespace values fail, as does leaving the rotation on its placeholder.
            if (string.IsNullOrWhiteSpace(Rotation) || Rotation == "Select" || string.IsNullOrWhiteSpace(StartTime) || string.IsNullOrWhiteSpace(EndTime) || string.IsNullOrWhiteSpace(Location))
            {
                System.Windows.MessageBox.Show("All fields are required and must be valid.", "Validation Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return;
            }

            var apiKey = await Utilities.UserDataHelper.GetApiKeyAsync();
            var schoolId = await Utilities.UserDataHelper.GetSchoolIdAsync();

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
            {
                System.Windows.MessageBox.Show("API key or School ID is missing.", "Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }

            // The property names in this payload are the names the "practices" resource receives.
            // UpdateDataTwo sends the same names.
            var payload = new
            {
                SchoolId = schoolId.Value,
                SportId = SelectedSport?.Id,
                Rotation,
                StartTime,
                EndTime,
                Location
            };

            var result = await Utilities.ApiDataSaveHelper.SaveAndSyncAsync(payload,
                "practices", apiKey, schoolId.Value, _module);

            if (result.Success && result.DataJson != null)
            {
                await Utilities.LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.PracticeSession>(
                result.DataJson);

                IsFormTwoVisible = false;

                // The form is reset to its starting state, with the rotation back on the
                // placeholder.
                Rotation = "Select";
                StartTime = string.Empty;
                EndTime = string.Empty;
                Location = string.Empty;

                await InitializeAsync(SelectedSport);

                System.Windows.MessageBox.Show(result.Message, "Success",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }
            else
            {
                System.Windows.MessageBox.Show(result.Message, "Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show($"An error occurred: {ex.Message}",
                "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }
        finally
        {
            IsBusy = false;
            IsVisible = true;
            _isInitialized = true;
        }
    }

    /// <summary>
    /// The practice shown in the details editor, and whether the editor is open.
    /// </summary>
    [ObservableProperty]
    private PracticeSessionModel selectedDetailTwo;

    [ObservableProperty]
    private bool isDetailsTwoVisible;

    /// <summary>
    /// Opens the practice editor for a row and copies its current values into the row's Edit
    /// fields. The form edits those copies, and the row keeps its displayed values until a save
    /// reloads the list. Nothing happens when Practices is null. The cls argument itself is not
    /// null-checked.
    /// </summary>
    [RelayCommand]
    private void ToggleEdit(PracticeSessionModel cls)
    {
        if (Practices is null) return;

        SelectedDetailTwo = cls;
        IsDetailsTwoVisible = true;

        // Re-opening the editor discards unsaved edits, because the Edit fields are overwritten
        // with the current values.
        cls.EditRotation = cls.Rotation;
        cls.EditStart = cls.StartTime;
        cls.EditEnd = cls.EndTime;
        cls.EditLocation = cls.Location;
    }

    /// <summary>
    /// Closes the practice editor and clears the selection.
    /// </summary>
    [RelayCommand]
    private void CloseDetailsTwo()
    {
        IsDetailsTwoVisible = false;
        SelectedDetailTwo = null;
    }

    /// <summary>
    /// Finds a practice in the current Practices list by Id. It returns null when the list is null
    /// or no row has that Id, for example when the row was filtered out after the reload.
    /// </summary>
    private PracticeSessionModel GetClsTwoById(int dId)
    {
        if (Practices is null) return null;

        return Practices.FirstOrDefault(b => b.Id == dId);
    }

    /// <summary>
    /// Saves a practice's Edit values through ApiDataUpdateHelper with the row's Id. The same four
    /// required fields and the same "Select" rule apply as in AddDataTwo. The editor is kept open
    /// afterwards on the refreshed row.
    /// </summary>
    [RelayCommand]
    public async Task UpdateDataTwo(PracticeSessionModel data)
    {
        try
        {
            data.IsVisible = false;
            data.IsBusy = true;
            _isInitialized = false;

            // Only the Edit copies are checked, not the row's saved values.
            if (string.IsNullOrWhiteSpace(data.EditRotation) || data.EditRotation == "Select" || string.IsNullOrWhiteSpace(data.EditLocation) || string.IsNullOrWhiteSpace(data.EditStart) || string.IsNullOrWhiteSpace(data.EditEnd))
            {
                System.Windows.MessageBox.Show("All fields are required and must be valid.", "Validation Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return;
            }

            var apiKey = await Utilities.UserDataHelper.GetApiKeyAsync();
            var schoolId = await Utilities.UserDataHelper.GetSchoolIdAsync();
            var id = data.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
            {
                System.Windows.MessageBox.Show("API key or School ID is missing.", "Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }

            // Same field names as AddDataTwo's payload, filled from the edited copies.
            var payload = new
            {
                SchoolId = schoolId.Value,
                SportId = SelectedSport?.Id,
                Rotation = data.EditRotation,
                StartTime = data.EditStart,
                EndTime = data.EditEnd,
                Location = data.EditLocation
            };

            var result = await Utilities.ApiDataUpdateHelper.UpdateAndSyncAsync(payload,
                "practices", apiKey, schoolId.Value, id, _module);

            if (result.Success && result.DataJson != null)
            {
                await Utilities.LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.PracticeSession>(
                result.DataJson);

                await InitializeAsync(SelectedSport);

                System.Windows.MessageBox.Show(result.Message, "Success",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }
            else
            {
                System.Windows.MessageBox.Show(result.Message,
                    "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show($"An error occurred: {ex.Message}",
                "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }
        finally
        {
            data.IsBusy = false;
            data.IsVisible = true;
            // Raising the change by hand makes bindings re-read SelectedDetailTwo even when the
            // assignment below stores the same instance. In that case the generated setter raises
            // no change of its own.
            OnPropertyChanged("SelectedDetailTwo");
            // After a successful save, InitializeAsync has replaced Practices with new model
            // instances, so data is no longer in the list. The fresh row is found again by Id, and
            // its edit fields are seeded from the saved values. After a validation failure the
            // same instance is found and its edit fields keep what the user typed.
            SelectedDetailTwo = GetClsTwoById(data.Id);
            // ToggleEdit runs only for a new instance. After a failed validation the same instance
            // keeps the user's typed values.
            if (SelectedDetailTwo != null && !ReferenceEquals(SelectedDetailTwo, data))
                ToggleEdit(SelectedDetailTwo);
            // The editor stays open even when the lookup returned null, leaving it with no
            // selection.
            IsDetailsTwoVisible = true;
            _isInitialized = true;
        }
    }

    /// <summary>
    /// Archives a practice. It sends TableName "PracticeSession" with the "archive-data" route and
    /// the "practices" resource. The row then drops out of the tab unless IncludeArchived is on.
    /// </summary>
    [RelayCommand]
    public async Task ArchiveDataTwo(PracticeSessionModel data)
    {
        try
        {
            data.IsVisible = false;
            data.IsBusy = true;
            _isInitialized = false;

            var apiKey = await Utilities.UserDataHelper.GetApiKeyAsync();
            var schoolId = await Utilities.UserDataHelper.GetSchoolIdAsync();
            var id = data.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
            {
                System.Windows.MessageBox.Show("API key or School ID is missing.", "Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }

            // This table name differs from the "practices" resource string passed below. Both are
            // sent.
            var tableNameObj = new { TableName = "PracticeSession" };

            var result = await Utilities.ApiDataArchiveHelper.ArchiveAndSyncAsync(tableNameObj,
                "archive-data", "practices", apiKey, schoolId.Value, id, _module);

            if (result.Success && result.DataJson != null)
            {
                await Utilities.LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.PracticeSession>(
                result.DataJson);
                await InitializeAsync(SelectedSport);
                System.Windows.MessageBox.Show(result.Message, "Success",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }
            else
            {
                System.Windows.MessageBox.Show(result.Message,
                    "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show($"An error occurred: {ex.Message}"
                , "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }
        finally
        {
            data.IsBusy = false;
            data.IsVisible = true;
            _isInitialized = true;
        }
    }

    /// <summary>
    /// Restores an archived practice through the recovery helper and the "recover-data" route.
    /// </summary>
    [RelayCommand]
    public async Task UnarchiveDataTwo(PracticeSessionModel data)
    {
        try
        {
            data.IsVisible = false;
            data.IsBusy = true;
            _isInitialized = false;

            var apiKey = await Utilities.UserDataHelper.GetApiKeyAsync();
            var schoolId = await Utilities.UserDataHelper.GetSchoolIdAsync();
            var id = data.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
            {
                System.Windows.MessageBox.Show("API key or School ID is missing.", "Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }

            var tableNameObj = new { TableName = "PracticeSession" };

            var result = await Utilities.ApiDataRecoveryHelper.UnarchiveAndSyncAsync(tableNameObj,
                "recover-data", "practices", apiKey, schoolId.Value, id, _module);

            if (result.Success && result.DataJson != null)
            {
                await Utilities.LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.PracticeSession>(
                result.DataJson);

                await InitializeAsync(SelectedSport);

                System.Windows.MessageBox.Show(result.Message, "Success",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }
            else
            {
                System.Windows.MessageBox.Show(result.Message,
                    "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show($"An error occurred: {ex.Message}",
                "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }
        finally
        {
            data.IsBusy = false;
            data.IsVisible = true;
            _isInitialized = true;
        }
    }

    /// <summary>
    /// Permanently deletes a practice after confirmation. Unlike DeleteData, it reloads no extra
    /// tables before rebuilding the screen.
    /// </summary>
    [RelayCommand]
    public async Task DeleteDataTwo(PracticeSessionModel data)
    {
        try
        {
            data.IsVisible = false;
            data.IsBusy = true;
            _isInitialized = false;

            var confirm = System.Windows.MessageBox.Show(
                "This action will permanently delete the record and any connected data.\n" +
                "It's safer to archive if linked to other data.\n\n" +
                "Are you sure you want to permanently delete this record?",
                "Warning!",
                System.Windows.MessageBoxButton.YesNo,
                System.Windows.MessageBoxImage.Warning);

            // Anything but Yes returns early, and finally still clears the row's busy state.
            if (confirm != System.Windows.MessageBoxResult.Yes)
                return;

            var apiKey = await Utilities.UserDataHelper.GetApiKeyAsync();
            var schoolId = await Utilities.UserDataHelper.GetSchoolIdAsync();
            var id = data.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
            {
                System.Windows.MessageBox.Show("API key or School ID is missing.", "Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }

            var tableNameObj = new { TableName = "PracticeSession" };

            var result = await Utilities.ApiDataDeletionHelper.DeleteAndSyncAsync(tableNameObj,
                "delete-data", "practices", apiKey, schoolId.Value, id, _module);

            if (result.Success && result.DataJson != null)
            {
                await Utilities.LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.PracticeSession>(
                result.DataJson);

                await InitializeAsync(SelectedSport);

                System.Windows.MessageBox.Show(result.Message, "Success",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }
            else
            {
                System.Windows.MessageBox.Show(result.Message,
                    "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show($"An error occurred: {ex.Message}"
                , "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }
        finally
        {
            data.IsBusy = false;
            data.IsVisible = true;
            _isInitialized = true;
        }
    }

    /// <summary>
    /// Adds a game for the selected sport. Status (not "Select"), date, start, end, location and
    /// opponent must all be non-blank. OutcomeNotes is sent without being checked.
    /// </summary>
    [RelayCommand]
    public async Task AddDataThree()
    {
        try
        {
            IsVisible = false;
            IsBusy = true;
            _isInitialized = false;

            if (string.IsNullOrWhiteSpace(GameStatus) || GameStatus == "Select" || string.IsNullOrWhiteSpace(Date) || string.IsNullOrWhiteSpace(StartTimeTwo) || string.IsNullOrWhiteSpace(EndTimeTwo) || string.IsNullOrWhiteSpace(LocationTwo) || string.IsNullOrWhiteSpace(Opponent))
            {
                System.Windows.MessageBox.Show("All fields are required and must be valid.", "Validation Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return;
            }

            var apiKey = await Utilities.UserDataHelper.GetApiKeyAsync();
            var schoolId = await Utilities.UserDataHelper.GetSchoolIdAsync();

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
            {
                System.Windows.MessageBox.Show("API key or School ID is missing.", "Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }

            // The form's *Two fields are renamed here to StartTime, EndTime and Location, the
            // names the "schedulegames" resource receives.
            var payload = new
            {
                SchoolId = schoolId.Value,
                SportId = SelectedSport?.Id,
                Date,
                StartTime = StartTimeTwo,
                EndTime = EndTimeTwo,
                Location = LocationTwo,
                Opponent,
                GameStatus,
                OutcomeNotes
            };

            var result = await Utilities.ApiDataSaveHelper.SaveAndSyncAsync(payload,
                "schedulegames", apiKey, schoolId.Value, _module);

            if (result.Success && result.DataJson != null)
            {
                await Utilities.LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.ScheduleGame>(
                result.DataJson);

                IsFormThreeVisible = false;

                // The form is reset. GameStatus returns to its placeholder, but OutcomeNotes
                // becomes empty rather than its "No data" starting value.
                GameStatus = "Select";
                Date = string.Empty;
                StartTimeTwo = string.Empty;
                EndTimeTwo = string.Empty;
                LocationTwo = string.Empty;
                Opponent = string.Empty;
                OutcomeNotes = string.Empty;

                await InitializeAsync(SelectedSport);

                System.Windows.MessageBox.Show(result.Message, "Success",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }
            else
            {
                System.Windows.MessageBox.Show(result.Message, "Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show($"An error occurred: {ex.Message}",
                "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }
        finally
        {
            IsBusy = false;
            IsVisible = true;
            _isInitialized = true;
        }
    }

    /// <summary>
    /// The game shown in the details editor, and whether that editor is open.
    /// </summary>
    [ObservableProperty]
    private ScheduleGameModel selectedDetailThree;

    [ObservableProperty]
    private bool isDetailsThreeVisible;

    /// <summary>
    /// Generated hook that runs whenever SearchText changes. Before the first load, or while a
    /// command is running, it does nothing. Otherwise it starts all four tab loaders without
    /// awaiting them. Their debounce and cancellation decide which run assigns its result.
    /// </summary>
    partial void OnSearchTextChanged(string value)
    {
        if (!_isInitialized)
            return;

        LoadAthletesSportsAsync(SelectedSport);
        LoadPracticesAsync(SelectedSport);
        LoadGamesAsync(SelectedSport);
        LoadPerformanceAsync(SelectedSport);
    }

    /// <summary>
    /// Only the athlete picker reacts to SearchTextTwo. The tab lists are not reloaded.
    /// </summary>
    partial void OnSearchTextTwoChanged(string value)
    {
        if (!_isInitialized)
            return;

        LoadAthletesAsync();
    }

    /// <summary>
    /// Switching IncludeArchived re-runs all four tab loaders the same way a search change does.
    /// The picker lists are left as they are.
    /// </summary>
    partial void OnIncludeArchivedChanged(bool value)
    {
        if (!_isInitialized)
            return;

        LoadAthletesSportsAsync(SelectedSport);
        LoadPracticesAsync(SelectedSport);
        LoadGamesAsync(SelectedSport);
        LoadPerformanceAsync(SelectedSport);
    }

    /// <summary>
    /// Opens the game editor for a row and copies its seven editable values into the Edit fields.
    /// The notes come from OutComeNotes, spelled that way on the model. Nothing happens when Games
    /// is null.
    /// </summary>
    [RelayCommand]
    private void ToggleEditTwo(ScheduleGameModel cls)
    {
        if (Games is null) return;

        SelectedDetailThree = cls;
        IsDetailsThreeVisible = true;

        cls.EditDate = cls.Date;
        cls.EditStart = cls.StartTime;
        cls.EditEnd = cls.EndTime;
        cls.EditLocation = cls.Location;
        cls.EditGameStatus = cls.GameStatus;
        cls.EditOpponent = cls.Opponent;
        cls.EditOutcome = cls.OutComeNotes;
    }

    /// <summary>
    /// Closes the game editor and clears its selection.
    /// </summary>
    [RelayCommand]
    private void CloseDetailsThree()
    {
        IsDetailsThreeVisible = false;
        SelectedDetailThree = null;
    }

    /// <summary>
    /// Finds a game in the current Games list by Id. It returns null when the list is null or the
    /// game was filtered out after the reload.
    /// </summary>
    private ScheduleGameModel GetClsThreeById(int dId)
    {
        if (Games is null) return null;

        return Games.FirstOrDefault(b => b.Id == dId);
    }

    /// <summary>
    /// Saves a game's Edit values. Unlike AddDataThree, the outcome notes must be non-blank here.
    /// The status must not be blank or "Select". The editor is reopened on the refreshed row in
    /// finally, using the same pattern as UpdateDataTwo.
    /// </summary>
    [RelayCommand]
    public async Task UpdateDataThree(ScheduleGameModel data)
    {
        try
        {
            data.IsVisible = false;
            data.IsBusy = true;
            _isInitialized = false;

            // Eight checks; any blank field or the placeholder status stops the save before
            // credentials are read.
            if (string.IsNullOrWhiteSpace(data.EditDate) || string.IsNullOrWhiteSpace(data.EditLocation) || string.IsNullOrWhiteSpace(data.EditOpponent) || string.IsNullOrWhiteSpace(data.EditStart) || string.IsNullOrWhiteSpace(data.EditOutcome) || string.IsNullOrWhiteSpace(data.EditGameStatus) || data.EditGameStatus == "Select" || string.IsNullOrWhiteSpace(data.EditEnd))
            {
                System.Windows.MessageBox.Show("All fields are required and must be valid.", "Validation Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return;
            }

            var apiKey = await Utilities.UserDataHelper.GetApiKeyAsync();
            var schoolId = await Utilities.UserDataHelper.GetSchoolIdAsync();
            var id = data.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
            {
                System.Windows.MessageBox.Show("API key or School ID is missing.", "Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }

            // The same field names as AddDataThree sends.
            var payload = new
            {
                SchoolId = schoolId.Value,
                SportId = SelectedSport?.Id,
                Date = data.EditDate,
                StartTime = data.EditStart,
                EndTime = data.EditEnd,
                Location = data.EditLocation,
                Opponent = data.EditOpponent,
                OutcomeNotes = data.EditOutcome,
                GameStatus = data.EditGameStatus
            };

            var result = await Utilities.ApiDataUpdateHelper.UpdateAndSyncAsync(payload,
                "schedulegames", apiKey, schoolId.Value, id, _module);

            if (result.Success && result.DataJson != null)
            {
                await Utilities.LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.ScheduleGame>(
                result.DataJson);
                await InitializeAsync(SelectedSport);
                System.Windows.MessageBox.Show(result.Message, "Success",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }
            else
            {
                System.Windows.MessageBox.Show(result.Message,
                    "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show($"An error occurred: {ex.Message}",
                "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }
        finally
        {
            data.IsBusy = false;
            data.IsVisible = true;
            // Forces a change notification so the editor re-reads the selection even when it is
            // the same instance.
            OnPropertyChanged("SelectedDetailThree");
            // After a successful save the lookup finds the new instance from the rebuilt Games
            // list, and ToggleEditTwo seeds its Edit fields from the saved values.
            SelectedDetailThree = GetClsThreeById(data.Id);
            if (SelectedDetailThree != null && !ReferenceEquals(SelectedDetailThree, data))
                ToggleEditTwo(SelectedDetailThree);
            // The editor stays open even when the lookup found nothing.
            IsDetailsThreeVisible = true;
            _isInitialized = true;
        }
    }

    /// <summary>
    /// Archives a game, sending TableName "ScheduleGame". The game also remains selectable in
    /// GamesTwo after the rebuild, because that picker ignores the archive flag.
    /// </summary>
    [RelayCommand]
    public async Task ArchiveDataThree(ScheduleGameModel data)
    {
        try
        {
            data.IsVisible = false;
            data.IsBusy = true;
            _isInitialized = false;

            var apiKey = await Utilities.UserDataHelper.GetApiKeyAsync();
            var schoolId = await Utilities.UserDataHelper.GetSchoolIdAsync();
            var id = data.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
            {
                System.Windows.MessageBox.Show("API key or School ID is missing.", "Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }

            var tableNameObj = new { TableName = "ScheduleGame" };

            var result = await Utilities.ApiDataArchiveHelper.ArchiveAndSyncAsync(tableNameObj,
                "archive-data", "schedulegames", apiKey, schoolId.Value, id, _module);

            if (result.Success && result.DataJson != null)
            {
                await Utilities.LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.ScheduleGame>(
                result.DataJson);

                await InitializeAsync(SelectedSport);
                System.Windows.MessageBox.Show(result.Message, "Success",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }
            else
            {
                System.Windows.MessageBox.Show(result.Message,
                    "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show($"An error occurred: {ex.Message}"
                , "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }
        finally
        {
            data.IsBusy = false;
            data.IsVisible = true;
            _isInitialized = true;
        }
    }

    /// <summary>
    /// Restores an archived game through the recovery helper and the "recover-data" route.
    /// </summary>
    [RelayCommand]
    public async Task UnarchiveDataThree(ScheduleGameModel data)
    {
        try
        {
            data.IsVisible = false;
            data.IsBusy = true;
            _isInitialized = false;

            var apiKey = await Utilities.UserDataHelper.GetApiKeyAsync();
            var schoolId = await Utilities.UserDataHelper.GetSchoolIdAsync();
            var id = data.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
            {
                System.Windows.MessageBox.Show("API key or School ID is missing.", "Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }

            var tableNameObj = new { TableName = "ScheduleGame" };

            var result = await Utilities.ApiDataRecoveryHelper.UnarchiveAndSyncAsync(tableNameObj,
                "recover-data", "schedulegames", apiKey, schoolId.Value, id, _module);

            if (result.Success && result.DataJson != null)
            {
                await Utilities.LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.ScheduleGame>(
                    result.DataJson);
                await InitializeAsync(SelectedSport);
                System.Windows.MessageBox.Show(result.Message, "Success",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }
            else
            {
                System.Windows.MessageBox.Show(result.Message,
                    "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show($"An error occurred: {ex.Message}",
                "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }
        finally
        {
            data.IsBusy = false;
            data.IsVisible = true;
            _isInitialized = true;
        }
    }

    /// <summary>
    /// Permanently deletes a game after confirmation. Only the screen is rebuilt afterwards; no
    /// extra tables are reloaded.
    /// </summary>
    [RelayCommand]
    public async Task DeleteDataThree(ScheduleGameModel data)
    {
        try
        {
            data.IsVisible = false;
            data.IsBusy = true;
            _isInitialized = false;

            var confirm = System.Windows.MessageBox.Show(
                "This action will permanently delete the record and any connected data.\n" +
                "It's safer to archive if linked to other data.\n\n" +
                "Are you sure you want to permanently delete this record?",
                "Warning!",
                System.Windows.MessageBoxButton.YesNo,
                System.Windows.MessageBoxImage.Warning);

            // Closing or declining the dialog cancels the delete, and finally restores the row.
            if (confirm != System.Windows.MessageBoxResult.Yes)
                return;

            var apiKey = await Utilities.UserDataHelper.GetApiKeyAsync();
            var schoolId = await Utilities.UserDataHelper.GetSchoolIdAsync();
            var id = data.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
            {
                System.Windows.MessageBox.Show("API key or School ID is missing.", "Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }

            var tableNameObj = new { TableName = "ScheduleGame" };

            var result = await Utilities.ApiDataDeletionHelper.DeleteAndSyncAsync(tableNameObj,
                "delete-data", "schedulegames", apiKey, schoolId.Value, id, _module);

            if (result.Success && result.DataJson != null)
            {
                await Utilities.LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.ScheduleGame>(
                result.DataJson);
                await InitializeAsync(SelectedSport);
                System.Windows.MessageBox.Show(result.Message, "Success",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }
            else
            {
                System.Windows.MessageBox.Show(result.Message,
                    "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show($"An error occurred: {ex.Message}"
                , "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }
        finally
        {
            data.IsBusy = false;
            data.IsVisible = true;
            _isInitialized = true;
        }
    }

    /// <summary>
    /// Records a performance for an athlete-sport link in a game. Score and Note must be non-blank,
    /// and both picks must have Id &gt; 0. For example, leaving the athlete on its placeholder
    /// gives !(-1 &gt; 0), which is true, so the validation message appears.
    /// </summary>
    [RelayCommand]
    public async Task AddDataFour()
    {
        try
        {
            IsVisible = false;
            IsBusy = true;
            _isInitialized = false;

            // Each Id check is negated and null-conditional, so a null pick or the placeholder
            // fails the same way.
            if (string.IsNullOrWhiteSpace(Score) || string.IsNullOrWhiteSpace(Note) || !(AddSportAthlete?.Id > 0) || !(AddGameTwo?.Id > 0))
            {
                System.Windows.MessageBox.Show("All fields are required and must be valid.", "Validation Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return;
            }

            var apiKey = await Utilities.UserDataHelper.GetApiKeyAsync();
            var schoolId = await Utilities.UserDataHelper.GetSchoolIdAsync();

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
            {
                System.Windows.MessageBox.Show("API key or School ID is missing.", "Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }

            // The athlete pick is sent as AthleteSportId, meaning the link's Id rather than an
            // athlete's Id, and the game pick as GameId.
            var payload = new
            {
                SchoolId = schoolId.Value,
                AthleteSportId = AddSportAthlete?.Id,
                GameId = AddGameTwo?.Id,
                Score,
                Note
            };

            var result = await Utilities.ApiDataSaveHelper.SaveAndSyncAsync(payload,
                "performances", apiKey, schoolId.Value, _module);

            if (result.Success && result.DataJson != null)
            {
                await Utilities.LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.Performance>(
                result.DataJson);

                // Score and Note are cleared. The two pickers keep their current selections.
                IsFormFourVisible = false;
                Score = string.Empty;
                Note = string.Empty;

                await InitializeAsync(SelectedSport);

                System.Windows.MessageBox.Show(result.Message, "Success",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }
            else
            {
                System.Windows.MessageBox.Show(result.Message, "Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show($"An error occurred: {ex.Message}",
                "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }
        finally
        {
            IsBusy = false;
            IsVisible = true;
            _isInitialized = true;
        }
    }

    /// <summary>
    /// The performance shown in the details editor, and whether that editor is open.
    /// </summary>
    [ObservableProperty]
    private PerformanceModel selectedDetailFour;

    [ObservableProperty]
    private bool isDetailsFourVisible;

    /// <summary>
    /// Opens the performance editor. It resolves the row's AthleteId and GameId to items in
    /// SportAthletesTwo and GamesTwo, so the edit selections are the same instances the picker
    /// lists hold. If no item has a matching Id, the Edit selection is null and UpdateDataFour's
    /// validation will reject the save until one is chosen.
    /// </summary>
    [RelayCommand]
    private void ToggleEditFour(PerformanceModel cls)
    {
        if (Performances is null) return;

        SelectedDetailFour = cls;
        IsDetailsFourVisible = true;

        // The match compares cls.AthleteId with each item's Id in the athlete-sport picker.
        cls.EditAthlete = SportAthletesTwo?.FirstOrDefault(e => e.Id == cls.AthleteId);
        cls.EditScheduledGame = GamesTwo?.FirstOrDefault(e => e.Id == cls.GameId);
        cls.EditScore = cls.Score;
        cls.EditNote = cls.Note;
    }

    [RelayCommand]
    private void CloseDetailsFour()
    {
        IsDetailsFourVisible = false;
        SelectedDetailFour = null;
    }

    /// <summary>
    /// Finds a performance in the current Performances list by Id. It returns null when the list is
    /// null or the row is no longer shown.
    /// </summary>
    private PerformanceModel GetClsFourById(int dId)
    {
        if (Performances is null) return null;

        return Performances.FirstOrDefault(b => b.Id == dId);
    }

    /// <summary>
    /// Saves a performance's Edit values, with the same rules as AddDataFour. The game Id is sent
    /// under both GameId and ScheduledGameId. Afterwards the editor reopens on the refreshed row.
    /// </summary>
    [RelayCommand]
    public async Task UpdateDataFour(PerformanceModel data)
    {
        try
        {
            data.IsVisible = false;
            data.IsBusy = true;
            _isInitialized = false;

            // A null or placeholder pick fails the Id > 0 test, as does a blank score or note.
            if (string.IsNullOrWhiteSpace(data.EditScore) || string.IsNullOrWhiteSpace(data.EditNote) || !(data.EditAthlete?.Id > 0) || !(data.EditScheduledGame?.Id > 0))
            {
                System.Windows.MessageBox.Show("All fields are required and must be valid.", "Validation Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return;
            }

            var apiKey = await Utilities.UserDataHelper.GetApiKeyAsync();
            var schoolId = await Utilities.UserDataHelper.GetSchoolIdAsync();
            var id = data.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
            {
                System.Windows.MessageBox.Show("API key or School ID is missing.", "Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }

            var payload = new
            {
                SchoolId = schoolId.Value,
                AthleteSportId = data.EditAthlete?.Id,
                GameId = data.EditScheduledGame?.Id,
                ScheduledGameId = data.EditScheduledGame?.Id,
                Score = data.EditScore,
                Note = data.EditNote
            };

            var result = await Utilities.ApiDataUpdateHelper.UpdateAndSyncAsync(payload,
                "performances", apiKey, schoolId.Value, id, _module);

            if (result.Success && result.DataJson != null)
            {
                await Utilities.LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.Performance>(
                    result.DataJson);
                await InitializeAsync(SelectedSport);
                System.Windows.MessageBox.Show(result.Message, "Success",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }
            else
            {
                System.Windows.MessageBox.Show(result.Message,
                    "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show($"An error occurred: {ex.Message}",
                "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }
        finally
        {
            data.IsBusy = false;
            data.IsVisible = true;
            // Forces the editor to re-read SelectedDetailFour even when the lookup below returns
            // the same instance.
            OnPropertyChanged("SelectedDetailFour");
            SelectedDetailFour = GetClsFourById(data.Id);
            // After a reload, ToggleEditFour re-resolves the picker items against the rebuilt
            // SportAthletesTwo and GamesTwo.
            if (SelectedDetailFour != null && !ReferenceEquals(SelectedDetailFour, data))
                ToggleEditFour(SelectedDetailFour);
            IsDetailsFourVisible = true;
            _isInitialized = true;
        }
    }

    /// <summary>
    /// Archives a performance with TableName "Performance" and the "performances" resource. The tab
    /// then hides it unless IncludeArchived is on.
    /// </summary>
    [RelayCommand]
    public async Task ArchiveDataFour(PerformanceModel data)
    {
        try
        {
            data.IsVisible = false;
            data.IsBusy = true;
            _isInitialized = false;

            var apiKey = await Utilities.UserDataHelper.GetApiKeyAsync();
            var schoolId = await Utilities.UserDataHelper.GetSchoolIdAsync();
            var id = data.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
            {
                System.Windows.MessageBox.Show("API key or School ID is missing.", "Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }

            var tableNameObj = new { TableName = "Performance" };

            var result = await Utilities.ApiDataArchiveHelper.ArchiveAndSyncAsync(tableNameObj,
                "archive-data", "performances", apiKey, schoolId.Value, id, _module);

            if (result.Success && result.DataJson != null)
            {
                await Utilities.LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.Performance>(
                result.DataJson);
                await InitializeAsync(SelectedSport);
                System.Windows.MessageBox.Show(result.Message, "Success",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }
            else
            {
                System.Windows.MessageBox.Show(result.Message,
                    "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show($"An error occurred: {ex.Message}"
                , "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }
        finally
        {
            data.IsBusy = false;
            data.IsVisible = true;
            _isInitialized = true;
        }
    }

    /// <summary>
    /// Restores an archived performance through the recovery helper and the "recover-data" route.
    /// </summary>
    [RelayCommand]
    public async Task UnarchiveDataFour(PerformanceModel data)
    {
        try
        {
            data.IsVisible = false;
            data.IsBusy = true;
            _isInitialized = false;

            var apiKey = await Utilities.UserDataHelper.GetApiKeyAsync();
            var schoolId = await Utilities.UserDataHelper.GetSchoolIdAsync();
            var id = data.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
            {
                System.Windows.MessageBox.Show("API key or School ID is missing.", "Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }

            var tableNameObj = new { TableName = "Performance" };

            var result = await Utilities.ApiDataRecoveryHelper.UnarchiveAndSyncAsync(tableNameObj,
                "recover-data", "performances", apiKey, schoolId.Value, id, _module);

            if (result.Success && result.DataJson != null)
            {
                await Utilities.LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.Performance>(
                result.DataJson);
                await InitializeAsync(SelectedSport);
                System.Windows.MessageBox.Show(result.Message, "Success",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }
            else
            {
                System.Windows.MessageBox.Show(result.Message,
                    "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show($"An error occurred: {ex.Message}",
                "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }
        finally
        {
            data.IsBusy = false;
            data.IsVisible = true;
            _isInitialized = true;
        }
    }

    /// <summary>
    /// Permanently deletes a performance after confirmation, then rebuilds the screen. No extra
    /// tables are reloaded.
    /// </summary>
    [RelayCommand]
    public async Task DeleteDataFour(PerformanceModel data)
    {
        try
        {
            data.IsVisible = false;
            data.IsBusy = true;
            _isInitialized = false;

            var confirm = System.Windows.MessageBox.Show(
                "This action will permanently delete the record and any connected data.\n" +
                "It's safer to archive if linked to other data.\n\n" +
                "Are you sure you want to permanently delete this record?",
                "Warning!",
                System.Windows.MessageBoxButton.YesNo,
                System.Windows.MessageBoxImage.Warning);

            // Any answer other than Yes returns, and finally clears the row's busy state.
            if (confirm != System.Windows.MessageBoxResult.Yes)
                return;

            var apiKey = await Utilities.UserDataHelper.GetApiKeyAsync();
            var schoolId = await Utilities.UserDataHelper.GetSchoolIdAsync();
            var id = data.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
            {
                System.Windows.MessageBox.Show("API key or School ID is missing.", "Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }

            var tableNameObj = new { TableName = "Performance" };

            var result = await Utilities.ApiDataDeletionHelper.DeleteAndSyncAsync(tableNameObj,
                "delete-data", "performances", apiKey, schoolId.Value, id, _module);

            if (result.Success && result.DataJson != null)
            {
                await Utilities.LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.Performance>(
                result.DataJson);
                await InitializeAsync(SelectedSport);
                System.Windows.MessageBox.Show(result.Message, "Success",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }
            else
            {
                System.Windows.MessageBox.Show(result.Message,
                    "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show($"An error occurred: {ex.Message}"
                , "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }
        finally
        {
            data.IsBusy = false;
            data.IsVisible = true;
            // Re-enables the search and archive handlers whichever way the delete ended.
            _isInitialized = true;
        }
    }
}
