/*
 * Unarchives one record through the API and reloads that entity's list for the school. The steps
 * run in a fixed order. First comes the CanUnarchive permission check, then a camelCase JSON PUT
 * to the recovery endpoint with an Api-Key header. A message is then extracted from the reply, and
 * a GET of the entity list runs only when the PUT succeeded. Any denial, HTTP error or exception
 * is returned as a failed ApiResponse.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace SchoolUI.Utilities
{
   public static class ApiDataRecoveryHelper
    {
        /// <summary>
        /// Shared across all calls of this class; no per-call state is stored on it.
        /// </summary>
        private static readonly HttpClient httpClient = new HttpClient();

        public class ApiResponse
        {
            public bool Success { get; set; }
            public string Message { get; set; } = string.Empty;
            public string? DataJson { get; set; }
        }

        /// <summary>
        /// objectId selects the record only in the PUT URL. entityEndpoint is used only for the
        /// follow-up list GET, which carries just the school id.
        /// </summary>
        public static async Task<ApiResponse> UnarchiveAndSyncAsync(object data,
            string recoveryEndpoint,string entityEndpoint,string apiKey, int schoolId, int objectId, string module)
        {
            try
            {
                // ✅ First, check permission
                if (!PermissionManager.CanUnarchive(module))
                {
                    return new ApiResponse
                    {
                        Success = false,
                        Message = "Action denied." +
                        $"You do not have permission to UnArchive this record."
                    };
                }

                string baseUrl = $"{Properties.Settings.Default._baseUrl}/api/";

                // e.g. recoveryEndpoint= "unarchiveclass"

                string url = $"{baseUrl}{recoveryEndpoint}/{schoolId}/{objectId}/";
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

                HttpResponseMessage putResponse = await httpClient.SendAsync(putRequest);
                string putContent = await putResponse.Content.ReadAsStringAsync();

                // Parse API message
                string message;
                try
                {
                    // A parse failure, a missing detail key, or a null or non-string detail all
                    // leave message as the raw body text. Only a string detail replaces it.
                    using var doc = JsonDocument.Parse(putContent);
                    message = doc.RootElement.TryGetProperty("detail", out var detail)
                        ? detail.GetString() ?? putContent
                        : putContent;
                }
                catch
                {
                    message = putContent;
                }

                // The GET depends on the PUT, so a failed unarchive returns here with the server's
                // message and DataJson left null.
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

                // The PUT already returned success, so a false Success here reflects only the
                // failed list refresh.
                if (!getResponse.IsSuccessStatusCode)
                {
                    return new ApiResponse
                    {
                        Success = false,
                        Message = $"GET failed: {getResponse.StatusCode}"                       
                    };
                }

                // Message comes from the PUT reply, not the GET, and DataJson holds the GET body
                // unparsed.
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
