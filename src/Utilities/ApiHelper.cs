/*
 * Asks the API for a chat thread for one employee and returns its id as a string. It returns null
 * when the inputs are invalid, the request fails, or the reply lacks a numeric id.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;


namespace SchoolUI.Utilities
{
    public static class ApiHelper
    {
        private static readonly HttpClient _client = new();
        /// <summary>
        /// Computed on every access, so a changed setting takes effect. It ends without a slash, so
        /// each path adds its own.
        /// </summary>
        private static string BaseUrl => $"{Properties.Settings.Default._baseUrl}/api";

        public static async Task<string?> GetOrCreateThreadAsync(int employeeId, string apiKey, int schoolId)
        {
            // Zero or negative ids, or a null or empty key, return null before any request is
            // sent.
            if (employeeId <= 0 ||
                string.IsNullOrEmpty(apiKey) ||
                schoolId <= 0)
            {
                return null;
            }

            try
            {
                var url = $"{BaseUrl}/chat/{schoolId}/";

                using var request = new HttpRequestMessage(HttpMethod.Post, url);
                request.Headers.Authorization =
                    new AuthenticationHeaderValue("Api-Key", apiKey);

                var payload = JsonSerializer.Serialize(
                    new { employee = employeeId });

                request.Content = new StringContent(
                    payload, Encoding.UTF8, "application/json");

                using var response = await _client.SendAsync(request);
                var body = await response.Content.ReadAsStringAsync();

                if (!response.IsSuccessStatusCode)
                    return null;

                using var doc = JsonDocument.Parse(body);

                // A reply of {"id": 14} returns "14". GetInt32 throws when id is not a number that
                // fits Int32, and the catch below turns that into null.
                if (doc.RootElement.TryGetProperty("id", out var idProp))
                {
                    return idProp.GetInt32().ToString(); // ✅ FORCE STRING
                }


                return null;
            }
            catch
            {
                return null;
            }
        }


        public class ApiThreadResponse
        {
            public int Id { get; set; }
        }

    }
}
