using System.Net.Http.Json;
using SchoolUI.Data.Entities;

namespace SchoolUI.Services
{
    /// <summary>
    /// Asks the update route for the latest release and tells the user when it is newer than the
    /// running version.
    /// </summary>
    public partial class UpdateService
    {
        private readonly HttpClient _httpClient;

        public UpdateService(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task CheckForUpdatesAsync()
        {
            var update = await GetNewerVersionAsync(typeof(UpdateService).Assembly.GetName().Version!);
            if (update != null)
                ShowUpdate(update);
        }

        /// <summary>
        /// The latest release when its version is above <paramref name="current"/>; otherwise null.
        /// </summary>
        public async Task<AppVersionDto?> GetNewerVersionAsync(Version current)
        {
            var latest = await _httpClient.GetFromJsonAsync<AppVersionDto>("app-version/latest/");
            return latest != null && Version.TryParse(latest.Version, out var version) && version > current
                ? latest
                : null;
        }

        partial void ShowUpdate(AppVersionDto update);
    }
}
