/*
 * Archives one record through the web API and then reloads that entity's list for the school.
 * PermissionManager.CanArchive checks the module first. If it allows the action, the data is sent
 * as camelCase JSON in a PUT, and only after that succeeds is a GET issued, whose raw body is
 * returned in DataJson. Every outcome, including denial, HTTP errors and exceptions, comes back as
 * an ApiResponse instead of being thrown.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace SchoolUI.Utilities
{
    public static class ApiDataArchiveHelper
    {
        /// <summary>
        /// One client is shared by all calls. The Api-Key header is set on each request message,
        /// not on the client, so calls share no header state.
        /// </summary>
        private static readonly HttpClient httpClient = new HttpClient();
         
        /// <summary>
        /// Success is true only when both requests succeeded, and only that path fills DataJson.
        /// </summary>
        public class ApiResponse
        {
            public bool Success { get; set; }
            public string Message { get; set; } = string.Empty;
            public string? DataJson { get; set; }
        }


        public static async Task<ApiResponse> ArchiveAndSyncAsync(object data, string archiveEndpoint,
            string entityEndpoint, string apiKey, int schoolId, int objectId, string module)
        {
            try
            {
                // ✅ First, check permission
                if (!PermissionManager.CanArchive(module))
                {
                    return new ApiResponse
                    {
                        Success = false,
                        Message = "Action denied." +
                        $"You do not have permission to Archive this record."
                    };
                }

                // With the base setting written as B, archiveEndpoint "x", schoolId 2 and objectId
                // 7, the PUT goes to B/api/x/2/7/ and the reload GET goes to
                // B/api/{entityEndpoint}/2/.
                string baseUrl = $"{Properties.Settings.Default._baseUrl}/api/";
                              
                string url = $"{baseUrl}{archiveEndpoint}/{schoolId}/{objectId}/";
                string urlGet = $"{baseUrl}{entityEndpoint}/{schoolId}/";

                // Serialize data
                string json = JsonSerializer.Serialize(data, new JsonSerializerOptions
                {
                    PropertyNamingPolicy = JsonNamingPolicy.CamelCase
                });

                using var putRequest = new HttpRequestMessage(HttpMethod.Put, url)
                {
                    Content = new StringContent(json, Encoding.UTF8, "application/json")
                };
                //Authorization
                putRequest.Headers.Authorization =
               new AuthenticationHeaderValue("Api-Key", apiKey);


                HttpResponseMessage postResponse = await httpClient.SendAsync(putRequest);
                string postContent = await postResponse.Content.ReadAsStringAsync();

                // Parse API message
                string message;
                // A JSON body's string "detail" property becomes the message. A non-JSON body or a
                // missing or null detail leaves the raw body as the message, and so does a
                // non-string detail, because GetString throws and the catch takes over.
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


                // Prepare GET request
                using var getRequest = new HttpRequestMessage(HttpMethod.Get, urlGet);
                getRequest.Headers.Authorization = new AuthenticationHeaderValue("Api-Key", apiKey);

                // Perform GET
                HttpResponseMessage getResponse = await httpClient.SendAsync(getRequest);
                string getContent = await getResponse.Content.ReadAsStringAsync();

                // The PUT has already returned success at this point, so a false Success here
                // reflects only the failed reload, reported by its status code.
                if (!getResponse.IsSuccessStatusCode)
                {
                    return new ApiResponse
                    {
                        Success = false,
                        Message = $"GET failed: {getResponse.StatusCode}"                       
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
                return new ApiResponse
                {
                    Success = false,
                    Message = "Exception: " + ex.Message
                };
            }
        }

    }

}
