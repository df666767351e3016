/*
 * Runs the student detail page's commands for the student's class enrolments and guardian links,
 * and builds the per-student lists of results, attendance, exit slips, health reports, transport
 * and guardians from AppCache. Each write command follows the same order: it hides and marks its
 * row or page as busy, checks the inputs, reads the API key and school id, and calls an API helper
 * with an anonymous payload and route names. It then passes the returned JSON to
 * LocalDbSyncHelper, calls InitializeAsync for SelectedStudent, sets _isInitialized back to true
 * and reports the helper's message. The list builders filter on the student's id and on
 * IncludeArchived, and the toggle commands keep at most one row expanded or in edit mode.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.EntityFrameworkCore;
using SchoolUI.Data;
using SchoolUI.Data.Entities;
using SchoolUI.Models;
using SchoolUI.Pages;
using SchoolUI.Utilities;
using System.Collections.ObjectModel;
using System.Text.Json;
using System.Windows;
using Application = System.Windows.Application;

namespace SchoolUI.PageModels
{
    public partial class StudentDetailPageModel : ObservableObject
    {
        /// <summary>
        /// The toolkit generates an UpdateStudentClassDataCommand property from this method, which
        /// the view binds to, and passes the row's StudentClassModel as the parameter.
        /// </summary>
        [RelayCommand]
        public async Task UpdateStudentClassData(StudentClassModel studentClass)
        {
            // The row is hidden and marked busy for the whole call. The finally block undoes both
            // on every exit path, including the early returns for validation and missing
            // credentials.
            try
            {
                // _isInitialized is set back to true only on the success path. Validation
                // failures, missing credentials, API errors and exceptions all leave it false
                // after the command ends.
                _isInitialized = false;
                studentClass.IsVisible = false;
                studentClass.IsBusy = true;
                // A lifted comparison against a null selection gives false, so the negation marks
                // a missing selection as invalid, the same as an Id of 0 or below. For example, if
                // EditTerm is null, then null > 0 is false, the check is true, and the warning
                // appears before any network call.
                if (((((!(studentClass.EditYear?.Id > 0)) || (!(studentClass.EditTerm?.Id > 0))) || (!(studentClass.EditClass?.Id > 0)))))
                {
                    MessageBox.Show($"All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning); return;
                }
                // The credentials are read only after validation passes, so an invalid form never
                // reaches UserDataHelper.
                string apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();
                // The row's own Id names the server record to change. The edited values travel in
                // the payload, not in the id.
                int id = studentClass.Id;
                // A whitespace-only key counts as missing, the same as an empty one.
                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // The payload sends the edited year, term and class ids. The drop flag goes as the
                // string "Yes" or "No", not as a bool. The route, school id, record id and _module
                // go as separate arguments.
                var resultAdd = await ApiDataUpdateHelper.UpdateAndSyncAsync(new {
                    SchoolId = schoolId.Value,
                    StudentId = SelectedStudent?.Id,
                    YearId = studentClass.EditYear?.Id,
                    TermId = studentClass.EditTerm?.Id,
                    ClassId = studentClass.EditClass?.Id,
                    IsDropped = studentClass.EditIsDropped ? "Yes" : "No"
                }, $@"student-classes", apiKey, schoolId.Value, id, _module);
                // Both conditions must hold. A result that reports success but has no DataJson
                // takes the error branch and shows its Message as an error.
                if (resultAdd.Success && resultAdd.DataJson != null)
                {
                    // The server's returned record is written to the local store before
                    // InitializeAsync runs, so the refresh comes after the local copy holds the
                    // server's version.
                    await LocalDbSyncHelper.SyncToLocalDbAsync<StudentClass>(resultAdd.DataJson);
                    // The edit form closes only on success. After a failure it stays open for
                    // another try.
                    studentClass.ShowEditStudentClassForm = false;
                    if (SelectedStudent != null)
                    {
                        // The false argument is passed on to InitializeAsync unchanged. No refresh
                        // happens if SelectedStudent is null, although the success message still
                        // appears.
                        await InitializeAsync(SelectedStudent, false);
                    }
                    _isInitialized = true;
                    MessageBox.Show(resultAdd.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(resultAdd.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the helpers, the sync or the refresh ends up here, so the
                // command never rethrows to the UI.
                MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                studentClass.IsBusy = false;
                studentClass.IsVisible = true;
                // PrefillEdit runs on every exit path, including validation failures and
                // exceptions, after the busy and visible flags are restored.
                PrefillEdit(studentClass);
            }
        }

        /// <summary>
        /// This follows the same flow as the update command, with no field validation. It sends
        /// only the entity name, and the helper receives both an action route and an entity route.
        /// </summary>
        [RelayCommand]
        public async Task ArchiveStudentClassData(StudentClassModel studentClass)
        {
            try
            {
                _isInitialized = false;
                studentClass.IsVisible = false;
                studentClass.IsBusy = true;
                string apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();
                int id = studentClass.Id;
                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // The payload carries just EntityName. The helper gets archive-data as the action
                // route and student-classes as the entity route, together with the record id.
                var result = await ApiDataArchiveHelper.ArchiveAndSyncAsync(new
                {
                    EntityName = "StudentClass",
                }, $@"archive-data", $@"student-classes", apiKey, schoolId.Value, id, _module);
                if (result.Success && result.DataJson != null)
                {
                    // The response JSON is synced as a StudentClass, so the local row reflects the
                    // archived state the server returns.
                    await LocalDbSyncHelper.SyncToLocalDbAsync<StudentClass>(result.DataJson);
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
                MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                studentClass.IsBusy = false;
                studentClass.IsVisible = true;
            }
        }

        /// <summary>
        /// This mirrors the archive command step for step, but calls the recovery helper with the
        /// recover-data route.
        /// </summary>
        [RelayCommand]
        public async Task UnarchiveStudentClassData(StudentClassModel studentClass)
        {
            try
            {
                _isInitialized = false;
                studentClass.IsVisible = false;
                studentClass.IsBusy = true;
                string apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();
                int id = studentClass.Id;
                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                var result = await ApiDataRecoveryHelper.UnarchiveAndSyncAsync(new
                {
                    EntityName = "StudentClass",
                }, $@"recover-data", $@"student-classes", apiKey, schoolId.Value, id, _module);
                if (result.Success && result.DataJson != null)
                {
                    // After the sync, InitializeAsync rebuilds the page, so the restored enrolment
                    // shows again even when IncludeArchived is off.
                    await LocalDbSyncHelper.SyncToLocalDbAsync<StudentClass>(result.DataJson);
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
                MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                studentClass.IsBusy = false;
                studentClass.IsVisible = true;
            }
        }

        /// <summary>
        /// Deletion asks for confirmation first. Otherwise it follows the same credential, helper,
        /// sync and refresh steps as archive.
        /// </summary>
        [RelayCommand]
        public async Task DeleteStudentClassData(StudentClassModel studentClass)
        {
            try
            {
                _isInitialized = false;
                studentClass.IsVisible = false;
                studentClass.IsBusy = true;
                // The dialog appears after the row has been hidden and marked busy, so the row
                // stays hidden while the user decides.
                MessageBoxResult confirmResult = MessageBox.Show(
                                $"This action will permanently delete the record and any related data. It's safer to archive the record if linked to other data.\n\n" +
                                $"Do you want to permanently delete this record?",
                                "Warning!",
                                MessageBoxButton.YesNo,
                                MessageBoxImage.Warning);

                // Choosing No returns straight away. The finally block still restores the row, but
                // _isInitialized stays false.
                if (confirmResult != MessageBoxResult.Yes) return;
                string apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();
                int id = studentClass.Id;
                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // The server gets only the entity name, the delete-data action route, the
                // student-classes entity route and the record id. Nothing is removed locally until
                // the sync below processes the response.
                var result = await ApiDataDeletionHelper.DeleteAndSyncAsync(new
                {
                    EntityName = "StudentClass"
                }, $@"delete-data", $@"student-classes", apiKey, schoolId.Value, id, _module);
                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<StudentClass>(result.DataJson);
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
                MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                studentClass.IsBusy = false;
                studentClass.IsVisible = true;
            }
        }

        /// <summary>
        /// This lists the student's exam results from the cache. Archived results are left out
        /// unless IncludeArchived is set.
        /// </summary>
        private async Task ResultsAsync(StudentModel student)
        {
            // The filter runs on a thread-pool thread; StudentResults is assigned after the await, back
            // on the calling context, so bound collections change on the UI thread.
            ObservableCollection<StudentResultModel> results = await Task.Run(() =>
                new ObservableCollection<StudentResultModel>(
                    AppCache.StudentResults
                        .Where(x => x.StudentId == student.Id && (IncludeArchived || x.IsArchived?.ToLower() != "yes"))
                        .Select(x => new StudentResultModel(x))));

            // The whole collection is replaced instead of the old one being edited, so bindings
            // receive a new instance. Because the archive test lower-cases the value, "Yes" and
            // "YES" are both hidden, while a null or "No" value stays visible.
            StudentResults = results;
        }


        /// <summary>
        /// This lists the student's attendance records from the cache. Archived records are left
        /// out unless IncludeArchived is set.
        /// </summary>
        private async Task AttendanceAsync(StudentModel student)
        {
            // The filter runs on a thread-pool thread; StudentAttendances is assigned after the await, back
            // on the calling context, so bound collections change on the UI thread.
            ObservableCollection<StudentAttendanceModel> results = await Task.Run(() =>
                new ObservableCollection<StudentAttendanceModel>(
                    AppCache.StudentAttendance
                        .Where(x => x.StudentId == student.Id && (IncludeArchived || x.IsArchived?.ToLower() != "yes"))
                        .Select(x => new StudentAttendanceModel(x))));

            StudentAttendances = results;
        }

        /// <summary>
        /// This gives accordion behaviour, with at most one exit slip expanded. If slip A is open
        /// and A is clicked, wasVisible is true, so everything closes and A stays closed. If B is
        /// clicked while A is open, everything closes and then B opens.
        /// </summary>
        [RelayCommand]
        private void ToggleDetails(ExitSlipModel exitSlip)
        {
            // With no list loaded there is nothing to collapse, so the clicked item is left
            // untouched as well.
            if (ExitSlips == null) return;

            // The item's state is captured before the loop clears it, because the loop also resets
            // the clicked item.
            bool wasVisible = exitSlip.ShowDetails;

            // Hide all other details
            foreach (var item in ExitSlips)
                item.ShowDetails = false;

            // Toggle the clicked one
            exitSlip.ShowDetails = !wasVisible;
        }

        /// <summary>
        /// This lists the student's exit permissions from the cache. Archived ones are left out
        /// unless IncludeArchived is set.
        /// </summary>
        private async Task ExitSlipsAsync(StudentModel student)
        {
            // The filter runs on a thread-pool thread; ExitSlips is assigned after the await, back
            // on the calling context, so bound collections change on the UI thread.
            ObservableCollection<ExitSlipModel> results = await Task.Run(() =>
                new ObservableCollection<ExitSlipModel>(
                    AppCache.SchoolPasses
                        .Where(x => x.StudentId == student.Id && (IncludeArchived || x.IsArchived?.ToLower() != "yes"))
                        .Select(x => new ExitSlipModel(x))));

            // Clicking a slip in the new collection starts from whatever ShowDetails value its new
            // model holds.
            ExitSlips = results;
        }

        /// <summary>
        /// This uses the same one-open-at-a-time rule as ToggleDetails, applied to the health
        /// report list.
        /// </summary>
        [RelayCommand]
        private void ToggleHealthDetails(HealthcareModel healthcare)
        {
            // If Healthcares has not been built yet, the click does nothing.
            if (Healthcares == null) return;

            bool wasVisible = healthcare.ShowDetails;

            // Hide all other details
            foreach (var item in Healthcares)
                item.ShowDetails = false;

            // Toggle the clicked one
            healthcare.ShowDetails = !wasVisible;
        }

        /// <summary>
        /// This lists the student's health reports from the cache. Archived ones are left out
        /// unless IncludeArchived is set.
        /// </summary>
        private async Task HealthcaresAsync(StudentModel student)
        {
            // The filter runs on a thread-pool thread; Healthcares is assigned after the await, back
            // on the calling context, so bound collections change on the UI thread.
            ObservableCollection<HealthcareModel> results = await Task.Run(() =>
                new ObservableCollection<HealthcareModel>(
                    AppCache.HealthReports
                        .Where(x => x.StudentId == student.Id && (IncludeArchived || x.IsArchived?.ToLower() != "yes"))
                        .Select(x => new HealthcareModel(x))));

            // The health list is swapped as a whole, so any row that was expanded before the
            // reload is no longer the one bound.
            Healthcares = results;
        }

        /// <summary>
        /// This lists the student's transport assignments from the cache. Archived ones are left
        /// out unless IncludeArchived is set.
        /// </summary>
        private async Task StudentTransportAsync(StudentModel student)
        {
            // The filter runs on a thread-pool thread; StudentTransports is assigned after the await, back
            // on the calling context, so bound collections change on the UI thread.
            ObservableCollection<StudentTransportModel> results = await Task.Run(() =>
                new ObservableCollection<StudentTransportModel>(
                    AppCache.StudentTransports
                        .Where(x => x.StudentId == student.Id && (IncludeArchived || x.IsArchived?.ToLower() != "yes"))
                        .Select(x => new StudentTransportModel(x))));

            // Transport rows use the same case-insensitive archive test as the other lists.
            StudentTransports = results;
        }

        /// <summary>
        /// This lists the student's guardian links from the cache. Archived links are not filtered
        /// out, so both archive states can appear here.
        /// </summary>
        private async Task GuardiansAsync(StudentModel student)
        {
            // The filter runs on a thread-pool thread; Guardians is assigned after the await, back
            // on the calling context, so bound collections change on the UI thread.
            ObservableCollection<GuardianModel> results = await Task.Run(() =>
                new ObservableCollection<GuardianModel>(
                    AppCache.Guardians
                        .Where(x => x.StudentId == student.Id)
                        .Select(x => new GuardianModel(x))));

            // Only Guardians ignores IncludeArchived, so an archived link still shows here after
            // the refresh that follows ArchiveGuardianData.
            Guardians = results;
        }

        /// <summary>
        /// This flips the visibility of the add-guardian form. AddGuardianData and
        /// DeleteGuardianData force it closed after a successful save or delete.
        /// </summary>
        [RelayCommand]
        private void ToggleGuardianFormVisibility()
        {
            IsGuardianFormVisible = !IsGuardianFormVisible;
        }


        /// <summary>
        /// This uses the page-level IsBusy and IsVisible flags, not per-row ones, because the new
        /// link has no row model yet.
        /// </summary>
        [RelayCommand]
        public async Task AddGuardianData()
        {
            try
            {
                // As in the row commands, _isInitialized is restored only when the save succeeds.
                _isInitialized = false;
                IsVisible = false;
                IsBusy = true;
                // Both pickers must hold a selection with a positive Id. A null selection fails
                // through the lifted comparison, the same as in the class check.
                if (!(SelectedParent?.Id > 0) || !(SelectedGtype?.Id > 0))
                {
                    MessageBox.Show($"All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning); return;
                }
                string apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();
                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // This is a create call, so no record id is passed. Status is sent as "Active" or
                // "Terminated" based on IsActiveGuardian.
                var resultAdd = await ApiDataSaveHelper.SaveAndSyncAsync(new
                {
                    SchoolId = schoolId.Value,
                    StudentId = SelectedStudent?.Id,
                    ParentId = SelectedParent?.Id,
                    GuardianTypeId = SelectedGtype?.Id,
                    Status = IsActiveGuardian ? "Active" : "Terminated",
                }, $@"student-guardian", apiKey, schoolId.Value, _module);
                // The same rule applies as in the update: both Success and a non-null DataJson are
                // needed before anything is synced.
                if (resultAdd.Success && resultAdd.DataJson != null)
                {
                    // The new guardian link is synced first, and then the Parent table is reloaded
                    // from school-parents before the page refresh.
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Guardian>(resultAdd.DataJson);
                    await RefetchData.ReloadTableAsync<Parent>($@"school-parents");
                    // Both the additions form and the guardian form are closed before
                    // InitializeAsync, so the refreshed page appears without them.
                    IsAdditionsFormVisible = false;
                    IsGuardianFormVisible = false;
                    if (SelectedStudent != null)
                    {
                        await InitializeAsync(SelectedStudent, false);
                    }
                    _isInitialized = true;
                    MessageBox.Show(resultAdd.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(resultAdd.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Only the page flags are reset here. No PrefillEdit call is made on this path.
                IsBusy = false;
                IsVisible = true;
            }
        }

        /// <summary>
        /// This lets only one guardian row be in edit mode at a time. Every row first returns to
        /// its details view with the edit form closed.
        /// </summary>
        [RelayCommand]
        private void ToggleGuardianEdit(GuardianModel guardian)
        {
            if (Guardians == null) return;

            // The flag is read before the loop clears it. That is how a second click on the row
            // being edited closes its form instead of reopening it.
            bool wasVisible = guardian.ShowEditGuardianForm;

            // Hide all other edit forms
            foreach (var item in Guardians)
            {
                item.ShowEditGuardianForm = false;
                // Each row's details are shown again, so a row that was being edited goes back to
                // its read-only view.
                item.ShowDetails = true;
            }

            // Toggle the clicked one
            if (!wasVisible)
            {
                // Resolve model references
                guardian.EditParent = Parents?.FirstOrDefault(p => p.Id == guardian.ParentId);
                // The relationship picker is matched on RelationshipId against GuardianTypes. If
                // either list is null or has no match, the edit value becomes null, and
                // UpdateGuardianData then rejects the form.
                guardian.EditGtype = GuardianTypes?.FirstOrDefault(g => g.Id == guardian.RelationshipId);

                // Show form
                guardian.ShowEditGuardianForm = true;
                // The clicked row swaps its details for the edit form, the opposite of the state
                // the loop set for the other rows.
                guardian.ShowDetails = false;
            }
        }


        /// <summary>
        /// This checks the values picked in the row's edit form, sends them as an update for the
        /// row's Id, then syncs and refreshes like the class update.
        /// </summary>
        [RelayCommand]
        public async Task UpdateGuardianData(GuardianModel guardian)
        {
            try
            {
                _isInitialized = false;
                guardian.IsVisible = false;
                guardian.IsBusy = true;
                // The check runs on the row's edit selections, not on the page-level
                // SelectedParent or SelectedGtype.
                if (!(guardian.EditParent?.Id > 0) || !(guardian.EditGtype?.Id > 0))
                {
                    MessageBox.Show($"All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning); return;
                }
                string apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();
                int id = guardian.Id;
                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // The row's own EditStatus decides between "Active" and "Terminated",
                // independently of the page-level IsActiveGuardian.
                var resultAdd = await ApiDataUpdateHelper.UpdateAndSyncAsync(new
                {
                    SchoolId = schoolId.Value,
                    StudentId = SelectedStudent?.Id,
                    ParentId = guardian.EditParent?.Id,
                    GuardianTypeId = guardian.EditGtype?.Id,
                    Status = guardian.EditStatus ? "Active" : "Terminated"
                }, $@"student-guardian", apiKey, schoolId.Value, id, _module);
                if (resultAdd.Success && resultAdd.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Guardian>(resultAdd.DataJson);
                    // The edit form closes only on success, so after a failure the row still shows
                    // the form.
                    guardian.ShowEditGuardianForm = false;
                    if (SelectedStudent != null)
                    {
                        await InitializeAsync(SelectedStudent, false);
                    }
                    if (SelectedStudent != null)
                    {
                        await InitializeAsync(SelectedStudent, false);
                    }
                    _isInitialized = true;
                    MessageBox.Show(resultAdd.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(resultAdd.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                guardian.IsBusy = false;
                guardian.IsVisible = true;
                // PrefillEdit runs for the guardian row on every exit, as in the class update.
                PrefillEdit(guardian);
            }
        }

        /// <summary>
        /// This archives the guardian link through the archive-data route. Because GuardiansAsync
        /// does not filter by archive state, the row stays in the list after the refresh.
        /// </summary>
        [RelayCommand]
        public async Task ArchiveGuardianData(GuardianModel guardian)
        {
            try
            {
                _isInitialized = false;
                guardian.IsVisible = false;
                guardian.IsBusy = true;
                string apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();
                int id = guardian.Id;
                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // As with class records, only the entity name goes in the payload, and the record
                // is named by the id argument.
                var result = await ApiDataArchiveHelper.ArchiveAndSyncAsync(new
                {
                    EntityName = "Guardian",
                }, $@"archive-data", $@"student-guardian", apiKey, schoolId.Value, id, _module);
                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Guardian>(result.DataJson);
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
                MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                guardian.IsBusy = false;
                guardian.IsVisible = true;
            }
        }

        /// <summary>
        /// This is the recovery counterpart of ArchiveGuardianData, with the same flag handling and
        /// refresh order.
        /// </summary>
        [RelayCommand]
        public async Task UnarchiveGuardianData(GuardianModel guardian)
        {
            try
            {
                _isInitialized = false;
                guardian.IsVisible = false;
                guardian.IsBusy = true;
                string apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();
                int id = guardian.Id;
                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                var result = await ApiDataRecoveryHelper.UnarchiveAndSyncAsync(new
                {
                    EntityName = "Guardian",
                }, $@"recover-data", $@"student-guardian", apiKey, schoolId.Value, id, _module);
                if (result.Success && result.DataJson != null)
                {
                    // The returned JSON is synced as a Guardian before the page is rebuilt.
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Guardian>(result.DataJson);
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
                MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                guardian.IsBusy = false;
                guardian.IsVisible = true;
            }
        }

        /// <summary>
        /// After a successful delete, this also reloads the Parent table and closes both add forms,
        /// like AddGuardianData.
        /// </summary>
        [RelayCommand]
        public async Task DeleteGuardianData(GuardianModel guardian)
        {
            try
            {
                _isInitialized = false;
                guardian.IsVisible = false;
                guardian.IsBusy = true;
                // The confirmation comes after the row is hidden. Declining returns through the
                // finally block, which shows the row again.
                MessageBoxResult confirmResult = MessageBox.Show(
                                $"This action will permanently delete the record and any records connected to it to safeguard database integrity.\n\n" +
                                $"It's safer to archive the record if it's linked to other data you may still need.\n\n" +
                                $"Are you sure you want to permanently delete this record?",
                                "Warning!",
                                MessageBoxButton.YesNo,
                                MessageBoxImage.Warning);

                if (confirmResult != MessageBoxResult.Yes) return;
                string apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();
                int id = guardian.Id;
                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                var result = await ApiDataDeletionHelper.DeleteAndSyncAsync(new
                {
                    EntityName = "Guardian"
                }, $@"delete-data", $@"student-guardian", apiKey, schoolId.Value, id, _module);
                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Guardian>(result.DataJson);
                    // Parents are refetched from school-parents after the guardian sync, so the
                    // parent pickers are rebuilt only after the link is gone.
                    await RefetchData.ReloadTableAsync<Parent>($@"school-parents");
                    IsAdditionsFormVisible = false;
                    IsGuardianFormVisible = false;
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
                MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                guardian.IsBusy = false;
                guardian.IsVisible = true;
            }
        }

        /// <summary>
        /// The student argument is used only as a guard. A null parameter leaves the details panel
        /// open, and any non-null student closes it.
        /// </summary>
        [RelayCommand]
        private void CloseStudentDetails(StudentModel student)
        {
            if (student == null) return;

            IsStudentDetailsVisible = false;
        }
    }
}
