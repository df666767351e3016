/*
 * Wraps an AppVersionDto so a view can bind to its version text, release notes, download link and
 * mandatory flag. Each setter writes through to the wrapped Entity and raises a change
 * notification for that property. Id can only be read.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data.Entities;
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Models
{
    public class AppVersionDtoModel : ObservableObject
    {
        public AppVersionDto Entity { get; }
        public AppVersionDtoModel(AppVersionDto entity)
        {
            Entity = entity;
        }
        public int Id => Entity.Id;        
        public string Version
        {
            get => Entity.Version;
            set { Entity.Version = value; OnPropertyChanged(); }
        }
        public string ReleaseNotes
        {
            get => Entity.ReleaseNotes;
            set { Entity.ReleaseNotes = value; OnPropertyChanged(); }
        }
        public string DownloadUrl
        {
            get => Entity.DownloadUrl;
            set { Entity.DownloadUrl = value; OnPropertyChanged(); }
        }
        public bool Mandatory
        {
            get => Entity.Mandatory;
            set { Entity.Mandatory = value; OnPropertyChanged(); }
        }
        
        

    }
}
