/*
 * Saves edits to one school period: it checks the edit fields, reads the stored API key and school
 * id, and sends an update through ApiDataUpdateHelper. On success it writes the returned data into
 * the local database, reloads the classes table and reinitializes the page. While the save runs,
 * the period is hidden and marked busy, and _isInitialized is cleared.
 */
using System;
using System.Dynamic;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Web.WebView2.Core;
using SchoolUI.Data.Entities;
using SchoolUI.Models;
using SchoolUI.Utilities;

namespace SchoolUI.PageModels
{
    public partial class SchoolClassesPageModel
    {
        /// <summary>
        /// The toolkit generates a command from this method, and the view passes the period to it
        /// as the command parameter.
        /// </summary>
        [RelayCommand]
        private async Task SaveTimesChangesAsync(PeriodModel? period)
        {
            try
            {
                period.IsVisible = false;
                period.IsBusy = true;
                // This stays false for the whole save, including while InitializeAsync runs
                // further down.
                _isInitialized = false;
                // ✅ Basic validation
                if (string.IsNullOrWhiteSpace(period.EditName) ||
                    string.IsNullOrWhiteSpace(period.EditStart) ||
                    string.IsNullOrWhiteSpace(period.EditEnd))
                {
                    MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // ✅ Build update payload
                string? apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();
                int id = period.Id;

                // A school id of zero or below counts as missing, the same as null.
                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // The payload gets exactly four members: the school id and the three edit strings,
                // sent without conversion.
                dynamic dataToUpdate = new ExpandoObject();
                dataToUpdate.school = schoolId.Value;
                dataToUpdate.period_name = period.EditName;
                dataToUpdate.start_time = period.EditStart;
                dataToUpdate.end_time = period.EditEnd;

                // Both branches below show the returned Message, whether the update worked or not.
                var success = await ApiDataUpdateHelper.UpdateAndSyncAsync(
                    dataToUpdate,
                    "periods",
                    apiKey,
                    schoolId.Value,
                    id,
                    _module
                );
                // A result that reports Success but has null DataJson still goes to the error
                // branch.
                if (success.Success && success.DataJson != null)
                {
                    // The steps run in order: local period rows first, then the classes table,
                    // then the page rebuild, so the success message shows on refreshed data.
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Period>(success.DataJson);
                    await RefetchData.ReloadTableAsync<Class>("classes");
                    await InitializeAsync();
                    MessageBox.Show(success.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(success.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }

                apiKey = null;
                success = null;
            }
            catch (Exception ex)
            {
                // Errors from the helpers or the reload are shown here and not rethrown.
                MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                period.IsBusy = false;
                // Runs on every exit path, including the early validation and credential returns,
                // so the busy flag, visibility and _isInitialized are always restored. The details
                // re-open only on a reloaded period, so a failed save keeps the edits.
                period.IsVisible = true; _isInitialized = true;
                // The period is looked up again by Id, because after InitializeAsync the page may
                // hold a different object for it.
                var periodCls = GetPeriodClsById(period.Id);
                if (periodCls != null && !ReferenceEquals(periodCls, period))
                {
                    TogglePeriodDetails(periodCls);
                }
            }
        }
    }
}
