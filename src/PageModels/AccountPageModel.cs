/*
 * View model for a school account form. InitializeAsync fills the curriculum and pricing-plan
 * lists from AppCache and subscribes to the static PriceModel.OnSelected event, so it must run
 * before the user picks a price. HandlePriceSelected keeps one plan marked as selected and mirrors
 * it into SelectedPrice. AddData checks the fields and stored credentials, then passes the form to
 * AppDataCreate.SaveAndSyncAsync, with IsBusy and IsVisible flipped for the length of the call.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Win32;
using PdfSharp; 
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using SchoolUI.Data.Entities;
using SchoolUI.Models;
using SchoolUI.Utilities;
using System.Collections.ObjectModel;
using System.Text.Json;
using System.Windows;


namespace SchoolUI.PageModels
{
    public partial class AccountPageModel : ObservableObject
    {
        /// <summary>
        /// The toolkit generates a public AllCurriculums property with change notification from
        /// this field; after InitializeAsync, index 0 is always the placeholder entry.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<CurriculumModel> allCurriculums;

        [ObservableProperty]
        private CurriculumModel? selectedCurriculum;

        [ObservableProperty]
        private ObservableCollection<PriceModel> prices;

        [ObservableProperty]
        private PriceModel? selectedPrice;

        [ObservableProperty]
        private string? schoolName;

        [ObservableProperty]
        private string? phoneOne;

        [ObservableProperty]
        private string? phoneTwo;

        [ObservableProperty]
        private string? schoolEmail;

        [ObservableProperty]
        private string? pobox;

        [ObservableProperty]
        private string? schoolAddress;

        [ObservableProperty]
        private string? country;

        [ObservableProperty]
        private string? schoolMotto;

        [ObservableProperty]
        private bool isBasicPlan;

        [ObservableProperty]
        private bool isStandardPlan;

        [ObservableProperty]
        private bool isPremiumPlan;

        /// <summary>
        /// IsVisible and IsBusy are always set as opposites around a save, hiding the form while
        /// the busy state shows.
        /// </summary>
        [ObservableProperty]
        private bool isVisible = true;

        [ObservableProperty]
        private bool isBusy = false;
        

        public async Task InitializeAsync()
        {
            // The flag is cleared before awaiting CacheInitializer, and the lists below are built
            // from AppCache only after that await completes.
            AppCache.IsInitialized = false;
            await CacheInitializer.InitializeAsync();

            var currTask = Task.Run(async () =>
            {
                var list = AppCache.Curriculums.Select(x => new CurriculumModel(x)).ToList();
                // The placeholder has Id -1, so leaving it selected fails the Id > 0 check in
                // AddData and forces a real choice.
                var placeholder = new CurriculumModel(new Curriculum
                {
                    Id = -1,
                    Title = "Select"
                });
                list.Insert(0, placeholder);
                return (new ObservableCollection<CurriculumModel>(list), placeholder);
            });

            var priceTask = Task.Run(async () =>
            {
                return new ObservableCollection<PriceModel>(AppCache.PricingPlans.Select(x => new PriceModel(x)).ToList());
            });

            // Both lists are built on pool threads and assigned to the bound properties only after
            // both finish, back in the caller's context.
            await Task.WhenAll(currTask, priceTask);

            var (allCurriculums, placeholderCurr) = await currTask;
            AllCurriculums = allCurriculums;
            Prices = await priceTask;

            SelectedCurriculum = placeholderCurr;

            // OnSelected is accessed through the type, so this handler receives selections raised
            // by any PriceModel instance.
            PriceModel.OnSelected += HandlePriceSelected;     
        }

        private void HandlePriceSelected(PriceModel newlySelected)
        {
            if (Prices == null) return;
            foreach (var p in Prices)
            {
                // Reference comparison marks only the model that raised the event, so at most one
                // price in the list shows as selected.
                p.IsSelectedPrice = (p == newlySelected);
            }
            SelectedPrice = newlySelected;
        }

        [RelayCommand]
        public async Task AddData()
        {
            try
            {
                IsVisible = false;
                IsBusy = true;

                // A lifted comparison such as null > 0 is false, so a missing selection fails just
                // like the placeholder -1 or an Id of 0. Pobox is the one text field not required.
                if (!(SelectedCurriculum?.Id > 0) || 
                    !(SelectedPrice?.Id > 0) || 
                    string.IsNullOrWhiteSpace(SchoolName) || 
                    string.IsNullOrWhiteSpace(PhoneOne) || 
                    string.IsNullOrWhiteSpace(PhoneTwo) || 
                    string.IsNullOrWhiteSpace(SchoolEmail) || 
                    string.IsNullOrWhiteSpace(SchoolAddress) || 
                    string.IsNullOrWhiteSpace(Country) || 
                    string.IsNullOrWhiteSpace(SchoolMotto))
                {
                    MessageBox.Show("All critical fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }


                // Both credentials are read before any save, and if either is missing the method
                // returns without calling SaveAndSyncAsync.
                string? apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }


                // Renaming a member of this anonymous object changes the member names that
                // SaveAndSyncAsync receives alongside the "school" argument.
                var result = await AppDataCreate.SaveAndSyncAsync(
                    new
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
                        PricingPlanId = SelectedPrice?.Id
                    }, 
                    "school", 
                    apiKey, 
                    schoolId);

                if (result.Success)
                {
                    // Only the text fields are cleared; the curriculum and price selections stay
                    // as they were.
                    SchoolName = string.Empty;
                    PhoneOne = string.Empty;
                    PhoneTwo = string.Empty;
                    SchoolEmail = string.Empty;
                    Pobox = string.Empty;
                    Country = string.Empty;
                    SchoolAddress = string.Empty;
                    SchoolMotto = string.Empty;

                    IsBusy = false;
                    IsVisible = true;

                    MessageBox.Show(result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    IsBusy = false;
                    IsVisible = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // The finally block runs on every exit, including the validation and credential
                // early returns and the catch, so the form is shown again in every case.
                IsBusy = false;
                IsVisible = true;
            }
        }

    }
}
