/*
 * Binds the Payrolls view to a new PayrollPageModel and awaits its initialization in the Loaded
 * handler, so data loads after the control enters the visual tree.
 */
using System.Windows;
using System.Windows.Controls;
using SchoolUI.PageModels;

namespace SchoolUI.Pages;

public partial class Payrolls : UserControl
{
    private readonly PayrollPageModel _pageModel;

    public Payrolls()
    {
        InitializeComponent();
        _pageModel = new PayrollPageModel();
        DataContext = _pageModel;

        Loaded += Payrolls_Loaded;
    }

    private async void Payrolls_Loaded(object sender, RoutedEventArgs e)
    {
        await _pageModel.InitializeAsync();
    }
}
