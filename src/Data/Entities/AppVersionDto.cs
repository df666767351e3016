using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities
{
    /// <summary>
    /// The latest release as the update route reports it; not stored locally.
    /// </summary>
    public class AppVersionDto
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }
        [JsonPropertyName("version")]
        public string Version { get; set; } = string.Empty;
        [JsonPropertyName("release_notes")]
        public string ReleaseNotes { get; set; } = string.Empty;
        [JsonPropertyName("download_url")]
        public string DownloadUrl { get; set; } = string.Empty;
        [JsonPropertyName("mandatory")]
        public bool Mandatory { get; set; }
    }
}
