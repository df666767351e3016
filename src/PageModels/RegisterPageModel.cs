/*
 * Backs a school registration form. InitializeAsync refreshes the shared cache, fills the
 * curriculum list with a placeholder entry first, fills the price list, and subscribes to price
 * selection. UploadPhoto loads a chosen image of up to 5 MB into a frozen preview bitmap and a
 * Base64 string, and CancelPhotoUpload clears both. AddData hides the form and checks that a real
 * curriculum, a real price and the required text fields are set. It then gets an API key and
 * school id, sends the record through ApiDataSaveHelper, and clears the text fields on success.
 * Price selections reach this model only after InitializeAsync subscribes to the static
 * PriceModel.OnSelected event.
 */
using System;
using System.Buffers.Text;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SchoolUI.Data.Entities;
using SchoolUI.Models;
using SchoolUI.Utilities;
using Microsoft.Win32;

namespace SchoolUI.PageModels
{
    public partial class RegisterPageModel : ObservableObject
    {
        /// <summary>
        /// Holds the cached curriculums with a placeholder at index 0 whose Id is -1, which AddData
        /// treats as no selection because it requires an Id above zero.
        /// </summary>
        [ObservableProperty] private ObservableCollection<CurriculumModel> allCurriculums;
        [ObservableProperty] private CurriculumModel selectedCurriculum;

        /// <summary>
        /// Stays null until InitializeAsync runs, and HandlePriceSelected returns early in that
        /// case.
        /// </summary>
        [ObservableProperty] private ObservableCollection<PriceModel> prices;
        /// <summary>
        /// Set by HandlePriceSelected when a PriceModel raises OnSelected, and AddData requires its
        /// Id to be above zero.
        /// </summary>
        [ObservableProperty] private PriceModel selectedPrice;

        [ObservableProperty] private string schoolName;
        [ObservableProperty] private string phoneOne;
        [ObservableProperty] private string phoneTwo;
        [ObservableProperty] private string schoolEmail;
        [ObservableProperty] private string pobox;
        [ObservableProperty] private string schoolAddress;
        [ObservableProperty] private string country;
        [ObservableProperty] private string schoolMotto;
        [ObservableProperty] private bool isBasicPlan;
        [ObservableProperty] private bool isStandardPlan;
        [ObservableProperty] private bool isPremiumPlan;
        [ObservableProperty] private bool isVisible = true;
        [ObservableProperty] private bool isBusy = false;

        /// <summary>
        /// Base64 text of the picked file's raw bytes, or null when no photo is chosen; it is sent
        /// unchanged in the saved record.
        /// </summary>
        [ObservableProperty] private string schoolImage;

        [ObservableProperty] private string uploadBtnText = "Upload Photo";

        [ObservableProperty] private BitmapSource previewSource;

        /// <summary>
        /// 5 * 1024 * 1024 is 5,242,880 bytes; a file of exactly that size is accepted because the
        /// check below is strictly greater-than.
        /// </summary>
        private const long MaxImageSizeBytes = 5 * 1024 * 1024; // 5MB

