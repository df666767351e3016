/*
 * Binds a new ClubsPageModel as DataContext and awaits its InitializeAsync when the control loads,
 * after InitializeComponent has built the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using SchoolUI.PageModels;

namespace SchoolUI.Pages
{
    public partial class Clubs : UserControl
    {
        private readonly ClubsPageModel _pageModel;
        public Clubs()
        {
            InitializeComponent();
            _pageModel = new ClubsPageModel();
            DataContext = _pageModel;
            // Loaded can fire more than once if the control is removed and re-added, so
            // InitializeAsync may run repeatedly.
            Loaded += Ac_Loaded;
        }
        private async void Ac_Loaded(object sender, RoutedEventArgs e)
        {
            await _pageModel.InitializeAsync();
        }
    }
}
