/*
 * Holds the permission rows for the signed-in profile and answers per-module action checks.
 * InitializeAsync reads AppCache.Permits, so it needs that cache loaded first; it stores the
 * profile id and keeps only that profile's permits. Each Can method finds the first row whose
 * module name matches case-insensitively and reads one flag from it, and a module with no row
 * denies every action.
 */
using SchoolUI.Data;
using SchoolUI.Data.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SchoolUI.Utilities
{
    public static class PermissionManager
    {
        public static List<Permit> Permissions { get; set; } = new List<Permit>();

        public static int CurrentProfileId { get; set; } = 0;

        public static async Task InitializeAsync()
        {
            // A missing profile id becomes 0, so only permits with ProfileId 0 would then match.
            CurrentProfileId = (await UserDataHelper.GetProfileIdAsync()) ?? 0;

            Permissions = AppCache.Permits?
                .Where(p => p.ProfileId == CurrentProfileId)
                .ToList() ?? new List<Permit>();
        }


        private static bool HasPermission(string module, Func<Permit, bool> selector)
        {
            // If several rows share a module name, only the first one is consulted.
            var perm = Permissions.FirstOrDefault(p =>
                p.ModuleName?.Equals(module, StringComparison.OrdinalIgnoreCase) == true);

            if (perm == null)
                return false;

            return selector(perm);
        }

        public static bool CanView(string module)
        {
            return HasPermission(module, p => p.CanView);
        }

        public static bool CanAdd(string module)
        {
            return HasPermission(module, p => p.CanAdd);
        }

        public static bool CanEdit(string module)
        {
            return HasPermission(module, p => p.CanEdit);
        }

        public static bool CanDelete(string module)
        {
            return HasPermission(module, p => p.CanDelete);
        }

        public static bool CanArchive(string module)
        {
            return HasPermission(module, p => p.CanArchive);
        }

        public static bool CanUnarchive(string module)
        {
            return HasPermission(module, p => p.CanUnarchive);
        }
    }
}
