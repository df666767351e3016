/*
 * Refreshes local database tables from the server API. Each method reads the stored API key and
 * school id, sends a GET to base/api/endpoint/schoolId/ with an "Api-Key" authorization header,
 * and deserializes the body case-insensitively. Inside one transaction it deletes the existing
 * rows, then inserts the fetched data. ReloadTableAsync expects a JSON array and ReloadSingleAsync
 * a single object. Missing credentials, a non-success status, a null body or any exception ends
 * the call quietly.
 */
using Microsoft.EntityFrameworkCore;
using SchoolUI.Data;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;

namespace SchoolUI.Utilities
{
    public static class RefetchData
    {
        private static string baseUrl => $"{Properties.Settings.Default._baseUrl}/api";

        public static async Task ReloadTableAsync<T>(string endpoint)
            where T : class
        {
            try
            {
                string? apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();

                // A null schoolId makes this lifted comparison false, so the check stops only on a
                // missing key or an id of zero or less.
                if (string.IsNullOrWhiteSpace(apiKey) || schoolId <= 0)
                    return;

                using var db = new SchoolLocalDbContext();
                using var client = new HttpClient();

                client.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue("Api-Key", apiKey);

                // For example, endpoint "students" with school 7 gives ".../api/students/7/".
                string url = $"{baseUrl}/{endpoint}/{schoolId}/";

                var response = await client.GetAsync(url);

                if (!response.IsSuccessStatusCode)
                    return;

                string json = await response.Content.ReadAsStringAsync();

                var data = JsonSerializer.Deserialize<List<T>>(json, new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                });

                if (data == null)
                    return;

                var table = db.Set<T>();

                await using var transaction = await db.Database.BeginTransactionAsync();

                // Enumerating the set loads every row and marks it deleted; if anything throws
                // before CommitAsync, disposing the transaction rolls back the deletion and the
                // catch swallows the error.
                table.RemoveRange(table);
                await db.SaveChangesAsync();

                await table.AddRangeAsync(data);

                await db.SaveChangesAsync();
                await transaction.CommitAsync();
            }
            catch (Exception)
            {
            }
        }
        public static async Task ReloadSingleAsync<T>(
        string endpoint,
        DbSet<T> table)
        where T : class
        {
            try
            {
                string? apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();

                // GetValueOrDefault turns a null id into 0, so a null id is rejected here as well.
                if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
                    return;

                using var db = new SchoolLocalDbContext();
                using var client = new HttpClient();

                client.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue("Api-Key", apiKey);

                string url = $"{baseUrl}/{endpoint}/{schoolId.Value}/";

                var response = await client.GetAsync(url);

                if (!response.IsSuccessStatusCode)
                    return;

                string json = await response.Content.ReadAsStringAsync();

                var options = new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                };

                // Deserialize as single object
                var data = JsonSerializer.Deserialize<T>(json, options);

                if (data == null)
                    return;

                await using var transaction = await db.Database.BeginTransactionAsync();

                // The rows to delete are read by enumerating the caller's table and are marked
                // deleted in this method's own context.
                db.RemoveRange(table);
                await db.SaveChangesAsync();

                await db.AddAsync(data);
                await db.SaveChangesAsync();
                await transaction.CommitAsync();
            }
            catch (Exception)
            {

            }
        }
    }
}
