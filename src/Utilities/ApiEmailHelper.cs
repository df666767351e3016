/*
 * POSTs a payload to a school-specific API endpoint and reports whether it was accepted, with no
 * permission check and no follow-up GET. The data is serialized to compact camelCase JSON and the
 * Api-Key header is attached. The reply's string "detail", or else its raw body, becomes the
 * message.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;


namespace SchoolUI.Utilities
{
    public static class ApiEmailHelper
    {
        private static readonly HttpClient httpClient = new HttpClient();

        // Response model
        public class ApiResponse
        {
            /// <summary>
            /// Unlike the other helpers' responses, this one has no DataJson. Success follows the
            /// POST status and is false on any exception.
            /// </summary>
            public bool Success { get; set; }
            public string Message { get; set; } = string.Empty;
        }

        // POST method
        public static async Task<ApiResponse> EmailAndSyncAsync(object data, string endpoint,
            string apiKey, int schoolId)
        {
            try
            {
               
                    // Base URL
                    string baseUrl = $"{Properties.Settings.Default._baseUrl}/api/";

                // The school id is part of the URL: endpoint "x" with schoolId 5 gives B/api/x/5/.
                string url = $"{baseUrl}{endpoint}/{schoolId}/";

                // Serialize data
                string json = JsonSerializer.Serialize(data, new JsonSerializerOptions
                {
                    PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
                    WriteIndented = false
                });
                                // Prepare POST request
                using var postRequest = new HttpRequestMessage(HttpMethod.Post, url)
                {
                    Content = new StringContent(json, Encoding.UTF8, "application/json")
                };

                postRequest.Headers.Authorization = new AuthenticationHeaderValue("Api-Key", apiKey);

                // Perform POST
                HttpResponseMessage postResponse = await httpClient.SendAsync(postRequest);
                string postContent = await postResponse.Content.ReadAsStringAsync();

                // Parse POST message
                string message;
                // A non-JSON reply makes the parse throw and a non-string detail makes GetString
                // throw; in both cases the catch keeps the raw body.
                try
                {
                    using var doc = JsonDocument.Parse(postContent);
                    message = doc.RootElement.TryGetProperty("detail", out var detail)
                        ? detail.GetString() ?? postContent
                        : postContent;
                }
                catch
                {
                    message = postContent;
                }

                if (!postResponse.IsSuccessStatusCode)
                {
                    return new ApiResponse { Success = false, Message = message };
                }

                // On success the server's message is returned as it is.
                return new ApiResponse
                {
                    Success = true,
                    Message = message,
                 };
            }
            catch (Exception ex)
            {
                // Any exception, such as a network error, becomes a failed response whose message
                // starts with "Exception: ".
                return new ApiResponse
                {
                    Success = false,
                    Message = "Exception: " + ex.Message
                };
            }
        }
    }

}
