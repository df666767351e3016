/*
 * Holds an attachment's name, type and content as three observable strings that raise change
 * notifications.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace SchoolUI.Models
{
    public partial class MessAttachmentModel : ObservableObject
    {
        [ObservableProperty] private string name;
        [ObservableProperty] private string type;
        
        [ObservableProperty] private string content;
    }
}
