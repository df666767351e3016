/*
 * Takes its page model from ComplaintsPageModel.Instance instead of constructing one and binds the
 * view to it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SchoolUI.PageModels;

namespace SchoolUI.Pages
{
    public partial class Complaints : UserControl
    {
        private readonly ComplaintsPageModel _pageModel;

        public Complaints()
        {
            InitializeComponent();
            _pageModel = ComplaintsPageModel.Instance;
            DataContext = _pageModel;

            // InitializeAsync runs on every Loaded event, not only the first, because the handler
            // stays attached.
            this.Loaded += Comps_Loaded;
        }

        private async void Comps_Loaded(object sender, RoutedEventArgs e)
        {
            await _pageModel.InitializeAsync();
        }
    }
}
