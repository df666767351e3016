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
        [RelayCommand]
        public async Task UpdateStudentClassData(StudentClassModel studentClass)
        {
            try
            {
                // The flag is set back to true only after a successful sync and reload. On a
                // validation failure, missing credentials or an API failure it stays false.
                _isInitialized = false;
                // The row is hidden and marked busy before validation, so every early return still
                // passes through the finally block that restores it.
                studentClass.IsVisible = false;
                studentClass.IsBusy = true;
                // A null selection makes the lifted comparison false, so the negation rejects it.
                // A zero or negative id is rejected the same way, so all three pickers need a real
                // id above zero.
                if (((((!(studentClass.EditYear?.Id > 0)) || (!(studentClass.EditTerm?.Id > 0))) || (!(studentClass.EditClass?.Id > 0)))))
                {
                    MessageBox.Show($"All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning); return;
                }
                // Credentials are read on every call instead of being cached in the page model, so
                // a change of school or key takes effect on the next action.
                string apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();
                // The id of the existing enrolment row goes into the route, while the body carries
                // only the new values.
                int id = studentClass.Id;
                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // IsDropped goes to the server as the text "Yes" or "No", not as a boolean.
                // StudentId is null when no student is selected.
                var resultAdd = await ApiDataUpdateHelper.UpdateAndSyncAsync(new {
                    SchoolId = schoolId.Value,
                    StudentId = SelectedStudent?.Id,
                    YearId = studentClass.EditYear?.Id,
                    TermId = studentClass.EditTerm?.Id,
                    ClassId = studentClass.EditClass?.Id,
                    IsDropped = studentClass.EditIsDropped ? "Yes" : "No"
                }, $@"student-classes", apiKey, schoolId.Value, id, _module);
                // Both a success flag and a returned payload are needed. A success without data is
                // treated as an error and shows the server message.
                if (resultAdd.Success && resultAdd.DataJson != null)
                {
                    // The local cache is updated from the server's returned rows before the page
                    // reloads, so InitializeAsync reads the edited enrolment and not the old one.
                    await LocalDbSyncHelper.SyncToLocalDbAsync<StudentClass>(resultAdd.DataJson);
                    // The edit form is closed only on success. On failure it stays open so the
                    // user can correct the values.
                    studentClass.ShowEditStudentClassForm = false;
                    if (SelectedStudent != null)
                    {
                        // The second argument is false on every reload after an edit in this file.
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
                studentClass.IsBusy = false;
                studentClass.IsVisible = true;
                // PrefillEdit runs in finally, so the edit fields are filled again after success,
                // failure, validation rejection and exceptions alike.
                PrefillEdit(studentClass);
            }
        }

        /// <summary>
        /// Archiving sends only the entity name. The server finds the record from the id in the
        /// route and returns the changed rows for the local sync.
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
                // The action segment ("archive-data") and the resource segment are passed
                // separately from the entity name in the body. All three must agree for the server
                // to act on the right table.
                var result = await ApiDataArchiveHelper.ArchiveAndSyncAsync(new
                {
                    EntityName = "StudentClass",
                }, $@"archive-data", $@"student-classes", apiKey, schoolId.Value, id, _module);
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
        /// This is the reverse of the archive command. It uses the "recover-data" action with the
        /// same resource and entity name.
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
        /// A permanent delete is guarded by a Yes/No prompt. Any answer other than Yes leaves the
        /// record untouched.
        /// </summary>
        [RelayCommand]
        public async Task DeleteStudentClassData(StudentClassModel studentClass)
        {
            try
            {
                // Busy state is set before the prompt, so the row stays hidden while the dialog is
                // open. Cancelling returns through finally, which shows it again.
                _isInitialized = false;
                studentClass.IsVisible = false;
                studentClass.IsBusy = true;
                MessageBoxResult confirmResult = MessageBox.Show(
                                $"This action will permanently delete the record and any related data. It's safer to archive the record if linked to other data.\n\n" +
                                $"Do you want to permanently delete this record?",
                                "Warning!",
                                MessageBoxButton.YesNo,
                                MessageBoxImage.Warning);

                // Closing the dialog any other way than Yes also counts as a refusal.
                if (confirmResult != MessageBoxResult.Yes) return;
                string apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();
                int id = studentClass.Id;
                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                var result = await ApiDataDeletionHelper.DeleteAndSyncAsync(new
                {
                    EntityName = "StudentClass"
                }, $@"delete-data", $@"student-classes", apiKey, schoolId.Value, id, _module);
                if (result.Success && result.DataJson != null)
                {
                    // The delete response is still synced into the local cache, so the cache drops
                    // or updates the removed rows before the reload.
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
        /// This builds the student's assessment results from cached tables by joining assessment,
        /// subject, enrolment, category, subject and assessment name.
        /// </summary>
        private async Task ResultsAsync(StudentModel student)
        {
            // The cache loading and joins run on a thread-pool thread. The assignment to
            // StudentResults happens after the await, back on the calling context, so bound
            // collections change on the UI thread.
            ObservableCollection<StudentResultModel> results = await Task.Run(async () =>
            {
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                // School-scoped tables are keyed by SchoolId and Id. Shared lookup tables further
                // down use global keys instead.
                var schoolassessments = await BackgroundDbPopulateHelper.EnsureAsync<SchoolAssessment>(
                    uniqueProperties: new[] { "SchoolId","Id" }
                );

                var studentSubjects = await BackgroundDbPopulateHelper.EnsureAsync<StudentSubject>(
                    uniqueProperties: new[] { "SchoolId","Id" }
                );

                var studentClasses = await BackgroundDbPopulateHelper.EnsureAsync<StudentClass>(
                    uniqueProperties: new[] { "SchoolId","Id" }
                );

                var subjectCategories = await BackgroundDbPopulateHelper.EnsureAsync<SubjectCategory>(
                    requiredGlobalKeys: new[] { "SubjectCategory","Id" }
                );

                var subjectMains = await BackgroundDbPopulateHelper.EnsureAsync<SubjectMain>(
                    requiredGlobalKeys: new[] { "Subject_Main","Id" }
                );

                var assessments = await BackgroundDbPopulateHelper.EnsureAsync<Assessment>(
                    requiredGlobalKeys: new[] { "Assessment","Id" }
                );

                // These are inner joins, so an assessment is left out when any linked row (subject
                // enrolment, class enrolment, category, subject or assessment type) is absent from
                // the cache.
                var query = from assessment in schoolassessments
                            join studentSubject in studentSubjects on assessment.StudentSubjectId equals studentSubject.Id
                            join studentClass in studentClasses on studentSubject.StudentClassId equals studentClass.Id
                            join subjectCategory in subjectCategories on assessment.SubjectCategoryId equals subjectCategory.Id
                            join subject in subjectMains on subjectCategory.SubjectId equals subject.Id
                            join assess in assessments on assessment.AssessmentId equals assess.Id
                            where studentSubject.StudentId == student.Id &&
                            assessment.IsArchived == false

                            select new StudentResultModel
                            {
                                // Archived assessments are filtered out above, so IsArchived is
                                // always false here and ArchiveIcon and ArchiveColor always take
                                // their second branch.
                                Id = assessment.Id,
                                StudentClassId = studentClass.Id,
                                SubjectId = studentSubject.SubjectId,
                                AssessmentId = assessment.AssessmentId,
                                YearId = studentClass.YearId,
                                TermId = studentClass.TermId,
                                TermName = studentClass.Term.Name,
                                SubjectCategoryId = assessment.SubjectCategoryId,
                                Class = studentClass.Class.Name,
                                YearName = studentClass.Year.Year,
                                Fullname = student.Fullname,
                                Subject = subject.Name,
                                SubjectCategory = subjectCategory.Name,
                                Category = subjectCategory.Category.Name,
                                Weight = subjectCategory.Category.Weight,
                                IsArchived = assessment.IsArchived,
                                Assessment = assess.Name,
                                ArchiveIcon = assessment.IsArchived ? "\uf06e" : "\uf070",
                                ArchiveColor = assessment.IsArchived ? "LightSeaGreen" : "IndianRed",
                                Result = assessment.Result,
                                TeacherId = subjectCategory.TeacherId,
                                OutOf = assessment.OutOf,
                                Stream = studentClass.Stream,
                                SubjectType =  subject.Type
                            };
                // The query is materialised inside the background task, so no deferred enumeration
                // reaches the UI thread.
                return new ObservableCollection<StudentResultModel>(query.ToList());
            });

            StudentResults = results;
        }


        /// <summary>
        /// This builds the student's lesson attendance. Rows need a matching subject enrolment,
        /// class enrolment, subject, lesson day, week, lesson type and teacher, or the inner joins
        /// drop them.
        /// </summary>
        private async Task AttendanceAsync(StudentModel student)
        {
            ObservableCollection<StudentAttendanceModel> results = await Task.Run(async () =>
            {
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var schoolLessons = await BackgroundDbPopulateHelper.EnsureAsync<SchoolLesson>(
                    uniqueProperties: new[] { "SchoolId","Id" }
                );

                var studentSubjects = await BackgroundDbPopulateHelper.EnsureAsync<StudentSubject>(
                    uniqueProperties: new[] { "SchoolId","Id" }
                );

                var studentClasses = await BackgroundDbPopulateHelper.EnsureAsync<StudentClass>(
                    uniqueProperties: new[] { "SchoolId","Id" }
                );

                var lessons = await BackgroundDbPopulateHelper.EnsureAsync<Lesson>(
                    requiredGlobalKeys: new[] { "Lesson","Id" }
                );

                var lessonTypes = await BackgroundDbPopulateHelper.EnsureAsync<LessonType>(
                    requiredGlobalKeys: new[] { "LessonType","Id" }
                );

                var lessonweeks = await BackgroundDbPopulateHelper.EnsureAsync<LessonWeek>(
                    requiredGlobalKeys: new[] { "LessonWeek","Id" }
                );

                var teachers = await BackgroundDbPopulateHelper.EnsureAsync<Teacher>(
                    uniqueProperties: new[] { "SchoolId","Id" }
                );

                var subjectMains = await BackgroundDbPopulateHelper.EnsureAsync<SubjectMain>(
                    requiredGlobalKeys: new[] { "Subject_Main","Id" }
                );

                var query = from attendance in schoolLessons
                            join StudentSubject in studentSubjects on attendance.StudentSubjectId equals StudentSubject.Id
                            join studentClass in studentClasses on StudentSubject.StudentClassId equals studentClass.Id
                            join subject in subjectMains on StudentSubject.SubjectId equals subject.Id
                            join lessonDay in lessons on attendance.LessonId equals lessonDay.Id
                            join lessonWeek in lessonweeks on attendance.LessonWeekId equals lessonWeek.Id
                            join lessonType in lessonTypes on attendance.LessonTypeId equals lessonType.Id
                            join teacher in teachers on attendance.TeacherId equals teacher.Id

                            where StudentSubject.StudentId == student.Id && attendance.IsArchived == false
                            select new StudentAttendanceModel
                            {
                                // LessonDate is formatted as two-digit day, two-digit month and
                                // four-digit year, separated by hyphens. It is text, so sorting it
                                // does not give date order.
                                Id = attendance.Id,
                                LessonWeekId = attendance.LessonWeekId,
                                LessonTitle = lessonType.Name + ": " + subject.Name + " - " + student.Surname,
                                DayTitle = lessonWeek.Name + " (" + lessonDay.Day + ") - [" + lessonWeek.Term?.Year?.Year + " " + lessonWeek.Term?.Name + "]",
                                LessonWeek = lessonWeek.Name + " (" + lessonDay.Day + ") " + attendance.LessonDate.ToString(@"dd-MM-yyyy"),
                                LessonDay = lessonDay.Day,
                                LessonType = lessonType.Name,
                                LessonDate = attendance.LessonDate.ToString(@"dd-MM-yyyy"),
                                StartAt = attendance.StartAt,
                                EndAt = attendance.EndAt,

                                RemarkDescription = attendance.Remark?.DescriptionLong ?? "",
                                RemarkName = attendance.Remark?.Name ?? "",
                                RemarkIcon = attendance.Remark?.Icon ?? "",
                                RemarkColor = attendance.Remark?.IconColor ?? "",

                                OutcomeName = attendance.Outcome?.Name ?? "",
                                OutcomeIcon = attendance.Outcome?.Icon ?? "",
                                OutcomeColor = attendance.Outcome?.IconColor ?? "",

                                SubjectTitle = subject.Name + " (" + studentClass?.Class?.Name + "-" + studentClass?.Stream + " " + studentClass?.Year?.Year + " " + studentClass?.Term?.Name + ")",
                                TeacherInfo = teacher.Fullname + " " + teacher.Surname,
                                HasOutcome = attendance.OutcomeId != null,
                                StudentClassInfo = " [" + studentClass?.Class?.Name + "-" + studentClass?.Stream + " " + studentClass?.Year?.Year + " " + studentClass?.Term?.Name + "]",
                                ArchiveIcon = attendance.IsArchived ? "\uf06e" : "\uf070",
                                ArchiveColor = attendance.IsArchived ? "LightSeaGreen" : "IndianRed"
                            };
                // The list is materialised on the background thread before being handed back.
                return new ObservableCollection<StudentAttendanceModel>(query.ToList());
            });

            StudentAttendances = results;
        }

        /// <summary>
        /// This works as an accordion. Opening one exit slip closes every other one, and clicking
        /// the open one closes it.
        /// </summary>
        [RelayCommand]
        private void ToggleDetails(ExitSlipModel exitSlip)
        {
            if (ExitSlips == null) return;

            // The old state is captured first, because the loop below resets the clicked item too.
            bool wasVisible = exitSlip.ShowDetails;

            // Hide all other details
            foreach (var item in ExitSlips)
                item.ShowDetails = false;

            // Toggle the clicked one
            exitSlip.ShowDetails = !wasVisible;
        }

        /// <summary>
        /// This builds one row per exit-slip student entry that has a room movement. The slip
        /// creator and the person who signed the movement come from separate user joins.
        /// </summary>
        private async Task ExitSlipsAsync(StudentModel student)
        {
            ObservableCollection<ExitSlipModel> results = await Task.Run(async () =>
            {
                var exitSlips = await BackgroundDbPopulateHelper.EnsureAsync<ExitSlip>(
                    uniqueProperties: new[] { "SchoolId","Id" }
                );
                var users = await BackgroundDbPopulateHelper.EnsureAsync<User>(
                    uniqueProperties: new[] { "SchoolId","Id" }
                );
                var bannedLocationss = await BackgroundDbPopulateHelper.EnsureAsync<BannedLocation>(
                    uniqueProperties: new[] { "SchoolId","Id" }
                );
                var exitSlipStudents = await BackgroundDbPopulateHelper.EnsureAsync<ExitSlipStudent>(
                    uniqueProperties: new[] { "SchoolId","Id" }
                );
                var roomMovements = await BackgroundDbPopulateHelper.EnsureAsync<RoomMovement>(
                    uniqueProperties: new[] { "SchoolId","Id" }
                );
                var users2 = await BackgroundDbPopulateHelper.EnsureAsync<User>(
                    uniqueProperties: new[] { "SchoolId","Id" }
                );

                var query = from exitSlip in exitSlips
                            join user in users on exitSlip.CreatedById equals user.Id
                            join bannedLocations in bannedLocationss on exitSlip.BannedLocationId equals bannedLocations.Id
                            join exitSlipStudent in exitSlipStudents on exitSlip.Id equals exitSlipStudent.ExitSlipId
                            join roomMovement in roomMovements on exitSlipStudent.RoomMovementId equals roomMovement.Id
                            join user2 in users2 on roomMovement.MovedById equals user2.Id

                            where exitSlipStudent.StudentId == student.Id && exitSlip.IsArchived == false

                            select new ExitSlipModel
                            {

                                // Id takes the room movement id, not the exit slip id, so it
                                // always equals RoomMovementId. Two movements under one slip give
                                // two rows.
                                Id = roomMovement.Id,
                                ExitSlipDescription = bannedLocations.AdditionalNotes,
                                ExitSlipTitle = bannedLocations.SubjectMain.Name + ": " + bannedLocations.SubjectMain.Grade + "-" + bannedLocations.SubjectMain.Class + " " + bannedLocations.SubjectMain.Stream + " [" + bannedLocations.Term.Year.Year + ": " + bannedLocations.Term.Name + ": " + bannedLocations.Term.TermCode + "]",
                                CreatedByName = user.Fullname + " " + user.Surname + " (" + user.Position.Name + ")",
                                ArchiveIcon = exitSlip.IsArchived ? "\uf06e" : "\uf070",
                                ArchiveColor = exitSlip.IsArchived ? "LightSeaGreen" : "IndianRed",
                                Status = exitSlip.Status,
                                ExitSlipStudentId = exitSlipStudent.Id,
                                RoomMovementId = roomMovement.Id,
                                SignedBy = user2.Fullname + " " + user2.Surname + " " + user2.Otherame,
                                DateSigned = roomMovement.MovementTime,
                                Reason = roomMovement.Reason,
                                ReturnSchedule = roomMovement.ReturnScheduleTime,
                                ExitSlipTime = exitSlip.DateCreated + " -- " + roomMovement.ReturnScheduleTime
                            };
                return new ObservableCollection<ExitSlipModel>(query.ToList());
            });

            ExitSlips = results;
        }

        /// <summary>
        /// This is the same accordion behaviour as ToggleDetails, applied to health visits.
        /// </summary>
        [RelayCommand]
        private void ToggleHealthDetails(HealthcareModel healthcare)
        {
            if (Healthcares == null) return;

            bool wasVisible = healthcare.ShowDetails;

            // Hide all other details
            foreach (var item in Healthcares)
                item.ShowDetails = false;

            // Toggle the clicked one
            healthcare.ShowDetails = !wasVisible;
        }

        /// <summary>
        /// This builds health visits for the student. Visits whose creator, term or year is absent
        /// from the cache are dropped by the inner joins.
        /// </summary>
        private async Task HealthcaresAsync(StudentModel student)
        {
            ObservableCollection<HealthcareModel> results = await Task.Run(async () =>
            {
                var healthcares = await BackgroundDbPopulateHelper.EnsureAsync<Healthcare>(
                    uniqueProperties: new[] { "SchoolId","Id" }
                );
                var users = await BackgroundDbPopulateHelper.EnsureAsync<User>(
                    uniqueProperties: new[] { "SchoolId","Id" }
                );
                var terms = await BackgroundDbPopulateHelper.EnsureAsync<Term>(
                    requiredGlobalKeys: new[] { "Term","Id"}
                );
                var years = await BackgroundDbPopulateHelper.EnsureAsync<Year>(
                    requiredGlobalKeys: new[] { "SchoolTimeline","Id"}
                );

                var query = from healthcare in healthcares
                            join user in users on healthcare.CreatedById equals user.Id
                            join term in terms on healthcare.TermId equals term.Id
                            join year in years on healthcare.YearId equals year.Id
                            where healthcare.StudentId == student.Id && healthcare.IsArchived == false
                            select new HealthcareModel
                            {
                                // The viewed-by and recorded-by names all come from the single
                                // creator join, so they are always the same person.
                                Id = healthcare.Id,
                                YearId = healthcare.YearId,
                                TermId = healthcare.TermId,
                                DateReported = healthcare.DateReported,
                                Symptoms = healthcare.Symptoms,
                                PaymentStatus = healthcare.PaymentStatus,
                                AmountPaid = healthcare.AmountPaid,
                                OtherDetails = healthcare.OtherDetails,
                                SentHome = healthcare.SentHome,
                                UpdateNextOfKin = healthcare.UpdateNextOfKin,
                                Result = healthcare.Result,
                                ResultExplanation = healthcare.ResultExplanation,
                                FollowUpCategory = healthcare.FollowUpCategory,
                                Prescriptions = healthcare.Prescriptions,
                                Complications = healthcare.Complications,
                                MedicalAid = healthcare.MedicalAid,
                                YearName = year.Year ?? "N/A",
                                TermName = term.Name ?? "N/A",
                                Title = healthcare.DateReported.ToString(@"dd-MM-yyyy") + ": " + healthcare.Symptoms + " (" + healthcare.PaymentStatus + ")",
                                Caption = student.Fullname + " " + student.Surname + " (" + healthcare.Result + ") - [" + term.Name + ", " + year.Year + "]",
                                ArchiveIcon = healthcare.IsArchived ? "\uf06e" : "\uf070",
                                ArchiveColor = healthcare.IsArchived ? "LightSeaGreen" : "IndianRed",
                                ViewedStudentAction = healthcare.ViewedStudentAction,
                                ViewedStudentByName = user.Fullname + " " + user.Surname,
                                ViewedNOKAction = healthcare.ViewedNOKAction,
                                ViewedNOKByName = user.Fullname + " " + user.Surname,
                                RecordedByName = user.Fullname + " " + user.Surname
                            };
                return new ObservableCollection<HealthcareModel>(query.ToList());
            });

            Healthcares = results;
        }

        /// <summary>
        /// This builds transport assignments. Archived ones are excluded, so the archive icon and
        /// colour always take their second branch.
        /// </summary>
        private async Task StudentTransportAsync(StudentModel student)
        {
            ObservableCollection<StudentTransportModel> results = await Task.Run(async () =>
            {
                var studentTransports = await BackgroundDbPopulateHelper.EnsureAsync<StudentTransport>(
                    uniqueProperties: new[] { "SchoolId","Id" }
                );
                var transportRoutes = await BackgroundDbPopulateHelper.EnsureAsync<TransportRoute>(
                    uniqueProperties: new[] { "SchoolId","Id" }
                );

                var query = from studentTransport in studentTransports
                            join transportRoute in transportRoutes on studentTransport.TransportRouteId equals transportRoute.Id
                            where studentTransport.StudentId == student.Id && studentTransport.IsArchived == false
                            select new StudentTransportModel
                            {
                                Id = studentTransport.Id,
                                TransportRouteId = studentTransport.TransportRouteId,
                                TransportRouteName = transportRoute.Name,
                                PaymentStatus = studentTransport.PaymentStatus,
                                OtherDetails = studentTransport.OtherDetails,
                                IsArchived = studentTransport.IsArchived,
                                ArchiveIcon = studentTransport.IsArchived ? "\uf06e" : "\uf070",
                                ArchiveColor = studentTransport.IsArchived ? "LightSeaGreen" : "IndianRed",
                            };
                return new ObservableCollection<StudentTransportModel>(query.ToList());
            });

            StudentTransports = results;
        }

        /// <summary>
        /// This builds guardian links. Archived links are not filtered out, so both archive icon
        /// states can appear here.
        /// </summary>
        private async Task GuardiansAsync(StudentModel student)
        {
            ObservableCollection<GuardianModel> results = await Task.Run(async () =>
            {
                const string key = "SchemaInfo";
                // The latest schema timestamp is passed as the dependent value for the guardian
                // load, tying that load to the newest SchemaInfo entry in the local cache.
                var localTimeline = await DbContextExtensions.GetAllFlatAsync<SchemaInfo>(key);

                var latestServerUpdate = localTimeline
                    .Select(t => t.CreatedOnUtc)
                    .Max();

                var guardians = await BackgroundDbPopulateHelper.DependentEnsureAsync<Guardian>(
                    requiredGlobalKeys: new[] { "Guardian","Id" },
                    uniqueProperties: new[] { "SchoolId","Id" },
                    dependentProperty: key,
                    dependentValue: latestServerUpdate.ToString()
                );

                var parents = await BackgroundDbPopulateHelper.EnsureAsync<Parent>(
                    uniqueProperties: new[] { "SchoolId","Id" }
                );

                var guardianTypes = await BackgroundDbPopulateHelper.EnsureAsync<GuardianType>(
                    requiredGlobalKeys: new[] { "GuardianType","Id"}
                );

                // A guardian is listed only when both its parent and its guardian type are in the
                // cache.
                var query = from guardian in guardians
                            join parent in parents on guardian.ParentId equals parent.Id
                            join guardianType in guardianTypes on guardian.GuardianTypeId equals guardianType.Id
                            where guardian.StudentId == student.Id
                            select new GuardianModel
                            {
                                StudentId = guardian.StudentId,
                                Id = guardian.Id,
                                DateAdded = guardian.DateAdded,
                                ParentId = parent.Id,
                                RelationshipId = guardianType.Id,
                                Parent = parent.Fullname + " " + parent.Surname + " " + parent.Otherame + " (" + parent.Email + ")",
                                Relationship = guardianType.Name + " relationship",
                                Status = guardian.Status,
                                ArchiveIcon = guardian.IsArchived ? "\uf06e" : "\uf070",
                                ArchiveColor = guardian.IsArchived ? "LightSeaGreen" : "IndianRed"
                            };
                return new ObservableCollection<GuardianModel>(query.ToList());
            });

            Guardians = results;
        }

        [RelayCommand]
        private void ToggleGuardianFormVisibility()
        {
            IsGuardianFormVisible = !IsGuardianFormVisible;
        }


        /// <summary>
        /// Adding a guardian works on page-level busy state, not on a row, because the new link has
        /// no row yet.
        /// </summary>
        [RelayCommand]
        public async Task AddGuardianData()
        {
            try
            {
                _isInitialized = false;
                IsVisible = false;
                IsBusy = true;
                // Both the parent and the relationship type must be selected with an id above
                // zero.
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
                // The status checkbox maps to the text "Active" or "Terminated".
                var resultAdd = await ApiDataSaveHelper.SaveAndSyncAsync(new
                {
                    SchoolId = schoolId.Value,
                    StudentId = SelectedStudent?.Id,
                    ParentId = SelectedParent?.Id,
                    GuardianTypeId = SelectedGtype?.Id,
                    Status = IsActiveGuardian ? "Active" : "Terminated",
                }, $@"student-guardian", apiKey, schoolId.Value, _module);
                if (resultAdd.Success && resultAdd.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Guardian>(resultAdd.DataJson);
                    // The parent table is reloaded from the server after a link is saved, so
                    // parent data changed by the save is visible before the page reloads.
                    await RefetchData.ReloadTableAsync<Parent>($@"school-parents");
                    // Both add forms are closed only on success.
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
                IsBusy = false;
                IsVisible = true;
            }
        }

        /// <summary>
        /// Only one guardian edit form is open at a time. Every other row is put back into details
        /// view.
        /// </summary>
        [RelayCommand]
        private void ToggleGuardianEdit(GuardianModel guardian)
        {
            if (Guardians == null) return;

            bool wasVisible = guardian.ShowEditGuardianForm;

            // Hide all other edit forms
            foreach (var item in Guardians)
            {
                item.ShowEditGuardianForm = false;
                item.ShowDetails = true;
            }

            // Toggle the clicked one
            if (!wasVisible)
            {
                // Resolve model references
                guardian.EditParent = Parents?.FirstOrDefault(p => p.Id == guardian.ParentId);
                guardian.EditGtype = GuardianTypes?.FirstOrDefault(g => g.Id == guardian.RelationshipId);

                // Show form
                guardian.ShowEditGuardianForm = true;
                guardian.ShowDetails = false;
            }
        }


        /// <summary>
        /// The id in the route is the guardian link's id. ParentId and GuardianTypeId in the body
        /// may point to a different parent or relationship.
        /// </summary>
        [RelayCommand]
        public async Task UpdateGuardianData(GuardianModel guardian)
        {
            try
            {
                _isInitialized = false;
                guardian.IsVisible = false;
                guardian.IsBusy = true;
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
                // Edit fields are filled again from the row whatever the outcome.
                PrefillEdit(guardian);
            }
        }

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

        [RelayCommand]
        public async Task DeleteGuardianData(GuardianModel guardian)
        {
            try
            {
                _isInitialized = false;
                guardian.IsVisible = false;
                guardian.IsBusy = true;
                // The deletion prompt is shown while the row is hidden and busy. A refusal returns
                // through finally.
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
                    // After a delete the parent table is reloaded and both add forms are closed,
                    // as after an add.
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

        [RelayCommand]
        private void CloseStudentDetails(StudentModel student)
        {
            // A null parameter from the binding leaves the panel open.
            if (student == null) return;

            IsStudentDetailsVisible = false;
        }
    }
}
