/*
 * Wraps an ExitPermission entity as a bindable view model. Most properties read and write straight
 * through to the entity and raise a change notification, so edits made through bindings land on
 * the entity itself. Status also drives a derived color, and the archive flag drives two
 * visibility strings. A separate set of generated observable fields holds edit-form state.
 * Changing the search text reloads the full student list, filters it and picks a default student.
 */
using System.Collections.ObjectModel;
using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data.Entities;
using SchoolUI.Utilities;

namespace SchoolUI.Models;

public partial class ExitSlipModel : ObservableObject
{
    /// <summary>
    /// The wrapped entity. Setters change it in place, so any other holder of the same instance
    /// sees the edits.
    /// </summary>
    public ExitPermission Entity { get; }

    public ExitSlipModel(ExitPermission entity)
    {
        Entity = entity;
    }

    public int Id => Entity.Id;

    public int? StudentId
    {
        get => Entity.StudentId;
        set
        {
            Entity.StudentId = value;
            OnPropertyChanged(nameof(StudentId));
        }
    }

    /// <summary>
    /// Exposes the entity's AcademicYearId under a shorter name, and notifications use that name,
    /// YearId.
    /// </summary>
    public int? YearId
    {
        get => Entity.AcademicYearId;
        set
        {
            Entity.AcademicYearId = value;
            OnPropertyChanged(nameof(YearId));
        }
    }

    public string? YearName
    {
        get => Entity.YearName;
        set
        {
            Entity.YearName = value;
            OnPropertyChanged(nameof(YearName));
        }
    }

    public int? TermId
    {
        get => Entity.AcademicTermId;
        set
        {
            Entity.AcademicTermId = value;
            OnPropertyChanged(nameof(TermId));
        }
    }

    public int? TermNumber
    {
        get => Entity.TermNumber;
        set
        {
            Entity.TermNumber = value;
            OnPropertyChanged(nameof(TermNumber));
        }
    }

    public string? StudentNames
    {
        get => Entity.StudentNames;
        set
        {
            Entity.StudentNames = value;
            OnPropertyChanged(nameof(StudentNames));
        }
    }

    public int? IssuingEmployeeId
    {
        get => Entity.IssuingEmployeeId;
        set
        {
            Entity.IssuingEmployeeId = value;
            OnPropertyChanged(nameof(IssuingEmployeeId));
        }
    }

    public string? IssuingEmployeeNames
    {
        get => Entity.IssuingEmployeeNames;
        set
        {
            Entity.IssuingEmployeeNames = value;
            OnPropertyChanged(nameof(IssuingEmployeeNames));
        }
    }

    public string? Expiration
    {
        get => Entity.Expiration;
        set
        {
            Entity.Expiration = value;
            OnPropertyChanged(nameof(Expiration));
        }
    }

    public string? Status
    {
        get => Entity.Status;
        set
        {
            Entity.Status = value;
            OnPropertyChanged(nameof(Status));
            // StatusColor is computed from Status, so it has to be announced here as well, or
            // bound colors would keep the old value.
            OnPropertyChanged(nameof(StatusColor));
        }
    }

    /// <summary>
    /// Matches exact, case-sensitive strings, so "active" or a null Status falls through to "Gray".
    /// </summary>
    public string StatusColor => Status switch
    {
        "Active" => "Green",
        "Overdue" => "Red",
        "Returned" => "Blue",
        "Returned Late" => "Orange",
        _ => "Gray"
    };

    /// <summary>
    /// Singular wrapper over the entity's SlipReasons field.
    /// </summary>
    public string? SlipReason
    {
        get => Entity.SlipReasons;
        set
        {
            Entity.SlipReasons = value;
            OnPropertyChanged(nameof(SlipReason));
        }
    }

    [ObservableProperty]
    private bool isVisible = true;

    public DateTime? CreatedAt
    {
        get => Entity.CreatedAt;
        set
        {
            Entity.CreatedAt = value;
            OnPropertyChanged(nameof(CreatedAt));
        }
    }

