/*
 * Wraps a School entity so WPF views can bind to it and edit it. Each pass-through property reads
 * and writes the entity's own field, then raises a change notification, so the entity holds the
 * state and every edit lands on it at once. IsArchived also notifies ShowBox and ShowRecover, two
 * computed Visibility strings worked out from its text. A second set of toolkit-generated edit
 * fields holds pending values apart from the entity. The upload command fills a frozen preview
 * bitmap and a Base64 copy of a chosen image file, the cancel command clears them, and both
 * commands show errors in a message box instead of throwing.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text.Json.Serialization;
using SchoolUI.Data.Entities;
using System.Windows.Controls;


namespace SchoolUI.Models
{
    public  partial class SchoolModel :ObservableObject
    {
        /// <summary>
        /// The toolkit turns this field into a public IsVisible property that raises change
        /// notifications; it starts true, so a new model is visible until something sets it false.
        /// </summary>
        [ObservableProperty]
        private bool isVisible = true;
        /// <summary>
        /// Generated IsBusy property; it starts false because a bool field defaults to false.
        /// </summary>
        [ObservableProperty]
        private bool isBusy;

        /// <summary>
        /// Set once in the constructor and never replaced, so every pass-through property below
        /// reads and writes this same instance; the constructor does no null check, so a null
        /// entity fails on the first property access.
        /// </summary>
        public SchoolUI.Data.Entities.School Entity { get; }

        public SchoolModel(SchoolUI.Data.Entities.School entity)
        {
            Entity = entity;
        }

        /// <summary>
        /// Read-only, with no setter, so a binding cannot change the entity's key through this
        /// model.
        /// </summary>
        public int Id
        {
            get => Entity.Id;
        }


        /// <summary>
        /// Every pass-through setter follows this shape: it writes the value onto the entity, then
        /// raises PropertyChanged for the caller's property name. There is no equality check, so
        /// assigning the same value still notifies.
        /// </summary>
        public string SchoolName
        {
            get => Entity.SchoolName;
            set
            {
                Entity.SchoolName = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// Nullable, so a school can have no curriculum. Setting this id does not touch
        /// SchoolCurriculumName, and setting the name does not touch the id, so callers must keep
        /// the two in step.
        /// </summary>
        public int? SchoolCurriculumId
        {
            get => Entity.SchoolCurriculumId;
            set
            {
                Entity.SchoolCurriculumId = value;
                OnPropertyChanged();
            }
        }

        public string AdminPass
        {
            get => Entity.AdminPass;
            set
            {
                Entity.AdminPass = value;
                OnPropertyChanged();
            }
        }

        public string SchoolCurriculumName
        {
            get => Entity.SchoolCurriculumName;
            set
            {
                Entity.SchoolCurriculumName = value;
                OnPropertyChanged();
            }
        }

        public string Country
        {
            get => Entity.Country;
            set
            {
                Entity.Country = value;
                OnPropertyChanged();
            }
        }

        public string SchoolEmail
        {
            get => Entity.SchoolEmail;
            set
            {
                Entity.SchoolEmail = value;
                OnPropertyChanged();
            }
        }

        public string SchoolDomain
        {
            get => Entity.SchoolDomain;
            set
            {
                Entity.SchoolDomain = value;
                OnPropertyChanged();
            }
        }

        public string Phone
        {
            get => Entity.Phone;
            set
            {
                Entity.Phone = value;
                OnPropertyChanged();
            }
        }

        public string PhoneTwo
        {
            get => Entity.PhoneTwo;
            set
            {
                Entity.PhoneTwo = value;
                OnPropertyChanged();
            }
        }

        public string PoBox
        {
            get => Entity.PoBox;
            set
            {
                Entity.PoBox = value;
                OnPropertyChanged();
            }
        }

        public string SchoolAddress
        {
            get => Entity.SchoolAddress;
            set
            {
                Entity.SchoolAddress = value;
                OnPropertyChanged();
            }
        }

        public string SchoolMotto
        {
            get => Entity.SchoolMotto;
            set
            {
                Entity.SchoolMotto = value;
                OnPropertyChanged();
            }
        }

        public string Badge
        {
            get => Entity.Badge;
            set
            {
                Entity.Badge = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The count setters below accept any int, including negatives, with no range check; the
        /// value goes to the entity as given.
        /// </summary>
        public int ActiveStuds
        {
            get => Entity.ActiveStuds;
            set
            {
                Entity.ActiveStuds = value;
                OnPropertyChanged();
            }
        }

        public int CurrentTermNewStudentsCount
        {
            get => Entity.CurrentTermNewStudentsCount;
            set
            {
                Entity.CurrentTermNewStudentsCount = value;
                OnPropertyChanged();
            }
        }

        public int StudentsPresentToday
        {
            get => Entity.StudentsPresentToday;
            set
            {
                Entity.StudentsPresentToday = value;
                OnPropertyChanged();
            }
        }

        public int StudentsAbsentToday
        {
            get => Entity.StudentsAbsentToday;
            set
            {
                Entity.StudentsAbsentToday = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Money totals use decimal, which keeps exact base-ten cents for display and sums.
        /// </summary>
        public decimal TermFeeTotalCollected
        {
            get => Entity.TermFeeTotalCollected;
            set
            {
                Entity.TermFeeTotalCollected = value;
                OnPropertyChanged();
            }
        }

        public decimal TermFeeTotalBalance
        {
            get => Entity.TermFeeTotalBalance;
            set
            {
                Entity.TermFeeTotalBalance = value;
                OnPropertyChanged();
            }
        }

        public int StaffCount
        {
            get => Entity.StaffCount;
            set
            {
                Entity.StaffCount = value;
                OnPropertyChanged();
            }
        }

        public int UpcomingExams
        {
            get => Entity.UpcomingExams;
            set
            {
                Entity.UpcomingExams = value;
                OnPropertyChanged();
            }
        }

        public int LibraryOverdue
        {
            get => Entity.LibraryOverdue;
            set
            {
                Entity.LibraryOverdue = value;
                OnPropertyChanged();
            }
        }

        public int EventsThisMonth
        {
            get => Entity.EventsThisMonth;
            set
            {
                Entity.EventsThisMonth = value;
                OnPropertyChanged();
            }
        }

        public int GraduatedThisYear
        {
            get => Entity.GraduatedThisYear;
            set
            {
                Entity.GraduatedThisYear = value;
                OnPropertyChanged();
            }
        }

        public int StudentsOnScholarships
        {
            get => Entity.StudentsOnScholarships;
            set
            {
                Entity.StudentsOnScholarships = value;
                OnPropertyChanged();
            }
        }

        public int PendingApplications
        {
            get => Entity.PendingApplications;
            set
            {
                Entity.PendingApplications = value;
                OnPropertyChanged();
            }
        }

        public int AllStudents
        {
            get => Entity.AllStudents;
            set
            {
                Entity.AllStudents = value;
                OnPropertyChanged();
            }
        }

        public int ActiveStudents
        {
            get => Entity.ActiveStudents;
            set
            {
                Entity.ActiveStudents = value;
                OnPropertyChanged();
            }
        }

        public int EjectedStudents
        {
            get => Entity.EjectedStudents;
            set
            {
                Entity.EjectedStudents = value;
                OnPropertyChanged();
            }
        }

        public int TerminatedStudents
        {
            get => Entity.TerminatedStudents;
            set
            {
                Entity.TerminatedStudents = value;
                OnPropertyChanged();
            }
        }

        public int DroppedStudents
        {
            get => Entity.DroppedStudents;
            set
            {
                Entity.DroppedStudents = value;
                OnPropertyChanged();
            }
        }

        public int ExpelledStudents
        {
            get => Entity.ExpelledStudents;
            set
            {
                Entity.ExpelledStudents = value;
                OnPropertyChanged();
            }
        }

        public int ArchivedStudents
        {
            get => Entity.ArchivedStudents;
            set
            {
                Entity.ArchivedStudents = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Archive state is held as text, not a bool. The setter raises IsArchived first and then
        /// the two computed properties that read it, so bindings on ShowBox and ShowRecover re-read
        /// the new value.
        /// </summary>
        public string IsArchived
        {
            get => Entity.IsArchived;
            set
            {
                Entity.IsArchived = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(ShowBox));
                OnPropertyChanged(nameof(ShowRecover));
            }
        }

        public DateTime? CreatedAt
        {
            get => Entity.CreatedAt;
            set
            {
                Entity.CreatedAt = value;
                OnPropertyChanged();
            }
        }

        public DateTime? UpdatedAt
        {
            get => Entity.UpdatedAt;
            set
            {
                Entity.UpdatedAt = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// Computed on each read from IsArchived, compared case-insensitively, and returned as a
        /// Visibility name. Only "no" shows the box, and null or any other value collapses it.
        /// Setting IsArchived raises a change for IsArchived, ShowBox and ShowRecover.
        /// </summary>
        [JsonIgnore]
        public string ShowBox { get => IsArchived?.ToLower() != "no" ? "Collapsed" : "Visible"; }

        /// <summary>
        /// Mirrors ShowBox but shows only for "yes". For example, "Yes" lowercases to "yes" and
        /// gives Visible, while null gives null, which is not equal to "yes", so it gives
        /// Collapsed. "no" shows the box and hides recover, and any third value hides both.
        /// </summary>
        [JsonIgnore]
        public string ShowRecover { get => IsArchived?.ToLower() != "yes" ? "Collapsed" : "Visible"; }


        #region Photo Upload Support

        /// <summary>
        /// 5 × 1024 × 1024 = 5,242,880 bytes; the L suffix makes the multiplication run in long.
        /// </summary>
        private const long MaxImageSizeBytes = 5L * 1024 * 1024;

        // Editing
        [ObservableProperty] private string editSchoolImage;
        /// <summary>
        /// Initial label of the upload button; the upload command changes it once a file loads.
        /// </summary>
        [ObservableProperty] private string editUploadBtnText = "+/Update Badge";
        /// <summary>
        /// Decoded image shown as the preview; null means no preview.
        /// </summary>
        [ObservableProperty] private System.Windows.Media.Imaging.BitmapSource editPreviewSource;

        [ObservableProperty] private string editSchoolName;
        /// <summary>
        /// Holds a whole CurriculumModel rather than a name string, unlike the entity's
        /// SchoolCurriculumName.
        /// </summary>
        [ObservableProperty] private CurriculumModel editSchoolCurriculumName;

        [ObservableProperty] private string editCountry;
        [ObservableProperty] private string editSchoolEmail;
        [ObservableProperty] private string editSchoolDomain;
        [ObservableProperty] private string editPhone;
        [ObservableProperty] private string editPhoneTwo;
        [ObservableProperty] private string editPoBox;
        [ObservableProperty] private string editSchoolAddress;
        [ObservableProperty] private string editSchoolMotto;

        /// <summary>
        /// The toolkit generates an async EditUploadPhotoCommand from this method for the view to
        /// bind.
        /// </summary>
        [RelayCommand]
        public async Task EditUploadPhoto()
        {
            try
            {
                // The filter limits the picker to jpg, jpeg, png and webp extensions, and turning
                // off Multiselect means FileName holds one path.
                var dialog = new Microsoft.Win32.OpenFileDialog
                {
                    Title = "Select a photo",
                    Filter = "Image Files|*.jpg;*.jpeg;*.png;*.webp",
                    Multiselect = false
                };

                // ShowDialog returns a nullable bool, and closing or cancelling the dialog does
                // not give true, so nothing changes in that case.
                if (dialog.ShowDialog() == true)
                {
                    string filePath = dialog.FileName;

                    // File size validation
                    var fileInfo = new System.IO.FileInfo(filePath);
                    // Size is checked before any decoding. The test is strictly greater, so a file
                    // of exactly 5,242,880 bytes is accepted.
                    if (fileInfo.Length > MaxImageSizeBytes)
                    {
                        System.Windows.MessageBox.Show(
                            $"The selected image is too large.\nMaximum allowed size is 5 MB.",
                            "File too large",
                            System.Windows.MessageBoxButton.OK,
                            System.Windows.MessageBoxImage.Warning);
                        // Returning here leaves any earlier preview, button text and Base64 image
                        // as they were.
                        return;
                    }

                    var bitmap = new System.Windows.Media.Imaging.BitmapImage();
                    bitmap.BeginInit();
                    // OnLoad reads the whole file during EndInit, so the bitmap does not keep the
                    // file open afterwards.
                    bitmap.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    bitmap.UriSource = new Uri(filePath);
                    bitmap.EndInit();
                    // Freezing makes the bitmap immutable, which lets it be shared across threads.
                    bitmap.Freeze();

                    // The preview and the label are set before the bytes are read, so if
                    // ReadAllBytes throws, the new preview shows while EditSchoolImage keeps its
                    // previous value.
                    EditPreviewSource = bitmap;
                    EditUploadBtnText = "Change Photo";

                    var bytes = System.IO.File.ReadAllBytes(filePath);
                    // Base64 turns each 3 bytes into 4 characters; a 5,242,880-byte file becomes
                    // ceil(5,242,880 / 3) × 4 = 6,990,508 characters.
                    EditSchoolImage = Convert.ToBase64String(bytes);
                }
            }
            catch (Exception ex)
            {
                // Any failure in the steps above, such as a file with an allowed extension that
                // does not decode as an image, ends up here as a plain message box.
                System.Windows.MessageBox.Show($"Error uploading photo: {ex.Message}");
            }
        }

       

        /// <summary>
        /// Generates EditCancelPhotoUploadCommand; it undoes what the upload command set.
        /// </summary>
        [RelayCommand]
        public async Task EditCancelPhotoUpload()
        {
            try
            {
                // Clears the preview, resets the label and drops the Base64 data, so no pending
                // image is left.
                EditPreviewSource = null;
                EditUploadBtnText = "+/Update Photo";
                EditSchoolImage = null;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show($"Error canceling photo upload: {ex.Message}");
            }
        }
        #endregion

    }
}
