/*
 * Implements the partial update notice that CheckForUpdatesAsync calls when a newer release is
 * found, shown as one OK-only message box.
 */
using System.Windows;
using SchoolUI.Data.Entities;

namespace SchoolUI.Services
{
    public partial class UpdateService
    {
        partial void ShowUpdate(AppVersionDto update)
        {
            // A mandatory release adds a closing line and switches the title and icon to a
            // warning.
            MessageBox.Show(
                $"Version {update.Version} is available.\n\n{update.ReleaseNotes}\n\nDownload: {update.DownloadUrl}" +
                (update.Mandatory ? "\n\nThis update is mandatory." : ""),
                update.Mandatory ? "Mandatory update" : "Update available",
                MessageBoxButton.OK,
                update.Mandatory ? MessageBoxImage.Warning : MessageBoxImage.Information);
        }
    }
}
