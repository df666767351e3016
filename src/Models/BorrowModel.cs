/*
 * Wraps a BorrowedBook entity as an observable object for data binding. The core properties read
 * and write straight through to the entity and raise change notifications, including notifications
 * for the display properties derived from them. A second group of generated observable properties
 * holds per-row UI state and the selections of an edit form. Three loaders fetch the full lists of
 * terms, students or books through AppDataHelper, keep the full or filtered lists, and pick a
 * selection. Changing the filter text or the chosen year re-runs the matching loader through the
 * generated change hooks.
 */
#region NAMESPACES
using System.Collections.ObjectModel;
using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data.Entities;
using SchoolUI.Utilities;
#endregion

namespace SchoolUI.Models;

public partial class BorrowModel : ObservableObject
{
    //--
    public BorrowedBook Entity { get; }
    //--
    public BorrowModel(BorrowedBook entity) { Entity = entity; }
    //--

    #region CORE-PROPS
    public int Id => Entity.Id;
    /// <summary>
    /// Each setter writes to the entity first and then raises the notification. The model keeps no
    /// copy of these values, so changes made directly on Entity elsewhere are not announced.
    /// </summary>
    public int? StudentId { get => Entity.StudentId; set { Entity.StudentId = value; OnPropertyChanged(); } }
    public string? StudentNames { get => Entity.StudentNames; set { Entity.StudentNames = value; OnPropertyChanged(); } }
    public int? YearId { get => Entity.AcademicYearId; set { Entity.AcademicYearId = value; OnPropertyChanged(); } }
    public string? Year { get => Entity.YearName; set { Entity.YearName = value; OnPropertyChanged(); } }
    public int? TermId { get => Entity.AcademicTermId; set { Entity.AcademicTermId = value; OnPropertyChanged(); } }
    public int? TermNumber { get => Entity.TermNumber; set { Entity.TermNumber = value; OnPropertyChanged(); } }
    public int? BookId { get => Entity.BookId; set { Entity.BookId = value; OnPropertyChanged(); } }
    public string? BookTitle { get => Entity.BookTitle; set { Entity.BookTitle = value; OnPropertyChanged(); } }
    public string? BoDate { get => Entity.BorrowedDate; set { Entity.BorrowedDate = value; OnPropertyChanged(); } }
    public string? DueDate { get => Entity.DueDate; set { Entity.DueDate = value; OnPropertyChanged(); } }
    public string? DateReturned { get => Entity.DateReturned; set { Entity.DateReturned = value; OnPropertyChanged(); } }
    /// <summary>
    /// StatusColor is also notified here because it is computed from IsReturned.
    /// </summary>
    public string? IsReturned { get => Entity.IsReturned; set { Entity.IsReturned = value; OnPropertyChanged(); OnPropertyChanged(nameof(StatusColor)); } }
    /// <summary>
    /// The match is exact and case-sensitive, so "yes", null or any other value gives OrangeRed.
    /// </summary>
    public string StatusColor => IsReturned == "Yes" ? "LightGreen" : "OrangeRed";
    public int? LateFee { get => Entity.LateFee; set { Entity.LateFee = value; OnPropertyChanged(); } }
    public int? CurrLateFee { get => Entity.CurrentLateFee; set { Entity.CurrentLateFee = value; OnPropertyChanged(); } }
    /// <summary>
    /// ShowBox and ShowRecover compare case-insensitively, so "NO" counts as "no". A null
    /// IsArchived collapses both. JsonIgnore keeps these view-only strings out of JSON output.
    /// </summary>
    [JsonIgnore] public string ShowBox { get { if (IsArchived?.ToLower() == "no") return "Visible"; else return "Collapsed"; } }
    [JsonIgnore] public string ShowRecover { get { if (IsArchived?.ToLower() == "yes") return "Visible"; else return "Collapsed"; } }
    /// <summary>
    /// Both visibility properties depend on this value, so each one is notified after the entity is
    /// updated.
    /// </summary>
    public string? IsArchived { get => Entity.IsArchived; set { Entity.IsArchived = value; OnPropertyChanged(); OnPropertyChanged(nameof(ShowBox)); OnPropertyChanged(nameof(ShowRecover)); } }
    public DateTime? CreatedAt { get => Entity.CreatedAt; set { Entity.CreatedAt = value; OnPropertyChanged(); } }
    public DateTime? UpdatedAt { get => Entity.UpdatedAt; set { Entity.UpdatedAt = value; OnPropertyChanged(); } }
    //--
    #endregion

