/*
 * Adds relay commands to the student detail page model that change guardian and student rows in
 * the database and move sliding panels in the main window and the EyeScreening window. Each data
 * command opens its own SchooldbContext, finds the row by Id, changes or removes it, and saves. It
 * then writes an activity log entry tagged with the machine name and the last known IP, or
 * SettingModel.DefaultString() when no IP is known. Panel commands find windows through
 * Application.Current and animate a grid's margin between an on-screen and an off-screen
 * thickness. UpdateStudentData ends by calling PrefillEdit, which turns a student's stored ids
 * into selected lookup items, with "Select" placeholders where nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.EntityFrameworkCore;
using Microsoft.Win32;
using SchoolUI.Data;
using SchoolUI.Data.Entities;
using SchoolUI.Extensions;
using SchoolUI.Models;
using SchoolUI.Utilities;
using Button = System.Windows.Controls.Button;
using Image = System.Drawing.Image;
using Rectangle = System.Drawing.Rectangle;
using TextBox = System.Windows.Controls.TextBox;

namespace SchoolUI.PageModels;

public partial class StudentDetailPageModel : ObservableObject {
    /// <summary>
    /// Soft delete: the guardian row stays in the table with IsDeleted set to true. A null guardian
    /// returns at once, and if no row has the Id, nothing is saved or logged.
    /// </summary>
    [RelayCommand]
    private async Task ArchiveGuardianData(GuardianModel guardian) {
        if (guardian is null) return;

        // A new context for each call, disposed asynchronously when the method returns, so no
        // tracked entities carry over from one command to the next.
        await using var _context = new SchooldbContext();
        var existingUser = await _context.Guardians.FirstOrDefaultAsync(p => p.Id == guardian.Id);
        if (existingUser is not null) {
            existingUser.IsDeleted = true;
            // Update marks the whole entity as modified, so every mapped column is written back,
            // not only IsDeleted.
            _context.Guardians.Update(existingUser);
            await _context.SaveChangesAsync();

            // Log the event
            var String = SettingModel.DefaultString();

            // The log entry is written only after SaveChangesAsync has completed. The source text
            // is the machine name followed by the last known IP, or the default setting string
            // when that IP is null.
            var update_log =
                await SchoolUI.Services.LogServiceHelper.AddActivityLog(new LogModel(
                    $"Deleted parent {guardian.GuardianName} to the system with Id={guardian.Id}.",
                    $"{Environment.MachineName} from {AppSettings.Instance.LastKnownIp ?? String}", "Infomational",
                    _module));
        }
    }
    /// <summary>
    /// Reverses ArchiveGuardianData and also clears DateDeleted and QuitReason and sets IsWorking
    /// to true, so the guardian comes back as an active record.
    /// </summary>
    [RelayCommand]
    private async Task UnarchiveGuardianData(GuardianModel guardian) {
        if (guardian is null) return;

        await using var _context = new SchooldbContext();
        var existingUser = await _context.Guardians.FirstOrDefaultAsync(p => p.Id == guardian.Id);
        if (existingUser is not null) {
            existingUser.IsDeleted = false;
            existingUser.DateDeleted = null;
            existingUser.QuitReason = null;
            existingUser.IsWorking = true;
            _context.Guardians.Update(existingUser);
            await _context.SaveChangesAsync();

            // Log the event
            var String = SettingModel.DefaultString();

            var update_log =
                await SchoolUI.Services.LogServiceHelper.AddActivityLog(new LogModel(
                    $"Deleted parent {guardian.GuardianName} to the system with Id={guardian.Id}.",
                    $"{Environment.MachineName} from {AppSettings.Instance.LastKnownIp ?? String}", "Infomational",
                    _module));
        }
    }
    /// <summary>
    /// Hard delete: Remove followed by SaveChangesAsync takes the row out of the table, whereas the
    /// archive command keeps it behind a flag.
    /// </summary>
    [RelayCommand]
    private async Task DeleteGuardianData(GuardianModel guardian) {
        if (guardian is null) return;
        await using var _context = new SchooldbContext();
        var existingUser = await _context.Guardians.FirstOrDefaultAsync(p => p.Id == guardian.Id);
        if (existingUser is not null) {
            _context.Guardians.Remove(existingUser);
            await _context.SaveChangesAsync();

            // Log the event
            var String = SettingModel.DefaultString();

            var update_log =
                await SchoolUI.Services.LogServiceHelper.AddActivityLog(new LogModel(
                    $"Deleted parent {guardian.GuardianName} to the system with Id={guardian.Id}.",
                    $"{Environment.MachineName} from {AppSettings.Instance.LastKnownIp ?? String}", "Infomational",
                    _module));
        }
    }

    /// <summary>
    /// Slides the main content area out to the right. If the current content's DataContext is
    /// already a StudentInfoPageModel, only its busy flag is cleared. Otherwise a new
    /// StudentInfoPage is built around this model's students.
    /// </summary>
    [RelayCommand]
    private void CloseStudentDetails(StudentModel model) {
           if (model is null) return;
           var studentIndex = Students.IndexOf(model);
           // Nothing happens when the student is not in the list at all, where IndexOf gives -1.
           if (studentIndex >= 0) {
               var mainWindow = Application.Current.MainWindow as MainWindow;
               if (mainWindow != null) {
                   object contextValue = mainWindow.MainContentArea.DataContext;
                   if (contextValue is StudentInfoPageModel studentPage) {
                       studentPage.IsScreenBusy = false;
                   } else {
                       // The ObservableCollection constructor copies the items into a new
                       // collection. Adding to or removing from one list does not show in the
                       // other, but both lists hold the same StudentModel objects.
                       mainWindow.MainContentArea.Content = new StudentInfoPage {
                           DataContext = new StudentInfoPageModel {
                               IsListVisible = true, IsScreenBusy = false,
                               Students = new ObservableCollection<StudentModel>(Students),
                               PageTitle = AppSettings.Instance.StudentsPageName
                           }
                       };
                   }

                   // The left margin stays at 1100 and the top at 32, while the right margin goes
                   // from 0 to -1100.
                   SlideAnimationHelper.AnimateMarginChange(mainWindow.MainContentArea, new Thickness(1100, 32, 0, 0),
                       new Thickness(1100, 32, -1100, 0));
               }
           }
    }

    /// <summary>
    /// Puts a new StudentDetailPage into the main content area and slides the area in, moving the
    /// right margin from -1100 to 0. The page is set to Hidden before the animation, and this
    /// method does not make it visible again.
    /// </summary>
    [RelayCommand]
    private void ToggleStudentDetails() {
        var mainWindow = Application.Current.MainWindow as MainWindow;
        if (mainWindow != null)
        {
            var studentPage = new StudentDetailPage();
            studentPage.Visibility = Visibility.Hidden;
            mainWindow.MainContentArea.Content = studentPage;
            SlideAnimationHelper.AnimateMarginChange(mainWindow.MainContentArea, new Thickness(0, 32, -1100, 0),
                new Thickness(0, 32, 0, 0));
        }
    }

    /// <summary>
    /// Copies the edited model's fields onto the tracked entity, saves, resets the edit UI and logs
    /// the change. A null student, or an Id with no row, does nothing.
    /// </summary>
    [RelayCommand]
    private async Task UpdateStudentData(StudentModel student) {
        if (student is null) return;

        await using var _context = new SchooldbContext();
        var existingUser = await _context.Students.FindAsync(student.Id);
        if (existingUser != null) {
            existingUser.EntryId = student.EntryId;
            existingUser.StudentName = student.StudentName;
            // The date of birth goes through the FormatDate extension before it is stored, so the
            // column holds that formatted value rather than the model's raw one.
            existingUser.DateOfBirth = student.DateOfBirth.FormatDate();
            existingUser.AdmissionNumber = student.AdmissionNumber;
            existingUser.Address = student.Address;
            existingUser.Gender = student.Gender;
            existingUser.GuardianId = student.GuardianId;
            existingUser.Nationality = student.Nationality;
            existingUser.AdmissionYear = student.AdmissionYear;
            existingUser.YaId = student.YaId;
            existingUser.TamId = student.TamId;
            existingUser.ResidenceArea = student.ResidenceArea;
            // The model's StudentImage is stored in the entity's Imagepath column.
            existingUser.Imagepath = student.StudentImage;
            existingUser.PhoneNumber = student.PhoneNumber;
            existingUser.SeatingPlaceId = student.SeatingPlaceId;
            existingUser.ClassId = student.ClassId;
            existingUser.TotalTuition = student.TotalTuition;
            existingUser.TotalPaid = student.TotalPaid;
            // Balance is always recomputed from the saved totals, and any balance on the model is
            // ignored. For example, a tuition of 500 with 200 paid stores a balance of 300.
            existingUser.Balance = (existingUser.TotalTuition - existingUser.TotalPaid);

            _context.Students.Update(existingUser);
            await _context.SaveChangesAsync();

            // This part assumes three things: the main window's content has a StudentInfoPageModel
            // as DataContext, an EyeScreening window is open with a StudentDetailPageModel as
            // DataContext, and that window contains elements named editFormGrid and toggleButton.
            var mainGrid = Application.Current.MainWindow as MainWindow;
            var EyeWindow = Application.Current.Windows.OfType<EyeScreening>().FirstOrDefault();
            var studentInfoPage = mainGrid.MainContentArea.DataContext as StudentInfoPageModel;
            var detailsPage = EyeWindow.DataContext as StudentDetailPageModel;
            var editFormGrid = EyeWindow.FindName("editFormGrid") as Grid;
            var toggleButton = EyeWindow.FindName("toggleButton") as ToggleButton;

            studentInfoPage!.PageTitle = AppSettings.Instance.StudentsPageName;
            // Leaves edit mode: it clears the class list, sets IsEditable to false on every
            // student, unchecks the toggle, and slides the edit form grid from off-screen left
            // (-1100) to a zero side margin.
            detailsPage.StudentClasses.Clear();
            detailsPage.Students.ForEach(x => x.IsEditable = false);
            toggleButton.IsChecked = false;
            SlideAnimationHelper.AnimateMarginChange(editFormGrid, new Thickness(-1100, 32, 1100, 0),
                new Thickness(0, 32, 0, 0));

            // Log the event
            var String = SettingModel.DefaultString();

            var update_log =
                await SchoolUI.Services.LogServiceHelper.AddActivityLog(new LogModel(
                    $"Updated student {student.StudentName} on the system with Id={student.Id}.",
                    $"{Environment.MachineName} from {AppSettings.Instance.LastKnownIp ?? String}", "Infomational",
                    _module));

            // Finds the student with the same Id in the details page's list, then the matching
            // object in the info page's list, and passes that object to PrefillEdit. PrefillEdit
            // reads its Id and looks the student up again in its own Students.
            await detailsPage.PrefillEdit(studentInfoPage.Students.FirstOrDefault(y => y.Id == detailsPage.Students.FirstOrDefault(x => x.Id == student.Id).Id));
        }
    }

    /// <summary>
    /// Soft delete for a student: only IsDeleted is set, and the row stays in the table.
    /// </summary>
    [RelayCommand]
    private async Task ArchiveStudentData(StudentModel student) {
        if (student is null) return;

        await using var _context = new SchooldbContext();
        var existingUser = await _context.Students.FirstOrDefaultAsync(p => p.Id == student.Id);
        if (existingUser is not null)
        {
            existingUser.IsDeleted = true;
            _context.Students.Update(existingUser);
            await _context.SaveChangesAsync();

            // Log the event
            var String = SettingModel.DefaultString();

            var update_log =
                await SchoolUI.Services.LogServiceHelper.AddActivityLog(new LogModel(
                    $"Deleted student {student.StudentName} to the system with Id={student.Id}.",
                    $"{Environment.MachineName} from {AppSettings.Instance.LastKnownIp ?? String}", "Infomational",
                    _module));
        }
    }
    /// <summary>
    /// Besides clearing IsDeleted, it resets DateDeleted and IsTransferred, so a student who was
    /// archived as transferred comes back as a current student.
    /// </summary>
    [RelayCommand]
    private async Task UnarchiveStudentData(StudentModel student) {
        if (student is null) return;

        await using var _context = new SchooldbContext();
        var existingUser = await _context.Students.FirstOrDefaultAsync(p => p.Id == student.Id);
        if (existingUser is not null) {
            existingUser.IsDeleted = false;
            existingUser.DateDeleted = null;
            existingUser.IsTransferred = false;
            _context.Students.Update(existingUser);
            await _context.SaveChangesAsync();

            // Log the event
            var String = SettingModel.DefaultString();

            var update_log =
                await SchoolUI.Services.LogServiceHelper.AddActivityLog(new LogModel(
                    $"Deleted student {student.StudentName} to the system with Id={student.Id}.",
                    $"{Environment.MachineName} from {AppSettings.Instance.LastKnownIp ?? String}", "Infomational",
                    _module));
        }
    }
    /// <summary>
    /// Removes the student row from the table permanently, unlike ArchiveStudentData.
    /// </summary>
    [RelayCommand]
    private async Task DeleteStudentData(StudentModel student) {
        if (student is null) return;
        await using var _context = new SchooldbContext();
        var existingUser = await _context.Students.FirstOrDefaultAsync(p => p.Id == student.Id);
        if (existingUser is not null) {
            _context.Students.Remove(existingUser);
            await _context.SaveChangesAsync();

            // Log the event
            var String = SettingModel.DefaultString();

            var update_log =
                await SchoolUI.Services.LogServiceHelper.AddActivityLog(new LogModel(
                    $"Deleted student {student.StudentName} to the system with Id={student.Id}.",
                    $"{Environment.MachineName} from {AppSettings.Instance.LastKnownIp ?? String}", "Infomational",
                    _module));
        }
    }

    /// <summary>
    /// Slides the EyeScreening window's additionFormGrid in from the left, moving its margin from
    /// (-1100, 32, 1100, 0) to (0, 32, 0, 0). It needs an open EyeScreening window that contains a
    /// grid with that name.
    /// </summary>
    [RelayCommand]
    private void AdditionForm(string log) {
        var mainGrid = Application.Current.MainWindow as MainWindow;
        var EyeWindow = Application.Current.Windows.OfType<EyeScreening>().FirstOrDefault();

        // Retrieve the grid object using its name
        var additionFormGrid = EyeWindow.FindName("additionFormGrid") as Grid;

        SlideAnimationHelper.AnimateMarginChange(additionFormGrid, new Thickness(-1100, 32, 1100, 0),
            new Thickness(0, 32, 0, 0));
    }

    /// <summary>
    /// The reverse of AdditionForm: it animates the same grid back to the off-screen left margin.
    /// </summary>
    [RelayCommand]
    private void CloseAdditions() {
        var mainGrid = Application.Current.MainWindow as MainWindow;
        var EyeWindow = Application.Current.Windows.OfType<EyeScreening>().FirstOrDefault();
        var additionFormGrid = EyeWindow.FindName("additionFormGrid") as Grid;

        SlideAnimationHelper.AnimateMarginChange(additionFormGrid, new Thickness(0, 32, 0, 0),
            new Thickness(-1100, 32, 1100, 0));
    }

    /// <summary>
    /// Accepts either a DataListItem whose Tag holds the student Id or a StudentModel whose Id is
    /// used. Any other argument, including null, leaves studentName empty and returns without
    /// changes. For example, a Tag of 42 becomes "42" and is then parsed back to 42.
    /// </summary>
    [RelayCommand]
    public async Task PrefillEdit(object obj = null)
    {
        var studentName = string.Empty;
        if (obj is DataListItem item)
        {
            studentName = item.Tag.ToString();
        }
        else if (obj is StudentModel model)
        {
            studentName = model.Id.ToString();
        }

        if (string.IsNullOrEmpty(studentName))
            return;

        // int.Parse throws a FormatException when the text is not an integer, so a non-numeric Tag
        // stops the command here.
        var student = Students.FirstOrDefault(x => x.Id == int.Parse(studentName)) ??
                      Students.FirstOrDefault(x => x.Id == int.Parse(studentName));
        // Debug.Assert is checked only in debug builds. In a release build, a student that is not
        // found fails on the next line instead.
        Debug.Assert(student != null, nameof(student) + " != null");

        // Ids of zero or below become null. Comparing a lookup's int Id with null is never true,
        // so those fields fall back to their "Select" placeholders.
        int? guardian_identity = (student.GuardianId <= 0) ? null : student.GuardianId;
        int? guardian_tp = (student.GuardianTypeId <= 0) ? null : student.GuardianTypeId;
        int? yearId = (student.YaId <= 0) ? null : student.YaId;
        // The level comes from the first cached class entry for this student, and its GradeId text
        // is parsed to an int. For example, "3" gives 3, and a missing entry gives null.
        int? levelId = AppCache.StudentClasses.FirstOrDefault(x => x.StudentId == student.Id)?.GradeId is null
            ? null
            : int.Parse(AppCache.StudentClasses
                .FirstOrDefault(x => x.StudentId == student.Id)?.GradeId);
        // The tuition is matched by amount, not by id, so the first cached tuition type whose
        // Amount equals the student's TotalTuition is chosen.
        int? tuitionId = AppCache.TuitionTypes.FirstOrDefault(x => x.Amount == student.TotalTuition)?.Id is null
            ? null
            : AppCache.TuitionTypes.FirstOrDefault(x => x.Amount == student.TotalTuition)?.Id;
        int? yaId = (student.YaId <= 0) ? null : student.YaId;
        int? tamId = (student.TamId <= 0) ? null : student.TamId;
        // The grade name and the class id both come from the same first cached class entry for the
        // student.
        var classGrade = AppCache.StudentClasses.FirstOrDefault(x => x.StudentId == student.Id)?.ClassGrade;
        var s_class = AppCache.StudentClasses.FirstOrDefault(x => x.StudentId == student.Id)?.ClassId;

        // The selections are set on a thread-pool thread through Task.Run. The placeholders use Id
        // -1 or 0 and the name "Select", so a form shows an unselected entry instead of a missing
        // one.
        await Task.Run(() =>
        {
            student.SelectedGuardian = Guardians.FirstOrDefault(pnt => pnt.Id == guardian_identity) ??
                                       new ParentModel {Id = -1, GuardianName = "Select"};
            student.SelectedGuardianType = GuardianTypes.FirstOrDefault(gt => gt.Id == guardian_tp) ??
                                           new GuardianTypeModel {Id = 0, GuardianTypeName = "Select"};
            student.SelectedAcademicYear = AcademicYears.FirstOrDefault(y => y.Id == yearId) ??
                                           new SchoolYearModel {Id = -1, YearName = "Select"};
            student.SelectedYearLevel = YearLevels.FirstOrDefault(l => l.Id == levelId) ??
                                        new YearLevelModel {Id = -1, LevelName = "Select"};
            student.SelectedTuition = Tuitions.FirstOrDefault(t => t.Id == tuitionId) ??
                                      new TuitionModel {Id = -1, TuitionName = "Select"};
            // The fallback school year carries the class grade as its YearLevel, so the grade text
            // is kept even when no year matches.
            student.SelectedAYear = SchoolYears.FirstOrDefault(y => y.Id == yaId) ??
                                    new SchoolYearModel {Id = 0, YearName = "Select", YearLevel = classGrade};
            student.SelectedATerm = SchoolTerms.FirstOrDefault(t => t.Id == tamId) ??
                                    new SchoolTermModel {Id = -1, TermName = "Select"};
            // The grade is matched by name, trimmed and case-insensitive, so " Grade 5" matches
            // "grade 5". If nothing matches, the placeholder keeps classGrade as its LevelName
            // with a SubjectCoefficient of "2".
            student.SelectedGrade = StudentGrades.FirstOrDefault(g =>
                string.Equals(g.LevelName?.Trim(), classGrade?.Trim(), StringComparison.OrdinalIgnoreCase)) ??
                                    new StudentGradeModel
                                        {Id = -1, LevelName = classGrade, ClassType = "Select", SubjectCoefficient = "2"};
            student.SelectedClass = SchoolClasses.FirstOrDefault(cid => cid.Id == s_class) ??
                                    new SchoolClassModel {Id = -1, ClassName = "Select"};
        }).ConfigureAwait(false);
    }

    // Update Forms
    [RelayCommand]
    private void UpdatesForm(object model)
    {
        // Slides the EyeScreening window's updateFormGrid in from the left, the same way
        // AdditionForm moves its own grid. It needs that window to be open.
        var mainGrid = Application.Current.MainWindow as MainWindow;
        var EyeWindow = Application.Current.Windows.OfType<EyeScreening>().FirstOrDefault();
        var updateFormGrid = EyeWindow.FindName("updateFormGrid") as Grid;

        SlideAnimationHelper.AnimateMarginChange(updateFormGrid, new Thickness(-1100, 32, 1100, 0),
            new Thickness(0, 32, 0, 0));
    }

    /// <summary>
    /// Moves updateFormGrid back to the off-screen left margin of (-1100, 32, 1100, 0).
    /// </summary>
    [RelayCommand]
    private void CloseUpdates()
    {
        var mainGrid = Application.Current.MainWindow as MainWindow;
        var EyeWindow = Application.Current.Windows.OfType<EyeScreening>().FirstOrDefault();
        var updateFormGrid = EyeWindow.FindName("updateFormGrid") as Grid;

        SlideAnimationHelper.AnimateMarginChange(updateFormGrid, new Thickness(0, 32, 0, 0),
            new Thickness(-1100, 32, 1100, 0));
    }

    // Printable
    [RelayCommand]
    private void PrintStudentId(UIElement element)
    {
        // With no element there is nothing to print, so a stop message box is shown and the
        // command ends.
        if (element == null)
        {
            MessageBox.Show("No student selected for printing!", "Void", MessageBoxButton.OK, MessageBoxImage.Stop);
            return;
        }

        var printDialog = new System.Windows.Controls.PrintDialog();
        // ShowDialog returns a nullable bool, and only an explicit true prints. Cancelling or
        // closing the dialog prints nothing.
        if (printDialog.ShowDialog() == true)
            printDialog.PrintVisual(element, $"Printing Student ID Card [{DateTime.Now.AStandardDate()}]");
    }
}
