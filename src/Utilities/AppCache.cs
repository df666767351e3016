/*
 * Keeps the application's loaded records in memory as static lists, one per entity kind, so every
 * screen in the process reads and writes the same collections. Each property is created as an
 * empty list when the class is first used, and any caller can replace or clear it through the
 * public setter. No property here loads or saves data; filling the lists and keeping them current
 * is left to callers. IsInitialized is a separate flag that callers set and check themselves.
 */
using System.Collections.Generic;
using SchoolUI.Data.Entities;

namespace SchoolUI.Utilities
{
    public static class AppCache
    {
        /// <summary>
        /// Before any load, readers see zero items rather than null. Because the type is nullable,
        /// a caller may still assign null, so code reading these properties should allow for that.
        /// </summary>
        public static List<Module>? Modules { get; set; } = new();
        public static List<Permit>? Permits { get; set; } = new();
        public static List<SchoolYear>? Years { get; set; } = new();
        public static List<SchoolTerm>? Terms { get; set; } = new();
        public static List<YearLevel>? YearLevels { get; set; } = new();
        public static List<Class>? Classes { get; set; } = new();
        public static List<Subject>? Subjects { get; set; } = new();
        public static List<Department>? Departments { get; set; } = new();
        public static List<CourseUnit>? CourseUnits { get; set; } = new();
        public static List<Curriculum>? Curriculums { get; set; } = new();
        public static List<Student>? Students { get; set; } = new();
        public static List<StudentClass>? StudentClasses { get; set; } = new();
        /// <summary>
        /// The property name and the element type differ here, so search by the property name when
        /// tracing its use.
        /// </summary>
        public static List<StudentYearLevel>? StudentGrades { get; set; } = new();
        public static List<Parent>? Parents { get; set; } = new();
        public static List<Guardian>? Guardians { get; set; } = new();
        public static List<GuardianType>? GuardianTypes { get; set; } = new();
        public static List<Employee>? Employees { get; set; } = new();
        public static List<EmployeePosition>? EmployeePositions { get; set; } = new();
        public static List<EmployeeStation>? EmployeeStations { get; set; } = new();
        public static List<Complaint>? Complaints { get; set; } = new();
        public static List<Exam>? Exams { get; set; } = new();
        public static List<ExamType>? ExamTypes { get; set; } = new();
        /// <summary>
        /// StudentResults holds StudentExam records, not Exam records, so per-student marks and
        /// exam definitions are kept in separate lists.
        /// </summary>
        public static List<StudentExam>? StudentResults { get; set; } = new();
        public static List<UnitMark>? UnitMarks { get; set; } = new();
        public static List<Tuition>? Tuitions { get; set; } = new();
        public static List<StudentTuition>? StudentTuitions { get; set; } = new();
        public static List<Expense>? Expenses { get; set; } = new();
        public static List<Payroll>? Payrolls { get; set; } = new();
        public static List<SchoolBudget>? Budgets { get; set; } = new();
        public static List<Sport>? Sports { get; set; } = new();
        public static List<Athlete>? Athletes { get; set; } = new();
        public static List<AthleteSport>? AthleteSports { get; set; } = new();
        public static List<ScheduleGame>? ScheduledGames { get; set; } = new();

        public static List<Book>? Books { get; set; } = new();
        public static List<BorrowedBook>? BorrowedBooks { get; set; } = new();

        public static List<Event>? Events { get; set; } = new();
        public static List<Club>? Clubs { get; set; } = new();
        public static List<ClubMembership>? ClubMemberships { get; set; } = new();
        public static List<Transportation>? Transports { get; set; } = new();
        public static List<StudentTransportation>? StudentTransports { get; set; } = new();
        public static List<Attendance>? StudentAttendance { get; set; } = new();
        public static List<WorkPresence>? WorkAttendance { get; set; } = new();
        /// <summary>
        /// TimeTables and ClassSchedules both hold ClassSchedule items but are two separate list
        /// instances. Adding to one leaves the other unchanged, so code must use the same property
        /// when it writes and when it reads.
        /// </summary>
        public static List<ClassSchedule>? TimeTables { get; set; } = new();
        public static List<Period>? Periods { get; set; } = new();
        public static List<Scholarship>? Scholarships { get; set; } = new();
        public static List<ExitPermission>? SchoolPasses { get; set; } = new();
        public static List<Graduate>? Graduates { get; set; } = new();
        public static List<ScholarshipApplication>? ScholarshipApplications { get; set; } = new();
        public static List<SchoolScholarship>? SchoolScholarships { get; set; } = new();
        public static List<Healthcare>? HealthReports { get; set; } = new();
        public static List<PricingPlan>? PricingPlans { get; set; } = new();
        public static List<Performance>? Performances { get; set; } = new();
        /// <summary>
        /// PracticeSession and ClassroomTypes are declared without the nullable marker, unlike most
        /// lists here. With nullable checks on, the compiler warns if null is assigned to them.
        /// </summary>
        public static List<PracticeSession> PracticeSession { get; set; } = new();

        public static List<SubjectDepartment>? SubjectDepartments { get; set; } = new();
        public static List<Classroom>? Classrooms { get; set; } = new();
        public static List<Streamm>? Streams { get; set; } = new();
        public static List<ClassSchedule>? ClassSchedules { get; set; } = new();
        public static List<ClassroomType> ClassroomTypes { get; set; } = new List<ClassroomType>();
        public static List<School>? SchoolData { get; set; } = new();
        public static List<EmployeePassword>? EmployeePasswords { get; set; } = new();
        public static List<SchoolApplication>? SchoolApplications { get; set; } = new();
        public static List<SchoolSubscriptionPlan>? SubscriptionPlans { get; set; } = new();
        public static List<ActivityLog>? ActivityLogs { get; set; } = new();
        /// <summary>
        /// Starts false. No list reads this flag, so setting it neither fills nor clears any data.
        /// </summary>
        public static bool IsInitialized { get; set;} = false;
    }
}
