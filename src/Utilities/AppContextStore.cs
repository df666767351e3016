/*
 * Holds the currently selected sport, student, school year, subject and employee in static
 * properties, each null until a caller assigns it.
 */
using SchoolUI.Models;

namespace SchoolUI.Utilities
{
    public static class AppContextStore
    {
        public static SportModel? SelectedSport { get; set; }
        
        public static StudentModel? SelectedStudent { get; set; }
        public static SchoolYearModel? SelectedYear { get; set; }
        public static SubjectModel? SelectedSubject { get; set; }
        
        public static EmployeeModel? SelectedEmployee { get; set; }
    }
}
