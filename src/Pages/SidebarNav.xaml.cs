/*
 * Sidebar view whose code-behind only builds its XAML content.
 */
using System.Windows.Controls;

namespace SchoolUI.Pages;

public partial class SidebarNav : UserControl
{
    public SidebarNav()
    {
        InitializeComponent();
    }
}
