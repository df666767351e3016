using Microsoft.EntityFrameworkCore;
using SchoolUI.Data;
using SchoolUI.Data.Entities;
using System.Threading.Tasks;

namespace SchoolUI.Utilities
{
    /// <summary>
    /// Reads back the one session row that login stores; with no session every value is null.
    /// </summary>
    public static class UserDataHelper
    {
        public static async Task<string?> GetApiKeyAsync() => (await GetSessionAsync())?.ApiKey;

        public static async Task<int?> GetSchoolIdAsync() => (await GetSessionAsync())?.SchoolId;

        public static async Task<int?> GetProfileIdAsync() => (await GetSessionAsync())?.ProfileId;

        private static async Task<LocalSession?> GetSessionAsync()
        {
            using var db = new SchoolLocalDbContext();
            return await db.LocalSessions.AsNoTracking().FirstOrDefaultAsync();
        }
    }
}
