/*
 * Binds the Main view to its own page model and loads the model's data when the control loads.
 */
using System.Windows;
using System.Windows.Controls;
using SchoolUI.PageModels;

namespace SchoolUI.Pages
{
    public partial class Main : UserControl
    {
        private readonly MainPageModel _pageModel;

        public Main()
        {
            InitializeComponent();

            _pageModel = new MainPageModel();
            DataContext = _pageModel;

            Loaded += Ac_Loaded;
        }

        private async void Ac_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on each Loaded event, which WPF may raise again.
            await _pageModel.InitializeAsync();
        }
    }
}
