/*
 * Creates a LibraryPageModel as the DataContext and starts its asynchronous initialization on
 * Loaded, which can fire again if the control is re-shown.
 */
using System.Windows;
using System.Windows.Controls;
using garratro.PageModels;

namespace SchoolUI.Pages
{
    public partial class Library : UserControl
    {
        private readonly LibraryPageModel _pageModel;

        public Library()
        {
            InitializeComponent();
            _pageModel = new LibraryPageModel();
            DataContext = _pageModel;

            this.Loaded += Ac_Loaded;
        }

        private async void Ac_Loaded(object sender, RoutedEventArgs e)
        {
            await _pageModel.InitializeAsync();
        }
    }
}
