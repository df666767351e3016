/*
 * Holds one chat message's role and text; Time defaults to the local clock when the message is
 * created.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;

namespace SchoolUI.Models
{
    public class AiChatMessage : ObservableObject
    {
        public string Role { get; set; } = "";
        public string Content { get; set; } = "";
        public DateTime Time { get; set; } = DateTime.Now;
    }
}
