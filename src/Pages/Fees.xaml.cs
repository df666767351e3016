/*
 * Gives each page its own TuitionPageModel as data context and has the model load its data once
 * the control is loaded.
 */
using System.Windows;
using System.Windows.Controls;
using SchoolUI.PageModels;

namespace SchoolUI.Pages
{
    public partial class Fees : UserControl
    {
        private readonly TuitionPageModel _pageModel;

        public Fees()
        {
            InitializeComponent();
            _pageModel = new TuitionPageModel();
            DataContext = _pageModel;

            Loaded += Ac_Loaded;
        }

        /// <summary>
        /// Loaded can fire again when the control re-enters the visual tree, which repeats the
        /// load.
        /// </summary>
        private async void Ac_Loaded(object sender, RoutedEventArgs e)
        {
            await _pageModel.InitializeAsync();
        }
    }
}
