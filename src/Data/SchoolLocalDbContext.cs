/*
 * Defines the Entity Framework Core context for the application's local SQLite database, exposing
 * one set per entity type. When no options were supplied beforehand, OnConfiguring places the file
 * under the user's application-data folder. It opens that file with a password from
 * SecureKeyManager, which creates and stores the key on first use. OnModelCreating adds the one
 * custom rule, a unique index on club membership, and the rest of the model follows EF
 * conventions.
 */
using System;
using System.IO;
using Microsoft.EntityFrameworkCore;
using SchoolUI.Data.Entities;
using SchoolUI.Data.Security;

namespace SchoolUI.Data
{
    public class SchoolLocalDbContext : DbContext
    {
        /// <summary>
        /// Each set is an expression-bodied property calling Set&lt;T&gt;(), so it has no setter
        /// and returns the context's set for that type on every read.
        /// </summary>
        public DbSet<Module> Modules => Set<Module>();
        public DbSet<Permit> Permits => Set<Permit>();
        public DbSet<ActivityLog> ActivityLogs => Set<ActivityLog>();
        public DbSet<SchoolApplication> SchoolApplications => Set<SchoolApplication>();
        public DbSet<Athlete> Athletes => Set<Athlete>();
        public DbSet<AthleteSport> AthleteSports => Set<AthleteSport>();
        public DbSet<Attendance> Attendances => Set<Attendance>();
        public DbSet<Book> Books => Set<Book>();
        public DbSet<BorrowedBook> BorrowedBooks => Set<BorrowedBook>();
        public DbSet<Streamm> Streams => Set<Streamm>();
        public DbSet<Class> Classes => Set<Class>();
        public DbSet<Classroom> Classrooms => Set<Classroom>();
        public DbSet<ClassroomType> ClassroomTypes => Set<ClassroomType>();
        public DbSet<ClassSchedule> ClassSchedules => Set<ClassSchedule>();
        public DbSet<Club> Clubs => Set<Club>();
        public DbSet<ClubMembership> ClubMemberships => Set<ClubMembership>();
        public DbSet<Complaint> Complaints => Set<Complaint>();
        public DbSet<CourseUnit> CourseUnits => Set<CourseUnit>();
        public DbSet<Curriculum> Curriculums => Set<Curriculum>();
        public DbSet<Department> Departments => Set<Department>();
        public DbSet<Employee> Employees => Set<Employee>();
        public DbSet<EmployeePassword> EmployeePasswords => Set<EmployeePassword>();
        public DbSet<EmployeePosition> EmployeePositions => Set<EmployeePosition>();
        public DbSet<EmployeeStation> EmployeeStations => Set<EmployeeStation>();
        public DbSet<Event> Events => Set<Event>();
        public DbSet<Exam> Exams => Set<Exam>();
        public DbSet<ExamType> ExamTypes => Set<ExamType>();
        /// <summary>
        /// The entity type ExitPermission is exposed under the name SchoolPasses, so code looking
        /// for it by type name must use this property.
        /// </summary>
        public DbSet<ExitPermission> SchoolPasses => Set<ExitPermission>();
        public DbSet<Expense> Expenses => Set<Expense>();
        public DbSet<Graduate> Graduates => Set<Graduate>();
        public DbSet<Guardian> Guardians => Set<Guardian>();
        public DbSet<GuardianType> GuardianTypes => Set<GuardianType>();
        public DbSet<Healthcare> Healthcares => Set<Healthcare>();
        public DbSet<LocalSession> LocalSessions => Set<LocalSession>();
        public DbSet<Parent> Parents => Set<Parent>();
        public DbSet<Payroll> Payrolls => Set<Payroll>();
        public DbSet<Performance> Performances => Set<Performance>();
        public DbSet<Period> Periods => Set<Period>();
        public DbSet<PracticeSession> PracticeSessions => Set<PracticeSession>();
        public DbSet<PricingPlan> PricingPlans => Set<PricingPlan>();
        public DbSet<ScheduleGame> ScheduleGames => Set<ScheduleGame>();
        public DbSet<ScholarshipApplication> ScholarshipApplications => Set<ScholarshipApplication>();
        public DbSet<School> School => Set<School>();
        public DbSet<SchoolBudget> SchoolBudgets => Set<SchoolBudget>();
        public DbSet<SchoolScholarship> SchoolScholarships => Set<SchoolScholarship>();
        public DbSet<Scholarship> Scholarships => Set<Scholarship>();
        public DbSet<SchoolSubscriptionPlan> SchoolSubscriptionPlans => Set<SchoolSubscriptionPlan>();
        public DbSet<SchoolTerm> SchoolTerms => Set<SchoolTerm>();
        public DbSet<SchoolYear> SchoolYears => Set<SchoolYear>();
        public DbSet<Sport> Sports => Set<Sport>();
        public DbSet<Student> Students => Set<Student>();
        public DbSet<StudentClass> StudentClasses => Set<StudentClass>();
        public DbSet<StudentExam> StudentExams => Set<StudentExam>();
        public DbSet<UnitMark> UnitMarks => Set<UnitMark>();
        public DbSet<StudentTransportation> StudentTransportations => Set<StudentTransportation>();
        public DbSet<StudentTuition> StudentTuitions => Set<StudentTuition>();
        public DbSet<StudentYearLevel> StudentYearLevels => Set<StudentYearLevel>();
        public DbSet<Entities.Subject> Subjects => Set<Entities.Subject>();
        public DbSet<SubjectDepartment> SubjectDepartments => Set<SubjectDepartment>();
        /// <summary>
        /// Unlike the others, this is an auto-property with a setter; EF Core assigns such DbSet
        /// properties when the context is constructed.
        /// </summary>
        public DbSet<SyncMetadata> SyncMetadatas { get; set; }
        public DbSet<Transportation> Transportations => Set<Transportation>();
        public DbSet<Tuition> Tuitions => Set<Tuition>();
        public DbSet<WorkPresence> WorkPresences => Set<WorkPresence>();
        public DbSet<YearLevel> YearLevels => Set<YearLevel>();



        /// <summary>
        /// Runs for each new context instance before first use, and only adds the SQLite connection
        /// when nothing has configured the builder already.
        /// </summary>
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            if (!optionsBuilder.IsConfigured)
            {
                var folder = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "SchoolUI"
                );

                // SQLite creates the database file but not its folder, so the folder is made
                // first; the call does nothing if the folder already exists.
                Directory.CreateDirectory(folder);

                var dbPath = Path.Combine(folder, "school_local.db");

                // Reads the stored key, or on the first run generates and saves one. It must
                // return the same value on every run, or the existing database file cannot be
                // opened.
                var encryptionKey = SecureKeyManager.GetOrCreateKey();

                // The key is 64 hex characters, so it needs no quoting inside the connection
                // string. The Password keyword only has effect when the SQLite library in use
                // supports encryption.
                optionsBuilder.UseSqlite(
                    $"Data Source={dbPath};" +
                    $"Password={encryptionKey};"
                );
            }
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
            // A composite unique index on ClubId and StudentId lets a student join a given club
            // only once; saving a second row with the same pair fails with a database error at
            // SaveChanges.
            modelBuilder.Entity<ClubMembership>()
            .HasIndex(x => new { x.ClubId, x.StudentId })
            .IsUnique();
        }
    }
}
