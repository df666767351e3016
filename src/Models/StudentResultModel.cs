/*
 * Wraps one StudentExam record for WPF binding: the exam fields are read and written straight
 * through the wrapped entity, and each setter raises a change notification. The fields marked
 * ObservableProperty hold state that lives only on this object, such as the edit-form inputs, the
 * progress-bar values, the busy and visibility flags, and the unit-mark collections. A few
 * read-only properties are derived from entity fields: a remarks text from Performance, a line
 * showing the record dates, and visibility strings from IsArchived.
 */
using System;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Text.Json.Serialization;
using System.Windows.Media;
using SchoolUI.Data.Entities;

namespace SchoolUI.Models;

public partial class StudentResultModel : ObservableObject
{
    [ObservableProperty] public string attendanceStats;  
    /// <summary>
    /// The CommunityToolkit source generator turns each marked field into a public property that
    /// raises change notifications. This row starts out visible.
    /// </summary>
    [ObservableProperty] private bool isVisible = true;
    [ObservableProperty] private ObservableCollection<StudentCourseUnitMarkModel> courseUnitMarks;
    [ObservableProperty] private ObservableCollection<UnitMarkModel> editUnitMarks;
    [ObservableProperty] private ObservableCollection<UnitMarkModel> unitMarks;
    [ObservableProperty] private ObservableCollection<UnitMarkModel> reportCardUnitMarks;
    /// <summary>
    /// These totals are nullable and are never computed in this class, so they stay null until a
    /// caller assigns them.
    /// </summary>
    [ObservableProperty] private int? unitsCount;
    [ObservableProperty] private int? creditUnitsCount;
    [ObservableProperty] private int? unitsMaxScoreTotal;
    [ObservableProperty] private int? unitsStudentScoreTotal;
    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private bool showDetails;
    [ObservableProperty] private bool showEditForm;
    [ObservableProperty] private SchoolYearModel editYear;
    [ObservableProperty] private SchoolTermModel editTerm;
    [ObservableProperty] private StudentClassModel editStudentClass;
    [ObservableProperty] private StudentModel editStudent;
    [ObservableProperty] private ExamModel editExam;
    [ObservableProperty] private int? editScore;
    [ObservableProperty] private string editGrade;
    [ObservableProperty] private int? editPerformance;
    [ObservableProperty] private int? editEffort;
    [ObservableProperty] private int? editBehavior;
    /// <summary>
    /// Visibility is held as the text "Visible" or "Collapsed". The display starts out visible and
    /// the form starts out collapsed.
    /// </summary>
    [ObservableProperty] private string isEditing = "Visible";
    [ObservableProperty] private string isFormOn = "Collapsed";
    [ObservableProperty] private double percentage;
    [ObservableProperty] private double barWidth;
    [ObservableProperty] private string percentageText;
    [ObservableProperty] private string competency;
    [ObservableProperty] private string selectedBehavior = "Exemplary";
    /// <summary>
    /// The bar stays gray until a caller assigns another brush.
    /// </summary>
    [ObservableProperty] private Brush barBrush = Brushes.Gray;
    /// <summary>
    /// Every pass-through property below reads and writes this instance, so edits made through the
    /// model change the entity itself.
    /// </summary>
    public StudentExam Entity { get; }
    public StudentResultModel(StudentExam entity) { Entity = entity; }
    /// <summary>
    /// Id has no setter, so the key can't be changed through the model.
    /// </summary>
    public int Id { get => Entity.Id; }
    public int? StudentId { get => Entity.StudentId; set { Entity.StudentId = value; OnPropertyChanged(); } }
    public string StudentNames { get => Entity.StudentNames; set { Entity.StudentNames = value; OnPropertyChanged(); } }
    public int? TaskId { get => Entity.TaskId; set { Entity.TaskId = value; OnPropertyChanged(); } }
    public string TaskName { get => Entity.TaskName; set { Entity.TaskName = value; OnPropertyChanged(); } }
    public string Year { get => Entity.TaskYear; set { Entity.TaskYear = value; OnPropertyChanged(); } }
    public int? TermNumber { get => Entity.TaskTerm; set { Entity.TaskTerm = value; OnPropertyChanged(); } }
    public int? TaskYearId { get => Entity.TaskYearId; set { Entity.TaskYearId = value; OnPropertyChanged(); } }
    public int? TaskTermId { get => Entity.TaskTermId; set { Entity.TaskTermId = value; OnPropertyChanged(); } }
    public int? StudentClassId { get => Entity.StudentClassId; set { Entity.StudentClassId = value; OnPropertyChanged(); } }
    public string TaskStartDate { get => Entity.TaskStartDate; set { Entity.TaskStartDate = value; OnPropertyChanged(); } }
    public string TaskEndDate { get => Entity.TaskEndDate; set { Entity.TaskEndDate = value; OnPropertyChanged(); } }
    public string TaskYearLevel { get => Entity.TaskYearLevel; set { Entity.TaskYearLevel = value; OnPropertyChanged(); } }
    public string TaskSubject { get => Entity.TaskSubject; set { Entity.TaskSubject = value; OnPropertyChanged(); } }
    public int? Score { get => Entity.Score; set { Entity.Score = value; OnPropertyChanged(); } }
    public int? MaxScore { get => Entity.MaxScore; set { Entity.MaxScore = value; OnPropertyChanged(); } }
    public string Grade { get => Entity.Grade; set { Entity.Grade = value; OnPropertyChanged(); } }
    /// <summary>
    /// PerformanceRemarks is computed from Performance, so this setter also raises a notification
    /// for PerformanceRemarks to keep bound remarks current.
    /// </summary>
    public int? Performance { get => Entity.Performance; set { Entity.Performance = value; OnPropertyChanged(); OnPropertyChanged(nameof(PerformanceRemarks)); } }
   /// <summary>
   /// The arms are checked in order. For example, 85 fails the first range and matches "&gt;= 80",
   /// giving "Very Good Performance". A value of 105 also lands there, because the first arm
   /// requires &lt;= 100. Any value below 50, negatives included, gives "Requires More Effort".
   /// </summary>
   public string PerformanceRemarks => Performance switch
    {
        null => null,
        >= 90 and <= 100 => "Outstanding Performance",
        >= 80 => "Very Good Performance",
        >= 70 => "Good Performance",
        >= 60 => "Satisfactory Progress",
        >= 50 => "Showing Potential",
        _   => "Requires More Effort"
    };
    public int? Effort { get => Entity.Effort; set { Entity.Effort = value; OnPropertyChanged(); } }
    public int? Behavior { get => Entity.Behavior; set { Entity.Behavior = value; OnPropertyChanged(); } }
    public string Remarks { get => Entity.Remarks; set { Entity.Remarks = value; OnPropertyChanged(); } }
    public string IsArchived { get => Entity.IsArchived; set { Entity.IsArchived = value; OnPropertyChanged(); } }
    public DateTime? CreatedAt { get => Entity.CreatedAt; set { Entity.CreatedAt = value; OnPropertyChanged(); } }
	public DateTime? UpdatedAt { get => Entity.UpdatedAt; set { Entity.UpdatedAt = value; OnPropertyChanged(); } }
    /// <summary>
    /// A null date formats as empty text after its label.
    /// </summary>
    public string RecordDates => $"Created At: {CreatedAt:yyyy-MM-dd HH:mm}, " +
                                 $" Last Updated: {UpdatedAt:yyyy-MM-dd HH:mm}";
	/// <summary>
	/// The comparison ignores case. A null IsArchived, or any value other than yes or no, collapses
	/// both ShowBox and ShowRecover. JsonIgnore leaves these two properties out of JSON
	/// serialization.
	/// </summary>
	[JsonIgnore] public string ShowBox => IsArchived?.ToLower() == "no" ? "Visible" : "Collapsed";
	[JsonIgnore] public string ShowRecover => IsArchived?.ToLower() == "yes" ? "Visible" : "Collapsed";
}
