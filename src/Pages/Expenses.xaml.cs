/*
 * Makes a new ExpensePageModel the DataContext, then awaits its initialization from the Loaded
 * handler, which may repeat each time the control is reattached.
 */
using System.Windows;
using System.Windows.Controls;
using SchoolUI.PageModels;

namespace SchoolUI.Pages
{
    public partial class Expenses : UserControl
    {
        private readonly ExpensePageModel _pageModel;

        public Expenses()
        {
            InitializeComponent();
            _pageModel = new ExpensePageModel();
            DataContext = _pageModel;

            this.Loaded += Expenses_Loaded;
        }

        private async void Expenses_Loaded(object sender, RoutedEventArgs e)
        {
            await _pageModel.InitializeAsync();
        }
    }
}
