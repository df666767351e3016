/*
 * Wraps a Class entity for the UI. Most data properties read and write straight through to the
 * entity and raise change notifications, so edits land on the entity itself. Edit-form selections
 * live in generated observable properties. Changing EditSubject starts a debounced reload of
 * EditCourseUnits, filtered by subject, with each unit pre-ticked if its id appears in the
 * comma-separated CourseUnitsIds. The archive flag drives two visibility strings.
 */
using SchoolUI.Data.Entities;
using SchoolUI.Utilities;
using System.Text.Json.Serialization;
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;

namespace SchoolUI.Models;

public partial class SchoolClassModel : ObservableObject
{
    public Class Entity { get; }

    [ObservableProperty] bool showDetails;
    [ObservableProperty] bool showEditForm;
    [ObservableProperty] bool isBusy;

    [ObservableProperty] string editClassName;
    [ObservableProperty] SubjectModel editSubject;
    [ObservableProperty] StreamModel editStream;
    [ObservableProperty] EmployeeModel editEmployee;
    [ObservableProperty] YearLevelModel editYearLevel;
    [ObservableProperty] ClassroomModel editClassroom;

    [ObservableProperty]
    private bool isVisible = true;
    [ObservableProperty]
    private string isEditing = "Visible";
    [ObservableProperty]
    private string isFormOn = "Collapsed";
    /// <summary>
    /// Belongs to the most recent course-unit reload and is replaced on each call, so an earlier
    /// reload can be cancelled.
    /// </summary>
    private System.Threading.CancellationTokenSource? _ecrsFilterCts;

    public SchoolClassModel(Class entity)
    {
        Entity = entity;
    }

    /// <summary>
    /// The returned task is discarded, so the setter does not wait for the reload to finish.
    /// </summary>
    partial void OnEditSubjectChanged(SubjectModel? value)
    {
        _ = LoadEditCrsAsync();
    }
    public async Task LoadEditCrsAsync()
    {
        // Cancelling the previous source makes an earlier call that is still waiting throw
        // OperationCanceledException and stop, so only the latest selection fills the list.
        _ecrsFilterCts?.Cancel();
        _ecrsFilterCts = new System.Threading.CancellationTokenSource();
        var token = _ecrsFilterCts.Token;
        try
        {
            // A 300 ms debounce: when the subject changes several times within this window, only
            // the last call gets past this point.
            await Task.Delay(300, token);

            // The subject is read after the delay, so it reflects the current selection rather
            // than the one that started the call.
            var selectedSubjectId = EditSubject?.Id;

            var allCourseUnits = await AppDataHelper.GetAllCourseUnitsAsync();
            // A newer call may have started during the fetch, and this check stops a stale list
            // from overwriting it; no awaits follow this point.
            token.ThrowIfCancellationRequested();
            // A null or zero subject id turns off filtering and shows every unit; subject 4 keeps
            // only units whose SubjectId is 4.
            var crsLst = allCourseUnits
                .Where(b => !selectedSubjectId.HasValue || selectedSubjectId == 0 || b.SubjectId == selectedSubjectId)
                .Select(x => new CourseUnitModel(x))
                .ToList();
            EditCourseUnits = new ObservableCollection<CourseUnitModel>(crsLst);

            // Turns "3, 7,,x,3" into {3,7}: empty entries are dropped, entries are trimmed,
            // non-numeric ones are skipped and duplicates collapse.
            var selectedIds = (CourseUnitsIds ?? "")
                .Split(',', StringSplitOptions.RemoveEmptyEntries)
                .Select(x => { return int.TryParse(x.Trim(), out var v) ? v : (int?)null; })
                .Where(x => x.HasValue)
                .Select(x => x!.Value)
                .ToHashSet();

            // Every listed unit gets an explicit value, so units missing from the stored ids are
            // unticked.
            foreach (var crs in EditCourseUnits ?? Enumerable.Empty<CourseUnitModel>())
                crs.IsEditSelected = selectedIds.Contains(crs.Id);
        }
        catch (OperationCanceledException) { }
    }

    [ObservableProperty]
    private ObservableCollection<TimeTableModel> timeTables = [];
    [ObservableProperty]
    private ObservableCollection<CourseUnitModel> editCourseUnits;

