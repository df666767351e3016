/*
 * Wraps a StudentTransportation entity as an observable view model whose data properties pass
 * straight through to the entity and raise change notification. Observable fields hold edit-form
 * state: the chosen car and student, pick-up and drop-off text, and two student lists. Changing
 * EditSearchText runs the generated hook, which reloads every student from AppDataHelper. The
 * reload rebuilds the full list and the filtered list, then picks which student the edit form
 * selects.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data.Entities;
using SchoolUI.Utilities;
using System.Collections.ObjectModel;
using System.Text.Json.Serialization;

namespace SchoolUI.Models;

public partial class StudentTransportModel : ObservableObject
{
    /// <summary>
    /// Fixed at construction; every setter below mutates this instance in place.
    /// </summary>
    public StudentTransportation Entity { get; }
    [ObservableProperty]
    private bool showDetails;
    [ObservableProperty]
    private bool isVisible = true;
    [ObservableProperty]
    private bool isBusy;
    [ObservableProperty]
    private bool showEditForm;
    [ObservableProperty]
    private TransportModel editCar;
    [ObservableProperty]
    private StudentModel editStudent;
    [ObservableProperty]
    private string editPick;
    [ObservableProperty]
    private string editDrop;
    [ObservableProperty]
    private string isEditing = "Visible";
    [ObservableProperty]
    private string isFormOn = "Collapsed";
    /// <summary>
    /// FilStudents is the search-filtered subset offered in the edit picker. DefStudents holds
    /// every student from the latest load and is used to find the record's current student.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<StudentModel> filStudents;
    [ObservableProperty]
    private ObservableCollection<StudentModel> defStudents;
    /// <summary>
    /// Each change to this value starts a fresh load through OnEditSearchTextChanged.
    /// </summary>
    [ObservableProperty]
    private string editSearchText;
    public StudentTransportModel(StudentTransportation entity)
    {
        Entity = entity;
    }

    public int Id => Entity.Id;

    public int? StudentId
    {
        get => Entity.StudentId;
        set { Entity.StudentId = value; OnPropertyChanged(nameof(StudentId)); }
    }

    public string? StudentNames
    {
        get => Entity.StudentNames;
        set { Entity.StudentNames = value; OnPropertyChanged(nameof(StudentNames)); }
    }

    public int? TransportationId
    {
        get => Entity.TransportationId;
        set { Entity.TransportationId = value; OnPropertyChanged(nameof(TransportationId)); }
    }

    public string? VehicleNumber
    {
        get => Entity.VehicleNumber;
        set { Entity.VehicleNumber = value; OnPropertyChanged(nameof(VehicleNumber)); }
    }

    public string? Driver
    {
        get => Entity.Driver;
        set { Entity.Driver = value; OnPropertyChanged(nameof(Driver)); }
    }

    public string? Contacts
    {
        get => Entity.Contacts;
        set { Entity.Contacts = value; OnPropertyChanged(nameof(Contacts)); }
    }

    /// <summary>
    /// Exposed under a different name from the entity field PickUp, and notification uses the
    /// model's name, PickUpLocation.
    /// </summary>
    public string? PickUpLocation
    {
        get => Entity.PickUp;
        set { Entity.PickUp = value; OnPropertyChanged(nameof(PickUpLocation)); }
    }

    public string? DropOffLocation
    {
        get => Entity.DropOff;
        set { Entity.DropOff = value; OnPropertyChanged(nameof(DropOffLocation)); }
    }

    public string? IsArchived
    {
        get => Entity.IsArchived;
        set { Entity.IsArchived = value; OnPropertyChanged(nameof(IsArchived)); }
    }

    public DateTime? CreatedAt
    {
        get => Entity.CreatedAt;
        set { Entity.CreatedAt = value; OnPropertyChanged(nameof(CreatedAt)); }
    }

    public DateTime? UpdatedAt
    {
        get => Entity.UpdatedAt;
        set { Entity.UpdatedAt = value; OnPropertyChanged(nameof(UpdatedAt)); }
    }

    // Properties for UI re-rendering
    [JsonIgnore]
    public string ShowBox => IsArchived?.ToLower() == "no" ? "Visible" : "Collapsed";
    /// <summary>
    /// Lowercased IsArchived "no" shows the box and "yes" shows recover; null or any other text
    /// collapses both.
    /// </summary>
    [JsonIgnore]
    public string ShowRecover => IsArchived?.ToLower() == "yes" ? "Visible" : "Collapsed";





    // CODES FOR EDIT OF THIS CLASS STARTS HERE
    public async Task LoadEditStudentsAsync()
    {
        // Load from database each time (fresh data)
        var students = (await AppDataHelper.GetAllStudentsAsync())
            .Select(x => new StudentModel(x))
            .ToList();

        // Store ALL students for editing/setting
        DefStudents = new ObservableCollection<StudentModel>(students);

        // Apply search filter
        var searchTextCharTwo = EditSearchText?.Trim().ToLower();
        // Matching is case-insensitive substring on first, middle or last name. For example,
        // search " ANN " becomes "ann" and matches FirstName "Joanne". A null name part yields
        // null, which the == true test treats as no match.
        var filteredList = students
            .Where(b =>
            {
                // Empty search = show all
                if (string.IsNullOrWhiteSpace(searchTextCharTwo))
                {
                    // An empty or whitespace search keeps every student, so the filtered list
                    // equals the full list.
                    return true;
                }

                // Search filter
                return b.FirstName?.ToLower().Contains(searchTextCharTwo) == true ||
                       b.MiddleName?.ToLower().Contains(searchTextCharTwo) == true ||
                       b.LastName?.ToLower().Contains(searchTextCharTwo) == true;
            })
            .ToList();

        // Replaced with a new collection rather than cleared, so bindings receive a single
        // property change.
        FilStudents = new ObservableCollection<StudentModel>(filteredList);

        // Set default student
        if (FilStudents.Any())
        {
            // A non-empty search selects the first match in load order.
            EditStudent = FilStudents.First();
        }
        else
        {
            // Clears the selection when the search matches nobody.
            EditStudent = null;
        }
        // override if search is empty - guarantee correct default
        if (string.IsNullOrWhiteSpace(searchTextCharTwo))
        {
            // With no search text, this replaces the first-item choice with the student whose Id
            // equals this record's StudentId. If no student matches, EditStudent becomes null even
            // when the list has entries.
            EditStudent = DefStudents?.FirstOrDefault(s => s.Id == StudentId);
        }
    }
    /// <summary>
    /// The returned task is discarded, so each keystroke starts an independent load. Each load
    /// writes DefStudents, FilStudents and EditStudent when it completes.
    /// </summary>
    partial void OnEditSearchTextChanged(string value)
    {
        _ = LoadEditStudentsAsync();
    }
    // CODES FOR EDIT OF THIS CLASS ENDS HERE
}
