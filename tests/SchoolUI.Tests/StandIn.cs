extern alias SchoolApiStub;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using SchoolUI.Data.Entities;
using SchoolUI.Utilities;

namespace SchoolUI.Tests;

/// <summary>
/// The school server's stand-in (stubs/SchoolApi), started once in-process on a free 127.0.0.1
/// port; the settings point the client's base URL, update check and AI call at it.
/// </summary>
internal static class StandIn
{
    private static readonly HttpClient Http = new();
    private static string _key = "";

    private static readonly Lazy<Task<string>> Url = new(async () =>
    {
        var app = await SchoolApiStub::SchoolApi.SchoolServer.StartAsync("http://127.0.0.1:0");
        var url = app.Urls.Single();
        Properties.Settings.Default._baseUrl = url;
        Properties.Settings.Default._updateUrl = url + "/api/";
        Properties.Settings.Default._aiUrl = url + "/v1beta/models/gemini-2.5-flash:generateContent?key=test";
        return url;
    });

    /// <summary>
    /// Logs in with the seeded user, stores the session as LoginPageModel does, syncs the permits
    /// and loads the cache and the permissions as the program does after login.
    /// </summary>
    public static async Task<(string Key, int School)> SignInAsync()
    {
        var url = await Url.Value;
        var reply = await Http.PostAsJsonAsync(url + "/api/login/", new { username = "admin", password = "admin-pass-1" });
        var login = await reply.EnsureSuccessStatusCode().Content.ReadFromJsonAsync<JsonElement>();
        _key = login.GetProperty("api_key").GetString()!;
        var school = login.GetProperty("school_id").GetInt32();
        await DataLayerTests.SetSessionAsync(new LocalSession
        {
            UserId = login.GetProperty("deam").GetInt32(), Username = login.GetProperty("username").GetString()!,
            ApiKey = _key, SchoolId = school, ProfileId = login.GetProperty("profile_id").GetInt32(),
            SchoolName = login.GetProperty("school_name").GetString(), LoggedInAt = DateTime.UtcNow,
        });
        await LocalDbSyncHelper.SyncToLocalDbAsync<Permit>(await SendAsync(HttpMethod.Get, $"perms/{school}/"));
        await ReloadCacheAsync();
        await PermissionManager.InitializeAsync();
        return (_key, school);
    }

    public static async Task ReloadCacheAsync()
    {
        AppCache.IsInitialized = false;
        await CacheInitializer.InitializeAsync();
    }

    /// <summary>Calls the stand-in directly (setup done outside the code under test).</summary>
    public static async Task<string> SendAsync(HttpMethod method, string path, object? body = null)
    {
        using var request = new HttpRequestMessage(method, $"{await Url.Value}/api/{path}");
        request.Headers.Authorization = new AuthenticationHeaderValue("Api-Key", _key);
        if (body != null) request.Content = JsonContent.Create(body);
        using var reply = await Http.SendAsync(request);
        return await reply.EnsureSuccessStatusCode().Content.ReadAsStringAsync();
    }

    /// <summary>Creates a classroom on the stand-in and returns its server-assigned id.</summary>
    public static Task<int> AddClassroomAsync(int school, string name) =>
        AddAsync("classrooms", school, new { roomTypeID = 11, roomName = name, roomCapacity = 30 });

    /// <summary>Creates a row on the stand-in and returns its id (the newest in the list).</summary>
    public static async Task<int> AddAsync(string ep, int school, object body)
    {
        await SendAsync(HttpMethod.Post, ep + "/", body);
        return JsonDocument.Parse(await SendAsync(HttpMethod.Get, $"{ep}/{school}/")).RootElement.EnumerateArray().Max(r => r.GetProperty("id").GetInt32());
    }

    public static async Task<byte[]> MediaAsync(string path) => await Http.GetByteArrayAsync(await Url.Value + path);
}
