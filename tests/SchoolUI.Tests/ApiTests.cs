/*
 * Each test signs in through StandIn.SignInAsync, calls one API helper the way a page model does,
 * then runs the same follow-up as the callers: it writes result.DataJson into the local database
 * with LocalDbSyncHelper.SyncToLocalDbAsync, reloads AppCache through StandIn.ReloadCacheAsync,
 * and asserts on the cached rows. That order matters, because the assertions read AppCache and not
 * the server. Every test shares one server and one database, so each uses its own row names and
 * ids and looks rows up with Single.
 */
using SchoolUI.Data.Entities;
using SchoolUI.Utilities;

namespace SchoolUI.Tests;

/// <summary>
/// The API helpers against the school server's stand-in, each followed by the sync into SQLite
/// and the cache reload that its callers run. The bodies are the ones the page models send.
/// </summary>
public class ApiTests
{
    /// <summary>
    /// Module name passed as the last argument of the save, update, archive, recover and delete
    /// helpers. The permissions test shows a classroom save being refused under this name when no
    /// permits are loaded.
    /// </summary>
    private const string Classrooms = "Classrooms Module";

    [Fact]
    public async Task SaveCreatesTheStudentWithItsPhotoAndTheCacheShowsIt()
    {
        var (key, school) = await StandIn.SignInAsync();
        // The bytes are Base64-encoded into StudentImage. Later the file served at PhotoPath must
        // come back byte for byte.
        byte[] png = [0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 1, 2, 3];

        // The body uses the field names the student page sends. The assertions show how they land:
        // YearId, TermId and StreamId become AcademicYearId, AcademicTermId and StreamId; the Age
        // string "12" becomes the number 12; PhoneOne becomes EmergencyPhoneNumberOne and
        // EmailAddress becomes EmergencyEmailAddress.
        var result = await ApiDataSaveHelper.SaveAndSyncAsync(new
        {
            SchoolId = school, YearId = 5, TermId = 6, StreamId = 7,
            FirstName = "Ann", MiddleName = "", OtherName = "", LastName = "Save", Gender = "Female",
            BirthDate = "3/7/2014", Age = "12", IdNumber = "S-1", PhoneOne = "0700", PhoneTwo = "",
            EmailAddress = "ann@home.example", HomeAddress = "Hill Road", StudentImage = Convert.ToBase64String(png),
        }, "students", key, school, "Students Module");

        // result.Message is passed as the failure text, so a failed save reports the server's own
        // reason.
        Assert.True(result.Success, result.Message);
        Assert.Equal("Student saved.", result.Message);
        // On success the result carries the server's JSON for the table, and syncing it is what
        // puts the new student into the local database.
        await LocalDbSyncHelper.SyncToLocalDbAsync<Student>(result.DataJson!);
        await StandIn.ReloadCacheAsync();
        var student = AppCache.Students!.Single(s => s.LastName == "Save");
        Assert.Equal(("Ann", 5, 6, 7, 12), (student.FirstName, student.AcademicYearId, student.AcademicTermId, student.StreamId, student.Age));
        // Flags are stored as "Yes"/"No" strings, and a new student starts with IsDeleted "No".
        Assert.Equal(("3/7/2014", "0700", "ann@home.example", "No"), (student.DateOfBirth, student.EmergencyPhoneNumberOne, student.EmergencyEmailAddress, student.IsDeleted));
        // PhotoPath is a server-relative path, and MediaAsync prefixes it with the server's base
        // URL to fetch the file.
        Assert.StartsWith("/media/", student.PhotoPath);
        Assert.Equal(png, await StandIn.MediaAsync(student.PhotoPath!));
    }

