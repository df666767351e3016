/*
 * View model behind a login screen. LoginAsync posts the username and password as JSON to the
 * login endpoint, checks the reply, and replaces the stored session in the local SQLite database
 * with the new one. It then runs a data sync that reports into LoadProgress and LoadProgressText,
 * sets up permissions, clears the credentials and moves the main window to the welcome page.
 * LogoutAsync deletes the stored sessions, resets all view state, clears the page cache and
 * returns to the login page. Errors are shown as text in Message.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SchoolUI.Data;
using SchoolUI.Utilities;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Windows;
using SchoolUI.Data.Entities;

namespace SchoolUI.PageModels;

public partial class LoginPageModel : ObservableObject
{
    // ── Observable Properties ──────────────────────────────────────────────
    [ObservableProperty] private string username;
    [ObservableProperty] private string password;
    [ObservableProperty] private string message;
    /// <summary>
    /// The finally block sets IsBusy and IsVisible back whatever the outcome.
    /// </summary>
    [ObservableProperty] private bool isVisible = true;
    [ObservableProperty] private bool isBusy = false;
    /// <summary>
    /// These four hold the strings "Visible" or "Hidden". During the sync LoggerForm is hidden and
    /// LoaderBar is shown.
    /// </summary>
    [ObservableProperty] private string logger = "Visible";
    [ObservableProperty] private string div = "Hidden";
    [ObservableProperty] private string loaderBar = "Hidden";
    [ObservableProperty] private string loggerForm = "Visible";
    /// <summary>
    /// Raised only when a login completes the sync and permission setup, never after an error.
    /// </summary>
    public event Action? LoginSucceeded;

    /// <summary>
    /// Written by hand with SetProperty, so it still raises change notifications like the generated
    /// properties.
    /// </summary>
    int _loadProgress;
    public int LoadProgress
    {
        get => _loadProgress;
        set => SetProperty(ref _loadProgress, value);
    }

    string _loadProgressText;
    public string LoadProgressText
    {
        get => _loadProgressText;
        set => SetProperty(ref _loadProgressText, value);
    }

    // ── Login Command ──────────────────────────────────────────────────────
    [RelayCommand]
    public async Task LoginAsync()
    {
        try
        {
            IsBusy = true;
            IsVisible = false;

            using var client = new HttpClient();
            var payload = JsonSerializer.Serialize(new
            {
                username = Username,
                password = Password
            });

            var content = new StringContent(payload, Encoding.UTF8, "application/json");
            var response = await client.PostAsync(apiUrl, content);

            // A rejected request, for example a 401, sets Message to "Login failed: Unauthorized"
            // and returns before anything is stored.
            if (!response.IsSuccessStatusCode)
            {
                Message = $"Login failed: {response.StatusCode}";
                Logger = "Visible";
                return;
            }

            var json = await response.Content.ReadAsStringAsync();
            var result = JsonSerializer.Deserialize<LoginResponse>(json,
                new JsonSerializerOptions { PropertyNameCaseInsensitive = true });

            // A reply whose api_key is missing, empty or whitespace is treated as invalid.
            if (result == null || string.IsNullOrWhiteSpace(result.api_key))
            {
                Message = "Invalid server response.";
                Logger = "Visible";
                return;
            }

            // ── Store session in SQLite ────────────────────────────────────
            using (var db = new SchoolLocalDbContext())
            {
                // Creates the schema on first run, so the RemoveRange below has a table to work
                // on.
                await db.Database.EnsureCreatedAsync();

                // Clear existing session
                db.LocalSessions.RemoveRange(db.LocalSessions);
                // The old rows are removed and saved before the new row is added, so the table
                // ends up holding only this session.
                await db.SaveChangesAsync();

                // Save new session
                await db.LocalSessions.AddAsync(new LocalSession
                {
                    UserId = result.deam,
                    Username = result.username ?? "",
                    ApiKey = result.api_key,
                    SchoolId = result.school_id,
                    ProfileId = result.profile_id,
                    SchoolName = result.school_name,
                    LoggedInAt = DateTime.UtcNow
                });
                await db.SaveChangesAsync();
            }

            // ── Pull school data from API ──────────────────────────────────
            LoggerForm = "Hidden";
            LoaderBar = "Visible";
            // Yields so the loader can appear before the long sync starts.
            await Task.Yield();

            // The callback formats each report. For example, 40 percent on table T gives "40% -
            // Syncing T".
            var progress = new Progress<RefreshFilesData.SyncProgress>(value =>
            {
                LoadProgress = value.Percentage;
                LoadProgressText = $"{value.Percentage}% - Syncing {value.CurrentTable}";
            });
            await RefreshFilesData.RefreshDatabaseAsync(progress);

            LoadProgress = 100;
            LoadProgressText = "100% - Sync Complete!";
            // Shows the completion text for 1.5 seconds, then resets the bar to 0 and "Ready".
            await Task.Delay(1500);
            LoadProgress = 0;
            LoadProgressText = "Ready";
            // Awaited before the main window applies permissions further down.
            await PermissionManager.InitializeAsync();

            // Clear credentials
            Username = "";
            Password = "";

            Logger = "Visible";
            Div = "Hidden";
            LoaderBar = "Hidden";
            LoggerForm = "Visible";

            // ── Navigate to welcome ────────────────────────────────────────
            if (Application.Current.MainWindow is MainWindow mainWindow)
            {
                mainWindow.ApplyPermissions();
                mainWindow.NavigateTo<Pages.WelcomePage>();
            }
            LoginSucceeded?.Invoke();
        }
        catch (Exception ex)
        {
            // Errors from the request, the database or the sync all end here. A session already
            // saved stays in the database.
            Message = ex.Message;
            Logger = "Visible";
            LoaderBar = "Hidden";
            LoggerForm = "Visible";
        }
        finally
        {
            IsBusy = false;
            IsVisible = true;
        }
    }

    // ── Logout Command ─────────────────────────────────────────────────────
    [RelayCommand]
    public async Task LogoutAsync()
    {
        try
        {
            // Logout deletes every stored session row.
            using var db = new SchoolLocalDbContext();
            db.LocalSessions.RemoveRange(db.LocalSessions);
            await db.SaveChangesAsync();

            Username = "";
            Password = "";
            Message = "";
            IsVisible = true;
            IsBusy = false;
            Logger = "Visible";
            Div = "Hidden";
            LoaderBar = "Hidden";
            LoggerForm = "Visible";
            LoadProgress = 0;
            PageCacheService.Clear();

            if (Application.Current.MainWindow is MainWindow mainWindow)
                mainWindow.NavigateTo<Pages.Login>();
        }
        catch (Exception ex)
        {
            // On failure only Message changes. The view state and navigation are left as they
            // were.
            Message = ex.Message;
        }
    }

    // ── Helpers ────────────────────────────────────────────────────────────
    private static string apiUrl => $"{Properties.Settings.Default._baseUrl}/api/login/";
    private static string baseUrl => $"{Properties.Settings.Default._baseUrl}/api";

    // ── Login Response Model ───────────────────────────────────────────────
    public class LoginResponse
    {
        public string username { get; set; }
        public int deam { get; set; }
        public int school_id { get; set; }
        public string api_key { get; set; }
        public int profile_id { get; set; }
        public string school_name { get; set; }
    }
}
