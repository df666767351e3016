/*
 * Sends entity data to the remote API as camelCase JSON: a POST to create records and a PUT to
 * update them. Each method builds the URL from the configured base address, adds an Api-Key
 * Authorization header, and reads the body whatever the status code. It turns the outcome into an
 * ApiResponse rather than throwing. The message is the server's "detail" string when the body is a
 * JSON object that has one, and the raw body text otherwise. All three methods share one
 * HttpClient.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace SchoolUI.Utilities
{
    public static class AppDataCreate
    {
        /// <summary>
        /// One instance serves every call for the life of the process, so connections are pooled
        /// and reused rather than opened per request.
        /// </summary>
        private static readonly HttpClient httpClient = new();
        
        /// <summary>
        /// Result returned instead of an exception. Success is true only for a 2xx status. Message
        /// carries the server's detail text, the raw body, or the exception text.
        /// </summary>
        public class ApiResponse
        {
            public bool Success { get; set; }
            public string Message { get; set; } = string.Empty;
        }

        public static async Task<ApiResponse> SaveAndSyncAsync(object data, string endpoint, string apiKey, int? schoolId)
        {
            try
            {
                string apiUrl = $"{Properties.Settings.Default._baseUrl}/api/{endpoint}/"; // No /{schoolId}/
                // A property named FirstName is sent as "firstName", and the output has no added
                // whitespace.
                string jsonPayload = JsonSerializer.Serialize(data, new JsonSerializerOptions
                {
                    PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
                    WriteIndented = false
                });

                using var postRequest = new HttpRequestMessage(HttpMethod.Post, apiUrl)
                {
                    Content = new StringContent(jsonPayload, Encoding.UTF8, "application/json")
                };

                // A null or empty key sends the request with no Authorization header at all.
                if (!string.IsNullOrEmpty(apiKey))
                {
                    // The header goes out as "Authorization: Api-Key <key>", a custom scheme the
                    // server must accept.
                    postRequest.Headers.Authorization = new AuthenticationHeaderValue("Api-Key", apiKey);
                }

                var response = await httpClient.SendAsync(postRequest);
                // The body is read for error statuses too, because an error reply carries the text
                // shown to the user.
                var responseContent = await response.Content.ReadAsStringAsync();

                string message;
                try
                {
                    // For example, {"detail":"Not found."} gives "Not found.". A JSON null detail
                    // falls back to the whole body. A non-string detail or a non-object root
                    // throws, and the catch below handles it.
                    using var doc = JsonDocument.Parse(responseContent);
                    message = doc.RootElement.TryGetProperty("detail", out var detailElement)
                        ? detailElement.GetString() ?? responseContent
                        : responseContent;
                }
                catch
                {
                    // Reached for an empty body, HTML error pages or any other non-JSON text, and
                    // for the throws above. Message is then the raw response text.
                    message = responseContent;
                }

                return new ApiResponse
                {
                    Success = response.IsSuccessStatusCode,
                    Message = message
                };
            }
            catch (Exception ex)
            {
                // Network failures, timeouts, serialization errors and bad URLs all end here, so
                // callers only ever get a failed ApiResponse, never an exception.
                return new ApiResponse
                {
                    Success = false,
                    Message = $"Exception: {ex.Message}"
                };
            }
        }
        
        /// <summary>
        /// Sends a PUT to {base}/api/{endpoint}/{schoolId}/. For example, endpoint "schools" with
        /// schoolId 7 gives .../api/schools/7/. Response handling is the same as in
        /// SaveAndSyncAsync.
        /// </summary>
        public static async Task<ApiResponse> UpdateAndSyncAsync(object data, string endpoint, string apiKey, int schoolId)
        {
            try
            {
                string baseUrl = $"{Properties.Settings.Default._baseUrl}/api/";
                string apiUrl = $"{baseUrl}{endpoint}/{schoolId}/";

                string jsonPayload = JsonSerializer.Serialize(data, new JsonSerializerOptions
                {
                    PropertyNamingPolicy = JsonNamingPolicy.CamelCase, // Converts to camelCase
                    WriteIndented = false
                });

                using var putRequest = new HttpRequestMessage(HttpMethod.Put, apiUrl)
                {
                    Content = new StringContent(jsonPayload, Encoding.UTF8, "application/json")
                };
                // Here the header is set whatever apiKey holds, unlike in the POST method.
                putRequest.Headers.Authorization = new AuthenticationHeaderValue("Api-Key", apiKey);

                var response = await httpClient.SendAsync(putRequest);
                var responseContent = await response.Content.ReadAsStringAsync();

                string message;
                try
                {
                    using var doc = JsonDocument.Parse(responseContent);
                    message = doc.RootElement.TryGetProperty("detail", out var detailElement)
                        ? detailElement.GetString() ?? responseContent
                        : responseContent;
                }
                catch
                {
                    message = responseContent;
                }

                return new ApiResponse
                {
                    Success = response.IsSuccessStatusCode,
                    Message = message
                };
            }
            catch (Exception ex)
            {
                return new ApiResponse
                {
                    Success = false,
                    Message = $"Exception: {ex.Message}"
                };
            }
        }

        /// <summary>
        /// Follows the same steps as UpdateAndSyncAsync: a PUT to {base}/api/{endpoint}/{schoolId}/
        /// with the Api-Key header. It builds the message the same way, from the detail text or the
        /// raw body.
        /// </summary>
        public static async Task<ApiResponse> UpdatePlanAndSyncAsync(object data, string endpoint, string apiKey, int schoolId)
        {
            try
            {
                string baseUrl = $"{Properties.Settings.Default._baseUrl}/api/";
                string apiUrl = $"{baseUrl}{endpoint}/{schoolId}/";

                string jsonPayload = JsonSerializer.Serialize(data, new JsonSerializerOptions
                {
                    PropertyNamingPolicy = JsonNamingPolicy.CamelCase, // Converts to camelCase
                    WriteIndented = false
                });

                using var putRequest = new HttpRequestMessage(HttpMethod.Put, apiUrl)
                {
                    Content = new StringContent(jsonPayload, Encoding.UTF8, "application/json")
                };
                putRequest.Headers.Authorization = new AuthenticationHeaderValue("Api-Key", apiKey);

                var response = await httpClient.SendAsync(putRequest);
                var responseContent = await response.Content.ReadAsStringAsync();

                string message;
                try
                {
                    using var doc = JsonDocument.Parse(responseContent);
                    message = doc.RootElement.TryGetProperty("detail", out var detailElement)
                        ? detailElement.GetString() ?? responseContent
                        : responseContent;
                }
                catch
                {
                    message = responseContent;
                }

                return new ApiResponse
                {
                    Success = response.IsSuccessStatusCode,
                    Message = message
                };
            }
            catch (Exception ex)
            {
                return new ApiResponse
                {
                    Success = false,
                    Message = $"Exception: {ex.Message}"
                };
            }
        }

    }
}
