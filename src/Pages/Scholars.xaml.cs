/*
 * Binds the Scholars view to a ScholarshipPageModel built with the control, then awaits that
 * model's asynchronous initialization from the Loaded event handler.
 */
using System.Windows;
using System.Windows.Controls;
using SchoolUI.PageModels;

namespace SchoolUI.Pages;

public partial class Scholars : UserControl
{
    private readonly ScholarshipPageModel _pageModel;

    public Scholars()
    {
        InitializeComponent();
        _pageModel = new ScholarshipPageModel();
        DataContext = _pageModel;

        Loaded += Ac_Loaded;
    }

    private async void Ac_Loaded(object sender, RoutedEventArgs e)
    {
        await _pageModel.InitializeAsync();
    }
}
