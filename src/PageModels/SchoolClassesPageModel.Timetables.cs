/*
 * Runs four actions on one timetable slot of a school class: editing its day and period,
 * archiving, restoring and permanent deletion. Each command hides the slot, marks it busy and
 * clears _isInitialized, then reads the API key and school id. It calls a server helper for the
 * "classschedules" resource. If the result reports success and carries data, it writes the
 * returned JSON into the local ClassSchedule table and reloads the page with InitializeAsync.
 * Edit, archive and restore then reselect the subject, employee, year level and classroom of the
 * slot's owning class. A finally block always restores visibility, the busy flag and
 * _isInitialized.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LiveChartsCore.Kernel;
using SchoolUI.Models;
using SchoolUI.Utilities;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using static SchoolUI.Utilities.ApiDataArchiveHelper;

namespace SchoolUI.PageModels
{
    public partial class SchoolClassesPageModel : ObservableObject
    {
        /// <summary>
        /// Changes the day and period of one slot. Busy state is set before validation, so an early
        /// return still passes through the finally block that clears it. Example: EditDay "Monday"
        /// with EditPeriod null gives a period id of 0. That fails the check and shows the
        /// validation warning without any server call.
        /// </summary>
        [RelayCommand]
        public async Task UpdateTimeData(TimeTableModel tm)
        {
            try
            {
                tm.IsVisible = false;
                tm.IsBusy = true;
                _isInitialized = false;
                if (string.IsNullOrWhiteSpace(tm.EditDay) || (tm.EditPeriod?.Id ?? 0) <= 0)
                {
                    MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // Credentials are read only after the fields pass validation. A blank key, or a
                // school id that is null or 0, stops the command before the server is contacted.
                string apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();
                // Id and ClassId are copied out before InitializeAsync reloads the collections.
                // The copied ClassId is what finds the owning class after the reload.
                int recordId = tm.Id;
                var classId = tm.ClassId;

                if (string.IsNullOrWhiteSpace(apiKey) || (schoolId ?? 0) <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }


                // ✅ Get updated data
                var result = await ApiDataUpdateHelper.UpdateAndSyncAsync(
                   new { schoolId = schoolId!.Value, p = tm.EditPeriod.Id, d = tm.EditDay }, "classschedules", apiKey!, schoolId!.Value, recordId, _module);

                // The update payload carries the school id, the new period id as p and the day as
                // d, and the record id goes as a separate argument. Local data changes only when
                // the call succeeds and also returns JSON. A success flag with null data falls to
                // the error branch and shows the helper's message.
                if (result.Success && result.DataJson is not null)
                {
                    // ✅ Update LocalDB
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.ClassSchedule>(result.DataJson);

                    // ✅ ShowLocal
                    await InitializeAsync();

                    // myclass is null when the reloaded list's filters hide the class.
                    var myclass = SchoolClasses?.FirstOrDefault(l => l.Id == classId);
                    // Each of the four selections is rebuilt from the owning class. Example: class
                    // 7 with SubjectId 3 and TeacherId 12 selects subject 3 and employee 12. If a
                    // list has no matching id, or myclass is null, that selection becomes null.
                    SelectedSubject = Subjects?.FirstOrDefault(e => e.Id == myclass?.SubjectId);
                    SelectedEmployee = Employees?.FirstOrDefault(e => e.Id == myclass?.TeacherId);
                    SelectedYearLevel = YearLevels?.FirstOrDefault(e => e.Id == myclass?.GradeId);
                    SelectedClassroom = Classrooms?.FirstOrDefault(e => e.Id == myclass?.ClassroomId);

                    // Shown only after the local sync and reload finish, so the list already
                    // reflects the change when the user reads it.
                    MessageBox.Show(result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the credential lookups, the helper, the sync or the reload all
                // end here, and the finally block still restores the slot.
                MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Runs on every path, including the validation and credential returns, so the slot
                // is never left hidden or busy.
                tm.IsBusy = false;
                tm.IsVisible = true;
                _isInitialized = true;
                // This looks the slot up again by Id after a refresh and reopens its details panel.
                // After validation failures and errors the same slot is found and keeps its edits.
                var mytime = GetTimeClsById(tm.Id);
                // Only a different instance is toggled, so the tm object passed in is never
                // toggled here.
                if (mytime is not null && !ReferenceEquals(mytime, tm))
                { ToggleTimeDetails(mytime); }
            }

        }


        /// <summary>
        /// Archives a slot, following the update flow without field validation and without
        /// reopening the details panel afterwards.
        /// </summary>
        [RelayCommand]
        public async Task ArchiveTimeData(TimeTableModel tm)
        {
            try
            {
                tm.IsVisible = false;
                tm.IsBusy = true;
                _isInitialized = false;

                string apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();
                int recordId = tm.Id;
                var classId = tm.ClassId;

                if (string.IsNullOrWhiteSpace(apiKey) || (schoolId ?? 0) <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // The body names the table "ClassSchedule", while "archive-data" and
                // "classschedules" go to the helper as separate arguments alongside the key,
                // school id, record id and _module.
                var result = await ApiDataArchiveHelper.ArchiveAndSyncAsync(
                    new { tableName = "ClassSchedule" }, "archive-data", "classschedules",
                    apiKey!, schoolId!.Value, recordId, _module
                );

                // As in the update, both success and non-null data are needed before the local
                // table is touched.
                if (result.Success && result.DataJson is not null)
                {
                    // Update LocalDb
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.ClassSchedule>(result.DataJson);

                    // Show LocalDb
                    await InitializeAsync();
                    // myclass is null when the reloaded list's filters hide the class.
                    var myclass = SchoolClasses?.FirstOrDefault(l => l.Id == classId);
                    // Restores the four selections from the owning class found by the captured
                    // ClassId. A missing class or id leaves the selection null.
                    SelectedSubject = Subjects?.FirstOrDefault(e => e.Id == myclass?.SubjectId);
                    SelectedEmployee = Employees?.FirstOrDefault(e => e.Id == myclass?.TeacherId);
                    SelectedYearLevel = YearLevels?.FirstOrDefault(e => e.Id == myclass?.GradeId);
                    SelectedClassroom = Classrooms?.FirstOrDefault(e => e.Id == myclass?.ClassroomId);



                    MessageBox.Show(result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                // Any failure in the helper, the sync or the reload shows this message instead of
                // the success or error result.
                MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                tm.IsBusy = false;
                tm.IsVisible = true;
                _isInitialized = true;
            }
        }


        /// <summary>
        /// Restores an archived slot through the "recover-data" call and otherwise mirrors
        /// ArchiveTimeData step for step.
        /// </summary>
        [RelayCommand]
        public async Task UnarchiveTimeData(TimeTableModel tm)
        {
            try
            {
                tm.IsVisible = false;
                tm.IsBusy = true;
                _isInitialized = false;

                string apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();
                int recordId = tm.Id;
                var classid = tm.ClassId;

                if (string.IsNullOrWhiteSpace(apiKey) || (schoolId ?? 0) <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Same argument layout as the archive call, with only the helper and endpoint name
                // differing.
                var result = await ApiDataRecoveryHelper.UnarchiveAndSyncAsync(
                    new { tableName = "ClassSchedule" }, "recover-data", "classschedules",
                    apiKey!, schoolId!.Value, recordId, _module
                );

                if (result.Success && result.DataJson is not null)
                {
                    // Update LocalDb
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.ClassSchedule>(result.DataJson);

                    // Show LocalDb
                    await InitializeAsync();
                    // myclass is null when the reloaded list's filters hide the class.
                    var myclass = SchoolClasses?.FirstOrDefault(l => l.Id == classid);
                    // The selections come from the class matching the captured classid, as in the
                    // other two commands.
                    SelectedSubject = Subjects?.FirstOrDefault(e => e.Id == myclass?.SubjectId);
                    SelectedEmployee = Employees?.FirstOrDefault(e => e.Id == myclass?.TeacherId);
                    SelectedYearLevel = YearLevels?.FirstOrDefault(e => e.Id == myclass?.GradeId);
                    SelectedClassroom = Classrooms?.FirstOrDefault(e => e.Id == myclass?.ClassroomId);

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
                tm.IsBusy = false;
                tm.IsVisible = true;
                _isInitialized = true;
            }
        }



        /// <summary>
        /// Permanently deletes a slot after a confirmation prompt. The slot is hidden and marked
        /// busy before the prompt appears, so declining still relies on the finally block to show
        /// it again.
        /// </summary>
        [RelayCommand]
        public async Task DeleteTimeData(TimeTableModel tm)
        {
            try
            {
                tm.IsVisible = false;
                tm.IsBusy = true;
                _isInitialized = false;

                var result = MessageBox.Show("This action will permanently delete the record and any records connected to it so as to safeguard the integrity of the database.\n\nIt's safer to archive the record if it's linked to other data you may still need.\n\nAre you sure you want to permanently delete this record?", "Warning!", MessageBoxButton.YesNo, MessageBoxImage.Warning);

                // Any answer other than Yes returns here with no credential lookup and no server
                // call.
                if (result != MessageBoxResult.Yes)
                    return;

                string apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();
                // No ClassId is captured here, because none of the code after the delete looks up
                // the owning class.
                int recordId = tm.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || (schoolId ?? 0) <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }


                // Uses the same argument layout as archive and restore, with "delete-data" as the
                // endpoint.
                var delresult = await ApiDataDeletionHelper.DeleteAndSyncAsync(
                    new { tableName = "ClassSchedule" }, "delete-data", "classschedules",
                    apiKey!, schoolId!.Value, recordId, _module
                );

                if (delresult.Success && delresult.DataJson is not null)
                {
                    // Update LocalDb
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.ClassSchedule>(delresult.DataJson);

                    // Show LocalDb
                    await InitializeAsync();
                    // Unlike the other three commands, this one restores no subject, employee,
                    // year level or classroom selection after the reload.
                    MessageBox.Show(delresult.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(delresult.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }


            }
            catch (Exception ex)
            {
                MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Restores the flags whether the user declined, credentials were missing, the
                // delete failed or it succeeded.
                tm.IsBusy = false;
                tm.IsVisible = true;
                _isInitialized = true;
            }

        }

    }
}
