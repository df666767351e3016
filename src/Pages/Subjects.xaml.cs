/*
 * Binds the subjects page to a SchoolSubjectPageModel set as its DataContext and starts the
 * model's data load once the control is loaded.
 */
using System.Windows;
using System.Windows.Controls;
using SchoolUI.PageModels;

namespace SchoolUI.Pages
{
    public partial class Subjects : UserControl
    {
        private readonly SchoolSubjectPageModel _pageModel;

        public Subjects()
        {
            InitializeComponent();
            _pageModel = new SchoolSubjectPageModel();
            DataContext = _pageModel;

            // Loading waits for Loaded rather than running in the constructor, so the constructor
            // returns without starting any data fetch.
            Loaded += Ac_Loaded;
        }

        private async void Ac_Loaded(object sender, RoutedEventArgs e)
        {
            await _pageModel.InitializeAsync();
        }
    }
}
