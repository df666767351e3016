/*
 * Sends a permanent-delete request for one record and then refreshes the entity list for the
 * school. PermissionManager.CanDelete gates the call by module. The data goes as camelCase JSON in
 * an HTTP PUT, not a DELETE, to the delete endpoint, and the reply's message is extracted. A GET
 * of the entity list follows only after a success status, and its body is handed back as DataJson.
 * A failure at any step becomes an unsuccessful ApiResponse.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace SchoolUI.Utilities
{
   public static class ApiDataDeletionHelper
    {
        /// <summary>
        /// A static client is reused for every call. Authorization travels on each
        /// HttpRequestMessage, so concurrent calls never overwrite a shared header.
        /// </summary>
        private static readonly HttpClient httpClient = new HttpClient();

        /// <summary>
        /// Carries the outcome. Message holds either the server's text or a local error, and
        /// DataJson is non-null only when both requests succeeded.
        /// </summary>
        public class ApiResponse
        {
            public bool Success { get; set; }
            public string Message { get; set; } = string.Empty;
            public string? DataJson { get; set; }
        }

        public static async Task<ApiResponse> DeleteAndSyncAsync(object data,
            string deleteEndpoint, string entityEndpoint,string apiKey, int schoolId, int objectId, string module)
        {
            try
            {
                // ✅ First, check permission
                if (!PermissionManager.CanDelete(module))
                {
                    return new ApiResponse
                    {
                        Success = false,
                        Message = "Action denied. You do not have permission to permanently delete this record."
                    };
                }

                // With deleteEndpoint "deleteclass", schoolId 4 and objectId 12, the PUT targets
                // B/api/deleteclass/4/12/, while the refresh GET uses entityEndpoint with only the
                // school id, B/api/{entityEndpoint}/4/.
                string baseUrl = $"{Properties.Settings.Default._baseUrl}/api/";
                // e.g. deleteEndpoint = "deleteclass"
                string url = $"{baseUrl}{deleteEndpoint}/{schoolId}/{objectId}/";
                string urlGet = $"{baseUrl}{entityEndpoint}/{schoolId}/";

                // Serialize data
                string json = JsonSerializer.Serialize(data, new JsonSerializerOptions
                {
                    PropertyNamingPolicy = JsonNamingPolicy.CamelCase
                });

                using var deleteRequest = new HttpRequestMessage(HttpMethod.Put, url)
                {
                    Content = new StringContent(json, Encoding.UTF8, "application/json")
                };
                //Authorization
                deleteRequest.Headers.Authorization =
                new AuthenticationHeaderValue("Api-Key", apiKey);

                HttpResponseMessage deleteResponse = await httpClient.SendAsync(deleteRequest);
                string deleteContent = await deleteResponse.Content.ReadAsStringAsync();

                // Parse API message
                string message;
                // A reply like {"detail": "..."} yields that detail as the message. Plain text,
                // JSON without detail, or a null or non-string detail leaves the raw body as the
                // message.
                try
                {
                    using var doc = JsonDocument.Parse(deleteContent);
                    message = doc.RootElement.TryGetProperty("detail", out var detail)
                        ? detail.GetString() ?? deleteContent
                        : deleteContent;
                }
                catch
                {
                    message = deleteContent;
                }

                // Returns before the GET, so a rejected delete gives back the server's message and
                // no list.
                if (!deleteResponse.IsSuccessStatusCode)
                {
                    return new ApiResponse { Success = false, Message = message };
                }


                // Prepare GET request
                using var getRequest = new HttpRequestMessage(HttpMethod.Get, urlGet);
                getRequest.Headers.Authorization = new AuthenticationHeaderValue("Api-Key", apiKey);

                // Perform GET
                HttpResponseMessage getResponse = await httpClient.SendAsync(getRequest);
                string getContent = await getResponse.Content.ReadAsStringAsync();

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
                // Exceptions from the permission check, serialization, the network or reading the
                // body all land here, so callers get a failed response rather than an exception.
                return new ApiResponse
                {
                    Success = false,
                    Message = "Exception: " + ex.Message
                };
            }
        }

    }

}
