/*
 * Creates its own CommunicationPageModel, makes it the binding source for the XAML, and starts the
 * model's asynchronous initialization once the control has loaded.
 */
using System.Windows;
using System.Windows.Controls;
using SchoolUI.PageModels;

namespace SchoolUI.Pages
{
    public partial class Communication : UserControl
    {
        private readonly CommunicationPageModel _pageModel;

        public Communication()
        {
            InitializeComponent();
            _pageModel = new CommunicationPageModel();
            DataContext = _pageModel;

            // Loaded can fire again whenever the control re-enters the visual tree, so
            // InitializeAsync may run more than once.
            this.Loaded += Ac_Loaded;
        }

        private async void Ac_Loaded(object sender, RoutedEventArgs e)
        {
            await _pageModel.InitializeAsync();
        }
    }
}
