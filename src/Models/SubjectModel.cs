/*
 * Wraps a Subject entity for binding. Each data property writes through to Entity and raises a
 * notification under its own name. Generated observable fields hold row UI state and edit buffers
 * for the subject name and department. Visibility values here are the strings "Visible" and
 * "Collapsed", not Visibility enum values.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data.Entities;
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Models
{
    public partial class SubjectModel : ObservableObject
    {
        public Subject Entity { get; }

        [ObservableProperty]
        private bool showEditForm = false;

        [ObservableProperty]
        private bool isBusy = false;

        [ObservableProperty]
        private bool isVisible = true;

        /// <summary>
        /// These edit buffers start null, and setting them changes no data property on the entity.
        /// </summary>
        [ObservableProperty]
        private SubjectDepartmentModel? editSubjectDepartment = null;
        [ObservableProperty]
        private string? editSubjectName = null;
        /// <summary>
        /// Starts as "Visible", the opposite of IsFormOn below, which starts as "Collapsed".
        /// </summary>
        [ObservableProperty]
        private string isEditing = "Visible";
        [ObservableProperty]
        private string isFormOn = "Collapsed";
        public SubjectModel(Subject entity)
        {
            Entity = entity;
        }

        public int Id => Entity.Id;
        public string? Name
        {
            get => Entity.Name;
            set
            {
                Entity.Name = value;
                OnPropertyChanged(nameof(Name));
            }
        }
        /// <summary>
        /// DepartmentId and DepartmentName are stored separately, so setting one neither updates
        /// nor notifies the other.
        /// </summary>
        public int? DepartmentId
        {
            get => Entity.DepartmentId;
            set { Entity.DepartmentId = value; OnPropertyChanged(nameof(DepartmentId)); }
        }

        public string? DepartmentName
        {
            get => Entity.DepartmentName;
            set { Entity.DepartmentName = value; OnPropertyChanged(nameof(DepartmentName)); }
        }

        public int? NumberOfUnits
        {
            get => Entity.NumberOfUnits;
            set { Entity.NumberOfUnits = value; OnPropertyChanged(nameof(NumberOfUnits)); }
        }

        public string? UnitsDetails
        {
            get => Entity.UnitsDetails;
            set { Entity.UnitsDetails = value; OnPropertyChanged(nameof(UnitsDetails)); }
        }

        public string? IsArchived
        {
            get => Entity.IsArchived;
            set { Entity.IsArchived = value; OnPropertyChanged(nameof(IsArchived)); }
        }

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

        /// <summary>
        /// Excluded from JSON. Only "no" in any case shows the box, and only "yes" shows
        /// ShowRecover, so a null or other IsArchived value leaves both "Collapsed".
        /// </summary>
        [JsonIgnore]
        public string ShowBox => IsArchived?.ToLower() == "no" ? "Visible" : "Collapsed";
        [JsonIgnore]
        public string ShowRecover => IsArchived?.ToLower() == "yes" ? "Visible" : "Collapsed";
    }
}
