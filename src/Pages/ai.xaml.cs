/*
 * Builds a SchoolLocalDbContext, passes it to a new AiPageModel, and binds that model as
 * DataContext; no Loaded handler runs any further initialization.
 */
using SchoolUI.Data;
using SchoolUI.PageModels;
using System.Windows;
using System.Windows.Controls;

namespace SchoolUI.Pages
{
    public partial class Ai : UserControl
    {
        private readonly AiPageModel _pageModel;

        public Ai()
        {
            var context = new SchoolLocalDbContext() ;
            InitializeComponent();
            _pageModel = new AiPageModel(context);
            DataContext = _pageModel;
        }
    }
}
