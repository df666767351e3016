/*
 * Holds one student's score for a course unit; only Score and Name raise change notifications, the
 * ids and CourseUnit do not.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace SchoolUI.Models
{
    public partial class StudentCourseUnitMarkModel : ObservableObject
    {
        [ObservableProperty]
        private int? score;
        public int? StudentId { get; set; }

        [ObservableProperty]
        private string? name;
        public int? CourseUnitId { get; set; }

        public CourseUnitModel? CourseUnit { get; set; }
    }
}
