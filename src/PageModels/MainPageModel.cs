/*
 * Backs a dashboard page. It builds bindable lists from AppCache for school years, terms, year
 * levels, tuitions, curricula, prices, plans and school details, then turns the current selections
 * into attendance, tuition and budget summaries: percent labels plus bar heights scaled to
 * MaxBarHeight. Changing a year, term, level, fee type or the archive toggle restarts the matching
 * loaders. Each loader keeps its own cancellation source, so a new call cancels an earlier call
 * that is still waiting. The _isInitialized flag makes InitializeAsync return early and keeps the
 * change handlers from reloading attendance. The update commands clear and restore that flag
 * around their work.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Win32;
using SchoolUI.Data.Entities;
using SchoolUI.Models;
using SchoolUI.Utilities;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace SchoolUI.PageModels
{
    public partial class MainPageModel : ObservableObject
    {
        /// <summary>
        /// Passed as the module argument of ApiDataUpdateHelper.UpdateAndSyncAsync when school
        /// details are saved.
        /// </summary>
        public string _module = "Dashboard Module";

        [ObservableProperty]
        private bool isVisible = true;

        /// <summary>
        /// As built by InitializeAsync, this holds the years for the picker with a "Select"
        /// sentinel (Id -1) at index 0; AllYears holds the same models without the sentinel.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<SchoolYearModel> schoolYears;

        [ObservableProperty]
        private ObservableCollection<SchoolYearModel> allYears;

        [ObservableProperty]
        private SchoolYearModel selectedYear;

        /// <summary>
        /// InitializeAsync sets this to the sentinel year object, so it starts on "Select" rather
        /// than on a real year.
        /// </summary>
        [ObservableProperty]
        private SchoolYearModel addYear;

        /// <summary>
        /// Starts as every term plus the "Select" sentinel. SetTerms later replaces it with only
        /// the selected year's terms and adds no sentinel.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<SchoolTermModel> schoolTerms;

        /// <summary>
        /// The unfiltered term list without the sentinel. SetTerms filters from this list, so it
        /// needs a value before SelectedYear changes after startup.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<SchoolTermModel> allTerms;

        [ObservableProperty]
        private SchoolTermModel selectedTerm;

        [ObservableProperty]
        private SchoolTermModel addTerm;

        [ObservableProperty]
        private ObservableCollection<YearLevelModel> yearLevels;

        [ObservableProperty]
        private YearLevelModel selectedYearLevel;

        /// <summary>
        /// Each time it is built here (in InitializeAsync or in one of the SetTuitions* methods),
        /// index 0 holds a freshly made "Select" sentinel, followed by the filtered tuitions.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<TuitionModel> tuitions;

        /// <summary>
        /// The tuition list without the sentinel, used as the source for the year, term and grade
        /// filters.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<TuitionModel> allTuitions;

        /// <summary>
        /// Its Name drives the fee-type filter in LoadFeesAsync. A value that is empty or "Select"
        /// turns that filter off.
        /// </summary>
        [ObservableProperty]
        private TuitionModel selectedFeeType;

        [ObservableProperty]
        private ObservableCollection<CurriculumModel> allCurriculums;

        [ObservableProperty]
        private CurriculumModel selectedCurriculum;

        /// <summary>
        /// Filled from AppCache.PricingPlans. An entry's IsSelectedPrice flag marks the plan shown
        /// as chosen.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<PriceModel> prices;

        /// <summary>
        /// Sent as the "plan" value when school details are saved. Saving requires its Id to be
        /// above zero.
        /// </summary>
        [ObservableProperty]
        private PriceModel selectedPrice;

        /// <summary>
        /// SetPricesAsync reads the SubscriptionId of the first entry to decide which price to
        /// flag.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<PlanModel> plans;

        [ObservableProperty]
        private ObservableCollection<SchoolModel> schoolDetails;

        /// <summary>
        /// The school whose Edit* fields are bound to the details form while it is open.
        /// </summary>
        [ObservableProperty]
        private SchoolModel selectedDetail;

        [ObservableProperty]
        private bool isUpdateDetailsFormVisible;

        [ObservableProperty]
        private bool isBusy;

        /// <summary>
        /// When true, InitializeAsync returns after refreshing the cache and the change handlers
        /// also reload attendance. It is cleared during Refresh and the update commands, and set
        /// again at the end of InitializeAsync and in their finally blocks.
        /// </summary>
        private bool _isInitialized;

        /// <summary>
        /// When false, every loader drops records whose IsArchived equals "yes" in any letter case.
        /// When true, archived records are counted as well.
        /// </summary>
        [ObservableProperty]
        private bool includeArchived;

        private LiveChartsCore.ISeries[] attendanceChart;

        /// <summary>
        /// Raises PropertyChanged through SetProperty, which does so only when the new array
        /// differs from the old one.
        /// </summary>
        public LiveChartsCore.ISeries[] AttendanceChart
        {
            get => attendanceChart;
            set => SetProperty(ref attendanceChart, value);
        }

        public LiveChartsCore.SkiaSharpView.Axis[] XAxes
        {
            get => xAxes;
            set => SetProperty(ref xAxes, value);
        }

        public LiveChartsCore.SkiaSharpView.Axis[] YAxes
        {
            get => yAxes;
            set => SetProperty(ref yAxes, value);
        }

        /// <summary>
        /// Starts as an empty array rather than null, so a binding reads zero axes until one is
        /// assigned.
        /// </summary>
        private LiveChartsCore.SkiaSharpView.Axis[] xAxes = Array.Empty<LiveChartsCore.SkiaSharpView.Axis>();

        private LiveChartsCore.SkiaSharpView.Axis[] yAxes = Array.Empty<LiveChartsCore.SkiaSharpView.Axis>();

        [ObservableProperty]
        private bool isRefreshVisible = true;

        /// <summary>
        /// IsRefreshVisible and IsRefreshBusy are always flipped as a pair by Refresh.
        /// </summary>
        [ObservableProperty]
        private bool isRefreshBusy;

        /// <summary>
        /// Holds the chosen image file's bytes as Base64 text. UploadPhoto sets it and
        /// CancelPhotoUpload clears it.
        /// </summary>
        [ObservableProperty]
        private string schoolImage;

        [ObservableProperty]
        private string uploadBtnText = "+/Update Photo";

        [ObservableProperty]
        private BitmapSource previewSource;

        /// <summary>
        /// 5 * 1024 * 1024 = 5,242,880 bytes. The check is strictly greater-than, so a file of
        /// exactly this size is accepted.
        /// </summary>
        private const long MaxImageSizeBytes = 5 * 1024 * 1024;

        /// <summary>
        /// Every bar height in the class is percent / 100 * 250. For example, 40% gives a bar of
        /// 100.
        /// </summary>
        private const float MaxBarHeight = 250f;

        /// <summary>
        /// Lets the user pick an image and shows it as a preview. It rejects files over the size
        /// limit before decoding, then stores the file as Base64 in SchoolImage.
        /// </summary>
        [RelayCommand]
        private void UploadPhoto()
        {
            try
            {
                var dialog = new OpenFileDialog
                {
                    Title = "Select a photo",
                    Filter = "Image Files|*.jpg;*.jpeg;*.png;*.webp",
                    Multiselect = false
                };

                // ShowDialog returns a nullable bool, so both a false result and a null result
                // count as a cancelled dialog.
                if (dialog.ShowDialog() != true)
                {
                    return;
                }

                string selectedPath = dialog.FileName;

                // The length is read from disk before any decoding, so an oversized file is turned
                // away without being loaded.
                var fi = new FileInfo(selectedPath);

                if (fi.Length > MaxImageSizeBytes)
                {
                    MessageBox.Show(
                        "The selected image is too large.\nMaximum allowed size is 5 MB.",
                        "File too large",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return;
                }

                var img = new BitmapImage();
                img.BeginInit();
                // OnLoad decodes the whole file during EndInit, so the file is not held open once
                // the preview exists.
                img.CacheOption = BitmapCacheOption.OnLoad;
                img.UriSource = new Uri(selectedPath);
                img.EndInit();
                // Freezing makes the bitmap unchangeable and lets it be used from threads other
                // than the one that created it.
                img.Freeze();

                PreviewSource = img;
                UploadBtnText = "Change Photo";

                // The file is read a second time here, so the preview and the stored Base64 text
                // come from two separate reads.
                byte[] imageBytes = File.ReadAllBytes(selectedPath);
                SchoolImage = Convert.ToBase64String(imageBytes);
            }
            catch (Exception ex)
            {
                // Properties set before a failure keep their new values. If ReadAllBytes throws,
                // the preview already shows the new image while SchoolImage keeps its previous
                // text.
                MessageBox.Show($"Error uploading photo: {ex.Message}");
            }
        }

        [RelayCommand]
        private void CancelPhotoUpload()
        {
            try
            {

                // Resets the preview, the button caption and the stored Base64 text to their
                // starting values.
                PreviewSource = null;
                UploadBtnText = "+/Update Photo";
                SchoolImage = null;
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error canceling photo upload: {ex.Message}");
            }
        }

        /// <summary>
        /// Reloads everything. It hides the refresh button and shows the busy state until the cache
        /// and all page lists have been rebuilt.
        /// </summary>
        [RelayCommand]
        public async Task Refresh()
        {
            IsRefreshVisible = false;
            IsRefreshBusy = true;

            // Cleared so that the InitializeAsync call below goes past its early return and
            // rebuilds every list.
            _isInitialized = false;

            AppCache.IsInitialized = false;

            // InitializeAsync clears AppCache.IsInitialized and calls
            // CacheInitializer.InitializeAsync again, so a refresh runs the cache initializer
            // twice.
            await CacheInitializer.InitializeAsync();
            await InitializeAsync();

            IsRefreshVisible = true;
            IsRefreshBusy = false;
        }

        /// <summary>
        /// Refreshes the cache, then, unless _isInitialized is set, builds every list and picks
        /// default selections. It ends by running the attendance, fee and budget loaders and
        /// flagging the subscribed price.
        /// </summary>
        public async Task InitializeAsync()
        {
            // Clearing the flag on every call means the cache initializer below runs even when the
            // page lists are already built.
            AppCache.IsInitialized = false;

            await CacheInitializer.InitializeAsync();
            // Waits a fixed 1.5 seconds after the cache initializer before reading AppCache.
            await Task.Delay(1500);

            // The cache refresh above runs even when this early return is taken.
            if (_isInitialized)
                return;

            // Each Task.Run builds one list from AppCache on a pool thread. The lambdas contain no
            // await, so each one finishes synchronously inside its task.
            var yearsTask = Task.Run(async () =>
            {
                var years = AppCache.Years.Select(x => new SchoolYearModel(x)).ToList();

                // The sentinel uses Id -1 and the text "Select". The Id -1 is how AllYears
                // excludes it and how the loaders recognise "no filter".
                var emptyYear = new SchoolYearModel(new SchoolYear { Id = -1, YearName = "Select" });

                years.Insert(0, emptyYear);

                return (new ObservableCollection<SchoolYearModel>(years), emptyYear);
            });


            var termsTask = Task.Run(async () =>
            {
                var terms = AppCache.Terms.Select(x => new SchoolTermModel(x)).ToList();

                var emptyTerm = new SchoolTermModel(new SchoolTerm { Id = -1, Summary = "Select" });

                terms.Insert(0, emptyTerm);

                return (new ObservableCollection<SchoolTermModel>(terms), emptyTerm);
            });

            var gradesTask = Task.Run(async () =>
            {
                var grds = AppCache.YearLevels.Select(x => new YearLevelModel(x)).ToList();

                var emptyGrade = new YearLevelModel(new YearLevel { Id = -1, LevelName = "Select" });

                grds.Insert(0, emptyGrade);

                return (new ObservableCollection<YearLevelModel>(grds), emptyGrade);
            });

            var currTask = Task.Run(async () =>
            {
                return new ObservableCollection<CurriculumModel>(
                    AppCache.Curriculums.Select(x => new CurriculumModel(x)).ToList());
            });

            var priceTask = Task.Run(async () =>
            {
                return new ObservableCollection<PriceModel>(
                    AppCache.PricingPlans.Select(x => new PriceModel(x)).ToList());
            });

            var planTask = Task.Run(async () =>
            {
                return new ObservableCollection<PlanModel>(
                    AppCache.SubscriptionPlans.Select(x => new PlanModel(x)).ToList());
            });

            var tuitionsTask = Task.Run(async () =>
            {
                var tuits = AppCache.Tuitions.Select(x => new TuitionModel(x)).ToList();

                var emptyTuition = new TuitionModel(new Tuition { Id = -1, TuitionDescription = "Select" });

                tuits.Insert(0, emptyTuition);

                return (new ObservableCollection<TuitionModel>(tuits), emptyTuition);
            });

            // This task is not part of the WhenAll below. It is awaited on its own when
            // SchoolDetails is assigned.
            var schoolTask = Task.Run(async () =>
            {
                return new ObservableCollection<SchoolModel>(
                    AppCache.SchoolData.Select(x => new SchoolModel(x)).ToList());
            });

            // The assignments below run after these tasks finish. They set bound properties, and
            // most of those setters fire change handlers, so the order of the assignments matters.
            await Task.WhenAll(yearsTask, termsTask, gradesTask, currTask, priceTask, planTask, tuitionsTask);

            var (years, emptyYear) = await yearsTask;

            SchoolYears = years;

            AllYears = new ObservableCollection<SchoolYearModel>(SchoolYears.Where(x => x.Id != -1));

            // Prefers the year whose IsCurrent is "yes" in any case, then falls back to the first
            // year, or null if there are none. The assignment runs OnSelectedYearChanged at once,
            // which starts the fee and budget loads and the term and tuition filters.
            SelectedYear = AllYears.FirstOrDefault(y => y.IsCurrent?.ToLower() == "yes") ?? AllYears.FirstOrDefault();

            AddYear = emptyYear;

            var (terms, emptyTerm) = await termsTask;

            // Overwrites the year-filtered terms that OnSelectedYearChanged may have just set,
            // putting back the full list with its sentinel.
            SchoolTerms = terms;

            AllTerms = new ObservableCollection<SchoolTermModel>(SchoolTerms.Where(x => x.Id != -1));

            // Same rule as the year: the current term if there is one, otherwise the first. The
            // assignment fires OnSelectedTermChanged and re-filters the tuitions by term.
            SelectedTerm = AllTerms.FirstOrDefault(y => y.IsCurrent?.ToLower() == "yes") ?? AllTerms.FirstOrDefault();

            AddTerm = emptyTerm;

            var (grds, emptyGrade) = await gradesTask;

            YearLevels = grds;

            // The "Select" level turns the level filter off in the attendance and fee loaders.
            SelectedYearLevel = emptyGrade;

            var (tuits, emptyTuition) = await tuitionsTask;

            Tuitions = tuits;

            AllTuitions = new ObservableCollection<TuitionModel>(Tuitions.Where(x => x.Id != -1));

            // The sentinel fee type turns the fee-type filter off in LoadFeesAsync.
            SelectedFeeType = emptyTuition;


            AllCurriculums = await currTask;

            Prices = await priceTask;

            Plans = await planTask;

            SchoolDetails = await schoolTask;

            // OnSelected is reached through the PriceModel type, so HandlePriceSelected runs
            // whenever that event is raised for any price.
            PriceModel.OnSelected += HandlePriceSelected;

            SchoolDetails = await schoolTask;

            // Matches a curriculum by title against the first school's curriculum name. The result
            // is null when there is no school or no match.
            SelectedCurriculum = AllCurriculums.FirstOrDefault(c => c.Title == SchoolDetails.FirstOrDefault()?.SchoolCurriculumName);

            SelectedPrice = Prices.FirstOrDefault(c => c.IsSelectedPrice);

            // Attendance is loaded here directly because the change handlers skip it while
            // _isInitialized is false.
            await LoadAttsAsync();

            // Awaiting these loaders cancels the copies the change handlers started while they
            // were still in their delay, so the awaited runs produce the shown figures.
            await LoadFeesAsync();

            await LoadBudgetAsync();

            await SetPricesAsync();

            // Set last, so a selection change made during the setup above does not reload
            // attendance.
            _isInitialized = true;
        }

        /// <summary>
        /// Flags as selected the price whose Id equals the first plan's SubscriptionId. This method
        /// does not assign SelectedPrice.
        /// </summary>
        private async Task SetPricesAsync()
        {
            await Task.Delay(100);

            var priceId = Plans?.FirstOrDefault()?.SubscriptionId;

            var price = Prices?.FirstOrDefault(p => p.Id == priceId);

            if (price != null)
            {
                price.IsSelectedPrice = true;
            }
        }

        /// <summary>
        /// Keeps at most one price flagged. For example, with three prices and the second one
        /// chosen, the flags become false, true, false.
        /// </summary>
        private void HandlePriceSelected(PriceModel newlySelected)
        {
            if (Prices == null)
                return;

            foreach (var price in Prices)
            {
                // Uses == on the model objects. If newlySelected is not in Prices, every flag
                // becomes false, while SelectedPrice is still set to it.
                price.IsSelectedPrice = (price == newlySelected);
            }

            SelectedPrice = newlySelected;
        }

        /// <summary>
        /// Narrows SchoolTerms to the terms of the selected year and picks that year's current
        /// term, falling back to its first term. The list it builds has no "Select" sentinel.
        /// </summary>
        private async Task SetTerms()
        {
            if (SelectedYear == null || SchoolYears == null)
            {
                return;
            }

            // TYear is compared with the year name using ordinary, case-sensitive equality.
            var terms = AllTerms?
                .Where(t => t.TYear == SelectedYear.Name)
                .ToList();

            SchoolTerms = new ObservableCollection<SchoolTermModel>(terms);

            // Assigning SelectedTerm runs OnSelectedTermChanged at once, which restarts the fee
            // and budget loads and re-filters the tuitions by term.
            SelectedTerm = SchoolTerms.FirstOrDefault(y => y.IsCurrent?.ToLower() == "yes");
            // If the year has no terms, SelectedTerm ends up null.
            if (SelectedTerm == null)
            {
                SelectedTerm = SchoolTerms.FirstOrDefault();
            }
        }

        /// <summary>
        /// Limits the fee-type picker to tuitions whose Year matches the selected year name,
        /// ignoring case. Tuitions with no Year are dropped.
        /// </summary>
        private async Task SetTuitionsYear()
        {
            if (SelectedYear?.Name == null || AllTuitions == null)
            {
                return;
            }

            var tuitions = AllTuitions?
                .Where(t => !string.IsNullOrEmpty(t.Year) &&
                            t.Year.Equals(SelectedYear.Name, StringComparison.OrdinalIgnoreCase))
                .ToList();

            // A new sentinel is made on each call, so assigning SelectedFeeType always changes the
            // reference and fires OnSelectedFeeTypeChanged, which reloads fees.
            var emptyTuition = new TuitionModel(new Tuition { Id = -1, TuitionDescription = "Select" });

            tuitions.Insert(0, emptyTuition);

            Tuitions = new ObservableCollection<TuitionModel>(tuitions);

            SelectedFeeType = emptyTuition;
        }

        /// <summary>
        /// Limits the fee-type picker to tuitions whose TermId equals the selected term's Id.
        /// </summary>
        private async Task SetTuitionsTerm()
        {
            if (SelectedTerm?.Id == null || AllTuitions == null)
            {
                return;
            }

            // Unlike the loaders, this method does not treat Id -1 as "all": the sentinel term
            // keeps only tuitions whose TermId is -1.
            var tuitions = AllTuitions?
                .Where(t => t.TermId == SelectedTerm.Id)
                .ToList();

            var emptyTuition = new TuitionModel(new Tuition { Id = -1, TuitionDescription = "Select" });

            tuitions.Insert(0, emptyTuition);

            Tuitions = new ObservableCollection<TuitionModel>(tuitions);

            SelectedFeeType = emptyTuition;
        }

        /// <summary>
        /// Keeps the tuitions of the selected year whose comma-separated RelatedGrades list names
        /// the selected level. For example, "Grade 1, grade 2" matches the level "Grade 2" after
        /// trimming, ignoring case.
        /// </summary>
        private async Task SetTuitionsGrade()
        {
            if (SelectedYear?.Name == null || SelectedYearLevel?.LevelName == null || AllTuitions == null)
            {
                return;
            }

            var tuitions = AllTuitions?
                .Where(t => !string.IsNullOrEmpty(t.Year) &&
                            t.Year.Equals(SelectedYear.Name, StringComparison.OrdinalIgnoreCase) &&
                            !string.IsNullOrWhiteSpace(t.RelatedGrades) &&
                            t.RelatedGrades.Split(',', StringSplitOptions.RemoveEmptyEntries)
                                .Select(g => g.Trim())
                                .Any(g => g.Equals(SelectedYearLevel.LevelName, StringComparison.OrdinalIgnoreCase)))
                .ToList();

            var emptyTuition = new TuitionModel(new Tuition { Id = -1, TuitionDescription = "Select" });

            tuitions.Insert(0, emptyTuition);

            Tuitions = new ObservableCollection<TuitionModel>(tuitions);

            SelectedFeeType = emptyTuition;
        }

        /// <summary>
        /// Runs after SelectedYear changes. The Set methods contain no await, so SetTerms runs to
        /// its end first, including the term handler it triggers. SetTuitionsYear then runs last,
        /// so the final fee-type list is the year-filtered one.
        /// </summary>
        partial void OnSelectedYearChanged(SchoolYearModel value)
        {
            if (_isInitialized)
            {
                // Attendance is reloaded only after startup. During InitializeAsync it is loaded
                // once, explicitly.
                _ = LoadAttsAsync();
            }

            _ = LoadFeesAsync();
            _ = LoadBudgetAsync();
            _ = SetTerms();
            _ = SetTuitionsYear();
        }

        /// <summary>
        /// Runs after SelectedTerm changes. It reloads the term-dependent summaries and narrows the
        /// fee types to that term.
        /// </summary>
        partial void OnSelectedTermChanged(SchoolTermModel value)
        {
            if (_isInitialized)
            {
                _ = LoadAttsAsync();
            }

            _ = LoadFeesAsync();
            _ = LoadBudgetAsync();
            _ = SetTuitionsTerm();
        }

        /// <summary>
        /// Runs after SelectedYearLevel changes. It reloads the summaries and narrows the fee types
        /// to tuitions that name the level.
        /// </summary>
        partial void OnSelectedYearLevelChanged(YearLevelModel value)
        {
            if (_isInitialized)
            {
                _ = LoadAttsAsync();
            }

            _ = LoadFeesAsync();
            _ = LoadBudgetAsync();
            _ = SetTuitionsGrade();
        }

        /// <summary>
        /// A fee type affects only the tuition figures, so attendance and budget are left alone.
        /// </summary>
        partial void OnSelectedFeeTypeChanged(TuitionModel value)
        {
            _ = LoadFeesAsync();
        }

        /// <summary>
        /// Toggling archived records affects every loader, because each one runs its records
        /// through its archive check.
        /// </summary>
        partial void OnIncludeArchivedChanged(bool value)
        {
            if (_isInitialized)
            {
                _ = LoadAttsAsync();
            }

            _ = LoadFeesAsync();
            _ = LoadBudgetAsync();
        }

        /// <summary>
        /// Opens the details form for sch. It first copies the current values into the Edit*
        /// fields, so the form works on copies and the saved values stay unchanged until
        /// UpdateSchDetailData succeeds.
        /// </summary>
        [RelayCommand]
        private async Task ToggleSchoolDetailsFormVisibility(SchoolModel sch)
        {
            if (SchoolDetails == null)
            {
                return;
            }

            SelectedDetail = sch;

            var curId = sch.SchoolCurriculumId;

            // Resolves the curriculum by id from AllCurriculums. It is null when no curriculum has
            // that id, and validation in UpdateSchDetailData then rejects the save.
            sch.EditSchoolCurriculumName = AllCurriculums?.FirstOrDefault(y => y.Id == curId);
            sch.EditSchoolName = sch.SchoolName;

            sch.EditPhone = sch.Phone;
            sch.EditPhoneTwo = sch.PhoneTwo;

            sch.EditSchoolEmail = sch.SchoolEmail;
            sch.EditPoBox = sch.PoBox;
            sch.EditCountry = sch.Country;
            sch.EditSchoolAddress = sch.SchoolAddress;
            sch.EditSchoolMotto = sch.SchoolMotto;

            IsUpdateDetailsFormVisible = true;
        }

        [RelayCommand]
        private void CloseDets()
        {
            // Hides the form and clears SelectedDetail. The Edit* values stay on the model until
            // the form is opened again, which overwrites them.
            IsUpdateDetailsFormVisible = false;
            SelectedDetail = null;
        }

        /// <summary>
        /// The attendance bars below come in pairs for the whole set, the year, the term and the
        /// level. Heights run from 0 to MaxBarHeight and labels hold rounded percents.
        /// </summary>
        [ObservableProperty]
        private float presentCombineHeight;

        [ObservableProperty]
        private float absentCombineHeight;

        [ObservableProperty]
        private string presentPercentCombine;

        [ObservableProperty]
        private string absentPercentCombine;

        [ObservableProperty]
        private string presentPercentYear;

        [ObservableProperty]
        private string absentPercentYear;

        [ObservableProperty]
        private float presentYearHeight;

        [ObservableProperty]
        private float absentYearHeight;

        [ObservableProperty]
        private string presentPercentTerm;

        [ObservableProperty]
        private string absentPercentTerm;

        [ObservableProperty]
        private float presentTermHeight;

        [ObservableProperty]
        private float absentTermHeight;

        [ObservableProperty]
        private string presentPercentLevel;

        [ObservableProperty]
        private string absentPercentLevel;

        [ObservableProperty]
        private float presentLevelHeight;

        [ObservableProperty]
        private float absentLevelHeight;

        /// <summary>
        /// Replaced on each LoadAttsAsync call. Cancelling the previous source stops the earlier
        /// call at its next checkpoint.
        /// </summary>
        private CancellationTokenSource _attsFilterCts;

        /// <summary>
        /// Computes the present and absent shares for four scopes: the year alone, the term alone,
        /// year plus term plus level, and a combined figure.
        /// </summary>
        private async Task LoadAttsAsync()
        {
            _attsFilterCts?.Cancel();
            _attsFilterCts = new CancellationTokenSource();

            CancellationToken token = _attsFilterCts.Token;

            try
            {
                // A 300 ms debounce. A call that arrives during this wait cancels the earlier one,
                // which then ends quietly in the catch below.
                await Task.Delay(300, token);

                // The selections are read after the delay, so they reflect the latest state rather
                // than the state when the call started.
                var selectedYearName = SelectedYear?.Name;
                var selectedTermId = SelectedTerm?.Id;
                var selectedYearLevelName = SelectedYearLevel?.LevelName;

                token.ThrowIfCancellationRequested();

                var attencs = await AppDataHelper.GetAllStudentAttendanceAsync();

                token.ThrowIfCancellationRequested();

                var studAtts = attencs.Select(x => new StudentAttendanceModel(x)).ToList();

                // Drops archived records unless IncludeArchived is set.
                bool Matches(StudentAttendanceModel b)
                {
                    if (!IncludeArchived)
                    {
                        if (b.IsArchived?.ToLower() == "yes")
                            return false;
                    }

                    return true;
                }

                // An empty or "Select" year name turns the year filter off. Otherwise AtYear must
                // match exactly, including case.
                var yearBills = studAtts
                .Where(Matches)
                .Where(b =>
                    string.IsNullOrEmpty(selectedYearName) ||
                    selectedYearName == "Select" ||
                    b.AtYear == selectedYearName
                )
                .ToList();

                // Statuses are compared case-insensitively. Records with any status other than
                // present or absent are left out of both counts and the total.
                int presentCountYear = yearBills.Count(p => p.AtStatus?.ToLower() == "present");
                int absentCountYear = yearBills.Count(p => p.AtStatus?.ToLower() == "absent");

                int totalCount = presentCountYear + absentCountYear;

                // For example, 30 present and 10 absent give 75% and 25%. With no counted records
                // both shares are 0.
                float percentPresentYear = totalCount > 0 ? (presentCountYear * 100f) / totalCount : 0f;
                float percentAbsentYear = totalCount > 0 ? (absentCountYear * 100f) / totalCount : 0f;

                // 75% and 25% give heights of 187.5 and 62.5.
                PresentYearHeight = (percentPresentYear / 100f) * MaxBarHeight;
                AbsentYearHeight = (percentAbsentYear / 100f) * MaxBarHeight;

                // Math.Round rounds halves to the even number, so 62.5% shows as "62%" and 87.5%
                // shows as "88%".
                PresentPercentYear = $"Present: {Math.Round(percentPresentYear)}%";
                AbsentPercentYear = $"Absent: {Math.Round(percentAbsentYear)}%";

                // A missing term, or the sentinel Id -1, turns the term filter off. Otherwise
                // TermId must equal the selected term's Id.
                var termBills = studAtts
                .Where(Matches)
                .Where(b =>
                    !selectedTermId.HasValue ||
                    selectedTermId.Value == -1 ||
                    b.TermId == selectedTermId.Value
                )
                .ToList();

                int presentCountTerm = termBills.Count(p => p.AtStatus?.ToLower() == "present");
                int absentCountTerm = termBills.Count(p => p.AtStatus?.ToLower() == "absent");

                int totalCount2 = presentCountTerm + absentCountTerm;

                float percentPresentTerm = totalCount2 > 0 ? (presentCountTerm * 100f) / totalCount2 : 0f;
                float percentAbsentTerm = totalCount2 > 0 ? (absentCountTerm * 100f) / totalCount2 : 0f;

                PresentTermHeight = (percentPresentTerm / 100f) * MaxBarHeight;
                AbsentTermHeight = (percentAbsentTerm / 100f) * MaxBarHeight;

                PresentPercentTerm = $"Present: {Math.Round(percentPresentTerm)}%";
                AbsentPercentTerm = $"Absent: {Math.Round(percentAbsentTerm)}%";

                // This set applies the year, term and level filters together. The level filter
                // compares AtLevel with the level name exactly.
                var levelBills = studAtts
                .Where(Matches)
                .Where(b =>
                    string.IsNullOrEmpty(selectedYearName) ||
                    selectedYearName == "Select" ||
                    b.AtYear == selectedYearName
                )
                .Where(b =>
                    !selectedTermId.HasValue ||
                    selectedTermId.Value == -1 ||
                    b.TermId == selectedTermId.Value
                )
                .Where(b =>
                    string.IsNullOrEmpty(selectedYearLevelName) ||
                    selectedYearLevelName == "Select" ||
                    b.AtLevel == selectedYearLevelName
                )
                .ToList();

                int presentCountLevel = levelBills.Count(p => p.AtStatus?.ToLower() == "present");
                int absentCountLevel = levelBills.Count(p => p.AtStatus?.ToLower() == "absent");

                int totalCount3 = presentCountLevel + absentCountLevel;

                float percentPresentLevel = totalCount3 > 0 ? (presentCountLevel * 100f) / totalCount3 : 0f;
                float percentAbsentLevel = totalCount3 > 0 ? (absentCountLevel * 100f) / totalCount3 : 0f;

                PresentLevelHeight = (percentPresentLevel / 100f) * MaxBarHeight;
                AbsentLevelHeight = (percentAbsentLevel / 100f) * MaxBarHeight;

                PresentPercentLevel = $"Present: {Math.Round(percentPresentLevel)}%";
                AbsentPercentLevel = $"Absent: {Math.Round(percentAbsentLevel)}%";

                // Adds the raw counts of the three scopes. For example, year 30/10, term 20/5 and
                // level 10/5 give 60/20, which is 75% and 25%. A record that falls in several
                // scopes is counted once for each.
                int combinePresent = presentCountYear + presentCountTerm + presentCountLevel;
                int combineAbsent = absentCountYear + absentCountTerm + absentCountLevel;

                int combineTotal = combinePresent + combineAbsent;

                float combinePercentPresent = combineTotal > 0 ? (combinePresent * 100f) / combineTotal : 0f;
                float combinePercentAbsent = combineTotal > 0 ? (combineAbsent * 100f) / combineTotal : 0f;

                PresentPercentCombine = $"{Math.Round(combinePercentPresent)}%";
                AbsentPercentCombine = $"{Math.Round(combinePercentAbsent)}%";

                PresentCombineHeight = (combinePercentPresent / 100f) * MaxBarHeight;
                AbsentCombineHeight = (combinePercentAbsent / 100f) * MaxBarHeight;
            }
            catch (OperationCanceledException) { }
        }

        /// <summary>
        /// Tuition totals shown as N0 text, plus paid and balance bar pairs for the combined, year,
        /// term and grade scopes.
        /// </summary>
        [ObservableProperty]
        private string expectedTuition;

        [ObservableProperty]
        private string tuitionPaid;

        [ObservableProperty]
        private string tuitionBalance;

        [ObservableProperty]
        private float paidCombineHeight;

        [ObservableProperty]
        private float balanceCombineHeight;

        [ObservableProperty]
        private string paidPercentCombine;

        [ObservableProperty]
        private string balancePercentCombine;

        [ObservableProperty]
        private string paidPercentYear;

        [ObservableProperty]
        private string balancePercentYear;

        [ObservableProperty]
        private float paidYearHeight;

        [ObservableProperty]
        private float balanceYearHeight;

        [ObservableProperty]
        private string paidPercentTerm;

        [ObservableProperty]
        private string balancePercentTerm;

        [ObservableProperty]
        private float paidTermHeight;

        [ObservableProperty]
        private float balanceTermHeight;

        [ObservableProperty]
        private string paidPercentGrade;

        [ObservableProperty]
        private string balancePercentGrade;

        [ObservableProperty]
        private float paidGradeHeight;

        [ObservableProperty]
        private float balanceGradeHeight;

        /// <summary>
        /// Debounce source for LoadFeesAsync, used the same way as the attendance one.
        /// </summary>
        private CancellationTokenSource _feesFilterCts;

        /// <summary>
        /// The tuition version of the archive check: archived bills are dropped unless
        /// IncludeArchived is set.
        /// </summary>
        private bool MatchesTuition(StudentTuitionModel b)
        {
            if (!IncludeArchived)
            {
                if (b.IsArchived?.ToLower() == "yes")
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Sums the expected, paid and balance amounts of student tuition bills under four filter
        /// sets. Each share is turned into a whole percent of the expected amount.
        /// </summary>
        private async Task LoadFeesAsync()
        {
            _feesFilterCts?.Cancel();
            _feesFilterCts = new CancellationTokenSource();

            CancellationToken token = _feesFilterCts.Token;

            try
            {
                await Task.Delay(300, token);

                var selectedYearName = SelectedYear?.Name;
                // The sentinel term maps to -1, which turns the filter off. Any other term filters
                // by its TermNumber, not its Id, because RelatedTerm is compared with a term
                // number.
                var selectedTermId = SelectedTerm?.Id == -1 ? -1 : SelectedTerm?.TermNumber;
                var selectedYearLevelName = SelectedYearLevel?.LevelName;
                var selectedFeeType = SelectedFeeType?.Name;

                token.ThrowIfCancellationRequested();

                var stuBills = await AppDataHelper.GetAllStudentTuitionAsync();

                token.ThrowIfCancellationRequested();

                var studBills = stuBills.Select(x => new StudentTuitionModel(x)).ToList();

                // The combined set applies the archive, year, term, level and fee-type filters.
                // The level test looks for the exact, case-sensitive level name among the
                // comma-separated, trimmed RelatedTuitionGrades.
                var combineFiltered = studBills?
                    .Where(MatchesTuition)
                    .Where(b =>
                    string.IsNullOrEmpty(selectedYearName) ||
                    selectedYearName == "Select" ||
                    b.RelatedYear == selectedYearName
                )
                .Where(b =>
                    !selectedTermId.HasValue ||
                    selectedTermId.Value == -1 ||
                    b.RelatedTerm == selectedTermId.Value
                )
                .Where(b =>
                    string.IsNullOrEmpty(selectedYearLevelName) ||
                    selectedYearLevelName == "Select" ||
                    (
                        !string.IsNullOrWhiteSpace(b.RelatedTuitionGrades) &&
                        b.RelatedTuitionGrades
                            .Split(',', StringSplitOptions.RemoveEmptyEntries)
                            .Select(x => x.Trim())
                            .Contains(selectedYearLevelName)
                    )
                )
                .Where(b =>
                    string.IsNullOrEmpty(selectedFeeType) ||
                    selectedFeeType == "Select" ||
                    b.TuitionName == selectedFeeType
                )
                .ToList();

                token.ThrowIfCancellationRequested();

                // Amounts are stored as text. Any value that does not parse in the current culture
                // counts as 0.
                decimal totalExpectedCombine = combineFiltered.Sum(b => decimal.TryParse(b.ExpectedAmount, out var val) ? val : 0);
                decimal totalPaidCombine = combineFiltered.Sum(b => decimal.TryParse(b.AmountPaid, out var val) ? val : 0);
                decimal totalBalanceCombine = combineFiltered.Sum(b => decimal.TryParse(b.AmountBalance, out var val) ? val : 0);

                // N0 rounds to whole units and uses the current culture's group separator. For
                // example, 1234567.8 becomes "1,234,568" under a comma-grouping culture.
                ExpectedTuition = totalExpectedCombine.ToString("N0");
                TuitionPaid = totalPaidCombine.ToString("N0");
                TuitionBalance = totalBalanceCombine.ToString("N0");

                // The cast truncates toward zero. For example, paid 333 of expected 1000 gives 33,
                // a height of 82.5. Paid and balance are each divided by the expected amount, so
                // they need not add up to 100.
                float combinePercentPaid = totalExpectedCombine > 0 ? (int)((totalPaidCombine / totalExpectedCombine) * 100) : 0;
                float combinePercentBalance = totalExpectedCombine > 0 ? (int)((totalBalanceCombine / totalExpectedCombine) * 100) : 0;

                PaidCombineHeight = (combinePercentPaid / 100f) * MaxBarHeight;
                BalanceCombineHeight = (combinePercentBalance / 100f) * MaxBarHeight;

                PaidPercentCombine = $"Paid: {Math.Round(combinePercentPaid)}%";
                BalancePercentCombine = $"Balance: {Math.Round(combinePercentBalance)}%";

                // The year bars use only the archive, year and fee-type filters. Term and level
                // are ignored here.
                var yearFiltered = studBills?
                    .Where(MatchesTuition)
                    .Where(b =>
                    string.IsNullOrEmpty(selectedYearName) ||
                    selectedYearName == "Select" ||
                    b.RelatedYear == selectedYearName
                )
                .Where(b =>
                    string.IsNullOrEmpty(selectedFeeType) ||
                    selectedFeeType == "Select" ||
                    b.TuitionName == selectedFeeType
                )
                .ToList();

                token.ThrowIfCancellationRequested();

                decimal totalExpectedYear = yearFiltered.Sum(b => decimal.TryParse(b.ExpectedAmount, out var val) ? val : 0);
                decimal totalPaidYear = yearFiltered.Sum(b => decimal.TryParse(b.AmountPaid, out var val) ? val : 0);
                decimal totalBalanceYear = yearFiltered.Sum(b => decimal.TryParse(b.AmountBalance, out var val) ? val : 0);

                float yearPercentPaid = totalExpectedYear > 0 ? (int)((totalPaidYear / totalExpectedYear) * 100) : 0;
                float yearPercentBalance = totalExpectedYear > 0 ? (int)((totalBalanceYear / totalExpectedYear) * 100) : 0;

                PaidYearHeight = (yearPercentPaid / 100f) * MaxBarHeight;
                BalanceYearHeight = (yearPercentBalance / 100f) * MaxBarHeight;

                PaidPercentYear = $"Paid: {Math.Round(yearPercentPaid)}%";
                BalancePercentYear = $"Balance: {Math.Round(yearPercentBalance)}%";

                // The term bars use only the archive, term and fee-type filters.
                var termFiltered = studBills?
                    .Where(MatchesTuition)
                    .Where(b =>
                    !selectedTermId.HasValue ||
                    selectedTermId.Value == -1 ||
                    b.RelatedTerm == selectedTermId.Value
                )
                .Where(b =>
                    string.IsNullOrEmpty(selectedFeeType) ||
                    selectedFeeType == "Select" ||
                    b.TuitionName == selectedFeeType
                )
                .ToList();

                token.ThrowIfCancellationRequested();

                decimal totalExpectedTerm = termFiltered.Sum(b => decimal.TryParse(b.ExpectedAmount, out var val) ? val : 0);
                decimal totalPaidTerm = termFiltered.Sum(b => decimal.TryParse(b.AmountPaid, out var val) ? val : 0);
                decimal totalBalanceTerm = termFiltered.Sum(b => decimal.TryParse(b.AmountBalance, out var val) ? val : 0);

                float termPercentPaid = totalExpectedTerm > 0 ? (int)((totalPaidTerm / totalExpectedTerm) * 100) : 0;
                float termPercentBalance = totalExpectedTerm > 0 ? (int)((totalBalanceTerm / totalExpectedTerm) * 100) : 0;

                PaidTermHeight = (termPercentPaid / 100f) * MaxBarHeight;
                BalanceTermHeight = (termPercentBalance / 100f) * MaxBarHeight;

                PaidPercentTerm = $"Paid: {Math.Round(termPercentPaid)}%";
                BalancePercentTerm = $"Balance: {Math.Round(termPercentBalance)}%";

                // Applies the same five filters as the combined set, so the grade figures are
                // computed from the same records.
                var gradeFiltered = studBills?
                    .Where(MatchesTuition)
                    .Where(b =>
                    string.IsNullOrEmpty(selectedYearName) ||
                    selectedYearName == "Select" ||
                    b.RelatedYear == selectedYearName
                )
                .Where(b =>
                    !selectedTermId.HasValue ||
                    selectedTermId.Value == -1 ||
                    b.RelatedTerm == selectedTermId.Value
                )
                .Where(b =>
                    string.IsNullOrEmpty(selectedYearLevelName) ||
                    selectedYearLevelName == "Select" ||
                    (
                        !string.IsNullOrWhiteSpace(b.RelatedTuitionGrades) &&
                        b.RelatedTuitionGrades
                            .Split(',', StringSplitOptions.RemoveEmptyEntries)
                            .Select(x => x.Trim())
                            .Contains(selectedYearLevelName)
                    )
                )
                .Where(b =>
                    string.IsNullOrEmpty(selectedFeeType) ||
                    selectedFeeType == "Select" ||
                    b.TuitionName == selectedFeeType
                ).ToList();

                token.ThrowIfCancellationRequested();

                decimal totalExpectedGrade = gradeFiltered.Sum(b => decimal.TryParse(b.ExpectedAmount, out var val) ? val : 0);
                decimal totalPaidGrade = gradeFiltered.Sum(b => decimal.TryParse(b.AmountPaid, out var val) ? val : 0);
                decimal totalBalanceGrade = gradeFiltered.Sum(b => decimal.TryParse(b.AmountBalance, out var val) ? val : 0);

                float gradePercentPaid = totalExpectedGrade > 0 ? (int)((totalPaidGrade / totalExpectedGrade) * 100) : 0;
                float gradePercentBalance = totalExpectedGrade > 0 ? (int)((totalBalanceGrade / totalExpectedGrade) * 100) : 0;

                PaidGradeHeight = (gradePercentPaid / 100f) * MaxBarHeight;
                BalanceGradeHeight = (gradePercentBalance / 100f) * MaxBarHeight;

                PaidPercentGrade = $"Paid: {Math.Round(gradePercentPaid)}%";
                BalancePercentGrade = $"Balance: {Math.Round(gradePercentBalance)}%";
            }
            catch (OperationCanceledException) { }
        }

        /// <summary>
        /// Budget figures shown as N0 text, plus spent and remaining bar pairs for the combined,
        /// year and term scopes and for payroll, expenses and remaining budget.
        /// </summary>
        [ObservableProperty]
        private string budgetTotal;

        [ObservableProperty]
        private string spentTotal;

        [ObservableProperty]
        private string budgetBalance;

        [ObservableProperty]
        private string expensesBalance;

        [ObservableProperty]
        private string payrollsBalance;

        [ObservableProperty]
        private string allExpensesBalance;

        [ObservableProperty]
        private string expensesTotal;

        [ObservableProperty]
        private string payrollsTotal;

        [ObservableProperty]
        private float paidBudgetCombineHeight;

        [ObservableProperty]
        private float balanceBudgetCombineHeight;

        [ObservableProperty]
        private string paidBudgetPercentCombine;

        [ObservableProperty]
        private string balanceBudgetPercentCombine;

        [ObservableProperty]
        private string paidBudgetPercentYear;

        [ObservableProperty]
        private string balanceBudgetPercentYear;

        [ObservableProperty]
        private float paidBudgetYearHeight;

        [ObservableProperty]
        private float balanceBudgetYearHeight;

        [ObservableProperty]
        private string paidBudgetPercentTerm;

        [ObservableProperty]
        private string balanceBudgetPercentTerm;

        [ObservableProperty]
        private float paidBudgetTermHeight;

        [ObservableProperty]
        private float balanceBudgetTermHeight;

        [ObservableProperty]
        private float paidBudgetPayHeight;

        [ObservableProperty]
        private string paidBudgetPercentPay;

        [ObservableProperty]
        private float paidBudgetExpHeight;

        [ObservableProperty]
        private string paidBudgetPercentExp;

        [ObservableProperty]
        private float balanceBudgetHeight;

        [ObservableProperty]
        private string remainingBudgetPercent;
        /// <summary>
        /// Debounce source for LoadBudgetAsync. Unlike the other loaders, this method checks for
        /// cancellation only after fetching the budgets.
        /// </summary>
        private CancellationTokenSource _bgtFilterCts;

        private bool MatchesBudget(BudgetModel b)
        {
            if (!IncludeArchived)
            {
                if (b.IsArchived?.ToLower() == "yes")
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Totals the budget records for the selected year and term. It sets spent and remaining
        /// shares, plus the payroll and expense commitments as a share of budget income.
        /// </summary>
        private async Task LoadBudgetAsync()
        {
            _bgtFilterCts?.Cancel();
            _bgtFilterCts = new CancellationTokenSource();

            CancellationToken token = _bgtFilterCts.Token;

            try
            {
                await Task.Delay(300, token);

                var selectedYearName = SelectedYear?.Name;
                // The budget records are matched on the term's Id, while the tuition loader uses
                // TermNumber.
                var selectedTermId = SelectedTerm?.Id;

                var buds = await AppDataHelper.GetAllBudgetsAsync();

                token.ThrowIfCancellationRequested();

                var budgs = buds.Select(x => new BudgetModel(x)).ToList();

                var budgList = budgs
                    .Where(MatchesBudget)
                    .Where(b =>
                    string.IsNullOrEmpty(selectedYearName) ||
                    selectedYearName == "Select" ||
                    b.YearName == selectedYearName
                )
                .Where(b =>
                    !selectedTermId.HasValue ||
                    selectedTermId.Value == -1 ||
                    b.TermId == selectedTermId.Value
                )
                .ToList();

                // Missing amounts count as 0 in each sum.
                decimal totalAccountIncome = budgList.Sum(b => b.BudgetTotal ?? 0);
                decimal totalExpenses = budgList.Sum(b => b.TotalExpenditure ?? 0);
                decimal totalBalance = budgList.Sum(b => b.RemainingBudgetBalance ?? 0);

                ExpensesBalance = budgList.Sum(b => b.TotalExpensesOutstanding ?? 0).ToString("N0");
                PayrollsBalance = budgList.Sum(b => b.TotalPayrollOutstanding ?? 0).ToString("N0");
                AllExpensesBalance = budgList.Sum(b => b.TotalOutstandingLiabilities ?? 0).ToString("N0");

                ExpensesTotal = budgList.Sum(b => b.TotalExpensesDisbursed ?? 0).ToString("N0");
                PayrollsTotal = budgList.Sum(b => b.TotalPayrollDisbursed ?? 0).ToString("N0");

                BudgetTotal = totalAccountIncome.ToString("N0");
                SpentTotal = totalExpenses.ToString("N0");
                BudgetBalance = totalBalance.ToString("N0");

                // The share held in the variable named ...PercentPaid is the remaining budget,
                // truncated. For example, 333 left of 1000 gives 33, and spent becomes 67.
                float combinePercentPaid = totalAccountIncome > 0 ? (int)((totalBalance / totalAccountIncome) * 100) : 0;
                // When income is 0, or there are no records, the remaining share is 0, so spent
                // shows as 100%.
                float combinePercentBalance = 100f - combinePercentPaid;

                // The spent share drives the paid bar and the remaining share drives the balance
                // bar. 67% and 33% give heights of 167.5 and 82.5.
                PaidBudgetCombineHeight = (combinePercentBalance / 100f) * MaxBarHeight;
                BalanceBudgetCombineHeight = (combinePercentPaid / 100f) * MaxBarHeight;

                // F2 always shows two decimals, for example "Spent: 67.00%".
                PaidBudgetPercentCombine = $"Spent: {combinePercentBalance:F2}%";
                BalanceBudgetPercentCombine = $"Remaining budget: {combinePercentPaid:F2}%";

                var yearFiltered = budgs
                    .Where(MatchesBudget)
                    .Where(b =>
                    string.IsNullOrEmpty(selectedYearName) ||
                    selectedYearName == "Select" ||
                    b.YearName == selectedYearName
                ).ToList();

                decimal yearAccountIncome = yearFiltered.Sum(b => b.BudgetTotal ?? 0);
                decimal yearExpenses = yearFiltered.Sum(b => b.TotalExpenditure ?? 0);
                decimal yearBalance = yearFiltered.Sum(b => b.RemainingBudgetBalance ?? 0);

                float yearPercentPaid = yearAccountIncome > 0 ? (int)((yearBalance / yearAccountIncome) * 100) : 0;
                float yearPercentBalance = 100f - yearPercentPaid;

                PaidBudgetYearHeight = (yearPercentBalance / 100f) * MaxBarHeight;
                BalanceBudgetYearHeight = (yearPercentPaid / 100f) * MaxBarHeight;

                // No format is given here, so the text is the float's default form, for example
                // "Spent: 67%".
                PaidBudgetPercentYear = $"Spent: {yearPercentBalance}%";
                BalanceBudgetPercentYear = $"Remaining budget: {yearPercentPaid}%";

                var termFiltered = budgs
                    .Where(MatchesBudget)
                    .Where(b =>
                    !selectedTermId.HasValue ||
                    selectedTermId.Value == -1 ||
                    b.TermId == selectedTermId.Value
                ).ToList();

                decimal termAccountIncome = termFiltered.Sum(b => b.BudgetTotal ?? 0);
                decimal termExpenses = termFiltered.Sum(b => b.TotalExpenditure ?? 0);
                decimal termBalance = termFiltered.Sum(b => b.RemainingBudgetBalance ?? 0);

                float termPercentPaid = termAccountIncome > 0 ? (int)((termBalance / termAccountIncome) * 100) : 0;
                float termPercentBalance = 100f - termPercentPaid;

                PaidBudgetTermHeight = (termPercentBalance / 100f) * MaxBarHeight;
                BalanceBudgetTermHeight = (termPercentPaid / 100f) * MaxBarHeight;

                PaidBudgetPercentTerm = $"Spent: {termPercentBalance}%";
                BalanceBudgetPercentTerm = $"Remaining budget: {termPercentPaid}%";

                // Commitment percentages use budget income as the base and keep their fractions,
                // unlike the truncated shares above.
                var payAndExpFiltered = budgList.Where(b =>
                    string.IsNullOrEmpty(selectedYearName) ||
                    selectedYearName == "Select" ||
                    b.YearName == selectedYearName
                ).Where(b =>
                    !selectedTermId.HasValue ||
                    selectedTermId.Value == -1 ||
                    b.TermId == selectedTermId.Value
                ).ToList();

                decimal accountIncome = payAndExpFiltered.Sum(b => b.BudgetTotal ?? 0);

                decimal totalPayrolls = payAndExpFiltered.Sum(b => b.TotalPayrollDisbursed ?? 0);
                decimal outstandingPayrolls = payAndExpFiltered.Sum(b => b.TotalPayrollOutstanding ?? 0);
                decimal payrollsSum = totalPayrolls + outstandingPayrolls;
                // Disbursed plus outstanding payroll over income. For example, 400 + 100 of 2000
                // gives 25.00% and a height of 62.5. The value is not capped at 100.
                float payPercent = accountIncome > 0 ? (float)(100 * payrollsSum / accountIncome) : 0;

                PaidBudgetPayHeight = (payPercent / 100f) * MaxBarHeight;
                PaidBudgetPercentPay = $"Payroll committed: {payPercent:F2}%";

                decimal disbursedExpenses = payAndExpFiltered.Sum(b => b.TotalExpensesDisbursed ?? 0);
                decimal outstandingExpenses = payAndExpFiltered.Sum(b => b.TotalExpensesOutstanding ?? 0);
                decimal expensesSum = disbursedExpenses + outstandingExpenses;
                float expPercent = accountIncome > 0 ? (float)(100 * expensesSum / accountIncome) : 0;

                PaidBudgetExpHeight = (expPercent / 100f) * MaxBarHeight;
                PaidBudgetPercentExp = $"Expenses committed: {expPercent:F2}%";

                decimal totalCommitted = payrollsSum + expensesSum;
                // Floored at zero. For example, 2300 committed against 2000 of income leaves 0, so
                // the remaining share is 0%.
                decimal remainingBudget = Math.Max(accountIncome - totalCommitted, 0);

                float remainingPercent = accountIncome > 0 ? (float)(100 * remainingBudget / accountIncome) : 0;

                BalanceBudgetHeight = (remainingPercent / 100f) * MaxBarHeight;
                RemainingBudgetPercent = $"Remaining budget: {remainingPercent:F2}%";
            }
            catch (OperationCanceledException) { }
        }

        /// <summary>
        /// Finds the school with the given Id among the current SchoolDetails. It returns null when
        /// the list is null or has no such Id.
        /// </summary>
        private SchoolModel GetClsById(int schId)
        {
            if (SchoolDetails == null) return null;

            return SchoolDetails.FirstOrDefault(b => b.Id == schId);
        }

        /// <summary>
        /// Validates the edited copy, posts it to the "school" endpoint, and writes the returned
        /// record into the local database. It then rebuilds the page through InitializeAsync and
        /// reopens the form on the reloaded school.
        /// </summary>
        [RelayCommand]
        public async Task UpdateSchDetailData(SchoolModel sch)
        {
            bool synced = false;

            try
            {
                sch.IsVisible = false;
                sch.IsBusy = true;
                // Cleared so that the InitializeAsync call after a successful sync rebuilds the
                // lists. The finally block sets it again on every path, including early returns.
                _isInitialized = false;

                // Requires a curriculum and a selected price with Ids above zero, and non-blank
                // name, both phones, email, address, country and motto. PoBox is optional.
                if (!(sch.EditSchoolCurriculumName?.Id > 0) || !(SelectedPrice?.Id > 0) || string.IsNullOrWhiteSpace(sch.EditSchoolName) || string.IsNullOrWhiteSpace(sch.EditPhone) || string.IsNullOrWhiteSpace(sch.EditPhoneTwo) || string.IsNullOrWhiteSpace(sch.EditSchoolEmail) || string.IsNullOrWhiteSpace(sch.EditSchoolAddress) || string.IsNullOrWhiteSpace(sch.EditCountry) || string.IsNullOrWhiteSpace(sch.EditSchoolMotto))
                {
                    MessageBox.Show("All critical fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // Both the API key and the school id come from stored user data, and the request
                // cannot be built without them.
                string? apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();
                int id = sch.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Request body keys expected by the "school" endpoint. The plan is taken from the
                // page-wide SelectedPrice, not from the school model.
                var dict = new Dictionary<string, object>
                {
                    ["curric"] = sch.EditSchoolCurriculumName?.Id,
                    ["name"] = sch.EditSchoolName,
                    ["phone1"] = sch.EditPhone,
                    ["phone2"] = sch.EditPhoneTwo,
                    ["email"] = sch.EditSchoolEmail,
                    ["pobox"] = sch.EditPoBox,
                    ["country"] = sch.EditCountry,
                    ["address"] = sch.EditSchoolAddress,
                    ["motto"] = sch.EditSchoolMotto,
                    ["plan"] = SelectedPrice?.Id
                };

                // The badge key is added only when an image string is present, so a save without a
                // new image leaves it out of the request.
                if (!string.IsNullOrWhiteSpace(sch.EditSchoolImage))
                {
                    dict.Add("badge", sch.EditSchoolImage);
                }

                var result = await ApiDataUpdateHelper.UpdateAndSyncAsync(
                    data: dict,
                    endpoint: "school",
                    apiKey: apiKey,
                    schoolId: schoolId.Value,
                    objectId: id,
                    module: _module
                );

                if (result.Success && result.DataJson != null)
                {
                    string category = result.DataJson;

                    // Wraps a single JSON object as a one-element array, so SyncToLocalDbAsync
                    // always receives an array. For example, {…} becomes [{…}], while text that
                    // already starts with "[" is left as it is.
                    if (!category.TrimStart().StartsWith("["))
                    {
                        category = "[" + category + "]";
                    }

                    await LocalDbSyncHelper.SyncToLocalDbAsync<School>(category);

                    // Rebuilds every list from the refreshed cache. This replaces the model
                    // instances that the form was bound to.
                    await InitializeAsync();

                    synced = true;

                    MessageBox.Show(result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    // An unsuccessful result, or a success with no data, shows the returned
                    // message and leaves the form open with the entered values.
                    MessageBox.Show(result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Runs on every path, including validation failures, so the model's busy state is
                // always undone.
                sch.IsBusy = false;
                sch.IsVisible = true;
                _isInitialized = true;

                // After a successful sync, InitializeAsync replaces SchoolDetails with new model
                // instances, so the form is reopened on the instance found by id rather than on
                // sch. Otherwise the form stays as it is with the values the user entered. When
                // the id is no longer present, GetClsById returns null and the form is not reopened.
                var schTpl = GetClsById(sch.Id);

                if (synced && schTpl != null)
                {
                    await ToggleSchoolDetailsFormVisibility(schTpl);
                }
            }
        }

        /// <summary>
        /// Sends the chosen price's Id to the "upgrade" endpoint and reports the result. The
        /// model's busy state is shown on that price while the request runs.
        /// </summary>
        [RelayCommand]
        public async Task UpdateSchPlanData(PriceModel prc)
        {
            // Checked before the try block, so a null price leaves _isInitialized and every busy
            // flag untouched.
            if (prc == null)
                return;

            try
            {
                prc.IsVisible = false;
                prc.IsBusy = true;
                _isInitialized = false;

                if (prc.Id <= 0)
                {
                    MessageBox.Show("Please select a valid plan.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                string? apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // The anonymous object serialises with a single Id member.
                var dict = new
                {
                    Id = prc.Id
                };

                var result = await AppDataCreate.UpdatePlanAndSyncAsync(
                    data: dict,
                    endpoint: "upgrade",
                    apiKey: apiKey,
                    schoolId: schoolId.Value
                );

                // A successful upgrade only shows a message. Unlike the school update, it does not
                // resync the local database or rebuild the lists.
                if (result.Success)
                {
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
                prc.IsBusy = false;
                prc.IsVisible = true;
                // Restored on every path, including the validation and missing-key early returns.
                _isInitialized = true;
            }
        }
    }
}
