/*
 * Backs a library page. It copies school years, terms, students and books from AppCache into
 * observable collections, filters books and student lookups as the user types, and switches which
 * panels and forms are shown. InitializeAsync reloads the cache, fills the year and term pickers
 * with a "Select" placeholder (Id -1), and chooses default selections. It then sets _isInitialized
 * and awaits the book and borrow loads. The generated change hooks start reloads only once that
 * flag is set. Each debounced filter owns a CancellationTokenSource, so a newer change cancels a
 * pending older run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SchoolUI.Data.Entities;
using SchoolUI.Models;
using SchoolUI.Utilities;

namespace garratro.PageModels
{
    public partial class LibraryPageModel : ObservableObject
    {
        /// <summary>
        /// SchoolYears holds the placeholder plus every cached year. AddYear and SelectedYear start
        /// on the same default but change separately afterwards.
        /// </summary>
        [ObservableProperty] private ObservableCollection<SchoolYearModel> schoolYears;
        [ObservableProperty] private SchoolYearModel addYear;
        [ObservableProperty] private SchoolYearModel selectedYear;
        /// <summary>
        /// AllSchoolTerms is the full term list with the placeholder. SchoolTerms and
        /// SchoolTermsTwo start as separate collections over the same term objects.
        /// </summary>
        [ObservableProperty] private ObservableCollection<SchoolTermModel> allSchoolTerms;
        [ObservableProperty] private ObservableCollection<SchoolTermModel> schoolTerms;
        [ObservableProperty] private ObservableCollection<SchoolTermModel> schoolTermsTwo;
        [ObservableProperty] private SchoolTermModel addTerm;
        [ObservableProperty] private SchoolTermModel selectedTerm;
        /// <summary>
        /// Students holds the current name matches for the borrow form, while AllStudents holds
        /// every cached student.
        /// </summary>
        [ObservableProperty] private ObservableCollection<StudentModel> students;
        [ObservableProperty] private ObservableCollection<StudentModel> allStudents;
        [ObservableProperty] private StudentModel selectedStudent;
        [ObservableProperty] private StudentModel addStudent;
        [ObservableProperty] private ObservableCollection<BookModel> books;
        [ObservableProperty] private ObservableCollection<BookModel> allBooks;
        [ObservableProperty] private BookModel addBook;
        [ObservableProperty] private ObservableCollection<BorrowModel> borrows;
        [ObservableProperty] private bool isBookFormVisible;
        [ObservableProperty] private bool isBorrowFormVisible;
        [ObservableProperty] private bool isBorrowedBooksContainerVisible;
        [ObservableProperty] private bool isBusy;
        [ObservableProperty] private bool isFilterBusy;
        /// <summary>
        /// Gates the partial change hooks. Assignments made during InitializeAsync before this
        /// turns true start no reloads.
        /// </summary>
        private bool _isInitialized = false;



        // Input fields

        [ObservableProperty] private bool includeArchivedBook = false;
        [ObservableProperty] private bool includeArchivedBorrow = false;
        [ObservableProperty] private string? message;
        [ObservableProperty] private string? title;
        [ObservableProperty] private string? author;
        [ObservableProperty] private int? pubYear;
        [ObservableProperty] private string? isbn;
        [ObservableProperty] private int? copies;
        [ObservableProperty] private string? searchBooksText;
        [ObservableProperty] private string? searchBorrowText;
        /// <summary>
        /// Holds the base64 text produced by AddImageAsync, or null when no image was picked.
        /// </summary>
        [ObservableProperty] private string? image;
        [ObservableProperty] private int? lateFee;
        [ObservableProperty] private bool displayBorrowList;
        [ObservableProperty] private string? filterBorrowStudent;
        [ObservableProperty] private string? filterBooks;
        [ObservableProperty] private bool isRefreshBusy;
        /// <summary>
        /// Set by ToggleDetails and cleared by CloseDetails, together with IsDetailsVisible.
        /// </summary>
        [ObservableProperty] private BookModel? selectedDetail;
        [ObservableProperty] private bool isDetailsVisible;
        [ObservableProperty] private BorrowModel? selectedDetailTwo;
        [ObservableProperty] private bool isDetailsVisibleTwo;
        [ObservableProperty] private BitmapSource? previewSource;




        /// <summary>
        /// Clears both the local and cache flags so the early-return guard in InitializeAsync lets
        /// the full rebuild run again.
        /// </summary>
        [RelayCommand]
        public async Task Refresh()
        {
            IsRefreshVisible = false;
            IsRefreshBusy = true;
            _isInitialized = false;
            AppCache.IsInitialized = false;
            await CacheInitializer.InitializeAsync();
            await InitializeAsync();
            IsRefreshVisible = true;
            IsRefreshBusy = false;
        }



        /// <summary>
        /// The cache is reloaded on every call, even when this model is already initialized; the
        /// guard only skips rebuilding the collections.
        /// </summary>
        public async Task InitializeAsync()
        {
            AppCache.IsInitialized = false;
            await CacheInitializer.InitializeAsync();
            // This 1.5 second wait runs before the guard, so repeated calls still pay it.
            await Task.Delay(1500);

            if (_isInitialized) return;


            var years = AppCache.Years.Select(e => new SchoolYearModel(e)).ToList();
            // A placeholder with Id -1 shown as "Select" is put at index 0 so the picker has an
            // unselected entry.
            var firstYear = new SchoolYearModel(new SchoolYear { Id = -1, YearName = "Select" });
            years.Insert(0, firstYear);
            SchoolYears = new ObservableCollection<SchoolYearModel>(years);

            // Prefers the first year whose IsCurrent is "Yes" in any case, then the first
            // non-placeholder year. With no cached years, the result is null.
            var selectedYr = SchoolYears.FirstOrDefault(y => string.Equals(y.IsCurrent, "Yes", StringComparison.OrdinalIgnoreCase)) ??
                    SchoolYears.FirstOrDefault(x => x.Id != -1);
            SelectedYear = selectedYr;
            AddYear = selectedYr;

            var terms = AppCache.Terms.Select(e => new SchoolTermModel(e)).ToList();
            var firstTerm = new SchoolTermModel(new SchoolTerm { Id = -1, Summary = "Select" });
            terms.Insert(0, firstTerm);
            AllSchoolTerms = new ObservableCollection<SchoolTermModel>(terms);
            // New collections are built from the same items, so adding to or removing from one
            // list leaves the others unchanged, though the term objects are shared.
            SchoolTerms = new ObservableCollection<SchoolTermModel>(AllSchoolTerms);
            SchoolTermsTwo = new ObservableCollection<SchoolTermModel>(AllSchoolTerms);

            // Picks the default term by the same rule as the year: current first, then first real
            // term, else null.
            var selectedTr = SchoolTerms.FirstOrDefault(y => string.Equals(y.IsCurrent, "Yes", StringComparison.OrdinalIgnoreCase)) ??
                    SchoolTerms.FirstOrDefault(x => x.Id != -1);
            SelectedTerm = selectedTr;
            AddTerm = selectedTr;

            var list = AppCache.Students.Select(e => new StudentModel(e)).ToList();
            AllStudents = new ObservableCollection<StudentModel>(list);


            // From here on, changes to the bound filter and selection properties start reloads
            // through the hooks below.
            _isInitialized = true;
            // Both loads are awaited here, unlike in the hooks, which start them without waiting.
            await LoadBooksAsync();
            await LoadBoBookAsync();
        }





        /// <summary>
        /// Any Height other than "auto" becomes "auto"; only "auto" collapses to "46".
        /// </summary>
        [RelayCommand]
        private void ToggleHeight(BorrowModel cls)
        {
            cls.Height = cls.Height == "auto" ? "46" : "auto";
        }
        private CancellationTokenSource? _filterCts;
        private async Task LoadFilterBooksAsync()
        {
            // Cancelling the earlier token makes its pending delay throw, so only the last change
            // within 300 ms applies. For example, typing "a" then "b" quickly leaves only the "ab"
            // run to set AllBooks.
            _filterCts?.Cancel();
            _filterCts = new CancellationTokenSource();
            var token = _filterCts.Token;

            try
            {
                await Task.Delay(300, token);
                string? filter = FilterBooks?.Trim().ToLower();
                // A null, empty or whitespace-only filter gives no books. Otherwise a title must
                // contain the lowercased filter, and books without a title never match.
                var filtered = string.IsNullOrEmpty(filter)
                    ? new List<BookModel>()
                    : AppCache.Books.Select(b => new BookModel(b)).ToList()
                       .Where(b => b.Title?.ToLower().Contains(filter) == true)
                       .ToList();

                // Checked before assigning so that a run cancelled after its delay does not
                // overwrite newer results.
                token.ThrowIfCancellationRequested();
                AllBooks = new ObservableCollection<BookModel>(filtered);
                // AddBook becomes the first match, or null when nothing matched.
                AddBook = AllBooks.FirstOrDefault();
            }
            catch (OperationCanceledException) { }
        }

        /// <summary>
        /// Has no delay or cancellation, so it rebuilds the match list on each FilterBorrowStudent
        /// change.
        /// </summary>
        private async Task LoadStudentsAsync()
        {
            var allStudents = AppCache.Students.Select(s => new StudentModel(s)).ToList();
            string? filter = FilterBorrowStudent?.Trim().ToLower();

            // An empty filter gives no students. Matches are limited to students who are not
            // archived and whose Names contain the filter, ignoring case.
            var filteredStudents = string.IsNullOrEmpty(filter)
                ? new List<StudentModel>()
                : allStudents
                    .Where(s => !s.Archived &&
                                !string.IsNullOrEmpty(s.Names) &&
                                s.Names.ToLower().Contains(filter))
                    .ToList();

            Students = new ObservableCollection<StudentModel>(filteredStudents);
            AddStudent = Students.FirstOrDefault();
        }



        /// <summary>
        /// Shows the books container and hides the borrowed-books one. ToggleActivityVisibility is
        /// its mirror, with the brush pairs swapped.
        /// </summary>
        [RelayCommand]
        private void ToggleBooksVisibility()
        {
            Acolor = Brushes.Transparent; Tcolorone = Brushes.DarkCyan;
            Bcolor = Brushes.DarkCyan; Tcolortwo = Brushes.White;
            IsBooksContainerVisible = true;
            IsBorrowedBooksContainerVisible = false;
        }


        [RelayCommand]
        private void ToggleActivityVisibility()
        {
            Acolor = Brushes.DarkCyan; Tcolorone = Brushes.White;
            Bcolor = Brushes.Transparent; Tcolortwo = Brushes.DarkCyan;
            IsBooksContainerVisible = false;
            IsBorrowedBooksContainerVisible = true;
        }

        /// <summary>
        /// ShowBookVisibility and ShowBorrowVisibility mirror each other. The shown list gets White
        /// with Black text, and the other gets Gray with White text.
        /// </summary>
        [RelayCommand]
        private void ShowBookVisibility()
        {
            DisplayBooksList = true;
            ActiveBooks = Colors.White; ActiveBooksText = Colors.Black;

            DisplayBorrowList = false;
            ActiveBorrow = Colors.Gray; ActiveBorrowText = Colors.White;
        }

        [RelayCommand]
        private void ShowBorrowVisibility()
        {
            DisplayBooksList = false;
            ActiveBooks = Colors.Gray; ActiveBooksText = Colors.White;
            DisplayBorrowList = true;
            ActiveBorrow = Colors.White; ActiveBorrowText = Colors.Black;
        }
        [RelayCommand]
        private void ToggleBookFormVisibility()
        {
            IsBookFormVisible = !IsBookFormVisible;
        }
        [RelayCommand]
        private void ToggleBorrowFormVisibility()
        {
            IsBorrowFormVisible = !IsBorrowFormVisible;
        }

        /// <summary>
        /// Used only by LoadBooksAsync, which debounces with a shorter 100 ms delay.
        /// </summary>
        private CancellationTokenSource? _boFilterCts;
        private async Task LoadBooksAsync()
        {
            _boFilterCts?.Cancel();
            _boFilterCts = new CancellationTokenSource();
            var token = _boFilterCts.Token;

            try
            {
                await Task.Delay(100, token);

                // The busy flags change only after the delay, so a run cancelled while waiting
                // leaves them as they were.
                IsFilterBusy = true;
                IsScreenBusy = false;

                string? searchText = SearchBooksText?.Trim().ToLower();

                var allBooks = AppCache.Books.Select(b => new BookModel(b)).ToList();

                var filtered = allBooks.Where(b =>
                {
                    // A book passes when archived books are included or its IsArchived is not
                    // "yes" in any case. A null IsArchived counts as not archived.
                    bool includeArchived = IncludeArchivedBook || b.IsArchived?.ToLower() != "yes";

                    // A blank search matches everything. Otherwise title, ISBN, author or year
                    // text must contain it, so "19" matches a 1999 book as well as a title
                    // containing "19".
                    bool searchMatch = string.IsNullOrWhiteSpace(searchText) ||
                        (b.Title?.ToLower().Contains(searchText) == true) ||
                        (b.ISBN?.ToLower().Contains(searchText) == true) ||
                        (b.Author?.ToLower().Contains(searchText) == true) ||
                        (b.Year?.ToString().Contains(searchText) == true);

                    return includeArchived && searchMatch;
                }).ToList();

                token.ThrowIfCancellationRequested();

                Books = new ObservableCollection<BookModel>(filtered);

                IsScreenBusy = true;
                IsFilterBusy = false;
            }
            catch (OperationCanceledException) { }
        }

        /// <summary>
        /// Resets the button before picking. A non-blank result is stored and turns the button
        /// green; anything else clears Image.
        /// </summary>
        [RelayCommand]
        private async Task AddImageAsync()
        {
            ImageButtonText = "Select Image";
            ImageButtonColor = Colors.Gray;

            string base64 = await ImageHelper.PickAndConvertToBase64Async();
            if (!string.IsNullOrWhiteSpace(base64))
            {
                ImageButtonText = "Image Selected";
                ImageButtonColor = Colors.Green;
                Image = base64;
            }
            else
            {
                ImageButtonText = "Select Image";
                ImageButtonColor = Colors.Gray;
                Image = null;
            }
        }

        /// <summary>
        /// Works like AddImageAsync but on the book's edit fields. The label starts as "Update
        /// Cover Image", yet an empty pick leaves it reading "Select Image".
        /// </summary>
        [RelayCommand]
        public async Task UpdateImage(BookModel bk)
        {
            bk.EditImageButtonText = "Update Cover Image";
            bk.EditImageButtonColor = Colors.Gray;

            string base64 = await ImageHelper.PickAndConvertToBase64Async();
            if (!string.IsNullOrWhiteSpace(base64))
            {
                bk.EditImageButtonText = "Image Selected";
                bk.EditImageButtonColor = Colors.Green;
                bk.EditImage = base64;
            }
            else
            {
                bk.EditImageButtonText = "Select Image";
                bk.EditImageButtonColor = Colors.Gray;
                bk.EditImage = null;
            }
        }




        /// <summary>
        /// Does nothing while Books is null. Otherwise it always opens the details rather than
        /// toggling them.
        /// </summary>
        [RelayCommand]
        private void ToggleDetails(BookModel cls)
        {
            if (Books == null) return;
            SelectedDetail = cls;
            IsDetailsVisible = true;
        }

        [RelayCommand]
        private void CloseDetails()
        {
            IsDetailsVisible = false;
            SelectedDetail = null;
        }


        /// <summary>
        /// IsEditing and IsFormOn hold visibility strings and are kept opposite. Any IsEditing
        /// value other than "Visible" takes the else branch and closes the form.
        /// </summary>
        [RelayCommand]
        private async Task ToggleEdit(BookModel bk)
        {
            if (bk == null) return;

            if (bk.IsEditing == "Visible")
            {
                bk.IsEditing = "Collapsed"; bk.IsFormOn = "Visible";
                // Copies the current values into the Edit fields so the form opens on the saved
                // data; closing copies nothing back.
                bk.EditTitle = bk.Title; bk.EditAuthor = bk.Author; bk.EditPubYear = bk.Year;
                bk.EditCopies = bk.TCopies; bk.EditIsbn = bk.ISBN;
                bk.EditImageButtonText = "Update Cover Image";
                bk.EditImageButtonColor = Colors.Gray;
            }
            else
            {
                bk.IsEditing = "Visible"; bk.IsFormOn = "Collapsed";
            }
        }



        private CancellationTokenSource? _ayrstFilterCts;
        private CancellationTokenSource? _syrstFilterCts;

        private CancellationTokenSource? _borrowFilterCts;

        /// <summary>
        /// These partial methods are the change hooks the ObservableProperty generator calls after
        /// a value changes. The loads they start are not awaited.
        /// </summary>
        partial void OnAddYearChanged(SchoolYearModel value)
        {
            if (_isInitialized)
            {
                LoadAddYearTermsAsync();
            }
        }

        /// <summary>
        /// A new selected year starts both a borrow reload and a reload of that year's terms.
        /// </summary>
        partial void OnSelectedYearChanged(SchoolYearModel value)
        {
            if (_isInitialized)
            {     
                LoadBoBookAsync();
                LoadSelectedYearTermsAsync();
            }
        }

        partial void OnSelectedTermChanged(SchoolTermModel value)
        {
            if (_isInitialized)
            {
                LoadBoBookAsync();
            }
        }

        partial void OnIncludeArchivedBookChanged(bool value)
        {
            if (_isInitialized)
            {
                LoadBooksAsync();
            }
        }

        partial void OnIncludeArchivedBorrowChanged(bool value)
        {
            if (_isInitialized)
            {
                LoadBoBookAsync();
            }
        }

        partial void OnSearchBooksTextChanged(string? value)
        {
            if (_isInitialized)
            {
                LoadBooksAsync();
            }
        }

        partial void OnSearchBorrowTextChanged(string? value)
        {
            if (_isInitialized)
            {
                 LoadBoBookAsync();
            }
        }

        /// <summary>
        /// The only hook without the _isInitialized check, so student matching works even before
        /// initialization finishes.
        /// </summary>
        partial void OnFilterBorrowStudentChanged(string? value)
        {
            LoadStudentsAsync();
        }

        partial void OnFilterBooksChanged(string? value)
        {
            if (_isInitialized)
            {
                LoadFilterBooksAsync();
            }
        }
    }
}
