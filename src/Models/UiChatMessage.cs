/*
 * Holds one chat message for display, with plain data properties and three status flags that raise
 * change notification.
 */
using SchoolUI.Data.Entities;
using System;
using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;

namespace SchoolUI.Models
{
    public partial class UiChatMessage :ObservableObject
    {
        public int Id { get; set; }
        public int SenderId { get; set; }
        public string SenderName { get; set; } = "";
        public string Message { get; set; } = "";
        public DateTime CreatedAt { get; set; }

        /// <summary>
        /// The toolkit drops the leading underscore, generating IsMine, IsDelivered and IsRead.
        /// </summary>
        [ObservableProperty]
        private bool _isMine;

        [ObservableProperty]
        private bool _isDelivered;

        [ObservableProperty]
        private bool _isRead;
    }
}
