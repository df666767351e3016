/*
 * Binds the Parents view to a ParentPageModel created per control instance, then starts the
 * model's asynchronous load once the control has loaded.
 */
using System.Windows;
using System.Windows.Controls;
using SchoolUI.PageModels;

namespace SchoolUI.Pages
{
    public partial class Parents : UserControl
    {
        private readonly ParentPageModel _pageModel;

        public Parents()
        {
            InitializeComponent();
            _pageModel = new ParentPageModel();
            // Set before loading so the bindings resolve against the same model.
            DataContext = _pageModel;

            Loaded += Parent_Loaded;
        }

        private async void Parent_Loaded(object sender, RoutedEventArgs e)
        {
            await _pageModel.InitializeAsync();
        }
    }
}
