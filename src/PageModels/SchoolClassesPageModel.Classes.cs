/*
 * Command handlers that edit, archive, restore and permanently delete a school class, and that
 * open, close and add timetable entries for a class. The server-side commands share one sequence.
 * Each hides the affected item, marks it busy and clears _isInitialized. It then reads the API key
 * and school id, calls a helper that sends the change and returns a result with Success, Message
 * and DataJson, and on success writes DataJson into the local database. Next it reloads dependent
 * tables where needed, calls InitializeAsync and reselects the lookup values. A finally block puts
 * the busy and visibility flags back, even after early returns.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SchoolUI.Models;
using SchoolUI.Utilities;
using SchoolUI.Data.Entities;

namespace SchoolUI.PageModels
{
    public partial class SchoolClassesPageModel : ObservableObject
    {
        /// <summary>
        /// Sends the Edit* values of the given class to the "classes" endpoint as an update of
        /// record schoolClass.Id. On success it syncs the local Class table, refetches three
        /// related tables, rebuilds the page and reselects lookups. Validation and the
        /// missing-credential check both return before any request is made.
        /// </summary>
        [RelayCommand]
        public async Task UpdateData(SchoolClassModel schoolClass)
        {
            try
            {
                // These flags are set before validation on purpose, so that every early return
                // below still passes through the finally block, which restores them.
                schoolClass.IsVisible = false;
                schoolClass.IsBusy = true;
                _isInitialized = false;

                // Input validation
                if (string.IsNullOrWhiteSpace(schoolClass.EditClassName) ||
                    !(schoolClass.EditSubject?.Id > 0) ||
                    !(schoolClass.EditStream?.Id > 0) ||
                    !(schoolClass.EditEmployee?.Id > 0) ||
                    !(schoolClass.EditYearLevel?.Id > 0) ||
                    !(schoolClass.EditClassroom?.Id > 0))
                {
                    // A null lookup makes expressions like EditSubject?.Id > 0 compare null with
                    // 0, which is false, so the negation rejects it. An Id of 0 or below is
                    // rejected the same way. For example, EditClassroom null or EditClassroom.Id 0
                    // both show this warning.
                    MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    // Returning here still runs the finally block, so the item becomes visible and
                    // idle again with its edits intact.
                    return;
                }

                // Check API key
                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var recordId = schoolClass.Id;

                // GetValueOrDefault turns a null school id into 0, so a missing id fails the <= 0
                // test just like a zero or negative one.
                if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // If EditCourseUnits is null the list is empty and the check below rejects the
                // update, so at least one grade is always sent.
                var selectedGrades = schoolClass.EditCourseUnits
                    ?.Where(y => y.IsEditSelected)
                    .Select(y => y.Id)
                    .ToList() ?? new List<int>();
                if (!selectedGrades.Any())
                {
                    MessageBox.Show("Please select at least one grade level.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // The property names are sent as written, including their mixed casing. grades
                // carries the ids of the ticked course units, e.g. units 3 and 5 ticked give [3,
                // 5].
                var payloadData = new
                {
                    SchoolId = schoolId.Value,
                    gradeId = schoolClass.EditYearLevel.Id,
                    className = schoolClass.EditClassName,
                    subjectId = schoolClass.EditSubject.Id,
                    teacherId = schoolClass.EditEmployee.Id,
                    steamId = schoolClass.EditStream?.Id,
                    classroomId = schoolClass.EditClassroom.Id,
                    grades = selectedGrades
                };

                // recordId names the row being updated, and _module is passed through to the
                // helper alongside the credentials.
                var result = await ApiDataUpdateHelper.UpdateAndSyncAsync(
                    payloadData,
                    "classes",
                    apiKey,
                    schoolId.Value,
                    recordId,
                    _module
                );

                // A successful result with a null DataJson is treated as a failure and its Message
                // is shown in the error box.
                if (result.Success && result.DataJson != null)
                {
                    // The returned class JSON is written locally first, so the table reloads and
                    // InitializeAsync below read the updated row.
                    await LocalDbSyncHelper.SyncToLocalDbAsync<SchoolUI.Data.Entities.Class>(result.DataJson);

                    // These three tables are refetched one after another and all finish before
                    // InitializeAsync rebuilds the page.
                    await RefetchData.ReloadTableAsync<SchoolUI.Data.Entities.Employee>("employees");
                    await RefetchData.ReloadTableAsync<SchoolUI.Data.Entities.EmployeeStation>("employee-stations");
                    await RefetchData.ReloadTableAsync<SchoolUI.Data.Entities.StudentClass>("student-classes");

                    // Runs while _isInitialized is still false; it is set back to true only in the
                    // finally block.
                    await InitializeAsync();

                    // Selections are looked up by the SubjectId, TeacherId, GradeId, ClassroomId
                    // and StreamId held on the instance passed in, not by its Edit* values. Any id
                    // missing from the rebuilt lists leaves that selection null.
                    SelectedSubject = Subjects?.FirstOrDefault(e => e.Id == schoolClass.SubjectId);
                    SelectedEmployee = Employees?.FirstOrDefault(e => e.Id == schoolClass.TeacherId);
                    SelectedYearLevel = YearLevels?.FirstOrDefault(e => e.Id == schoolClass.GradeId);
                    SelectedClassroom = Classrooms?.FirstOrDefault(e => e.Id == schoolClass.ClassroomId);
                    SelectedStream = Streams_?.FirstOrDefault(e => e.Id == schoolClass.StreamId);

                    MessageBox.Show(result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An unexpected error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // This restores the passed instance on every path: success, failed validation,
                // missing credentials, an error result or an exception.
                schoolClass.IsBusy = false;
                schoolClass.IsVisible = true;
                _isInitialized = true;
                // The details panel is redrawn from a new instance of the class in the list. After
                // a validation failure or an error the same instance is found and keeps its edits.
                var cls = GetClsById(schoolClass.Id);
                if (cls != null && !ReferenceEquals(cls, schoolClass))
                {
                    // This await sits in finally, outside the catch above, so an exception thrown
                    // by ToggleDetails leaves the command instead of showing the error box.
                    await ToggleDetails(cls); // Refresh details
                }
            }
        }

        /// <summary>
        /// Sends an archive request for this class to "archive-data" under "classes", tagged with
        /// entityType "Class", then syncs the returned rows. Unlike update and delete it reloads no
        /// related tables before InitializeAsync.
        /// </summary>
        [RelayCommand]
        public async Task ArchiveData(SchoolClassModel schoolClass)
        {
            try
            {
                schoolClass.IsVisible = false;
                schoolClass.IsBusy = true;
                _isInitialized = false;
                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var recordId = schoolClass.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // The anonymous object is the request body. The two strings pick the action
                // endpoint and the entity collection, and recordId picks the class.
                var result = await ApiDataArchiveHelper.ArchiveAndSyncAsync(new { entityType = "Class" }, "archive-data", "classes", apiKey, schoolId.Value, recordId, _module);

                if (result.Success && result.DataJson != null)
                {
                    // The archived state comes back as Class JSON and overwrites the local row.
                    await LocalDbSyncHelper.SyncToLocalDbAsync<SchoolUI.Data.Entities.Class>(result.DataJson);

                    await InitializeAsync();

                    // Selections come from the stored ids on the passed instance. Any that are not
                    // in the rebuilt lists end up null.
                    SelectedSubject = Subjects?.FirstOrDefault(e => e.Id == schoolClass.SubjectId);
                    SelectedEmployee = Employees?.FirstOrDefault(e => e.Id == schoolClass.TeacherId);
                    SelectedYearLevel = YearLevels?.FirstOrDefault(e => e.Id == schoolClass.GradeId);
                    SelectedClassroom = Classrooms?.FirstOrDefault(e => e.Id == schoolClass.ClassroomId);
                    SelectedStream = Streams_?.FirstOrDefault(e => e.Id == schoolClass.StreamId);

                    MessageBox.Show(result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An unexpected error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                schoolClass.IsBusy = false;
                schoolClass.IsVisible = true;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Mirrors ArchiveData, but calls the recovery helper with the "recover-data" endpoint to
        /// restore an archived class.
        /// </summary>
        [RelayCommand]
        public async Task UnarchiveData(SchoolClassModel schoolClass)
        {
            try
            {
                schoolClass.IsVisible = false;
                schoolClass.IsBusy = true;
                _isInitialized = false;
                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var recordId = schoolClass.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // The request body and arguments have the same shape as the archive call; only the
                // helper and the action endpoint differ.
                var result = await ApiDataRecoveryHelper.UnarchiveAndSyncAsync(new { entityType = "Class" }, "recover-data", "classes", apiKey, schoolId.Value, recordId, _module);

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<SchoolUI.Data.Entities.Class>(result.DataJson);

                    await InitializeAsync();

                    SelectedSubject = Subjects?.FirstOrDefault(e => e.Id == schoolClass.SubjectId);
                    SelectedEmployee = Employees?.FirstOrDefault(e => e.Id == schoolClass.TeacherId);
                    SelectedYearLevel = YearLevels?.FirstOrDefault(e => e.Id == schoolClass.GradeId);
                    SelectedClassroom = Classrooms?.FirstOrDefault(e => e.Id == schoolClass.ClassroomId);
                    SelectedStream = Streams_?.FirstOrDefault(e => e.Id == schoolClass.StreamId);

                    MessageBox.Show(result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An unexpected error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                schoolClass.IsBusy = false;
                schoolClass.IsVisible = true;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Asks for confirmation, then sends a permanent delete for this class. On success it syncs
        /// the result and refetches the same three related tables as an update.
        /// </summary>
        [RelayCommand]
        public async Task DeleteData(SchoolClassModel schoolClass)
        {
            try
            {
                // The flags are set before the prompt, so choosing No still runs the finally
                // block, which shows the item again.
                schoolClass.IsVisible = false;
                schoolClass.IsBusy = true;
                _isInitialized = false;

                // Any answer other than Yes, including closing the box, cancels before credentials
                // are read or a request is made.
                if (MessageBox.Show("This action will permanently delete the record and any records connected to it so as to safeguard the integrity of the database.\n\nIt's safer to archive the record if it's linked to other data you may still need.\n\nAre you sure you want to permanently delete this record?", "Warning!", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                {
                    return;
                }

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var recordId = schoolClass.Id;
                if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                var result = await ApiDataDeletionHelper.DeleteAndSyncAsync(
                    new { entityType = "Class" },
                    "delete-data",
                    "classes",
                    apiKey,
                    schoolId.Value,
                    recordId,
                    _module
                );
                if (result.Success && result.DataJson != null)
                {
                    // The deletion result is synced as Class JSON before the related tables are
                    // refetched.
                    await LocalDbSyncHelper.SyncToLocalDbAsync<SchoolUI.Data.Entities.Class>(result.DataJson);

                    await RefetchData.ReloadTableAsync<SchoolUI.Data.Entities.Employee>("employees");
                    await RefetchData.ReloadTableAsync<SchoolUI.Data.Entities.EmployeeStation>("employee-stations");
                    await RefetchData.ReloadTableAsync<SchoolUI.Data.Entities.StudentClass>("student-classes");

                    // No selections are restored afterwards, since the deleted class's lookups are
                    // no longer needed.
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
                MessageBox.Show("An unexpected error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                schoolClass.IsBusy = false;
                schoolClass.IsVisible = true;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Opens the detail panel for a timetable entry and seeds EditPeriod and EditDay from the
        /// saved PeriodId and Day, so editing starts from stored values. A null entry changes
        /// nothing.
        /// </summary>
        [RelayCommand]
        void ToggleTimeDetails(TimeTableModel tm)
        {
            if (tm != null)
            {
                SelectedTimeDetail = tm;
                // EditPeriod becomes null when Periods is null or no period has this PeriodId.
                tm.EditPeriod = Periods?.FirstOrDefault(s => s.Id == tm.PeriodId);
                tm.EditDay = tm.Day;
                IsTimeDetailsVisible = true;

            }
            return;
        }

        [RelayCommand]
        void CloseTimeDetails()
        {
            IsTimeDetailsVisible = false;
            SelectedTimeDetail = null;
            return;
        }

        /// <summary>
        /// Returns the entry in TimeTablesTwo with this id. The result is null if the list is null
        /// or no entry matches.
        /// </summary>
        TimeTableModel? GetTimeClsById(int clsId) => TimeTablesTwo != null ? TimeTablesTwo.FirstOrDefault(b => b.Id == clsId) : null;

        /// <summary>
        /// Creates a schedule entry for the class in ChoiceClassId on the chosen Day and period and
        /// syncs it as ClassSchedule. It then rebuilds the page and reselects the class's lookups.
        /// This command uses page-level flags rather than a per-item model.
        /// </summary>
        [RelayCommand]
        public async Task AddTimeData()
        {
            try
            {
                // The page-level flags are set before validation, so the early returns below still
                // reach the finally block.
                IsVisible = false;
                IsBusy = true;
                _isInitialized = false;

                // Input validation
                if (string.IsNullOrWhiteSpace(Day) || !(ChoiceTimePeriod?.Id > 0))
                {
                    MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // Check API key
                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // classId is taken from ChoiceClassId as it stands; only Day and the period are
                // validated above.
                var payloadData = new
                {
                    schoolId = schoolId.Value,
                    classId = ChoiceClassId,
                    periodId = ChoiceTimePeriod?.Id,
                    day = Day
                };

                // No record id is passed because this call creates a new row rather than updating
                // one.
                var result = await ApiDataSaveHelper.SaveAndSyncAsync(
                    payloadData,
                    endpoint: "classschedules",
                    apiKey: apiKey,
                    schoolId: schoolId.Value,
                    _module
                );
                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<SchoolUI.Data.Entities.ClassSchedule>(result.DataJson);
                    await InitializeAsync();
                    var myclass = SchoolClasses?.FirstOrDefault(v => v.Id == ChoiceClassId);
                    // myclass is null if SchoolClasses is null or its filters hide the class, in
                    // which case each selection becomes whatever matches a null id.
                    SelectedSubject = Subjects?.FirstOrDefault(e => e.Id == myclass?.SubjectId);
                    SelectedEmployee = Employees?.FirstOrDefault(e => e.Id == myclass?.TeacherId);
                    SelectedYearLevel = YearLevels?.FirstOrDefault(e => e.Id == myclass?.GradeId);
                    SelectedClassroom = Classrooms?.FirstOrDefault(e => e.Id == myclass?.ClassroomId);

                    // Day is cleared only after a successful save; ChoiceTimePeriod keeps its
                    // value.
                    Day = string.Empty;

                    MessageBox.Show(result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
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
                // The schedule form is hidden on every path, so after a failed validation or
                // request the form closes while Day still holds its text.
                IsScheduleFormVisible = false;
                _isInitialized = true;
            }
        }
    }
}
