/*
 * Reports page model whose InitializeAsync waits 1.5 seconds, then shows a fixed warning message
 * box.
 */
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;

namespace SchoolUI.PageModels
{
    public partial class ReportsPageModel : ObservableObject
    {
        public async Task InitializeAsync()
        {
            await Task.Delay(1500);
            MessageBox.Show("Am on the reports page.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }
}
