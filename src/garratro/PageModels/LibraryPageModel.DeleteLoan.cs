/*
 * Deletes one borrow record once the user confirms. A server helper deletes it and returns data,
 * which is written into the local database; then the books table and the page are reloaded and the
 * outcome is shown in a message box. While this runs, the row is hidden and marked busy and the
 * page's initialized flag is cleared, and the finally block restores the row if nothing was
 * deleted.
 */
#nullable enable

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LiveChartsCore.Kernel.Events;
using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using SchoolUI.Data.Entities;
using SchoolUI.Models;
using SchoolUI.Utilities;

namespace garratro.PageModels
{
    public partial class LibraryPageModel : ObservableObject
    {
        #region Library Actions

        #region Student Details
        /// <summary>
        /// The RelayCommand attribute makes the toolkit generate an async command,
        /// DeleteBorrowDataCommand, that the view binds to with the BorrowModel as parameter.
        /// </summary>
        [RelayCommand]
        public async Task DeleteBorrowData(BorrowModel br)
        {
            // Set only after the local sync succeeds; the finally block reads it to decide whether
            // the row is shown again.
            bool deleted = false;
            try
            {
                // The row is hidden before the confirmation dialog, so answering No still goes
                // through finally, which makes it visible and not busy again.
                br.IsVisible = false;
                br.IsBusy = true;
                _isInitialized = false;

                #region Borrow Data

                var result1 = MessageBox.Show(
                            "This action will permanently delete the record and any records connected to it so as to safeguard the integrity of the database.\n\n" +
                                "It's safer to archive the record if it's linked to other data you may still need.\n\n" +
                                    "Are you sure you want to permanently delete this record?",
                                        "Warning!",
                                            MessageBoxButton.YesNo,
                                                MessageBoxImage.Warning);

                if (result1 == System.Windows.MessageBoxResult.Yes)
                {
                    var apiKey = await UserDataHelper.GetApiKeyAsync();
                    var schoolId = await UserDataHelper.GetSchoolIdAsync();
                    var recordId = br.Id;

                    // This early return still runs finally, so the row is restored and
                    // _isInitialized is set back to true.
                    if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
                    {
                        MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    // The result counts as a deletion only when Success is true and DataJson is
                    // not null; any other result shows its Message as an error.
                    var apiResult = await ApiDataDeletionHelper.DeleteAndSyncAsync(
                            new[] { "BorrowedBook" },
                                "delete-data",
                                    "borrowed-books",
                                        apiKey,
                                            schoolId.Value,
                                                recordId,
                                                    _module);

                    if (apiResult.Success && apiResult.DataJson != null)
                    {
                        await LocalDbSyncHelper.SyncToLocalDbAsync<BorrowedBook>(apiResult.DataJson);
                        deleted = true;
                        // Both reloads run while _isInitialized is still false. If either throws,
                        // deleted is already true, so the row stays hidden after the error
                        // message.
                        await RefetchData.ReloadTableAsync<Book>("books");
                        await InitializeAsync();
                        MessageBox.Show(apiResult.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        MessageBox.Show(apiResult.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }

                #endregion Borrow Data
            }
            catch (Exception ex)
            {
                // Exceptions from the helpers, the sync or the reload all end here, and finally
                // still runs afterwards.
                MessageBox.Show($"An error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // The second details panel is closed and its selection cleared whatever the
                // outcome.
                SelectedDetailTwo = null;
                IsDetailsVisibleTwo = false;
                if (!deleted)
                {
                    br.IsVisible = true;
                    br.IsBusy = false;
                }
                _isInitialized = true; // Reset the flag
            }
        }
        #endregion

        #endregion Library Actions

    }
}
