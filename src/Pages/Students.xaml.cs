/*
 * Binds the students page to a StudentPageModel set as its DataContext and starts the model's data
 * load once the control is loaded.
 */
using System.Windows;
using System.Windows.Controls;
using SchoolUI.PageModels;

namespace SchoolUI.Pages
{
    public partial class Students : UserControl
    {
        private readonly StudentPageModel _pageModel;

        public Students()
        {
            InitializeComponent();
            _pageModel = new StudentPageModel();
            DataContext = _pageModel;

            Loaded += Ac_Loaded;
        }

        /// <summary>
        /// Awaiting here keeps a failed load as an exception of this async void handler instead of
        /// an unobserved task.
        /// </summary>
        private async void Ac_Loaded(object sender, RoutedEventArgs e)
        {
            await _pageModel.InitializeAsync();
        }
    }
}
