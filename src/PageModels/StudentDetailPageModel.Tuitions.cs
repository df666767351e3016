/*
 * Runs the student detail page's commands for a student's grade-level records, tuition payments
 * and class placements, and builds the class lists used by the class forms. Each changing command
 * follows one path: clear _isInitialized, hide the affected row or page and mark it busy, read the
 * API key and school id from UserDataHelper, and call an Api*Helper with an action and a resource
 * name. On success it writes the returned JSON into the local database through LocalDbSyncHelper,
 * reloads the page with InitializeAsync for SelectedStudent, sets _isInitialized back to true and
 * shows the server message; a finally block restores the busy and visible flags. The toggle
 * commands close every edit form in their list before opening one, so at most one is open at a
 * time, and they prefill it from the lookup collections. The class filters query AppCache inside
 * Task.Run and offer a "Select" placeholder with Id -1.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.EntityFrameworkCore;
using SchoolUI.Data.Entities;
using SchoolUI.Models;
using SchoolUI.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace SchoolUI.PageModels
{
    public partial class StudentDetailPageModel : ObservableObject
    {
        /// <summary>
        /// Recovers an archived grade-level record by sending "recover-data" for the
        /// "student-year-level" resource, then stores the returned JSON as StudentYearLevel rows.
        /// It works on the single grade row passed from the view, so only that row shows the busy
        /// state.
        /// </summary>
        [RelayCommand]
        public async Task UnarchiveGradeData(StudentGradeModel studentGrade)
        {
            try
            {
                // Held false while the command runs and set back to true only on the success path
                // below, after the page has been reloaded.
                _isInitialized = false;
                // The row is hidden and marked busy together; the finally block undoes both
                // whatever path the method takes.
                studentGrade.IsVisible = false;
                studentGrade.IsBusy = true;

                // COllect credentials
                string apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();
                // The grade row's Id is the server record that gets recovered.
                var recordId = studentGrade.Id;

                // Validate credentials
                if (string.IsNullOrWhiteSpace(apiKey) || !schoolId.HasValue)
                {
                    // Returning from inside the try still runs the finally block, so the row is
                    // shown again and is no longer busy.
                    MessageBox.Show(
                            "API key or School ID is missing.",
                            "Error",
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    return;
                }

                // Fields to hide in API response
                var excludeFields = new List<string> { "StudentYearLevel" };

                // Retrieve response
                var result = await ApiDataRecoveryHelper.UnarchiveAndSyncAsync(excludeFields, "recover-data", "student-year-level", apiKey, schoolId.Value, recordId, _module);

                // Handle the response result
                if (result.Success && result.DataJson != null)
                {
                    // The entity type matches the "student-year-level" resource, and DataJson is
                    // known to be non-null on this branch.
                    await LocalDbSyncHelper.SyncToLocalDbAsync<StudentYearLevel>(result.DataJson);

                    // Refresh and reload data if student deatils are loaded
                    if (SelectedStudent != null)
                    {
                        var student = SelectedStudent;
                        // Reloads the page for the same student so the recovered grade shows up in
                        // its lists; every reload in this file passes false as the second
                        // argument.
                        await this.InitializeAsync(student, false);
                    }

                    // Reinitialize last record navigation
                    _isInitialized = true;

                    // The server's message is shown on both branches, so the text the user sees
                    // comes from the helper's result, not from this method.
                    MessageBox.Show(result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                // Failures in the credential lookup, the API call, the local sync or the reload
                // all end here, and only the exception message is shown.
                MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                studentGrade.IsBusy = false;
                studentGrade.IsVisible = true;
            }
        }


        /// <summary>
        /// Permanently deletes a grade-level record through "delete-data" for "student-year-level",
        /// after asking the user to confirm. Apart from the confirmation step it follows the same
        /// path as the recover command above.
        /// </summary>
        [RelayCommand]
        public async Task DeleteGradeData(StudentGradeModel studentGrade)
        {

            try
            {
                _isInitialized = false;
                studentGrade.IsVisible = false;
                studentGrade.IsBusy = true;

                // The dialog opens after the row has already been hidden and marked busy, so the
                // row stays hidden while the user decides.
                var run = MessageBox.Show("This action will permanently delete the record and " +
                   "any records connected to it so as to safeguard the integrity of the database.\n\n" +
                   "It's safer to archive the record if it's linked to other data you may still need.\n\n" +
                   "Are you sure you want to permanently delete this record?", "Warning!", MessageBoxButton.YesNo, MessageBoxImage.Warning);

                // Any answer but Yes leaves the method here; the finally block restores the row,
                // and no server call is made.
                if (run != MessageBoxResult.Yes) return;

                // Collect credentials
                string apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();
                var recordId = studentGrade.Id;

                // Validate credentials
                if (string.IsNullOrWhiteSpace(apiKey) || !schoolId.HasValue)
                {
                    MessageBox.Show(
                            "API key or School ID is missing.",
                            "Error",
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    return;
                }

                // Fields to hide in API response
                var excludeFields = new List<string> { "StudentYearLevel" };

                // Retrieve response
                var result = await ApiDataDeletionHelper.DeleteAndSyncAsync(excludeFields, "delete-data", "student-year-level", apiKey, schoolId.Value, recordId, _module);

                // Handle the response result
                if (result.Success && result.DataJson != null)
                {
                    // The delete response is synced through the same StudentYearLevel path as the
                    // recover response.
                    await LocalDbSyncHelper.SyncToLocalDbAsync<StudentYearLevel>(result.DataJson);

                    // Refresh and reload data if student deatils are loaded
                    if (SelectedStudent != null)
                    {
                        // The page is reloaded only when a student is selected; without one, the
                        // sync above is the only local change.
                        await this.InitializeAsync(SelectedStudent, false);
                    }

                    // Reinitialize last record navigation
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
                MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                studentGrade.IsBusy = false;
                studentGrade.IsVisible = true;
            }
        }


        /// <summary>
        /// Saves a new tuition payment for the selected student from the page-level form fields.
        /// Because the form belongs to the page and not to a row, the busy and visible flags used
        /// here are the page's own.
        /// </summary>
        [RelayCommand]
        public async Task AddStudentTuitionData()
        {
            try
            {
                _isInitialized = false;
                IsVisible = false;
                IsBusy = true;

                // The amount paid must be positive, the balance may be zero but not negative, and
                // a tuition with a positive Id must be chosen. A null selection makes ?.Id > 0
                // false, so the negation fails validation. Example: paid 500, balance 0, tuition
                // Id 3 passes; paid 0, or a placeholder tuition with Id -1, is rejected.
                if (TuitionAmountPaid <= 0 || TuitionAmountBal < 0 || !(SelectedTuitionAddForm?.Id > 0))
                {
                    MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    // These flags are reset right away; the finally block resets them again and
                    // also closes the tuition form.
                    IsBusy = false;
                    IsVisible = true;
                    return;
                }

                //Collect credentials
                string apiKey = await UserDataHelper.GetApiKeyAsync();
                // The school id is both a field of the payload and a separate argument to the save
                // helper.
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();

                // Validate credentials
                if (string.IsNullOrWhiteSpace(apiKey) || !schoolId.HasValue)
                {
                    MessageBox.Show(
                            "API key or School ID is missing.",
                            "Error",
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    return;
                }

                // Receive payload
                var data = new
                {
                    SchoolId = schoolId.Value,
                    StudentId = SelectedStudent?.Id,
                    TuitionId = SelectedTuitionAddForm?.Id,
                    AmountPaid = TuitionAmountPaid,
                    AmountBalance = TuitionAmountBal
                };

                // Send to API server to save and return JSON
                var result = await ApiDataSaveHelper.SaveAndSyncAsync(data, "student-tuition", apiKey, schoolId.Value, _module);

                // Handle the response result
                if (result.Success && result.DataJson != null)
                {
                    // The saved payment returned by the server is stored locally as a
                    // StudentTuition entity.
                    await LocalDbSyncHelper.SyncToLocalDbAsync<SchoolUI.Data.Entities.StudentTuition>(result.DataJson);

                    // Both forms close only after a successful save; the tuition form is also
                    // closed in finally, but the additions form stays open after a failure.
                    IsAdditionsFormVisible = false;
                    IsTuitionFormVisible = false;

                    // After a tuition change the Parent and Student tables are reloaded from their
                    // endpoints. The add, update and delete tuition commands do this; archive and
                    // unarchive do not.
                    await RefetchData.ReloadTableAsync<Parent>("school-parents");
                    await RefetchData.ReloadTableAsync<Student>("students");

                    // Refresh data if student deatils are loaded
                    if (SelectedStudent != null)
                        await this.InitializeAsync(SelectedStudent, false);

                    // Reinitialize last record navigation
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
                MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                IsBusy = false;
                IsVisible = true;
                // The tuition form closes on every outcome, including a validation failure, a
                // missing credential and an exception.
                IsTuitionFormVisible = false;
            }
        }


        /// <summary>
        /// Opens the edit form on one tuition row and closes it on every other row, or closes the
        /// row's form if it was already open. A newly opened form is filled from the row's current
        /// values.
        /// </summary>
        [RelayCommand]
        private async Task ToggleTuitionEdit(StudentTuitionModel studentTuition)
        {
            // Delay to allow previous busy state to settle
            await Task.Delay(100);

            // With no tuition list loaded nothing changes, not even the clicked row's form.
            if (StudentTuitions == null) return;

            // Capture current editing state and expected editing state for the selected tuition
            bool wasEditing = studentTuition.ShowEditTuitionForm;

            // Hide all tuition editing forms to ensure only one at a time
            foreach (var tuition in StudentTuitions)
                tuition.ShowEditTuitionForm = false;

            // If we were not editing before, prefill the selected tuition's editable fields
            if (!wasEditing)
            {

                // The row's amounts are strings. They are parsed as decimals in the current
                // culture and cast to int, which drops the fraction, so "1250.75" becomes 1250. If
                // parsing fails, the edit field keeps whatever value it held before.
                var tuitionId = studentTuition.TuitionId;

                // The result is null when Tuitions is null or has no tuition with this Id; a null
                // EditTuition then fails the check in UpdateStudentTuitionData.
                studentTuition.EditTuition = Tuitions?.FirstOrDefault(t => t.Id == tuitionId);

                //Amount Paid
                if (decimal.TryParse(studentTuition.AmountPaid, out decimal paidTotalDecimal))
                    studentTuition.EditTuitionAmountPaid = (int)paidTotalDecimal;

                //Amount Balance
                if (decimal.TryParse(studentTuition.AmountBalance, out decimal balanceTotalDecimal))
                    studentTuition.EditTuitionAmountBal = (int)balanceTotalDecimal;
            }

            // toggling tuition editing form
            studentTuition.ShowEditTuitionForm = !wasEditing;
        }


        /// <summary>
        /// Sends a tuition row's edited values to the server as an update of that row's record. On
        /// every outcome it closes the row's edit form and passes the row to PrefillEdit.
        /// </summary>
        [RelayCommand]
        public async Task UpdateStudentTuitionData(StudentTuitionModel studentTuition)
        {
            try
            {
                _isInitialized = false;

                studentTuition.IsVisible = false;
                studentTuition.IsBusy = true;

                // Only the chosen tuition is checked here; unlike the add command, the edited
                // amounts are not range-checked before they are sent.
                if (!(studentTuition.EditTuition?.Id > 0))
                {
                    MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                //Collect credentials
                string apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();
                // The row Id picks the record to update, while TuitionId in the payload carries
                // the tuition chosen in the edit form.
                var recordId = studentTuition.Id;

                // Validate credentials
                if (string.IsNullOrWhiteSpace(apiKey) || !schoolId.HasValue)
                {
                    MessageBox.Show(
                            "API key or School ID is missing.",
                            "Error",
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    return;
                }

                // Receive payload
                var data = new
                {
                    SchoolId = schoolId.Value,
                    StudentId = SelectedStudent?.Id,
                    TuitionId = studentTuition.EditTuition.Id,
                    AmountPaid = studentTuition.EditTuitionAmountPaid,
                    AmountBalance = studentTuition.EditTuitionAmountBal
                };

                // Send to API server to update and return JSON
                var result = await ApiDataUpdateHelper.UpdateAndSyncAsync(data, "student-tuition", apiKey, schoolId.Value, recordId, _module);

                // Handle the response result
                if (result.Success && result.DataJson != null)
                {
                    // The updated record is stored locally before the Parent and Student tables
                    // are reloaded and the page is refreshed.
                    await LocalDbSyncHelper.SyncToLocalDbAsync<StudentTuition>(result.DataJson);

                    await RefetchData.ReloadTableAsync<Parent>("school-parents");
                    await RefetchData.ReloadTableAsync<Student>("students");

                    // Refresh data if student deatils are loaded
                    if (SelectedStudent != null)
                        await this.InitializeAsync(SelectedStudent, false);

                    // Reinitialize last record navigation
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
                MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                studentTuition.IsBusy = false;
                studentTuition.IsVisible = true;

                // The edit form closes even after a failed update or a validation failure, so any
                // changes not sent are no longer visible in the form.
                studentTuition.ShowEditTuitionForm = false;

                // Runs on every outcome, after the form is closed and the row's busy state is
                // cleared.
                this.PrefillEdit(studentTuition);
            }
        }


        // Archive tuition data
        [RelayCommand]
        public async Task ArchiveStudentTuitionData(StudentTuitionModel studentTuition)
        {

            // Archives a tuition record through "archive-data" for "student-tuition", with no
            // confirmation step.
            try
            {
                _isInitialized = false;
                studentTuition.IsVisible = false;
                studentTuition.IsBusy = true;

                // Collect credentials
                string apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();
                var recordId = studentTuition.Id;

                // Validate credentials
                if (string.IsNullOrWhiteSpace(apiKey) || !schoolId.HasValue)
                {
                    MessageBox.Show(
                            "API key or School ID is missing.",
                            "Error",
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    return;
                }

                // Fields to hide in API response
                var excludeFields = new List<string> { "StudentTuition" };

                // Retrieve response
                var result = await ApiDataArchiveHelper.ArchiveAndSyncAsync(excludeFields, "archive-data", "student-tuition", apiKey, schoolId.Value, recordId, _module);

                // Handle the response result
                if (result.Success && result.DataJson != null)
                {
                    // Only the local tuition table is synced; this command does not reload the
                    // Parent and Student tables.
                    await LocalDbSyncHelper.SyncToLocalDbAsync<SchoolUI.Data.Entities.StudentTuition>(result.DataJson);

                    // Refresh and reload data if student deatils are loaded
                    if (SelectedStudent != null)
                    {
                        await this.InitializeAsync(SelectedStudent, false);
                    }

                    // Reinitialize last record navigation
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
                MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                studentTuition.IsBusy = false;
                studentTuition.IsVisible = true;
            }
        }

        // Unarchive tuition data
        [RelayCommand]
        public async Task UnarchiveStudentTuitionData(StudentTuitionModel studentTuition)
        {
            // Reverses an archive with "recover-data" on "student-tuition", taking the same steps
            // as the archive command.
            try
            {
                _isInitialized = false;
                studentTuition.IsVisible = false;
                studentTuition.IsBusy = true;

                // Collect credentials
                string apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();
                var recordId = studentTuition.Id;

                // Validate credentials
                if (string.IsNullOrWhiteSpace(apiKey) || !schoolId.HasValue)
                {
                    MessageBox.Show(
                            "API key or School ID is missing.",
                            "Error",
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    return;
                }

                // Fields to hide in API response
                var excludeFields = new List<string> { "StudentTuition" };

                // Retrieve response
                var result = await ApiDataRecoveryHelper.UnarchiveAndSyncAsync(excludeFields, "recover-data", "student-tuition", apiKey, schoolId.Value, recordId, _module);

                // Handle the response result
                if (result.Success && result.DataJson != null)
                {
                    // As with archiving, only the tuition table is synced before the page reloads.
                    await LocalDbSyncHelper.SyncToLocalDbAsync<SchoolUI.Data.Entities.StudentTuition>(result.DataJson);

                    // Refresh and reload data if student deatils are loaded
                    if (SelectedStudent != null)
                    {
                        await this.InitializeAsync(SelectedStudent, false);
                    }

                    // Reinitialize last record navigation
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
                MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                studentTuition.IsBusy = false;
                studentTuition.IsVisible = true;
            }
        }


        // Delete tuition data
        [RelayCommand]
        public async Task DeleteStudentTuitionData(StudentTuitionModel studentTuition)
        {
            // Permanently deletes a tuition record after the user confirms it, then reloads the
            // tables linked to tuition.
            try
            {
                _isInitialized = false;
                studentTuition.IsVisible = false;
                studentTuition.IsBusy = true;

                // The same warning as the grade delete, shown while this row is already hidden and
                // busy.
                var run = MessageBox.Show("This action will permanently delete the record and " +
                    "any records connected to it so as to safeguard the integrity of the database.\n\n" +
                    "It's safer to archive the record if it's linked to other data you may still need.\n\n" +
                    "Are you sure you want to permanently delete this record?", "Warning!", MessageBoxButton.YesNo, MessageBoxImage.Warning);

                // Declining returns before any credentials are read; the finally block shows the
                // row again.
                if (run != MessageBoxResult.Yes) return;

                // Collect credentials
                string apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();
                var recordId = studentTuition.Id;

                // Validate credentials
                if (string.IsNullOrWhiteSpace(apiKey) || !schoolId.HasValue)
                {
                    MessageBox.Show(
                            "API key or School ID is missing.",
                            "Error",
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    return;
                }

                // Fields to hide in API response
                var excludeFields = new List<string> { "StudentTuition" };

                // Retrieve response
                var result = await ApiDataDeletionHelper.DeleteAndSyncAsync(excludeFields, "delete-data", "student-tuition", apiKey, schoolId.Value, recordId, _module);

                // Handle the response result
                if (result.Success && result.DataJson != null)
                {
                    // The delete response is synced into the tuition table, and then the Parent
                    // and Student tables are reloaded, as after an add or update.
                    await LocalDbSyncHelper.SyncToLocalDbAsync<StudentTuition>(result.DataJson);

                    await RefetchData.ReloadTableAsync<Parent>("school-parents");
                    await RefetchData.ReloadTableAsync<Student>("students");

                    // Refresh and reload data if student deatils are loaded
                    if (SelectedStudent != null)
                    {
                        await this.InitializeAsync(SelectedStudent, false);
                    }

                    // Reinitialize last record navigation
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
                MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                studentTuition.IsBusy = false;
                studentTuition.IsVisible = true;
            }
        }


        /// <summary>
        /// Rebuilds SchoolClasses for the add-class form from the level chosen in
        /// SelectedAddClassFormLevel. If the level is empty or "Select", every cached class is
        /// kept. Otherwise the match is an exact, case-sensitive comparison of trimmed names, so
        /// the level " Grade 2 " matches a class whose GradeName is "Grade 2 ".
        /// </summary>
        private async Task FilterSchoolClassesAsync()
        {
            // The filtering runs in Task.Run, and the two properties are assigned only after the
            // await, outside the background work.
            var (filteredClasses, emptyItem) = await Task.Run(async () =>
            {
                // The selected level is read inside the background lambda, so its value at that
                // moment decides the filter.
                var selectedStdGrade = this.SelectedAddClassFormLevel?.LevelName?.Trim();

                var matchingClasses = AppCache.Classes
                .Where(b =>
                    (string.IsNullOrEmpty(selectedStdGrade) || selectedStdGrade == "Select") ? true :
                    b.GradeName?.Trim() == selectedStdGrade)
                .Select(e => new SchoolClassModel(e))
                .ToList();

                // Insert dummy item at the beginning
                var dummyClass = new SchoolClassModel(new SchoolUI.Data.Entities.Class { Id = -1, ClassName = "Select" });
                // The placeholder sits at index 0. Its Id of -1 fails the Id > 0 check in
                // AddStudentClassData, so a class must actually be chosen.
                matchingClasses.Insert(0, dummyClass);

                return (new ObservableCollection<SchoolClassModel>(matchingClasses), dummyClass);
            });

            SchoolClasses = filteredClasses;
            // The placeholder is selected, which clears any class picked before the list changed.
            SelectedAddFormSchoolClass = emptyItem;
        }


        /// <summary>
        /// Fills StudentClasses with the given student's placements, taken from
        /// AppCache.StudentClasses and wrapped as StudentClassModel items.
        /// </summary>
        private async Task StudentClsAsync(StudentModel student)
        {
            var students = student;

            // Start background Task
            var studentClasses = await Task.Run(async () =>
            {
                // Matching is by student Id alone; a placement whose StudentId is null is never
                // matched.
                var studentId = students.Id;

                // The cache is read inside the background task and is not copied before it is
                // filtered.
                var result = AppCache.StudentClasses;

                return new ObservableCollection<StudentClassModel>(
                    result
                        .Where(g => g.StudentId == studentId)
                        .Select(item => new StudentClassModel(item))
                );
            });
            // Task ends here ~~

            this.StudentClasses = studentClasses;
        }


        /// <summary>
        /// Saves a new class placement for the selected student from the year, term and class
        /// chosen in the page-level form.
        /// </summary>
        [RelayCommand]
        public async Task AddStudentClassData()
        {
            try
            {

                _isInitialized = false;
                IsVisible = false;
                IsBusy = true;

                // Year, term and class must each have a positive Id, which rules out a null
                // selection and the Id -1 placeholder.
                if (!(SelectedClassAddFormYear?.Id > 0) || !(SelectedClassAddFormTerm?.Id > 0) || !(SelectedAddFormSchoolClass?.Id > 0))
                {
                    MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    IsBusy = false;
                    IsVisible = true;
                    return;
                }

                //Collect credentials
                string apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();

                // Validate credentials
                if (string.IsNullOrWhiteSpace(apiKey) || !schoolId.HasValue)
                {
                    MessageBox.Show(
                            "API key or School ID is missing.",
                            "Error",
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    return;
                }

                // Receive payload
                var data = new
                {
                    SchoolId = schoolId.Value,
                    StudentId = SelectedStudent?.Id,
                    SchoolYearId = SelectedClassAddFormYear?.Id,
                    SchoolTermId = SelectedClassAddFormTerm?.Id,
                    ClassId = SelectedAddFormSchoolClass?.Id
                };

                // Send to API server to save and return JSON
                var result = await ApiDataSaveHelper.SaveAndSyncAsync(data, "student-classes", apiKey, schoolId.Value, _module);

                // Handle the response result
                if (result.Success && result.DataJson != null)
                {
                    // The new placement is stored locally as a StudentClass entity before the page
                    // reloads.
                    await LocalDbSyncHelper.SyncToLocalDbAsync<StudentClass>(result.DataJson);

                    // The forms close only on success; unlike the tuition command, no finally
                    // block closes the class form, so it stays open after a failure.
                    IsAdditionsFormVisible = false;
                    IsClassFormVisible = false;

                    // Refresh data if student deatils are loaded
                    if (SelectedStudent != null)
                        await this.InitializeAsync(SelectedStudent, false);

                    // Reinitialize last record navigation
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
                MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                IsBusy = false;
                IsVisible = true;
            }
        }


        /// <summary>
        /// Opens the edit form on one class placement and closes all the others, or closes the
        /// row's form if it was open. Opening a form first rebuilds SchoolClasses so it holds only
        /// the classes for the student's grades, then fills in year, term, class and dropped
        /// status.
        /// </summary>
        [RelayCommand]
        private async Task ToggleStudentClassEdit(StudentClassModel studentClass)
        {
            // With no placement list loaded, nothing is toggled.
            if (StudentClasses == null) return;

            // Capture current editing state and expected editing state for the selected class
            bool wasEditing = studentClass.ShowEditStudentClassForm;

            // Hide all class editing forms to ensure only one at a time
            foreach (var sc in StudentClasses)
                sc.ShowEditStudentClassForm = false;

            // Only fetch if needed grade is newly selected
            if (!wasEditing)
            {
                // This return comes after every form was closed, so clicking a closed row with no
                // student selected just closes the other rows.
                if (SelectedStudent == null) return;

                var students = SelectedStudent;
                // StudentGrades is read right after this call to collect the student's grade
                // names, which are trimmed, with empty names left out.
                await this.GradesAsync(students);

                // If no grades are loaded, the clicked row stays closed, because the toggle at the
                // end is never reached.
                if (this.StudentGrades == null) return;

                // Collecting all grade names for an existing student
                var studentGradeNames = this.StudentGrades
                    .Select(g => g.LevelName?.Trim())
                    .Where(name => !string.IsNullOrEmpty(name))
                    .ToHashSet();

                // Filter all SchoolClasses displaying only related data 
                var (schoolClass, dummySchoolClass) = await Task.Run(() =>
                {
                    var selectedStdGrade = studentGradeNames;

                    // A class is kept only when its trimmed GradeName is one of the student's
                    // grade names. A null GradeName never matches, because the set holds no null
                    // or empty names.
                    var matchingClasses = AppCache.Classes
                    .Where(b => selectedStdGrade!.Contains(b.GradeName?.Trim()))
                    .Select(e => new SchoolClassModel(e))
                    .ToList();

                    // Insert dummy item at the beginning
                    var dummyClass = new SchoolClassModel(new SchoolUI.Data.Entities.Class { Id = -1, ClassName = "Select" });

                    // Unlike the add-form filter, the placeholder is not put into the list; it is
                    // returned on its own and used only as a fallback selection.
                    return (new ObservableCollection<SchoolClassModel>(matchingClasses), dummyClass);
                });

                // SchoolClasses is the same property FilterSchoolClassesAsync fills, so opening a
                // class edit replaces the add form's class list with this grade-filtered list,
                // which has no placeholder.
                this.SchoolClasses = schoolClass;

                var yearId = studentClass.YearId;
                var termId = studentClass.TermId;
                var s_class = studentClass.ClassId;

                //Prefilling the edit form selected ComboBoxes with data
                studentClass.EditYear = SchoolYears?.FirstOrDefault(b => b.Id == yearId);
                // EditYear and EditTerm become null when the placement's year or term is not in
                // the loaded lists.
                studentClass.EditTerm = SchoolTerms?.FirstOrDefault(b => b.Id == termId);
                // The placeholder is used when the placement's class is not among the filtered
                // classes or when SchoolClasses is null.
                studentClass.EditClass = SchoolClasses?.FirstOrDefault(shc => shc.Id == s_class) ?? dummySchoolClass;

                // IsDropped is stored as text, and any casing of "yes" counts as dropped; null or
                // any other value gives false.
                studentClass.EditIsDropped = studentClass.IsDropped?.ToLower() == "yes";
            }

            // toggling class editing form
            studentClass.ShowEditStudentClassForm = !wasEditing;
        }
    }
}
