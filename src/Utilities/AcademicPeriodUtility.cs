/*
 * Reads the current and previous year and term ids from AppCache. The current entry is the first
 * one whose IsCurrent is exactly "Yes", the previous one is the entry with the largest Id below
 * it, and null is returned when none matches.
 */
using System.Linq;
using SchoolUI.Utilities;

namespace SchoolUI.Utilities
{
    public static class AcademicPeriodUtility
    {
        public static int? GetCurrentYearId()
        {
            var now = AppCache.Years.FirstOrDefault(x => x.IsCurrent == "Yes");
            return now?.Id;
        }

        public static int? GetCurrentTermId()
        {
            var now = AppCache.Terms.FirstOrDefault(x => x.IsCurrent == "Yes");
            return now?.Id;
        }

        public static int? GetPreviousYearId()
        {
            // With no current year the lifted comparison x.Id < null is false for every row, so
            // null comes back. With ids 3, 5 and 8 and a current id of 8, the result is 5.
            int? current = GetCurrentYearId();
            var previous = AppCache.Years
                .Where(x => x.Id < current)
                .OrderByDescending(x => x.Id)
                .FirstOrDefault();

            return previous?.Id;
        }
        public static int? GetPreviousTermId()
        {
            int? current = GetCurrentTermId();
            var previous = AppCache.Terms
                .Where(x => x.Id < current)
                .OrderByDescending(x => x.Id)
                .FirstOrDefault();

            return previous?.Id;
        }
    }
}
