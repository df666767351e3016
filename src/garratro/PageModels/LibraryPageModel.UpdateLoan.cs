/*
 * Sends a loan's edited fields through ApiDataUpdateHelper, then writes the returned record into
 * the local BorrowedBook table, reloads books and the page, and reselects the year and term the
 * loan was saved under. The row's busy and visibility flags and the page-wide _isInitialized flag
 * change at the start and are restored in finally, so every exit path resets them, including
 * validation failures and exceptions. Finally, the row with the same Id is looked up again and has
 * its details toggled if it is a different instance.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.EntityFrameworkCore;
using Microsoft.Win32;
using System.Dynamic;
using System.Linq;
using System.Media;
using System.Text.Json;
using System.Windows;
using System.Windows.Threading;
using SchoolUI.Data;
using SchoolUI.Data.Entities;
using SchoolUI.Models;
using SchoolUI.Utilities;
using System.Globalization;

namespace garratro.PageModels
{
    public partial class LibraryPageModel : ObservableObject
    {


        /// <summary>
        /// The toolkit generates an UpdateBookCommand that runs this method with the row as its
        /// parameter.
        /// </summary>
        [RelayCommand]
        public async Task UpdateBookAsync(BorrowModel br)
        {
            try
            {
                br.IsVisible = false;
                br.IsBusy = true;
                // Stays false through the whole update, including the InitializeAsync reload, and
                // is set back only in finally.
                _isInitialized = false;

                // Validate inputs
                if (!(br.EditYear?.Id > 0) || !(br.EditTerm?.Id > 0) || !(br.EditBook?.Id > 0) || !(br.EditStudent?.Id > 0) || !(br.EditLateFee > 0))
                {
                    // A null selection fails the check, because a lifted comparison with null
                    // yields false; a late fee of 0 is rejected too. The return still runs
                    // finally.
                    MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // Fetch API Key, School ID, and Book ID
                string apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();
                // The row's own Id, not EditBook.Id, identifies the record to update.
                int bookId = br.Id; // Get Book ID

                // A null school id becomes 0 and is rejected with a blank key.
                if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Prepare Payload
                dynamic payloadData = new ExpandoObject();
                payloadData.school = schoolId.Value; // Ensure School ID is not null
                payloadData.year = br.EditYear.Id;
                payloadData.term = br.EditTerm.Id;
                payloadData.book = br.EditBook.Id;
                payloadData.student = br.EditStudent.Id;
                // Invariant culture gives the same text on any machine, e.g. 3 July 2024 becomes
                // "7/3/2024". A null date sends null.
                payloadData.b_date = br.EditDate?.ToString("M/d/yyyy", CultureInfo.InvariantCulture);
                payloadData.d_date = br.EditDueDate?.ToString("M/d/yyyy", CultureInfo.InvariantCulture);
                payloadData.late_fee = br.EditLateFee;
                payloadData.is_returned = br.EditReturn ? "Yes" : "No"; // store "Yes"/"No" as a string
                if (br.EditReturn) // A loan returned before keeps its stored date; else r_date is today
                {
                    // When EditReturn is false, r_date is never added, so the ExpandoObject has no
                    // such member at all.
                    payloadData.r_date = (br.IsReturned == "Yes" ? br.DateReturned : null) ?? DateTime.Now.ToString("M/d/yyyy", CultureInfo.InvariantCulture);
                }

                // **Update and Sync Data**
                var result = await ApiDataUpdateHelper.UpdateAndSyncAsync(
                    payloadData,
                    "borrowed-books",
                    apiKey,
                    schoolId.Value,
                    bookId, // Pass Book ID
                    _module
                );

                if (result.Success && result.DataJson != null)
                {
                    // The returned record is written locally before InitializeAsync so the reload
                    // reads the updated row.
                    await LocalDbSyncHelper.SyncToLocalDbAsync<BorrowedBook>(result.DataJson);
                    await RefetchData.ReloadTableAsync<Book>("books");
                    // re-initialize the page model to refresh the page
                    await InitializeAsync();
                    // Get reference to the school year
                    SchoolYearModel? newYearSelection;
                    // InitializeAsync may have replaced the lists, so the selection is matched by
                    // Id and is null when no item matches.
                    if (SchoolYears is { } years)
                    {
                        newYearSelection = years.FirstOrDefault(item => item.Id == br.EditYear.Id);
                    }
                    else
                    {
                        newYearSelection = null;
                    }
                    // Get reference to the school term
                    SchoolTermModel? newTermselection;
                    if (SchoolTerms is { } terms)
                    {
                        newTermselection = terms.FirstOrDefault(item => item.Id == br.EditTerm.Id);
                    }
                    else
                    {
                        newTermselection = null;
                    }

                    // set the selected term and year to the new selection
                    SelectedYear = newYearSelection;
                    SelectedTerm = newTermselection;

                    MessageBox.Show(result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }

                payloadData = null;
                apiKey = null;
                result = null;
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                br.IsBusy = false;
                br.IsVisible= true;
                _isInitialized = true;

                // InitializeAsync can rebuild the rows, so the lookup by Id may return a new
                // object. Only then are its details toggled.
                BorrowModel? bro = GetClsByIdTwo(br.Id);
                if (bro is not null && !ReferenceEquals(bro, br))
                    ToggleDetailsTwo(bro);
            }
        }

    }
}
