/*
 * Manages the library's books and borrow records. Add, archive, unarchive and delete commands
 * validate input, read the API key and school id, and call a server helper. On success they sync
 * the returned JSON into the local database before calling InitializeAsync, so the reload sees the
 * change. Every one of these commands holds _isInitialized false while it runs and sets it back to
 * true in finally, even after an early return or an exception. The term and borrow-list loaders
 * are debounced: each one cancels its previous run through its own CancellationTokenSource field,
 * waits 300 ms, then filters in-memory data into a fresh ObservableCollection.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.EntityFrameworkCore;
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
        /// Looks up a book in Books by id and returns null if Books is null or nothing matches. A
        /// match is also changed before it is returned: IsEditing is set to "Visible" and IsFormOn
        /// to "Collapsed", so calling this alters that row's display strings.
        /// </summary>
        private BookModel? GetClsById(int bookId)
        {
            if (Books == null)
                return null;
            var matchingItem = Books.FirstOrDefault(b => b.Id == bookId);
            if (matchingItem != null)
            {
                matchingItem.IsEditing = "Visible";
                matchingItem.IsFormOn = "Collapsed";
            }
            return matchingItem;
        }
        /// <summary>
        /// Creates a book from the page's form fields. It validates first, then saves on the
        /// server, syncs locally, clears the form and reloads. The page-level IsVisible and IsBusy
        /// flags cover the whole call.
        /// </summary>
        [RelayCommand]
        public async Task AddBookData()
        {
            try
            {
                // The flags are set before validation so that the finally block restores them on
                // every exit, including the validation return just below.
                IsVisible = false;
                IsBusy = true;
                _isInitialized = false;
                // Every text field must be non-blank, including Image, so a cover must have been
                // chosen. PubYear and Copies must both be present and above zero; for example,
                // Copies = 0 is rejected here and no server call is made.
                if (
                string.IsNullOrWhiteSpace(Title) ||
                string.IsNullOrWhiteSpace(Author) ||
                !PubYear.HasValue || PubYear <= 0 ||
                string.IsNullOrWhiteSpace(Isbn) ||
                string.IsNullOrWhiteSpace(Image) ||
                !Copies.HasValue || Copies <= 0)
                {
                    MessageBox.Show("All fields are required and must be valid including book cover image.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                // Credentials are read only after the form passes. A blank key, a missing school
                // id or a school id of zero or below stops the command before the server is
                // contacted.
                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                if (string.IsNullOrWhiteSpace(apiKey) || !schoolId.HasValue || schoolId <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // The payload is the school id plus the form values; the helper is told the
                // "books" endpoint and this page's module.
                var result = await ApiDataSaveHelper.SaveAndSyncAsync(
                    data: new { SchoolId = schoolId.Value, Title, Author, Copies, PubYear, Isbn, Image },
                    endpoint: "books",
                    apiKey: apiKey,
                    schoolId: schoolId.Value,
                    module: _module
                );
                // A success flag alone is not enough: without DataJson there is nothing to sync,
                // so that case falls through to the error box with the helper's message.
                if (result.Success && result.DataJson != null)
                {
                    // The local sync must happen before InitializeAsync, otherwise the reload
                    // would not see the new book.
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Book>(result.DataJson);
                    IsBookFormVisible = false;
                    Title = string.Empty;
                    Author = string.Empty;
                    // Copies and PubYear go back to null rather than zero, so the validation above
                    // rejects a resubmit until they are entered again.
                    Copies = null;
                    PubYear = null;
                    Isbn = string.Empty;
                    Image = string.Empty;
                    // The image picker button is returned to its unselected text and gray color to
                    // match the cleared Image.
                    ImageButtonText = "Select Image";
                    ImageButtonColor = Colors.Gray;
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
                // Failures from the helpers, the sync or the reload end up here and are shown to
                // the user, not rethrown.
                MessageBox.Show("An error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                IsBusy = false;
                IsVisible = true;
                _isInitialized = true;
            }
        }
        /// <summary>
        /// Archives one book via the "archive-data" endpoint, tagged Model "Book". Busy and
        /// visibility flags are set on the row itself, not on the page. On success the details
        /// panel is cleared and hidden before the reload.
        /// </summary>
        [RelayCommand]
        public async Task ArchiveBookData(BookModel bk)
        {
            try
            {
                bk.IsVisible = false;
                bk.IsBusy = true;
                _isInitialized = false;
                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                // The id is read from the row passed in by the command, not from SelectedDetail.
                var entityId = bk.Id;
                if (string.IsNullOrWhiteSpace(apiKey) || !schoolId.HasValue || schoolId <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                var result = await ApiDataArchiveHelper.ArchiveAndSyncAsync(
                                    data: new { Model = "Book" },
                                    archiveEndpoint: "archive-data",
                                    entityEndpoint: "books",
                                    apiKey: apiKey,
                                    schoolId: schoolId.Value,
                                    objectId: entityId,
                                    module: _module
                                );
                // Same success rule as adding: both Success and a non-null DataJson are needed
                // before anything is synced.
                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Book>(result.DataJson);
                    SelectedDetail = null;
                    IsDetailsVisible = false;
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
                MessageBox.Show("An error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                bk.IsBusy = false;
                bk.IsVisible = true;
                _isInitialized = true;
            }
        }
        /// <summary>
        /// Restores an archived book through "recover-data", using the same row-level flags as
        /// archiving. Unlike archiving, it leaves the details panel as it is.
        /// </summary>
        [RelayCommand]
        public async Task UnarchiveBookData(BookModel bk)
        {
            try
            {
                bk.IsVisible = false;
                bk.IsBusy = true;
                _isInitialized = false;
                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var entityId = bk.Id;
                if (string.IsNullOrWhiteSpace(apiKey) || !schoolId.HasValue || schoolId <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                var result = await ApiDataRecoveryHelper.UnarchiveAndSyncAsync(
                    data: new { Model = "Book" },
                    recoveryEndpoint: "recover-data",
                    entityEndpoint: "books",
                    apiKey: apiKey,
                    schoolId: schoolId.Value,
                    objectId: entityId,
                    module: _module
                );
                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Book>(result.DataJson);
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
                MessageBox.Show("An error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                bk.IsBusy = false;
                bk.IsVisible = true;
                _isInitialized = true;
            }
        }
        /// <summary>
        /// Permanently deletes a book after a Yes/No confirmation. On success it syncs books,
        /// refetches the borrowed-books table and reloads the page.
        /// </summary>
        [RelayCommand]
        public async Task DeleteBookData(BookModel bk)
        {
            try
            {
                bk.IsVisible = false;
                bk.IsBusy = true;
                _isInitialized = false;
                // The row is already marked busy when this prompt appears; the finally block
                // undoes that whichever button is pressed.
                var confirm = MessageBox.Show("This action will permanently delete the record and any related records.\n\nIt's safer to archive the record if it's linked to other data.\n\nDo you want to permanently delete this record?", "Warning!", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                // Any answer other than Yes returns at once, but the finally block still runs, so
                // the details panel is closed even on a cancel.
                if (confirm != MessageBoxResult.Yes)
                {
                    return;
                }
                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var entityId = bk.Id;
                if (string.IsNullOrWhiteSpace(apiKey) || !schoolId.HasValue || schoolId <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                var result = await ApiDataDeletionHelper.DeleteAndSyncAsync(
                                    data: new { Model = "Book" },
                                    deleteEndpoint: "delete-data",
                                    entityEndpoint: "books",
                                    apiKey: apiKey,
                                    schoolId: schoolId.Value,
                                    objectId: entityId,
                                    module: _module
                                );
                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Book>(result.DataJson);
                    // The confirmation text says related records go too, so the borrowed-books
                    // table is refetched from the server rather than kept from the local copy.
                    await RefetchData.ReloadTableAsync<BorrowedBook>("borrowed-books");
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
                MessageBox.Show("An error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                bk.IsBusy = false;
                bk.IsVisible = true;
                // The details panel is cleared here rather than in the success branch, so it
                // closes on success, on failure and on a cancel alike.
                SelectedDetail = null;
                IsDetailsVisible = false;
                _isInitialized = true;
            }

        }
        /// <summary>
        /// Rebuilds the term list for the add-borrow form from the year in AddYear. A call cancels
        /// the previous pending run, and only a run that survives the 300 ms wait goes on. A
        /// cancelled run ends silently in the empty catch.
        /// </summary>
        private async Task LoadAddYearTermsAsync()
        {
            _ayrstFilterCts?.Cancel();
            _ayrstFilterCts = new CancellationTokenSource();
            var token = _ayrstFilterCts.Token;
            try
            {
                await Task.Delay(300, token);

                IsFilterBusy = true;
                IsScreenBusy = false;
                // A null year or the -1 placeholder disables the year filter, so every term is
                // listed.
                var selectedYearId = AddYear?.Id;
                var allTerms = AllSchoolTerms ?? Enumerable.Empty<SchoolTermModel>();
                token.ThrowIfCancellationRequested();

                var filtered = allTerms
                    .Where(b =>
                    {
                        // For example, if AddYear has Id 3 and terms A and B have YearId 3, the
                        // list becomes [Select, A, B].
                        if (selectedYearId.HasValue && selectedYearId.Value != -1)
                            return b.YearId == selectedYearId.Value;
                        return true;
                    })
                    .ToList();

                // The placeholder term has Id -1 and sits at index 0. AddTerm is then set to it,
                // which AddBorrowData's Id > 0 check rejects until a real term is picked.
                var defaultItem = new SchoolTermModel(new SchoolTerm { Id = -1, Summary = "Select" });
                filtered.Insert(0, defaultItem);

                // Checked again just before publishing, so a run cancelled during filtering does
                // not overwrite a newer list.
                token.ThrowIfCancellationRequested();

                SchoolTermsTwo = new ObservableCollection<SchoolTermModel>(filtered);

                AddTerm = SchoolTermsTwo.FirstOrDefault();
                IsScreenBusy = true;
                IsFilterBusy = false;
            }
            catch (OperationCanceledException)
            {
            }
        }
       /// <summary>
       /// Does the same for the borrow-list filter bar, writing SchoolTerms and SelectedTerm from
       /// SelectedYear. It has its own token source, so it never cancels the add-form loader, and
       /// it sets no busy flags.
       /// </summary>
       private async Task LoadSelectedYearTermsAsync()
        {
            _syrstFilterCts?.Cancel();
            _syrstFilterCts = new CancellationTokenSource();
            var token = _syrstFilterCts.Token;
            try
            {
                await Task.Delay(300, token);
                var selectedYearId = SelectedYear?.Id;
                var allTerms = AllSchoolTerms ?? Enumerable.Empty<SchoolTermModel>();
                token.ThrowIfCancellationRequested();
                var filtered = allTerms
                    .Where(b =>
                    {
                        if (selectedYearId.HasValue && selectedYearId.Value != -1)
                            return b.YearId == selectedYearId.Value;
                        return true;
                    })
                    .ToList();
                var defaultItem = new SchoolTermModel(new SchoolTerm { Id = -1, Summary = "Select" });
                filtered.Insert(0, defaultItem);
                token.ThrowIfCancellationRequested();
                SchoolTerms = new ObservableCollection<SchoolTermModel>(filtered);
                // SelectedTerm becomes the -1 placeholder, which LoadBoBookAsync treats as "any
                // term".
                SelectedTerm = SchoolTerms.FirstOrDefault();
            }
            catch (OperationCanceledException)
            {
            }
        }
        /// <summary>
        /// Refilters the borrow list. Each run rebuilds BorrowModel wrappers from
        /// AppCache.BorrowedBooks and then applies the archived, search, year and term rules
        /// together. It uses the same cancel-then-300-ms debounce as the term loaders.
        /// </summary>
        private async Task LoadBoBookAsync()
        {
            _borrowFilterCts?.Cancel();
            _borrowFilterCts = new CancellationTokenSource();
            var token = _borrowFilterCts.Token;
            try
            {
                await Task.Delay(300, token);
                IsFilterBusy = true;
                IsScreenBusy = false;
                // The search text is trimmed and lower-cased once here; it is null when
                // SearchBorrowText is null, which the blank check below treats as matching
                // everything.
                var searchText = SearchBorrowText?.Trim().ToLower();
                // The year is matched by name, not by id, while the term is matched by id.
                var selectedYearName = SelectedYear?.Name;
                var selectedTermId = SelectedTerm?.Id;
                var filteredBorrows = AppCache.BorrowedBooks
                .Select(b => new BorrowModel(b))
                .ToList()
                .Where(b =>
                {
                    // Archived rows are hidden unless IncludeArchivedBorrow is set, the same rule
                    // as the book list.
                    bool isArchivedMatch = IncludeArchivedBorrow || b.IsArchived?.ToLower() != "yes";
                    if (!isArchivedMatch) return false;
                    // An empty or whitespace search matches everything. Otherwise the lower-cased,
                    // trimmed text is matched as a substring of the student's names, either date
                    // string or the title; for example "ana" matches last name "Santana".
                    bool matchesSearch =
                        string.IsNullOrWhiteSpace(searchText) ||
                        ($"{b.StudentNames}".ToLower().Contains(searchText) ||
                          b.BoDate?.ToLower().Contains(searchText ?? "") == true ||
                          b.DueDate?.ToLower().Contains(searchText ?? "") == true ||
                          b.BookTitle?.ToLower().Contains(searchText ?? "") == true);
                    // A year name of "Select" (the placeholder) or null lets every year through.
                    bool matchesYear =
                        (selectedYearName == "Select" || selectedYearName == null) ||
                        (b.Year == selectedYearName);
                    // A term id of null or -1 lets every term through. For example, with year
                    // "Select", term Id 5 and an empty search, only unarchived borrows with TermId
                    // 5 remain.
                    bool matchesTerm =
                        selectedTermId == null || selectedTermId == -1 ||
                        b.TermId == selectedTermId;
                    return matchesSearch && matchesYear && matchesTerm;
                })
                .ToList();
                // The filtering itself is synchronous, so this is the only point after the delay
                // where a newer call's cancellation can stop this run from publishing.
                token.ThrowIfCancellationRequested();
                Borrows = new ObservableCollection<BorrowModel>(filteredBorrows);
                IsScreenBusy = true;
                IsFilterBusy = false;
            }
            catch (OperationCanceledException)
            {
            }
        }
        /// <summary>
        /// Loads a borrow's values into its edit fields, then shows the second details panel. If
        /// Borrows is null it does nothing and selects no row.
        /// </summary>
        [RelayCommand]
        private async Task ToggleDetailsTwo(BorrowModel br)
        {
            if (Borrows == null) return;
            SelectedDetailTwo = br;
            // EditYear becomes null when SchoolYears is null or has no year with this YearId.
            br.EditYear = SchoolYears?.FirstOrDefault(y => y.Id == br.YearId);
            // Dates are parsed with the invariant culture, matching the M/d/yyyy strings that
            // AddBorrowData sends. If a date string does not parse, the edit date keeps whatever
            // value it already had.
            if (DateTime.TryParse(br.BoDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime parsedBo))
            {
                br.EditDate = parsedBo;
            }
            if (DateTime.TryParse(br.DueDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime parsedDueDate))
            {
                br.EditDueDate = parsedDueDate;
            }
            // The three edit-list loaders are awaited one after another, and the panel becomes
            // visible only after all of them finish.
            await br.LoadEditYearTermsAsync();
            await br.LoadEditStudentsAsync();
            await br.LoadEditBooksAsync();
            br.EditLateFee = br.LateFee;
            // EditReturn is true only for the exact, case-sensitive string "Yes".
            br.EditReturn = br.IsReturned == "Yes";
            IsDetailsVisibleTwo = true;
        }
        [RelayCommand]
        private void CloseDetailsTwo()
        {
            IsDetailsVisibleTwo = false;
            SelectedDetailTwo = null;
        }
        /// <summary>
        /// A plain lookup of a borrow by id in Borrows. Unlike GetClsById, it changes nothing on
        /// the row it returns, and it returns null when Borrows is null or nothing matches.
        /// </summary>
        private BorrowModel? GetClsByIdTwo(int brId)
        {
            if (Borrows == null)
                return null;
            return Borrows.FirstOrDefault(b => b.Id == brId);
        }
        /// <summary>
        /// Creates a borrow record from the add form. It validates, saves to "borrowed-books",
        /// syncs the borrow, refetches books, resets the form and reloads.
        /// </summary>
        [RelayCommand]
        public async Task AddBorrowData()
        {
            try
            {
                IsVisible = false;
                IsBusy = true;
                _isInitialized = false;
                // Year, term, book and student must each be selected with an Id above zero, so the
                // -1 "Select" placeholders fail. LateFee must be above zero. The two dates are not
                // checked here.
                if (!(AddYear?.Id > 0) || !(AddTerm?.Id > 0) || !(AddBook?.Id > 0) || !(AddStudent?.Id > 0) || LateFee == null || LateFee <= 0)
                {
                    MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                if (string.IsNullOrWhiteSpace(apiKey) || !schoolId.HasValue || schoolId <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                var result = await ApiDataSaveHelper.SaveAndSyncAsync(
                    data: new
                    {
                        SchoolId = schoolId.Value,
                        YearId = AddYear!.Id,
                        TermId = AddTerm!.Id,
                        BookId = AddBook!.Id,
                        StudentId = AddStudent!.Id,
                        BorrowDate = AddDate?.ToString("M/d/yyyy", CultureInfo.InvariantCulture),
                        DueDate = DueDate?.ToString("M/d/yyyy", CultureInfo.InvariantCulture),
                        LateFee
                    },
                    endpoint: "borrowed-books",
                    apiKey: apiKey,
                    schoolId: schoolId.Value,
                    module: _module
                );
                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<BorrowedBook>(result.DataJson);
                    // Books are refetched from the server after the borrow is synced, so local
                    // book rows match the server once the borrow is saved.
                    await RefetchData.ReloadTableAsync<Book>("books");
                    IsBorrowFormVisible = false;
                    // The book and student filter texts are cleared and LateFee is nulled, which
                    // the fee check rejects until it is entered again. Both dates go back to the
                    // current time rather than null.
                    FilterBooks = string.Empty;
                    FilterBorrowStudent = string.Empty;
                    LateFee = null;
                    DueDate = DateTime.Now;
                    AddDate = DateTime.Now;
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
                MessageBox.Show("An error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                IsBusy = false;
                IsVisible = true;
                _isInitialized = true;
            }
        }
        /// <summary>
        /// Archives one borrow record through "archive-data", tagged Model "BorrowedBook", with
        /// busy flags on the row only.
        /// </summary>
        [RelayCommand]
        public async Task ArchiveBorrowData(BorrowModel br)
        {
            try
            {
                br.IsVisible = false;
                br.IsBusy = true;
                _isInitialized = false;
                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var entityId = br.Id;
                if (string.IsNullOrWhiteSpace(apiKey) || !schoolId.HasValue || schoolId <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                var result = await ApiDataArchiveHelper.ArchiveAndSyncAsync(
                    data: new { Model = "BorrowedBook" },
                    archiveEndpoint: "archive-data",
                    entityEndpoint: "borrowed-books",
                    apiKey: apiKey,
                    schoolId: schoolId.Value,
                    objectId: entityId,
                    module: _module
                );
                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<BorrowedBook>(result.DataJson);
                    await InitializeAsync();
                    // After the reload, the filter bar is set to the archived borrow's year and
                    // term, looked up in the current SchoolYears and SchoolTerms. Either becomes
                    // null if nothing matches.
                    SelectedYear = SchoolYears?.FirstOrDefault(e => e.Id == br.YearId);
                    SelectedTerm = SchoolTerms?.FirstOrDefault(e => e.Id == br.TermId);
                    MessageBox.Show(result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                br.IsBusy = false;
                br.IsVisible = true;
                _isInitialized = true;
            }
        }
        /// <summary>
        /// Restores an archived borrow through "recover-data". Like archiving, it reselects the
        /// borrow's year and term after the reload.
        /// </summary>
        [RelayCommand]
        public async Task UnarchiveBorrowData(BorrowModel br)
        {
            try
            {
                br.IsVisible = false;
                br.IsBusy = true;
                _isInitialized = false;
                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var entityId = br.Id;
                if (string.IsNullOrWhiteSpace(apiKey) || !schoolId.HasValue || schoolId <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                var result = await ApiDataRecoveryHelper.UnarchiveAndSyncAsync(
                    data: new { Model = "BorrowedBook" },
                    recoveryEndpoint: "recover-data",
                    entityEndpoint: "borrowed-books",
                    apiKey: apiKey,
                    schoolId: schoolId.Value,
                    objectId: entityId,
                    module: _module
                );
                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<BorrowedBook>(result.DataJson);
                    await InitializeAsync();
                    SelectedYear = SchoolYears?.FirstOrDefault(e => e.Id == br.YearId);
                    SelectedTerm = SchoolTerms?.FirstOrDefault(e => e.Id == br.TermId);
                    MessageBox.Show(result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                br.IsBusy = false;
                br.IsVisible = true;
                _isInitialized = true;
            }
        }
    }
}
