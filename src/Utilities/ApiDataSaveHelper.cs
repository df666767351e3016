/*
 * Creates a record through the API and returns the school's refreshed list for the same endpoint.
 * Unless the module is "Register", PermissionManager.CanAdd must allow it. The data is then POSTed
 * as compact camelCase JSON, and after a success status the list is fetched with a GET. The POST's
 * message and the GET's raw body are returned together, and any failure produces an unsuccessful
 * ApiResponse instead of an exception.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;


namespace SchoolUI.Utilities
{
    public static class ApiDataSaveHelper
    {
        private static readonly HttpClient httpClient = new HttpClient();

        // Response model
        public class ApiResponse
        {
            public bool Success { get; set; }
            public string Message { get; set; } = string.Empty;
            public string? DataJson { get; set; }
        }

        // Unified POST + GET method
        public static async Task<ApiResponse> SaveAndSyncAsync(object data, string endpoint,
            string apiKey, int schoolId, string module)
        {
            try
            { 
               
                // ✅ First, check permission
                if (module != "Register")
                {
                    // Reached only for modules other than "Register"; that module posts without a
                    // CanAdd check.
                    if (!PermissionManager.CanAdd(module))
                    {
                        return new ApiResponse
                        {
                            Success = false,
                            Message = "Action denied. You do not have permission to add records."
                        };
                    }
                }
                    // Base URL
                    string baseUrl = $"{Properties.Settings.Default._baseUrl}/api/";

                // The POST URL carries no school id: endpoint "x" gives B/api/x/. The GET adds it,
                // giving B/api/x/3/ for schoolId 3.
                string url = baseUrl + endpoint + "/";
                string urlGet = $"{baseUrl}{endpoint}/{schoolId}/";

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

                // Uses the Api-Key scheme with the caller's key. It is set per request because the
                // client is shared across calls.
                postRequest.Headers.Authorization = new AuthenticationHeaderValue("Api-Key", apiKey);

                // Perform POST
                HttpResponseMessage postResponse = await httpClient.SendAsync(postRequest);
                string postContent = await postResponse.Content.ReadAsStringAsync();

                // Parse POST message
                string message;
                // A JSON reply's string "detail" becomes the message. Anything else, including a
                // parse error or a non-string detail, keeps the raw body.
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

                // A rejected POST returns before the GET, so DataJson stays null.
                if (!postResponse.IsSuccessStatusCode)
                {
                    return new ApiResponse { Success = false, Message = message };
                }

                // Prepare GET request
                using var getRequest = new HttpRequestMessage(HttpMethod.Get, urlGet);
                getRequest.Headers.Authorization = new AuthenticationHeaderValue("Api-Key", apiKey);

                // Perform GET
                HttpResponseMessage getResponse = await httpClient.SendAsync(getRequest);
                string getContent = await getResponse.Content.ReadAsStringAsync();

                // Reached only after the POST succeeded, so this failure reports just the GET
                // status code.
                if (!getResponse.IsSuccessStatusCode)
                {
                    return new ApiResponse
                    {
                        Success = false,
                        Message = $"GET request failed: {getResponse.StatusCode}",
                        DataJson = null
                    };
                }

                return new ApiResponse
                {
                    Success = true,
                    Message = message,
                    DataJson = getContent
                };
            }
            catch (Exception ex)
            {
                // Exceptions from any step inside the try, the permission check included, are
                // reported as "Exception: " followed by their message.
                return new ApiResponse
                {
                    Success = false,
                    Message = "Exception: " + ex.Message
                };
            }
        }
    }

}
