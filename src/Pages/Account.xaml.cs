/*
 * Builds its own AccountPageModel as the data context, runs that model's async initialization
 * whenever the control is loaded, and sends the main window to the Login page on back.
 */
using System.Windows;
using System.Windows.Controls;
using SchoolUI.PageModels;

namespace SchoolUI.Pages
{
    public partial class Account : UserControl
    {
        private readonly AccountPageModel _pageModel;

        public Account()
        {
            InitializeComponent();
            _pageModel = new AccountPageModel();
            DataContext = _pageModel;

            Loaded += Ac_Loaded;
        }

        private async void Ac_Loaded(object sender, RoutedEventArgs e)
        {
            await _pageModel.InitializeAsync();
        }

        /// <summary>
        /// Does nothing when the application's main window is not a MainWindow.
        /// </summary>
        private void Back_Click(object sender, RoutedEventArgs e)
        {
            (Application.Current.MainWindow as MainWindow)?.NavigateTo<Login>();
        }
    }
}
