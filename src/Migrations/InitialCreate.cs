/*
 * Creates, removes and describes the local SQLite schema behind SchoolLocalDbContext using Entity
 * Framework Core migrations. The migrator calls Up when this migration is applied and Down when it
 * is reverted. Both methods work only on the MigrationBuilder they receive and share no state. Up
 * creates each table with an autoincrementing integer Id as its sole primary key and no foreign
 * keys, and then adds one unique index on club memberships. Down drops the same tables again.
 * BuildTargetModel describes the entity model these tables map to, including the JSON field name
 * each property carries, and EF Core reads it as this migration's target model.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using SchoolUI.Data;

#nullable disable

namespace SchoolUI.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(SchoolLocalDbContext))]
    [Migration("20260504121613_InitialCreate")]
    public partial class InitialCreate : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Each CreateTable call becomes one CREATE TABLE statement. The anonymous object lists
            // the columns under their CLR property names, each with its SQLite storage type and
            // nullability. In ActivityLogs only Id and Action are NOT NULL, so inserting a log
            // without an Action fails with a constraint error, while every other field may be
            // null. UserId is a plain integer with no foreign key, so the database never checks
            // that it names an existing user. CreatedAt and UpdatedAt are DateTime values that the
            // SQLite provider stores as TEXT in a year-first format, so their text order follows
            // time order.
            migrationBuilder.CreateTable(
                name: "ActivityLogs",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Action = table.Column<string>(type: "TEXT", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    ExtraData = table.Column<string>(type: "TEXT", nullable: true),
                    IpAddress = table.Column<string>(type: "TEXT", nullable: true),
                    ModelName = table.Column<string>(type: "TEXT", nullable: true),
                    ObjectId = table.Column<string>(type: "TEXT", nullable: true),
                    ObjectRepr = table.Column<string>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    UserId = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    // The key is on Id alone, and the Sqlite:Autoincrement annotation on that
                    // INTEGER column makes it INTEGER PRIMARY KEY AUTOINCREMENT. Ids only rise and
                    // are never reused. With rows 1 to 5, deleting row 5 and inserting again
                    // yields 6, not 5, because SQLite tracks the highest id ever used in its
                    // sqlite_sequence table. Every table in Up uses this same key pattern, so any
                    // other table's key behaves identically.
                    table.PrimaryKey("PK_ActivityLogs", x => x.Id);
                });

            // Athletes keeps Age, Height and Weight as TEXT strings rather than numbers, so SQLite
            // compares them as text, and ordering by Age puts "10" before "9". StudentId is an
            // unchecked integer link: nothing in the schema stops it from naming a student row
            // that does not exist, and deleting that student leaves the athlete row untouched.
            // AthleteNames and AthleteSports hold display text next to the id, and no trigger or
            // constraint keeps them in step when the related records change. IsArchived is a
            // nullable string, not a boolean, so the table accepts any text there.
            migrationBuilder.CreateTable(
                name: "Athletes",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Age = table.Column<string>(type: "TEXT", nullable: true),
                    AthleteGrade = table.Column<string>(type: "TEXT", nullable: true),
                    AthleteNames = table.Column<string>(type: "TEXT", nullable: true),
                    AthleteSports = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Height = table.Column<string>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    Photo = table.Column<string>(type: "TEXT", nullable: true),
                    StudentId = table.Column<int>(type: "INTEGER", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Weight = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // Id is the only identity this table has. No unique index covers StudentId, so
                    // the table accepts two athlete rows for the same student, and code that
                    // expects one athlete per student has to enforce that itself.
                    table.PrimaryKey("PK_Athletes", x => x.Id);
                });

            // AthleteSports rows pair an AthleteId with a SportId. Both are unchecked integers,
            // and the rows also hold the athlete's names, grade and photo plus the sport name as
            // text. No unique index covers the pair, so the same athlete and sport may appear in
            // several rows; compare ClubMemberships, whose pair is indexed. IsActive and
            // IsArchived are both free-form strings, so a row can be archived and active at once.
            // Position is plain text, with no lookup table behind it.
            migrationBuilder.CreateTable(
                name: "AthleteSports",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AthleteDetails = table.Column<string>(type: "TEXT", nullable: true),
                    AthleteGrade = table.Column<string>(type: "TEXT", nullable: true),
                    AthleteId = table.Column<int>(type: "INTEGER", nullable: true),
                    AthleteNames = table.Column<string>(type: "TEXT", nullable: true),
                    AthletePhoto = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    IsActive = table.Column<string>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    Position = table.Column<string>(type: "TEXT", nullable: true),
                    SportId = table.Column<int>(type: "INTEGER", nullable: true),
                    SportName = table.Column<string>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AthleteSports", x => x.Id);
                });

            // Attendances stores AttendanceDate as a string, unlike the DateTime CreatedAt. EF
            // Core therefore returns exactly the text that was saved, and SQLite sorts it as text:
            // date order holds only if every value uses one fixed-width, year-first format. The
            // row carries both AcademicTermId and TermNumber, and AcademicYearId next to YearName,
            // and nothing forces each pair to agree. GradeId, StudentId and the name columns
            // beside them are unchecked, so a row can outlive the student or grade it names.
            migrationBuilder.CreateTable(
                name: "Attendances",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AbsenceReason = table.Column<string>(type: "TEXT", nullable: true),
                    AcademicTermId = table.Column<int>(type: "INTEGER", nullable: true),
                    AcademicYearId = table.Column<int>(type: "INTEGER", nullable: true),
                    AttendanceDate = table.Column<string>(type: "TEXT", nullable: true),
                    AttendanceStatus = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    GradeId = table.Column<int>(type: "INTEGER", nullable: true),
                    GradeName = table.Column<string>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    StudentId = table.Column<int>(type: "INTEGER", nullable: true),
                    StudentNames = table.Column<string>(type: "TEXT", nullable: true),
                    TermNumber = table.Column<int>(type: "INTEGER", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    YearName = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // No unique index spans StudentId and AttendanceDate, so the table accepts two
                    // attendance rows for one student on one day. Any rule of one record per
                    // student per day has to live in the code that writes here.
                    table.PrimaryKey("PK_Attendances", x => x.Id);
                });

            // Books keeps TotalCopies, AvailableCopies and BorrowedCopies as three independent
            // nullable integers with no check linking them. A row with 10 total, 7 available and 3
            // borrowed is consistent only because the writer made it so, and updating one count
            // without the others leaves them out of step. Inserting into BorrowedBooks does not
            // adjust any of these counts, since the schema has no trigger. Year is an integer,
            // while ISBN and Image are free text. A null count differs from zero in SQL filters:
            // WHERE AvailableCopies = 0 skips null rows.
            migrationBuilder.CreateTable(
                name: "Books",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Author = table.Column<string>(type: "TEXT", nullable: true),
                    AvailableCopies = table.Column<int>(type: "INTEGER", nullable: true),
                    BorrowedCopies = table.Column<int>(type: "INTEGER", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    ISBN = table.Column<string>(type: "TEXT", nullable: true),
                    Image = table.Column<string>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    Title = table.Column<string>(type: "TEXT", nullable: true),
                    TotalCopies = table.Column<int>(type: "INTEGER", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Year = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    // ISBN has no unique index, so the key on Id is the only uniqueness rule in
                    // Books, and two rows may share an ISBN or both have none.
                    table.PrimaryKey("PK_Books", x => x.Id);
                });

            // BorrowedBooks records a loan with BookId and StudentId as unchecked integers, plus
            // copied BookTitle and StudentNames text that stays as written if the book or student
            // changes. BorrowedDate, DueDate and DateReturned are strings, so comparing DueDate
            // with another date in SQL compares text, not dates. LateFee and CurrentLateFee are
            // INTEGER columns read as int?, so only whole amounts fit. IsReturned is a string
            // flag, and a null there matches neither an equality nor an inequality test against a
            // text value.
            migrationBuilder.CreateTable(
                name: "BorrowedBooks",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AcademicTermId = table.Column<int>(type: "INTEGER", nullable: true),
                    AcademicYearId = table.Column<int>(type: "INTEGER", nullable: true),
                    BookId = table.Column<int>(type: "INTEGER", nullable: true),
                    BookTitle = table.Column<string>(type: "TEXT", nullable: true),
                    BorrowedDate = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    CurrentLateFee = table.Column<int>(type: "INTEGER", nullable: true),
                    DateReturned = table.Column<string>(type: "TEXT", nullable: true),
                    DueDate = table.Column<string>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    IsReturned = table.Column<string>(type: "TEXT", nullable: true),
                    LateFee = table.Column<int>(type: "INTEGER", nullable: true),
                    StudentId = table.Column<int>(type: "INTEGER", nullable: true),
                    StudentNames = table.Column<string>(type: "TEXT", nullable: true),
                    TermNumber = table.Column<int>(type: "INTEGER", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    YearName = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // Nothing ties a loan to a unique copy or limits open loans per book. The
                    // table accepts any number of rows with the same BookId and a non-returned
                    // flag, whatever Books.AvailableCopies says.
                    table.PrimaryKey("PK_BorrowedBooks", x => x.Id);
                });

            // Classes links a class to a teacher, classroom, grade and subject through four
            // unchecked integer ids, each with a text copy of the related name (TeacherNames,
            // RoomName, GradeName, SubjectName). CourseUnitsIds is one TEXT value rather than a
            // link table, so there is no join to CourseUnits, and whatever ids it holds can only
            // be matched as text. CourseUnitsCount is stored on its own, and the database does not
            // derive it from CourseUnitsIds, so the two agree only when the writer keeps them
            // aligned.
            migrationBuilder.CreateTable(
                name: "Classes",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ClassName = table.Column<string>(type: "TEXT", nullable: true),
                    ClassTeacherId = table.Column<int>(type: "INTEGER", nullable: true),
                    ClassroomId = table.Column<int>(type: "INTEGER", nullable: true),
                    CourseUnitsCount = table.Column<int>(type: "INTEGER", nullable: true),
                    CourseUnitsIds = table.Column<string>(type: "TEXT", nullable: true),
                    CourseUnitsNames = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    GradeId = table.Column<int>(type: "INTEGER", nullable: true),
                    GradeName = table.Column<string>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    RoomName = table.Column<string>(type: "TEXT", nullable: true),
                    SubjectId = table.Column<int>(type: "INTEGER", nullable: true),
                    SubjectName = table.Column<string>(type: "TEXT", nullable: true),
                    TeacherNames = table.Column<string>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // ClassName has no unique index, so the same name may be used by several
                    // classes. Other tables, such as ClassSchedules and StudentClasses, refer to a
                    // class by its Id.
                    table.PrimaryKey("PK_Classes", x => x.Id);
                });

            // Classrooms stores RoomCapacity, OccupiedSeats and RemainingSeats as separate
            // nullable integers, and the database computes none of them. A room with capacity 40
            // and 35 seats occupied shows 5 remaining only if the writer stored 5. No check keeps
            // OccupiedSeats at or below RoomCapacity. CapacityStatus is an integer column, so any
            // whole number fits in it. RoomTypeId points at ClassroomTypes without a foreign key,
            // and ClassRoomTypeName carries the type's name as text, which is not refreshed if the
            // type is renamed.
            migrationBuilder.CreateTable(
                name: "Classrooms",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CapacityStatus = table.Column<int>(type: "INTEGER", nullable: true),
                    ClassRoomTypeName = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    OccupiedSeats = table.Column<int>(type: "INTEGER", nullable: true),
                    RemainingSeats = table.Column<int>(type: "INTEGER", nullable: true),
                    RoomCapacity = table.Column<int>(type: "INTEGER", nullable: true),
                    RoomName = table.Column<string>(type: "TEXT", nullable: true),
                    RoomTypeId = table.Column<int>(type: "INTEGER", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // RoomName is not unique, so Classes.RoomName, which copies a name as text,
                    // cannot by itself identify one classroom. Only the Id does, through
                    // Classes.ClassroomId.
                    table.PrimaryKey("PK_Classrooms", x => x.Id);
                });

            // ClassroomTypes has the shape of the small lookup tables in this schema: an
            // autoincrement Id, a nullable Name, an IsArchived string and the two timestamps.
            // Departments, EmployeePositions, ExamTypes and GuardianTypes use the same five
            // columns. Name is nullable and not unique, so two types may share a name or have
            // none. Deleting a type leaves Classrooms.RoomTypeId values pointing at an id that no
            // longer exists, because no foreign key connects them.
            migrationBuilder.CreateTable(
                name: "ClassroomTypes",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ClassroomTypes", x => x.Id);
                });

            // ClassSchedules places a class in a period on a day. ClassId and PeriodId are
            // unchecked integers. Day is free text rather than a number, so "Monday" and "monday"
            // count as different days in SQL comparisons. PeriodTime holds the period's time text
            // as a copy, which does not follow later edits to Periods. No unique index covers
            // ClassId, Day and PeriodId together, so the table accepts two entries for the same
            // class in the same slot, and any clash check has to happen in code.
            migrationBuilder.CreateTable(
                name: "ClassSchedules",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ClassId = table.Column<int>(type: "INTEGER", nullable: true),
                    ClassName = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Day = table.Column<string>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    PeriodId = table.Column<int>(type: "INTEGER", nullable: true),
                    PeriodName = table.Column<string>(type: "TEXT", nullable: true),
                    PeriodTime = table.Column<string>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // Id is the only key. Two different classes may share a Day and PeriodId
                    // freely, so double-booking a period is not blocked at table level either.
                    table.PrimaryKey("PK_ClassSchedules", x => x.Id);
                });

            // ClubMemberships is the only table in Up that gets an index besides its key: see the
            // unique index on ClubId and StudentId created after the last table. JoinedAt is a
            // DateTime, while Role, IsActive and IsArchived are strings. ClubName, ClubType and
            // StudentNames repeat text from the club and student records, and nothing here updates
            // them when those records change. Both ClubId and StudentId are nullable, which
            // matters for the index, because rows with a null in either column never collide.
            migrationBuilder.CreateTable(
                name: "ClubMemberships",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ClubId = table.Column<int>(type: "INTEGER", nullable: true),
                    ClubName = table.Column<string>(type: "TEXT", nullable: true),
                    ClubType = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    IsActive = table.Column<string>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    JoinedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Role = table.Column<string>(type: "TEXT", nullable: true),
                    StudentId = table.Column<int>(type: "INTEGER", nullable: true),
                    StudentNames = table.Column<string>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ClubMemberships", x => x.Id);
                });

            // Clubs holds MaxMembers and StudentsCount as independent integers. No check keeps
            // StudentsCount at or below MaxMembers, and the schema has nothing that updates
            // StudentsCount when ClubMemberships rows are added or removed. With MaxMembers 20, a
            // twenty-first membership row is still accepted, because the database never counts
            // memberships. MeetingDay and MeetingTime are text. PatronId is an unchecked integer
            // with PatronNames as its text copy. Active and IsArchived are strings, and Type holds
            // the club type as text.
            migrationBuilder.CreateTable(
                name: "Clubs",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Active = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    MaxMembers = table.Column<int>(type: "INTEGER", nullable: true),
                    MeetingDay = table.Column<string>(type: "TEXT", nullable: true),
                    MeetingLocation = table.Column<string>(type: "TEXT", nullable: true),
                    MeetingTime = table.Column<string>(type: "TEXT", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    PatronId = table.Column<int>(type: "INTEGER", nullable: true),
                    PatronNames = table.Column<string>(type: "TEXT", nullable: true),
                    Slogan = table.Column<string>(type: "TEXT", nullable: true),
                    StudentsCount = table.Column<int>(type: "INTEGER", nullable: true),
                    Type = table.Column<string>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Clubs", x => x.Id);
                });

            // Complaints keeps DateFiled and DateResolved as strings and IsResolved as a string
            // flag, so a complaint's resolution is marked only by what the writer puts in those
            // three fields. The table does not require DateResolved when IsResolved is set, or the
            // reverse. PersonNames and PersonType identify the person as text alone, with no id
            // column, so a complaint cannot be joined to Students, Parents or Employees.
            // AcademicTermId, AcademicYearId, TermNumber and YearName tie the row to a term and
            // year, as in Attendances.
            migrationBuilder.CreateTable(
                name: "Complaints",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AcademicTermId = table.Column<int>(type: "INTEGER", nullable: true),
                    AcademicYearId = table.Column<int>(type: "INTEGER", nullable: true),
                    ComplaintDetails = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    DateFiled = table.Column<string>(type: "TEXT", nullable: true),
                    DateResolved = table.Column<string>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    IsResolved = table.Column<string>(type: "TEXT", nullable: true),
                    PersonNames = table.Column<string>(type: "TEXT", nullable: true),
                    PersonType = table.Column<string>(type: "TEXT", nullable: true),
                    ResolutionDetails = table.Column<string>(type: "TEXT", nullable: true),
                    Subject = table.Column<string>(type: "TEXT", nullable: true),
                    TermNumber = table.Column<int>(type: "INTEGER", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    YearName = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Complaints", x => x.Id);
                });

            // CourseUnits has two integer counts, CreditUnits and Units, stored independently of
            // each other and of any other table. SubjectId is an unchecked reference to a subject,
            // with SubjectName as its text copy. Code is free text with no unique index, so two
            // units may share a code, and code-based lookups can return several rows. Active and
            // IsArchived are both strings, so the database cannot stop a unit being both archived
            // and active. Description is nullable free text.
            migrationBuilder.CreateTable(
                name: "CourseUnits",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Active = table.Column<string>(type: "TEXT", nullable: true),
                    Code = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    CreditUnits = table.Column<int>(type: "INTEGER", nullable: true),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    SubjectId = table.Column<int>(type: "INTEGER", nullable: true),
                    SubjectName = table.Column<string>(type: "TEXT", nullable: true),
                    Units = table.Column<int>(type: "INTEGER", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CourseUnits", x => x.Id);
                });

            // Curriculums is the smallest entity table: an Id, a nullable Title and the two
            // timestamps. Unlike most tables it has no IsArchived column, so a curriculum can only
            // be kept or deleted. School.SchoolCurriculumId refers to a curriculum by value, with
            // no foreign key, and School.SchoolCurriculumName keeps a text copy of the title that
            // does not change if the curriculum is renamed.
            migrationBuilder.CreateTable(
                name: "Curriculums",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Title = table.Column<string>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Curriculums", x => x.Id);
                });

            // Departments has the lookup shape described at ClassroomTypes.
            // EmployeeStations.DepartmentId holds department ids without a foreign key, so
            // deleting a department leaves those rows pointing at an id that no longer exists,
            // with the old name still in EmployeeStations.DepartmentName.
            migrationBuilder.CreateTable(
                name: "Departments",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Departments", x => x.Id);
                });

            // EmployeePasswords stores Names, Username, UserId and an IsAssigned string, all
            // nullable. Username has no unique index, so the table accepts two rows with the same
            // user name, and a lookup by name can return several rows. UserId is a plain integer
            // with no foreign key to any table created here. IsAssigned is text, so checking it
            // means comparing strings rather than testing a boolean.
            migrationBuilder.CreateTable(
                name: "EmployeePasswords",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    IsAssigned = table.Column<string>(type: "TEXT", nullable: true),
                    Names = table.Column<string>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    UserId = table.Column<int>(type: "INTEGER", nullable: true),
                    Username = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // The key is the local Id only. UserId is kept apart from Id, so the two
                    // numbering schemes are independent, and Id cannot be assumed equal to UserId.
                    table.PrimaryKey("PK_EmployeePasswords", x => x.Id);
                });

            // EmployeePositions is another lookup table with the ClassroomTypes shape.
            // EmployeeStations.PositionId holds its ids, and EmployeeStations.PositionName copies
            // the name as text, so renaming a position here leaves older stations showing the
            // earlier name.
            migrationBuilder.CreateTable(
                name: "EmployeePositions",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EmployeePositions", x => x.Id);
                });

            // Employees stores the split name fields (FirstName, MiddleName, LastName and
            // OtherName) and a separate Names column. The database does not derive Names from the
            // parts, so changing one leaves the other as it was. Age is an integer stored next to
            // BirthDate, which is a string, and the schema does not keep the two consistent or
            // advance Age over time. IdNumber and Email have no unique index. Status and
            // IsArchived are free-form strings, and PhoneOne and PhoneTwo are text, so leading
            // zeros and plus signs survive.
            migrationBuilder.CreateTable(
                name: "Employees",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Age = table.Column<int>(type: "INTEGER", nullable: true),
                    BirthDate = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Email = table.Column<string>(type: "TEXT", nullable: true),
                    FirstName = table.Column<string>(type: "TEXT", nullable: true),
                    Gender = table.Column<string>(type: "TEXT", nullable: true),
                    Home = table.Column<string>(type: "TEXT", nullable: true),
                    IdNumber = table.Column<string>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    LastName = table.Column<string>(type: "TEXT", nullable: true),
                    MiddleName = table.Column<string>(type: "TEXT", nullable: true),
                    Names = table.Column<string>(type: "TEXT", nullable: true),
                    OtherName = table.Column<string>(type: "TEXT", nullable: true),
                    PhoneOne = table.Column<string>(type: "TEXT", nullable: true),
                    PhoneTwo = table.Column<string>(type: "TEXT", nullable: true),
                    Photo = table.Column<string>(type: "TEXT", nullable: true),
                    Status = table.Column<string>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // Employee ids are what EmployeeStations, Payrolls, WorkPresences, Healthcares
                    // and other tables store in their employee-id columns, always without foreign
                    // keys, so deleting an employee here leaves those rows in place.
                    table.PrimaryKey("PK_Employees", x => x.Id);
                });

            // EmployeeStations ties an employee to a department and a position through three
            // unchecked integer ids, with EmployeeNames, DepartmentName and PositionName as text
            // copies. Salary is TEXT holding a string, not a number, so ORDER BY Salary compares
            // text, and "900" sorts after "1000". Parsing to a number has to happen in code.
            // SummaryDetails is free text. No unique index limits an employee to one station, so
            // several rows may share an EmployeeId.
            migrationBuilder.CreateTable(
                name: "EmployeeStations",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    DepartmentId = table.Column<int>(type: "INTEGER", nullable: true),
                    DepartmentName = table.Column<string>(type: "TEXT", nullable: true),
                    EmployeeId = table.Column<int>(type: "INTEGER", nullable: true),
                    EmployeeNames = table.Column<string>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    PositionId = table.Column<int>(type: "INTEGER", nullable: true),
                    PositionName = table.Column<string>(type: "TEXT", nullable: true),
                    Salary = table.Column<string>(type: "TEXT", nullable: true),
                    SummaryDetails = table.Column<string>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EmployeeStations", x => x.Id);
                });

            // Events keeps EvDate, EventStartTime and EventEndTime as strings, so the table cannot
            // check that an event ends after it starts. EventNotification is an integer whose JSON
            // name in the target model is notify_before_minutes; a value of 30 would be sent and
            // read under that name. EventStatus is free text, and AcademicTermId, AcademicYearId,
            // TermNumber and YearName place the event in a term and year with no link enforced.
            // EventLocation and EventDetails are nullable text.
            migrationBuilder.CreateTable(
                name: "Events",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AcademicTermId = table.Column<int>(type: "INTEGER", nullable: true),
                    AcademicYearId = table.Column<int>(type: "INTEGER", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    EvDate = table.Column<string>(type: "TEXT", nullable: true),
                    EventDetails = table.Column<string>(type: "TEXT", nullable: true),
                    EventEndTime = table.Column<string>(type: "TEXT", nullable: true),
                    EventLocation = table.Column<string>(type: "TEXT", nullable: true),
                    EventNotification = table.Column<int>(type: "INTEGER", nullable: true),
                    EventStartTime = table.Column<string>(type: "TEXT", nullable: true),
                    EventStatus = table.Column<string>(type: "TEXT", nullable: true),
                    EventTitle = table.Column<string>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    TermNumber = table.Column<int>(type: "INTEGER", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    YearName = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Events", x => x.Id);
                });

            // Exams stores TaskStart and TaskEnd as strings. TaskTypeId carries the JSON name
            // exam_type and has no foreign key to ExamTypes, and TaskTypeName keeps the type's
            // name as text. YearLevelIds and RelatedGrades are single TEXT values, so whatever
            // year levels they name have no join table and can only be searched as text.
            // SummaryDetails and Description are separate free text fields. The term and year
            // columns follow the set used by Attendances.
            migrationBuilder.CreateTable(
                name: "Exams",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AcademicTermId = table.Column<int>(type: "INTEGER", nullable: true),
                    AcademicYearId = table.Column<int>(type: "INTEGER", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    RelatedGrades = table.Column<string>(type: "TEXT", nullable: true),
                    SummaryDetails = table.Column<string>(type: "TEXT", nullable: true),
                    TaskEnd = table.Column<string>(type: "TEXT", nullable: true),
                    TaskStart = table.Column<string>(type: "TEXT", nullable: true),
                    TaskTypeId = table.Column<int>(type: "INTEGER", nullable: true),
                    TaskTypeName = table.Column<string>(type: "TEXT", nullable: true),
                    TermNumber = table.Column<int>(type: "INTEGER", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    YearLevelIds = table.Column<string>(type: "TEXT", nullable: true),
                    YearName = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Exams", x => x.Id);
                });

            // ExamTypes has the lookup shape. Exams.TaskTypeId, whose JSON name is exam_type,
            // holds these ids, but nothing checks them against this table, so deleting a type
            // leaves exams that refer to it.
            migrationBuilder.CreateTable(
                name: "ExamTypes",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ExamTypes", x => x.Id);
                });

            // Expenses keeps ExpenseTotal, ExpensePaid and ExpenseBalance as strings, not
            // decimals, so the database neither computes the balance nor sorts amounts
            // numerically: as text, "900" orders after "1000". A total of 1000 with 400 paid shows
            // a balance of 600 only if the writer stored 600. BudgetId refers to SchoolBudgets
            // without a foreign key, with BudgetDescription copied as text, and adding an expense
            // does not change any SchoolBudgets total. DateIncurred is a string, and RecieptImage
            // holds the value whose JSON name is imageURL.
            migrationBuilder.CreateTable(
                name: "Expenses",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AcademicTermId = table.Column<int>(type: "INTEGER", nullable: true),
                    AcademicYearId = table.Column<int>(type: "INTEGER", nullable: true),
                    BudgetDescription = table.Column<string>(type: "TEXT", nullable: true),
                    BudgetId = table.Column<int>(type: "INTEGER", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    DateIncurred = table.Column<string>(type: "TEXT", nullable: true),
                    ExpenseBalance = table.Column<string>(type: "TEXT", nullable: true),
                    ExpenseDetails = table.Column<string>(type: "TEXT", nullable: true),
                    ExpensePaid = table.Column<string>(type: "TEXT", nullable: true),
                    ExpenseTotal = table.Column<string>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    RecieptImage = table.Column<string>(type: "TEXT", nullable: true),
                    TermNumber = table.Column<int>(type: "INTEGER", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    YearName = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Expenses", x => x.Id);
                });

            // In Graduates, GraduationStatus is a NOT NULL text column besides the Id, so
            // inserting a graduate without a status fails at the database. GraduationDate is a
            // DateTime, unlike most date fields here, which are strings. CertificateNumber has no
            // unique index, so two graduates may share one. StudentId and AcademicYearId are
            // unchecked integers with StudentNames and YearName beside them. Honors,
            // ProgramCompleted and Remarks are nullable free text.
            migrationBuilder.CreateTable(
                name: "Graduates",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AcademicYearId = table.Column<int>(type: "INTEGER", nullable: true),
                    CertificateNumber = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    GraduationDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    GraduationStatus = table.Column<string>(type: "TEXT", nullable: false),
                    Honors = table.Column<string>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    ProgramCompleted = table.Column<string>(type: "TEXT", nullable: true),
                    Remarks = table.Column<string>(type: "TEXT", nullable: true),
                    StudentId = table.Column<int>(type: "INTEGER", nullable: true),
                    StudentNames = table.Column<string>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    YearName = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Graduates", x => x.Id);
                });

            // Guardians relates a student to a parent record through StudentId and ParentId, and
            // records the relation type in RelationShipTypeId. All three are unchecked integers,
            // and Relation and StudentNames carry text copies. Phones is one text field, so any
            // several numbers stored for a guardian share a single value. GStatus is the status
            // string. Address, Email, Names and Photo describe the guardian directly on this row,
            // separately from the Parents table, so editing a parent does not change them.
            migrationBuilder.CreateTable(
                name: "Guardians",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Address = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Email = table.Column<string>(type: "TEXT", nullable: true),
                    GStatus = table.Column<string>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    Names = table.Column<string>(type: "TEXT", nullable: true),
                    ParentId = table.Column<int>(type: "INTEGER", nullable: true),
                    Phones = table.Column<string>(type: "TEXT", nullable: true),
                    Photo = table.Column<string>(type: "TEXT", nullable: true),
                    Relation = table.Column<string>(type: "TEXT", nullable: true),
                    RelationShipTypeId = table.Column<int>(type: "INTEGER", nullable: true),
                    StudentId = table.Column<int>(type: "INTEGER", nullable: true),
                    StudentNames = table.Column<string>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Guardians", x => x.Id);
                });

            // GuardianTypes has the lookup shape, and Guardians.RelationShipTypeId stores its ids
            // without a constraint. Guardians.Relation keeps the type name as text, which does not
            // follow later renames made here.
            migrationBuilder.CreateTable(
                name: "GuardianTypes",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_GuardianTypes", x => x.Id);
                });

            // Healthcares holds a Report text for a student, with ReportByEmployeeId and
            // ReportByEmployeeNames naming the employee as an unchecked id and its text copy.
            // Report is nullable, so a row with no report text is accepted. StudentId and
            // StudentNames identify the student the same way. The term and year columns follow the
            // set used by Attendances and Complaints, and none of them is checked against
            // SchoolTerms or SchoolYears.
            migrationBuilder.CreateTable(
                name: "Healthcares",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AcademicTermId = table.Column<int>(type: "INTEGER", nullable: true),
                    AcademicYearId = table.Column<int>(type: "INTEGER", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    Report = table.Column<string>(type: "TEXT", nullable: true),
                    ReportByEmployeeId = table.Column<int>(type: "INTEGER", nullable: true),
                    ReportByEmployeeNames = table.Column<string>(type: "TEXT", nullable: true),
                    StudentId = table.Column<int>(type: "INTEGER", nullable: true),
                    StudentNames = table.Column<string>(type: "TEXT", nullable: true),
                    TermNumber = table.Column<int>(type: "INTEGER", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    YearName = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Healthcares", x => x.Id);
                });

            // LocalSessions differs from the data tables: apart from SchoolName, every column is
            // NOT NULL, so a session row needs an ApiKey, a LoggedInAt time, SchoolId, UserId and
            // Username before it can be saved. SchoolId and UserId are int properties, so an unset
            // one is still written as 0 and passes the NOT NULL check. The table has no CreatedAt,
            // UpdatedAt or IsArchived column. Nothing limits it to one row, so code reading the
            // current session must choose among the rows itself, for example by the latest
            // LoggedInAt.
            migrationBuilder.CreateTable(
                name: "LocalSessions",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ApiKey = table.Column<string>(type: "TEXT", nullable: false),
                    LoggedInAt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    SchoolId = table.Column<int>(type: "INTEGER", nullable: false),
                    SchoolName = table.Column<string>(type: "TEXT", nullable: true),
                    UserId = table.Column<int>(type: "INTEGER", nullable: false),
                    Username = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LocalSessions", x => x.Id);
                });

            // Parents repeats the Employees name and contact columns and adds student summary
            // fields: StudentsCount, StudentsInfo, StudentsNames, HasStudentsInGrades and the
            // IsBalance string. TotalBalances is a decimal, which the SQLite provider stores as
            // TEXT, so the value keeps its exact digits but SQLite itself compares it as text. The
            // database computes none of these summary fields from Students, Guardians or
            // StudentTuitions, so a parent with two students shows StudentsCount 2 only if 2 was
            // written.
            migrationBuilder.CreateTable(
                name: "Parents",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Age = table.Column<int>(type: "INTEGER", nullable: true),
                    BirthDate = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Email = table.Column<string>(type: "TEXT", nullable: true),
                    FirstName = table.Column<string>(type: "TEXT", nullable: true),
                    Gender = table.Column<string>(type: "TEXT", nullable: true),
                    HasStudentsInGrades = table.Column<string>(type: "TEXT", nullable: true),
                    Home = table.Column<string>(type: "TEXT", nullable: true),
                    IdNumber = table.Column<string>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    IsBalance = table.Column<string>(type: "TEXT", nullable: true),
                    LastName = table.Column<string>(type: "TEXT", nullable: true),
                    MiddleName = table.Column<string>(type: "TEXT", nullable: true),
                    Names = table.Column<string>(type: "TEXT", nullable: true),
                    OtherName = table.Column<string>(type: "TEXT", nullable: true),
                    PhoneOne = table.Column<string>(type: "TEXT", nullable: true),
                    PhoneTwo = table.Column<string>(type: "TEXT", nullable: true),
                    Photo = table.Column<string>(type: "TEXT", nullable: true),
                    Status = table.Column<string>(type: "TEXT", nullable: true),
                    StudentsCount = table.Column<int>(type: "INTEGER", nullable: true),
                    StudentsInfo = table.Column<string>(type: "TEXT", nullable: true),
                    StudentsNames = table.Column<string>(type: "TEXT", nullable: true),
                    TotalBalances = table.Column<decimal>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Parents", x => x.Id);
                });

            // Payrolls stores AmountPaid, AmountBalance and EmployeePositionSalary as strings and
            // relates the row to an employee, a post, the post's department and position, and a
            // budget through five unchecked integer ids. Month is free text. Balance arithmetic
            // happens outside the database: a salary of 500 with 300 paid shows 200 only if 200
            // was written. RelatedBudgetId points at SchoolBudgets, with RelatedBudgetDetails as
            // its text copy, and a new payroll row changes no budget totals.
            migrationBuilder.CreateTable(
                name: "Payrolls",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AcademicTermId = table.Column<int>(type: "INTEGER", nullable: true),
                    AcademicYearId = table.Column<int>(type: "INTEGER", nullable: true),
                    AmountBalance = table.Column<string>(type: "TEXT", nullable: true),
                    AmountPaid = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    EmployeeId = table.Column<int>(type: "INTEGER", nullable: true),
                    EmployeeNames = table.Column<string>(type: "TEXT", nullable: true),
                    EmployeePositionSalary = table.Column<string>(type: "TEXT", nullable: true),
                    EmployeePostDepartmentId = table.Column<int>(type: "INTEGER", nullable: true),
                    EmployeePostDetails = table.Column<string>(type: "TEXT", nullable: true),
                    EmployeePostId = table.Column<int>(type: "INTEGER", nullable: true),
                    EmployeePostPositionId = table.Column<int>(type: "INTEGER", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    Month = table.Column<string>(type: "TEXT", nullable: true),
                    RelatedBudgetDetails = table.Column<string>(type: "TEXT", nullable: true),
                    RelatedBudgetId = table.Column<int>(type: "INTEGER", nullable: true),
                    TermNumber = table.Column<int>(type: "INTEGER", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    YearName = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Payrolls", x => x.Id);
                });

            // Performances records an athlete's Score and Note for a game. AthleteId, GameId and
            // SportId are unchecked integers, and GameId carries the JSON name game. Score is
            // TEXT, so scores sort lexically: "12" comes before "9". AthletePosition,
            // AthleteNames, GameDetails and SportName are text copies that stay as written when
            // the athlete, game or sport changes. No unique index stops two performance rows for
            // the same athlete in the same game.
            migrationBuilder.CreateTable(
                name: "Performances",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AthleteId = table.Column<int>(type: "INTEGER", nullable: true),
                    AthleteNames = table.Column<string>(type: "TEXT", nullable: true),
                    AthletePosition = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    GameDetails = table.Column<string>(type: "TEXT", nullable: true),
                    GameId = table.Column<int>(type: "INTEGER", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    Note = table.Column<string>(type: "TEXT", nullable: true),
                    Score = table.Column<string>(type: "TEXT", nullable: true),
                    SportId = table.Column<int>(type: "INTEGER", nullable: true),
                    SportName = table.Column<string>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Performances", x => x.Id);
                });

            // Periods has StartTime and EndTime as strings and Name as the period label. No check
            // requires a period to end after it starts, or stops periods from overlapping.
            // ClassSchedules refers to periods by PeriodId and keeps its own text in PeriodTime,
            // so editing a period's times here does not update schedule rows already saved.
            migrationBuilder.CreateTable(
                name: "Periods",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    EndTime = table.Column<string>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    StartTime = table.Column<string>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Periods", x => x.Id);
                });

            // PracticeSessions gives a sport's practice a Location, a Rotation text and string
            // StartTime and EndTime values. SportId is unchecked, and SportNames is its text copy.
            // In the target model SportNames maps to JSON sport_name, while the similarly named
            // Performances.SportName maps to sport_names, so the singular and plural forms swap
            // between the two entities.
            migrationBuilder.CreateTable(
                name: "PracticeSessions",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    EndTime = table.Column<string>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    Location = table.Column<string>(type: "TEXT", nullable: true),
                    Rotation = table.Column<string>(type: "TEXT", nullable: true),
                    SportId = table.Column<int>(type: "INTEGER", nullable: true),
                    SportNames = table.Column<string>(type: "TEXT", nullable: true),
                    StartTime = table.Column<string>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PracticeSessions", x => x.Id);
                });

            // PricingPlans keeps Amount and BCycle as strings, so a plan's price is not a number
            // in the database. SchoolSubscriptionPlans, by contrast, holds SubscriptionPlanAmount
            // as a decimal, so copying a price between the two needs a parse or a format step in
            // code. Name has no unique index.
            migrationBuilder.CreateTable(
                name: "PricingPlans",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Amount = table.Column<string>(type: "TEXT", nullable: true),
                    BCycle = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PricingPlans", x => x.Id);
                });

            // ScheduleGames stores Date, StartTime and EndTime as strings, along with Opponent,
            // Location, GameStatus and OutComeNotes as text. SportId is an unchecked integer with
            // SportNames beside it. No index stops two games from being entered for the same sport
            // at the same time, and GameStatus is free text, so status values are compared as
            // exact strings.
            migrationBuilder.CreateTable(
                name: "ScheduleGames",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Date = table.Column<string>(type: "TEXT", nullable: true),
                    Details = table.Column<string>(type: "TEXT", nullable: true),
                    EndTime = table.Column<string>(type: "TEXT", nullable: true),
                    GameStatus = table.Column<string>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    Location = table.Column<string>(type: "TEXT", nullable: true),
                    Opponent = table.Column<string>(type: "TEXT", nullable: true),
                    OutComeNotes = table.Column<string>(type: "TEXT", nullable: true),
                    SportId = table.Column<int>(type: "INTEGER", nullable: true),
                    SportNames = table.Column<string>(type: "TEXT", nullable: true),
                    StartTime = table.Column<string>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ScheduleGames", x => x.Id);
                });

            // ScholarshipApplications holds the applicant's details plus one TEXT column per
            // document URL, from AchievementsUrl through TranscriptUrl. Each is nullable, so the
            // table accepts an application with any subset of documents, and any completeness rule
            // has to be applied in code. ScholarshipId refers to a scholarship without a foreign
            // key, and ScholarshipName is its text copy. Status is free text, BirthDate is a
            // string, and RecordIdNumber has no unique index, so two applications may share one.
            migrationBuilder.CreateTable(
                name: "ScholarshipApplications",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AchievementsUrl = table.Column<string>(type: "TEXT", nullable: true),
                    AdmissionLetterUrl = table.Column<string>(type: "TEXT", nullable: true),
                    ApplicantEmail = table.Column<string>(type: "TEXT", nullable: true),
                    ApplicantGrade = table.Column<string>(type: "TEXT", nullable: true),
                    ApplicantNames = table.Column<string>(type: "TEXT", nullable: true),
                    BirthCertificateUrl = table.Column<string>(type: "TEXT", nullable: true),
                    BirthDate = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    CurrentSchool = table.Column<string>(type: "TEXT", nullable: true),
                    EssayUrl = table.Column<string>(type: "TEXT", nullable: true),
                    FinancialProofUrl = table.Column<string>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    MedicalReportUrl = table.Column<string>(type: "TEXT", nullable: true),
                    NationalIdUrl = table.Column<string>(type: "TEXT", nullable: true),
                    Notes = table.Column<string>(type: "TEXT", nullable: true),
                    ParentNationalIdUrl = table.Column<string>(type: "TEXT", nullable: true),
                    PassportPhotoUrl = table.Column<string>(type: "TEXT", nullable: true),
                    PhoneNumber = table.Column<string>(type: "TEXT", nullable: true),
                    RecommendationLetterUrl = table.Column<string>(type: "TEXT", nullable: true),
                    RecordIdNumber = table.Column<string>(type: "TEXT", nullable: true),
                    ReportCardUrl = table.Column<string>(type: "TEXT", nullable: true),
                    ScholarshipId = table.Column<int>(type: "INTEGER", nullable: true),
                    ScholarshipName = table.Column<string>(type: "TEXT", nullable: true),
                    SchoolIdCardUrl = table.Column<string>(type: "TEXT", nullable: true),
                    Status = table.Column<string>(type: "TEXT", nullable: true),
                    TranscriptUrl = table.Column<string>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ScholarshipApplications", x => x.Id);
                });

            // Scholarships uses DateTime for StartDate and EndDate and a decimal for
            // ScholarshipAmount, unlike SchoolScholarships, whose Amount and Deadline are strings.
            // ScholarshipId is an integer whose JSON name is scholarship_type, and StudentId links
            // a student by value. No check requires EndDate to follow StartDate. Active is a
            // string, so whether an award is current depends on the text the writer stores, not on
            // the dates.
            migrationBuilder.CreateTable(
                name: "Scholarships",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AcademicTermId = table.Column<int>(type: "INTEGER", nullable: true),
                    AcademicYearId = table.Column<int>(type: "INTEGER", nullable: true),
                    Active = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    EndDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    Notes = table.Column<string>(type: "TEXT", nullable: true),
                    ScholarshipAmount = table.Column<decimal>(type: "TEXT", nullable: true),
                    ScholarshipId = table.Column<int>(type: "INTEGER", nullable: true),
                    ScholarshipName = table.Column<string>(type: "TEXT", nullable: true),
                    StartDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    StudentId = table.Column<int>(type: "INTEGER", nullable: true),
                    StudentNames = table.Column<string>(type: "TEXT", nullable: true),
                    TermNumber = table.Column<int>(type: "INTEGER", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    YearName = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Scholarships", x => x.Id);
                });

            // School differs from the other tables in keeping its counters NOT NULL: each student
            // count, StaffCount, EventsThisMonth, LibraryOverdue, PendingApplications,
            // UpcomingExams and the two term-fee decimals must have a value. Their CLR types are
            // int and decimal, so EF Core always sends them and writes 0 for any left unset.
            // ActiveStudents and ActiveStuds are two separate columns. The database computes none
            // of the counts from Students, Events, BorrowedBooks or other tables; each holds the
            // value last written.
            migrationBuilder.CreateTable(
                name: "School",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ActiveStudents = table.Column<int>(type: "INTEGER", nullable: false),
                    ActiveStuds = table.Column<int>(type: "INTEGER", nullable: false),
                    AllStudents = table.Column<int>(type: "INTEGER", nullable: false),
                    ArchivedStudents = table.Column<int>(type: "INTEGER", nullable: false),
                    Badge = table.Column<string>(type: "TEXT", nullable: true),
                    Country = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    CurrentTermNewStudentsCount = table.Column<int>(type: "INTEGER", nullable: false),
                    DroppedStudents = table.Column<int>(type: "INTEGER", nullable: false),
                    EjectedStudents = table.Column<int>(type: "INTEGER", nullable: false),
                    EventsThisMonth = table.Column<int>(type: "INTEGER", nullable: false),
                    ExpelledStudents = table.Column<int>(type: "INTEGER", nullable: false),
                    GraduatedThisYear = table.Column<int>(type: "INTEGER", nullable: false),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    LibraryOverdue = table.Column<int>(type: "INTEGER", nullable: false),
                    PendingApplications = table.Column<int>(type: "INTEGER", nullable: false),
                    Phone = table.Column<string>(type: "TEXT", nullable: true),
                    PhoneTwo = table.Column<string>(type: "TEXT", nullable: true),
                    PoBox = table.Column<string>(type: "TEXT", nullable: true),
                    SchoolAddress = table.Column<string>(type: "TEXT", nullable: true),
                    SchoolCurriculumId = table.Column<int>(type: "INTEGER", nullable: true),
                    SchoolCurriculumName = table.Column<string>(type: "TEXT", nullable: true),
                    SchoolDomain = table.Column<string>(type: "TEXT", nullable: true),
                    SchoolEmail = table.Column<string>(type: "TEXT", nullable: true),
                    SchoolMotto = table.Column<string>(type: "TEXT", nullable: true),
                    SchoolName = table.Column<string>(type: "TEXT", nullable: true),
                    StaffCount = table.Column<int>(type: "INTEGER", nullable: false),
                    StudentsAbsentToday = table.Column<int>(type: "INTEGER", nullable: false),
                    StudentsOnScholarships = table.Column<int>(type: "INTEGER", nullable: false),
                    StudentsPresentToday = table.Column<int>(type: "INTEGER", nullable: false),
                    TermFeeTotalBalance = table.Column<decimal>(type: "TEXT", nullable: false),
                    TermFeeTotalCollected = table.Column<decimal>(type: "TEXT", nullable: false),
                    TerminatedStudents = table.Column<int>(type: "INTEGER", nullable: false),
                    UpcomingExams = table.Column<int>(type: "INTEGER", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // The key is Id as elsewhere. Nothing limits School to a single row, so code
                    // that treats it as the one school record must choose which row to read.
                    table.PrimaryKey("PK_School", x => x.Id);
                });

            // SchoolApplications keeps the applicant, guardian and document fields as nullable
            // text. SubmittedAt is a DateTime, but DateOfBirth and InterviewDate are strings. Uds
            // is a Guid stored as TEXT and is NOT NULL, yet it has no unique index, so the table
            // does not stop two applications from sharing a value. ApplicationNumber is not unique
            // either. SchoolId is an unchecked integer, and Status and ReviewNotes are free text.
            migrationBuilder.CreateTable(
                name: "SchoolApplications",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Address = table.Column<string>(type: "TEXT", nullable: true),
                    ApplicantName = table.Column<string>(type: "TEXT", nullable: true),
                    ApplicationNumber = table.Column<string>(type: "TEXT", nullable: true),
                    ApplyingForClass = table.Column<string>(type: "TEXT", nullable: true),
                    BirthCertificateURL = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    DateOfBirth = table.Column<string>(type: "TEXT", nullable: true),
                    Email = table.Column<string>(type: "TEXT", nullable: true),
                    Gender = table.Column<string>(type: "TEXT", nullable: true),
                    GuardianEmail = table.Column<string>(type: "TEXT", nullable: true),
                    GuardianName = table.Column<string>(type: "TEXT", nullable: true),
                    GuardianPhone = table.Column<string>(type: "TEXT", nullable: true),
                    InterviewDate = table.Column<string>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    LastReportCardURL = table.Column<string>(type: "TEXT", nullable: true),
                    PassportPhotoURL = table.Column<string>(type: "TEXT", nullable: true),
                    Phone = table.Column<string>(type: "TEXT", nullable: true),
                    PreviousSchool = table.Column<string>(type: "TEXT", nullable: true),
                    ReviewNotes = table.Column<string>(type: "TEXT", nullable: true),
                    SchoolId = table.Column<int>(type: "INTEGER", nullable: true),
                    Status = table.Column<string>(type: "TEXT", nullable: true),
                    SubmittedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Uds = table.Column<Guid>(type: "TEXT", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SchoolApplications", x => x.Id);
                });

            // SchoolBudgets stores totals, spending, outstanding amounts and a utilization
            // percentage as nullable decimals, three nullable booleans (BudgetLocked, IsNearLimit
            // and IsOverspent) as INTEGER 0 or 1, and dates as DateTime. The database derives none
            // of these: a budget of 1000 with 250 spent reads 25 percent and 750 remaining only if
            // those figures were written. A null boolean is a third state distinct from 0, so the
            // SQL filter IsOverspent = 0 skips rows whose value is null.
            migrationBuilder.CreateTable(
                name: "SchoolBudgets",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AcademicTermId = table.Column<int>(type: "INTEGER", nullable: true),
                    AcademicYearId = table.Column<int>(type: "INTEGER", nullable: true),
                    BudgetDescription = table.Column<string>(type: "TEXT", nullable: true),
                    BudgetDetails = table.Column<string>(type: "TEXT", nullable: true),
                    BudgetLocked = table.Column<bool>(type: "INTEGER", nullable: true),
                    BudgetTotal = table.Column<decimal>(type: "TEXT", nullable: true),
                    BudgetUtilizationPercentage = table.Column<decimal>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    CurrentMonthSpent = table.Column<decimal>(type: "TEXT", nullable: true),
                    FinancialHealthScore = table.Column<int>(type: "INTEGER", nullable: true),
                    ForecastDepletionDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    IsNearLimit = table.Column<bool>(type: "INTEGER", nullable: true),
                    IsOverspent = table.Column<bool>(type: "INTEGER", nullable: true),
                    LockReason = table.Column<string>(type: "TEXT", nullable: true),
                    LockedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    OverspendAmount = table.Column<decimal>(type: "TEXT", nullable: true),
                    RemainingBudgetBalance = table.Column<decimal>(type: "TEXT", nullable: true),
                    TermNumber = table.Column<int>(type: "INTEGER", nullable: true),
                    TotalExpenditure = table.Column<decimal>(type: "TEXT", nullable: true),
                    TotalExpensesDisbursed = table.Column<decimal>(type: "TEXT", nullable: true),
                    TotalExpensesOutstanding = table.Column<decimal>(type: "TEXT", nullable: true),
                    TotalOutstandingLiabilities = table.Column<decimal>(type: "TEXT", nullable: true),
                    TotalPayrollDisbursed = table.Column<decimal>(type: "TEXT", nullable: true),
                    TotalPayrollOutstanding = table.Column<decimal>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    UtilizationLevel = table.Column<string>(type: "TEXT", nullable: true),
                    YearName = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // Nothing ties a budget row to exactly one term or year; AcademicTermId and
                    // AcademicYearId carry no unique index, so several budgets may cover the same
                    // period.
                    table.PrimaryKey("PK_SchoolBudgets", x => x.Id);
                });

            // SchoolPasses is the table the ExitPermission entity maps to, so its name does not
            // follow the entity's name, and ExitPermission queries read and write here. Expiration
            // is a string, Status is free text, and SlipReasons holds the reason text.
            // IssuingEmployeeId and StudentId are unchecked integers with name copies beside them.
            // The term and year columns follow the same unchecked pattern as Attendances.
            migrationBuilder.CreateTable(
                name: "SchoolPasses",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AcademicTermId = table.Column<int>(type: "INTEGER", nullable: true),
                    AcademicYearId = table.Column<int>(type: "INTEGER", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Expiration = table.Column<string>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    IssuingEmployeeId = table.Column<int>(type: "INTEGER", nullable: true),
                    IssuingEmployeeNames = table.Column<string>(type: "TEXT", nullable: true),
                    SlipReasons = table.Column<string>(type: "TEXT", nullable: true),
                    Status = table.Column<string>(type: "TEXT", nullable: true),
                    StudentId = table.Column<int>(type: "INTEGER", nullable: true),
                    StudentNames = table.Column<string>(type: "TEXT", nullable: true),
                    TermNumber = table.Column<int>(type: "INTEGER", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    YearName = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SchoolPasses", x => x.Id);
                });

            // SchoolScholarships describes a scholarship with Title, ScholarshipDetails and
            // EligibilityCreteria text. Amount, Deadline and OnboardCount are all strings, so even
            // the count of onboarded students is text and sorts lexically, with "10" before "9".
            // No key links these rows to Scholarships or ScholarshipApplications, whose
            // ScholarshipId columns are unchecked integers.
            migrationBuilder.CreateTable(
                name: "SchoolScholarships",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Amount = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Deadline = table.Column<string>(type: "TEXT", nullable: true),
                    EligibilityCreteria = table.Column<string>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    OnboardCount = table.Column<string>(type: "TEXT", nullable: true),
                    ScholarshipDetails = table.Column<string>(type: "TEXT", nullable: true),
                    Title = table.Column<string>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SchoolScholarships", x => x.Id);
                });

            // SchoolSubscriptionPlans stores SubscriptionPlanAmount as a decimal but keeps
            // SubscriptionStartDate and SubscriptionEndDate as strings and the billing cycle as
            // text. SubscriptionTypeId is an unchecked integer. The table has no active flag and
            // no unique index, so nothing limits it to one plan; code deciding which plan applies
            // must compare the rows itself.
            migrationBuilder.CreateTable(
                name: "SchoolSubscriptionPlans",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    SubscriptionBillingCycle = table.Column<string>(type: "TEXT", nullable: true),
                    SubscriptionEndDate = table.Column<string>(type: "TEXT", nullable: true),
                    SubscriptionPlanAmount = table.Column<decimal>(type: "TEXT", nullable: true),
                    SubscriptionPlanName = table.Column<string>(type: "TEXT", nullable: true),
                    SubscriptionStartDate = table.Column<string>(type: "TEXT", nullable: true),
                    SubscriptionTypeId = table.Column<int>(type: "INTEGER", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SchoolSubscriptionPlans", x => x.Id);
                });

            // SchoolTerms is the one term-bearing table whose TermNumber is NOT NULL, so every
            // term row carries a number, and EF Core writes 0 for an unset int. IsCurrent is a
            // string, and no unique index stops several terms from being marked current at once.
            // DaysRemaining is a stored integer that the database never recounts as days pass.
            // TermStartDate and TermEndDate are strings, so SQL ordering by them is text ordering.
            migrationBuilder.CreateTable(
                name: "SchoolTerms",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AcademicYearId = table.Column<int>(type: "INTEGER", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    DaysRemaining = table.Column<int>(type: "INTEGER", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    IsCurrent = table.Column<string>(type: "TEXT", nullable: true),
                    Summary = table.Column<string>(type: "TEXT", nullable: true),
                    TermEndDate = table.Column<string>(type: "TEXT", nullable: true),
                    TermNumber = table.Column<int>(type: "INTEGER", nullable: false),
                    TermStartDate = table.Column<string>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    YearName = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SchoolTerms", x => x.Id);
                });

            // SchoolYears matches SchoolTerms at the year level. IsCurrent is a string with no
            // uniqueness rule, YearCountDown is a stored integer the database does not refresh,
            // and YearStartDate and YearEndDate are text. YearTermsCount is stored on its own and
            // is not derived from SchoolTerms rows with a matching AcademicYearId, so adding a
            // term leaves it unchanged.
            migrationBuilder.CreateTable(
                name: "SchoolYears",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    IsCurrent = table.Column<string>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    YearCountDown = table.Column<int>(type: "INTEGER", nullable: true),
                    YearEndDate = table.Column<string>(type: "TEXT", nullable: true),
                    YearName = table.Column<string>(type: "TEXT", nullable: true),
                    YearStartDate = table.Column<string>(type: "TEXT", nullable: true),
                    YearTermsCount = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SchoolYears", x => x.Id);
                });

            // Sports names a coach and an assistant through CoachId and AssistantId, unchecked
            // integers with CoachNames and AssistantNames beside them. TeamCount is an integer the
            // database does not derive from any other table. Name is nullable and not unique, so
            // looking up a sport by name can return several rows or none.
            migrationBuilder.CreateTable(
                name: "Sports",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AssistantId = table.Column<int>(type: "INTEGER", nullable: true),
                    AssistantNames = table.Column<string>(type: "TEXT", nullable: true),
                    CoachId = table.Column<int>(type: "INTEGER", nullable: true),
                    CoachNames = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    TeamCount = table.Column<int>(type: "INTEGER", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Sports", x => x.Id);
                });

            // StudentClasses places a student in a class for a term and year. ClassId and
            // StudentId are unchecked integers, and ClassName, ClassGrade, ClassTeacher and
            // StudentNames copy text from the related rows. IsDropped is a string flag. No unique
            // index covers student, class and term, so one student may be entered in the same
            // class twice. StudentExams.StudentClassId points at these rows by value only.
            migrationBuilder.CreateTable(
                name: "StudentClasses",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AcademicTermId = table.Column<int>(type: "INTEGER", nullable: true),
                    AcademicYearId = table.Column<int>(type: "INTEGER", nullable: true),
                    ClassGrade = table.Column<string>(type: "TEXT", nullable: true),
                    ClassId = table.Column<int>(type: "INTEGER", nullable: true),
                    ClassName = table.Column<string>(type: "TEXT", nullable: true),
                    ClassTeacher = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    IsDropped = table.Column<string>(type: "TEXT", nullable: true),
                    StudentId = table.Column<int>(type: "INTEGER", nullable: true),
                    StudentNames = table.Column<string>(type: "TEXT", nullable: true),
                    TermNumber = table.Column<int>(type: "INTEGER", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    YearName = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_StudentClasses", x => x.Id);
                });

            // StudentExams records one student's result for one exam. Score, Performance, Effort
            // and Behavior are nullable integers, and Grade and Remarks are text. TaskId points at
            // Exams and StudentClassId at StudentClasses by value only. The exam's name, subject,
            // dates, term, year and year level are copied into the Task columns, so editing an
            // exam later leaves earlier copies unchanged. TaskTerm is an integer, while TaskYear
            // is text. A null Score differs from 0 in averages: SQL AVG skips nulls.
            migrationBuilder.CreateTable(
                name: "StudentExams",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Behavior = table.Column<int>(type: "INTEGER", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Effort = table.Column<int>(type: "INTEGER", nullable: true),
                    Grade = table.Column<string>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    Performance = table.Column<int>(type: "INTEGER", nullable: true),
                    Remarks = table.Column<string>(type: "TEXT", nullable: true),
                    Score = table.Column<int>(type: "INTEGER", nullable: true),
                    StudentClassId = table.Column<int>(type: "INTEGER", nullable: true),
                    StudentId = table.Column<int>(type: "INTEGER", nullable: true),
                    StudentNames = table.Column<string>(type: "TEXT", nullable: true),
                    TaskEndDate = table.Column<string>(type: "TEXT", nullable: true),
                    TaskId = table.Column<int>(type: "INTEGER", nullable: true),
                    TaskName = table.Column<string>(type: "TEXT", nullable: true),
                    TaskStartDate = table.Column<string>(type: "TEXT", nullable: true),
                    TaskSubject = table.Column<string>(type: "TEXT", nullable: true),
                    TaskTerm = table.Column<int>(type: "INTEGER", nullable: true),
                    TaskYear = table.Column<string>(type: "TEXT", nullable: true),
                    TaskYearLevel = table.Column<string>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_StudentExams", x => x.Id);
                });

            // Students is the widest table. The column with JSON name is_deleted is named
            // IsDeleted here, rather than IsArchived as in the other tables. Attendance,
            // exam-average and growth figures are strings, while TotalBalanceDue is a decimal
            // stored as TEXT, and the database computes none of them from Attendances,
            // StudentExams or StudentTuitions. RegistrationTerm is an integer, while
            // RegistrationYear is text. SchoolId, AcademicTermId and AcademicYearId are unchecked
            // integers. Names sits beside FirstName, MiddleName, LastName and OtherName with
            // nothing keeping them consistent.
            migrationBuilder.CreateTable(
                name: "Students",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AcademicTermId = table.Column<int>(type: "INTEGER", nullable: true),
                    AcademicYearId = table.Column<int>(type: "INTEGER", nullable: true),
                    Age = table.Column<int>(type: "INTEGER", nullable: true),
                    AttendanceGrowthTerm = table.Column<string>(type: "TEXT", nullable: true),
                    AttendanceGrowthYear = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    CurrentGrade = table.Column<string>(type: "TEXT", nullable: true),
                    CurrentTermAtttendance = table.Column<string>(type: "TEXT", nullable: true),
                    CurrentTermExamAverage = table.Column<string>(type: "TEXT", nullable: true),
                    CurrentYearAtttendance = table.Column<string>(type: "TEXT", nullable: true),
                    CurrentYearExamAverage = table.Column<string>(type: "TEXT", nullable: true),
                    DateOfBirth = table.Column<string>(type: "TEXT", nullable: true),
                    EmergencyEmailAddress = table.Column<string>(type: "TEXT", nullable: true),
                    EmergencyPhoneNumberOne = table.Column<string>(type: "TEXT", nullable: true),
                    EmergencyPhoneNumberTwo = table.Column<string>(type: "TEXT", nullable: true),
                    FirstName = table.Column<string>(type: "TEXT", nullable: true),
                    Gender = table.Column<string>(type: "TEXT", nullable: true),
                    HasBalance = table.Column<string>(type: "TEXT", nullable: true),
                    HomeAddress = table.Column<string>(type: "TEXT", nullable: true),
                    House = table.Column<string>(type: "TEXT", nullable: true),
                    IdNumber = table.Column<string>(type: "TEXT", nullable: true),
                    IsDeleted = table.Column<string>(type: "TEXT", nullable: true),
                    LastName = table.Column<string>(type: "TEXT", nullable: true),
                    MiddleName = table.Column<string>(type: "TEXT", nullable: true),
                    Names = table.Column<string>(type: "TEXT", nullable: true),
                    OtherName = table.Column<string>(type: "TEXT", nullable: true),
                    PerformanceGrowthTerm = table.Column<string>(type: "TEXT", nullable: true),
                    PerformanceGrowthYear = table.Column<string>(type: "TEXT", nullable: true),
                    PhotoPath = table.Column<string>(type: "TEXT", nullable: true),
                    RegistrationTerm = table.Column<int>(type: "INTEGER", nullable: true),
                    RegistrationYear = table.Column<string>(type: "TEXT", nullable: true),
                    SchoolId = table.Column<int>(type: "INTEGER", nullable: true),
                    Status = table.Column<string>(type: "TEXT", nullable: true),
                    TotalBalanceDue = table.Column<decimal>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // Student ids are what most other tables store in StudentId, always without
                    // foreign keys, so deleting a student row here leaves attendance, tuition,
                    // exam and membership rows that still carry its id.
                    table.PrimaryKey("PK_Students", x => x.Id);
                });

            // StudentTransportations assigns a student to a vehicle through TransportationId and
            // StudentId, both unchecked. Driver, Contacts, VehicleNumber, PickUp and DropOff are
            // text held on this row. Transportations also has a VehicleNumber, and nothing keeps
            // the two equal. Adding a row here does not change Transportations.RemainingSeats or
            // VehicleStudentsCount, and no unique index stops a student from being assigned twice.
            migrationBuilder.CreateTable(
                name: "StudentTransportations",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Contacts = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Driver = table.Column<string>(type: "TEXT", nullable: true),
                    DropOff = table.Column<string>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    PickUp = table.Column<string>(type: "TEXT", nullable: true),
                    StudentId = table.Column<int>(type: "INTEGER", nullable: true),
                    StudentNames = table.Column<string>(type: "TEXT", nullable: true),
                    TransportationId = table.Column<int>(type: "INTEGER", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    VehicleNumber = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_StudentTransportations", x => x.Id);
                });

            // StudentTuitions keeps ExpectedAmount, AmountPaid and AmountBalance as strings for
            // one student and one tuition, so an expected 1200 with 800 paid reads a balance of
            // 400 only if 400 was stored. RelatedTerm is an integer and RelatedYear is text.
            // TuitionId refers to Tuitions by value, and TuitionName, RelatedTuitionGrades and
            // StudentCurrentGrade are text copies. Students.TotalBalanceDue is not recomputed from
            // these rows by the database.
            migrationBuilder.CreateTable(
                name: "StudentTuitions",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AmountBalance = table.Column<string>(type: "TEXT", nullable: true),
                    AmountPaid = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    ExpectedAmount = table.Column<string>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    RelatedTerm = table.Column<int>(type: "INTEGER", nullable: true),
                    RelatedTuitionGrades = table.Column<string>(type: "TEXT", nullable: true),
                    RelatedYear = table.Column<string>(type: "TEXT", nullable: true),
                    StudentCurrentGrade = table.Column<string>(type: "TEXT", nullable: true),
                    StudentId = table.Column<int>(type: "INTEGER", nullable: true),
                    StudentNames = table.Column<string>(type: "TEXT", nullable: true),
                    TuitionId = table.Column<int>(type: "INTEGER", nullable: true),
                    TuitionName = table.Column<string>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_StudentTuitions", x => x.Id);
                });

            // StudentYearLevels records a student's grade level for a year through LevelId,
            // StudentId and AcademicYearId. IsCurrentGrade is a string flag, and no unique index
            // stops a student from having several rows marked current. GradeName maps to JSON
            // level_name in the target model, the same JSON name YearLevels.LevelName uses, but
            // the two values are linked by nothing in the schema.
            migrationBuilder.CreateTable(
                name: "StudentYearLevels",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AcademicYearId = table.Column<int>(type: "INTEGER", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    GradeName = table.Column<string>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    IsCurrentGrade = table.Column<string>(type: "TEXT", nullable: true),
                    LevelId = table.Column<int>(type: "INTEGER", nullable: true),
                    StudentId = table.Column<int>(type: "INTEGER", nullable: true),
                    StudentNames = table.Column<string>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    YearName = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_StudentYearLevels", x => x.Id);
                });

            // SubjectDepartments is a lookup that holds DepartmentName rather than Name, and it is
            // separate from the Departments table. Subjects.DepartmentId holds an id with no
            // foreign key to either table, so the schema alone does not say which one it refers
            // to.
            migrationBuilder.CreateTable(
                name: "SubjectDepartments",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    DepartmentName = table.Column<string>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SubjectDepartments", x => x.Id);
                });

            // Subjects keeps NumberOfUnits as an integer and UnitsDetails as text, and neither is
            // derived from the CourseUnits rows whose SubjectId matches, so adding a course unit
            // leaves both unchanged. DepartmentId and DepartmentName describe the subject's
            // department by an unchecked id and a text copy. Name is not unique.
            migrationBuilder.CreateTable(
                name: "Subjects",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    DepartmentId = table.Column<int>(type: "INTEGER", nullable: true),
                    DepartmentName = table.Column<string>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    NumberOfUnits = table.Column<int>(type: "INTEGER", nullable: true),
                    UnitsDetails = table.Column<string>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Subjects", x => x.Id);
                });

            // SyncMetadatas pairs a required EntityName with a required LastSyncedAt DateTime.
            // Like LocalSessions, it has no timestamps or archive flag. EntityName has no unique
            // index, so two rows for the same name are accepted, and a reader must decide which
            // LastSyncedAt to use, for example the latest. LastSyncedAt is a non-nullable
            // DateTime, so an unset value is written as the DateTime default rather than rejected.
            migrationBuilder.CreateTable(
                name: "SyncMetadatas",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    EntityName = table.Column<string>(type: "TEXT", nullable: false),
                    LastSyncedAt = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SyncMetadatas", x => x.Id);
                });

            // Transportations keeps Capacity, RemainingSeats and VehicleStudentsCount as
            // independent integers, so a vehicle with capacity 30 and 25 students shows 5
            // remaining only if 5 was stored. DriverEmployeeId is an unchecked employee id with
            // DriverNames as its text copy. VehicleNumber has no unique index, so two rows may
            // carry the same number.
            migrationBuilder.CreateTable(
                name: "Transportations",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Capacity = table.Column<int>(type: "INTEGER", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    DriverEmployeeId = table.Column<int>(type: "INTEGER", nullable: true),
                    DriverNames = table.Column<string>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    RemainingSeats = table.Column<int>(type: "INTEGER", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    VehicleNumber = table.Column<string>(type: "TEXT", nullable: true),
                    VehicleStudentsCount = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Transportations", x => x.Id);
                });

            // Tuitions holds TotalAmount as a string, TuitionDescription as text and RelatedGrades
            // as one TEXT value, so the grades a tuition covers cannot be joined on. TermNumber,
            // AcademicTermId, AcademicYearId and YearName tie the row to a term and year without
            // enforcement. StudentTuitions rows refer back through TuitionId without a constraint,
            // so deleting a tuition leaves those rows in place.
            migrationBuilder.CreateTable(
                name: "Tuitions",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AcademicTermId = table.Column<int>(type: "INTEGER", nullable: true),
                    AcademicYearId = table.Column<int>(type: "INTEGER", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    RelatedGrades = table.Column<string>(type: "TEXT", nullable: true),
                    TermNumber = table.Column<int>(type: "INTEGER", nullable: true),
                    TotalAmount = table.Column<string>(type: "TEXT", nullable: true),
                    TuitionDescription = table.Column<string>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    YearName = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Tuitions", x => x.Id);
                });

            // WorkPresences records an employee's presence for a day. Status is NOT NULL, so every
            // row needs a status string. Date is a DateTime, unlike the string AttendanceDate in
            // Attendances, while TimeIn and TimeOut are strings, so hours worked cannot be
            // computed in SQL from these two columns without parsing. No unique index on
            // EmployeeId and Date stops two entries for one employee on one day.
            migrationBuilder.CreateTable(
                name: "WorkPresences",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AcademicTermId = table.Column<int>(type: "INTEGER", nullable: true),
                    AcademicYearId = table.Column<int>(type: "INTEGER", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Date = table.Column<DateTime>(type: "TEXT", nullable: true),
                    EmployeeId = table.Column<int>(type: "INTEGER", nullable: true),
                    EmployeeNames = table.Column<string>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    Notes = table.Column<string>(type: "TEXT", nullable: true),
                    Status = table.Column<string>(type: "TEXT", nullable: false),
                    TermNumber = table.Column<int>(type: "INTEGER", nullable: true),
                    TimeIn = table.Column<string>(type: "TEXT", nullable: true),
                    TimeOut = table.Column<string>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    YearName = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WorkPresences", x => x.Id);
                });

            // YearLevels stores a LevelName and an integer Number, both nullable and neither
            // unique. Ordering levels by Number works numerically, with 9 before 10, while
            // ordering by LevelName compares text. Attendances.GradeId and Classes.GradeId carry
            // the JSON name year_level, yet neither has a foreign key to this table.
            migrationBuilder.CreateTable(
                name: "YearLevels",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    LevelName = table.Column<string>(type: "TEXT", nullable: true),
                    Number = table.Column<int>(type: "INTEGER", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_YearLevels", x => x.Id);
                });

            // The unique index on ClubId and StudentId is the only constraint in this migration
            // beyond primary keys and NOT NULL. A second row with club 3 and student 7 fails with
            // a unique constraint error. SQLite treats NULLs as distinct in unique indexes, so
            // rows with a null ClubId or StudentId never collide, and several rows of null and 7
            // are accepted. The index comes after the tables, since its table must exist first.
            migrationBuilder.CreateIndex(
                name: "IX_ClubMemberships_ClubId_StudentId",
                table: "ClubMemberships",
                columns: new[] { "ClubId", "StudentId" },
                unique: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down undoes Up by dropping every table Up created. With no foreign keys between the
            // tables, the drop order does not matter, and this alphabetical order never runs into
            // a dependency. Each DropTable discards the table's rows, so reverting this migration
            // deletes all local data held in these tables.
            migrationBuilder.DropTable(
                name: "ActivityLogs");

            migrationBuilder.DropTable(
                name: "Athletes");

            migrationBuilder.DropTable(
                name: "AthleteSports");

            migrationBuilder.DropTable(
                name: "Attendances");

            migrationBuilder.DropTable(
                name: "Books");

            migrationBuilder.DropTable(
                name: "BorrowedBooks");

            migrationBuilder.DropTable(
                name: "Classes");

            migrationBuilder.DropTable(
                name: "Classrooms");

            migrationBuilder.DropTable(
                name: "ClassroomTypes");

            migrationBuilder.DropTable(
                name: "ClassSchedules");

            // Dropping ClubMemberships also removes IX_ClubMemberships_ClubId_StudentId, because
            // SQLite deletes a table's indexes along with the table, so Down needs no separate
            // DropIndex step.
            migrationBuilder.DropTable(
                name: "ClubMemberships");

            migrationBuilder.DropTable(
                name: "Clubs");

            migrationBuilder.DropTable(
                name: "Complaints");

            migrationBuilder.DropTable(
                name: "CourseUnits");

            migrationBuilder.DropTable(
                name: "Curriculums");

            migrationBuilder.DropTable(
                name: "Departments");

            migrationBuilder.DropTable(
                name: "EmployeePasswords");

            migrationBuilder.DropTable(
                name: "EmployeePositions");

            migrationBuilder.DropTable(
                name: "Employees");

            migrationBuilder.DropTable(
                name: "EmployeeStations");

            migrationBuilder.DropTable(
                name: "Events");

            migrationBuilder.DropTable(
                name: "Exams");

            migrationBuilder.DropTable(
                name: "ExamTypes");

            migrationBuilder.DropTable(
                name: "Expenses");

            migrationBuilder.DropTable(
                name: "Graduates");

            migrationBuilder.DropTable(
                name: "Guardians");

            migrationBuilder.DropTable(
                name: "GuardianTypes");

            migrationBuilder.DropTable(
                name: "Healthcares");

            // Dropping LocalSessions removes every stored session row, so after a revert no
            // earlier login remains in the local database.
            migrationBuilder.DropTable(
                name: "LocalSessions");

            migrationBuilder.DropTable(
                name: "Parents");

            migrationBuilder.DropTable(
                name: "Payrolls");

            migrationBuilder.DropTable(
                name: "Performances");

            migrationBuilder.DropTable(
                name: "Periods");

            migrationBuilder.DropTable(
                name: "PracticeSessions");

            migrationBuilder.DropTable(
                name: "PricingPlans");

            migrationBuilder.DropTable(
                name: "ScheduleGames");

            migrationBuilder.DropTable(
                name: "ScholarshipApplications");

            migrationBuilder.DropTable(
                name: "Scholarships");

            // Each name given to DropTable has to match the name Up gave to CreateTable exactly,
            // including the singular School. Renaming a table in only one of the two methods would
            // make Down fail on a table that does not exist.
            migrationBuilder.DropTable(
                name: "School");

            migrationBuilder.DropTable(
                name: "SchoolApplications");

            migrationBuilder.DropTable(
                name: "SchoolBudgets");

            // SchoolPasses is the table behind the ExitPermission entity; it is dropped under its
            // table name, not the entity's name.
            migrationBuilder.DropTable(
                name: "SchoolPasses");

            migrationBuilder.DropTable(
                name: "SchoolScholarships");

            migrationBuilder.DropTable(
                name: "SchoolSubscriptionPlans");

            migrationBuilder.DropTable(
                name: "SchoolTerms");

            migrationBuilder.DropTable(
                name: "SchoolYears");

            migrationBuilder.DropTable(
                name: "Sports");

            migrationBuilder.DropTable(
                name: "StudentClasses");

            migrationBuilder.DropTable(
                name: "StudentExams");

            migrationBuilder.DropTable(
                name: "Students");

            migrationBuilder.DropTable(
                name: "StudentTransportations");

            migrationBuilder.DropTable(
                name: "StudentTuitions");

            migrationBuilder.DropTable(
                name: "StudentYearLevels");

            migrationBuilder.DropTable(
                name: "SubjectDepartments");

            migrationBuilder.DropTable(
                name: "Subjects");

            // Dropping SyncMetadatas clears every EntityName and LastSyncedAt row along with the
            // data tables.
            migrationBuilder.DropTable(
                name: "SyncMetadatas");

            migrationBuilder.DropTable(
                name: "Transportations");

            migrationBuilder.DropTable(
                name: "Tuitions");

            migrationBuilder.DropTable(
                name: "WorkPresences");

            migrationBuilder.DropTable(
                name: "YearLevels");
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder.HasAnnotation("ProductVersion", "8.0.24");

            // Each Entity block lists the properties with their CLR type, column type, required
            // flag and a Relational:JsonPropertyName annotation. The annotation does not rename
            // columns, since the CreateTable calls show column names equal to property names; it
            // only records each property's JSON field name. For ActivityLog, Description carries
            // the JSON name desscription and ModelName carries modal_name, and neither affects the
            // ActivityLogs table.
            modelBuilder.Entity("SchoolUI.Data.Entities.ActivityLog", b =>
                {
                    // ValueGeneratedOnAdd tells EF Core the database supplies Id on insert. A new
                    // entity with Id 0 is inserted without an Id value, and the number SQLite
                    // assigns is read back into the entity, which matches the AUTOINCREMENT column
                    // in Up.
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    // IsRequired mirrors the NOT NULL Action column in Up, so saving a log whose
                    // Action is null fails at the database.
                    b.Property<string>("Action")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "action");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("Description")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "desscription");

                    b.Property<string>("ExtraData")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "extra_data");

                    b.Property<string>("IpAddress")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "ip_address");

                    b.Property<string>("ModelName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "modal_name");

                    b.Property<string>("ObjectId")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "object_id");

                    b.Property<string>("ObjectRepr")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "object_repr");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    // UserId maps to JSON field user, not user_id; as an int? it may be absent or
                    // null and is stored as NULL.
                    b.Property<int?>("UserId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "user");

                    // HasKey makes Id the primary key, matching PK_ActivityLogs. EF Core also uses
                    // it for identity tracking, so one context cannot track two ActivityLog
                    // instances with the same Id at once.
                    b.HasKey("Id");

                    // ToTable fixes the table name; without it EF Core would use the DbSet
                    // property name, or the entity class name where there is no DbSet.
                    b.ToTable("ActivityLogs");
                });

            // Athlete maps IsArchived to JSON is_deleted, the name most entities here give their
            // archive string, and Photo to imageURL. Age, Height and Weight are string properties,
            // matching their TEXT columns, so numeric values arrive as text.
            modelBuilder.Entity("SchoolUI.Data.Entities.Athlete", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<string>("Age")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "age");

                    // AthleteGrade reads and writes the JSON field current_grade, the same field
                    // name Student.CurrentGrade uses.
                    b.Property<string>("AthleteGrade")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "current_grade");

                    b.Property<string>("AthleteNames")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "athlete_names");

                    // AthleteSports maps to JSON athlete_sports_display. Only the JSON name
                    // differs; the column keeps the property name AthleteSports.
                    b.Property<string>("AthleteSports")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "athlete_sports_display");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("Height")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "height");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<string>("Photo")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "imageURL");

                    // StudentId maps to JSON student, the name used for the student-id property
                    // across most entities here.
                    b.Property<int?>("StudentId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "student");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.Property<string>("Weight")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "weight");

                    b.HasKey("Id");

                    b.ToTable("Athletes");
                });

            // AthleteSport's AthletePhoto takes JSON imageURL, the same name as Athlete.Photo,
            // while AthleteId and SportId take athlete and sport. IsActive maps to is_active.
            modelBuilder.Entity("SchoolUI.Data.Entities.AthleteSport", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<string>("AthleteDetails")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "athlete_details");

                    b.Property<string>("AthleteGrade")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "athlete_grade");

                    b.Property<int?>("AthleteId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "athlete");

                    b.Property<string>("AthleteNames")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "athlete_names");

                    b.Property<string>("AthletePhoto")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "imageURL");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("IsActive")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_active");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<string>("Position")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "position");

                    b.Property<int?>("SportId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "sport");

                    b.Property<string>("SportName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "sport_name");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.HasKey("Id");

                    b.ToTable("AthleteSports");
                });

            // Attendance maps AcademicTermId and AcademicYearId to school_term and school_year, a
            // pairing most term-bearing entities share, and AttendanceDate to date. GradeId takes
            // year_level, while GradeName takes grade_name.
            modelBuilder.Entity("SchoolUI.Data.Entities.Attendance", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<string>("AbsenceReason")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "absence_reason");

                    b.Property<int?>("AcademicTermId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "school_term");

                    b.Property<int?>("AcademicYearId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "school_year");

                    b.Property<string>("AttendanceDate")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "date");

                    b.Property<string>("AttendanceStatus")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "attendance_status");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<int?>("GradeId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "year_level");

                    b.Property<string>("GradeName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "grade_name");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<int?>("StudentId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "student");

                    b.Property<string>("StudentNames")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "student_names");

                    b.Property<int?>("TermNumber")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "term_number");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.Property<string>("YearName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "year_name");

                    b.HasKey("Id");

                    b.ToTable("Attendances");
                });

            // Book maps Year to publication_year and Image to cover_image. The ISBN property keeps
            // its uppercase name, while its JSON name is isbn.
            modelBuilder.Entity("SchoolUI.Data.Entities.Book", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<string>("Author")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "author");

                    b.Property<int?>("AvailableCopies")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "available_copies");

                    b.Property<int?>("BorrowedCopies")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "borrowed_copies");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("ISBN")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "isbn");

                    b.Property<string>("Image")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "cover_image");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<string>("Title")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "title");

                    b.Property<int?>("TotalCopies")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "total_copies");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.Property<int?>("Year")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "publication_year");

                    b.HasKey("Id");

                    b.ToTable("Books");
                });

            // BorrowedBook maps BorrowedDate to borrow_date. LateFee and CurrentLateFee are int?
            // properties, so late fees are whole numbers both in the model and in their INTEGER
            // columns.
            modelBuilder.Entity("SchoolUI.Data.Entities.BorrowedBook", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<int?>("AcademicTermId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "school_term");

                    b.Property<int?>("AcademicYearId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "school_year");

                    b.Property<int?>("BookId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "book");

                    b.Property<string>("BookTitle")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "book_title");

                    b.Property<string>("BorrowedDate")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "borrow_date");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<int?>("CurrentLateFee")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "current_late_fee");

                    b.Property<string>("DateReturned")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "date_returned");

                    b.Property<string>("DueDate")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "due_date");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    // IsReturned is a string property under is_returned, so the model holds
                    // whatever text the JSON carried rather than a parsed boolean.
                    b.Property<string>("IsReturned")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_returned");

                    b.Property<int?>("LateFee")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "late_fee");

                    b.Property<int?>("StudentId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "student");

                    b.Property<string>("StudentNames")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "student_names");

                    b.Property<int?>("TermNumber")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "term_number");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.Property<string>("YearName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "year_name");

                    b.HasKey("Id");

                    b.ToTable("BorrowedBooks");
                });

            // Class maps GradeName to grade, ClassTeacherId to class_teacher, ClassroomId to
            // classroom and SubjectId to subject. CourseUnitsIds uses course_unit_ids, while
            // CourseUnitsNames uses course_units_names.
            modelBuilder.Entity("SchoolUI.Data.Entities.Class", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<string>("ClassName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "class_name");

                    b.Property<int?>("ClassTeacherId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "class_teacher");

                    b.Property<int?>("ClassroomId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "classroom");

                    b.Property<int?>("CourseUnitsCount")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "course_units_count");

                    // CourseUnitsIds is a single string property, so any set of ids the field
                    // carries is kept as one text value and is not split into rows.
                    b.Property<string>("CourseUnitsIds")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "course_unit_ids");

                    b.Property<string>("CourseUnitsNames")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "course_units_names");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<int?>("GradeId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "year_level");

                    b.Property<string>("GradeName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "grade");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<string>("RoomName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "room_name");

                    b.Property<int?>("SubjectId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "subject");

                    b.Property<string>("SubjectName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "subject_name");

                    b.Property<string>("TeacherNames")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "teacher_names");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.HasKey("Id");

                    b.ToTable("Classes");
                });

            // ClassSchedule maps ClassId to class_instance, Day to day_of_week and PeriodId to
            // period.
            modelBuilder.Entity("SchoolUI.Data.Entities.ClassSchedule", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<int?>("ClassId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "class_instance");

                    b.Property<string>("ClassName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "class_name");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("Day")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "day_of_week");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<int?>("PeriodId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "period");

                    b.Property<string>("PeriodName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "period_name");

                    b.Property<string>("PeriodTime")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "period_time");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.HasKey("Id");

                    b.ToTable("ClassSchedules");
                });

            // Classroom's CapacityStatus is an int? with JSON name over_capacity. RoomCapacity
            // takes capacity, and RoomTypeId takes room_type.
            modelBuilder.Entity("SchoolUI.Data.Entities.Classroom", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<int?>("CapacityStatus")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "over_capacity");

                    b.Property<string>("ClassRoomTypeName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "classroom_type_name");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<int?>("OccupiedSeats")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "occupied_seats");

                    b.Property<int?>("RemainingSeats")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "remaining_seats");

                    b.Property<int?>("RoomCapacity")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "capacity");

                    b.Property<string>("RoomName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "room_name");

                    b.Property<int?>("RoomTypeId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "room_type");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.HasKey("Id");

                    b.ToTable("Classrooms");
                });

            // ClassroomType declares Id as int?, while the other keys here are int. As the primary
            // key it is still required, and the Up column is INTEGER NOT NULL, so every saved row
            // has an id even though the CLR type admits null.
            modelBuilder.Entity("SchoolUI.Data.Entities.ClassroomType", b =>
                {
                    b.Property<int?>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<string>("Name")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "name");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.HasKey("Id");

                    b.ToTable("ClassroomTypes");
                });

            // Club maps Active to is_active, StudentsCount to members_count, Type to club_type and
            // PatronId to patron.
            modelBuilder.Entity("SchoolUI.Data.Entities.Club", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<string>("Active")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_active");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<int?>("MaxMembers")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "max_members");

                    b.Property<string>("MeetingDay")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "meeting_day");

                    b.Property<string>("MeetingLocation")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "meeting_location");

                    b.Property<string>("MeetingTime")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "meeting_time");

                    b.Property<string>("Name")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "name");

                    b.Property<int?>("PatronId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "patron");

                    b.Property<string>("PatronNames")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "patron_names");

                    b.Property<string>("Slogan")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "slogan");

                    b.Property<int?>("StudentsCount")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "members_count");

                    b.Property<string>("Type")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "club_type");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.HasKey("Id");

                    b.ToTable("Clubs");
                });

            // ClubMembership maps ClubId to club and StudentId to student. Its block is the only
            // one here with HasIndex.
            modelBuilder.Entity("SchoolUI.Data.Entities.ClubMembership", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<int?>("ClubId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "club");

                    b.Property<string>("ClubName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "club_name");

                    b.Property<string>("ClubType")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "club_type");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("IsActive")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_active");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<DateTime?>("JoinedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "joined_at");

                    b.Property<string>("Role")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "role");

                    b.Property<int?>("StudentId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "student");

                    b.Property<string>("StudentNames")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "student_names");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.HasKey("Id");

                    // This HasIndex matches the unique index Up creates. By EF Core's default
                    // naming from the table and column names it is
                    // IX_ClubMemberships_ClubId_StudentId, the name used in Up.
                    b.HasIndex("ClubId", "StudentId")
                        .IsUnique();

                    b.ToTable("ClubMemberships");
                });

            // Complaint maps ComplaintDetails to complaint_text and PersonNames to names.
            // IsResolved stays a string under is_resolved.
            modelBuilder.Entity("SchoolUI.Data.Entities.Complaint", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<int?>("AcademicTermId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "school_term");

                    b.Property<int?>("AcademicYearId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "school_year");

                    b.Property<string>("ComplaintDetails")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "complaint_text");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("DateFiled")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "date_filed");

                    b.Property<string>("DateResolved")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "date_resolved");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<string>("IsResolved")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_resolved");

                    b.Property<string>("PersonNames")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "names");

                    b.Property<string>("PersonType")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "person_type");

                    b.Property<string>("ResolutionDetails")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "resolution_details");

                    b.Property<string>("Subject")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "subject");

                    b.Property<int?>("TermNumber")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "term_number");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.Property<string>("YearName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "year_name");

                    b.HasKey("Id");

                    b.ToTable("Complaints");
                });

            // CourseUnit maps SubjectName to subjectname, with no underscore, and Units to
            // units_count, the same JSON name Subject.NumberOfUnits uses.
            modelBuilder.Entity("SchoolUI.Data.Entities.CourseUnit", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<string>("Active")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_active");

                    b.Property<string>("Code")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "code");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<int?>("CreditUnits")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "credit_units");

                    b.Property<string>("Description")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "description");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<string>("Name")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "name");

                    b.Property<int?>("SubjectId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "subject");

                    b.Property<string>("SubjectName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "subjectname");

                    b.Property<int?>("Units")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "units_count");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.HasKey("Id");

                    b.ToTable("CourseUnits");
                });

            // Curriculum has no archive property, matching its three-column table. Its Title maps
            // to title.
            modelBuilder.Entity("SchoolUI.Data.Entities.Curriculum", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("Title")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "title");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.HasKey("Id");

                    b.ToTable("Curriculums");
                });

            // Department is a plain lookup entity whose JSON names are the snake_case forms of its
            // property names, with IsArchived under is_deleted as elsewhere.
            modelBuilder.Entity("SchoolUI.Data.Entities.Department", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<string>("Name")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "name");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.HasKey("Id");

                    b.ToTable("Departments");
                });

            // Employee maps Email to email_address, Home to home_address, and PhoneOne and
            // PhoneTwo to phone_number_one and phone_number_two. Age is an int?, while BirthDate
            // is a string under date_of_birth.
            modelBuilder.Entity("SchoolUI.Data.Entities.Employee", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<int?>("Age")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "age");

                    b.Property<string>("BirthDate")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "date_of_birth");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("Email")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "email_address");

                    b.Property<string>("FirstName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "first_name");

                    b.Property<string>("Gender")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "gender");

                    b.Property<string>("Home")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "home_address");

                    b.Property<string>("IdNumber")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "id_number");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<string>("LastName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "last_name");

                    b.Property<string>("MiddleName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "middle_name");

                    b.Property<string>("Names")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "names");

                    b.Property<string>("OtherName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "other_name");

                    b.Property<string>("PhoneOne")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "phone_number_one");

                    b.Property<string>("PhoneTwo")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "phone_number_two");

                    b.Property<string>("Photo")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "photo");

                    b.Property<string>("Status")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "status");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.HasKey("Id");

                    b.ToTable("Employees");
                });

            // EmployeePassword maps Names to staff_member and UserId to user_id, unlike
            // ActivityLog, whose UserId uses user.
            modelBuilder.Entity("SchoolUI.Data.Entities.EmployeePassword", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<string>("IsAssigned")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_assigned");

                    b.Property<string>("Names")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "staff_member");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.Property<int?>("UserId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "user_id");

                    b.Property<string>("Username")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "username");

                    b.HasKey("Id");

                    b.ToTable("EmployeePasswords");
                });

            // EmployeePosition is a lookup entity whose Name maps to name.
            modelBuilder.Entity("SchoolUI.Data.Entities.EmployeePosition", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<string>("Name")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "name");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.HasKey("Id");

                    b.ToTable("EmployeePositions");
                });

            // EmployeeStation maps PositionId, an int?, to position_title, SummaryDetails to
            // detail, and DepartmentId and EmployeeId to department and employee. Salary is a
            // string property under salary.
            modelBuilder.Entity("SchoolUI.Data.Entities.EmployeeStation", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<int?>("DepartmentId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "department");

                    b.Property<string>("DepartmentName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "department_name");

                    b.Property<int?>("EmployeeId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "employee");

                    b.Property<string>("EmployeeNames")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "employee_names");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<int?>("PositionId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "position_title");

                    b.Property<string>("PositionName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "position_name");

                    b.Property<string>("Salary")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "salary");

                    b.Property<string>("SummaryDetails")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "detail");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.HasKey("Id");

                    b.ToTable("EmployeeStations");
                });

            // Event maps EvDate to date, EventDetails to details, EventLocation to location and
            // EventNotification to notify_before_minutes.
            modelBuilder.Entity("SchoolUI.Data.Entities.Event", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<int?>("AcademicTermId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "school_term");

                    b.Property<int?>("AcademicYearId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "school_year");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("EvDate")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "date");

                    b.Property<string>("EventDetails")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "details");

                    b.Property<string>("EventEndTime")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "end_time");

                    b.Property<string>("EventLocation")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "location");

                    b.Property<int?>("EventNotification")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "notify_before_minutes");

                    b.Property<string>("EventStartTime")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "start_time");

                    b.Property<string>("EventStatus")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "event_status");

                    b.Property<string>("EventTitle")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "event_title");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<int?>("TermNumber")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "term_number");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.Property<string>("YearName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "year_name");

                    b.HasKey("Id");

                    b.ToTable("Events");
                });

            // Exam maps TaskStart and TaskEnd to start_date and end_date, TaskTypeId to exam_type
            // and YearLevelIds to year_levels.
            modelBuilder.Entity("SchoolUI.Data.Entities.Exam", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<int?>("AcademicTermId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "school_term");

                    b.Property<int?>("AcademicYearId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "school_year");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("Description")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "description");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<string>("RelatedGrades")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "related_grades");

                    b.Property<string>("SummaryDetails")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "summary_details");

                    b.Property<string>("TaskEnd")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "end_date");

                    b.Property<string>("TaskStart")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "start_date");

                    b.Property<int?>("TaskTypeId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "exam_type");

                    b.Property<string>("TaskTypeName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "task_type_name");

                    b.Property<int?>("TermNumber")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "term_number");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.Property<string>("YearLevelIds")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "year_levels");

                    b.Property<string>("YearName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "year_name");

                    b.HasKey("Id");

                    b.ToTable("Exams");
                });

            // ExamType is a lookup entity whose Name maps to name.
            modelBuilder.Entity("SchoolUI.Data.Entities.ExamType", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<string>("Name")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "name");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.HasKey("Id");

                    b.ToTable("ExamTypes");
                });

            // ExitPermission has its table name set by the ToTable call at the end of this block,
            // not by the entity name. IssuingEmployeeId maps to issued_by, IssuingEmployeeNames to
            // issuer_names and SlipReasons to reason.
            modelBuilder.Entity("SchoolUI.Data.Entities.ExitPermission", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<int?>("AcademicTermId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "school_term");

                    b.Property<int?>("AcademicYearId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "school_year");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("Expiration")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "expiration");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<int?>("IssuingEmployeeId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "issued_by");

                    b.Property<string>("IssuingEmployeeNames")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "issuer_names");

                    b.Property<string>("SlipReasons")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "reason");

                    b.Property<string>("Status")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "status");

                    b.Property<int?>("StudentId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "student");

                    b.Property<string>("StudentNames")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "student_names");

                    b.Property<int?>("TermNumber")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "term_number");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.Property<string>("YearName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "year_name");

                    b.HasKey("Id");

                    // This ToTable binds ExitPermission to the SchoolPasses table created in Up.
                    // Changing either name alone would leave the model and the table out of line.
                    b.ToTable("SchoolPasses");
                });

            // Expense maps ExpenseBalance to balance_amount, ExpenseDetails to description,
            // ExpensePaid to amount_paid, BudgetId to school_budget and RecieptImage to imageURL.
            modelBuilder.Entity("SchoolUI.Data.Entities.Expense", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<int?>("AcademicTermId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "school_term");

                    b.Property<int?>("AcademicYearId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "school_year");

                    b.Property<string>("BudgetDescription")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "budget_description");

                    b.Property<int?>("BudgetId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "school_budget");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("DateIncurred")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "date_incurred");

                    b.Property<string>("ExpenseBalance")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "balance_amount");

                    b.Property<string>("ExpenseDetails")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "description");

                    b.Property<string>("ExpensePaid")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "amount_paid");

                    b.Property<string>("ExpenseTotal")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "expense_total");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<string>("RecieptImage")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "imageURL");

                    b.Property<int?>("TermNumber")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "term_number");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.Property<string>("YearName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "year_name");

                    b.HasKey("Id");

                    b.ToTable("Expenses");
                });

            // Graduate maps CertificateNumber to certification_number. GraduationDate is a
            // DateTime? under graduation_date.
            modelBuilder.Entity("SchoolUI.Data.Entities.Graduate", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<int?>("AcademicYearId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "school_year");

                    b.Property<string>("CertificateNumber")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "certification_number");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<DateTime?>("GraduationDate")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "graduation_date");

                    // GraduationStatus is the only IsRequired property in Graduate, matching its
                    // NOT NULL column, so saving a graduate with a null status fails.
                    b.Property<string>("GraduationStatus")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "graduation_status");

                    b.Property<string>("Honors")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "honors");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<string>("ProgramCompleted")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "program_completed");

                    b.Property<string>("Remarks")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "remarks");

                    b.Property<int?>("StudentId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "student");

                    b.Property<string>("StudentNames")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "student_names");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.Property<string>("YearName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "year_name");

                    b.HasKey("Id");

                    b.ToTable("Graduates");
                });

            // Guardian maps ParentId to guardian, RelationShipTypeId to guardian_type and GStatus
            // to status. Its contact fields use guardian_-prefixed JSON names, such as
            // guardian_email and guardian_phones.
            modelBuilder.Entity("SchoolUI.Data.Entities.Guardian", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<string>("Address")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "guardian_address");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("Email")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "guardian_email");

                    b.Property<string>("GStatus")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "status");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<string>("Names")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "guardian_names");

                    b.Property<int?>("ParentId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "guardian");

                    b.Property<string>("Phones")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "guardian_phones");

                    b.Property<string>("Photo")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "guardian_photo");

                    // Relation maps to relation_type_name, the text that sits beside
                    // RelationShipTypeId.
                    b.Property<string>("Relation")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "relation_type_name");

                    b.Property<int?>("RelationShipTypeId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "guardian_type");

                    b.Property<int?>("StudentId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "student");

                    b.Property<string>("StudentNames")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "student_names");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.HasKey("Id");

                    b.ToTable("Guardians");
                });

            // GuardianType is a lookup entity whose Name maps to name.
            modelBuilder.Entity("SchoolUI.Data.Entities.GuardianType", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<string>("Name")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "name");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.HasKey("Id");

                    b.ToTable("GuardianTypes");
                });

            // Healthcare maps ReportByEmployeeId to given_by and ReportByEmployeeNames to
            // report_by.
            modelBuilder.Entity("SchoolUI.Data.Entities.Healthcare", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<int?>("AcademicTermId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "school_term");

                    b.Property<int?>("AcademicYearId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "school_year");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<string>("Report")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "report");

                    b.Property<int?>("ReportByEmployeeId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "given_by");

                    b.Property<string>("ReportByEmployeeNames")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "report_by");

                    b.Property<int?>("StudentId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "student");

                    b.Property<string>("StudentNames")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "student_names");

                    b.Property<int?>("TermNumber")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "term_number");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.Property<string>("YearName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "year_name");

                    b.HasKey("Id");

                    b.ToTable("Healthcares");
                });

            // LocalSession, like SyncMetadata, has no JSON annotations. SchoolId, UserId and
            // LoggedInAt are non-nullable CLR types, so EF Core always sends a value, 0 or the
            // DateTime default if code never set them, and the NOT NULL columns accept it.
            modelBuilder.Entity("SchoolUI.Data.Entities.LocalSession", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // ApiKey and Username are the two IsRequired strings in this block, matching
                    // their NOT NULL columns; SchoolName alone may be null.
                    b.Property<string>("ApiKey")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("LoggedInAt")
                        .HasColumnType("TEXT");

                    b.Property<int>("SchoolId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("SchoolName")
                        .HasColumnType("TEXT");

                    b.Property<int>("UserId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Username")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("LocalSessions");
                });

            // Parent maps Names to get_full_name, the same JSON name Student.Names uses,
            // HasStudentsInGrades to student_grades and IsBalance to is_balance.
            modelBuilder.Entity("SchoolUI.Data.Entities.Parent", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<int?>("Age")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "age");

                    b.Property<string>("BirthDate")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "date_of_birth");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("Email")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "email_address");

                    b.Property<string>("FirstName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "first_name");

                    b.Property<string>("Gender")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "gender");

                    b.Property<string>("HasStudentsInGrades")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "student_grades");

                    b.Property<string>("Home")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "home_address");

                    b.Property<string>("IdNumber")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "id_number");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<string>("IsBalance")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_balance");

                    b.Property<string>("LastName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "last_name");

                    b.Property<string>("MiddleName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "middle_name");

                    b.Property<string>("Names")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "get_full_name");

                    b.Property<string>("OtherName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "other_name");

                    b.Property<string>("PhoneOne")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "phone_number_one");

                    b.Property<string>("PhoneTwo")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "phone_number_two");

                    b.Property<string>("Photo")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "photo");

                    b.Property<string>("Status")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "status");

                    b.Property<int?>("StudentsCount")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "students_count");

                    b.Property<string>("StudentsInfo")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "students_info");

                    b.Property<string>("StudentsNames")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "students_names");

                    // TotalBalances is a decimal? with column type TEXT, which keeps the exact
                    // decimal digits in SQLite rather than a floating-point value, so 0.1 plus 0.2
                    // computed in code is stored and read back as 0.3.
                    b.Property<decimal?>("TotalBalances")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "total_balances");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.HasKey("Id");

                    b.ToTable("Parents");
                });

            // Payroll maps AmountBalance to balance, EmployeePositionSalary to salary,
            // EmployeePostId to position, EmployeePostPositionId to position_id,
            // EmployeePostDepartmentId to department_id and RelatedBudgetId to school_budget.
            modelBuilder.Entity("SchoolUI.Data.Entities.Payroll", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<int?>("AcademicTermId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "school_term");

                    b.Property<int?>("AcademicYearId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "school_year");

                    b.Property<string>("AmountBalance")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "balance");

                    b.Property<string>("AmountPaid")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "amount_paid");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<int?>("EmployeeId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "employee");

                    b.Property<string>("EmployeeNames")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "employee_names");

                    b.Property<string>("EmployeePositionSalary")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "salary");

                    b.Property<int?>("EmployeePostDepartmentId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "department_id");

                    b.Property<string>("EmployeePostDetails")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "position_details");

                    b.Property<int?>("EmployeePostId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "position");

                    b.Property<int?>("EmployeePostPositionId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "position_id");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<string>("Month")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "month");

                    b.Property<string>("RelatedBudgetDetails")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "budget_details");

                    b.Property<int?>("RelatedBudgetId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "school_budget");

                    b.Property<int?>("TermNumber")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "term_number");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.Property<string>("YearName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "year_name");

                    b.HasKey("Id");

                    b.ToTable("Payrolls");
                });

            // Performance maps GameId to game and SportName to sport_names.
            modelBuilder.Entity("SchoolUI.Data.Entities.Performance", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<int?>("AthleteId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "athlete");

                    b.Property<string>("AthleteNames")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "athlete_names");

                    b.Property<string>("AthletePosition")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "athlete_position");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("GameDetails")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "game_details");

                    b.Property<int?>("GameId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "game");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<string>("Note")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "note");

                    b.Property<string>("Score")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "score");

                    b.Property<int?>("SportId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "sport");

                    b.Property<string>("SportName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "sport_names");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.HasKey("Id");

                    b.ToTable("Performances");
                });

            // Period maps Name to period_name, with StartTime and EndTime under start_time and
            // end_time.
            modelBuilder.Entity("SchoolUI.Data.Entities.Period", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("EndTime")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "end_time");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<string>("Name")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "period_name");

                    b.Property<string>("StartTime")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "start_time");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.HasKey("Id");

                    b.ToTable("Periods");
                });

            // PracticeSession maps SportNames to sport_name.
            modelBuilder.Entity("SchoolUI.Data.Entities.PracticeSession", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("EndTime")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "end_time");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<string>("Location")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "location");

                    b.Property<string>("Rotation")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "rotation");

                    b.Property<int?>("SportId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "sport");

                    b.Property<string>("SportNames")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "sport_name");

                    b.Property<string>("StartTime")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "start_time");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.HasKey("Id");

                    b.ToTable("PracticeSessions");
                });

            // PricingPlan maps Amount, a string, to price and BCycle to billing_cycle.
            modelBuilder.Entity("SchoolUI.Data.Entities.PricingPlan", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<string>("Amount")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "price");

                    b.Property<string>("BCycle")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "billing_cycle");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<string>("Name")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "name");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.HasKey("Id");

                    b.ToTable("PricingPlans");
                });

            // ScheduleGame maps OutComeNotes to outcome_notes and SportNames to sport_name.
            modelBuilder.Entity("SchoolUI.Data.Entities.ScheduleGame", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("Date")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "date");

                    b.Property<string>("Details")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "details");

                    b.Property<string>("EndTime")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "end_time");

                    b.Property<string>("GameStatus")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "game_status");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<string>("Location")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "location");

                    b.Property<string>("Opponent")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "opponent");

                    b.Property<string>("OutComeNotes")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "outcome_notes");

                    b.Property<int?>("SportId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "sport");

                    b.Property<string>("SportNames")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "sport_name");

                    b.Property<string>("StartTime")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "start_time");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.HasKey("Id");

                    b.ToTable("ScheduleGames");
                });

            // Scholarship maps ScholarshipId to scholarship_type and Active to active. StartDate
            // and EndDate are DateTime? properties.
            modelBuilder.Entity("SchoolUI.Data.Entities.Scholarship", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<int?>("AcademicTermId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "school_term");

                    b.Property<int?>("AcademicYearId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "school_year");

                    b.Property<string>("Active")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "active");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<DateTime?>("EndDate")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "end_date");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<string>("Notes")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "notes");

                    // ScholarshipAmount is a decimal? with column type TEXT, so amounts keep their
                    // exact digits, though SQLite compares the stored text rather than the number.
                    b.Property<decimal?>("ScholarshipAmount")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "scholarship_amount");

                    b.Property<int?>("ScholarshipId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "scholarship_type");

                    b.Property<string>("ScholarshipName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "scholarship_name");

                    b.Property<DateTime?>("StartDate")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "start_date");

                    b.Property<int?>("StudentId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "student");

                    b.Property<string>("StudentNames")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "student_names");

                    b.Property<int?>("TermNumber")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "term_number");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.Property<string>("YearName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "year_name");

                    b.HasKey("Id");

                    b.ToTable("Scholarships");
                });

            // ScholarshipApplication maps ApplicantGrade to grade_or_level, Notes to review_notes,
            // RecordIdNumber to record_number and ScholarshipId to requested_scholarship. Each
            // document URL property maps to its snake_case name.
            modelBuilder.Entity("SchoolUI.Data.Entities.ScholarshipApplication", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<string>("AchievementsUrl")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "achievements_url");

                    b.Property<string>("AdmissionLetterUrl")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "admission_letter_url");

                    b.Property<string>("ApplicantEmail")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "email");

                    b.Property<string>("ApplicantGrade")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "grade_or_level");

                    b.Property<string>("ApplicantNames")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "applicant_name");

                    b.Property<string>("BirthCertificateUrl")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "birth_certificate_url");

                    b.Property<string>("BirthDate")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "date_of_birth");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("CurrentSchool")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "current_school");

                    b.Property<string>("EssayUrl")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "essay_url");

                    b.Property<string>("FinancialProofUrl")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "financial_proof_url");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<string>("MedicalReportUrl")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "medical_report_url");

                    b.Property<string>("NationalIdUrl")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "national_id_url");

                    b.Property<string>("Notes")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "review_notes");

                    b.Property<string>("ParentNationalIdUrl")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "parent_national_id_url");

                    b.Property<string>("PassportPhotoUrl")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "passport_photo_url");

                    b.Property<string>("PhoneNumber")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "phone_number");

                    b.Property<string>("RecommendationLetterUrl")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "recommendation_letter_url");

                    b.Property<string>("RecordIdNumber")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "record_number");

                    b.Property<string>("ReportCardUrl")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "report_card_url");

                    b.Property<int?>("ScholarshipId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "requested_scholarship");

                    b.Property<string>("ScholarshipName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "scholarship_name");

                    b.Property<string>("SchoolIdCardUrl")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "school_id_card_url");

                    b.Property<string>("Status")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "status");

                    b.Property<string>("TranscriptUrl")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "transcript_url");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.HasKey("Id");

                    b.ToTable("ScholarshipApplications");
                });

            // School's counters are non-nullable int properties, which is why their columns are
            // NOT NULL. Several JSON names end in _sc, such as active_sc, all_sc and archived_sc,
            // while ActiveStuds maps to active_studs.
            modelBuilder.Entity("SchoolUI.Data.Entities.School", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<int>("ActiveStudents")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "active_sc");

                    b.Property<int>("ActiveStuds")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "active_studs");

                    b.Property<int>("AllStudents")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "all_sc");

                    b.Property<int>("ArchivedStudents")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "archived_sc");

                    b.Property<string>("Badge")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "badge");

                    b.Property<string>("Country")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "country");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<int>("CurrentTermNewStudentsCount")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "current_term_new_students_count");

                    b.Property<int>("DroppedStudents")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "dropped_sc");

                    b.Property<int>("EjectedStudents")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "ejected_sc");

                    b.Property<int>("EventsThisMonth")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "events_this_month");

                    b.Property<int>("ExpelledStudents")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "expelled_sc");

                    b.Property<int>("GraduatedThisYear")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "graduated_this_year");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<int>("LibraryOverdue")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "library_overdue");

                    b.Property<int>("PendingApplications")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "pending_applications");

                    b.Property<string>("Phone")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "phone");

                    b.Property<string>("PhoneTwo")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "phone_two");

                    b.Property<string>("PoBox")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "po_box");

                    b.Property<string>("SchoolAddress")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "school_address");

                    b.Property<int?>("SchoolCurriculumId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "school_curriculum");

                    b.Property<string>("SchoolCurriculumName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "school_curriculum_name");

                    b.Property<string>("SchoolDomain")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "school_domain");

                    b.Property<string>("SchoolEmail")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "school_email");

                    b.Property<string>("SchoolMotto")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "school_motto");

                    b.Property<string>("SchoolName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "school_name");

                    b.Property<int>("StaffCount")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "staff_count");

                    b.Property<int>("StudentsAbsentToday")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "students_absent_today");

                    b.Property<int>("StudentsOnScholarships")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "students_on_scholarships");

                    b.Property<int>("StudentsPresentToday")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "students_present_today");

                    // TermFeeTotalBalance and TermFeeTotalCollected are non-nullable decimals
                    // stored as TEXT, so an unset value is saved as 0 and every value reads back
                    // with exactly the digits that were written.
                    b.Property<decimal>("TermFeeTotalBalance")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "term_fee_total_balance");

                    b.Property<decimal>("TermFeeTotalCollected")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "term_fee_total_collected");

                    b.Property<int>("TerminatedStudents")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "terminated_sc");

                    b.Property<int>("UpcomingExams")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "upcoming_exams");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.HasKey("Id");

                    b.ToTable("School");
                });

            // SchoolApplication maps BirthCertificateURL to bCertURL, PassportPhotoURL to
            // passPhotoURL and LastReportCardURL to lastReportCardURL, which are camel-case names
            // among otherwise snake_case fields.
            modelBuilder.Entity("SchoolUI.Data.Entities.SchoolApplication", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<string>("Address")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "address");

                    b.Property<string>("ApplicantName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "applicant_name");

                    b.Property<string>("ApplicationNumber")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "application_number");

                    b.Property<string>("ApplyingForClass")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "applying_for_class");

                    b.Property<string>("BirthCertificateURL")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "bCertURL");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("DateOfBirth")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "date_of_birth");

                    b.Property<string>("Email")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "email");

                    b.Property<string>("Gender")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "gender");

                    b.Property<string>("GuardianEmail")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "guardian_email");

                    b.Property<string>("GuardianName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "guardian_name");

                    b.Property<string>("GuardianPhone")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "guardian_phone");

                    b.Property<string>("InterviewDate")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "interview_date");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<string>("LastReportCardURL")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "lastReportCardURL");

                    b.Property<string>("PassportPhotoURL")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "passPhotoURL");

                    b.Property<string>("Phone")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "phone");

                    b.Property<string>("PreviousSchool")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "previous_school");

                    b.Property<string>("ReviewNotes")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "review_notes");

                    b.Property<int?>("SchoolId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "school");

                    b.Property<string>("Status")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "status");

                    b.Property<DateTime?>("SubmittedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "submitted_at");

                    // Uds is a non-nullable Guid with column type TEXT, so EF Core converts it to
                    // and from a string on every write and read.
                    b.Property<Guid>("Uds")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "uds");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.HasKey("Id");

                    b.ToTable("SchoolApplications");
                });

            // SchoolBudget maps BudgetTotal to budget_amount, BudgetUtilizationPercentage to
            // spent_percentage, TotalExpenditure to total_spent, RemainingBudgetBalance to
            // remaining_budget and BudgetDetails to description.
            modelBuilder.Entity("SchoolUI.Data.Entities.SchoolBudget", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<int?>("AcademicTermId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "school_term");

                    b.Property<int?>("AcademicYearId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "school_year");

                    b.Property<string>("BudgetDescription")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "budget_description");

                    b.Property<string>("BudgetDetails")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "description");

                    // BudgetLocked is a bool? over an INTEGER column under is_locked. True is
                    // stored as 1, false as 0 and null as SQL NULL, so all three states survive a
                    // round trip; IsNearLimit and IsOverspent work the same way.
                    b.Property<bool?>("BudgetLocked")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "is_locked");

                    b.Property<decimal?>("BudgetTotal")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "budget_amount");

                    b.Property<decimal?>("BudgetUtilizationPercentage")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "spent_percentage");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<decimal?>("CurrentMonthSpent")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "current_month_spent");

                    b.Property<int?>("FinancialHealthScore")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "financial_health_score");

                    b.Property<DateTime?>("ForecastDepletionDate")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "forecast_depletion_date");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<bool?>("IsNearLimit")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "is_near_limit");

                    b.Property<bool?>("IsOverspent")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "is_overspent");

                    b.Property<string>("LockReason")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "lock_reason");

                    b.Property<DateTime?>("LockedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "locked_at");

                    b.Property<decimal?>("OverspendAmount")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "overspend_amount");

                    b.Property<decimal?>("RemainingBudgetBalance")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "remaining_budget");

                    b.Property<int?>("TermNumber")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "term_number");

                    b.Property<decimal?>("TotalExpenditure")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "total_spent");

                    b.Property<decimal?>("TotalExpensesDisbursed")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "total_expense_paid");

                    b.Property<decimal?>("TotalExpensesOutstanding")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "total_expense_balance");

                    b.Property<decimal?>("TotalOutstandingLiabilities")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "total_outstanding");

                    b.Property<decimal?>("TotalPayrollDisbursed")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "total_payroll_paid");

                    b.Property<decimal?>("TotalPayrollOutstanding")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "total_payroll_balance");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.Property<string>("UtilizationLevel")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "utilization_level");

                    b.Property<string>("YearName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "year_name");

                    b.HasKey("Id");

                    b.ToTable("SchoolBudgets");
                });

            // SchoolScholarship maps Title to name, Deadline to application_deadline, OnboardCount
            // to onboard_student_count and ScholarshipDetails to details.
            modelBuilder.Entity("SchoolUI.Data.Entities.SchoolScholarship", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<string>("Amount")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "amount");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("Deadline")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "application_deadline");

                    b.Property<string>("EligibilityCreteria")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "eligibility_criteria");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<string>("OnboardCount")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "onboard_student_count");

                    b.Property<string>("ScholarshipDetails")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "details");

                    b.Property<string>("Title")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "name");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.HasKey("Id");

                    b.ToTable("SchoolScholarships");
                });

            // SchoolSubscriptionPlan maps SubscriptionPlanAmount to subscription_price and
            // SubscriptionPlanName to plan_name. Its start and end dates use the shared start_date
            // and end_date names.
            modelBuilder.Entity("SchoolUI.Data.Entities.SchoolSubscriptionPlan", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<string>("SubscriptionBillingCycle")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "billing_cycle");

                    b.Property<string>("SubscriptionEndDate")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "end_date");

                    b.Property<decimal?>("SubscriptionPlanAmount")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "subscription_price");

                    b.Property<string>("SubscriptionPlanName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "plan_name");

                    b.Property<string>("SubscriptionStartDate")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "start_date");

                    b.Property<int?>("SubscriptionTypeId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "subscription_type");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.HasKey("Id");

                    b.ToTable("SchoolSubscriptionPlans");
                });

            // SchoolTerm maps DaysRemaining to count_down, the same JSON name
            // SchoolYear.YearCountDown uses.
            modelBuilder.Entity("SchoolUI.Data.Entities.SchoolTerm", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<int?>("AcademicYearId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "school_year");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<int?>("DaysRemaining")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "count_down");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<string>("IsCurrent")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_current");

                    b.Property<string>("Summary")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "summary");

                    b.Property<string>("TermEndDate")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "end_date");

                    // TermNumber is the one non-nullable int in SchoolTerm, matching its NOT NULL
                    // column; an unset value is saved as 0.
                    b.Property<int>("TermNumber")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "term_number");

                    b.Property<string>("TermStartDate")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "start_date");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.Property<string>("YearName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "year_name");

                    b.HasKey("Id");

                    b.ToTable("SchoolTerms");
                });

            // SchoolYear maps YearName to name, YearCountDown to count_down and YearTermsCount to
            // terms_count.
            modelBuilder.Entity("SchoolUI.Data.Entities.SchoolYear", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<string>("IsCurrent")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_current");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.Property<int?>("YearCountDown")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "count_down");

                    b.Property<string>("YearEndDate")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "end_date");

                    b.Property<string>("YearName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "name");

                    b.Property<string>("YearStartDate")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "start_date");

                    b.Property<int?>("YearTermsCount")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "terms_count");

                    b.HasKey("Id");

                    b.ToTable("SchoolYears");
                });

            // Sport maps AssistantId to assistant and AssistantNames to assitant_names, while
            // CoachId and CoachNames take coach and coach_names.
            modelBuilder.Entity("SchoolUI.Data.Entities.Sport", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<int?>("AssistantId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "assistant");

                    b.Property<string>("AssistantNames")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "assitant_names");

                    b.Property<int?>("CoachId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "coach");

                    b.Property<string>("CoachNames")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "coach_names");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<string>("Name")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "name");

                    b.Property<int?>("TeamCount")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "team_count");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.HasKey("Id");

                    b.ToTable("Sports");
                });

            // Student uses short JSON names for three ids: AcademicTermId maps to trmid,
            // AcademicYearId to yrid and SchoolId to schlid, unlike the school_term and
            // school_year names elsewhere. RegistrationTerm and RegistrationYear map to term and
            // year, and PhotoPath maps to photo.
            modelBuilder.Entity("SchoolUI.Data.Entities.Student", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<int?>("AcademicTermId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "trmid");

                    b.Property<int?>("AcademicYearId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "yrid");

                    b.Property<int?>("Age")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "age");

                    b.Property<string>("AttendanceGrowthTerm")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "attendance_growth_term");

                    b.Property<string>("AttendanceGrowthYear")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "attendance_growth_year");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("CurrentGrade")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "current_grade");

                    // CurrentTermAtttendance maps to current_term_attendance_percentage, and
                    // CurrentYearAtttendance maps to current_year_attendance_percentage. Both are
                    // strings, so the percentages arrive and are stored as text.
                    b.Property<string>("CurrentTermAtttendance")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "current_term_attendance_percentage");

                    b.Property<string>("CurrentTermExamAverage")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "current_term_exam_average");

                    b.Property<string>("CurrentYearAtttendance")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "current_year_attendance_percentage");

                    b.Property<string>("CurrentYearExamAverage")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "current_year_exam_average");

                    b.Property<string>("DateOfBirth")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "date_of_birth");

                    b.Property<string>("EmergencyEmailAddress")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "emergency_email_address");

                    b.Property<string>("EmergencyPhoneNumberOne")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "emergency_phone_number_one");

                    b.Property<string>("EmergencyPhoneNumberTwo")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "emergency_phone_number_two");

                    b.Property<string>("FirstName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "first_name");

                    b.Property<string>("Gender")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "gender");

                    b.Property<string>("HasBalance")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "has_balance");

                    b.Property<string>("HomeAddress")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "home_address");

                    b.Property<string>("House")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "house");

                    b.Property<string>("IdNumber")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "id_number");

                    // IsDeleted carries the JSON name is_deleted, which the other entities give to
                    // a property named IsArchived.
                    b.Property<string>("IsDeleted")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<string>("LastName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "last_name");

                    b.Property<string>("MiddleName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "middle_name");

                    b.Property<string>("Names")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "get_full_name");

                    b.Property<string>("OtherName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "other_name");

                    b.Property<string>("PerformanceGrowthTerm")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "performance_growth_term");

                    b.Property<string>("PerformanceGrowthYear")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "performance_growth_year");

                    b.Property<string>("PhotoPath")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "photo");

                    b.Property<int?>("RegistrationTerm")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "term");

                    b.Property<string>("RegistrationYear")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "year");

                    b.Property<int?>("SchoolId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "schlid");

                    b.Property<string>("Status")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "status");

                    // TotalBalanceDue is a decimal? stored as TEXT under total_balance_due, so it
                    // keeps exact digits but is not recomputed from tuition rows.
                    b.Property<decimal?>("TotalBalanceDue")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "total_balance_due");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.HasKey("Id");

                    b.ToTable("Students");
                });

            // StudentClass maps ClassId to s_class, ClassGrade to class_grade and ClassTeacher to
            // class_teacher.
            modelBuilder.Entity("SchoolUI.Data.Entities.StudentClass", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<int?>("AcademicTermId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "school_term");

                    b.Property<int?>("AcademicYearId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "school_year");

                    b.Property<string>("ClassGrade")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "class_grade");

                    b.Property<int?>("ClassId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "s_class");

                    b.Property<string>("ClassName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "class_name");

                    b.Property<string>("ClassTeacher")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "class_teacher");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<string>("IsDropped")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_dropped");

                    b.Property<int?>("StudentId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "student");

                    b.Property<string>("StudentNames")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "student_names");

                    b.Property<int?>("TermNumber")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "term_number");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.Property<string>("YearName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "year_name");

                    b.HasKey("Id");

                    b.ToTable("StudentClasses");
                });

            // StudentExam maps TaskId to exam and the other Task properties to exam_start,
            // exam_end, exam_name, exam_subject, exam_term and exam_year, while TaskYearLevel
            // takes year_level. Score, Performance, Effort and Behavior are int? properties.
            modelBuilder.Entity("SchoolUI.Data.Entities.StudentExam", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<int?>("Behavior")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "behavior");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<int?>("Effort")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "effort");

                    b.Property<string>("Grade")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "grade");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<int?>("Performance")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "performance");

                    b.Property<string>("Remarks")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "remarks");

                    b.Property<int?>("Score")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "score");

                    // StudentClassId maps to student_class and holds a StudentClasses id by value
                    // only.
                    b.Property<int?>("StudentClassId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "student_class");

                    b.Property<int?>("StudentId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "student");

                    b.Property<string>("StudentNames")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "student_names");

                    b.Property<string>("TaskEndDate")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "exam_end");

                    b.Property<int?>("TaskId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "exam");

                    b.Property<string>("TaskName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "exam_name");

                    b.Property<string>("TaskStartDate")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "exam_start");

                    b.Property<string>("TaskSubject")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "exam_subject");

                    b.Property<int?>("TaskTerm")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "exam_term");

                    b.Property<string>("TaskYear")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "exam_year");

                    b.Property<string>("TaskYearLevel")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "year_level");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.HasKey("Id");

                    b.ToTable("StudentExams");
                });

            // StudentTransportation maps Contacts to driver_contacts, Driver to driver_names,
            // PickUp to pickup_location, DropOff to dropoff_location and VehicleNumber to
            // car_number.
            modelBuilder.Entity("SchoolUI.Data.Entities.StudentTransportation", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<string>("Contacts")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "driver_contacts");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("Driver")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "driver_names");

                    b.Property<string>("DropOff")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "dropoff_location");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<string>("PickUp")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "pickup_location");

                    b.Property<int?>("StudentId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "student");

                    b.Property<string>("StudentNames")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "student_names");

                    b.Property<int?>("TransportationId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "transportation");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.Property<string>("VehicleNumber")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "car_number");

                    b.HasKey("Id");

                    b.ToTable("StudentTransportations");
                });

            // StudentTuition maps ExpectedAmount to tuition_expected. AmountPaid and AmountBalance
            // stay string properties under amount_paid and amount_balance.
            modelBuilder.Entity("SchoolUI.Data.Entities.StudentTuition", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<string>("AmountBalance")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "amount_balance");

                    b.Property<string>("AmountPaid")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "amount_paid");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("ExpectedAmount")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "tuition_expected");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<int?>("RelatedTerm")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "related_term");

                    b.Property<string>("RelatedTuitionGrades")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "related_tuition_grades");

                    b.Property<string>("RelatedYear")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "related_year");

                    b.Property<string>("StudentCurrentGrade")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "student_current_grade");

                    b.Property<int?>("StudentId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "student");

                    b.Property<string>("StudentNames")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "student_names");

                    b.Property<int?>("TuitionId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "tuition");

                    b.Property<string>("TuitionName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "tuition_name");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.HasKey("Id");

                    b.ToTable("StudentTuitions");
                });

            // StudentYearLevel maps GradeName to level_name and LevelId to level.
            modelBuilder.Entity("SchoolUI.Data.Entities.StudentYearLevel", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<int?>("AcademicYearId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "school_year");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("GradeName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "level_name");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<string>("IsCurrentGrade")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_current_grade");

                    b.Property<int?>("LevelId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "level");

                    b.Property<int?>("StudentId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "student");

                    b.Property<string>("StudentNames")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "student_names");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.Property<string>("YearName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "year_name");

                    b.HasKey("Id");

                    b.ToTable("StudentYearLevels");
                });

            // Subject maps Name to subject_name and NumberOfUnits to units_count.
            modelBuilder.Entity("SchoolUI.Data.Entities.Subject", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<int?>("DepartmentId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "department");

                    b.Property<string>("DepartmentName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "department_name");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<string>("Name")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "subject_name");

                    b.Property<int?>("NumberOfUnits")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "units_count");

                    b.Property<string>("UnitsDetails")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "units_details");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.HasKey("Id");

                    b.ToTable("Subjects");
                });

            // SubjectDepartment maps DepartmentName to name, so the JSON field is name while the
            // column is DepartmentName.
            modelBuilder.Entity("SchoolUI.Data.Entities.SubjectDepartment", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("DepartmentName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "name");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.HasKey("Id");

                    b.ToTable("SubjectDepartments");
                });

            // SyncMetadata has only an Id, a required EntityName and a non-nullable LastSyncedAt,
            // and carries no JSON annotations.
            modelBuilder.Entity("SchoolUI.Data.Entities.SyncMetadata", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("EntityName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("LastSyncedAt")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("SyncMetadatas");
                });

            // Transportation maps DriverEmployeeId to driver and VehicleStudentsCount to
            // onboarded_students.
            modelBuilder.Entity("SchoolUI.Data.Entities.Transportation", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<int?>("Capacity")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "capacity");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<int?>("DriverEmployeeId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "driver");

                    b.Property<string>("DriverNames")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "driver_names");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<int?>("RemainingSeats")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "remaining_seats");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.Property<string>("VehicleNumber")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "vehicle_number");

                    b.Property<int?>("VehicleStudentsCount")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "onboarded_students");

                    b.HasKey("Id");

                    b.ToTable("Transportations");
                });

            // Tuition maps RelatedGrades to tuition_grades and keeps TotalAmount as a string under
            // total_amount.
            modelBuilder.Entity("SchoolUI.Data.Entities.Tuition", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<int?>("AcademicTermId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "school_term");

                    b.Property<int?>("AcademicYearId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "school_year");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<string>("Name")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "name");

                    b.Property<string>("RelatedGrades")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "tuition_grades");

                    b.Property<int?>("TermNumber")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "term_number");

                    b.Property<string>("TotalAmount")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "total_amount");

                    b.Property<string>("TuitionDescription")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "tuition_description");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.Property<string>("YearName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "year_name");

                    b.HasKey("Id");

                    b.ToTable("Tuitions");
                });

            // WorkPresence maps Date, a DateTime?, to date. TimeIn and TimeOut are strings under
            // time_in and time_out.
            modelBuilder.Entity("SchoolUI.Data.Entities.WorkPresence", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<int?>("AcademicTermId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "school_term");

                    b.Property<int?>("AcademicYearId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "school_year");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<DateTime?>("Date")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "date");

                    b.Property<int?>("EmployeeId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "employee");

                    b.Property<string>("EmployeeNames")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "employee_names");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<string>("Notes")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "notes");

                    // Status is the one IsRequired property in WorkPresence, matching its NOT NULL
                    // column, so a presence row saved with a null status fails.
                    b.Property<string>("Status")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "status");

                    b.Property<int?>("TermNumber")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "term_number");

                    b.Property<string>("TimeIn")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "time_in");

                    b.Property<string>("TimeOut")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "time_out");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.Property<string>("YearName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "year_name");

                    b.HasKey("Id");

                    b.ToTable("WorkPresences");
                });

            // YearLevel is the last entity block. Number is an int? under JSON number, and
            // LevelName maps to level_name.
            modelBuilder.Entity("SchoolUI.Data.Entities.YearLevel", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    b.Property<string>("LevelName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "level_name");

                    b.Property<int?>("Number")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "number");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.HasKey("Id");

                    b.ToTable("YearLevels");
                });
#pragma warning restore 612, 618
        }
    }
}