    [Fact]
    public async Task UpdateChangesTheSentFields()
    {
        var (key, school) = await StandIn.SignInAsync();
        // AddClassroomAsync creates the room directly on the server with type 11 and capacity 30.
        // The update below therefore changes the type from 11 to 12 and the capacity from 30 to
        // 45.
        var id = await StandIn.AddClassroomAsync(school, "Room Update");

        // UpdateAndSyncAsync takes the row id in addition to the endpoint, key, school and module.
        var result = await ApiDataUpdateHelper.UpdateAndSyncAsync(
            new { schoolId = school, RoomTypeID = 12, RoomName = "Room Updated", RoomCapacity = 45 },
            "classrooms", key, school, id, Classrooms);

        Assert.True(result.Success, result.Message);
        Assert.Equal("Classroom updated.", result.Message);
        await LocalDbSyncHelper.SyncToLocalDbAsync<Classroom>(result.DataJson!);
        await StandIn.ReloadCacheAsync();
        var room = AppCache.Classrooms!.Single(c => c.Id == id);
        // IsArchived stays "No", so an update leaves the archive flag alone.
        Assert.Equal(("Room Updated", 45, 12, "No"), (room.RoomName, room.RoomCapacity, room.RoomTypeId, room.IsArchived));
    }

    [Fact]
    public async Task ArchiveFlagsTheRowAndKeepsItInTheList()
    {
        var (key, school) = await StandIn.SignInAsync();
        var id = await StandIn.AddClassroomAsync(school, "Room Archive");

        // The archive helper gets a body naming the entity table, the action endpoint
        // "archive-data" and the list endpoint "classrooms".
        var result = await ApiDataArchiveHelper.ArchiveAndSyncAsync(new { Table = "Classroom" }, "archive-data", "classrooms", key, school, id, Classrooms);

        Assert.True(result.Success, result.Message);
        Assert.Equal("Classroom archived.", result.Message);
        await LocalDbSyncHelper.SyncToLocalDbAsync<Classroom>(result.DataJson!);
        await StandIn.ReloadCacheAsync();
        // Single would throw if archiving had removed the row, so this checks both that the row is
        // still listed and that it is flagged.
        Assert.Equal("Yes", AppCache.Classrooms!.Single(c => c.Id == id).IsArchived);
    }

    [Fact]
    public async Task RecoverUnflagsAnArchivedRow()
    {
        var (key, school) = await StandIn.SignInAsync();
        var id = await StandIn.AddClassroomAsync(school, "Room Recover");
        // The room is archived by a direct PUT, so the recovery helper below starts from a row
        // whose flag is "Yes".
        await StandIn.SendAsync(HttpMethod.Put, $"archive-data/{school}/{id}/", new { table = "Classroom" });

        var result = await ApiDataRecoveryHelper.UnarchiveAndSyncAsync(new { Table = "Classroom" }, "recover-data", "classrooms", key, school, id, Classrooms);

        Assert.True(result.Success, result.Message);
        Assert.Equal("Classroom restored.", result.Message);
        await LocalDbSyncHelper.SyncToLocalDbAsync<Classroom>(result.DataJson!);
        await StandIn.ReloadCacheAsync();
        Assert.Equal("No", AppCache.Classrooms!.Single(c => c.Id == id).IsArchived);
    }

    [Fact]
    public async Task DeleteRemovesTheRow()
    {
        var (key, school) = await StandIn.SignInAsync();
        var id = await StandIn.AddClassroomAsync(school, "Room Delete");
        await StandIn.ReloadCacheAsync();

        var result = await ApiDataDeletionHelper.DeleteAndSyncAsync(new { Table = "Classroom" }, "delete-data", "classrooms", key, school, id, Classrooms);

        Assert.True(result.Success, result.Message);
        Assert.Equal("Classroom deleted.", result.Message);
        // The synced JSON is the server's list after the delete, and syncing replaces the local
        // table, so the deleted id drops out of the cache.
        await LocalDbSyncHelper.SyncToLocalDbAsync<Classroom>(result.DataJson!);
        await StandIn.ReloadCacheAsync();
        Assert.DoesNotContain(AppCache.Classrooms!, c => c.Id == id);
    }

