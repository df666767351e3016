/*
 * Holds one process-wide login flag, false until a caller sets it.
 */
namespace SchoolUI.Utilities
{
    public static class AppState
    {
        public static bool IsLoggedIn { get; set; } = false;
    }
}
