/*
 * Runs against the local SQLite database that TestEnvironment migrated before any test, without
 * the server. The tests check that the file is encrypted and complete, that LocalDbSyncHelper
 * swaps a whole table for server JSON, and that CacheInitializer and PermissionManager read what
 * was stored. SetSessionAsync here is also how StandIn stores the login session.
 */
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using SchoolUI.Data;
using SchoolUI.Data.Entities;
using SchoolUI.Utilities;

namespace SchoolUI.Tests;

public class DataLayerTests
{
    /// <summary>
    /// The file the context writes under the folder TestEnvironment assigned to XDG_CONFIG_HOME.
    /// </summary>
    private static string DbPath => Path.Combine(TestEnvironment.AppData, "SchoolUI", "school_local.db");

    [Fact]
    public async Task FreshDatabaseIsEncryptedMigratedAndReadableWithItsKey()
    {
        using (var db = new SchoolLocalDbContext())
        {
            // Migrations ran at module start, so none are pending, and no model changes means the
            // entity model still matches the last migration.
            Assert.Empty(await db.Database.GetPendingMigrationsAsync());
            Assert.False(db.Database.HasPendingModelChanges());
            // Every entity's table name must appear among the tables listed in sqlite_master.
            var tables = db.Model.GetEntityTypes().Select(t => t.GetTableName()).ToList();
            var conn = db.Database.GetDbConnection();
            await conn.OpenAsync();
            using var cmd = conn.CreateCommand();
            cmd.CommandText = "select name from sqlite_master where type='table'";
            var present = new List<string>();
            using (var reader = await cmd.ExecuteReaderAsync())
                while (await reader.ReadAsync()) present.Add(reader.GetString(0));
            Assert.All(tables, t => Assert.Contains(t, present));

            db.YearLevels.Add(new YearLevel { Id = 901, LevelName = "Grade 9" });
            await db.SaveChangesAsync();
        }

        // A second context reads the row back, which shows it was written to the file and not only
        // tracked.
        using (var again = new SchoolLocalDbContext())
            Assert.Equal("Grade 9", (await again.YearLevels.SingleAsync(y => y.Id == 901)).LevelName);

        var header = new byte[16];
        using (var file = File.OpenRead(DbPath)) file.ReadExactly(header);
        // A plain SQLite file begins with this 16-byte header text, so any other header means the
        // file is encrypted.
        Assert.NotEqual("SQLite format 3\0", System.Text.Encoding.ASCII.GetString(header));

        // Pooling is off so the wrong password opens a new connection rather than reusing one.
        // ThrowsAny accepts a failure at Open or at the query.
        using var wrongKey = new SqliteConnection($"Data Source={DbPath};Password=not-the-key;Pooling=False");
        Assert.ThrowsAny<SqliteException>(() =>
        {
            wrongKey.Open();
            using var cmd = wrongKey.CreateCommand();
            cmd.CommandText = "select count(*) from YearLevels";
            cmd.ExecuteScalar();
        });
    }

    [Fact]
    public async Task SyncReplacesTableFromServerJsonAndCacheReadsIt()
    {
        using (var db = new SchoolLocalDbContext())
        {
            // Row 5 exists before the sync but is absent from the JSON, and afterwards only ids 1
            // and 2 remain, so the sync replaces rather than merges.
            db.Classrooms.Add(new Classroom { Id = 5, RoomName = "Old" });
            await db.SaveChangesAsync();
        }

        // The snake_case keys map to the entity: capacity becomes RoomCapacity and is_deleted
        // becomes IsArchived. Row 2 omits room_type and created_at and is still accepted.
        await LocalDbSyncHelper.SyncToLocalDbAsync<Classroom>("""
            [{"id": 1, "room_name": "Lab A", "capacity": 30, "room_type": 2, "is_deleted": "No",
              "created_at": "2026-01-02T03:04:05Z"},
             {"id": 2, "room_name": "Hall", "capacity": 120, "is_deleted": "Yes"}]
            """);

        AppCache.IsInitialized = false;
        await CacheInitializer.InitializeAsync();

        Assert.Equal(new[] { 1, 2 }, AppCache.Classrooms.Select(c => c.Id).OrderBy(i => i));
        var lab = AppCache.Classrooms.Single(c => c.Id == 1);
        Assert.Equal("Lab A", lab.RoomName);
        Assert.Equal(30, lab.RoomCapacity);
        Assert.Equal("Yes", AppCache.Classrooms.Single(c => c.Id == 2).IsArchived);
    }

    [Fact]
    public async Task SyncRejectsRowsOfTheWrongShapeAndKeepsTheTable()
    {
        // The first sync stores Grade 7. The second has a string id and throws JsonException, and
        // the table still holds Grade 7 afterwards.
        await LocalDbSyncHelper.SyncToLocalDbAsync<YearLevel>("""[{"id": 7, "level_name": "Grade 7"}]""");
        await Assert.ThrowsAnyAsync<System.Text.Json.JsonException>(() =>
            LocalDbSyncHelper.SyncToLocalDbAsync<YearLevel>("""[{"id": "seven", "level_name": 7}]"""));
        using var db = new SchoolLocalDbContext();
        Assert.Equal("Grade 7", (await db.YearLevels.SingleAsync()).LevelName);
    }

    [Fact]
    public async Task SessionAndPermitsDecideWhatTheUserMayDo()
    {
        // With no session row, the API key and school id are both null.
        await SetSessionAsync(null);
        Assert.Null(await UserDataHelper.GetApiKeyAsync());
        Assert.Null(await UserDataHelper.GetSchoolIdAsync());

        await SetSessionAsync(new LocalSession { UserId = 3, Username = "admin", ApiKey = "k-1", SchoolId = 12, ProfileId = 3, LoggedInAt = DateTime.UtcNow });
        Assert.Equal("k-1", await UserDataHelper.GetApiKeyAsync());
        Assert.Equal(12, await UserDataHelper.GetSchoolIdAsync());
        Assert.Equal(3, await UserDataHelper.GetProfileIdAsync());

        await LocalDbSyncHelper.SyncToLocalDbAsync<Permit>("""
            [{"id": 1, "profile": 3, "module_name": "Students Module", "can_view": true, "can_add": true,
              "can_edit": false, "can_delete": false, "can_archive": false, "can_unarchive": false},
             {"id": 2, "profile": 4, "module_name": "Budget Module", "can_view": true, "can_add": true,
              "can_edit": true, "can_delete": true, "can_archive": true, "can_unarchive": true}]
            """);
        AppCache.IsInitialized = false;
        await CacheInitializer.InitializeAsync();
        await PermissionManager.InitializeAsync();

        // "students module" in lower case still matches, so module names compare without case.
        // Budget's permit belongs to profile 4, not session profile 3, and Library has no permit,
        // so both are refused.
        Assert.True(PermissionManager.CanView("students module"));
        Assert.True(PermissionManager.CanAdd("Students Module"));
        Assert.False(PermissionManager.CanEdit("Students Module"));
        Assert.False(PermissionManager.CanView("Budget Module"));
        Assert.False(PermissionManager.CanView("Library Module"));
    }

    /// <summary>
    /// Removes every session row before adding the new one, so at most one session exists. Passing
    /// null leaves the user signed out.
    /// </summary>
    internal static async Task SetSessionAsync(LocalSession? session)
    {
        using var db = new SchoolLocalDbContext();
        db.LocalSessions.RemoveRange(db.LocalSessions);
        if (session != null) db.LocalSessions.Add(session);
        await db.SaveChangesAsync();
    }
}