    [Fact]
    public async Task WithoutPermitsOnlyRegisterAndCreditsGoThrough()
    {
        var (key, school) = await StandIn.SignInAsync();
        // Setting an empty list directly, without InitializeAsync, leaves the user with no permit
        // for any module.
        PermissionManager.Permissions = new List<Permit>();

        var refused = await ApiDataSaveHelper.SaveAndSyncAsync(
            new { schoolId = school, RoomTypeID = 11, RoomName = "Room Refused", RoomCapacity = 30 }, "classrooms", key, school, Classrooms);
        Assert.False(refused.Success);
        Assert.Equal("Action denied. You do not have permission to add records.", refused.Message);

        // The "Register" module name goes through with no permits loaded, whereas the classroom
        // save above was refused.
        var register = await ApiDataSaveHelper.SaveAndSyncAsync(new
        {
            CurriculumId = 21, SchoolName = "Second School", PhoneOne = "0701", PhoneTwo = "", SchoolEmail = "two@school.example",
            Pobox = "2", Country = "Kenya", SchoolAddress = "2 Road", SchoolMotto = "Onward", SchoolImage = (string?)null, PricingPlanId = 71,
        }, "school", key, school, "Register");
        Assert.True(register.Success, register.Message);
        Assert.Equal("School saved.", register.Message);

        // Single also asserts that the signed-in school has exactly one employee-password row.
        var epd = System.Text.Json.JsonSerializer.Deserialize<List<EmployeePassword>>(await StandIn.SendAsync(HttpMethod.Get, $"epds/{school}/"))!.Single();
        // The "Credits" module is also allowed without permits. ActionFunc and the Permits array
        // for the employee's profile travel in the same update body.
        var credits = await ApiDataUpdateHelper.UpdateAndSyncAsync(new
        {
            SchoolId = school, Names = "Head Teacher", UserName = "head", ActionFunc = "update_username",
            Permits = new[] { new { ProfileId = epd.UserId, ModuleId = 101, CanView = false, CanAdd = true, CanEdit = true, CanDelete = true, CanArchive = true, CanUnarchive = true } },
        }, "epds", key, school, epd.Id, "Credits");
        Assert.True(credits.Success, credits.Message);
        await LocalDbSyncHelper.SyncToLocalDbAsync<EmployeePassword>(credits.DataJson!);
        await StandIn.ReloadCacheAsync();
        var updated = AppCache.EmployeePasswords!.Single();
        // Username and Names change, while UserId is the one read before the update.
        Assert.Equal(("head", "Head Teacher", epd.UserId), (updated.Username, updated.Names, updated.UserId));

        // As the credentials page does next: refetch the permits and re-apply them.
        await RefetchData.ReloadTableAsync<Permit>("perms");
        await StandIn.ReloadCacheAsync();
        // CanView reads the permits loaded here. Without this call, the empty list set at the
        // start of the test would still decide.
        await PermissionManager.InitializeAsync();
        Assert.False(PermissionManager.CanView("Academic Years Module"));
        Assert.True(PermissionManager.CanView("Students Module"));
    }

    [Fact]
    public async Task AttendanceForTwoStudentsGivesTwoRowsWithTheirNamesAndTheYearsName()
    {
        var (key, school) = await StandIn.SignInAsync();
        // AddAsync returns the largest id in the list after the POST, so ann gets a lower id than
        // ben, which is created after her.
        var year = await StandIn.AddAsync("school-years", school, new { yearName = "Year Attendance", isCurrent = "Yes" });
        var term = await StandIn.AddAsync("school-terms", school, new { termNumber = 1, academicYearId = year });
        var ann = await StandIn.AddAsync("students", school, new { firstName = "Ann", lastName = "Present" });
        var ben = await StandIn.AddAsync("students", school, new { firstName = "Ben", lastName = "Present" });

        // One request lists both student ids. The test expects one attendance row per student.
        var result = await ApiDataSaveHelper.SaveAndSyncAsync(
            new { schoolId = school, yearId = year, termId = term, gradeId = 91, attendanceDate = "3/9/2026", studentIdsList = new List<int> { ann, ben } },
            "student-attendance", key, school, "Attendance Module");

        Assert.True(result.Success, result.Message);
        await LocalDbSyncHelper.SyncToLocalDbAsync<Attendance>(result.DataJson!);
        await StandIn.ReloadCacheAsync();
        // Filtering by this test's year ignores attendance left by other tests. Ordering by
        // StudentId puts Ann before Ben because her id is lower.
        var rows = AppCache.StudentAttendance!.Where(a => a.AcademicYearId == year).OrderBy(a => a.StudentId).ToList();
        // StudentNames joins the first and last names with a space, and YearName comes from the
        // year the row points at.
        Assert.Equal([("Ann Present", "Year Attendance"), ("Ben Present", "Year Attendance")], rows.Select(a => (a.StudentNames, a.YearName)));
    }

