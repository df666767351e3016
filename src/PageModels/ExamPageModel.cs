/*
 * Backs an exam schedule page: it builds filter and form lists for exam types, year levels, school
 * years and terms from AppCache, then shows the cached exams that pass the current filters. Each
 * filter selection's change handler reruns LoadExamsAsync, a cancellable load with a 400 ms
 * debounce, but only while _isInitialized is true. That lets InitializeAsync and the commands set
 * many selections in a row without each one starting a load. The add, update, archive, unarchive
 * and delete commands send a payload through an API helper, pass the returned JSON to
 * LocalDbSyncHelper, then call InitializeAsync to rebuild everything from the refreshed cache.
 * Prompt rows with Id -1 and the text "Select" stand for no choice and match every exam.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using SchoolUI.Utilities;
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SchoolUI.Models;
using System.Windows;
using System.Text.Json.Serialization;
using System.Windows.Controls;
using System.Linq;
using System.Globalization;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace SchoolUI.PageModels
{
    public partial class ExamPageModel : ObservableObject
    {
        /// <summary>
        /// Module label passed to every API helper call in this class.
        /// </summary>
        public string _module = "Tests Schedule Module";

        /// <summary>
        /// Hides the refresh button and shows its busy state while the cache and the page are
        /// rebuilt. Clearing _isInitialized first is what lets InitializeAsync rebuild the lists;
        /// with it still true, InitializeAsync would reload the cache and then return early without
        /// touching them.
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
        /// Rebuilds every list and default selection from AppCache, then loads the exam list once.
        /// It always resets AppCache.IsInitialized and awaits the cache initializer and a 1.5
        /// second delay, even when _isInitialized is already true and the method then returns
        /// early. While _isInitialized is false, the selection setters below raise their change
        /// handlers without starting loads, so the single LoadExamsAsync call at the end sees the
        /// final filter values.
        /// </summary>
        public async Task InitializeAsync()
        {
            AppCache.IsInitialized = false;
            await CacheInitializer.InitializeAsync();
            await Task.Delay(1500);

            if (_isInitialized) return;

            // === Exam Types ===
            var examTypeList = AppCache.ExamTypes.Select(e => new ExamTypeModel(e)).ToList();
            ExamTypes = new ObservableCollection<ExamTypeModel>(examTypeList);
            // Exam types get no "Select" row here. The first entry whose Id is not -1 becomes both
            // the filter selection and the add-form selection, or null when there is none.
            var checkExamType = ExamTypes.FirstOrDefault(x => x.Id != -1);
            SelectedExamType = checkExamType;
            AddExamType = checkExamType;


            // === Year Levels ===
            var levelList = AppCache.YearLevels.Select(e => new YearLevelModel(e)).ToList();
            // The prompt row is inserted at index 0 so it is listed first. Its name "Select" makes
            // LoadExamsAsync skip the year-level test.
            var selectPrompt = new YearLevelModel(new Data.Entities.YearLevel { Id = -1, LevelName = "Select" });
            levelList.Insert(0, selectPrompt);
            // YearLevels and AllYearLevels are filled from the same list, so they hold the same
            // YearLevelModel instances. An IsSelected or IsEditSelected flag set through one
            // collection is seen through the other, which AddData depends on when it reads
            // AllYearLevels and clears YearLevels.
            YearLevels = new ObservableCollection<YearLevelModel>(levelList);
            AllYearLevels = new ObservableCollection<YearLevelModel>(levelList); // master copy
            // The default year-level filter is the first real level, not the prompt, so the exam
            // list starts narrowed to that level's exams.
            SelectedYearLevel = YearLevels.FirstOrDefault(x => x.Id != -1);

            // === School Years & Terms ===
            var schoolYearsList = AppCache.Years.Select(e => new SchoolYearModel(e)).ToList();
            var schoolYear = new SchoolYearModel(new Data.Entities.SchoolYear { Id = -1, YearName = "Select" });
            schoolYearsList.Insert(0, schoolYear);
            SchoolYears = new ObservableCollection<SchoolYearModel>(schoolYearsList);

            // The default year is the first one whose IsCurrent is "Yes" in any letter case, for
            // example "YES". If none is marked, the first real year is used, and the result is
            // null when only the prompt exists. The same instance seeds both the filter and the
            // add form.
            var checkCurrentSY = SchoolYears.FirstOrDefault(y => string.Equals(y.IsCurrent, "Yes", StringComparison.OrdinalIgnoreCase))
                                  ?? SchoolYears.FirstOrDefault(x => x.Id != -1);
            SelectedYear = checkCurrentSY;
            AddYear = checkCurrentSY;

            var schoolTermsList = AppCache.Terms.Select(e => new SchoolTermModel(e)).ToList();
            var schoolTerm = new SchoolTermModel(new Data.Entities.SchoolTerm { Id = -1, Summary = "Select" });
            schoolTermsList.Insert(0, schoolTerm);

            // AllSchoolTerms keeps every term plus the prompt. SchoolTerms, the filter list, and
            // SchoolTermsTwo, the add-form list, start as separate copies of it.
            // LoadSelectedYearTermsAsync and LoadAddYearTermsAsync later narrow them, always
            // starting from AllSchoolTerms, so a narrowed list can be widened again.
            AllSchoolTerms = new ObservableCollection<SchoolTermModel>(schoolTermsList);
            SchoolTerms = new ObservableCollection<SchoolTermModel>(AllSchoolTerms);
            SchoolTermsTwo = new ObservableCollection<SchoolTermModel>(AllSchoolTerms);

            // Terms pick their default the same way as years: by IsCurrent "Yes", and otherwise
            // the first real term. At this point the term lists are not yet narrowed to the chosen
            // year.
            var checkCurrentST = SchoolTerms.FirstOrDefault(y => string.Equals(y.IsCurrent, "Yes", StringComparison.OrdinalIgnoreCase))
                                  ?? SchoolTerms.FirstOrDefault(x => x.Id != -1);
            SelectedTerm = checkCurrentST;
            AddTerm = checkCurrentST;

            // Set before the load so the filter handlers respond again from here on;
            // InitializeAsync itself awaits this final load.
            _isInitialized = true;

            await LoadExamsAsync();
        }

        /// <summary>
        /// Toolkit-generated observable properties. The partial On...Changed methods below are the
        /// hooks the toolkit calls after a value actually changes.
        /// </summary>
        [ObservableProperty] private ObservableCollection<YearLevelModel>? yearLevels;
        [ObservableProperty] private ObservableCollection<YearLevelModel>? allYearLevels;
        [ObservableProperty] private YearLevelModel? selectedYearLevel;
        [ObservableProperty] private YearLevelModel? addYearLevel;

        /// <summary>
        /// A change of the year-level filter restarts the debounced exam load. The returned task is
        /// discarded, so the handler does not wait for it.
        /// </summary>
        partial void OnSelectedYearLevelChanged(YearLevelModel? value)
        {
            if (_isInitialized) _ = LoadExamsAsync();
        }

        [ObservableProperty] private ObservableCollection<ExamTypeModel>? examTypes;
        [ObservableProperty] private ExamTypeModel? addExamType;
        [ObservableProperty] private ExamTypeModel? selectedExamType;
        /// <summary>
        /// Same pattern for the exam-type filter: the load restarts only once initialization is
        /// done.
        /// </summary>
        partial void OnSelectedExamTypeChanged(ExamTypeModel? value)
        {
            if (_isInitialized) _ = LoadExamsAsync();
        }
        [ObservableProperty] private ObservableCollection<ExamModel>? exams;

        [ObservableProperty] private ObservableCollection<SchoolYearModel>? schoolYears;
        [ObservableProperty] private SchoolYearModel? addYear;
        /// <summary>
        /// A change of the add-form year restarts the exam load and narrows the add-form term list
        /// to that year, which in turn resets AddTerm.
        /// </summary>
        partial void OnAddYearChanged(SchoolYearModel? value)
        {
            if (_isInitialized)
            {
                _ = LoadExamsAsync();
                _ = LoadAddYearTermsAsync();
            }
        }
        [ObservableProperty] private SchoolYearModel? selectedYear;
        /// <summary>
        /// A change of the filter year starts two debounced tasks: an exam load and the term
        /// narrowing. When the narrowing then changes SelectedTerm, that change cancels and
        /// restarts the exam load, so both new values are used.
        /// </summary>
        partial void OnSelectedYearChanged(SchoolYearModel? value)
        {
            if (_isInitialized)
            {
                _ = LoadExamsAsync();
                _ = LoadSelectedYearTermsAsync();
            }
        }

        [ObservableProperty] private ObservableCollection<SchoolTermModel>? allSchoolTerms;
        [ObservableProperty] private ObservableCollection<SchoolTermModel>? schoolTerms;
        [ObservableProperty] private ObservableCollection<SchoolTermModel>? schoolTermsTwo;
        [ObservableProperty] private SchoolTermModel? addTerm;
        [ObservableProperty] private SchoolTermModel? selectedTerm;
        /// <summary>
        /// Changing the term filter, whether by the user or by LoadSelectedYearTermsAsync, cancels
        /// any pending exam load and starts a fresh 400 ms wait. A year change followed by its term
        /// reset therefore ends in one load.
        /// </summary>
        partial void OnSelectedTermChanged(SchoolTermModel? value)
        {
            if (_isInitialized) _ = LoadExamsAsync();
        }

        [ObservableProperty] private bool isFormVisible = false;
        /// <summary>
        /// IsVisible and IsBusy are flipped by AddData while a save runs; the finally block there
        /// puts them back.
        /// </summary>
        [ObservableProperty] private bool isVisible = true;
        [ObservableProperty] private bool isBusy = false;
        /// <summary>
        /// IsFilterBusy is true and IsScreenBusy is false while a filter pass runs. Both return to
        /// their starting values when a pass completes.
        /// </summary>
        [ObservableProperty] private bool isFilterBusy = false;
        [ObservableProperty] private bool isScreenBusy = true;
        /// <summary>
        /// _isInitialized gates every change handler and ToggleFormVisibility. The add, update,
        /// archive, unarchive and delete commands clear it while they work and set it again in
        /// their finally blocks.
        /// </summary>
        private bool _isInitialized = false;
        [ObservableProperty] private string? message;

        /// <summary>
        /// When IncludeArchived is false, exams whose IsArchived text is "yes" in any case are
        /// hidden. A null IsArchived counts as not archived.
        /// </summary>
        [ObservableProperty] private bool includeArchived;
        partial void OnIncludeArchivedChanged(bool value)
        {
            if (_isInitialized) _ = LoadExamsAsync();
        }

        /// <summary>
        /// Details, StartDate and EndDate feed the add form. The dates start at today and are reset
        /// to today after a successful save.
        /// </summary>
        [ObservableProperty] private string? details;
        [ObservableProperty] private DateTime? startDate = DateTime.Today;
        [ObservableProperty] private DateTime? endDate = DateTime.Today;
        /// <summary>
        /// The filter dates start null, which means no date filter. Once set, they narrow the list
        /// to exams that start or end on exactly that day.
        /// </summary>
        [ObservableProperty] private DateTime? selectedStartDate;
        partial void OnSelectedStartDateChanged(DateTime? value)
        {
            if (_isInitialized) _ = LoadExamsAsync();
        }
        [ObservableProperty] private DateTime? selectedEndDate;
        partial void OnSelectedEndDateChanged(DateTime? value)
        {
            if (_isInitialized) _ = LoadExamsAsync();
        }

        [ObservableProperty] private bool isRefreshVisible = true;
        [ObservableProperty] private bool isRefreshBusy = false;

        /// <summary>
        /// SelectedDetail and IsDetailsVisible describe the open details panel: ToggleDetails fills
        /// them and CloseDetails clears them.
        /// </summary>
        [ObservableProperty] private ExamModel? selectedDetail;
        [ObservableProperty] private bool isDetailsVisible = false;

        /// <summary>
        /// There is one token source per loader, so a new call cancels only the earlier run of the
        /// same loader.
        /// </summary>
        private CancellationTokenSource? _ayrstFilterCts;
        private CancellationTokenSource? _syrstFilterCts;
        private CancellationTokenSource? _examsFilterCts;

        /// <summary>
        /// Does nothing until the first initialization has finished, or while a command has
        /// _isInitialized cleared.
        /// </summary>
        [RelayCommand]
        private void ToggleFormVisibility()
        {
            if (_isInitialized) IsFormVisible = !IsFormVisible;
        }

        /// <summary>
        /// Narrows the add-form term list to the terms of AddYear. A new call cancels the previous
        /// call's 300 ms wait, so only the last of several quick changes does the work.
        /// </summary>
        private async Task LoadAddYearTermsAsync()
        {
            // Cancel any running filter operation
            _ayrstFilterCts?.Cancel();
            _ayrstFilterCts = new CancellationTokenSource();
            var token = _ayrstFilterCts.Token;

            try
            {
                // Small debounce to avoid lagging during rapid changes
                await Task.Delay(300, token);

                // The busy flags change only after the wait, so a call cancelled during the delay
                // leaves them untouched.
                IsFilterBusy = true;
                IsScreenBusy = false;

                var selectedYearId = AddYear?.Id;

                // Filters from the full list, not from the already narrowed SchoolTermsTwo.
                var allTerms = AllSchoolTerms ?? Enumerable.Empty<SchoolTermModel>();

                token.ThrowIfCancellationRequested(); // Abort if new filter started

                // With no year, or the prompt year -1, every term is kept. Otherwise only terms
                // whose YearId equals the year's Id remain; for example, year 5 keeps the terms
                // with YearId 5.
                var filtered = allTerms
                    .Where(b => !selectedYearId.HasValue || selectedYearId == -1 || b.YearId == selectedYearId.Value)
                    .ToList();

                token.ThrowIfCancellationRequested();

                SchoolTermsTwo = new ObservableCollection<SchoolTermModel>(filtered);
                // The first remaining term becomes the add-form term, or null if the year has no
                // terms.
                AddTerm = SchoolTermsTwo.FirstOrDefault();

                IsFilterBusy = false;
                IsScreenBusy = true;
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Performs the same narrowing for the filter term list, driven by SelectedYear. Unlike the
        /// add-form version, it does not touch the busy flags.
        /// </summary>
        private async Task LoadSelectedYearTermsAsync()
        {
            // Cancel any running filter operation
            _syrstFilterCts?.Cancel();
            _syrstFilterCts = new CancellationTokenSource();
            var token = _syrstFilterCts.Token;

            try
            {
                // Small debounce to avoid lagging during rapid changes
                await Task.Delay(300, token);

                var selectedYearId = SelectedYear?.Id;

                var allTerms = AllSchoolTerms ?? Enumerable.Empty<SchoolTermModel>();

                token.ThrowIfCancellationRequested(); // Abort if new filter started

                var filtered = allTerms
                    .Where(b => !selectedYearId.HasValue || selectedYearId == -1 || b.YearId == selectedYearId.Value)
                    .ToList();

                token.ThrowIfCancellationRequested();

                SchoolTerms = new ObservableCollection<SchoolTermModel>(filtered);
                // When the page is initialized and the value differs, setting SelectedTerm here
                // raises OnSelectedTermChanged, which restarts the exam load with the new term.
                SelectedTerm = SchoolTerms.FirstOrDefault();
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Rebuilds Exams from AppCache.Exams using every current filter. Each call cancels the
        /// last call's 400 ms wait, so rapid changes end in a single pass. That pass reads the
        /// filter values present after the wait, not those present when the call began.
        /// </summary>
        private async Task LoadExamsAsync()
        {
            // Cancel previous operation
            _examsFilterCts?.Cancel();
            _examsFilterCts = new CancellationTokenSource();
            var token = _examsFilterCts.Token;

            try
            {
                await Task.Delay(400, token); // debounce

                IsScreenBusy = false;
                IsFilterBusy = true;

                var selectedYearId = SelectedYear?.Id;
                var selectedTermId = SelectedTerm?.Id;
                // Year levels are matched by name, not Id, because exams are compared through the
                // comma-separated names in RelatedGrades.
                var selectedYearLevelName = SelectedYearLevel?.LevelName;

                var selectedExamType = SelectedExamType?.Id;
                // A null filter date gives a null string, which the start and end tests treat as
                // no filter.
                var selectedStart = SelectedStartDate?.ToString("M/d/yyyy", CultureInfo.InvariantCulture);
                var selectedEnd = SelectedEndDate?.ToString("M/d/yyyy", CultureInfo.InvariantCulture);

                var db = AppCache.Exams;
                token.ThrowIfCancellationRequested();

                var filtered = db
                    .Where(b =>
                    {
                        bool includeArch = IncludeArchived || b.IsArchived?.ToLower() != "yes";

                        // Each of these tests passes when its selection is null or the -1 prompt,
                        // so an unset filter matches every exam.
                        bool matchYear = !selectedYearId.HasValue || selectedYearId == -1 || b.AcademicYearId == selectedYearId;
                        bool matchTerm = !selectedTermId.HasValue || selectedTermId == -1 || b.AcademicTermId == selectedTermId;
                        bool matchType = !selectedExamType.HasValue || selectedExamType == -1 || b.TaskTypeId == selectedExamType;

                        // Enhanced cohort filtering for comma-separated year levels
                        bool matchCohort = selectedYearLevelName == null || selectedYearLevelName == "Select";
                        // When a level is chosen, an exam with empty or blank RelatedGrades never
                        // matches. Otherwise the text is split on commas, and each part is trimmed
                        // and compared ignoring case; for example, "Grade 7, grade 8" matches a
                        // selected "Grade 8".
                        if (!matchCohort && !string.IsNullOrWhiteSpace(b.RelatedGrades))
                        {
                            matchCohort = b.RelatedGrades.Split(',').Any(g => string.Equals(g.Trim(), selectedYearLevelName, StringComparison.OrdinalIgnoreCase));
                        }

                        // Dates are matched as exact text against TaskStart and TaskEnd, not as a
                        // range. Both sides must use the same "M/d/yyyy" shape, for example 3
                        // March 2025 becomes "3/3/2025". The invariant culture keeps the "/" on
                        // every machine.
                        bool matchStart = string.IsNullOrEmpty(selectedStart) || b.TaskStart == selectedStart;
                        bool matchEnd = string.IsNullOrEmpty(selectedEnd) || b.TaskEnd == selectedEnd;

                        // An exam is kept only when all seven tests pass.
                        return includeArch &&
                               matchType &&
                               matchYear &&
                               matchTerm &&
                               matchCohort &&
                               matchStart &&
                               matchEnd;
                    })
                    .Select(a => new ExamModel(a))
                    .ToList();

                // Checked once more so that a pass cancelled during filtering does not overwrite
                // Exams with results from older filter values.
                token.ThrowIfCancellationRequested();

                Exams = new ObservableCollection<ExamModel>(filtered);

                IsFilterBusy = false;
                IsScreenBusy = true;
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Validates the add form, sends it under the name "exams" to
        /// ApiDataSaveHelper.SaveAndSyncAsync, and on success syncs the returned rows locally and
        /// rebuilds the page. The finally block runs on every path, including the early returns,
        /// and restores IsBusy, IsVisible and _isInitialized.
        /// </summary>
        [RelayCommand]
        public async Task AddData()
        {
            try
            {
                IsVisible = false;
                IsBusy = true;
                // Cleared so that the selection changes made during the rebuild do not each start
                // an exam load, and so that InitializeAsync rebuilds the lists instead of
                // returning early.
                _isInitialized = false;

                // Validate required fields
                if (AddYear?.Id is not > 0 || AddTerm?.Id is not > 0 || AddExamType?.Id is not > 0)
                {
                    // The test "is not > 0" fails for a null selection, zero and the -1 prompt, so
                    // the year, term and exam type must each be a real entry.
                    _ = MessageBox.Show("All fields are required and must be valid.", "Validation Error",
                                    MessageBoxButton.OK, MessageBoxImage.Warning);
                    IsBusy = false;
                    IsVisible = true;
                    return;
                }

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();

                // A missing school id, and any id that is not positive, is rejected along with a
                // blank API key.
                if (string.IsNullOrWhiteSpace(apiKey) || schoolId is null or <= 0)
                {
                    _ = MessageBox.Show("API key or School ID is missing.", "Error",
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Levels are read from AllYearLevels by their IsSelected flags, and only their Ids
                // are sent. When nothing is selected the list is empty, which stops the save.
                var selectedYearLevels = AllYearLevels?.Where(y => y.IsSelected).Select(y => y.Id).ToList() ?? new List<int>();

                if (!selectedYearLevels.Any())
                {
                    MessageBox.Show("Please select at least one student.", "Error",
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                    IsBusy = false;
                    IsVisible = true;
                    return;
                }


                // Start and end are written as "M/d/yyyy" text, the same shape that LoadExamsAsync
                // compares and ToggleDetails parses. A blank description is replaced by a fixed
                // placeholder.
                var payloadData = new
                {
                    sch = (int)schoolId,
                    school_year = AddYear!.Id,
                    school_term = AddTerm!.Id,
                    exam_type = AddExamType!.Id,
                    description = string.IsNullOrWhiteSpace(Details) ? "No Data Provided" : Details,
                    start = StartDate?.ToString("M/d/yyyy", CultureInfo.InvariantCulture),
                    end = EndDate?.ToString("M/d/yyyy", CultureInfo.InvariantCulture),
                    lvs = selectedYearLevels
                };

                var result = await ApiDataSaveHelper.SaveAndSyncAsync(
                    payloadData,
                    "exams",
                    apiKey,
                    (int)schoolId,
                    _module
                );
                // The local database is updated only when the call succeeded and returned data;
                // otherwise the helper's message is shown as an error.
                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.Exam>(result.DataJson);
                    IsFormVisible = false;

                    StartDate = DateTime.Today;
                    EndDate = DateTime.Today;
                    

                    // Clearing the flags through YearLevels also clears them in AllYearLevels,
                    // since both hold the same instances.
                    foreach (var lvs in YearLevels)
                    {
                        lvs.IsSelected = false;
                    }
                    // With _isInitialized still false, this is a full rebuild, which ends by
                    // reloading Exams.
                    await InitializeAsync();
                    _ = MessageBox.Show(result.Message, "Success",
                                    MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    _ = MessageBox.Show(result.Message, "Error",
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the helpers or the rebuild is reported here, and the finally
                // block still restores the form.
                _ = MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error",
                                MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                IsBusy = false;
                IsVisible = true;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Prepares an exam's edit fields and then opens the details panel for it. Nothing happens
        /// while Exams is null.
        /// </summary>
        [RelayCommand]
        private async Task ToggleDetails(ExamModel? ex)
        {
            if (Exams is not null)
            {
                SelectedDetail = ex;

                await ex.LoadEditData();
                await ex.LoadEditYearTermsAsync();

                var yearId = ex.YearId;
                var etypeId = ex.TaskTypeId;
                // EditYear and EditType are looked up by Id in this page's own collections, so the
                // edit fields hold the same instances those lists contain. An Id that is not found
                // leaves the field null.
                ex.EditYear = SchoolYears?.FirstOrDefault(y => y.Id == yearId);
                ex.EditType = ExamTypes?.FirstOrDefault(e => e.Id == etypeId);
                ex.EditDetails = ex.Description;

                var relatedGrades = ex.RelatedGrades;
                // RelatedGrades is split on commas, empty parts are dropped, and each name is
                // trimmed into a case-insensitive set; for example, "7, 8," gives {"7", "8"}. Each
                // level's IsEditSelected is then set to whether its name is in the set. When
                // RelatedGrades is null, the flags are left unchanged.
                var selectedGrades = relatedGrades?.Split(',', StringSplitOptions.RemoveEmptyEntries)
                                                    .Select(x => x.Trim())
                                                    .ToHashSet(StringComparer.OrdinalIgnoreCase);

                if (AllYearLevels is not null && selectedGrades is not null)
                {
                    foreach (var grade in AllYearLevels)
                    {
                        grade.IsEditSelected = selectedGrades.Contains(grade.LevelName);
                    }
                }

                // The stored date text is parsed in the same "M/d/yyyy" shape it is written in. When
                // parsing fails, the previous EditStartDate stays.
                if (DateTime.TryParseExact(ex.TaskStart, "M/d/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsedStart))
                {
                    ex.EditStartDate = parsedStart;
                }

                if (DateTime.TryParseExact(ex.TaskEnd, "M/d/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsedEnd))
                {
                    ex.EditEndDate = parsedEnd;
                }

                IsDetailsVisible = true;  // open modal or panel
            }
        }

        /// <summary>
        /// Hides the panel and drops the exam it showed.
        /// </summary>
        [RelayCommand]
        private void CloseDetails()
        {
            IsDetailsVisible = false;
            SelectedDetail = null;
        }

        /// <summary>
        /// Returns the exam in the current Exams list with this Id, the first one if there are
        /// several. It returns null when the list is null or holds no such exam.
        /// </summary>
        private ExamModel? GetClsById(int exId)
        {
            if (Exams is null)
                return null;
            return Exams.FirstOrDefault(b => b.Id == exId);
        }

        /// <summary>
        /// Sends one exam's edited fields through ApiDataUpdateHelper under the name "exams" with
        /// the exam's Id. On success it resyncs the local exam and student-exam data, rebuilds the
        /// page and points the filters at the saved values. The exam's own IsBusy and IsVisible
        /// show progress, and the finally block restores them.
        /// </summary>
        [RelayCommand]
        public async Task UpdateData(ExamModel? exam)
        {
            try
            {
                exam.IsVisible = false;
                exam.IsBusy = true;
                _isInitialized = false;

                // Applies the same validation as AddData to the edit selections. The year levels
                // come from IsEditSelected, which ToggleDetails set from the exam's RelatedGrades.
                if (exam.EditYear?.Id is not > 0 ||
                    exam.EditTerm?.Id is not > 0 ||
                    exam.EditType?.Id is not > 0)
                {
                    _ = MessageBox.Show("All fields are required and must be valid.", "Validation Error",
                                    MessageBoxButton.OK, MessageBoxImage.Warning);
                    IsBusy = false;
                    IsVisible = true;
                    return;
                }

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var Id = exam.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId is null or <= 0)
                {
                    _ = MessageBox.Show("API key or School ID is missing.", "Error",
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                var selectedYearLevels = AllYearLevels?.Where(y => y.IsEditSelected).Select(y => y.Id).ToList() ?? new List<int>();

                if (!selectedYearLevels.Any())
                {
                    MessageBox.Show("Please select at least one student.", "Error",
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                    IsBusy = false;
                    IsVisible = true;
                    return;
                }

                var payloadData = new
                {
                    sch = (int)schoolId,
                    school_year = exam.EditYear.Id,
                    school_term = exam.EditTerm.Id,
                    exam_type = exam.EditType.Id,
                    description = string.IsNullOrWhiteSpace(exam.EditDetails) ? "No Data Provided" : exam.EditDetails,
                    start = exam.EditStartDate?.ToString("M/d/yyyy", CultureInfo.InvariantCulture),
                    end = exam.EditEndDate?.ToString("M/d/yyyy", CultureInfo.InvariantCulture),
                    lvs = selectedYearLevels
                };

                var result = await ApiDataUpdateHelper.UpdateAndSyncAsync(
                    payloadData,
                    "exams",
                    apiKey,
                    (int)schoolId,
                    Id,
                    _module
                );
                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.Exam>(result.DataJson);
                    await RefetchData.ReloadTableAsync<Data.Entities.StudentExam>("student-exams");
                    await InitializeAsync();

                    // InitializeAsync has left _isInitialized true, so each assignment below that
                    // changes a value runs its handler. A changed SelectedYear starts a term
                    // narrowing in the background. The awaited call that follows cancels it and
                    // completes its own narrowing, so SchoolTerms holds only that year's terms
                    // before the saved term is looked up.
                    var yearLvl = SchoolYears?.FirstOrDefault(e => e.Id == payloadData.school_year);
                    SelectedYear = yearLvl;
                    await LoadSelectedYearTermsAsync();
                    var termLvl = SchoolTerms?.FirstOrDefault(e => e.Id == payloadData.school_term);
                    SelectedTerm = termLvl;
                    var typeLvl = ExamTypes?.FirstOrDefault(e => e.Id == payloadData.exam_type);
                    SelectedExamType = typeLvl;

                    // The level filter holds a single level, so it is set to the first entry in
                    // YearLevels order whose Id was among the levels sent.
                    var levelLvl = YearLevels?.FirstOrDefault(e => payloadData.lvs.Contains(e.Id));
                    SelectedYearLevel = levelLvl;
                    _ = MessageBox.Show(result.Message, "Success",
                                    MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    _ = MessageBox.Show(result.Message, "Error",
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                _ = MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error",
                            MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                exam.IsBusy = false;
                exam.IsVisible = true;
                _isInitialized = true;

                // After the rebuild, Exams may hold new ExamModel instances. When a different
                // instance with the same Id is found, the details panel is reopened on it; when
                // the same instance or none is found, the panel is left as it is.
                var retrievedData = GetClsById(exam.Id);
                if (retrievedData is not null && !ReferenceEquals(retrievedData, exam))
                {
                    await ToggleDetails(retrievedData);
                }
            }
        }

        /// <summary>
        /// Archives one exam through ApiDataArchiveHelper, passing the "archive-data" action, the
        /// "exams" name, the exam's Id and a payload that flags it as an Exam. On success the local
        /// exam rows are synced, the page is rebuilt, and the year and term filters are set back to
        /// the exam's YearId and TermId. Only the API key and school id are checked first.
        /// </summary>
        [RelayCommand]
        public async Task ArchiveData(ExamModel? exam)
        {
            try
            {
                exam.IsVisible = false;
                exam.IsBusy = true;
                _isInitialized = false;

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var Id = exam.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId is null or <= 0)
                {
                    _ = MessageBox.Show("API key or School ID is missing.", "Error",
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                var payloadData = new
                {
                    flag = "Exam"
                };

                var result = await ApiDataArchiveHelper.ArchiveAndSyncAsync(
                payloadData,
                "archive-data",
                "exams",
                apiKey,
                (int)schoolId,
                Id,
                _module
                );
                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.Exam>(result.DataJson);
                    await InitializeAsync();

                    // These assignments run their change handlers, because InitializeAsync left
                    // _isInitialized true.
                    var yearLvl = SchoolYears?.FirstOrDefault(e => e.Id == exam.YearId);
                    SelectedYear = yearLvl;
                    var termLvl = SchoolTerms?.FirstOrDefault(e => e.Id == exam.TermId);
                    SelectedTerm = termLvl;

                    _ = MessageBox.Show(result.Message, "Success",
                                    MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    _ = MessageBox.Show(result.Message, "Error",
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                _ = MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error",
                                MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                exam.IsBusy = false;
                exam.IsVisible = true;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Reverses ArchiveData through ApiDataRecoveryHelper with the "recover-data" action. The
        /// success handling and the finally block match ArchiveData.
        /// </summary>
        [RelayCommand]
        public async Task UnarchiveData(ExamModel? exam)
        {
            try
            {
                exam.IsVisible = false;
                exam.IsBusy = true;
                _isInitialized = false;

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var Id = exam.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId is null or <= 0)
                {
                    _ = MessageBox.Show("API key or School ID is missing.", "Error",
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                var payloadData = new
                {
                    flag = "Exam"
                };

                var result = await ApiDataRecoveryHelper.UnarchiveAndSyncAsync(
                payloadData,
                "recover-data",
                "exams",
                apiKey,
                (int)schoolId,
                Id,
                _module
                );
                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.Exam>(result.DataJson);
                    await InitializeAsync();

                    var yearLvl = SchoolYears?.FirstOrDefault(e => e.Id == exam.YearId);
                    SelectedYear = yearLvl;
                    var termLvl = SchoolTerms?.FirstOrDefault(e => e.Id == exam.TermId);
                    SelectedTerm = termLvl;

                    _ = MessageBox.Show(result.Message, "Success",
                                    MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    _ = MessageBox.Show(result.Message, "Error",
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                _ = MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error",
                                MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                exam.IsBusy = false;
                exam.IsVisible = true;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Permanently deletes one exam after a Yes/No warning. Answering No skips the request, and
        /// the finally block still resets the busy state. On success, both the exam rows and the
        /// "student-exams" table are refreshed before the page is rebuilt.
        /// </summary>
        [RelayCommand]
        public async Task DeleteData(ExamModel? exam)
        {
            try
            {
                exam.IsVisible = false;
                exam.IsBusy = true;
                _isInitialized = false;

                var delResult = System.Windows.MessageBox.Show("This action will permanently delete the record and any records connected to it so as to safeguard the integrity of the database.\n\nIt's safer to archive the record if it's linked to other data you may still need.\n\nAre you sure you want to permanently delete this record?", "Warning!", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning);
                if (delResult == System.Windows.MessageBoxResult.Yes)
                {
                    var apiKey = await UserDataHelper.GetApiKeyAsync();
                    var schoolId = await UserDataHelper.GetSchoolIdAsync();
                    var Id = exam.Id;

                    if (string.IsNullOrWhiteSpace(apiKey) || schoolId is null or <= 0)
                    {
                        _ = MessageBox.Show("API key or School ID is missing.", "Error",
                                        MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    var payloadData = new
                    {
                        flag = "Exam"
                    };

                    var result = await ApiDataDeletionHelper.DeleteAndSyncAsync(
                    payloadData,
                    "delete-data",
                    "exams",
                    apiKey,
                    (int)schoolId,
                    Id,
                    _module
                    );
                    // As in the other commands, the local sync runs only when the helper reports
                    // success and returns data.
                    if (result.Success && result.DataJson != null)
                    {
                        await LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.Exam>(result.DataJson);
                        await RefetchData.ReloadTableAsync<Data.Entities.StudentExam>("student-exams");
                        await InitializeAsync();

                        _ = MessageBox.Show(result.Message, "Success",
                                        MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        _ = MessageBox.Show(result.Message, "Error",
                                        MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                _ = MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error",
                                MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                if (exam is not null)
                {
                    exam.IsBusy = false;
                    exam.IsVisible = true;
                }
                _isInitialized = true;
            }
        }
    }
}
