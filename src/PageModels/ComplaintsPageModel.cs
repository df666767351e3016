/*
 * Backs a complaints screen. It loads school years, terms and complaints from AppCache, filters
 * the complaint list by year, term, person type, archive state and a name search, and sends add,
 * update, archive, restore and delete requests through the API helpers. After each successful
 * request it writes the returned record to the local database and rebuilds the page through
 * InitializeAsync. The _isInitialized flag is shared by every path: while it is false the
 * property-change handlers start no reloads and InitializeAsync does a full rebuild. Filter
 * reloads are debounced by 300 ms, with one cancellation source per loader.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SchoolUI.Models;
using SchoolUI.Utilities;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Threading;
using System.Windows;
using MessageBox = System.Windows.MessageBox;
using ComplaintEntity = SchoolUI.Data.Entities.Complaint;
using System.Globalization;

namespace SchoolUI.PageModels
{
    public partial class ComplaintsPageModel : ObservableObject
    {
        /// <summary>
        /// Passed as the last argument to each of the save, update, archive, restore and delete
        /// helper calls. The constructor sets it.
        /// </summary>
        public string _module;
        /// <summary>
        /// A shared instance, created when the type is first used. The public constructor can still
        /// make other instances, and each one keeps its own state.
        /// </summary>
        public static ComplaintsPageModel Instance { get; } = new ComplaintsPageModel();

        // FIELDS
        private bool _isInitialized = false;

        // OBSERVABLE STATES
        [ObservableProperty]
        private string selectedPersonType;

        /// <summary>
        /// Add form person type. "Select", blank or empty fails AddData's validation. No change
        /// handler is declared for it.
        /// </summary>
        [ObservableProperty]
        private string addPersonType;

        /// <summary>
        /// Rebuilt by InitializeAsync with a "Select" entry of Id -1 at index 0. AddYear and
        /// SelectedYear are both picked from this list.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<SchoolYearModel> schoolYears;

        [ObservableProperty]
        private SchoolYearModel addYear;

        [ObservableProperty]
        private SchoolYearModel selectedYear;

        /// <summary>
        /// Unfiltered term list, including its own "Select" entry. Both year-based term filters
        /// read from it and never change it.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<SchoolTermModel> allSchoolTerms;

        /// <summary>
        /// Term choices for SelectedTerm. LoadSelectedYearTermsAsync narrows it to the terms of
        /// SelectedYear.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<SchoolTermModel> schoolTerms;

        /// <summary>
        /// Term choices for AddTerm. LoadAddYearTermsAsync narrows it to the terms of AddYear.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<SchoolTermModel> schoolTermsTwo;

        [ObservableProperty]
        private SchoolTermModel addTerm;

        [ObservableProperty]
        private SchoolTermModel selectedTerm;

        /// <summary>
        /// Replaced as a whole collection on every load, so a ComplaintModel held from before a
        /// reload is not an item of the new collection.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<ComplaintModel> complaints;

        [ObservableProperty]
        private bool isFormVisible;

        /// <summary>
        /// Set false together with IsBusy true while AddData runs, and restored in its finally
        /// block.
        /// </summary>
        [ObservableProperty]
        private bool isVisible = true;

        [ObservableProperty]
        private bool includeArchived;

        [ObservableProperty]
        private bool isBusy;

        [ObservableProperty]
        private bool isFilterBusy;

        /// <summary>
        /// Starts true. LoadComplaintsAsync and LoadAddYearTermsAsync set it false while they
        /// filter and back to true when they finish, the opposite of IsFilterBusy.
        /// </summary>
        [ObservableProperty]
        private bool isScreenBusy = true;

        [ObservableProperty]
        private string message;

        [ObservableProperty]
        private string searchText;

        [ObservableProperty]
        private string addPersonNames;

        [ObservableProperty]
        private string addSubject;

        /// <summary>
        /// Defaults to the time the page model was built. It is not cleared after a successful add.
        /// </summary>
        [ObservableProperty]
        private DateTime? addFiledDate = DateTime.Now;

        [ObservableProperty]
        private string addComplaintDetails;

        [ObservableProperty]
        private bool isRefreshVisible = true;

        [ObservableProperty]
        private bool isRefreshBusy;

        [ObservableProperty]
        private ComplaintModel selectedDetail;

        [ObservableProperty]
        private bool isDetailsVisible;

        /// <summary>
        /// One source per loader, so a new call cancels only a pending call of the same loader. The
        /// complaint, add-term and selected-term loads debounce independently of one another.
        /// </summary>
        private CancellationTokenSource _ayrstFilterCts;
        private CancellationTokenSource _syrstFilterCts;
        private CancellationTokenSource _complaintsFilterCts;

        [RelayCommand]
        public async Task Refresh()
        {
            // Hides the refresh control and shows the busy indicator until both awaits below
            // finish.
            IsRefreshVisible = false;
            IsRefreshBusy = true;

            // Reset the flag
            _isInitialized = false;
            // Clearing both flags makes the cache reload, and makes InitializeAsync take the
            // full-rebuild path instead of returning early.
            AppCache.IsInitialized = false;

            // InitializeAsync also clears AppCache.IsInitialized and runs this initializer itself,
            // so a refresh runs the cache load twice.
            await CacheInitializer.InitializeAsync();
            await InitializeAsync();

            IsRefreshVisible = true;
            IsRefreshBusy = false;
        }

        /// <summary>
        /// Read-only view of the guard flag used by InitializeAsync and the change handlers.
        /// </summary>
        public bool IsInitialized => _isInitialized;

        /// <summary>
        /// Rebuilds the year and term lookups, picks the current year and term, then awaits a
        /// filtered complaint load. Change handlers stay silent until near the end because
        /// _isInitialized is still false while the selections are set.
        /// </summary>
        public async Task InitializeAsync()
        {
            // These steps run on every call, even when the guard below then returns early.
            AppCache.IsInitialized = false;
            await CacheInitializer.InitializeAsync();
            // A fixed wait of 1500 ms before anything else. Every successful save path awaits
            // InitializeAsync, so it also waits this long before showing its result message.
            await Task.Delay(1500);

            // Prevent reinitialization
            if (_isInitialized)
            {
                // With the flag already set, the lookups, selections and list keep their state.
                // The save paths clear the flag first so that their call here rebuilds everything.
                return;
            }

            //---------------------------------------YEAR LOOKUPS---------------------------------------------

            var years = AppCache.Years
                  .Select(e => new SchoolYearModel(e))
                  .ToList();

            // The "Select" entry uses Id -1. The filters treat -1 as "no year", and AddData and
            // UpdateData reject it through their Id > 0 check.
            var selectItem = new SchoolYearModel(new SchoolUI.Data.Entities.SchoolYear
            {
                Id = -1,
                YearName = "Select"
            });
            // Index 0, so this entry comes first, ahead of the cached years.
            years.Insert(0, selectItem);

            SchoolYears = new ObservableCollection<SchoolYearModel>(years);

            // Set AddYear and SelectedYear to current year or first available year
            var currentYearSY = SchoolYears
                .FirstOrDefault(y => string.Equals(y.IsCurrent, "Yes", StringComparison.OrdinalIgnoreCase));

            // Fallback: if no current year found, use the first year in list (excluding the "Select" item)
            if (currentYearSY == null)
            {
                // An empty cache leaves only the "Select" entry, so this becomes null and both
                // year selections end up null.
                currentYearSY = SchoolYears
                    .FirstOrDefault(x => x.Id != -1);
            }
            var yearSY = currentYearSY;
            // Setting these fires OnSelectedYearChanged and OnAddYearChanged, but those do nothing
            // yet because _isInitialized is false here.
            SelectedYear = yearSY;
            AddYear = yearSY;

            //---------------------------------------TERM LOOKUPS---------------------------------------------

            var terms = AppCache.Terms
                  .Select(e => new SchoolTermModel(e))
                  .ToList();

            // The same -1 "Select" convention as the year list. AllSchoolTerms therefore starts
            // with this entry.
            var selectItemT = new SchoolTermModel(new SchoolUI.Data.Entities.SchoolTerm
            {
                Id = -1,
                Summary = "Select"
            });
            terms.Insert(0, selectItemT);

            // Kept as the source both year filters read from. It is not narrowed by year at this
            // point.
            AllSchoolTerms = new ObservableCollection<SchoolTermModel>(terms);

            // Two separate collections over the same term objects. They start unfiltered until a
            // year change narrows one of them.
            SchoolTerms = new ObservableCollection<SchoolTermModel>(AllSchoolTerms);
            SchoolTermsTwo = new ObservableCollection<SchoolTermModel>(AllSchoolTerms);

            // Set AddTerm and SelectedTerm to current term or first available term
            var currentTermST = SchoolTerms
                .FirstOrDefault(y => string.Equals(y.IsCurrent, "Yes", StringComparison.OrdinalIgnoreCase));

            // Fallback: if no current term found, use the first term in list (excluding the "Select" item)
            if (currentTermST == null)
            {
                // If no term is marked "Yes" (compared ignoring case), the first real term is
                // used. If there are none, the value is null.
                currentTermST = SchoolTerms
                    .FirstOrDefault(x => x.Id != -1);
            }
            var termST = currentTermST;

            SelectedTerm = termST;
            AddTerm = termST;
            // From here on, changes to the selections, search text and archive toggle start
            // reloads through the partial handlers.
            _isInitialized = true;

            // Awaited, so the list is rebuilt when this method returns; the load first waits out
            // its own 300 ms debounce.
            await LoadComplaintsAsync();
        }

        /// <summary>
        /// Debounced rebuild of the add form's term choices for AddYear. It ends by resetting
        /// AddTerm to a "Select" entry.
        /// </summary>
        private async Task LoadAddYearTermsAsync()
        {
            // Cancel previous filter task if still running
            _ayrstFilterCts?.Cancel();
            // Replaces the source after cancelling the old one. Example: AddYear changes at 0 ms
            // and again at 200 ms. The first Task.Delay throws OperationCanceledException into the
            // catch below, and only the second call continues, at about 500 ms.
            _ayrstFilterCts = new CancellationTokenSource();
            var token = _ayrstFilterCts.Token;

            try
            {
                await Task.Delay(300, token); // debounce

                // The busy flags flip only after the debounce, so a cancelled call never touches
                // them.
                IsFilterBusy = true;
                IsScreenBusy = false;

                // Local copy of AddYear.Id for filtering
                var selectedYearId = AddYear?.Id;

                // A null term list gives an empty result, which still receives the "Select" entry
                // below.
                var terms = AllSchoolTerms ?? Enumerable.Empty<SchoolTermModel>();

                token.ThrowIfCancellationRequested();

                // Filter terms based on AddYear.Id
                var filtered = terms
                    .Where(b => !selectedYearId.HasValue || selectedYearId == -1 || b.YearId == selectedYearId
                    )
                    .ToList();

                // The filter keeps every term when AddYear is null or is the -1 entry, and
                // otherwise keeps terms whose YearId equals AddYear.Id. Example: AddYear Id 4
                // keeps only terms with YearId 4, and then this new "Select" entry goes in front.
                var pilter = new SchoolTermModel(new SchoolUI.Data.Entities.SchoolTerm
                {
                    Id = -1,
                    Summary = "Select"
                });
                filtered.Insert(0, pilter);

                token.ThrowIfCancellationRequested();

                SchoolTermsTwo = new ObservableCollection<SchoolTermModel>(filtered);

                // AddTerm always becomes the inserted "Select" entry (Id -1). AddData then rejects
                // the form until a real term is picked.
                AddTerm = SchoolTermsTwo.FirstOrDefault();

                IsScreenBusy = true;
                IsFilterBusy = false;
            }
            catch (OperationCanceledException)
            {
                // Expected when task is cancelled, no action needed
            }
        }

        /// <summary>
        /// Same debounced filter as LoadAddYearTermsAsync, but driven by SelectedYear and writing
        /// SchoolTerms and SelectedTerm. It does not change the busy flags.
        /// </summary>
        private async Task LoadSelectedYearTermsAsync()
        {
            // Cancel previous filter task if still running
            _syrstFilterCts?.Cancel();
            _syrstFilterCts = new CancellationTokenSource();
            var token = _syrstFilterCts.Token;

            try
            {
                await Task.Delay(300, token); // debounce

                // Local copy of SelectedYear.Id for filtering
                var selectedYearId = SelectedYear?.Id;

                var terms = AllSchoolTerms ?? Enumerable.Empty<SchoolTermModel>();

                token.ThrowIfCancellationRequested();

                // Filter terms based on SelectedYear.Id
                var filtered = terms
                    .Where(b => !selectedYearId.HasValue || selectedYearId == -1 || b.YearId == selectedYearId
                    )
                    .ToList();

                var filter = new SchoolTermModel(new SchoolUI.Data.Entities.SchoolTerm
                {
                    Id = -1,
                    Summary = "Select"
                });
                filtered.Insert(0, filter);

                token.ThrowIfCancellationRequested();

                // The replaced collection holds a new "Select" entry followed by the matching
                // terms.
                SchoolTerms = new ObservableCollection<SchoolTermModel>(filtered);

                // Resetting SelectedTerm fires OnSelectedTermChanged. That handler starts another
                // LoadComplaintsAsync, which cancels a complaint load still waiting in its
                // debounce, so the list ends up filtered by the new year with all of its terms.
                SelectedTerm = SchoolTerms.FirstOrDefault();
            }
            catch (OperationCanceledException)
            {
                // Expected when task is cancelled, no action needed
            }
        }

        /// <summary>
        /// Debounced filter of AppCache.Complaints into the Complaints collection. Each call
        /// cancels any earlier call still waiting, and only a call that passes the 300 ms wait
        /// replaces the list.
        /// </summary>
        private async Task LoadComplaintsAsync()
        {
            _complaintsFilterCts?.Cancel();
            _complaintsFilterCts = new CancellationTokenSource();
            var token = _complaintsFilterCts.Token;

            try
            {
                await Task.Delay(300, token); // debounce

                IsFilterBusy = true;
                IsScreenBusy = false;

                // Year is matched by its Name and term by its Id. A null value, "Select" or -1
                // disables that filter.
                var selectedYearName = SelectedYear?.Name;
                int? selectedTermId = SelectedTerm?.Id;
                // Trimmed and lower-cased once here so the filter below compares without regard to
                // case. Example: "  Ann " becomes "ann".
                string? searchTextChar = SearchText?.Trim().ToLower();
                string? selectedPersont = SelectedPersonType?.Trim().ToLower();

                // Filters the cached entities directly, with no database query at this point.
                var entityList = AppCache.Complaints;

                token.ThrowIfCancellationRequested();

                // All five tests must pass. Archived rows are those whose IsArchived is "yes" in
                // any case; a null IsArchived counts as not archived. With the search "ann", names
                // containing "Joanna" match, and rows whose PersonNames is null are dropped. The
                // person type is compared ignoring case, but the stored value is not trimmed.
                var defaultList = entityList
                    .Where(b => (IncludeArchived || b.IsArchived?.ToLower() != "yes")
                           && (string.IsNullOrEmpty(selectedYearName) || selectedYearName == "Select" || b.YearName == selectedYearName)
                           && (!selectedTermId.HasValue || selectedTermId == -1 || b.AcademicTermId == selectedTermId)
                           && (string.IsNullOrWhiteSpace(selectedPersont) || selectedPersont == "select" ||
                              (b.PersonType?.Equals(selectedPersont, StringComparison.OrdinalIgnoreCase) ?? false))
                           && (string.IsNullOrWhiteSpace(searchTextChar) ||
                              (b.PersonNames != null && b.PersonNames.ToLower().Contains(searchTextChar)))
                    )
                    .Select(a => new ComplaintModel(a))
                    .ToList();

                token.ThrowIfCancellationRequested();

                // A new collection each time, so any selection held on the old items goes with
                // them.
                Complaints = new ObservableCollection<ComplaintModel>(defaultList);

                IsScreenBusy = true;
                IsFilterBusy = false;
            }
            catch (OperationCanceledException)
            {
                // expected, ignore
            }
        }

        [RelayCommand]
        private void ToggleFormVisibility() => IsFormVisible = !IsFormVisible;

        /// <summary>
        /// Any height other than "auto", including null, becomes "auto". "auto" becomes "46".
        /// </summary>
        [RelayCommand]
        private void ToggleHeight(ComplaintModel cls) => cls.Height = cls.Height == "auto" ? "46" : "auto";

        /// <summary>
        /// Opens the detail panel for one complaint. It first copies the stored values into that
        /// item's Edit fields, which discards unsaved edits on the item, then awaits the item's own
        /// term load before showing the panel.
        /// </summary>
        [RelayCommand]
        private async Task ToggleDetails(ComplaintModel cmp)
        {
            if (Complaints == null)
            {
                return;
            }

            SelectedDetail = cmp;

            var yearId = cmp.YearId;

            // Matched by YearId against the year list. If no year matches, EditYear is null and
            // UpdateData's validation fails.
            cmp.EditYear = SchoolYears?.FirstOrDefault(y => y.Id == yearId);

            // Retain some filter states
            cmp.EditPersonType = cmp.PersonType;
            cmp.EditPersonNames = cmp.PersonNames;
            cmp.EditSubject = cmp.Subject;
            cmp.EditComplaintDetails = cmp.ComplaintDetails;

            // Date Filed
            if (DateTime.TryParse(cmp.DateFiled, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dtFiled))
            {
                // Parsed with the invariant culture. If parsing fails, EditFiledDate keeps
                // whatever value it already had.
                cmp.EditFiledDate = dtFiled;
            }

            // Is Resolved
            cmp.EditIsResolved = cmp.IsResolved == "Yes";

            // Retain some filter states
            if (cmp.EditIsResolved == true)
            {
                // Resolution fields are copied only when IsResolved is exactly "Yes", which is
                // case-sensitive.
                cmp.EditResolutionDetails = cmp.ResolutionDetails;

                // Date Resolved
                if (DateTime.TryParse(cmp.DateResolved, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dtRslv))
                {
                    cmp.EditResolvedDate = dtRslv;
                }
            }

            // Awaited so the item's term choices are ready before the panel becomes visible.
            await cmp.LoadEditYearTermsAsync();

            IsDetailsVisible = true;
        }

        [RelayCommand]
        private void CloseDetails()
        {
            IsDetailsVisible = false;
            // Clearing the selection as well as hiding the panel means the next ToggleDetails
            // starts from nothing selected.
            SelectedDetail = null;
        }

        /// <summary>
        /// Returns null both when the list is not loaded yet and when no item has that Id.
        /// Otherwise it returns the first match.
        /// </summary>
        private ComplaintModel GetClsById(int cId)
        {
            if (Complaints == null)
            {
                return null;
            }

            return Complaints.FirstOrDefault(b => b.Id == cId);
        }

        /// <summary>
        /// Validates the add form, posts it, stores the returned record locally and rebuilds the
        /// page. Every exit goes through the finally block, which restores the busy flags and sets
        /// _isInitialized back to true.
        /// </summary>
        [RelayCommand]
        public async Task AddData()
        {
            try
            {
                IsVisible = false;
                IsBusy = true;

                // Cleared so that the InitializeAsync call after a save rebuilds instead of
                // returning early. Until the finally block runs, filter changes start no reloads.
                _isInitialized = false;

                // Validate fields
                if (string.IsNullOrWhiteSpace(AddPersonType) ||
                    AddPersonType == "Select" ||
                    string.IsNullOrWhiteSpace(AddPersonNames) ||
                    string.IsNullOrWhiteSpace(AddSubject) ||
                    string.IsNullOrWhiteSpace(AddComplaintDetails) ||
                    (AddYear?.Id ?? 0) <= 0 ||
                    (AddTerm?.Id ?? 0) <= 0)
                {
                    // A null year or term counts as Id 0, so both null and the -1 "Select" entries
                    // fail the "must be above 0" test.
                    MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);

                    IsBusy = false;
                    IsVisible = true;
                    return;
                }

                // Get API key and School ID
                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    // This return skips the flag reset above, but the finally block restores the
                    // busy flags and the init flag.
                    return;
                }

                // Prepare data
                var payloadData = new
                {
                    school = schoolId.Value,
                    school_year = AddYear.Id,
                    school_term = AddTerm.Id,
                    p_type = AddPersonType,
                    name = AddPersonNames,
                    subject = AddSubject,
                    date_f = AddFiledDate?.ToString("M/d/yyyy", CultureInfo.InvariantCulture),
                    complaint = AddComplaintDetails
                };

                // The anonymous object's property names are the field names sent in the request.
                // _module is passed as the final positional argument.
                var result = await ApiDataSaveHelper.SaveAndSyncAsync(
                    data: payloadData,
                    endpoint: "complaints",
                    apiKey: apiKey,
                    schoolId: schoolId.Value, _module);

                // A success without returned data is treated like a failure and shows
                // result.Message as an error.
                if (result.Success && result.DataJson != null)
                {
                    // Save to local DB
                    await LocalDbSyncHelper.SyncToLocalDbAsync<ComplaintEntity>(result.DataJson);

                    // Clear fields
                    IsFormVisible = false;
                    // AddPersonType becomes empty rather than "Select", which also fails
                    // validation until the user picks a type. AddFiledDate, AddYear and AddTerm
                    // are left for InitializeAsync and the user.
                    AddSubject = string.Empty;
                    AddPersonNames = string.Empty;
                    AddComplaintDetails = string.Empty;
                    AddSubject = string.Empty;
                    AddPersonNames = string.Empty;
                    AddPersonType = string.Empty;
                    AddComplaintDetails = string.Empty;

                    // Runs the full rebuild because _isInitialized is false. It resets
                    // SelectedYear, SelectedTerm and AddYear to the current year and term.
                    await InitializeAsync();

                    // Shown only after the rebuild completes, so it appears after the cache
                    // reload, the 1500 ms wait and the complaint load.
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
                // Set here on every exit, including the validation and missing-key returns, so the
                // handlers work again afterwards.
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Validates one item's Edit fields, sends them as an update for that item's Id, then
        /// rebuilds the page and restores the year, term and person type filters from the values
        /// that were sent.
        /// </summary>
        [RelayCommand]
        public async Task UpdateData(ComplaintModel cmp)
        {
            try
            {
                cmp.IsVisible = false;
                cmp.IsBusy = true;

                // Cleared so that InitializeAsync rebuilds after a successful update, and so
                // filter changes start no reloads meanwhile.
                _isInitialized = false;

                // Validate fields
                if (string.IsNullOrWhiteSpace(cmp.EditPersonType) ||
                    cmp.EditPersonType == "Select" ||
                    string.IsNullOrWhiteSpace(cmp.EditPersonNames) ||
                    string.IsNullOrWhiteSpace(cmp.EditSubject) ||
                    string.IsNullOrWhiteSpace(cmp.EditComplaintDetails) ||
                    (cmp.EditYear?.Id ?? 0) <= 0 ||
                    (cmp.EditTerm?.Id ?? 0) <= 0)
                {
                    MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);

                    cmp.IsBusy = false;
                    cmp.IsVisible = true;
                    return;
                }

                // An extra rule for updates only: marking a complaint as resolved needs non-blank
                // resolution details.
                if (cmp.EditIsResolved == true && string.IsNullOrWhiteSpace(cmp.EditResolutionDetails))
                {
                    MessageBox.Show("If marked as resolved, resolution details must be provided.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);

                    cmp.IsBusy = false;
                    cmp.IsVisible = true;
                    return;
                }

                // Get API key and School ID
                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                // Read before any await so the update targets the item that was passed in, even
                // though Complaints is replaced later.
                var entityId = cmp.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // An ExpandoObject lets the resolution fields be added only when the complaint is
                // resolved. An unresolved update carries no date_resolved or resolution member at
                // all.
                dynamic payloadData = new ExpandoObject();
                payloadData.school = schoolId.Value;
                payloadData.school_year = cmp.EditYear?.Id;
                payloadData.school_term = cmp.EditTerm?.Id;
                payloadData.p_type = cmp.EditPersonType != null ? cmp.EditPersonType : null;
                payloadData.name = cmp.EditPersonNames != null ? cmp.EditPersonNames : null;
                payloadData.subject = cmp.EditSubject != null ? cmp.EditSubject : null;
                // M/d/yyyy writes month and day without leading zeros and a four-digit year, and
                // the invariant culture keeps the "/" on every machine. The add form uses the same
                // format. A null date sends null.
                payloadData.date_f = cmp.EditFiledDate?.ToString("M/d/yyyy", CultureInfo.InvariantCulture) != null ? cmp.EditFiledDate?.ToString("M/d/yyyy", CultureInfo.InvariantCulture) : null;
                payloadData.complaint = cmp.EditComplaintDetails != null ? cmp.EditComplaintDetails : null;
                // Sent as the strings "Yes" or "No", the same values ToggleDetails reads back
                // through IsResolved.
                payloadData.is_resolved = cmp.EditIsResolved ? "Yes" : "No";
                if (cmp.EditIsResolved == true)
                {
                    // A record that was resolved before keeps its stored date; EditResolvedDate
                    // otherwise holds the time this model was built.
                    payloadData.date_resolved = cmp.EditResolvedDate?.ToString("M/d/yyyy", CultureInfo.InvariantCulture);
                    payloadData.resolution = cmp.EditResolutionDetails != null ? cmp.EditResolutionDetails : null;
                }

                // Passed positionally. entityId tells the helper which record to update.
                var result = await ApiDataUpdateHelper.UpdateAndSyncAsync(
                    payloadData,
                    "complaints",
                    apiKey,
                    schoolId.Value,
                    entityId,
                    _module);

                if (result.Success && result.DataJson != null)
                {
                    // Sync full updated record to local DB
                    await LocalDbSyncHelper.SyncToLocalDbAsync<ComplaintEntity>(result.DataJson);

                    // Rebuilds lists and selections before the filters below are reapplied.
                    await InitializeAsync();

                    // _isInitialized is true again after InitializeAsync, so each of these
                    // assignments fires its change handler and starts debounced reloads.
                    SelectedYear = SchoolYears?.FirstOrDefault(y => y.Id == payloadData.school_year);
                    SelectedTerm = SchoolTerms?.FirstOrDefault(t => t.Id == payloadData.school_term);
                    SelectedPersonType = payloadData.p_type;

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
                cmp.IsBusy = false;
                cmp.IsVisible = true;
                _isInitialized = true;

                // After a reload ToggleDetails copies the stored values back over the Edit fields
                // of the new item found by Id. A failure or early return finds the same item and
                // keeps its edits. Nothing reopens when no item with that Id is in Complaints.
                var itemToSync = GetClsById(cmp.Id);
                if (itemToSync != null && !ReferenceEquals(itemToSync, cmp))
                {
                    // Not awaited. The finally block ends without waiting for the reopened panel's
                    // term load.
                    _ = ToggleDetails(itemToSync);
                }
            }
        }

        /// <summary>
        /// Archives one complaint, closes the detail panel, rebuilds the page and restores the
        /// year, term and person type filters from the archived item.
        /// </summary>
        [RelayCommand]
        public async Task ArchiveData(ComplaintModel cmp)
        {
            try
            {
                cmp.IsVisible = false;
                cmp.IsBusy = true;

                _isInitialized = false;

                // Get API key and School ID
                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var entityId = cmp.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // The table name "Complaint" goes in the body and "complaints" is passed as
                // entityEndpoint. Restore and delete send the same pair.
                var result = await ApiDataArchiveHelper.ArchiveAndSyncAsync(
                    data: new { _modelTable = "Complaint" },
                    archiveEndpoint: "archive-data",
                    entityEndpoint: "complaints",
                    apiKey: apiKey,
                    schoolId: schoolId.Value,
                    objectId: entityId,
                    _module);

                if (result.Success && result.DataJson != null)
                {
                    // Save to local DB
                    await LocalDbSyncHelper.SyncToLocalDbAsync<ComplaintEntity>(result.DataJson);

                    // Closed before the rebuild, because the archived item is not in the new list
                    // unless IncludeArchived is on.
                    SelectedDetail = null;
                    IsDetailsVisible = false;

                    await InitializeAsync();

                    // Read from the passed-in item, which keeps its values after Complaints is
                    // replaced.
                    SelectedYear = SchoolYears?.FirstOrDefault(y => y.Id == cmp.YearId);
                    SelectedTerm = SchoolTerms?.FirstOrDefault(t => t.Id == cmp.TermId);
                    SelectedPersonType = cmp.PersonType;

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
                cmp.IsBusy = false;
                cmp.IsVisible = true;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Restores an archived complaint through the recovery endpoint, with the same flag
        /// handling and filter restore as ArchiveData. It does not close the detail panel.
        /// </summary>
        [RelayCommand]
        public async Task UnarchiveData(ComplaintModel cmp)
        {
            try
            {
                cmp.IsVisible = false;
                cmp.IsBusy = true;

                _isInitialized = false;

                // Get API key and School ID
                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var entityId = cmp.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                var result = await ApiDataRecoveryHelper.UnarchiveAndSyncAsync(
                    data: new { _modelTable = "Complaint" },
                    recoveryEndpoint: "recover-data",
                    entityEndpoint: "complaints",
                    apiKey: apiKey,
                    schoolId: schoolId.Value,
                    objectId: entityId,
                    _module);

                if (result.Success && result.DataJson != null)
                {
                    // Save to local DB
                    await LocalDbSyncHelper.SyncToLocalDbAsync<ComplaintEntity>(result.DataJson);

                    // Runs the full rebuild because _isInitialized was cleared at the start of
                    // this method.
                    await InitializeAsync();

                    SelectedYear = SchoolYears?.FirstOrDefault(y => y.Id == cmp.YearId);
                    SelectedTerm = SchoolTerms?.FirstOrDefault(t => t.Id == cmp.TermId);
                    SelectedPersonType = cmp.PersonType;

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
                cmp.IsBusy = false;
                cmp.IsVisible = true;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Asks for confirmation, then deletes one complaint and rebuilds the page. The finally
        /// block always closes the detail panel, even when the user answers No or the request
        /// fails.
        /// </summary>
        [RelayCommand]
        public async Task DeleteData(ComplaintModel cmp)
        {
            try
            {
                cmp.IsVisible = false;
                cmp.IsBusy = true;

                _isInitialized = false;

                // Shown after the item's busy flags are set, so the item stays busy while the
                // dialog is open.
                var result1 = MessageBox.Show(
                    "This action will permanently delete the record and any records connected to it so as to safeguard the integrity of the database." +
                    "\n\nIt's safer to archive the record if it's linked to other data you may still need." +
                    "\n\nAre you sure you want to permanently delete this record?",
                    "Warning!",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Warning
                );

                // Any answer other than Yes returns through the finally block, which restores the
                // item and closes the details.
                if (result1 != MessageBoxResult.Yes)
                {
                    return;
                }

                // Get API key and School ID
                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var entityId = cmp.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // The same body and entity endpoint pair as archive and restore, sent to the
                // delete endpoint.
                var result = await ApiDataDeletionHelper.DeleteAndSyncAsync(
                    data: new { _modelTable = "Complaint" },
                    deleteEndpoint: "delete-data",
                    entityEndpoint: "complaints",
                    apiKey: apiKey,
                    schoolId: schoolId.Value,
                    objectId: entityId,
                    _module);

                if (result.Success && result.DataJson != null)
                {
                    // Save to local DB
                    await LocalDbSyncHelper.SyncToLocalDbAsync<ComplaintEntity>(result.DataJson);

                    // Unlike archive and restore, no filters are reselected. Year and term go back
                    // to the current ones, while person type and search text keep their values.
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
                cmp.IsBusy = false;
                cmp.IsVisible = true;
                // Runs on every exit, because the deleted item, or the cancelled one, should no
                // longer show in the panel.
                SelectedDetail = null;
                IsDetailsVisible = false;

                _isInitialized = true;
            }
        }

        // Property Change Handlers for Observables States
        partial void OnSelectedPersonTypeChanged(string value)
        {
            // Each handler is a no-op before initialization and during a save, because both leave
            // _isInitialized false.
            if (_isInitialized)
            {
                _ = LoadComplaintsAsync(); // fire-and-forget reload
            }
        }

        partial void OnAddYearChanged(SchoolYearModel value)
        {
            if (_isInitialized)
            {
                // Only rebuilds the add form's term list. The complaint list does not depend on
                // AddYear.
                _ = LoadAddYearTermsAsync(); // fire-and-forget reload
            }
        }

        partial void OnSelectedYearChanged(SchoolYearModel value)
        {
            if (_isInitialized)
            {
                // Both loads start together. The term reload later resets SelectedTerm, which
                // starts a further complaint load.
                _ = LoadComplaintsAsync(); // fire-and-forget reload
                _ = LoadSelectedYearTermsAsync(); // fire-and-forget reload
            }
        }

        partial void OnSelectedTermChanged(SchoolTermModel value)
        {
            if (_isInitialized)
            {
                _ = LoadComplaintsAsync(); // fire-and-forget reload
            }
        }

        partial void OnIncludeArchivedChanged(bool value)
        {
            if (_isInitialized)
            {
                // Toggling archived rows re-filters the cached complaints after the same 300 ms
                // debounce.
                _ = LoadComplaintsAsync(); // fire-and-forget reload
            }
        }


        partial void OnSearchTextChanged(string value)
        {
            if (_isInitialized)
            {
                // Each keystroke restarts the debounce, so typing faster than 300 ms per key
                // triggers a single filter.
                _ = LoadComplaintsAsync(); // fire-and-forget reload
            }
        }

        /// <summary>
        /// "Select" comes first. AddData rejects it, and LoadComplaintsAsync compares against its
        /// lower-cased form, "select", to mean no filter.
        /// </summary>
        public List<string> PersonTypes { get; } = ["Select", "Student", "Parent", "Employee"];

        /// <summary>
        /// Runs while _isInitialized is false, so the assignments below start no reloads.
        /// InitializeAsync must be called to fill the lists.
        /// </summary>
        public ComplaintsPageModel()
        {
            _module = "Complaints Module";
            SelectedPersonType = "Select";
            AddPersonType = "Select";
        }
    }
}
