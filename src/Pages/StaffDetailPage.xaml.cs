/*
 * Shows one employee's details: the constructor reads the employee selected in AppContextStore and
 * starts the page model's load, and Back returns to Staffs.
 */
using System.Windows.Controls;
using System.Windows;
using SchoolUI.PageModels;
using SchoolUI.Utilities;

namespace SchoolUI.Pages;

public partial class StaffDetailPage : UserControl
{
    // PageModel instance
    private readonly StaffDetailPageModel _pageModel = new();

    public StaffDetailPage()
    {
        InitializeComponent();

        // Set DataContext so XAML bindings work
        DataContext = _pageModel;

        // Read once at construction; with no selection the page model is never initialized.
        var employee = AppContextStore.SelectedEmployee;
        if (employee != null)
        {
            // Fire-and-forget async initialization
            _pageModel.InitializeAsync(employee, false);
        }
    }

    private void Back_Click(object sender, RoutedEventArgs e)
    {
        (Application.Current.MainWindow as MainWindow)?.NavigateTo<Staffs>();
    }
}
