/*
 * Handles the grade, tuition, class and guardian records linked to a student, each kept both in a
 * local store and on a server. Every save calls a service twice: first the local method, then its
 * Http twin, whose result decides the message shown and whether that table's sync hash is written.
 * The add commands find the student from the search box, build a record with a new GUID, offer an
 * overwrite on a 409 conflict, then reload the list and clear the form. Refresh pulls the server
 * tables into SQLite when online before reloading, and the edit toggles keep one row per list open
 * at a time.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SchoolUI.Models;
using SchoolUI.Services;
using SchoolUI.Views;

namespace SchoolUI.PageModels;

public partial class StudentDetailPageModel : ObservableObject
{
    /// <summary>
    /// Rebuilds the page's record lists: it clears them, syncs when online, and then reloads
    /// grades, tuition, classes and guardians. The order matters, because reloading before the sync
    /// finished would show only the older local rows.
    /// </summary>
    [RelayCommand]
    async Task Refresh()
    {
        // The lists are emptied first so the loads below do not add duplicates of rows already
        // shown.
        Grades.Clear();
        GradeRecords.Clear();
        filterGradeRecords.Clear();
        SyncLock.Clear();
        SchoolYearOptions.Clear();
        GradeLevelOptions.Clear();

        // Server data is pulled into SQLite only when online. Offline, the loads below read only
        // the local copy.
        var oResult = await syncProcessorService.CheckInternet();
        // Online maps to 1 and offline to 2, and only 1 runs the sync. A check that reports
        // IsOnline false therefore goes straight to the local loads.
        int opResult = oResult.IsOnline ? 1 : 2;

        if (opResult == 1)
        {
            // Each table is synced one after another. All of them finish before any list is
            // reloaded, so the lists show the merged data.
            await syncProcessorService.SimpleSynchronizeSqlite("StudentGradeModel");
            await syncProcessorService.SimpleSynchronizeSqlite("StudentTuitionModel");
            await syncProcessorService.SimpleSynchronizeSqlite("StudentClassModel");
            await syncProcessorService.SimpleSynchronizeSqlite("GuardianModel");
        }
        // The four loads fill separate lists, so they run at the same time.
        await Task.WhenAll(LoadGradeData(), LoadTuitionData(), LoadClassData(), LoadGuardianData());
    }

    /// <summary>
    /// Flips whether the grade add form is shown. The grade add command also sets this flag to
    /// false once it finishes, so the form closes without a second toggle.
    /// </summary>
    [RelayCommand]
    void ToggleGradeFormVisibility()
    {
        IsGradeUpdateFormVisible = !IsGradeUpdateFormVisible;
    }

    [RelayCommand]
    void ToggleTuitionFormVisibility()
    {
        IsTuitionUpdateFormVisible = !IsTuitionUpdateFormVisible;
    }

    [RelayCommand]
    void ToggleClassFormVisibility()
    {
        IsClassUpdateFormVisible = !IsClassUpdateFormVisible;
    }

    /// <summary>
    /// A null row returns before any option list is loaded. Otherwise the year and term lists for
    /// both grades and tuition are loaded, because this row editor uses the same pickers as the
    /// tuition editor.
    /// </summary>
    [RelayCommand]
    async Task ToggleGradeEdit(StudentGradeModel item)
    {
        if (item == null) return;

        // Option lists are loaded before the row opens for editing, so its pickers have choices
        // when it appears.
        await Task.WhenAll(
        LoadSchoolYears(),
        LoadSchoolTerms(),
        LoadSchoolYearforTuitions(),
        LoadSchoolTermforTuitions()
        );

        // Only one row is in edit mode at a time. Every other row is closed before the chosen one
        // opens.
        foreach (var record in Grades)
        {
            record.IsUpdateEditVisible = false;
        }

        item.IsUpdateEditVisible = true;
    }

    [RelayCommand]
    async Task AddGradeData()
    {
        // Typed search text takes priority over an earlier selection. The first filtered student
        // whose ID contains the text, ignoring case, is used. No match sets the selection to null,
        // and the check below then rejects the form.
        if (!string.IsNullOrWhiteSpace(SearchText.Trim()))
        {
            // The first match in filteredItems order wins. With text "AB1" and students "XAB12"
            // then "AB19", for example, "XAB12" is chosen because it comes first and contains the
            // text.
            var student = filteredItems.FirstOrDefault(s =>
            s.StudentID.ToLower().Trim().Contains(SearchText.ToLower().Trim()));
            SelectedStudentfromSearch = student;
        }

        // Year and term are plain strings here. The tuition form uses selected objects instead.
        if (string.IsNullOrEmpty(SelectedStudentfromSearch?.StudentID)
            || string.IsNullOrEmpty(GradeSchoolYear)
            || string.IsNullOrEmpty(GradeSchoolTerm)
            || SelectedGradeLevel == null)
        {
            // Returning here skips the reset at the end of the method, so the user's entries stay
            // in the form to be corrected.
            MessageBox.Show("Please fill in all form fields");
            return;
        }

        // Each new record gets a fresh GUID, so two adds of the same data become two local rows
        // with different keys.
        var newStudentGrade = new StudentGradeModel()
        {
            StudentGradeGuid = Guid.NewGuid(),
            STGstudentid = SelectedStudentfromSearch?.StudentID,
            Year = GradeSchoolYear,
            Term = GradeSchoolTerm,
            Level = SelectedGradeLevel != null ? int.Parse(
                System.Text.RegularExpressions.Regex.Replace(
                    SelectedGradeLevel.Level.Trim(), @"\D", ""))
                    : null,
            IsCurrent = IsCurrentGrade
        };

        // The local copy is written before the server call. It is kept whether or not the server
        // accepts the record.
        await studentGradeService.AddItemAsync(newStudentGrade);
        // The result carries both a success flag and the HTTP status code. Only status 409 leads
        // to the overwrite question, and every other failure shows the plain failure message.
        var HttpResult = await studentGradeService.AddItemAsyncHttp(newStudentGrade);
        if (!HttpResult.Success)
        {
            // A 409 status means the server already holds a matching record. The local row is
            // already written, so only the server copy is overwritten, and only after the user
            // answers Yes. Answering No leaves the two copies different.
            if (HttpResult.StatusCode == 409)
            {
                var messageBoxResult = MessageBox.Show(
                    "Student ID already exists. Would you like to overwrite it?",
                    "Data Conflict",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question);

                if (messageBoxResult == MessageBoxResult.Yes)
                {
                    // The overwrite sends the record just built, with its new GUID, to the
                    // server's update call. The local store is not touched again here.
                    var Result = await studentGradeService.UpdateItemAsyncHttp(newStudentGrade);

                    if (!Result.Success)
                    {
                        MessageBox.Show("Failed to update grade data. Please try again.");
                    }
                    else
                    {
                        MessageBox.Show("Grade updated successfully.");
                    }
                }
            }
            else
            {
                MessageBox.Show("Failed to add grade data. Please try again.");
            }
        }
        else
        {
            MessageBox.Show("Grade added successfully.");

            // The sync hash is saved only when the first server add succeeds. The overwrite path
            // above does not save it.
            syncProcessorService.SaveSyncHashToLocalFile("StudentGradeModel");
        }
        // The list is reloaded and the form is cleared on every path, including failure and a
        // declined overwrite, so the user must re-enter the data to try again.
        await LoadGradeData();

        // SelectedStudentfromSearch is not cleared here. A later add with an empty search box will
        // therefore reuse this same student.
        SelectedStudentName = string.Empty;
        GradeSchoolYear = string.Empty;
        GradeSchoolTerm = string.Empty;
        IsCurrentGrade = false;
        SelectedGradeLevel = null;
        SearchText = string.Empty;

        IsGradeUpdateFormVisible = false;

    }

    /// <summary>
    /// Saves an edited grade row. Unlike the add form, it checks the row's own fields rather than
    /// the form fields, and it takes only the grade level from the form.
    /// </summary>
    [RelayCommand]
    async Task UpdateGradeData(StudentGradeModel item)
    {
        // A null item shows the same fill-in message as missing fields instead of returning
        // silently.
        if (item == null ||
            item.STGstudentid is null
            || item.Year is null
            || item.Term is null
            || item.Level is null)
        {
            MessageBox.Show("Please fill in all form fields");
            return;
        }
        if (SelectedGradeLevel is not null)
        {
            // The chosen grade level replaces the stored level only when one is selected.
            // Otherwise the edited item keeps its own Level. The null check above tests the value
            // from before this replacement.
            item.Level = int.Parse(
                System.Text.RegularExpressions.Regex.Replace(
                    SelectedGradeLevel.Level, @"\D", ""));
        }

        // The local update runs first and is kept even when the server update below fails.
        await studentGradeService.UpdateItemAsync(item);
        var HttpResult = await studentGradeService.UpdateItemAsyncHttp(item);
        if (!HttpResult.Success)
        {
            // On failure the row stays in edit mode, because IsUpdateEditVisible is cleared only
            // on success.
            MessageBox.Show("Failed to update grade data.  Please try again.");
        }
        else
        {
            MessageBox.Show("Grade updated successfully.");
            item.IsUpdateEditVisible = false;

            syncProcessorService.SaveSyncHashToLocalFile("StudentGradeModel");
        }
        // Clears the search selection so a later add does not reuse this student.
        SelectedStudentfromSearch = null;
        // The filtered student list is refreshed before the grade list reloads, on both the
        // success path and the failure path.
        await RefreshFilteredItems();
        await LoadGradeData();
    }

    /// <summary>
    /// Asks for confirmation first. Answering No, or any answer other than Yes, leaves both stores
    /// untouched.
    /// </summary>
    [RelayCommand]
    async Task ArchiveGradeData(StudentGradeModel item)
    {
        bool confirm = MessageBox.Show("Are you sure you want to archive this item?",
            "Confirmation", MessageBoxButton.YesNo) == MessageBoxResult.Yes;
        if (confirm)
        {
            // A record without a student ID is skipped silently, even after the user confirms.
            if (item.STGstudentid is null)
                return;

            // The local archive is done before the server call and is kept if the server call
            // fails.
            await studentGradeService.ArchiveItemAsync(item.StudentGradeGuid);
            var HttpResult = await studentGradeService.ArchiveItemAsyncHttp(item.StudentGradeGuid);
            if (!HttpResult.Success)
            {
                MessageBox.Show("Failed to archive grade data.  Please try again.");
            }
            else
            {

                MessageBox.Show("Grade archived successfully.");
                // Closes the row editor only after the server has accepted the archive.
                item.IsUpdateEditVisible = false;

                syncProcessorService.SaveSyncHashToLocalFile("StudentGradeModel");
            }

            // The filtered student list is refreshed as well as the grade list.
            await RefreshFilteredItems();
            await LoadGradeData();
        }
    }

    /// <summary>
    /// Mirrors the archive command and calls the service's unarchive pair. On failure the local
    /// unarchive is kept, just as in archiving.
    /// </summary>
    [RelayCommand]
    async Task UnarchiveGradeData(StudentGradeModel item)
    {
        bool confirm = MessageBox.Show("Are you sure you want to unarchive this item?",
            "Confirmation", MessageBoxButton.YesNo) == MessageBoxResult.Yes;
        if (confirm)
        {
            if (item.STGstudentid is null)
                return;

            await studentGradeService.UnarchiveItemAsync(item.StudentGradeGuid);
            var HttpResult = await studentGradeService.UnarchiveItemAsyncHttp(item.StudentGradeGuid);
            if (!HttpResult.Success)
            {
                MessageBox.Show("Failed to unarchive grade data.  Please try again.");
            }
            else
            {

                MessageBox.Show("Grade unarchived successfully.");
                item.IsUpdateEditVisible = false;

                syncProcessorService.SaveSyncHashToLocalFile("StudentGradeModel");
            }
            await RefreshFilteredItems();
            await LoadGradeData();
            // The archive list is reloaded too, because the restored record leaves it.
            await LoadArchiveGradeData();
        }
    }

    [RelayCommand]
    async Task DeleteGradeData(StudentGradeModel item)
    {
        bool confirm = MessageBox.Show("Are you sure you want to delete this item?",
            "Confirmation", MessageBoxButton.YesNo) == MessageBoxResult.Yes;
        if (confirm)
        {
            if (item.STGstudentid is null) return;

            await studentGradeService.DeleteItemAsync(item.StudentGradeGuid);
            // When this call fails, the local delete above has already happened, and the failure
            // message is the only sign that the two stores now differ.
            var Result = await studentGradeService.DeleteItemAsyncHttp(item.StudentGradeGuid);
            if (!Result.Success)
            {
                MessageBox.Show("Failed to delete grade data.  Please try again.");
            }
            else
            {
                MessageBox.Show("Grade deleted successfully.");
                item.IsUpdateEditVisible = false;

                syncProcessorService.SaveSyncHashToLocalFile("StudentGradeModel");
            }
            await LoadGradeData();
            // The deleted-items list is reloaded too, because the removed record appears there.
            await LoadDeleteGradeData();
        }
    }

    [RelayCommand]
    async Task AddStudentTuitionData()
    {
        if (!string.IsNullOrWhiteSpace(SearchText.Trim()))
        {
            var student = filteredItems.FirstOrDefault(s =>
            s.StudentID.ToLower().Trim().Contains(SearchText.ToLower().Trim()));
            SelectedStudentfromSearch = student;
        }

        // The balance is not among the required fields. Only the paid amount has to be set, and a
        // value of 0 counts as set because the test is for null.
        if (string.IsNullOrEmpty(SelectedStudentfromSearch?.StudentID) ||
            SelectedTuitionAddForm is null ||
            SelectedTuitionAddFormYear is null ||
            SelectedTuitionAddFormTerm is null ||
            TuitionAmountPaid is null)
        {
            MessageBox.Show("Please fill in all form fields");
            return;
        }

        var newStudentTuition = new StudentTuitionModel()
        {
            StudentTuitionGuid = Guid.NewGuid(),
            STTTGstudentid = SelectedStudentfromSearch?.StudentID,
            Year = SelectedTuitionAddFormYear.SchoolYear,
            Term = SelectedTuitionAddFormTerm.SchoolTerm,
            TuitionAmountBal = TuitionAmountBal,
            TuitionAmountPaid = TuitionAmountPaid,
            TuitionFormIDNumber = SelectedTuitionAddForm.FormIDNumber,
            Grade = SelectedTuitionAddFormGrade != null ? int.Parse(
                System.Text.RegularExpressions.Regex.Replace(
                    SelectedTuitionAddFormGrade.Level.Trim(), @"\D", ""))
                    : null
        };

        // Both calls receive the same record object, so the local and server copies share its
        // GUID.
        await studentTuitionService.AddItemAsync(newStudentTuition);
        var HttpResult = await studentTuitionService.AddItemAsyncHttp(newStudentTuition);
        if (!HttpResult.Success)
        {
            if (HttpResult.StatusCode == 409)
            {
                var messageBoxResult = MessageBox.Show(
                    "Student ID already exists. Would you like to overwrite it?",
                    "Data Conflict",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question);

                if (messageBoxResult == MessageBoxResult.Yes)
                {
                    var Result = await studentTuitionService.UpdateItemAsyncHttp(newStudentTuition);

                    if (!Result.Success)
                    {
                        MessageBox.Show("Failed to update tuition data. Please try again.");
                    }
                    else
                    {
                        MessageBox.Show("Tuition updated successfully.");
                    }
                }
            }
            else
            {
                MessageBox.Show("Failed to add tuition data. Please try again.");
            }
        }
        else
        {
            MessageBox.Show("Tuition added successfully.");

            syncProcessorService.SaveSyncHashToLocalFile("StudentTuitionModel");
        }

        // The reload and the reset below run after success, failure and a declined overwrite
        // alike.
        await LoadTuitionData();

        SelectedStudentName = string.Empty;
        SelectedTuitionAddFormYear = null;
        SelectedTuitionAddFormTerm = null;
        // Both amounts are reset to 0, not null, so the balance handler sees 0 paid.
        TuitionAmountPaid = 0;
        TuitionAmountBal = 0;

        SelectedTuitionAddForm = null;
        IsTuitionUpdateFormVisible = false;
        // The grade picker is cleared last, together with the rest of the add form.
        SelectedTuitionAddFormGrade = null;
        SearchText = string.Empty;
    }

    /// <summary>
    /// Works like the grade row toggle: it loads the same four option lists and then keeps just the
    /// chosen row of Tuitions in edit mode.
    /// </summary>
    [RelayCommand]
    async Task ToggleTuitionEdit(StudentTuitionModel item)
    {
        if (item == null) return;

        await Task.WhenAll(
        LoadSchoolYears(),
        LoadSchoolTerms(),
        LoadSchoolYearforTuitions(),
        LoadSchoolTermforTuitions()

        );

        foreach (var record in Tuitions)
        {
            record.IsUpdateEditVisible = false;
        }

        item.IsUpdateEditVisible = true;
    }

    [RelayCommand]
    async Task UpdateStudentTuitionData(StudentTuitionModel item)
    {
        // Tuition edits are not checked for empty fields before saving. Only the grade is
        // replaced, and only when one is chosen.
        if (SelectedTuitionAddFormGrade is not null)
        {
            // The edited row keeps its own grade when no grade is chosen in the picker.
            item.Grade = int.Parse(
            System.Text.RegularExpressions.Regex.Replace(
                SelectedTuitionAddFormGrade.Level.Trim(), @"\D", ""));
        }

        await studentTuitionService.UpdateItemAsync(item);
        // The local update above is kept even if this server update fails.
        var HttpResult = await studentTuitionService.UpdateItemAsyncHttp(item);
        if (!HttpResult.Success)
        {
            // On failure the editor stays open, but the form reset below still runs.
            MessageBox.Show("Failed to update tuition data.  Please try again.");
        }
        else
        {
            MessageBox.Show("Tuition updated successfully.");
            item.IsUpdateEditVisible = false;

            syncProcessorService.SaveSyncHashToLocalFile("StudentTuitionModel");
        }

        await LoadTuitionData();

        // The shared add form is cleared after an edit too, because the grade picker above is
        // shared with it.
        SelectedStudentName = string.Empty;
        SelectedTuitionAddFormYear = null;
        SelectedTuitionAddFormTerm = null;
        TuitionAmountPaid = 0;
        TuitionAmountBal = 0;

        SelectedTuitionAddForm = null;
        IsTuitionUpdateFormVisible = false;
        SelectedTuitionAddFormGrade = null;
        SearchText = string.Empty;
    }

    /// <summary>
    /// Archives a tuition record locally and then on the server. Afterwards only the tuition list
    /// is reloaded, with no filtered student refresh as the grade archive does.
    /// </summary>
    [RelayCommand]
    async Task ArchiveStudentTuitionData(StudentTuitionModel item)
    {
        bool confirm = MessageBox.Show("Are you sure you want to archive this item?",
            "Confirmation", MessageBoxButton.YesNo) == MessageBoxResult.Yes;
        if (confirm)
        {
            if (item.STTTGstudentid is null)
                return;

            await studentTuitionService.ArchiveItemAsync(item.StudentTuitionGuid);
            var HttpResult = await studentTuitionService.ArchiveItemAsyncHttp(item.StudentTuitionGuid);
            if (!HttpResult.Success)
            {
                MessageBox.Show("Failed to archive tuition data.  Please try again.");
            }
            else
            {
                MessageBox.Show("Tuition archived successfully.");
                item.IsUpdateEditVisible = false;

                syncProcessorService.SaveSyncHashToLocalFile("StudentTuitionModel");
            }

            await LoadTuitionData();
        }
    }

    /// <summary>
    /// Restores an archived tuition record and reloads both the tuition list and the archive list,
    /// so the record moves from one to the other.
    /// </summary>
    [RelayCommand]
    async Task UnarchiveStudentTuitionData(StudentTuitionModel item)
    {
        bool confirm = MessageBox.Show("Are you sure you want to unarchive this item?",
            "Confirmation", MessageBoxButton.YesNo) == MessageBoxResult.Yes;
        if (confirm)
        {
            if (item.STTTGstudentid is null)
                return;

            await studentTuitionService.UnarchiveItemAsync(item.StudentTuitionGuid);
            var HttpResult = await studentTuitionService.UnarchiveItemAsyncHttp(item.StudentTuitionGuid);
            if (!HttpResult.Success)
            {
                MessageBox.Show("Failed to unarchive tuition data.  Please try again.");
            }
            else
            {
                MessageBox.Show("Tuition unarchived successfully.");
                item.IsUpdateEditVisible = false;

                syncProcessorService.SaveSyncHashToLocalFile("StudentTuitionModel");
            }
            await LoadTuitionData();
            await LoadArchiveTuitionData();
        }
    }

    /// <summary>
    /// Deletes locally first, then on the server, and reloads the deleted-items list as well as the
    /// tuition list.
    /// </summary>
    [RelayCommand]
    async Task DeleteStudentTuitionData(StudentTuitionModel item)
    {
        bool confirm = MessageBox.Show("Are you sure you want to delete this item?",
            "Confirmation", MessageBoxButton.YesNo) == MessageBoxResult.Yes;
        if (confirm)
        {
            if (item.STTTGstudentid is null)
                return;

            await studentTuitionService.DeleteItemAsync(item.StudentTuitionGuid);
            var HttpResult = await studentTuitionService.DeleteItemAsyncHttp(item.StudentTuitionGuid);
            if (!HttpResult.Success)
            {
                MessageBox.Show("Failed to delete tuition data.  Please try again.");
            }
            else
            {
                MessageBox.Show("Tuition deleted successfully.");
                item.IsUpdateEditVisible = false;

                syncProcessorService.SaveSyncHashToLocalFile("StudentTuitionModel");
            }
            await LoadTuitionData();
            await LoadDeleteTuitionData();
        }
    }

    [RelayCommand]
    async Task AddStudentClassData()
    {
        if (!string.IsNullOrWhiteSpace(SearchText.Trim()))
        {
            var student = filteredItems.FirstOrDefault(s =>
            s.StudentID.ToLower().Trim().Contains(SearchText.ToLower().Trim()));
            SelectedStudentfromSearch = student;
        }

        // A class needs both a selected class object and a class ID text. Only the class GUID and
        // the student ID are stored.
        if (string.IsNullOrEmpty(SelectedStudentfromSearch?.StudentID)
            || SelectedClassAddForm is null || string.IsNullOrEmpty(SchoolClassAddFormID))
        {
            MessageBox.Show("Please fill in all form fields");
            return;
        }

        // SClSCggid comes from the selected class object, not from the class ID text typed in the
        // form.
        var newStudenClass = new StudentClassModel()
        {
            StudentClassGuid = Guid.NewGuid(),
            SClSCggid = SelectedClassAddForm.SchoolClassGuid,
            SClStudentid = SelectedStudentfromSearch?.StudentID
        };

        // The local link is saved even if the server rejects it or the user declines the
        // overwrite.
        await classPlusStudentService.AddItemAsync(newStudenClass);
        var HttpResult = await classPlusStudentService.AddItemAsyncHttp(newStudenClass);
        if (!HttpResult.Success)
        {
            if (HttpResult.StatusCode == 409)
            {
                var messageBoxResult = MessageBox.Show(
                    "Student ID already exists. Would you like to overwrite it?",
                    "Data Conflict",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question);

                if (messageBoxResult == MessageBoxResult.Yes)
                {
                    var Result = await classPlusStudentService.UpdateItemAsyncHttp(newStudenClass);

                    if (!Result.Success)
                    {
                        MessageBox.Show("Failed to update class data. Please try again.");
                    }
                    else
                    {
                        MessageBox.Show("Class updated successfully.");
                    }
                }
            }
            else
            {
                MessageBox.Show("Failed to add class data. Please try again.");
            }
        }
        else
        {
            MessageBox.Show("Class added successfully.");

            syncProcessorService.SaveSyncHashToLocalFile("StudentClassModel");
        }

        // The class list is reloaded and the form cleared on every path that reaches here.
        await LoadClassData();

        SelectedStudentName = string.Empty;
        SchoolClassAddFormID = string.Empty;
        SelectedClassAddForm = null;
        IsClassUpdateFormVisible = false;

        SearchText = string.Empty;

    }

    /// <summary>
    /// Unlike the grade and tuition toggles, this loads no option lists. It contains no await, so
    /// it finishes before returning.
    /// </summary>
    [RelayCommand]
    async Task ToggleStudentClassEdit(StudentClassModel item)
    {
        if (item == null) return;

        foreach (var record in Classes)
        {
            record.IsUpdateEditVisible = false;
        }

        item.IsUpdateEditVisible = true;
    }

    /// <summary>
    /// Saves an edited class link locally and then on the server. The row leaves edit mode only
    /// when the server accepts the change.
    /// </summary>
    [RelayCommand]
    async Task UpdateStudentClassData(StudentClassModel item)
    {
        // The class record is saved exactly as edited, with no field checks.
        await classPlusStudentService.UpdateItemAsync(item);
        var HttpResult = await classPlusStudentService.UpdateItemAsyncHttp(item);
        if (!HttpResult.Success)
        {
            MessageBox.Show("Failed to update class data.  Please try again.");
        }
        else
        {
            MessageBox.Show("Class updated successfully.");
            item.IsUpdateEditVisible = false;

            syncProcessorService.SaveSyncHashToLocalFile("StudentClassModel");
        }

        await LoadClassData();
    }

    /// <summary>
    /// Asks for confirmation, skips rows without a student ID, then archives the link by GUID
    /// locally and then on the server.
    /// </summary>
    [RelayCommand]
    async Task ArchiveStudentClassData(StudentClassModel item)
    {
        bool confirm = MessageBox.Show("Are you sure you want to archive this item?",
            "Confirmation", MessageBoxButton.YesNo) == MessageBoxResult.Yes;
        if (confirm)
        {
            if (item.SClStudentid is null)
                return;

            await classPlusStudentService.ArchiveItemAsync(item.StudentClassGuid);
            var HttpResult = await classPlusStudentService.ArchiveItemAsyncHttp(item.StudentClassGuid);
            if (!HttpResult.Success)
            {
                MessageBox.Show("Failed to archive class data.  Please try again.");
            }
            else
            {
                MessageBox.Show("Class archived successfully.");
                item.IsUpdateEditVisible = false;

                syncProcessorService.SaveSyncHashToLocalFile("StudentClassModel");
            }
            await LoadClassData();
        }
    }

    /// <summary>
    /// Restores an archived class link and reloads both the class list and the archive list.
    /// </summary>
    [RelayCommand]
    async Task UnarchiveStudentClassData(StudentClassModel item)
    {
        bool confirm = MessageBox.Show("Are you sure you want to unarchive this item?",
            "Confirmation", MessageBoxButton.YesNo) == MessageBoxResult.Yes;
        if (confirm)
        {
            if (item.SClStudentid is null)
                return;

            await classPlusStudentService.UnarchiveItemAsync(item.StudentClassGuid);
            var HttpResult = await classPlusStudentService.UnarchiveItemAsyncHttp(item.StudentClassGuid);
            if (!HttpResult.Success)
            {
                MessageBox.Show("Failed to unarchive class data.  Please try again.");
            }
            else
            {
                MessageBox.Show("Class unarchived successfully.");
                item.IsUpdateEditVisible = false;

                syncProcessorService.SaveSyncHashToLocalFile("StudentClassModel");
            }
            await LoadClassData();
            await LoadArchiveClassData();
        }
    }

    /// <summary>
    /// Deletes the class link by GUID locally and then on the server, then reloads the class list
    /// and the deleted-items list.
    /// </summary>
    [RelayCommand]
    async Task DeleteStudentClassData(StudentClassModel item)
    {
        bool confirm = MessageBox.Show("Are you sure you want to delete this item?",
            "Confirmation", MessageBoxButton.YesNo) == MessageBoxResult.Yes;
        if (confirm)
        {
            if (item.SClStudentid is null)
                return;

            await classPlusStudentService.DeleteItemAsync(item.StudentClassGuid);
            var HttpResult = await classPlusStudentService.DeleteItemAsyncHttp(item.StudentClassGuid);
            if (!HttpResult.Success)
            {
                MessageBox.Show("Failed to delete class data.  Please try again.");
            }
            else
            {
                MessageBox.Show("Class deleted successfully.");
                item.IsUpdateEditVisible = false;

                syncProcessorService.SaveSyncHashToLocalFile("StudentClassModel");
            }
            await LoadClassData();
            await LoadDeleteClassData();
        }
    }

    /// <summary>
    /// Shows the details of one exit slip by hiding the details of every slip in Exiteds and then
    /// showing the chosen one.
    /// </summary>
    [RelayCommand]
    public void ToggleDetails(ExitSlipModel item)
    {
        if (item == null) return;

        foreach (var record in Exiteds)
            record.IsDetailsVisible = false;

        item.IsDetailsVisible = true;
        // The details panel is only opened here and is never closed by this method.
        IsStudentDetailsVisible = true;
    }

    /// <summary>
    /// Works the same way for health records and sets the same IsStudentDetailsVisible flag as the
    /// exit slip toggle.
    /// </summary>
    [RelayCommand]
    public void ToggleHealthDetails(HealthcareModel item)
    {
        if (item == null) return;

        foreach (var record in Healths)
            record.IsDetailsVisible = false;

        item.IsDetailsVisible = true;
        IsStudentDetailsVisible = true;
    }

    /// <summary>
    /// Flips whether the guardian add form is shown. The add command sets it back to false when it
    /// finishes.
    /// </summary>
    [RelayCommand]
    void ToggleGuardianFormVisibility()
    {
        IsGuardianUpdateFormVisible = !IsGuardianUpdateFormVisible;
    }


    [RelayCommand]
    async Task AddGuardianData()
    {
        if (!string.IsNullOrWhiteSpace(SearchText.Trim()))
        {
            var student = filteredItems.FirstOrDefault(s =>
            s.StudentID.ToLower().Trim().Contains(SearchText.ToLower().Trim()));
            SelectedStudentfromSearch = student;
        }

        // This empty value is always replaced by the built ID before it is used.
        string fullguardianID = string.Empty;
        // Only "Female", trimmed and in any letter case, gives '2'. Every other value, including
        // null, gives '1'.
        char sex = "Female".Equals(GuardianSex?.Trim(), StringComparison.OrdinalIgnoreCase) ? '2' : '1';

        // Guardian ID is the local ID, then a sex digit, then StudentSyear without its first two
        // characters. For example, local ID "0045", sex "Female" and StudentSyear "1234" give
        // "0045" + "2" + "34" = "0045234". It is built before the form check below.
        fullguardianID = GuardianLocalID + sex + StudentSyear[2..];

        // StudentSyear is not among the checked fields. It is used before this check, so a value
        // shorter than two characters throws before any message is shown.
        if (string.IsNullOrEmpty(SelectedStudentfromSearch?.StudentID)
            || string.IsNullOrEmpty(GuardianName)
            || string.IsNullOrEmpty(GuardianLocalID)
            || string.IsNullOrEmpty(GuardianSex)
            || string.IsNullOrEmpty(GuardianIDNumber)
            || string.IsNullOrEmpty(GuardianRelation)
            || string.IsNullOrEmpty(GuardianContactNumber))
        {
            MessageBox.Show("Please fill in all form fields");
            return;
        }

        // The text fields are trimmed, but the guardian ID uses GuardianLocalID untrimmed, so
        // spaces typed there end up inside the ID.
        var newGuardian = new GuardianModel()
        {
            GuardianGuid = Guid.NewGuid(),
            GDguardianid = fullguardianID,

            GDgdStudentid = SelectedStudentfromSearch?.StudentID,
            Name = GuardianName.Trim(),
            Sex = GuardianSex.Trim(),
            Relation = GuardianRelation.Trim(),
            IDNumber = GuardianIDNumber.Trim(),
            ContactNumber = GuardianContactNumber.Trim()
        };

        // The local guardian row is written before the server call and is kept whatever the server
        // answers.
        await guardianService.AddItemAsync(newGuardian);
        var HttpResult = await guardianService.AddItemAsyncHttp(newGuardian);
        if (!HttpResult.Success)
        {
            if (HttpResult.StatusCode == 409)
            {
                // This conflict message names the guardian ID, not the student ID as the other add
                // commands do.
                var messageBoxResult = MessageBox.Show(
                    "Guardian ID already exists. Would you like to overwrite it?",
                    "Data Conflict",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question);

                if (messageBoxResult == MessageBoxResult.Yes)
                {
                    var Result = await guardianService.UpdateItemAsyncHttp(newGuardian);

                    if (!Result.Success)
                    {
                        MessageBox.Show("Failed to update guardian data. Please try again.");
                    }
                    else
                    {
                        MessageBox.Show("Guardian updated successfully.");
                    }
                }
            }
            else
            {
                MessageBox.Show("Failed to add guardian data. Please try again.");
            }
        }
        else
        {
            MessageBox.Show("Guardian added successfully.");

            syncProcessorService.SaveSyncHashToLocalFile("GuardianModel");
        }

        // The guardian list is reloaded on every path, before the form is cleared.
        await LoadGuardianData();

        SelectedStudentName = string.Empty;
        GuardianName = string.Empty;
        // GuardianID is cleared here, but the stored ID came from GuardianLocalID above.
        GuardianID = string.Empty;
        GuardianIDNumber = string.Empty;
        GuardianRelation = string.Empty;
        GuardianContactNumber = string.Empty;
        // Sex is reset to null, not to an empty string. It still fails the empty check on the next
        // add until a value is picked, and it still gives sex digit '1'.
        GuardianSex = null;
        GuardianLocalID = string.Empty;

        IsGuardianUpdateFormVisible = false;
        SearchText = string.Empty;

    }

    /// <summary>
    /// Keeps one guardian row in edit mode at a time. No option lists are loaded first, and nothing
    /// is awaited.
    /// </summary>
    [RelayCommand]
    void ToggleGuardianEdit(GuardianModel item)
    {
        if (item == null) return;

        foreach (var record in Guardians)
        {
            record.IsUpdateEditVisible = false;
        }

        item.IsUpdateEditVisible = true;
    }

    /// <summary>
    /// Saves an edited guardian row. The check reads the row's own fields, including the linked
    /// student ID, and not the add form.
    /// </summary>
    [RelayCommand]
    async Task UpdateGuardianData(GuardianModel item)
    {
        // Updates keep the existing GDguardianid. The ID is built only when a guardian is first
        // added.
        if (string.IsNullOrEmpty(item.Name)
            || string.IsNullOrEmpty(item.Sex)
            || string.IsNullOrEmpty(item.IDNumber)
            || string.IsNullOrEmpty(item.Relation)
            || string.IsNullOrEmpty(item.ContactNumber)
            || string.IsNullOrEmpty(item.GDgdStudentid))
        {
            MessageBox.Show("Please fill in all form fields in the detailed grid");
            return;
        }

        // The local update is kept even when the server update fails. Only success closes the
        // editor and saves the sync hash.
        await guardianService.UpdateItemAsync(item);
        var HttpResult = await guardianService.UpdateItemAsyncHttp(item);
        if (!HttpResult.Success)
        {
            MessageBox.Show("Failed to update guardian data.  Please try again.");
        }
        else
        {
            MessageBox.Show("Guardian updated successfully.");
            item.IsUpdateEditVisible = false;


            syncProcessorService.SaveSyncHashToLocalFile("GuardianModel");
        }
        // Reloading after both success and failure keeps the list in step with the local store,
        // which has already been updated.
        await LoadGuardianData();
    }
}
