/*
 * A WPF view model for a student list page. InitializeAsync must run first: it builds the
 * year-level, school-year, term and stream option lists from AppCache, selects their defaults,
 * sets _isInitialized, and then starts LoadPupilsAsync. From then on, every filter change restarts
 * a debounced pass that filters AppCache.Students into Students. The add, archive, unarchive and
 * delete commands call an API helper and sync the returned JSON locally. They clear _isInitialized
 * while they run, which lets their closing InitializeAsync call rebuild everything instead of
 * returning early. The photo commands turn a chosen image file into a preview and a Base64 string
 * that AddData sends with the record.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Win32;
using SchoolUI.Data.Entities;
using SchoolUI.Models;
using SchoolUI.Pages;
using SchoolUI.Utilities;

namespace SchoolUI.PageModels
{
    public partial class StudentPageModel : ObservableObject
    {
        //school filter objects
        [ObservableProperty]
        private ObservableCollection<StreamModel> streams_;
        /// <summary>
        /// Stream chosen in the add form and sent as StreamId by AddData, which rejects it while it
        /// is the placeholder with Id -1.
        /// </summary>
        [ObservableProperty]
        private StreamModel addStream;
        /// <summary>
        /// Stream filter for the list; Id -1 (the "Select" placeholder) matches every stream, and
        /// any change reloads the list once initialized.
        /// </summary>
        [ObservableProperty]
        private StreamModel selectedStream;

        /// <summary>
        /// Year options with a "Select" placeholder (Id -1) at index 0, shared by the filter and
        /// the add form.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<SchoolYearModel> schoolYears;
        /// <summary>
        /// Year filter, compared by name against each record's RegistrationYear; the "Select" name
        /// or an empty name disables it.
        /// </summary>
        [ObservableProperty]
        private SchoolYearModel selectedYear;
        /// <summary>
        /// Year chosen in the add form; it starts on the placeholder, so AddData fails validation
        /// until a real year is picked.
        /// </summary>
        [ObservableProperty]
        private SchoolYearModel addYear;

        /// <summary>
        /// Term options with a "Select" placeholder (Id -1) at index 0.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<SchoolTermModel> schoolTerms;
        /// <summary>
        /// Term filter, compared by Id against AcademicTermId; a null Id or -1 matches every term.
        /// </summary>
        [ObservableProperty]
        private SchoolTermModel selectedTerm;
        /// <summary>
        /// Term chosen in the add form; Ids that are not positive are rejected by AddData.
        /// </summary>
        [ObservableProperty]
        private SchoolTermModel addTerm;

        /// <summary>
        /// Year-level options with an "All" entry (Id -1) at index 0; that name switches the level
        /// filter off.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<YearLevelModel> yearLevels;
        /// <summary>
        /// The same levels without the "All" entry, for pickers that need a real level.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<YearLevelModel> allYearLevels;
        /// <summary>
        /// Level filter, compared by LevelName against each record's CurrentGrade.
        /// </summary>
        [ObservableProperty]
        private YearLevelModel selectedYearLevel;

        /// <summary>
        /// Filtered list shown on the page; each filter pass replaces the whole collection rather
        /// than editing it.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<StudentModel> students;

        [ObservableProperty]
        private ObservableCollection<StudentModel> allStudents;
        [ObservableProperty]
        private StudentModel selectedStudent;

        //Student variables for filling forms
        [ObservableProperty]
        private string studentImage;
        /// <summary>
        /// Reset to this text by AddData after a successful save.
        /// </summary>
        [ObservableProperty]
        private string studentImageButtonText = "Select Image";
        [ObservableProperty]
        private SolidColorBrush studentImageButtonColor = new SolidColorBrush(Colors.Gray);

        [ObservableProperty]
        private string firstName;
        [ObservableProperty]
        private string middleName;
        [ObservableProperty]
        private string otherName;
        [ObservableProperty]
        private string lastName;
        [ObservableProperty]
        private string gender;
        [ObservableProperty]
        private string birthDate;
        [ObservableProperty]
        private string age;
        [ObservableProperty]
        private string idNumber;
        [ObservableProperty]
        private string phoneOne;
        [ObservableProperty]
        private string phoneTwo;
        [ObservableProperty]
        private string emailAddress;
        [ObservableProperty]
        private string homeAddress;
        /// <summary>
        /// "Select" comes first and is the default for both status properties; in the filter it
        /// means no status restriction.
        /// </summary>
        public ObservableCollection<string> StatusOptions { get; } = new ObservableCollection<string>
        {
            "Select",
            "Active",
            "Ejected",
            "Terminated",
            "Dropped",
            "Expelled",
            "Archived"
        };
        [ObservableProperty]
        private string selectedAddFormStatus = "Select";

        /// <summary>
        /// Number of records in the last published filter pass.
        /// </summary>
        [ObservableProperty]
        private int? totalCount;
        /// <summary>
        /// When true, only records whose HasBalance is "yes" (any letter case) are kept.
        /// </summary>
        [ObservableProperty]
        private bool includeWithBalance;
        /// <summary>
        /// When false, records whose IsDeleted is "yes" (any letter case) are hidden.
        /// </summary>
        [ObservableProperty]
        private bool includeArchived;
        [ObservableProperty]
        private string selectedFilterStatus = "Select";

        [ObservableProperty]
        private bool isFormVisible;
        [ObservableProperty]
        private string searchText;

        /// <summary>
        /// True while a filter pass is computing and false once its result is published.
        /// </summary>
        [ObservableProperty]
        private bool isFilterBusy;
        /// <summary>
        /// Gate shared by every change handler and InitializeAsync: while false, the handlers skip
        /// reloading; while true, InitializeAsync returns early after its cache step.
        /// </summary>
        private bool _isInitialized = false;

        [ObservableProperty]
        private string message;
        /// <summary>
        /// Set false when a filter pass starts and back to true when it publishes. A pass cancelled
        /// after that point leaves it false until a later pass completes.
        /// </summary>
        [ObservableProperty]
        private bool isScreenBusy = true;
        /// <summary>
        /// IsVisible and IsBusy swap while AddData runs, and finally restores them.
        /// </summary>
        [ObservableProperty]
        private bool isVisible = true;
        [ObservableProperty]
        private bool isBusy;
        /// <summary>
        /// Refresh hides its button and shows IsRefreshBusy until reinitialization finishes.
        /// </summary>
        [ObservableProperty]
        private bool isRefreshVisible = true;
        [ObservableProperty]
        private bool isRefreshBusy;

        //Student photos
        [ObservableProperty]
        private ImageSource previewSource;
        /// <summary>
        /// Renamed after a photo is picked and renamed again by CancelPhotoUpload.
        /// </summary>
        [ObservableProperty]
        private string uploadBtnText = "Upload Photo";

        /// <summary>
        /// Lets the user pick one image for the add form, shows it through PreviewSource and stores
        /// its Base64 text in StudentImage, which AddData requires.
        /// </summary>
        [RelayCommand]
        private void UploadPhoto()
        {
            try
            {
                // Only jpg, jpeg, png and webp files can be picked here.
                var openFileDialog = new OpenFileDialog
                {
                    Title = "Select a photo",
                    Filter = "Image Files|*.jpg;*.jpeg;*.png;*.webp",
                    Multiselect = false
                };

                // ShowDialog returns a nullable bool, and only true counts; if the dialog is
                // cancelled, no state changes.
                if (openFileDialog.ShowDialog() == true)
                {
                    string filePath = openFileDialog.FileName;

                    var bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.CacheOption = BitmapCacheOption.OnLoad; // So the file can be moved or deleted
                    bitmap.UriSource = new Uri(filePath);
                    bitmap.EndInit();
                    // Freezing makes the bitmap read-only and usable from any thread.
                    bitmap.Freeze();

                    // Update Preview
                    PreviewSource = bitmap;
                    UploadBtnText = "Change Photo";

                    // The file is read again as raw bytes for upload. Base64 turns every 3 bytes
                    // into 4 characters, so a 300,000-byte photo becomes a 400,000-character
                    // string.
                    byte[] imageBytes = File.ReadAllBytes(filePath);
                    StudentImage = Convert.ToBase64String(imageBytes);
                }
            }
            catch (Exception ex)
            {
                // Any failure shows a message box. Properties already set stay set: if the read
                // fails after decoding, the preview changes but StudentImage does not.
                MessageBox.Show($"Error uploading photo: {ex.Message}");
            }
        }

        /// <summary>
        /// Clears the picked photo, so AddData rejects the form until another image is chosen.
        /// </summary>
        [RelayCommand]
        private void CancelPhotoUpload()
        {
            try
            {
                PreviewSource = null;
                UploadBtnText = "Uploadd Photo";
                StudentImage = null;
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error uploading photo: {ex.Message}");
            }
        }

        /// <summary>
        /// Edit-mode counterpart of UploadPhoto: it writes to the given student's Edit* properties
        /// instead of the form's.
        /// </summary>
        [RelayCommand]
        private void UploadPhotoUpdate(StudentModel student)
        {
            try
            {
                // This dialog also accepts bmp and gif.
                var openFileDialog = new OpenFileDialog
                {
                    Title = "Select a photo",
                    Filter = "Image Files|*.jpg;*.jpeg;*.png;*.webp;*.bmp;*.gif",
                    Multiselect = false
                };

                if (openFileDialog.ShowDialog() == true)
                {
                    string filePath = openFileDialog.FileName;

                    // Decoding with OnLoad makes a file that cannot be read as an image throw
                    // here, before the student's edit fields are touched.
                    var bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.CacheOption = BitmapCacheOption.OnLoad; // So the file can be moved or deleted
                    bitmap.UriSource = new Uri(filePath);
                    bitmap.EndInit();
                    bitmap.Freeze();

                    // Update Preview
                    // Update buttons
                    student.EditUploadBtnText = "Change Photo";
                    // The edit preview gets the file path string, not the decoded bitmap.
                    student.EditPreviewSource = filePath;

                    byte[] imageBytes = File.ReadAllBytes(filePath);
                    student.EditStudentImage = Convert.ToBase64String(imageBytes);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error uploading photo: {ex.Message}");
            }
        }

        /// <summary>
        /// Restores the student's stored Photo as the edit preview and drops any pending Base64
        /// image.
        /// </summary>
        [RelayCommand]
        private void CancelPhotoUpdate(StudentModel student)
        {
            try
            {
                student.EditUploadBtnText = "Change Photo";
                student.EditUploadBtnText = "Update Photo";
                student.EditPreviewSource = student.Photo;
                student.EditStudentImage = null;
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error uploading photo: {ex.Message}");
            }
        }

        [ObservableProperty]
        private StudentModel selectedDetailStudent;
        [ObservableProperty]
        private bool isDetailsVisible;
        /// <summary>
        /// Token source of the latest filter pass; each new pass cancels it and replaces it.
        /// </summary>
        private CancellationTokenSource? _pupFilterCts;

        /// <summary>
        /// Rebuilds the page on request. Clearing _isInitialized stops InitializeAsync from
        /// returning early, so the option lists and filters are rebuilt and reset.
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
        /// Reloads the cache, waits 1.5 seconds, then (unless already initialized) rebuilds every
        /// option list, resets the selections to their defaults and starts a filter pass.
        /// </summary>
        public async Task InitializeAsync()
        {
            AppCache.IsInitialized = false;
            await CacheInitializer.InitializeAsync();
            await Task.Delay(1500);
            if (_isInitialized) { return; }
            // Each builder runs on a thread-pool thread, maps cached entities to models and puts a
            // placeholder with Id -1 at index 0.
            var gradesTask = Task.Run(async () =>
            {
                var list = AppCache.YearLevels.Select(e => new YearLevelModel(e)).ToList();
                var allModel = new YearLevelModel(new YearLevel { Id = -1, LevelName = "All" });
                list.Insert(0, allModel);
                return (new ObservableCollection<YearLevelModel>(list), allModel);
            });

            var yearsTask = Task.Run(async () =>
            {
                var list = AppCache.Years.Select(e => new SchoolYearModel(e)).ToList();
                var allModel = new SchoolYearModel(new SchoolYear { Id = -1, YearName = "Select" });
                list.Insert(0, allModel);
                return (new ObservableCollection<SchoolYearModel>(list), allModel);
            });

            var termsTask = Task.Run(async () =>
            {
                var list = AppCache.Terms.Select(e => new SchoolTermModel(e)).ToList();
                var allModel = new SchoolTermModel(new SchoolTerm { Id = -1, Summary = "Select" });
                list.Insert(0, allModel);
                return (new ObservableCollection<SchoolTermModel>(list), allModel);
            });

            // Wait for all cache loads in parallel
            await Task.WhenAll(gradesTask, yearsTask, termsTask);

            // Set values once results are ready
            var grades = await gradesTask;
            // Assigning the lists and selections happens after the awaits, while _isInitialized is
            // still false, so the change handlers do not start extra filter passes.
            YearLevels = grades.Item1;
            var allYearLevel = grades.Item2;
            AllYearLevels = new ObservableCollection<YearLevelModel>(YearLevels.Where(x => x.Id != -1));
            // For cached levels A and B the list is [All, A, B], and A is selected; with no cached
            // levels only "All" remains, and it is selected.
            SelectedYearLevel = YearLevels.Count > 1 ? YearLevels[1] : allYearLevel;  // select second item or fallback

            var years = await yearsTask;
            SchoolYears = years.Item1;
            var allYear = years.Item2;
            // The same placeholder instance serves as both the filter default and the add-form
            // default.
            SelectedYear = allYear;
            AddYear = allYear;

            var terms = await termsTask;
            SchoolTerms = terms.Item1;
            var allTerm = terms.Item2;
            SelectedTerm = allTerm;
            AddTerm = allTerm;

            // Streams are built on the calling thread after the other lists, using the same
            // placeholder pattern.
            var streamList = AppCache.Streams.Select(x => new StreamModel(x)).ToList();
            var allstrem = new StreamModel(new Streamm { Id= -1, StreamName= "Select" });
            streamList.Insert(0, allstrem);
            Streams_ = new ObservableCollection<StreamModel>(streamList);
            SelectedStream = allstrem;
            AddStream = allstrem;

            //pupils
            _isInitialized = true;
            // Not awaited, so InitializeAsync returns before the list is filled; Students appears
            // once the 300 ms debounce and the filter pass finish.
            LoadPupilsAsync();
        }

        /// <summary>
        /// Each handler restarts the debounced pass. Typing three characters within 300 ms cancels
        /// the first two passes, so only the last one publishes.
        /// </summary>
        partial void OnSelectedStreamChanged(StreamModel value) { if (_isInitialized) LoadPupilsAsync(); }
        partial void OnSelectedYearChanged(SchoolYearModel value) { if (_isInitialized) LoadPupilsAsync(); }
        partial void OnSelectedTermChanged(SchoolTermModel value) { if (_isInitialized) LoadPupilsAsync(); }
        partial void OnSelectedYearLevelChanged(YearLevelModel value) { if (_isInitialized) LoadPupilsAsync(); }
        partial void OnIncludeWithBalanceChanged(bool value) { if (_isInitialized) LoadPupilsAsync(); }
        partial void OnIncludeArchivedChanged(bool value) { if (_isInitialized) LoadPupilsAsync(); }

        partial void OnSearchTextChanged(string value) { if (_isInitialized) LoadPupilsAsync(); }
        partial void OnSelectedFilterStatusChanged(string value) { if (_isInitialized) LoadPupilsAsync(); }

        /// <summary>
        /// Debounces, takes a snapshot of the current filters, filters the in-memory
        /// AppCache.Students and publishes the result as new StudentModel instances.
        /// </summary>
        private async Task LoadPupilsAsync()
        {
            // Cancelling the previous source makes that pass's Task.Delay throw
            // OperationCanceledException, which the catch below absorbs.
            _pupFilterCts?.Cancel();
            _pupFilterCts = new CancellationTokenSource();
            var token = _pupFilterCts.Token;
            try
            {
            await Task.Delay(300, token); // debounce

            IsFilterBusy = true;
            IsScreenBusy = false;

            // The search text is trimmed and lower-cased once here; names are lower-cased per
            // record below, so matching ignores letter case.
            var searchTextChar = SearchText?.Trim().ToLower() ?? string.Empty;
            var selectedYearLevelName = SelectedYearLevel?.LevelName?.Trim();
            var selectedYearName = SelectedYear?.Name?.Trim();
            var selectedStudStatus = SelectedFilterStatus?.Trim();
            var selectedTermId = SelectedTerm?.Id;
            var selectedStreamId = SelectedStream?.Id;

            var studentList = AppCache.Students;
            token.ThrowIfCancellationRequested();

            // Each clause passes when its filter is unset. For example, with search "an", term Id
            // -1 and archived hidden, a live record named "Ann" matches, whatever its term.
            var filteredList = studentList
                .Where(b =>
                    (IncludeArchived || b.IsDeleted?.ToLower() != "yes") &&
                    (string.IsNullOrEmpty(selectedStudStatus) || selectedStudStatus == "Select" || b.Status == selectedStudStatus) &&
                    (string.IsNullOrEmpty(selectedYearName) || selectedYearName == "Select" || b.RegistrationYear == selectedYearName) &&
                    ((selectedTermId == null || selectedTermId == -1) || b.AcademicTermId == selectedTermId) &&
                    (selectedYearLevelName == "All" || string.IsNullOrEmpty(selectedYearLevelName) || b.CurrentGrade == selectedYearLevelName) &&
                    (!IncludeWithBalance || b.HasBalance?.ToLower() == "yes") &&
                    (string.IsNullOrWhiteSpace(searchTextChar) ||
                     (b.FirstName?.ToLower().Contains(searchTextChar) == true ||
                      b.LastName?.ToLower().Contains(searchTextChar) == true)) &&
                    (selectedStreamId.HasValue == false || selectedStreamId == -1 || b.StreamId == selectedStreamId.Value)
                )
                .Select(s => new StudentModel(s))
                .ToList();

            // Checked again before publishing, so a superseded pass never overwrites Students.
            token.ThrowIfCancellationRequested();

            // A new collection triggers the Students change notification, so the view rebinds to
            // the whole list.
            Students = new ObservableCollection<StudentModel>(filteredList);
            TotalCount = Students.Count;
            IsScreenBusy = true;
            IsFilterBusy = false;
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Shows or hides the add form.
        /// </summary>
        [RelayCommand]
        private void ToggleFormVisibility()
        {
            IsFormVisible = !IsFormVisible;
        }

        /// <summary>
        /// Opens the detail panel for the given student; null is ignored.
        /// </summary>
        [RelayCommand]
        private void ToggleDetails(StudentModel student)
        {
            if (student == null)
                return;

            SelectedDetailStudent = student;
            IsDetailsVisible = true;
        }

        [RelayCommand]
        private void CloseDetails()
        {
            IsDetailsVisible = false;
            SelectedDetailStudent = null;
        }

        /// <summary>
        /// Module label passed to every API helper call in this class.
        /// </summary>
        public string _module = "Students Module";
        [RelayCommand]
        public async Task AddData()
        {
            try
            {
                IsVisible = false;
                IsBusy = true;
                // With the gate cleared, the InitializeAsync call after the save runs fully and
                // its reassigned selections do not start extra passes; finally sets the gate back
                // to true on every exit.
                _isInitialized = false;

                // The placeholders have Id -1 and fail the not-positive check. IdNumber,
                // MiddleName, OtherName and EmailAddress are optional. Returning here still runs
                // finally.
                if (AddYear?.Id == null || AddYear.Id <= 0 ||
                    AddTerm?.Id == null || AddTerm.Id <= 0 ||
                    AddStream?.Id == null || AddStream.Id <= 0 ||
                    // Validate critical fields
                    string.IsNullOrWhiteSpace(FirstName) ||
                    string.IsNullOrWhiteSpace(LastName) ||
                    string.IsNullOrWhiteSpace(Gender) ||
                    string.IsNullOrWhiteSpace(Age) ||
                    string.IsNullOrWhiteSpace(StudentImage) ||
                    string.IsNullOrWhiteSpace(BirthDate) ||
                    string.IsNullOrWhiteSpace(PhoneOne) ||
                    string.IsNullOrWhiteSpace(PhoneTwo) ||
                    string.IsNullOrWhiteSpace(HomeAddress))
                {
                    MessageBox.Show("All critical fields are required. Critical Fields (first name, last name, gender, date of birth, age and profile image) and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // Both values are needed for every API call; without them the command stops before
                // any request is made.
                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();

                if (string.IsNullOrWhiteSpace(apiKey) || !schoolId.HasValue)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // The anonymous object's property names come from the form properties and become
                // the field names of the request.
                var studentData = new
                {
                    SchoolId = schoolId.Value,
                    YearId = AddYear.Id,
                    TermId = AddTerm.Id,
                    StreamId = AddStream.Id,
                    FirstName,
                    MiddleName,
                    OtherName,
                    LastName,
                    Gender,
                    BirthDate,
                    Age,
                    IdNumber,
                    PhoneOne,
                    PhoneTwo,
                    EmailAddress,
                    HomeAddress,
                    StudentImage
                };

                var result = await ApiDataSaveHelper.SaveAndSyncAsync(studentData, "students", apiKey, schoolId!.Value, _module);
                if (result.Success && result.DataJson != null)
                {
                    // The local Student table is updated before InitializeAsync rebuilds the
                    // lists, so the list can include the new record.
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Student>(result.DataJson);

                    // cleanup + refresh
                    IsFormVisible = false;
                    // Form fields reset only after a successful save; after a failure the user
                    // keeps their input.
                    FirstName = string.Empty;
                    MiddleName = string.Empty;
                    OtherName = string.Empty;
                    LastName = string.Empty;
                    Gender = string.Empty;
                    BirthDate = string.Empty;
                    Age = string.Empty;
                    IdNumber = string.Empty;
                    PhoneOne = string.Empty;
                    PhoneTwo = string.Empty;
                    EmailAddress = string.Empty;
                    HomeAddress = string.Empty;
                    StudentImage = null;
                    StudentImageButtonText = "Select Image";
                    StudentImageButtonColor = new SolidColorBrush(Colors.Gray);

                    // Resets all filters to their defaults and refills the list.
                    await InitializeAsync();

                    MessageBox.Show(result.Message ?? "Record saved successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message ?? "Failed to save record.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An unexpected error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                IsBusy = false;
                IsVisible = true;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Returns the matching loaded student with its edit flags switched on, or null when no
        /// list is loaded or no Id matches.
        /// </summary>
        private StudentModel GetStudentById(int studentId)
        {
            if (Students == null)
                return null;

            var student = Students.FirstOrDefault(student => student.Id == studentId);

            if (student is not null)
            {
                student.IsEditing = "Visible";
                student.IsFormOn = "Collapsed";
            }

            return student;
        }

        /// <summary>
        /// Archives one student on the server, using the row's own IsBusy and IsVisible flags as
        /// progress. After a successful archive, it syncs the record and related student tables,
        /// then reinitializes the page.
        /// </summary>
        [RelayCommand]
        public async Task ArchiveData(StudentModel student)
        {
            try
            {
                student.IsVisible = false;
                student.IsBusy = true;
                _isInitialized = false;

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var studentId = student.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || !schoolId.HasValue)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Only the table name goes in the body; the student Id is passed to the helper
                // separately.
                var archiveData = new { TableName = "Student" };

                var result = await ApiDataArchiveHelper.ArchiveAndSyncAsync(archiveData, "archive-data", "students", apiKey, schoolId.Value, studentId, _module);
                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Student>(result.DataJson);

                    // Related student tables are reloaded after the archive and before the list is
                    // rebuilt.
                    await RefetchData.ReloadTableAsync<StudentClass>("student-classes");
                    await RefetchData.ReloadTableAsync<StudentExam>("student-exams");
                    await RefetchData.ReloadTableAsync<StudentTransportation>("student-transportation");
                    await RefetchData.ReloadTableAsync<StudentTuition>("student-tuition");
                    await RefetchData.ReloadTableAsync<StudentYearLevel>("student-year-level");
                    await RefetchData.ReloadTableAsync<SchoolUI.Data.Entities.Attendance>("student-attendance");
                    await RefetchData.ReloadTableAsync<SchoolUI.Data.Entities.Guardian>("student-guardian");
                    await RefetchData.ReloadTableAsync<Graduate>("graduates");
                    await InitializeAsync();

                    MessageBox.Show(result.Message ?? "Record archived successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message ?? "Failed to archive record.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An unexpected error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                student.IsBusy = false;
                student.IsVisible = true;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Restores an archived student and syncs only the Student table before reinitializing;
        /// related tables are not reloaded here.
        /// </summary>
        [RelayCommand]
        public async Task UnarchiveData(StudentModel student)
        {
            try
            {
                student.IsVisible = false;
                student.IsBusy = true;
                _isInitialized = false;

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var studentId = student.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || !schoolId.HasValue)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                var dataToRecover = new { TableName = "Student" };

                var result = await ApiDataRecoveryHelper.UnarchiveAndSyncAsync(
                    dataToRecover,
                    "recover-data",
                    "students",
                    apiKey,
                    schoolId.Value,
                    studentId,
                    _module);

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Student>(result.DataJson);
                    await InitializeAsync();
                    MessageBox.Show(result.Message ?? "Record unarchived successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message ?? "Failed to unarchive record.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An unexpected error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                student.IsBusy = false;
                student.IsVisible = true;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Permanently deletes a student after a Yes/No confirmation. On success it syncs the
        /// Student table and the same related tables as ArchiveData, then reinitializes the page.
        /// </summary>
        [RelayCommand]
        public async Task DeleteData(StudentModel student)
        {
            try
            {
                student.IsVisible = false;
                student.IsBusy = true;
                _isInitialized = false;

                var result1 = MessageBox.Show("This action will permanently delete the record and any connected data. It's safer to archive if linked to other data.\n\nAre you sure you want to permanently delete this record?", "Warning!", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                // Any answer other than Yes returns through finally, which restores the row's
                // flags and the gate.
                if (result1 != MessageBoxResult.Yes)
                {
                    return;
                }

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var studentId = student.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || !schoolId.HasValue)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                var dataToDelete = new { TableName = "Student" };

                var result = await ApiDataDeletionHelper.DeleteAndSyncAsync(
                    dataToDelete,
                    "delete-data",
                    "students",
                    apiKey,
                    schoolId.Value,
                    studentId,
                    _module);

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Student>(result.DataJson);

                    // Related student tables are reloaded in the same order as in ArchiveData,
                    // after the Student sync and before InitializeAsync.
                    await RefetchData.ReloadTableAsync<StudentClass>("student-classes");
                    await RefetchData.ReloadTableAsync<StudentExam>("student-exams");
                    await RefetchData.ReloadTableAsync<StudentTransportation>("student-transportation");
                    await RefetchData.ReloadTableAsync<StudentTuition>("student-tuition");
                    await RefetchData.ReloadTableAsync<StudentYearLevel>("student-year-level");
                    await RefetchData.ReloadTableAsync<SchoolUI.Data.Entities.Attendance>("student-attendance");
                    await RefetchData.ReloadTableAsync<SchoolUI.Data.Entities.Guardian>("student-guardian");
                    await RefetchData.ReloadTableAsync<Graduate>("graduates");
                    await InitializeAsync();

                    MessageBox.Show(result.Message ?? "Record deleted successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message ?? "Failed to delete record.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An unexpected error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                student.IsBusy = false;
                student.IsVisible = true;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Stores the chosen student in AppContextStore and navigates the main window to the
        /// StudentDetails page. Null is ignored, and navigation happens only when the main window
        /// is a MainWindow.
        /// </summary>
        [RelayCommand]
        private void StudentDetailsAsync(StudentModel student)
        {
            if (student == null)
                return;

            // AppCache.IsInitialized is cleared before leaving this page.
            AppCache.IsInitialized = false;
            AppContextStore.SelectedStudent = student;
            if (Application.Current.MainWindow is MainWindow main)
            {
                main.NavigateTo<StudentDetails>();
            }
        }
    }
}
