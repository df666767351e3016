/*
 * Saves an edited book from the library page. It hides the item and marks it busy, then validates
 * the edit fields and reads the stored API key and school ID. It sends the fields to the "books"
 * update and, on success, syncs the returned data into the local database, reloads borrowed books
 * and reinitializes the page. The finally block always restores the item's flags and
 * `_isInitialized`, and toggles details on the book found by the same Id when that is a different
 * object.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SchoolUI.Data.Entities;
using SchoolUI.Models;
using SchoolUI.Utilities;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;

namespace garratro.PageModels
{
    public partial class LibraryPageModel : ObservableObject
    {
        [RelayCommand]
        private async Task SaveEditAsync(BookModel Booknewobj)
        {
            try
            {
                Booknewobj.IsVisible = false;
                Booknewobj.IsBusy = true;
                // Cleared for the whole save and set back to true in finally, including after the
                // early returns below.
                _isInitialized = false;

                // Null, zero or negative copies or year fail validation, so EditCopies = 0 is
                // rejected just like a blank title.
                if (string.IsNullOrWhiteSpace(Booknewobj.EditTitle) ||
                    string.IsNullOrWhiteSpace(Booknewobj.EditAuthor) ||
                    string.IsNullOrWhiteSpace(Booknewobj.EditIsbn) ||
                    (Booknewobj.EditCopies == null || Booknewobj.EditCopies <= 0) ||
                    (Booknewobj.EditPubYear == null || Booknewobj.EditPubYear <= 0))
                {
                    MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                string apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync(); 
                int recordId = Booknewobj.Id;

                // GetValueOrDefault turns a null school ID into 0, so a missing ID and a
                // non-positive ID are both rejected by the same test.
                if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    
                    return;
                }

                // An ExpandoObject lets the image member exist only when EditImage is non-blank.
                dynamic CVItem = new ExpandoObject();
                CVItem.school = schoolId.Value;
                CVItem.title = Booknewobj.EditTitle;
                CVItem.author = Booknewobj.EditAuthor;
                CVItem.copies = Booknewobj.EditCopies;
                CVItem.year = Booknewobj.EditPubYear;
                CVItem.isbn = Booknewobj.EditIsbn;
                if (!string.IsNullOrWhiteSpace(Booknewobj.EditImage))
                {
                 CVItem.image = Booknewobj.EditImage;
                }

                var result = await ApiDataUpdateHelper.UpdateAndSyncAsync(CVItem, "books", apiKey, schoolId.Value, recordId, _module);
                // Success alone is not enough, because the local sync needs the returned DataJson.
                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Book>(result.DataJson);
                    await RefetchData.ReloadTableAsync<BorrowedBook>("borrowed-books");
                    Booknewobj.ShowEditForm = false;
                    await InitializeAsync();
                    MessageBox.Show(result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                    
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            
            }
            finally
            {
                Booknewobj.IsBusy = false;
                Booknewobj.IsVisible = true;
                _isInitialized = true;
                // After a successful InitializeAsync the lookup can return a different instance
                // for the same Id. ToggleDetails runs only in that case, never on the object
                // passed in.
                var Book = GetClsById(Booknewobj.Id);
                if (Book != null && !ReferenceEquals(Book, Booknewobj))
                {
                    ToggleDetails(Book);
                }
            }
        }
    }
}
