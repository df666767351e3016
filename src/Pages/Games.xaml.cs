/*
 * Page with no model or logic beyond loading its XAML-defined content.
 */
using System.Windows.Controls;

namespace SchoolUI.Pages
{
    public partial class Games : UserControl
    {
        public Games()
        {
            InitializeComponent();
        }
    }
}
