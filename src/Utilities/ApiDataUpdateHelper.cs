/*
 * Updates one record through the API and then reloads the school's list from the same endpoint.
 * Except for the "Credits" module, PermissionManager.CanEdit must allow the edit. The data goes as
 * camelCase JSON in a PUT, its reply supplies the message, and a GET follows only after a success
 * status. Results, HTTP errors and exceptions are all returned as an ApiResponse.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace SchoolUI.Utilities
{
    public static class ApiDataUpdateHelper
    {
        private static readonly HttpClient httpClient = new HttpClient();

        public class ApiResponse
        {
            public bool Success { get; set; }
            public string Message { get; set; } = string.Empty;
            public string? DataJson { get; set; }
        }

        public static async Task<ApiResponse> UpdateAndSyncAsync(object data, 
            string endpoint, string apiKey, int schoolId, int objectId, string module)
        {
            try
            {
                                // ✅ First, check permission
                if(module != "Credits")
                {
                    // Reached only for modules other than "Credits"; that module goes straight to
                    // the request with no edit check.
                    if (!PermissionManager.CanEdit(module))
                   {
                      return new ApiResponse
                      {
                         Success = false,
                        Message = "Action denied.You do not have permission to edit this record."
                      };
                   }
                } 

                string baseUrl = $"{Properties.Settings.Default._baseUrl}/api/";

                // Both URLs share one endpoint. With endpoint "x", schoolId 3 and objectId 9, the
                // PUT targets B/api/x/3/9/ and the GET targets B/api/x/3/.
                string url = $"{baseUrl}{endpoint}/{schoolId}/{objectId}/";
                string urlGet = $"{baseUrl}{endpoint}/{schoolId}/";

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

                HttpResponseMessage putResponse = await httpClient.SendAsync(putRequest);
                string putContent = await putResponse.Content.ReadAsStringAsync();

                // Parse API message
                string message;
                // The message is the reply's string "detail" when present. Invalid JSON, a missing
                // detail, or a null or non-string detail keeps the raw reply body.
                try
                {
                    using var doc = JsonDocument.Parse(putContent);
                    message = doc.RootElement.TryGetProperty("detail", out var detail)
                        ? detail.GetString() ?? putContent
                        : putContent;
                }
                catch
                {
                    message = putContent;
                }

                // The list is fetched only once the update has been accepted.
                if (!putResponse.IsSuccessStatusCode)
                {
                    return new ApiResponse { Success = false, Message = message };
                }
  

                // Prepare GET request
                using var getRequest = new HttpRequestMessage(HttpMethod.Get, urlGet);
                getRequest.Headers.Authorization = new AuthenticationHeaderValue("Api-Key", apiKey);

                // Perform GET
                HttpResponseMessage getResponse = await httpClient.SendAsync(getRequest);
                string getContent = await getResponse.Content.ReadAsStringAsync();

                // The PUT already returned success, so only the reload failed, and only its status
                // code is reported.
                if (!getResponse.IsSuccessStatusCode)
                {
                    return new ApiResponse
                    {
                        Success = false,
                        Message = $"GET failed: {getResponse.StatusCode}"                       
                    };
                }

                // DataJson is the GET body as text, left for the caller to deserialize.
                return new ApiResponse
                {
                    Success = true,
                    Message = message,
                    DataJson = getContent
                };
            }
            catch (Exception ex)
            {
                // Every exception in the try block, including network and serialization errors,
                // ends here as a failed response.
                return new ApiResponse
                {
                    Success = false,
                    Message = "Exception: " + ex.Message
                };
            }
        }

    }

}
