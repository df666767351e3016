/*
 * Wraps a Transportation entity for binding. Its column properties write straight through to the
 * held entity and raise change notification. Toolkit-generated flags carry visibility, busy and
 * form state. Two computed strings turn the archived flag into "Visible" or "Collapsed".
 */
using System;
using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data.Entities;

namespace SchoolUI.Models;

public partial class TransportModel : ObservableObject
{
    /// <summary>
    /// The toolkit generates a notifying public property from each field, so isVisible becomes
    /// IsVisible, starting true.
    /// </summary>
    [ObservableProperty] private bool isVisible = true;
    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private bool showDetails;
    [ObservableProperty] private bool showEditForm;

    /// <summary>
    /// Edit values stay in these fields; setting them leaves Entity unchanged.
    /// </summary>
    [ObservableProperty] private EmployeeModel? editDriver;
    [ObservableProperty] private string? editVNumber;
    [ObservableProperty] private int? editCapacity;

    [ObservableProperty] private string isEditing = "Visible";
    [ObservableProperty] private string isFormOn = "Collapsed";

    /// <summary>
    /// Set once in the constructor; every table property reads and writes this same object.
    /// </summary>
    public Transportation Entity { get; }

    public TransportModel(Transportation entity)
    {
        Entity = entity;
    }

    // -----------------
    // Transportation Table
    // -----------------

    public int Id => Entity.Id;
    /// <summary>
    /// Each setter stores into the entity first, then notifies under the wrapper's name, so
    /// StudentsCount notifies its own name while writing VehicleStudentsCount.
    /// </summary>
    public string VehicleNumber { get => Entity.VehicleNumber; set { Entity.VehicleNumber = value; OnPropertyChanged(nameof(VehicleNumber)); } }
    public int? DriverEmployeeId { get => Entity.DriverEmployeeId; set { Entity.DriverEmployeeId = value; OnPropertyChanged(nameof(DriverEmployeeId)); } }
    public string? DriverNames { get => Entity.DriverNames; set { Entity.DriverNames = value; OnPropertyChanged(nameof(DriverNames)); } }
    public int? Capacity { get => Entity.Capacity; set { Entity.Capacity = value; OnPropertyChanged(nameof(Capacity)); } }
    public int? StudentsCount { get => Entity.VehicleStudentsCount; set { Entity.VehicleStudentsCount = value; OnPropertyChanged(nameof(StudentsCount)); } }
    public int? RemainingSeats { get => Entity.RemainingSeats; set { Entity.RemainingSeats = value; OnPropertyChanged(nameof(RemainingSeats)); } }
    public string? IsArchived { get => Entity.IsArchived; set { Entity.IsArchived = value; OnPropertyChanged(nameof(IsArchived)); } }
    public DateTime? CreatedAt { get => Entity.CreatedAt; set { Entity.CreatedAt = value; OnPropertyChanged(nameof(CreatedAt)); } }
    public DateTime? UpdatedAt { get => Entity.UpdatedAt; set { Entity.UpdatedAt = value; OnPropertyChanged(nameof(UpdatedAt)); } }

    // Properties not in entity
    [JsonIgnore]
    public string? ShowBox => IsArchived?.ToLower() == "no" ? "Visible" : "Collapsed";
    /// <summary>
    /// Compares ignoring case: "Yes" gives "Visible"; null or other text gives "Collapsed", so a
    /// value that is neither yes nor no hides both this and ShowBox.
    /// </summary>
    [JsonIgnore]
    public string? ShowRecover => IsArchived?.ToLower() == "yes" ? "Visible" : "Collapsed";

}
