/*
 * Loads the lookup lists and a student's grade and tuition records for the student detail page,
 * and runs the commands that add, update and archive a student's grade records. Lookup lists come
 * from AppCache. Each one gets a "Select" placeholder with Id -1 at its front, and that same
 * placeholder object is assigned to the matching selection properties. The grade commands send
 * data through API helpers, sync any returned JSON into the local database, then call
 * InitializeAsync for SelectedStudent. _isInitialized is cleared when a command starts and set
 * back to true only on its success path. Tuition filtering is debounced through the shared
 * _tutFilterCts field, so a newer call cancels an older one.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LiveChartsCore;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Painting;
using SchoolUI.Data.Entities;
using SchoolUI.Models;
using SchoolUI.Pages;
using SchoolUI.Utilities;
using SkiaSharp;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace SchoolUI.PageModels
{
    public partial class StudentDetailPageModel : ObservableObject
    {
        
        /// <summary>
        /// Builds five lookup lists in parallel on thread-pool tasks, then assigns them to the
        /// bound properties after the awaits. Stream models are built at the end, outside any task.
        /// Each task returns its placeholder together with the collection, so the selection
        /// properties hold the very instance that sits in the list.
        /// </summary>
        private async Task LoadCrucialAsync()
        {
            // Every call waits 1.5 seconds before any list is built, so the bound properties
            // change only after that delay.
            await Task.Delay(1500);

            // Run data preparation for each collection in parallel
            var gradesTask = Task.Run(async () =>
            {
                // This code runs on a background thread.

                // Prepare YearLevels
                var levels = AppCache.YearLevels
                    .Select(e => new YearLevelModel(e))
                    .ToList();

                // The Id of -1 is what later code uses to spot the placeholder: AllYearLevels
                // filters it out, and the validation in AddGradeData rejects any Id of zero or
                // less.
                var gradeLevel = new YearLevelModel(new YearLevel
                {
                    Id = -1, // -1 marks the "empty" placeholder entry
                    LevelName = "Select"
                });

                // Inserting at index 0 makes the placeholder the first entry shown.
                levels.Insert(0, gradeLevel); // Add the "select" option
                // The tuple carries the placeholder out of the task so the caller can select that
                // same instance.
                return (new ObservableCollection<YearLevelModel>(levels), gradeLevel);
            });

            // Same pattern as the year levels, applied to school years.
            var yearsTask = Task.Run(async () =>
            {
                var years = AppCache.Years
                    .Select(e => new SchoolYearModel(e))
                    .ToList();

                var yearLevel = new SchoolYearModel(new SchoolYear
                {
                    Id = -1, // -1 marks the "empty" placeholder entry
                    YearName = "Select"
                });
                
                years.Insert(0, yearLevel);
                return (new ObservableCollection<SchoolYearModel>(years), yearLevel);
            });

            // Same pattern, applied to terms; the placeholder's text goes in Summary.
            var termsTask = Task.Run(async () =>
            {
                var terms = AppCache.Terms
                    .Select(e => new SchoolTermModel(e))
                    .ToList();

                var termLevel = new SchoolTermModel(new SchoolTerm
                {
                    Id = -1, // -1 marks the "empty" placeholder entry
                    Summary = "Select"
                });
                
                terms.Insert(0, termLevel);
                return (new ObservableCollection<SchoolTermModel>(terms), termLevel);
            });

            // Prepare Parent for Student form
            var parentsTask = Task.Run(async () =>
            {
                var parents = AppCache.Parents
                    .Select(e => new ParentModel(e))
                    .ToList();

                var parent = new ParentModel(new Parent
                {
                    Id = -1, // -1 marks the "empty" placeholder entry
                    FirstName = "Select",
                    LastName = ""
                });

                parents.Insert(0, parent);
                return (new ObservableCollection<ParentModel>(parents), parent);
            });

            // Prepare Guardian Type for Student form
            var guardiansTypeTask = Task.Run(async () =>
            {
                var guardianTypes = AppCache.GuardianTypes
                    .Select(e => new GuardianTypeModel(e))
                    .ToList();

                var guardianType = new GuardianTypeModel(new GuardianType
                {
                    Id = -1, // -1 marks the "empty" placeholder entry
                    Name = "Select"
                });

                guardianTypes.Insert(0, guardianType);
                return (new ObservableCollection<GuardianTypeModel>(guardianTypes), guardianType);
            });

            // Await all tasks to complete in the background
            await Task.WhenAll(gradesTask, yearsTask, termsTask, parentsTask, guardiansTypeTask);

            // Retrieve results and update UI-bound properties on the main thread
            var (levels, gradeLevel) = await gradesTask;
            // YearLevels keeps the placeholder, while AllYearLevels is a separate copy without it.
            // For example, three cached levels give YearLevels four items and AllYearLevels three.
            YearLevels = levels;
            AllYearLevels = new ObservableCollection<YearLevelModel>(
                YearLevels.Where(x => x.Id != -1)
            );
            // The filter selection and the add-form selection both start on the same placeholder
            // instance.
            SelectedYearLevel = gradeLevel;
            SelectedAddFormLevel = gradeLevel;


            var (years, yearLevel) = await yearsTask;
            SchoolYears = years;
            // One year placeholder is shared by four selections, so all four year pickers reset to
            // "Select" together.
            SelectedYear = yearLevel;
            SelectedAddFormYear = yearLevel;
            SelectedTuitionAddFormYear = yearLevel;
            SelectedClassAddFormYear = yearLevel;

            var (terms, termLevel) = await termsTask;
            SchoolTerms = terms;
            // Like the years, the term placeholder resets four term pickers at once.
            SelectedTerm = termLevel;
            SelectedAddFormTerm = termLevel;
            SelectedTuitionAddFormTerm = termLevel;
            SelectedClassAddFormTerm = termLevel;

            var (parents, parent) = await parentsTask;
            Parents = parents;
            SelectedParent = parent;

            var (guardianTypes, guardianType) = await guardiansTypeTask;
            GuardianTypes = guardianTypes;
            SelectedGtype = guardianType;

            // Unlike the lists above, streams are prepared here after the other tasks finish, not
            // on a separate task.
            var stms = AppCache.Streams
                    .Select(x => new StreamModel(x))
                    .ToList();

            var stream_ = new StreamModel(new Streamm
            {
                Id = -1, // -1 marks the "empty" placeholder entry
                StreamName = "Select"
            });

            stms.Insert(0, stream_);

            // No stream selection is assigned here; only the list is replaced.
            Streams_ = new ObservableCollection<StreamModel>(stms);
            
        }


        /// <summary>
        /// Picks out the cached grade rows whose StudentId equals the student's Id and wraps each
        /// one in a model. The collection is replaced, not changed in place. A student with no rows
        /// gets an empty collection.
        /// </summary>
        private async Task GradesAsync(StudentModel student)
        {
            await Task.Delay(100);
            var grades = AppCache.StudentGrades
                .Where(g => g.StudentId == student.Id)
                    .Select(g => new StudentGradeModel(g)).ToList();

            StudentGrades = new ObservableCollection<StudentGradeModel>(grades);

        }

        /// <summary>
        /// Same approach as GradesAsync, applied to the cached tuition rows.
        /// </summary>
        private async Task TuitionsAsync(StudentModel student)
        {
            await Task.Delay(100);

            var tuitions = AppCache.StudentTuitions
                .Where(g => g.StudentId == student.Id)
                .Select(g => new StudentTuitionModel(g)).ToList();

            StudentTuitions = new ObservableCollection<StudentTuitionModel>(tuitions);
        }





        /// <summary>
        /// Resets the amount paid to 0 and sets the balance to the selected tuition's TotalAmount.
        /// For example, "1500" gives 1500. A null amount or one that int.TryParse rejects, such as
        /// "1500.50", gives a balance of 0.
        /// </summary>
        private void FilterTuitionsAmount()
        {
            TuitionAmountPaid = 0;
            _ = int.TryParse(SelectedTuitionAddForm?.TotalAmount, out int total);
            TuitionAmountBal = total;
        }

        /// <summary>
        /// Rebuilds the tuition picker from AppCache.Tuitions, filtered by the tuition form's year,
        /// term and grade. When calls come quickly, only the last one issued within 300 ms
        /// publishes a result.
        /// </summary>
        private async Task FilterTuitionsAsync()
        {
            // Cancelling the earlier source ends that run's pending delay or skips its later
            // checks, so its result is dropped.
            _tutFilterCts?.Cancel();
            _tutFilterCts = new CancellationTokenSource();
            var token = _tutFilterCts.Token;

            try
            {
                // If a newer call cancels this token, the delay throws OperationCanceledException,
                // which the catch below swallows.
                await Task.Delay(300, token); // debounce

                // Snapshot UI-bound values safely
                string? selectedYearName = SelectedTuitionAddFormYear?.Name?.Trim();
                // A null term means no term is selected, and the filter then ignores the term.
                int? selectedTermId = SelectedTuitionAddFormTerm?.Id;
                string? selectedStdGrade = SelectedTuitionAddFormGrade?.LevelName;

                var resultTuitions = AppCache.Tuitions;

                // Cancellation is checked again before filtering and before publishing, so a stale
                // run never overwrites a newer list.
                token.ThrowIfCancellationRequested();

                var filtered = resultTuitions.Where(b =>
                {
                    // The year matches by exact, case-sensitive name against the trimmed
                    // selection. An empty selection or the "Select" placeholder accepts every
                    // tuition.
                    bool yearMatch = string.IsNullOrEmpty(selectedYearName)
                        || selectedYearName == "Select"
                        || b.YearName == selectedYearName;

                    // The term matches by Id. A missing Id or the placeholder's -1 accepts every
                    // tuition.
                    bool termMatch = !selectedTermId.HasValue
                        || selectedTermId == -1
                        || b.AcademicTermId == selectedTermId;

                    // A null RelatedGrades becomes an empty string, so it only passes when no
                    // grade filter is active.
                    string getGrades = b.RelatedGrades?.ToLower() ?? string.Empty;

                    // The grade must equal one of the comma-separated RelatedGrades entries,
                    // ignoring case; for example "Grade 1" does not match a tuition listing "Grade 10".
                    bool gradeMatch = string.IsNullOrEmpty(selectedStdGrade)
                        || selectedStdGrade == "Select"
                        || getGrades.Split(',', StringSplitOptions.TrimEntries).Contains(selectedStdGrade.ToLower());

                    return yearMatch && termMatch && gradeMatch;
                })
                .Select(b => new TuitionModel(b))
                .ToList();


                token.ThrowIfCancellationRequested();

                // Each run creates a new placeholder and selects it, so any tuition chosen before
                // the refresh is cleared.
                var initialValue = new TuitionModel(new Tuition
                {
                    Id = -1,
                    TuitionDescription = "Select"
                });
                filtered.Insert(0, initialValue);

                Tuitions = new ObservableCollection<TuitionModel>(filtered);
                SelectedTuitionAddForm = initialValue;

            }
            catch (OperationCanceledException)
            {
                // swallow cancellation — we no longer apply this result
            }
        }



        /// <summary>
        /// Each toggle command flips a bool that the view binds for that form's visibility.
        /// </summary>
        [RelayCommand]
        private void ToggleGradeFormVisibility()
        {
            IsGradeFormVisible = !IsGradeFormVisible;
        }

        [RelayCommand]
        private void ToggleTuitionFormVisibility()
        {
            IsTuitionFormVisible = !IsTuitionFormVisible;
        }

        [RelayCommand]
        private void ToggleClassFormVisibility()
        {
            IsClassFormVisible = !IsClassFormVisible;
        }

        /// <summary>
        /// Opens the edit form on one grade row and closes it on every other row, or closes the row
        /// if it was already open. On opening, it prefills the edit fields from that row's own
        /// values.
        /// </summary>
        [RelayCommand]
        private async Task ToggleGradeEdit(StudentGradeModel studentGrade)
        {
            await Task.Delay(100);
            // With no grades loaded, nothing is toggled.
            if (StudentGrades == null) return;

            // The state is read before the loop because the loop sets every row, including this
            // one, to false.
            bool currentState = studentGrade.ShowEditGradeForm;

            foreach (var item in StudentGrades)
            {
                item.ShowEditGradeForm = false;
            }

            if (!currentState) 
            {
                var yearId = studentGrade.YearId;
                var levelId = studentGrade.LevelId;
                // FirstOrDefault leaves the edit field null when the Id is not in the current
                // list.
                studentGrade.EditYear = SchoolYears?.FirstOrDefault(y => y.Id == yearId);
                studentGrade.EditGradeLevel = YearLevels?.FirstOrDefault(v => v.Id == levelId);
                // Only a value of "yes", in any case, turns the checkbox on. Null or any other
                // text turns it off.
                studentGrade.IsEditCurrentGrade = studentGrade.IsCurrentGrade?.ToLower() == "yes";
            }

            studentGrade.ShowEditGradeForm = !currentState;
        }

        /// <summary>
        /// Saves a new grade record for SelectedStudent, syncs the returned data into the local
        /// database, reloads students and re-initialises the page.
        /// </summary>
        [RelayCommand]
        public async Task AddGradeData()
        {
            try
            {
                _isInitialized = false;
                IsVisible = false;
                IsBusy = true;

                // Null selections count as 0, so both null and the placeholder (-1) fail this
                // check. An early return still runs the finally block, but _isInitialized stays
                // false.
                if ((SelectedAddFormYear?.Id ?? 0) <= 0 ||
                    (SelectedAddFormLevel?.Id ?? 0) <= 0)
                {
                    MessageBox.Show("All fields are required and must be valid.",
                        "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // The API key and school Id are read on every call, just before sending.
                string? apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // StudentId is null when no student is selected; IsCurrentGradeString supplies the
                // current-grade flag.
                var fields = new
                {
                    school_id = schoolId!.Value,
                    StudentId = SelectedStudent?.Id,
                    LevelId = SelectedAddFormLevel?.Id,
                    YearId = SelectedAddFormYear?.Id,
                    IsCurrentGrade = IsCurrentGradeString
                };

                var result = await ApiDataSaveHelper.SaveAndSyncAsync(
                        fields,
                        "student-year-level",
                        apiKey,
                        schoolId!.Value,
                        _module
                    );

                // Local sync, form hiding and re-initialisation happen only when the save succeeds
                // and returns data. Otherwise the helper's message is shown as an error.
                if (result.Success && result.DataJson is not null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<StudentYearLevel>(result.DataJson);
                    IsAdditionsFormVisible = false;
                    IsGradeFormVisible = false;
                    // 🔄 Reload updated records from local DB
                    await RefetchData.ReloadTableAsync<Student>("students");

                    // 🎯 Now fetch student from updated cache
                    if (SelectedStudent != null)
                    {
                        await InitializeAsync(SelectedStudent, false);
                    }
                    // Reached only on the success path, so validation failures and errors leave
                    // _isInitialized false.
                    _isInitialized = true;

                    MessageBox.Show(result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                // Every exception ends in a message box; nothing is rethrown.
                MessageBox.Show("An unexpected error occurred: " + ex.Message,
                    "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // These run on every exit, including early returns, so the busy state is always
                // cleared and the add form always hidden.
                IsBusy = false;
                IsVisible = true;
                IsGradeFormVisible = false;
            }
        }

        /// <summary>
        /// Sends the edited year, level and current-grade flag for an existing grade record,
        /// identified by the row's Id. It then syncs the result and re-initialises the page. Busy
        /// and visibility flags are set on the row instead of the page.
        /// </summary>
        [RelayCommand]
        public async Task UpdateGradeData(StudentGradeModel studentGrade)
        {
            try
            {
                _isInitialized = false;
                studentGrade.IsVisible = false;
                studentGrade.IsBusy = true;

                if ((studentGrade.EditYear?.Id ?? 0) <= 0 || (studentGrade.EditGradeLevel?.Id ?? 0) <= 0)
                {
                    MessageBox.Show(
                        "All fields are required and must be valid.",
                        "Validation Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning
                    );
                    return;
                }

                string? apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();
                int id = studentGrade.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                var fields = new
                {
                    school_id = schoolId!.Value,
                    StudentId = SelectedStudent?.Id,
                    LevelId = studentGrade.EditGradeLevel?.Id,
                    YearId = studentGrade.EditYear?.Id,
                    IsCurrentGrade = studentGrade.IsEditCurrentGrade ? "Yes" : "No"
                };

                var result = await ApiDataUpdateHelper.UpdateAndSyncAsync(
                        fields,
                        "student-year-level",
                        apiKey,
                        schoolId!.Value,
                        id,
                        _module
                    );

                if (result.Success && result.DataJson is not null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<StudentYearLevel>(result.DataJson);  // 🔄 Reload updated records from local DB
                    await RefetchData.ReloadTableAsync<Student>("students");
                   
                    // 🎯 Now fetch student from updated cache
                    if (SelectedStudent == null)
                    {
                        // Without a selected student this leaves early: there is no re-initialise
                        // and no success message, and _isInitialized stays false.
                        return;
                    }
                    await InitializeAsync(SelectedStudent, false);
                    _isInitialized = true;
                    MessageBox.Show(result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An unexpected error occurred: " + ex.Message,
                    "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                studentGrade.IsBusy = false;
                studentGrade.IsVisible = true;
                studentGrade.ShowEditGradeForm = false;
                // Runs after every exit, successful or not, once the edit form is closed.
                PrefillEdit(studentGrade);
            }
        }

        /// <summary>
        /// Archives one grade record by its Id through the "archive-data" route, then syncs and
        /// re-initialises. It has no field validation and, unlike add and update, does not reload
        /// the students table.
        /// </summary>
        [RelayCommand]
        public async Task ArchiveGradeData(StudentGradeModel studentGrade)
        {
            try
            {
                _isInitialized = false;
                studentGrade.IsVisible = false;
                studentGrade.IsBusy = true;

                string? apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();
                int id = studentGrade.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // The only payload is an Environment value naming the record type.
                var fields = new { Environment = "StudentYearLevel" };

                var result = await ApiDataArchiveHelper.ArchiveAndSyncAsync(
                        fields,
                        "archive-data",
                        "student-year-level",
                        apiKey,
                        schoolId!.Value,
                        id,
                        _module
                    );

                if (result.Success && result.DataJson is not null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<StudentYearLevel>(result.DataJson);

                    if (SelectedStudent != null)
                    {
                        await InitializeAsync(SelectedStudent, false);
                    }
                    _isInitialized = true;
                    MessageBox.Show(result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An unexpected error occurred: " + ex.Message,
                    "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Only the busy and visibility flags are restored; the row's edit-form state is
                // left as it was.
                studentGrade.IsBusy = false;
                studentGrade.IsVisible = true;
            }
        }
    }
}