    public DateTime? UpdatedAt
    {
        get => Entity.UpdatedAt;
        set
        {
            Entity.UpdatedAt = value;
            OnPropertyChanged(nameof(UpdatedAt));
        }
    }

    public string IsArchived
    {
        get => Entity.IsArchived;
        set
        {
            Entity.IsArchived = value;
            OnPropertyChanged(nameof(IsArchived));
        }
    }

    /// <summary>
    /// Excluded from JSON. This is "Visible" only when IsArchived equals "no" ignoring case; null
    /// or any other value gives "Collapsed". ShowRecover does the same with "yes", so both can be
    /// collapsed at once.
    /// </summary>
    [JsonIgnore]
    public string ShowBox => IsArchived?.ToLower() == "no" ? "Visible" : "Collapsed";

    [JsonIgnore]
    public string ShowRecover => IsArchived?.ToLower() == "yes" ? "Visible" : "Collapsed";

    [ObservableProperty]
    private ObservableCollection<StudentModel> filStudents;

    [ObservableProperty]
    private ObservableCollection<StudentModel> defStudents;

    [ObservableProperty]
    private bool showDetails = false;

    [ObservableProperty]
    private bool showEditForm = false;

    [ObservableProperty]
    private bool isBusy = false;

    [ObservableProperty]
    private SchoolYearModel editYear;

    [ObservableProperty]
    private SchoolTermModel editTerm;

    [ObservableProperty]
    private EmployeeModel editEmployee;

    [ObservableProperty]
    private StudentModel editStudent;

    [ObservableProperty]
    private string editReason;

    [ObservableProperty]
    private string editSearchText;

    /// <summary>
    /// Discards the returned task, so the setter returns at once and each change to the search text
    /// starts its own reload.
    /// </summary>
    partial void OnEditSearchTextChanged(string value)
    {
        _ = LoadEditStudentsAsync();
    }



    /// <summary>
    /// Fetches every student on each call. It keeps the unfiltered list in DefStudents and the
    /// matches in FilStudents, then chooses EditStudent from them.
    /// </summary>
    public async Task LoadEditStudentsAsync()
    {
        var entityStudents = await AppDataHelper.GetAllStudentsAsync();
        var students = entityStudents.Select(x => new StudentModel(x)).ToList();

        DefStudents = new ObservableCollection<StudentModel>(students);

        // Null search text stays null, and text of only spaces trims to empty. Both count as "no
        // filter" below.
        var searchTextCharTwo = EditSearchText?.Trim().ToLower();

        var filStudent = students.Where(b =>
        {
            if (!string.IsNullOrWhiteSpace(searchTextCharTwo))
            {
                // A student matches if any name part contains the text, ignoring case, and null
                // name parts never match. For example, "an" matches the first name "Ann" or the
                // last name "Bryant".
                return (b.FirstName?.ToLower().Contains(searchTextCharTwo) ?? false) ||
                       (b.MiddleName?.ToLower().Contains(searchTextCharTwo) ?? false) ||
                       (b.LastName?.ToLower().Contains(searchTextCharTwo) ?? false);
            }
            return true;
        }).ToList();

        FilStudents = new ObservableCollection<StudentModel>(filStudent);

        // Defaults the selection to the first match, or to null when nothing matches.
        if (FilStudents.Any())
        {
            EditStudent = FilStudents.First();
        }
        else
        {
            EditStudent = null;
        }

        // With no filter, the first-match default is replaced by the student this slip already
        // points to. If StudentId is null or not in the list, EditStudent ends up null.
        if (string.IsNullOrWhiteSpace(searchTextCharTwo))
        {
            var id = StudentId;
            EditStudent = DefStudents?.FirstOrDefault(s => s.Id == id);
        }
    }

    [ObservableProperty]
    private string editExpiration;

    [ObservableProperty]
    private string editStatus;

    /// <summary>
    /// These two fields hold visibility strings ("Visible" or "Collapsed") rather than bools.
    /// </summary>
    [ObservableProperty]
    private string isEditing = "Visible";

    [ObservableProperty]
    private string isFormOn = "Collapsed";
}
