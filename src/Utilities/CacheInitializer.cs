/*
 * Fills the static AppCache once per process. It loads every entity set through AppDataHelper and
 * then sets AppCache.IsInitialized. Each await runs one query on its own context before the next
 * starts, so the sets load one after another, and the total time is the sum of all the queries.
 * While loading, the members fill in one by one with the flag still false. Later calls return at
 * once, so this method never refreshes data that changes afterward.
 */
using SchoolUI.Data;
using SchoolUI.Data.Entities;
using System.Threading.Tasks;

namespace SchoolUI.Utilities
{
    public static class CacheInitializer
    {
        public static async Task InitializeAsync()
        {
            // The flag is checked once, before any await. If a load fails partway, the exception
            // propagates, the sets already assigned stay in place and IsInitialized stays false,
            // so the next call runs every query again from the start.
            if (AppCache.IsInitialized)
                return;

            // Module, permit, activity log and application sets come first. Because the loads run
            // in sequence, these are filled before any of the remaining sets below.
            AppCache.Modules = await AppDataHelper.GetAllModulesAsync();
            AppCache.Permits = await AppDataHelper.GetAllPermitsAsync();
            AppCache.ActivityLogs = await AppDataHelper.GetActivityLogsAsync();
            AppCache.SchoolApplications = await AppDataHelper.GetAllSchoolApplicationsAsync();

            // Each line replaces a cache member with a new list. An empty table stores an empty
            // list, never null, since GetAllAsync returns the result of ToListAsync.
            AppCache.Athletes = await AppDataHelper.GetAllAthletesAsync();
            AppCache.AthleteSports = await AppDataHelper.GetAllAthleteSportsAsync();
            AppCache.StudentAttendance = await AppDataHelper.GetAllStudentAttendanceAsync();
            AppCache.Books = await AppDataHelper.GetAllBooksAsync();
            AppCache.BorrowedBooks = await AppDataHelper.GetAllBorrowedBooksAsync();
            AppCache.Classes = await AppDataHelper.GetAllSchoolClassesAsync();
            AppCache.Streams = await AppDataHelper.GetAllStreamsAsync();
            AppCache.Classrooms = await AppDataHelper.GetAllClassroomsAsync();
            AppCache.ClassroomTypes = await AppDataHelper.GetAllClassroomTypesAsync();
            AppCache.ClassSchedules = await AppDataHelper.GetAllTimeTablesAsync();
            AppCache.Clubs = await AppDataHelper.GetAllClubsAsync();
            AppCache.ClubMemberships = await AppDataHelper.GetAllClubMembershipsAsync();
            AppCache.Complaints = await AppDataHelper.GetAllComplaintsAsync();
            AppCache.CourseUnits = await AppDataHelper.GetAllCourseUnitsAsync();
            AppCache.Curriculums = await AppDataHelper.GetAllCurriculumsAsync();
            AppCache.Departments = await AppDataHelper.GetAllDepartmentsAsync();
            AppCache.Employees = await AppDataHelper.GetAllEmployeesAsync();
            AppCache.EmployeePasswords = await AppDataHelper.GetAllEmployeePasswordsAsync();
            AppCache.EmployeePositions = await AppDataHelper.GetAllPositionsAsync();
            AppCache.EmployeeStations = await AppDataHelper.GetAllEmployeeStationsAsync();
            AppCache.Events = await AppDataHelper.GetAllEventsAsync();
            AppCache.Exams = await AppDataHelper.GetAllExamsAsync();
            AppCache.ExamTypes = await AppDataHelper.GetAllExamTypesAsync();
            AppCache.Expenses = await AppDataHelper.GetAllExpensesAsync();
            AppCache.SchoolPasses = await AppDataHelper.GetAllSchoolPassesAsync();
            AppCache.Graduates = await AppDataHelper.GetAllGraduatesAsync();
            AppCache.Guardians = await AppDataHelper.GetAllGuardiansAsync();
            AppCache.GuardianTypes = await AppDataHelper.GetAllGuardianTypesAsync();
            AppCache.HealthReports = await AppDataHelper.GetAllHealthReportsAsync();
            AppCache.Parents = await AppDataHelper.GetAllParentsAsync();
            AppCache.Payrolls = await AppDataHelper.GetAllPayrollsAsync();
            AppCache.Performances = await AppDataHelper.GetAllPerformancesAsync();
            AppCache.Periods = await AppDataHelper.GetAllPeriodsAsync();
            // ClassSchedules and TimeTables both come from GetAllTimeTablesAsync, which queries
            // ClassSchedule. Each member gets its own list from a separate query of the same
            // table.
            AppCache.TimeTables = await AppDataHelper.GetAllTimeTablesAsync();
            AppCache.PracticeSession = await AppDataHelper.GetAllPracticesAsync();
            AppCache.PricingPlans = await AppDataHelper.GetAllPricesAsync();
            AppCache.ScheduledGames = await AppDataHelper.GetAllScheduledGamesAsync();
            AppCache.ScholarshipApplications = await AppDataHelper.GetAllScholarshipApplicationsAsync();
            AppCache.SchoolData = await AppDataHelper.GetAllSchoolDataAsync();
            AppCache.Budgets = await AppDataHelper.GetAllBudgetsAsync();
            AppCache.SchoolScholarships = await AppDataHelper.GetSchoolScholarshipsAsync();
            AppCache.Scholarships = await AppDataHelper.GetAllStudentScholarshipsAsync();
            AppCache.SubscriptionPlans = await AppDataHelper.GetSchoolSubscriptionPlanAsync();
            AppCache.Years = await AppDataHelper.GetAllYearsAsync();
            AppCache.Terms = await AppDataHelper.GetAllTermsAsync();
            AppCache.Sports = await AppDataHelper.GetAllSportsAsync();
            AppCache.Students = await AppDataHelper.GetAllStudentsAsync();
            AppCache.StudentClasses = await AppDataHelper.GetAllStudentClassesAsync();
            AppCache.StudentResults = await AppDataHelper.GetAllStudentResultsAsync();
            AppCache.UnitMarks = await AppDataHelper.GetAllUnitMarksAsync();
            AppCache.StudentTransports = await AppDataHelper.GetAllStudentTransportAsync();
            AppCache.StudentTuitions = await AppDataHelper.GetAllStudentTuitionAsync();
            AppCache.StudentGrades = await AppDataHelper.GetAllStudentGradesAsync();
            AppCache.Subjects = await AppDataHelper.GetAllSubjectsAsync();
            AppCache.SubjectDepartments = await AppDataHelper.GetAllSubjectDepartmentsAsync();
            AppCache.Transports = await AppDataHelper.GetAllTransportsAsync();
            AppCache.Tuitions = await AppDataHelper.GetAllTuitionsAsync();
            AppCache.WorkAttendance = await AppDataHelper.GetAllWorkAttendanceAsync();
            AppCache.YearLevels = await AppDataHelper.GetAllYearLevelsAsync();

            // The flag is set only after every set above has been assigned, so a true value means
            // all members hold query results from this run.
            AppCache.IsInitialized = true;
        }

    }
}
