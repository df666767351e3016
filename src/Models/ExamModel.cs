/*
 * Wraps an exam entity as a bindable model and adds the editing state for one exam. Each property
 * on the model reads from and writes to the wrapped entity, then raises a change notification. For
 * editing, LoadEditData builds the full term list with a placeholder entry at the front. After
 * that, changing EditYear starts a debounced refresh that narrows the terms to that year and picks
 * a default term. ExamTypeModel wraps an exam type in the same pass-through way.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SchoolUI.Data.Entities;
using SchoolUI.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SchoolUI.Models
{
    public partial class ExamModel : ObservableObject
    {
        /// <summary>
        /// Each [ObservableProperty] field makes the toolkit generate a public property that raises
        /// notifications, such as IsBusy from isBusy.
        /// </summary>
        [ObservableProperty]
        private bool isBusy = false;

        [ObservableProperty]
        private bool showDetails = false;   // toggles summary/edit

        [ObservableProperty]
        private bool isVisible = true; // ✅ Controls visibility

        [ObservableProperty]
        private bool showEditForm = false;

        [ObservableProperty]
        private SchoolYearModel? editYear;

        [ObservableProperty]
        private SchoolTermModel editTerm;

        [ObservableProperty]
        private ExamTypeModel editType;

        [ObservableProperty]
        private string editDetails;
        /// <summary>
        /// Holds a visibility keyword as text, "Visible" or "Collapsed", and not a bool.
        /// </summary>
        [ObservableProperty]
        private string isEditing = "Visible";

        [ObservableProperty]
        private string isFormOn = "Collapsed";

        [ObservableProperty]
        private DateTime? editStartDate;

        [ObservableProperty]
        private DateTime? editEndDate;


        [ObservableProperty]
        private ObservableCollection<SchoolTermModel> allEditTerms;

        [ObservableProperty]
        private ObservableCollection<SchoolTermModel> editTermz;
        /// <summary>
        /// Belongs to the most recent term refresh; every new call to LoadEditYearTermsAsync
        /// cancels it and replaces it.
        /// </summary>
        private CancellationTokenSource? _edityrstFilterCts;

        public ExamModel(Exam entity) => Entity = entity;
        public SchoolUI.Data.Entities.Exam Entity { get; }

        public int Id => Entity.Id;
        /// <summary>
        /// Each setter writes the value to the entity first and only then raises the change, so
        /// bound views read the stored value.
        /// </summary>
        public int? TaskTypeId { get => Entity.TaskTypeId; set { Entity.TaskTypeId = value; OnPropertyChanged(nameof(TaskTypeId)); } }
        public string TaskTypeName { get => Entity.TaskTypeName; set { Entity.TaskTypeName = value; OnPropertyChanged(nameof(TaskTypeName)); } }
        public int? YearId { get => Entity.AcademicYearId; set { Entity.AcademicYearId = value; OnPropertyChanged(nameof(YearId)); } }
        public string Year { get => Entity.YearName; set { Entity.YearName = value; OnPropertyChanged(nameof(Year)); } }
        public int? TermId { get => Entity.AcademicTermId; set { Entity.AcademicTermId = value; OnPropertyChanged(nameof(TermId)); } }
        public int? TermNumber { get => Entity.TermNumber; set { Entity.TermNumber = value; OnPropertyChanged(nameof(TermNumber)); } }
        public string RelatedGrades { get => Entity.RelatedGrades; set { Entity.RelatedGrades = value; OnPropertyChanged(nameof(RelatedGrades)); } }
        public string SummaryDetails { get => Entity.SummaryDetails; set { Entity.SummaryDetails = value; OnPropertyChanged(nameof(SummaryDetails)); } }
        public string Description { get => Entity.Description; set { Entity.Description = value; OnPropertyChanged(nameof(Description)); } }
        public string TaskStart { get => Entity.TaskStart; set { Entity.TaskStart = value; OnPropertyChanged(nameof(TaskStart)); } }
        public string TaskEnd { get => Entity.TaskEnd; set { Entity.TaskEnd = value; OnPropertyChanged(nameof(TaskEnd)); } }
        /// <summary>
        /// Kept only on this model and not on the entity; setting it raises no notification.
        /// </summary>
        public List<YearLevelModel>? YearLevels { get; set; }
        public DateTime? CreatedAt { get => Entity.CreatedAt; set { Entity.CreatedAt = value; OnPropertyChanged(nameof(CreatedAt)); } }
        public DateTime? UpdatedAt { get => Entity.UpdatedAt; set { Entity.UpdatedAt = value; OnPropertyChanged(nameof(UpdatedAt)); } }
        public string? IsArchived { get => Entity.IsArchived; set { Entity.IsArchived = value; OnPropertyChanged(nameof(IsArchived)); } }
        [System.Text.Json.Serialization.JsonIgnore]
        public string ShowBox => IsArchived?.ToLower() == "no" ? "Visible" : "Collapsed";
        [System.Text.Json.Serialization.JsonIgnore]
        public string ShowRecover => IsArchived?.ToLower() == "yes" ? "Visible" : "Collapsed";

        /// <summary>
        /// Call this before any year is chosen: the refresh filters AllEditTerms, and while that is
        /// null it yields an empty list.
        /// </summary>
        public async Task LoadEditData()
        {
            // Load terms
            var terms = (await AppDataHelper.GetAllTermsAsync() ?? new List<SchoolTerm>())
                .Select(e => new SchoolTermModel(e))
                .ToList();
            // The placeholder uses Id -1 so that the default-selection step in the refresh can
            // skip it.
            var all = new SchoolTermModel(new SchoolTerm { Id = -1, Summary = "Select" });
            terms.Insert(0, all);
            AllEditTerms = new System.Collections.ObjectModel.ObservableCollection<SchoolTermModel>(terms);
            // Starts unfiltered as a separate collection, so replacing it later leaves
            // AllEditTerms whole.
            EditTermz = new System.Collections.ObjectModel.ObservableCollection<SchoolTermModel>(AllEditTerms);



        }

        public async Task LoadEditYearTermsAsync()
        {
           

            _edityrstFilterCts?.Cancel();
            _edityrstFilterCts = new CancellationTokenSource();
            var token = _edityrstFilterCts.Token;

            try
            {
                // If the year changes twice within 200 ms, the first call's delay throws on
                // cancellation. Only the second call goes on to filter.
                await Task.Delay(200, token); // debounce

                int? selectedYearId = EditYear?.Id;
                // A null year or the -1 placeholder year keeps every term. Otherwise only terms
                // whose YearId matches are kept.
                var filtered = AllEditTerms?
               .Where(b =>
                    !selectedYearId.HasValue || selectedYearId.Value == -1 ||
                    b.YearId == selectedYearId.Value)
                   .ToList() ?? new List<SchoolTermModel>();

                // Stops before replacing EditTermz if a newer call has cancelled this one.
                token.ThrowIfCancellationRequested();

                EditTermz = new ObservableCollection<SchoolTermModel>(filtered);

                // ✅ Default selection: match TermId or fall back to the first real term
                int? termId = TermId;
                // With TermId 5 and term 5 in the filtered list, term 5 is chosen. With no match,
                // the first term whose Id is not -1 is chosen. If there is none, the result is
                // null.
                EditTerm = EditTermz.FirstOrDefault(t => t.Id == termId)
                           ?? EditTermz.FirstOrDefault(t => t.Id != -1);
            }
            catch (OperationCanceledException)
            {
                // Suppress exception — no action needed when debounce cancels
            }
        }

        partial void OnEditYearChanged(SchoolYearModel? value)
        {
            // The task is discarded and not awaited, so setting EditYear returns at once.
            _ = LoadEditYearTermsAsync(); // triggers term refresh
        }

    }


    // Wraps an exam type so pickers can bind to it
    public class ExamTypeModel : ObservableObject
    {
        public SchoolUI.Data.Entities.ExamType Entity { get; }
        public ExamTypeModel(SchoolUI.Data.Entities.ExamType entity) => Entity = entity;

        /// <summary>
        /// Id is read-only and comes from the entity; Name writes through to the entity and raises
        /// a notification.
        /// </summary>
        public int Id => Entity.Id;
        public string Name { get => Entity.Name; set { Entity.Name = value; OnPropertyChanged(nameof(Name)); } }
    }

}
