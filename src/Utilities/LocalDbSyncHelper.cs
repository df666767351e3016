/*
 * Replaces every row of the local table for entity type T with a list deserialized from JSON,
 * matching property names case-insensitively. Deletions and inserts go through one
 * SaveChangesAsync call, so they are applied together. A JSON literal null leaves the table
 * untouched, while malformed JSON throws to the caller after the context is disposed.
 */
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using SchoolUI.Data;

namespace SchoolUI.Utilities
{
    public static class LocalDbSyncHelper
    {
        public static async Task SyncToLocalDbAsync<T>(string json)
    where T : class
        {
            SchoolLocalDbContext context = new();

            try
            {
                // Deserialize functional generic type
                var data = JsonSerializer.Deserialize<List<T>>(json, new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                });

                if (data == null) return;

                // Dynamically remove current data
                var dbSet = context.Set<T>();
                var current = await context.Set<T>().ToListAsync();
                dbSet.RemoveRange(current);

                // Add new data dynamically
                await context.Set<T>().AddRangeAsync(data);

                await context.SaveChangesAsync();
            }
            finally
            {
                context?.Dispose();
            }
        }

    }
}
