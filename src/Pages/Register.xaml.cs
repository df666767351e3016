/*
 * Binds the Register view to its page model, loads it on Loaded, and returns to Login from Back.
 */
using System.Windows;
using System.Windows.Controls;
using SchoolUI.PageModels;

namespace SchoolUI.Pages;

public partial class Register : UserControl
{
    private readonly RegisterPageModel _pageModel;

    public Register()
    {
        InitializeComponent();

        _pageModel = new RegisterPageModel();
        DataContext = _pageModel;

        Loaded += Ac_Loaded;
    }

    private async void Ac_Loaded(object sender, RoutedEventArgs e)
    {
        await _pageModel.InitializeAsync();
    }

    /// <summary>
    /// Does nothing when the application's main window isn't a MainWindow.
    /// </summary>
    private void Back_Click(object sender, RoutedEventArgs e)
    {
        (Application.Current.MainWindow as MainWindow)?.NavigateTo<Login>();
    }
}