    #region DATA-RELATED
    [ObservableProperty] string height = "46";
    [ObservableProperty] bool isVisible = true;
    [ObservableProperty] bool showDetails;
    [ObservableProperty] bool showEditForm;
    [ObservableProperty] bool isBusy;
    [ObservableProperty] string isEditing = "Visible";
    [ObservableProperty] string isFormOn = "Collapsed";
    /// <summary>
    /// Edit-form selections are held separately from the entity, and nothing in this class writes
    /// them back to Entity.
    /// </summary>
    [ObservableProperty] BookModel? editBook;
    [ObservableProperty] StudentModel? editStudent;
    [ObservableProperty] DateTime? editDate;
    [ObservableProperty] DateTime? editDueDate;
    [ObservableProperty] int? editLateFee;
    [ObservableProperty] string? editFilterBorrowStudent;
    [ObservableProperty] string? editFilterBooks;
    [ObservableProperty] bool editReturn;
    [ObservableProperty] ObservableCollection<SchoolYearModel>? editYears;
    [ObservableProperty] SchoolYearModel? editYear;
    [ObservableProperty] ObservableCollection<SchoolTermModel>? allSchoolTerms;
    [ObservableProperty] ObservableCollection<SchoolTermModel>? editTerms;
    [ObservableProperty] SchoolTermModel? editTerm;
    [ObservableProperty] ObservableCollection<StudentModel>? editStudents;
    /// <summary>
    /// The Def lists hold the unfiltered results, and the Edit lists hold the filtered view shown
    /// for picking.
    /// </summary>
    [ObservableProperty] ObservableCollection<StudentModel>? defStudents;
    [ObservableProperty] ObservableCollection<BookModel>? editBooks;
    [ObservableProperty] ObservableCollection<BookModel>? defBooks;
    //--
    #endregion

    #region DATA-LOADERS-EDIT
    public async Task LoadEditYearTermsAsync()
    {
        // Terms are fetched again on every call and also stored unfiltered in AllSchoolTerms.
        var schoolTerms = (await AppDataHelper.GetAllTermsAsync()).Select(s => new SchoolTermModel(s)).ToList();
        AllSchoolTerms = new ObservableCollection<SchoolTermModel>(schoolTerms);
        int? selectedYearId = EditYear?.Id;
        // With no year chosen, or a year whose Id is -1, every term is kept. For example,
        // EditYear.Id 3 keeps only the terms whose YearId is 3.
        var filteredTerms = schoolTerms.Where(b => !selectedYearId.HasValue || selectedYearId.Value == -1 || (b.YearId == selectedYearId.Value)).ToList();
        EditTerms = new ObservableCollection<SchoolTermModel>(filteredTerms);
        // The term matching the record's own TermId is preferred, then the first filtered term. If
        // the list is empty, EditTerm is left null.
        var studTerm = EditTerms?.FirstOrDefault(t => t.Id == TermId);
        EditTerm = studTerm;
        if (EditTerm == null && EditTerms.Any())
            EditTerm = EditTerms.First();
    }
    public async Task LoadEditStudentsAsync()
    {
        var allStudents = (await AppDataHelper.GetAllStudentsAsync()).Select(s => new StudentModel(s)).ToList();
        DefStudents = new ObservableCollection<StudentModel>(allStudents);
        // The filter is trimmed and lowercased, and names are lowercased before the Contains
        // check, so " ann " matches FirstName "Joanne".
        string searchTextCharTwo = (EditFilterBorrowStudent ?? string.Empty).Trim().ToLower();
        var editStudents = allStudents.Where(b => string.IsNullOrWhiteSpace(searchTextCharTwo) || (b.FirstName?.ToLower().Contains(searchTextCharTwo) ?? false) || (b.LastName?.ToLower().Contains(searchTextCharTwo) ?? false)).ToList();
        EditStudents = new ObservableCollection<StudentModel>(editStudents);
        // The first match is preselected so that a non-empty filter always shows a selection.
        if (EditStudents.Any())
            EditStudent = EditStudents.First();
        else
            EditStudent = null;
        // With an empty filter, the first-item pick is replaced by the record's own student. This
        // gives null if StudentId matches no student.
        if (string.IsNullOrWhiteSpace(searchTextCharTwo))
        {
            int? studId = StudentId;
            var student = DefStudents?.FirstOrDefault(s => s.Id == studId);
            EditStudent = student;
        }
    }
    public async Task LoadEditBooksAsync()
    {
        var allBooks = (await AppDataHelper.GetAllBooksAsync()).Select(b => new BookModel(b)).ToList();
        DefBooks = new ObservableCollection<BookModel>(allBooks);
        string searchTextCharTwo = (EditFilterBooks ?? string.Empty).Trim().ToLower();
        // Only the title is searched, using the same trim and lowercase matching as the student
        // filter.
        var editBooks = allBooks.Where(b => string.IsNullOrWhiteSpace(searchTextCharTwo) || (b.Title?.ToLower().Contains(searchTextCharTwo) ?? false)).ToList();
        EditBooks = new ObservableCollection<BookModel>(editBooks);
        if (EditBooks.Any())
            EditBook = EditBooks.First();
        else
            EditBook = null;
        // As with students, an empty filter restores the record's own book, or null if BookId is
        // not found.
        if (string.IsNullOrWhiteSpace(searchTextCharTwo))
        {
            int? bookId = BookId;
            var book = DefBooks?.FirstOrDefault(b => b.Id == bookId);
            EditBook = book;
        }
    }
    //--
    partial void OnEditFilterBorrowStudentChanged(string? value) => LoadEditStudentsAsync();
    partial void OnEditFilterBooksChanged(string? value) => LoadEditBooksAsync();
    partial void OnEditYearChanged(SchoolYearModel? value) => LoadEditYearTermsAsync();
    //--
    #endregion

}
