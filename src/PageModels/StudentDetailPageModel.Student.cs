/*
 * Handles the student detail page's actions. Opening details copies the selected student's values
 * into its Edit* properties and resolves year, term and stream from cached lists. Archive,
 * unarchive and delete call an API helper, sync the returned JSON into the local database and
 * refresh through InitializeAsync. Each of them clears _isInitialized before the work and sets it
 * again in finally. Other commands switch the addition and update sub-forms, prefill guardian,
 * grade, tuition and class rows from lookup lists, and export an ID card element to a 300 DPI PNG.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SchoolUI.Data.Entities;
using SchoolUI.Models;
using SchoolUI.Utilities;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SchoolUI.PageModels
{
    public partial class StudentDetailPageModel : ObservableObject
    {
        /// <summary>
        /// The toolkit generates a Streams_ property from this field. ToggleStudentDetails resolves
        /// the student's stream from it by Id, so a null collection or a missing Id leaves
        /// EditStream null.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<StreamModel>? streams_;

        /// <summary>
        /// Only ever sets IsStudentDetailsVisible to true, never false, and resets every Edit*
        /// value from the stored fields each time it runs, so unsaved edits are discarded.
        /// </summary>
        [RelayCommand]
        private void ToggleStudentDetails()
        {
            var student = SelectedStudent;
            // With no selected student nothing is shown or hydrated.
            if (student is null) return;

            IsStudentDetailsVisible = true;

            var streamId = student.StreamId;

            // Hydrate editable navigation props from local cache
            student.EditYear = SchoolYears?.FirstOrDefault(y => y.Id == student.YearId);
            // Each lookup yields null when its list is null or has no matching Id, so the edit
            // pickers start empty rather than failing.
            student.EditTerm = SchoolTerms?.FirstOrDefault(t => t.Id == student.TermId);
            student.EditStream = Streams_?.FirstOrDefault(s => s.Id == streamId);

            // Hydrate editable fields
            student.EditFirstName = student.FirstName;
            student.EditMiddleName = student.MiddleName;
            student.EditLastName = student.LastName;
            student.EditOtherName = student.OtherName;
            student.EditGender = student.Gender;
            student.EditBirthDate = student.DateOfBirth;
            student.EditAge = student.Age;
            student.EditStatus = student.Status;
            student.EditIdNumber = student.IdNumber;
            student.EditPhoneOne = student.EmergencyPhoneNumberOne;
            student.EditPhoneTwo = student.EmergencyPhoneNumberTwo;
            student.EditEmailAddress = student.EmergencyEmailAddress;
            student.EditHomeAddress = student.HomeAddress;
            // The preview starts from the stored photo, and EditStudentImage is set to null so no
            // newly chosen image is held at the start of an edit.
            student.EditPreviewSource = student.Photo;
            student.EditStudentImage = null;
        }

        /// <summary>
        /// Runs synchronously despite the async signature, since nothing is awaited. It returns a
        /// new StudentModel wrapping the cached entity with that Id, or null when the cache has
        /// none, so each call yields a fresh instance.
        /// </summary>
        private async Task<StudentModel?> GetStudentByIdAsync(int studentId)
        {
            var student = AppCache.Students
                .FirstOrDefault(s => s.Id == studentId);

            return student is null
                ? null
                : new StudentModel(student);
        }

        /// <summary>
        /// Flow: hide and mark the card busy, check credentials, call the archive endpoint, sync
        /// returned rows locally, refresh the page, report the outcome. Every exit path, including
        /// early returns and exceptions, runs the finally block, which restores flags and reselects
        /// the student.
        /// </summary>
        [RelayCommand]
        public async Task ArchiveStudentData(StudentModel student)
        {
            try
            {
                student.IsVisible = false;
                student.IsBusy = true;

                // Held false for the whole operation and set back to true only in finally,
                // whatever the outcome.
                _isInitialized = false;

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolIdOpt = await UserDataHelper.GetSchoolIdAsync();
                var studentId = student.Id;

                // Returning here still runs finally, so the card reappears and the student is
                // reloaded even though no request was sent.
                if (string.IsNullOrWhiteSpace(apiKey) || !schoolIdOpt.HasValue)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                var result = await ApiDataArchiveHelper.ArchiveAndSyncAsync(new { Student = "Student" }, "archive-data", "students", apiKey,
                    (int)schoolIdOpt, studentId, _module);

                // A success without DataJson is treated as a failure and shows the failure
                // message, and no local sync happens.
                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Student>(result.DataJson);

                    // Refresh without the initial-load flag so the page reloads from the data just
                    // synced.
                    if (SelectedStudent != null)
                        await InitializeAsync(SelectedStudent, false);

                    // A message from the server takes priority over the built-in text.
                    MessageBox.Show(result.Message ?? "Record archived successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message ?? "Failed to archive record.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the helpers or the sync ends up here as a dialog instead of
                // propagating out of the command.
                MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                student.IsBusy = false;
                student.IsVisible = true;

                // Reinitialize the flag
                _isInitialized = true;
                // Reloaded from AppCache by Id rather than reusing the argument. If the cache no
                // longer holds that Id, SelectedStudent becomes null and the details panel is not
                // reopened.
                SelectedStudent = await GetStudentByIdAsync(student.Id);

                if (SelectedStudent != null)
                {
                    // ToggleStudentDetails already sets IsStudentDetailsVisible, and the next line
                    // sets it again.
                    ToggleStudentDetails();
                    IsStudentDetailsVisible = true;
                }
            }
        }

        /// <summary>
        /// Same sequence as ArchiveStudentData but against the recover-data endpoint. It has the
        /// same early-return behaviour and the same reload in finally.
        /// </summary>
        [RelayCommand]
        public async Task UnarchiveStudentData(StudentModel student)
        {
            try
            {
                student.IsVisible = false;
                student.IsBusy = true;

                _isInitialized = false;

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolIdOpt = await UserDataHelper.GetSchoolIdAsync();
                var studentId = student.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || !schoolIdOpt.HasValue)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Uses the same payload shape, module and school Id cast as archiving. Only the
                // helper and the endpoint name differ.
                var result = await ApiDataRecoveryHelper.UnarchiveAndSyncAsync(new { Student = "Student" }, "recover-data", "students", apiKey,
                    (int)schoolIdOpt, studentId, _module);

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Student>(result.DataJson);

                    if (SelectedStudent != null)
                        await InitializeAsync(SelectedStudent, false);

                    MessageBox.Show(result.Message ?? "Record unarchived successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message ?? "Failed to unarchive record.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                student.IsBusy = false;
                student.IsVisible = true;

                // Reinitialize the flag
                _isInitialized = true;
                // As with archiving, the detail view reopens only if the student is still found in
                // AppCache.
                SelectedStudent = await GetStudentByIdAsync(student.Id);

                if (SelectedStudent != null)
                {
                    ToggleStudentDetails();
                    IsStudentDetailsVisible = true;
                }
            }
        }

        /// <summary>
        /// Unlike archive and unarchive, this toggles the page-level IsVisible and IsBusy rather
        /// than the student's own flags. It asks for confirmation before any request is made.
        /// </summary>
        [RelayCommand]
        public async Task DeleteStudentData(StudentModel student)
        {
            try
            {
                IsVisible = false;
                IsBusy = true;

                _isInitialized = false;

                // The confirmation appears after the page is already hidden and marked busy. Those
                // flags are restored in finally whichever button is chosen.
                var confirm = MessageBox.Show(
                    "This action will permanently delete the record and any connected data. " +
                    "It's safer to archive if linked to other data.\n\n" +
                    "Are you sure you want to permanently delete this record?",
                    "Warning!",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Warning
                );

                // Any answer other than Yes, including closing the dialog, returns here and still
                // passes through finally.
                if (confirm != MessageBoxResult.Yes)
                    return;

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolIdOpt = await UserDataHelper.GetSchoolIdAsync();
                var studentId = student.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || !schoolIdOpt.HasValue)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                var result = await ApiDataDeletionHelper.DeleteAndSyncAsync(new { Student = "Student" }, "delete-data", "students", apiKey,
                    (int)schoolIdOpt, studentId, _module);

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Student>(result.DataJson);

                    if (SelectedStudent != null)
                        await InitializeAsync(SelectedStudent, false);

                    MessageBox.Show(result.Message ?? "Record deleted successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message ?? "Failed to delete record.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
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

                // Reinitialize the flag
                _isInitialized = true;
                // The selection is cleared on every exit, including a cancelled confirmation or a
                // failed delete, so the detail view is left empty.
                SelectedStudent = null;
            }
        }

        /// <summary>
        /// Shows exactly one addition sub-form, chosen by a key that matches case-sensitively.
        /// "addGuardian" differs in case from the other keys.
        /// </summary>
        [RelayCommand]
        private void AdditionForm(string type)
        {
            // Reset visibility first
            IsGradeFormVisible = false;
            IsTuitionFormVisible = false;
            IsClassFormVisible = false;
            IsGuardianFormVisible = false;

            // Example: "addtuition" leaves only IsTuitionFormVisible true and then opens the
            // container. "AddTuition" falls to the default branch.
            switch (type)
            {
                case "addgrade":
                    IsGradeFormVisible = true;
                    break;

                case "addtuition":
                    IsTuitionFormVisible = true;
                    break;

                case "addclass":
                    IsClassFormVisible = true;
                    break;
                
                case "addGuardian":
                    IsGuardianFormVisible = true;
                    break;

                default:
                    MessageBox.Show(
                        "Something went wrong.",
                        "Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning
                    );
                    // On an unknown key all four sub-forms stay hidden and the container's
                    // visibility is left as it was.
                    return;
            }
            IsAdditionsFormVisible = true;
        }

        /// <summary>
        /// Hides the container and all four addition sub-forms, leaving no stale sub-form visible
        /// for the next open.
        /// </summary>
        [RelayCommand]
        private void CloseAdditions()
        {
            IsAdditionsFormVisible = false;
            IsGradeFormVisible = false;
            IsTuitionFormVisible = false;
            IsClassFormVisible = false;
            IsGuardianFormVisible = false;
        }

        /// <summary>
        /// Copies a row's stored values into its Edit* properties, resolving Ids against the page's
        /// lookup lists. A null argument is ignored, and an unknown type shows a warning.
        /// </summary>
        [RelayCommand]
        private async Task PrefillEdit(object data)
        {
            if (data == null)
                return;

            switch (data)
            {
                case GuardianModel guardian:
                    var guardian_identity = guardian.ParentId;
                    guardian.EditParent = Parents?
                        .FirstOrDefault(y => y.Id == guardian_identity!);

                    var guardian_tp = guardian.RelationshipId;
                    guardian.EditGtype = GuardianTypes?
                        .FirstOrDefault(y => y.Id == guardian_tp!);

                    // The match is exact and case-sensitive, so a status like "active" prefills as
                    // false.
                    guardian.EditStatus = guardian.GStatus == "Active";
                    break;

                case StudentGradeModel grade:
                    var yearId = grade.YearId;
                    var levelId = grade.LevelId;

                    grade.EditYear = SchoolYears?
                        .FirstOrDefault(y => y.Id == yearId);

                    grade.EditGradeLevel = YearLevels?
                        .FirstOrDefault(l => l.Id == levelId);

                    // Only the exact string "Yes" prefills the current-grade checkbox as true.
                    grade.IsEditCurrentGrade = grade.IsCurrentGrade == "Yes";
                    break;

                case StudentTuitionModel tuition:
                    var tuitionId = tuition.TuitionId;

                    tuition.EditTuition = Tuitions?
                        .FirstOrDefault(t => t.Id == tuitionId);

                    // The amounts are stored as strings. They are parsed as decimal and then cast
                    // to int, which truncates toward zero, so "1500.75" becomes 1500. A string
                    // that fails to parse leaves the previous edit value in place.
                    if (decimal.TryParse(tuition.AmountPaid, out var amountPaid))
                        tuition.EditTuitionAmountPaid = (int)amountPaid;

                    if (decimal.TryParse(tuition.AmountBalance, out var amountBal))
                        tuition.EditTuitionAmountBal = (int)amountBal;
                    break;

                case StudentClassModel classs:
                    var yaId = classs.YearId;
                    var tamId = classs.TermId;
                    var s_class = classs.ClassId;

                    classs.EditYear = SchoolYears?
                        .FirstOrDefault(y => y.Id == yaId);

                    classs.EditTerm = SchoolTerms?
                        .FirstOrDefault(t => t.Id == tamId);

                    // This picks the student's grade record for the class's year, and the next
                    // lookup matches ClassId against SchoolClasses.
                    classs.EditLevel = StudentGrades?
                        .FirstOrDefault(l => l.YearId == yaId);

                    // The level is assigned before FilterSchoolClassesAsync is awaited, and
                    // EditClass is looked up only after that await. The class is therefore
                    // searched in SchoolClasses as it stands after filtering.
                    SelectedAddClassFormLevel = classs.EditLevel;

                    await FilterSchoolClassesAsync();

                    classs.EditClass = SchoolClasses?
                        .FirstOrDefault(c => c.Id == s_class);

                    // This check ignores case, so "yes" and "YES" both mark the class as dropped.
                    // A null IsDropped gives false.
                    classs.EditIsDropped = classs.IsDropped?.Equals("Yes", StringComparison.OrdinalIgnoreCase) == true;
                    break;

                default:
                    MessageBox.Show("Unsupported type passed to PrefillEdit.", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    break;
            }
        }

        /// <summary>
        /// Hides every update sub-form first. It then stores the row in its matching Selected*
        /// property, prefills it and shows only that sub-form. Any other type shows a warning and
        /// leaves IsUpdatesFormVisible unchanged.
        /// </summary>
        [RelayCommand]
        private void UpdatesForm(object item)
        {
            IsGradeUpdateFormVisible = false;
            IsTuitionUpdateFormVisible = false;
            IsClassUpdateFormVisible = false;
            IsGuardianUpdateFormVisible = false;

            switch (item)
            {
                case StudentGradeModel studentGrade:
                    SelectedDetailGrade = studentGrade;
                    PrefillEdit(SelectedDetailGrade);
                    IsGradeUpdateFormVisible = true;
                    break;

                case StudentTuitionModel studentTuition:
                    SelectedDetailTuition = studentTuition;
                    PrefillEdit(SelectedDetailTuition);
                    IsTuitionUpdateFormVisible = true;
                    break;    

                case StudentClassModel studentClass:
                    SelectedDetailClass = studentClass;
                    PrefillEdit(SelectedDetailClass);
                    IsClassUpdateFormVisible = true;
                    break;

                case GuardianModel studentGuardian:
                    SelectedDetailGuardian = studentGuardian;
                    PrefillEdit(SelectedDetailGuardian);
                    IsGuardianUpdateFormVisible = true;
                    break;

                default:
                    MessageBox.Show(
                        "Something went wrong.",
                        "Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning
                    );
                    return;
            }
            IsUpdatesFormVisible = true;
        }

        /// <summary>
        /// Hides the container and all four update sub-forms together.
        /// </summary>
        [RelayCommand]
        private void CloseUpdates()
        {
            IsUpdatesFormVisible = false;
            IsGradeUpdateFormVisible = false;
            IsTuitionUpdateFormVisible = false;
            IsClassUpdateFormVisible = false;
            IsGuardianUpdateFormVisible = false;
        }

        /// <summary>
        /// Exports the given element as a PNG in a folder under the user's Documents. It does not
        /// send anything to a printer.
        /// </summary>
        [RelayCommand]
        public void PrintStudentId(UIElement element)
        {
            if (element == null)
            {
                MessageBox.Show("ID card visual is missing.");
                return;
            }

            // Ensure ID card is rendered
            element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            element.Arrange(new Rect(element.DesiredSize));
            element.UpdateLayout();

            // Automatically save PNG to MyDocuments\Generated_Student_IDs\
            try
            {
                string folder = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                    "Generated_Student_IDs"
                );
                // Creates the folder if it is missing and does nothing if it already exists.
                Directory.CreateDirectory(folder);

                // The timestamp has second resolution. Two exports within the same second get the
                // same name, and FileMode.Create overwrites the earlier file.
                string filename = $"Student_ID_{DateTime.Now:yyyyMMdd_HHmmss}.png";
                string filePath = Path.Combine(folder, filename);

                SaveVisualToPng(element, filePath);

                MessageBox.Show($"ID card exported successfully:\n{filePath}");
            }
            catch (Exception ex)
            {
                // Catches errors from both rendering and file writing, such as a folder that is
                // not writable.
                MessageBox.Show("Error printing ID:\n" + ex.Message);
            }
        }

        /// <summary>
        /// Renders the visual into a bitmap scaled from WPF's 96 DPI units to 300 DPI and writes it
        /// as a single PNG frame to the given path.
        /// </summary>
        private void SaveVisualToPng(UIElement visual, string path)
        {
            // logical size
            double width = visual.RenderSize.Width;
            double height = visual.RenderSize.Height;

            // ★ render at 300 DPI (best quality for printing)
            const double dpi = 300.0;

            // The pixel size is the logical size times 300/96, truncated. For example, 340 by 214
            // units gives 1062 by 668 pixels. The bitmap uses premultiplied-alpha BGRA.
            var rtb = new RenderTargetBitmap(
                (int)(width * dpi / 96.0),
                (int)(height * dpi / 96.0),
                dpi,
                dpi,
                System.Windows.Media.PixelFormats.Pbgra32
            );

            rtb.Render(visual);

            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(rtb));

            // FileMode.Create replaces any existing file at the path. The using declaration closes
            // the stream when the method returns.
            using var fs = new FileStream(path, FileMode.Create);
            encoder.Save(fs);
        }
    }
}
