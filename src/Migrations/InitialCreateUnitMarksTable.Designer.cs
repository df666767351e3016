using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace SchoolUI.Migrations
{
    /// <inheritdoc />
    public partial class InitialCreateUnitMarksTable : Migration
    {
        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // The rest of this method is the model snapshot that Entity Framework Core compares
            // against when the next migration is scaffolded. Edits here that the entity classes
            // don't match will make the next migration add, drop or alter columns the database
            // never had.
            modelBuilder
                .HasAnnotation("ProductVersion", "8.0.24");

            // None of the entities below declares a foreign key or navigation. Every "...Id"
            // column is a plain integer, so the database does not check that the row it names
            // exists, and deleting a parent row leaves these values in place.
            modelBuilder.Entity("SchoolUI.Data.Entities.ActivityLog", b =>
                {
                    // Each "Relational:JsonPropertyName" annotation records the JSON name set on
                    // the entity property. It adds no column and does not change the column name,
                    // which stays the property name. Keep every such string exactly as spelled,
                    // because the mapped key is matched character for character.
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    // This is one of the few required strings in the model, so the column is NOT
                    // NULL and inserting a log row without an action fails.
                    b.Property<string>("Action")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "action");

                    // In SQLite a DateTime is stored as TEXT. Ordering and comparing in SQL
                    // therefore follow the text, which only agrees with time order when every row
                    // uses the same format.
                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    // The JSON name here differs from the one used for descriptions elsewhere in
                    // the model. It is kept as written because the mapping depends on the exact
                    // string.
                    b.Property<string>("Description")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "desscription");

                    b.Property<string>("ExtraData")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "extra_data");

                    b.Property<string>("IpAddress")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "ip_address");

                    // The JSON name is not derived from the property name. Renaming either side
                    // does not rename the other.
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

                    // The user is stored only as a nullable number with no key relationship, so
                    // log rows can outlive the user they refer to.
                    b.Property<int?>("UserId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "user");

                    b.HasKey("Id");

                    b.ToTable("ActivityLogs");
                });

            modelBuilder.Entity("SchoolUI.Data.Entities.Athlete", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    // Age is TEXT here, but Employee, Parent and Student store it as INTEGER. Code
                    // that sorts or compares ages across these tables has to convert.
                    b.Property<string>("Age")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "age");

                    b.Property<string>("AthleteGrade")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "current_grade");

                    b.Property<string>("AthleteNames")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "athlete_names");

                    b.Property<string>("AthleteSports")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "athlete_sports_display");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    b.Property<string>("Height")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "height");

                    // Flags such as IsArchived are TEXT, not bool, throughout most of the model.
                    // Filters compare strings, so a filter matches only rows holding the same
                    // exact text, with the same case, and null matches neither value.
                    b.Property<string>("IsArchived")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "is_deleted");

                    // Several entities share the JSON name "imageURL" for their picture field. The
                    // annotation is per entity, so the names do not collide.
                    b.Property<string>("Photo")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "imageURL");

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

                    // AthleteId and SportId together describe the athlete–sport pairing. No unique
                    // index exists here, unlike on ClubMembership, so the same pair can be stored
                    // more than once.
                    b.Property<int?>("AthleteId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "athlete");

                    b.Property<string>("AthleteNames")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "athlete_names");

                    // The names and photo here sit beside the ids as extra copies. Nothing in this
                    // model links them to the Athlete row, so they can differ from it.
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

                    // Dates of this kind are kept as TEXT strings, not DateTime. Range queries on
                    // them are string comparisons.
                    b.Property<string>("AttendanceDate")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "date");

                    b.Property<string>("AttendanceStatus")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "attendance_status");

                    b.Property<DateTime?>("CreatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "created_at");

                    // The property is named GradeId while the JSON name is "year_level". The
                    // number has to be interpreted against YearLevels, not a grade table.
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

            modelBuilder.Entity("SchoolUI.Data.Entities.Book", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<string>("Author")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "author");

                    // AvailableCopies, BorrowedCopies and TotalCopies are stored independently.
                    // The schema does not enforce that available plus borrowed equals total, for
                    // example 3 + 2 = 5.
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

                    // Late fees are INTEGER here, while most money fields elsewhere are TEXT
                    // strings or decimal-as-TEXT. Arithmetic across them needs conversion.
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

                    // Lists of ids and names are packed into single TEXT columns. The database
                    // cannot index or join on individual entries.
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

            modelBuilder.Entity("SchoolUI.Data.Entities.Classroom", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    // The property name and the JSON name "over_capacity" describe the same field
                    // from different angles. Its integer meaning is not defined in this model.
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

            modelBuilder.Entity("SchoolUI.Data.Entities.ClassroomType", b =>
                {
                    // This is the only key declared as a nullable int. SQLite still makes the
                    // INTEGER primary key auto-assigned, so a null Id on insert receives a
                    // generated value.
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

                    // This unique index rejects a second membership of the same student in the
                    // same club. SQLite treats NULLs as distinct in unique indexes, so rows with a
                    // null ClubId or StudentId can still repeat.
                    b.HasIndex("ClubId", "StudentId")
                        .IsUnique();

                    b.ToTable("ClubMemberships");
                });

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

                    // The JSON name marks this value as a count of minutes before the event.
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

                    // Year levels are held as a TEXT list, not as related rows, so matching an
                    // exam to a level means parsing this text.
                    b.Property<string>("YearLevelIds")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "year_levels");

                    b.Property<string>("YearName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "year_name");

                    b.HasKey("Id");

                    b.ToTable("Exams");
                });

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

                    // This table name does not follow the entity name. SQL and tooling referring
                    // to the table must use "SchoolPasses".
                    b.ToTable("SchoolPasses");
                });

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

                    // This string is required, so the column is NOT NULL and a graduate row cannot
                    // be saved without a status.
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

            // LocalSession has no JSON name annotations. It is a local-only record kept apart from
            // the mapped data.
            modelBuilder.Entity("SchoolUI.Data.Entities.LocalSession", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // ApiKey and Username are required, so a session row cannot be stored without
                    // both.
                    b.Property<string>("ApiKey")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // The non-nullable LoggedInAt, SchoolId and UserId become NOT NULL columns. An
                    // unset value is saved as the type's default, not rejected.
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

                    // A decimal is stored as TEXT in SQLite. Sorting or summing it in SQL works on
                    // text or loses precision, so such arithmetic is done after loading.
                    b.Property<decimal?>("TotalBalances")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "total_balances");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.HasKey("Id");

                    b.ToTable("Parents");
                });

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

            modelBuilder.Entity("SchoolUI.Data.Entities.School", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    // The counters on School are non-nullable ints. When a value is not set, it is
                    // stored as 0 rather than null, so a stored 0 cannot be told apart from a
                    // missing value.
                    b.Property<int>("ActiveStudents")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "active_sc");

                    // ActiveStudents and ActiveStuds are separate columns under different JSON
                    // names. Neither is computed from the other.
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

                    // The fee totals are non-nullable decimals stored as TEXT, so a missing value
                    // is stored as 0.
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

                    // The table name is singular, unlike the plural names used by the other
                    // tables.
                    b.ToTable("School");
                });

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

                    // A Guid is stored as TEXT and is non-nullable. Without a value set it holds
                    // the all-zero Guid.
                    b.Property<Guid>("Uds")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "uds");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.HasKey("Id");

                    b.ToTable("SchoolApplications");
                });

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

                    // The bools in this entity are stored as INTEGER 0/1 and are nullable, unlike
                    // the TEXT flags used elsewhere.
                    b.Property<bool?>("BudgetLocked")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "is_locked");

                    // The budget figures are stored side by side and are not tied together by the
                    // schema. Totals such as total spent and remaining budget are not kept
                    // consistent by the database.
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

                    // Both DaysRemaining here and YearCountDown on SchoolYear map the JSON name
                    // "count_down". They live on separate entities, so they do not clash.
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

                    // TermNumber is non-nullable only here; elsewhere it is int?. An unset term is
                    // stored as 0.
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

            modelBuilder.Entity("SchoolUI.Data.Entities.Student", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    // Student uses short JSON names for its year, term and school ids, unlike the
                    // "school_term" and "school_year" names on other entities.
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

                    // Student calls its archive flag IsDeleted, while the other entities call it
                    // IsArchived. Both map the JSON name "is_deleted".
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

                    // The balance due is a nullable decimal stored as TEXT. Null and 0 are
                    // distinct values here.
                    b.Property<decimal?>("TotalBalanceDue")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "total_balance_due");

                    b.Property<DateTime?>("UpdatedAt")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "updated_at");

                    b.HasKey("Id");

                    b.ToTable("Students");
                });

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

                    b.Property<int?>("SubjectId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "class_subjectid");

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

                    // Score, Behavior, Effort and Performance are nullable INTEGER columns. The
                    // schema sets no range, so any int is accepted.
                    b.Property<int?>("Score")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "score");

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

            // SyncMetadata is local-only, like LocalSession. EntityName has no unique index, so
            // several rows can carry the same name, and any lookup by name has to allow for more
            // than one match.
            modelBuilder.Entity("SchoolUI.Data.Entities.SyncMetadata", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("EntityName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // LastSyncedAt is non-nullable, so a row saved without setting it stores
                    // DateTime.MinValue.
                    b.Property<DateTime>("LastSyncedAt")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("SyncMetadatas");
                });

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

            // UnitMark links a course unit to a student exam through plain nullable ids. Unlike
            // the other data tables, it has no timestamps and no archive flag.
            modelBuilder.Entity("SchoolUI.Data.Entities.UnitMark", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<string>("CourseUnitName")
                        .HasColumnType("TEXT")
                        .HasAnnotation("Relational:JsonPropertyName", "course_unitname");

                    b.Property<int?>("RelatedCourseUnitId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "course_unit");

                    b.Property<int?>("RelatedStudentExamId")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "student_exam");

                    b.Property<int?>("Score")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "score");

                    b.HasKey("Id");

                    b.ToTable("UnitMarks");
                });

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

                    // Status is required, so a presence row cannot be saved without it.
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

                    // Number is nullable and not unique, so two year levels can share a number or
                    // have none.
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
