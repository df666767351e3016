using System.Windows;
using System.Windows.Controls;
using SchoolUI.PageModels;
using SchoolUI.Utilities;

namespace SchoolUI.Pages;

public partial class SportDetail : UserControl
{
    // PageModel instance
    private readonly SportDetailPageModel _pageModel = new();

    /// <summary>
    /// The selected sport is read once here, so a selection changed later is not picked up by this
    /// instance.
    /// </summary>
    public SportDetail()
    {
        InitializeComponent();

        // Set DataContext so XAML bindings work
        DataContext = _pageModel;

        // Load selected sport from AppContextStore
        var sport = AppContextStore.SelectedSport;
        // With no sport selected, the page stays empty because InitializeAsync is never called.
        if (sport != null)
        {
            // Fire-and-forget async initialization
            _pageModel.InitializeAsync(sport, false);
        }
    }

    /// <summary>
    /// Does nothing if the main window is not a MainWindow.
    /// </summary>
    private void Back_Click(object sender, RoutedEventArgs e)
    {
        // Navigate back to Sports page
        (Application.Current.MainWindow as MainWindow)?.NavigateTo<Sports>();
    }
}