    [Fact]
    public async Task ReloadTableReplacesTheLocalTableWithTheServerList()
    {
        // ReloadTableAsync is given only the endpoint, with no key or school, so the API key is
        // discarded here.
        var (_, school) = await StandIn.SignInAsync();
        var id = await StandIn.AddClassroomAsync(school, "Room Reload");

        await RefetchData.ReloadTableAsync<Classroom>("classrooms");

        await StandIn.ReloadCacheAsync();
        Assert.Equal("Room Reload", AppCache.Classrooms!.Single(c => c.Id == id).RoomName);
    }

    [Fact]
    public async Task EmailIsQueuedWithTheServersDetail()
    {
        var (key, school) = await StandIn.SignInAsync();

        // The email helper takes no module name, unlike the data helpers.
        var result = await ApiEmailHelper.EmailAndSyncAsync(new
        {
            SchoolId = school, Department = "Staff", Subject = "Meeting", StaffDepartment = "All", StaffPosition = "All",
            YearLevel = (string?)null, IncludeWithBalance = "No", IncludeArchived = "No", Message = "Staff meeting at 4pm.",
            RecipientGroup = "Staff", Attachments = new[] { new { FileName = "agenda.txt", Base64 = "YWdlbmRh" } },
        }, "school_emailers", key, school);

        Assert.True(result.Success, result.Message);
        // StartsWith is used because the message goes on with the server's detail after "Email
        // queued".
        Assert.StartsWith("Email queued", result.Message);
    }

    [Fact]
    public async Task PlanUpgradeReplacesTheSchoolsPlan()
    {
        var (key, school) = await StandIn.SignInAsync();

        // The body names the new plan by its id, 72. The plan is then read back from the plan
        // endpoint and synced by the test itself.
        var result = await AppDataCreate.UpdatePlanAndSyncAsync(new { Id = 72 }, "upgrade", key, school);

        Assert.True(result.Success, result.Message);
        await LocalDbSyncHelper.SyncToLocalDbAsync<SchoolSubscriptionPlan>(await StandIn.SendAsync(HttpMethod.Get, $"plan/{school}/"));
        await StandIn.ReloadCacheAsync();
        var plan = AppCache.SubscriptionPlans!.Single();
        Assert.Equal((72, "Premium", "Yearly", 1000m), (plan.SubscriptionTypeId, plan.SubscriptionPlanName, plan.SubscriptionBillingCycle, plan.SubscriptionPlanAmount));
    }

    [Fact]
    public async Task ChatThreadIsCreatedOncePerEmployee()
    {
        var (key, school) = await StandIn.SignInAsync();

        // The argument is the employee id. Asking twice for employee 7 must return the same
        // thread, and asking for employee 8 must return a different one.
        var first = await ApiHelper.GetOrCreateThreadAsync(7, key, school);
        var again = await ApiHelper.GetOrCreateThreadAsync(7, key, school);
        var other = await ApiHelper.GetOrCreateThreadAsync(8, key, school);

        Assert.NotNull(first);
        Assert.Equal(first, again);
        Assert.NotEqual(first, other);
    }

    [Fact]
    public async Task ServerRefusalReachesTheCallerWithItsDetail()
    {
        var (key, school) = await StandIn.SignInAsync();

        // No classroom has id 999999, so the server refuses the update.
        var missing = await ApiDataUpdateHelper.UpdateAndSyncAsync(
            new { schoolId = school, RoomTypeID = 11, RoomName = "Nowhere", RoomCapacity = 1 }, "classrooms", key, school, 999999, Classrooms);

        // The server's refusal text reaches the caller unchanged, together with Success false.
        Assert.Equal((false, "Classroom not found."), (missing.Success, missing.Message));
    }
}
