using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SchoolUI.Models;
using SchoolUI.Pages;
using SchoolUI.Services;
using System.Collections.ObjectModel;
using System.Printing;
using WpfPathGeometry = System.Windows.Media.PathGeometry;
#if NET8_0_OR_GREATER
using System.Runtime.Versioning;
#endif

namespace SchoolUI.PageModels
{
    public partial class StudentDetailPageModel : ObservableObject
    {
        [ObservableProperty] SchoolTermModel selectedTerm;
        [ObservableProperty] SchoolTermModel selectedAddFormTerm;

        [ObservableProperty] SchoolTermModel selectedTuitionAddFormTerm;

        [ObservableProperty] SchoolTermModel selectedClassAddFormTerm;
        [ObservableProperty] ObservableCollection<TuitionModel> tuitions;
        [ObservableProperty] TuitionModel selectedTuition;
        [ObservableProperty] TuitionModel selectedAddFormTuition;
        [ObservableProperty] TuitionModel selectedTuitionAddForm;
        [ObservableProperty] ObservableCollection<YearLevelModel> yearLevels;
        [ObservableProperty] ObservableCollection<YearLevelModel> allYearLevels;
        [ObservableProperty] YearLevelModel selectedYearLevel;
        [ObservableProperty] YearLevelModel selectedAddFormLevel;
        [ObservableProperty] ObservableCollection<SchoolClassModel> schoolClasses;
        [ObservableProperty] SchoolClassModel selectedSchoolClass;
        [ObservableProperty] SchoolClassModel selectedAddFormSchoolClass;
        [ObservableProperty] ObservableCollection<StudentClassModel> studentClasses;
        [ObservableProperty] StudentClassModel selectedStudentClass;
        [ObservableProperty] StudentClassModel selectedAddFormStudentClass;
        [ObservableProperty] StudentGradeModel selectedAddClassFormLevel;
        [ObservableProperty] ObservableCollection<StudentTuitionModel> studentTuitions;
        [ObservableProperty] ObservableCollection<StudentModel> students;
        [ObservableProperty] ObservableCollection<StudentModel> allStudents;
        [ObservableProperty] StudentModel selectedStudent;
        [ObservableProperty] StudentModel selectedAddFormStudent;
        [ObservableProperty] ObservableCollection<StudentGradeModel> studentGrades;
        [ObservableProperty] StudentGradeModel selectedTuitionAddFormGrade;
        [ObservableProperty] ObservableCollection<StudentResultModel> studentResults;
        [ObservableProperty] ObservableCollection<StudentAttendanceModel> studentAttendances;
        [ObservableProperty] ObservableCollection<ExitSlipModel> exitSlips;
        [ObservableProperty] ObservableCollection<HealthcareModel> healthcares;
        [ObservableProperty] ObservableCollection<StudentTransportModel> studentTransports;
        [ObservableProperty] ObservableCollection<GuardianModel> guardians;
    }
}