    // Data layer binding
    public int Id => Entity.Id;

    public bool IsPlaceholder { get; set; } = false;
    /// <summary>
    /// Writes Entity.Id but raises a notification only for ClassId, not for Id.
    /// </summary>
    public int ClassId { get => Entity.Id; set { Entity.Id = value; OnPropertyChanged(nameof(ClassId)); } }

    public int? GradeId { get => Entity.GradeId; set { Entity.GradeId = value; OnPropertyChanged(nameof(GradeId)); } }
    public string? GradeName { get => Entity.GradeName; set { Entity.GradeName = value; OnPropertyChanged(nameof(GradeName)); } }

    public int? SubjectId { get => Entity.SubjectId; set { Entity.SubjectId = value; OnPropertyChanged(nameof(SubjectId)); } }
    public string? SubjectName { get => Entity.SubjectName; set { Entity.SubjectName = value; OnPropertyChanged(nameof(SubjectName)); } }

    public int? TeacherId { get => Entity.ClassTeacherId; set { Entity.ClassTeacherId = value; OnPropertyChanged(nameof(TeacherId)); } }
    public string? TeacherNames { get => Entity.TeacherNames; set { Entity.TeacherNames = value; OnPropertyChanged(nameof(TeacherNames)); } }

    public int? ClassroomId { get => Entity.ClassroomId; set { Entity.ClassroomId = value; OnPropertyChanged(nameof(ClassroomId)); } }
    public string? RoomName { get => Entity.RoomName; set { Entity.RoomName = value; OnPropertyChanged(nameof(RoomName)); } }

    public string? ClassName { get => Entity.ClassName; set { Entity.ClassName = value; OnPropertyChanged(nameof(ClassName)); } }

    public int? CourseUnitsCount { get => Entity.CourseUnitsCount; set { Entity.CourseUnitsCount = value; OnPropertyChanged(nameof(CourseUnitsCount)); } }
    public string? CourseUnitsNames { get => Entity.CourseUnitsNames; set { Entity.CourseUnitsNames = value; OnPropertyChanged(nameof(CourseUnitsNames)); } }
    public string? CourseUnitsIds { get => Entity.CourseUnitsIds; set { Entity.CourseUnitsIds = value; OnPropertyChanged(nameof(CourseUnitsIds)); } }

    /// <summary>
    /// Subject "Math" with grade "S1" gives "Math, S1", "Math" with a null grade gives "Math", and
    /// two null or blank names give null. No notification is raised when either name changes.
    /// </summary>
    public string? DisplayClass => !string.IsNullOrWhiteSpace(SubjectName) || !string.IsNullOrWhiteSpace(GradeName) ? SubjectName + ((SubjectName != null && GradeName != null) ? ", " : "") + GradeName : null;

    /// <summary>
    /// ShowBox and ShowRecover are derived from this value, so they are notified here as well.
    /// </summary>
    public string? IsArchived { get => Entity.IsArchived; set { Entity.IsArchived = value; OnPropertyChanged(nameof(IsArchived)); OnPropertyChanged(nameof(ShowBox)); OnPropertyChanged(nameof(ShowRecover)); } }

    public int? StreamId { get => Entity.StreamId; set { Entity.StreamId = value; OnPropertyChanged(nameof(StreamId)); } }
    public string? StreamName { get => Entity.StreamName; set { Entity.StreamName = value; OnPropertyChanged(nameof(StreamName)); } }

    public DateTime? CreatedAt { get => Entity.CreatedAt; set { Entity.CreatedAt = value; OnPropertyChanged(nameof(CreatedAt)); } }
    public DateTime? UpdatedAt { get => Entity.UpdatedAt; set { Entity.UpdatedAt = value; OnPropertyChanged(nameof(UpdatedAt)); } }

    /// <summary>
    /// The comparison ignores case. A null or any other value collapses both ShowBox and
    /// ShowRecover.
    /// </summary>
    [JsonIgnore] public string ShowBox => IsArchived?.ToLower() == "no" ? "Visible" : "Collapsed";
    [JsonIgnore] public string ShowRecover => IsArchived?.ToLower() == "yes" ? "Visible" : "Collapsed";

}
