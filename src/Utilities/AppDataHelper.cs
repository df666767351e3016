/*
 * Reads entities from the local school database through Entity Framework Core, using a new,
 * short-lived context for every call. CreateContext builds the context. GetAllAsync and
 * GetByIdAsync are the two generic queries. Two methods pick the current school year and term by
 * their IsCurrent text. Every other method is a typed wrapper around GetAllAsync for one entity
 * set, and CacheInitializer calls these in turn to fill the app cache. No state is kept between
 * calls, so the methods can be called in any order.
 */
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;
using System.Threading.Tasks;
using SchoolUI.Data.Entities;
using SchoolUI.Data;

namespace SchoolUI.Utilities
{
    public static class AppDataHelper
    {
        /// <summary>
        /// Each call builds a new context. Every query method below wraps it in a using
        /// declaration, so the context is released when that method returns, after its awaited
        /// query has finished.
        /// </summary>
        private static SchoolLocalDbContext CreateContext()
        {
            return new SchoolLocalDbContext();
        }
        /// <summary>
        /// Loads the whole table for T with no filter or paging, so the cost grows with the row
        /// count. An empty table gives an empty list, not null. AsNoTracking keeps the change
        /// tracker out of the query, which suits a context that is disposed right afterward. T must
        /// be an entity type the context maps, or the query throws.
        /// </summary>
        public static async Task<List<T>> GetAllAsync<T>() where T : class
        {
            using var context = CreateContext();
            return await context.Set<T>()
                .AsNoTracking()
                .ToListAsync();
        }
        /// <summary>
        /// FindAsync looks the entity up by its primary key, so id has to fit a single int key, and
        /// no match gives null. The result is not loaded with AsNoTracking, but its context is
        /// disposed on return, so nothing here saves later edits to it.
        /// </summary>
        public static async Task<T?> GetByIdAsync<T>(int id) where T : class
        {
            using var context = CreateContext();
            return await context.Set<T>().FindAsync(id);
        }
        /// <summary>
        /// Only a row whose IsCurrent holds the exact text "Yes" counts as current. No ordering is
        /// applied, so if several rows match, the one returned is whichever the database yields
        /// first. If none match, the result is null.
        /// </summary>
        public static async Task<SchoolYear?> GetCurrentYearAsync()
        {
            using var context = CreateContext();

            return await context.SchoolYears
                .AsNoTracking()
                .FirstOrDefaultAsync(y => y.IsCurrent == "Yes");
        }
        /// <summary>
        /// Same rule as GetCurrentYearAsync, applied to terms: the first row whose IsCurrent equals
        /// "Yes", or null.
        /// </summary>
        public static async Task<SchoolTerm?> GetCurrentTermAsync()
        {
            using var context = CreateContext();

            return await context.SchoolTerms
                .AsNoTracking()
                .FirstOrDefaultAsync(t => t.IsCurrent == "Yes");
        }
        /// <summary>
        /// From here on, each method only delegates to GetAllAsync for one entity type, so each
        /// opens its own context and returns a new untracked list of every row.
        /// </summary>
        public static async Task<List<ActivityLog>> GetActivityLogsAsync()
        {
            return await GetAllAsync<ActivityLog>();
        }
        public static async Task<List<Athlete>> GetAllAthletesAsync()
        {
            return await GetAllAsync<Athlete>();
        }
        public static async Task<List<AthleteSport>> GetAllAthleteSportsAsync()
        {
            return await GetAllAsync<AthleteSport>();
        }
        public static async Task<List<Attendance>> GetAllStudentAttendanceAsync()
        {
            return await GetAllAsync<Attendance>();
        }
        public static async Task<List<Book>> GetAllBooksAsync()
        {
            return await GetAllAsync<Book>();
        }
        public static async Task<List<BorrowedBook>> GetAllBorrowedBooksAsync()
        {
            return await GetAllAsync<BorrowedBook>();
        }
        public static async Task<List<SchoolUI.Data.Entities.Class>> GetAllSchoolClassesAsync()
        {
            return await GetAllAsync<SchoolUI.Data.Entities.Class>();
        }
        public static async Task<List<Classroom>> GetAllClassroomsAsync()
        {
            return await GetAllAsync<Classroom>();
        }
        public static async Task<List<ClassroomType>> GetAllClassroomTypesAsync()
        {
            return await GetAllAsync<ClassroomType>();
        }
        /// <summary>
        /// Returns Streamm rows, which the cache keeps as Streams.
        /// </summary>
        public static async Task<List<Streamm>> GetAllStreamsAsync()
        {
            return await GetAllAsync<Streamm>();
        }
        /// <summary>
        /// The rows come from the ClassSchedule set. CacheInitializer calls this method twice, once
        /// for ClassSchedules and once for TimeTables.
        /// </summary>
        public static async Task<List<ClassSchedule>> GetAllTimeTablesAsync()
        {
            return await GetAllAsync<ClassSchedule>();
        }
        public static async Task<List<Club>> GetAllClubsAsync()
        {
            return await GetAllAsync<Club>();
        }
        public static async Task<List<ClubMembership>> GetAllClubMembershipsAsync()
        {
            return await GetAllAsync<ClubMembership>();
        }
        public static async Task<List<Complaint>> GetAllComplaintsAsync()
        {
            return await GetAllAsync<Complaint>();
        }
        public static async Task<List<CourseUnit>> GetAllCourseUnitsAsync()
        {
            return await GetAllAsync<CourseUnit>();
        }
        public static async Task<List<Curriculum>> GetAllCurriculumsAsync()
        {
            return await GetAllAsync<Curriculum>();
        }
        public static async Task<List<Department>> GetAllDepartmentsAsync()
        {
            return await GetAllAsync<Department>();
        }
        public static async Task<List<Employee>> GetAllEmployeesAsync()
        {
            return await GetAllAsync<Employee>();
        }
        public static async Task<List<EmployeePassword>> GetAllEmployeePasswordsAsync()
        {
            return await GetAllAsync<EmployeePassword>();
        }
        public static async Task<List<EmployeePosition>> GetAllPositionsAsync()
        {
            return await GetAllAsync<EmployeePosition>();
        }
        public static async Task<List<EmployeeStation>> GetAllEmployeeStationsAsync()
        {
            return await GetAllAsync<EmployeeStation>();
        }
        public static async Task<List<Event>> GetAllEventsAsync()
        {
            return await GetAllAsync<Event>();
        }
        public static async Task<List<Exam>> GetAllExamsAsync()
        {
            return await GetAllAsync<Exam>();
        }
        public static async Task<List<ExamType>> GetAllExamTypesAsync()
        {
            return await GetAllAsync<ExamType>();
        }
        /// <summary>
        /// Returns ExitPermission rows, which the cache keeps as SchoolPasses.
        /// </summary>
        public static async Task<List<ExitPermission>> GetAllSchoolPassesAsync()
        {
            return await GetAllAsync<ExitPermission>();
        }
        public static async Task<List<Expense>> GetAllExpensesAsync()
        {
            return await GetAllAsync<Expense>();
        }
        public static async Task<List<Graduate>> GetAllGraduatesAsync()
        {
            return await GetAllAsync<Graduate>();
        }
        public static async Task<List<Guardian>> GetAllGuardiansAsync()
        {
            return await GetAllAsync<Guardian>();
        }
        public static async Task<List<GuardianType>> GetAllGuardianTypesAsync()
        {
            return await GetAllAsync<GuardianType>();
        }
        /// <summary>
        /// Returns Healthcare rows, which the cache keeps as HealthReports.
        /// </summary>
        public static async Task<List<Healthcare>> GetAllHealthReportsAsync()
        {
            return await GetAllAsync<Healthcare>();
        }
        public static async Task<List<Parent>> GetAllParentsAsync()
        {
            return await GetAllAsync<Parent>();
        }
        public static async Task<List<Payroll>> GetAllPayrollsAsync()
        {
            return await GetAllAsync<Payroll>();
        }
        public static async Task<List<Performance>> GetAllPerformancesAsync()
        {
            return await GetAllAsync<Performance>();
        }
        public static async Task<List<Period>> GetAllPeriodsAsync()
        {
            return await GetAllAsync<Period>();
        }
        public static async Task<List<PracticeSession>> GetAllPracticesAsync()
        {
            return await GetAllAsync<PracticeSession>();
        }
        public static async Task<List<PricingPlan>> GetAllPricesAsync()
        {
            return await GetAllAsync<PricingPlan>();
        }
        public static async Task<List<ScheduleGame>> GetAllScheduledGamesAsync()
        {
            return await GetAllAsync<ScheduleGame>();
        }
        public static async Task<List<Scholarship>> GetAllStudentScholarshipsAsync()
        {
            return await GetAllAsync<Scholarship>();
        }
        public static async Task<List<ScholarshipApplication>> GetAllScholarshipApplicationsAsync()
        {
            return await GetAllAsync<ScholarshipApplication>();
        }
        /// <summary>
        /// Returns a list of every School row, not a single school record.
        /// </summary>
        public static async Task<List<School>> GetAllSchoolDataAsync()
        {
            return await GetAllAsync<School>();
        }
        public static async Task<List<SchoolApplication>> GetAllSchoolApplicationsAsync()
        {
            return await GetAllAsync<SchoolApplication>();
        }
        public static async Task<List<SchoolBudget>> GetAllBudgetsAsync()
        {
            return await GetAllAsync<SchoolBudget>();
        }
        /// <summary>
        /// Although the name lacks "All", this method and GetSchoolSubscriptionPlanAsync each
        /// return every row of their set, not one item.
        /// </summary>
        public static async Task<List<SchoolScholarship>> GetSchoolScholarshipsAsync()
        {
            return await GetAllAsync<SchoolScholarship>();
        }
        public static async Task<List<SchoolSubscriptionPlan>> GetSchoolSubscriptionPlanAsync()
        {
            return await GetAllAsync<SchoolSubscriptionPlan>();
        }
        public static async Task<List<SchoolTerm>> GetAllTermsAsync()
        {
            return await GetAllAsync<SchoolTerm>();
        }
        public static async Task<List<SchoolYear>> GetAllYearsAsync()
        {
            return await GetAllAsync<SchoolYear>();
        }
        public static async Task<List<Sport>> GetAllSportsAsync()
        {
            return await GetAllAsync<Sport>();
        }
        public static async Task<List<Student>> GetAllStudentsAsync()
        {
            return await GetAllAsync<Student>();
        }
        public static async Task<List<StudentClass>> GetAllStudentClassesAsync()
        {
            return await GetAllAsync<StudentClass>();
        }
        /// <summary>
        /// Returns StudentExam rows, which the cache keeps as StudentResults.
        /// </summary>
        public static async Task<List<StudentExam>> GetAllStudentResultsAsync()
        {
            return await GetAllAsync<StudentExam>();
        }
        public static async Task<List<UnitMark>> GetAllUnitMarksAsync()
        {
            return await GetAllAsync<UnitMark>();
        }
        public static async Task<List<StudentTransportation>> GetAllStudentTransportAsync()
        {
            return await GetAllAsync<StudentTransportation>();
        }
        public static async Task<List<StudentTuition>> GetAllStudentTuitionAsync()
        {
            return await GetAllAsync<StudentTuition>();
        }
        /// <summary>
        /// Returns StudentYearLevel rows, which the cache keeps as StudentGrades.
        /// </summary>
        public static async Task<List<StudentYearLevel>> GetAllStudentGradesAsync()
        {
            return await GetAllAsync<StudentYearLevel>();
        }
        public static async Task<List<Subject>> GetAllSubjectsAsync()
        {
            return await GetAllAsync<Subject>();
        }
        public static async Task<List<SubjectDepartment>> GetAllSubjectDepartmentsAsync()
        {
            return await GetAllAsync<SubjectDepartment>();
        }
        public static async Task<List<Transportation>> GetAllTransportsAsync()
        {
            return await GetAllAsync<Transportation>();
        }
        public static async Task<List<Tuition>> GetAllTuitionsAsync()
        {
            return await GetAllAsync<Tuition>();
        }
        /// <summary>
        /// Returns WorkPresence rows, which the cache keeps as WorkAttendance.
        /// </summary>
        public static async Task<List<WorkPresence>> GetAllWorkAttendanceAsync()
        {
            return await GetAllAsync<WorkPresence>();
        }
        public static async Task<List<YearLevel>> GetAllYearLevelsAsync()
        {
            return await GetAllAsync<YearLevel>();
        }
        /// <summary>
        /// Modules and Permits are the first two sets CacheInitializer loads.
        /// </summary>
        public static async Task<List<Module>> GetAllModulesAsync()
        {
            return await GetAllAsync<Module>();
        }
        public static async Task<List<Permit>> GetAllPermitsAsync()
        {
            return await GetAllAsync<Permit>();
        }

    }
}