        [RelayCommand]
        private void UploadPhoto()
        {

            try
            {
                OpenFileDialog fileDialog = new OpenFileDialog
                {
                    Title = "Select a photo",
                    Filter = "Image Files|*.jpg;*.jpeg;*.png;*.webp",
                    Multiselect = false
                };

                // ShowDialog returns a nullable bool, so both false and null end the command
                // without touching any property.
                if (fileDialog.ShowDialog() != true)
                    return;

                string filePath = fileDialog.FileName;

                // Check file size
                FileInfo fileInfo = new FileInfo(filePath);
                // The size comes from file metadata before any bytes are read, so an oversized
                // file is never loaded and the current preview and image are kept.
                if (fileInfo.Length > MaxImageSizeBytes)
                {
                    MessageBox.Show(
                        "The selected image is too large.\nMaximum allowed size is 5 MB.",
                        "File too large",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return;
                }

                // Load image immediately for preview (fast, no Base64 yet)
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                // OnLoad reads the whole image during EndInit, so the bitmap does not keep the
                // file open afterwards.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.UriSource = new Uri(filePath);
                bitmap.EndInit();
                bitmap.Freeze(); // Important: allows use across threads and avoids future memory issues

                PreviewSource = bitmap; // Shows immediately in the image control

                UploadBtnText = "Change Photo"; // Optional: inform user

                // Convert the file to Base64 for saving
                byte[] fileBytes = File.ReadAllBytes(filePath);

                // The file is read a second time and encoded as-is, so the saved format is
                // whatever the file was; Base64 grows the data by about a third, so a 5 MB file
                // gives roughly 7 MB of text.
                SchoolImage = Convert.ToBase64String(fileBytes);
            }
            catch (Exception ex)
            {
                // Properties already set before a failure keep their values, so if the second read
                // fails, the preview shows while SchoolImage stays unchanged.
                MessageBox.Show("Error uploading photo: " + ex.Message);
            }
        }


        [RelayCommand]
        private void CancelPhotoUpload()
        {
            try
            {
                // Returns the three photo properties to their initial state, so the next AddData
                // sends a null SchoolImage.
                PreviewSource = null;
                UploadBtnText = "Upload Photo";
                SchoolImage = null;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error canceling photo upload: " + ex.Message);
            }
        }

        /// <summary>
        /// Passed as the last argument to SaveAndSyncAsync.
        /// </summary>
        public string _module = "Register";
        public async Task InitializeAsync()
        {
            // Initialize curriculums
            // Toggle to refresh cache...
            AppCache.IsInitialized = false;
            // The flag is cleared just before this call, so the initializer sees the cache as not
            // yet loaded; the collections read below come from AppCache afterwards.
            await CacheInitializer.InitializeAsync();

            // Convert cached curriculums to your display model
            var curriculumList = AppCache.Curriculums
                .Select(x => new CurriculumModel(x))
                .ToList();

            // Selecting this placeholder makes the picker show "Select" until the user chooses,
            // and its Id of -1 fails validation in AddData.
            CurriculumModel defaultCurriculum = new CurriculumModel(new Curriculum
            {
                Id = -1,
                Title = "Select"
            }
            );

            curriculumList.Insert(0, defaultCurriculum);

            // Assign to ObservableCollection
            AllCurriculums = new ObservableCollection<CurriculumModel>(curriculumList);

            // Optionally set first item as selected
            SelectedCurriculum = defaultCurriculum;

            // Get raw pricing plans
            var rawPlans = AppCache.PricingPlans;

            // Convert to PriceModel for display
            Prices = new ObservableCollection<PriceModel>(
                rawPlans.Select(x => new PriceModel(x)).ToList()
            );
            // Because the event is static, a selection on any PriceModel instance reaches this
            // handler.
            PriceModel.OnSelected += HandlePriceSelected;
        }

        private void HandlePriceSelected(PriceModel newlySelected)
        {
            if (Prices == null) return;

            // Unselect all others
            foreach (var price in Prices)
            {
                // Compares by reference, so only the clicked instance ends up with IsSelectedPrice
                // true, giving single-choice behaviour across the list.
                price.IsSelectedPrice = (price == newlySelected);
            }

            // Set this as the selected price for AddData logic
            SelectedPrice = newlySelected;
        }



        /// <summary>
        /// Save new data after checking the required fields...
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        public async Task AddData()
        {
            try
            {
                // Check required data is filled...

                IsVisible = false;
                IsBusy = true;
                // Nullable comparisons make a null selection fail; for example, with SelectedPrice
                // null, null > 0 is false and the warning shows. Pobox and SchoolImage are not
                // required.
                if (SelectedCurriculum?.Id > 0 &&
                SelectedPrice?.Id > 0 &&
                !string.IsNullOrWhiteSpace(SchoolName) &&
                !string.IsNullOrWhiteSpace(PhoneOne) &&
                !string.IsNullOrWhiteSpace(PhoneTwo) &&
                !string.IsNullOrWhiteSpace(SchoolEmail) &&
                !string.IsNullOrWhiteSpace(SchoolAddress) &&
                !string.IsNullOrWhiteSpace(Country) &&
                !string.IsNullOrWhiteSpace(SchoolMotto))
                {
                    // Continue with registration logic...
                }
                else
                {
                    MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    IsBusy = false;
                    IsVisible = true;
                    return;
                }

                string apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();
                // !(schoolId > 0) is true both when the id is null and when it is zero or
                // negative.
                if (string.IsNullOrWhiteSpace(apiKey) || !(schoolId > 0))
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    // IsBusy and IsVisible are restored by the finally block on this path.
                    return;
                }

                // The curriculum and pricing plan ids come from the selections that were checked
                // above zero.
                var newRecord = new
                {
                    CurriculumId = SelectedCurriculum?.Id,
                    SchoolName,
                    PhoneOne,
                    PhoneTwo,
                    SchoolEmail,
                    Pobox,
                    Country,
                    SchoolAddress,
                    SchoolMotto,
                    SchoolImage, // even if null
                    PricingPlanId = SelectedPrice?.Id
                };

                // schoolId has a value here because the check above returns otherwise.
                var result = await ApiDataSaveHelper.SaveAndSyncAsync(newRecord, "school", apiKey, schoolId.Value, _module);

                if (result.Success)
                {
                    // Clear all fields
                    SchoolName = string.Empty;
                    PhoneOne = string.Empty;
                    PhoneTwo = string.Empty;
                    SchoolEmail = string.Empty;
                    Pobox = string.Empty;
                    Country = string.Empty;
                    SchoolAddress = string.Empty;
                    SchoolMotto = string.Empty;
                    // Only the text fields and SchoolImage are cleared; the selected curriculum,
                    // price, preview and button text remain.
                    SchoolImage = null;

                    IsBusy = false;
                    IsVisible = true;
                    MessageBox.Show(result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    IsBusy = false;
                    IsVisible = true;
                    return;
                }

            }
            catch (Exception ex)
            {
                // Exceptions from the helpers or the save call end up here.
                MessageBox.Show("An unexpected error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Runs on every exit path, including the early returns, so the form is shown again
                // and the busy flag is lowered.
                IsBusy = false;
                IsVisible = true;
            }
        }



    }
}
