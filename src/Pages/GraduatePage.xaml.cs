/*
 * Binds the view to a new GraduatePageModel and triggers its asynchronous initialization after
 * Loaded, keeping the constructor free of awaited work.
 */
using System.Windows;
using System.Windows.Controls;
using SchoolUI.PageModels;

namespace SchoolUI.Pages
{
    public partial class GraduatePage : UserControl
    {
        private readonly GraduatePageModel _pageModel;

        public GraduatePage()
        {
            InitializeComponent();
            _pageModel = new GraduatePageModel();
            DataContext = _pageModel;

            this.Loaded += Ac_Loaded;
        }

        private async void Ac_Loaded(object sender, RoutedEventArgs e)
        {
            await _pageModel.InitializeAsync();
        }
    }
}
