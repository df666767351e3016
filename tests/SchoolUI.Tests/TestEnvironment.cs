using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore;
using SchoolUI.Data;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SchoolUI.Tests;

/// <summary>
/// Points the application-data folder at a fresh temporary folder before any test runs, so the
/// database, its key and the stand-in's user key never touch the user's own folder.
/// </summary>
internal static class TestEnvironment
{
    public static string AppData { get; private set; } = "";

    [ModuleInitializer]
    internal static void Init()
    {
        AppData = Path.Combine(Path.GetTempPath(), "schoolui-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(AppData);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", AppData);
        SQLitePCL.Batteries_V2.Init();
        using var db = new SchoolLocalDbContext();
        db.Database.Migrate();
    }
}
