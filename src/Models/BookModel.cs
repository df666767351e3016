/*
 * Wraps a Book entity for WPF binding. Most data properties read and write straight through to the
 * entity and raise change notifications. Generated observable fields hold UI state such as
 * visibility, busy status and edit-form values. Visibility is expressed as the strings "Visible"
 * and "Collapsed", and ShowBox and ShowRecover are derived from IsArchived.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data.Entities;
using System;
using System.Text.Json.Serialization;
using System.Windows;
using System.Windows.Media;

namespace SchoolUI.Models
{
    public partial class BookModel : ObservableObject
    {
        /// <summary>
        /// The wrapped entity stores every pass-through property, so changes made directly on it
        /// raise no notifications here.
        /// </summary>
        public Book Entity { get; }

        [ObservableProperty]
        private bool isVisible = true;

        [ObservableProperty]
        private bool showDetails;

        [ObservableProperty]
        private bool showEditForm;

        [ObservableProperty]
        private bool isBusy;

        /// <summary>
        /// Edit values are kept apart from the entity, so setting them changes neither Entity nor
        /// the pass-through properties.
        /// </summary>
        [ObservableProperty] private string editTitle;
        [ObservableProperty] private string editAuthor;
        [ObservableProperty] private int? editCopies;
        [ObservableProperty] private int? editPubYear;
        [ObservableProperty] private string editIsbn;
        [ObservableProperty] private string editImage;

        [ObservableProperty] private string editImageButtonText;
        [ObservableProperty] private Color editImageButtonColor = Colors.Transparent;

        [ObservableProperty] string isEditing = "Visible";
        [ObservableProperty] string isFormOn = "Collapsed";

        public BookModel(Book entity) => Entity = entity;

        public int Id => Entity.Id;

        public string Title
        {
            get => Entity.Title;
            set { Entity.Title = value; OnPropertyChanged(); }
        }

        public string Author
        {
            get => Entity.Author;
            set { Entity.Author = value; OnPropertyChanged(); }
        }

        public int? Year
        {
            get => Entity.Year;
            set { Entity.Year = value; OnPropertyChanged(); }
        }

        public string ISBN
        {
            get => Entity.ISBN;
            set { Entity.ISBN = value; OnPropertyChanged(); }
        }

        public string Image
        {
            get => Entity.Image;
            set { Entity.Image = value; OnPropertyChanged(); }
        }

        public Uri? ImageUri
        {
            get
            {
                // A null or empty Image gives no URI.
                if (string.IsNullOrEmpty(Image))
                    return null;

                // Joins the base URL setting and Image by plain string concatenation. The Uri
                // constructor throws if the result is not an absolute URI. ImageUri gets no change
                // notification when Image changes.
                return new Uri(Properties.Settings.Default._baseUrl + Image);
            }
        }

        public int? TCopies
        {
            get => Entity.TotalCopies;
            set { Entity.TotalCopies = value; OnPropertyChanged(); }
        }

        public int? ACopies
        {
            get => Entity.AvailableCopies;
            set { Entity.AvailableCopies = value; OnPropertyChanged(); }
        }

        public int? BCopies
        {
            get => Entity.BorrowedCopies;
            set { Entity.BorrowedCopies = value; OnPropertyChanged(); }
        }

        public string IsArchived
        {
            get => Entity.IsArchived;
            // ShowBox and ShowRecover have no setters and are computed from IsArchived, so they
            // are re-raised here to refresh their bindings.
            set { Entity.IsArchived = value; OnPropertyChanged(); OnPropertyChanged(nameof(ShowBox)); OnPropertyChanged(nameof(ShowRecover)); }
        }

        public DateTime? CreatedAt
        {
            get => Entity.CreatedAt;
            set { Entity.CreatedAt = value; OnPropertyChanged(); }
        }

        public DateTime? UpdatedAt
        {
            get => Entity.UpdatedAt;
            set { Entity.UpdatedAt = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// The comparison ignores case. A null value, or any value other than yes or no, collapses
        /// both ShowBox and ShowRecover.
        /// </summary>
        [JsonIgnore]
        public string ShowBox => IsArchived?.ToLower() == "no" ? "Visible" : "Collapsed";

        [JsonIgnore]
        public string ShowRecover => IsArchived?.ToLower() == "yes" ? "Visible" : "Collapsed";
    }
}
