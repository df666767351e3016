/*
 * Saves a student's edits through the API and copies the returned record into the local database.
 * The command checks the edit fields and reads the stored API key and school id. It then builds a
 * payload named with the API's field names and passes it, with _module, to the update helper. On
 * success the page is reinitialized and the student reloaded by id; otherwise a message box
 * explains the failure. The finally block always clears the busy state.
 */
using System;
using System.Dynamic;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SchoolUI.Data.Entities;
using SchoolUI.Models;
using SchoolUI.Utilities;

namespace SchoolUI.PageModels
{
    public partial class StudentDetailPageModel : ObservableObject
    {
        /// <summary>
        /// The toolkit generates a bindable command from this method; a null parameter makes it
        /// return before any state changes.
        /// </summary>
        [RelayCommand]
        public async Task UpdateStudentData(StudentModel? student)
        {
            if (student == null)
                return;
            // This flag is set only after the local sync finishes, and it decides whether the
            // finally block reloads the student.
            bool saved = false;
            try
            {
                //disable interaction
                student.IsVisible = false;
                student.IsBusy = true;
                // This is cleared before any check, so it stays false even when validation or
                // missing credentials stop the save.
                _isInitialized = false;

                // Middle name, other name, id number, email, image, year, term and stream are not
                // required here, and a status of "Select" counts as none chosen.
                if (string.IsNullOrWhiteSpace(student.EditStatus) || student.EditStatus == "Select" ||
                    string.IsNullOrWhiteSpace(student.EditFirstName) || string.IsNullOrWhiteSpace(student.EditLastName) ||
                    string.IsNullOrWhiteSpace(student.EditGender) || student.EditAge == null ||
                    string.IsNullOrWhiteSpace(student.EditBirthDate) || string.IsNullOrWhiteSpace(student.EditHomeAddress) ||
                    string.IsNullOrWhiteSpace(student.EditPhoneOne) || string.IsNullOrWhiteSpace(student.EditPhoneTwo))
                {
                    MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();

                int id = student.Id;
                if (string.IsNullOrWhiteSpace(apiKey) || !schoolId.HasValue)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // An ExpandoObject lets the payload take the API's snake_case names one by one; an
                // unselected year, term or stream is sent as null.
                dynamic formData = new ExpandoObject();
                formData.school = schoolId.Value;
                formData.school_year = student.EditYear?.Id;
                formData.school_term = student.EditTerm?.Id;
                formData.fname = student.EditFirstName;
                formData.stream = student.EditStream?.Id;
                formData.mname = student.EditMiddleName;
                formData.oname = student.EditOtherName;
                formData.lname = student.EditLastName;
                formData.gender = student.EditGender;
                formData.birth_date = student.EditBirthDate;
                formData.age = student.EditAge;
                formData.status = student.EditStatus;
                formData.id_number = student.EditIdNumber;
                formData.phone_one = student.EditPhoneOne;
                formData.phone_two = student.EditPhoneTwo;
                formData.email = student.EditEmailAddress;
                formData.home = student.EditHomeAddress;
                // The photo key is left out entirely when no image is set, rather than sent blank.
                if (!string.IsNullOrWhiteSpace(student.EditStudentImage))
                    formData.photo = student.EditStudentImage;

                var result = await ApiDataUpdateHelper.UpdateAndSyncAsync(
                    formData,
                    "students",
                    apiKey,
                    schoolId.Value,
                    id,
                    _module
                );

                // A reported success that comes back without record JSON is handled as a failure.
                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Student>(result.DataJson);
                    saved = true;
                    if (SelectedStudent != null)
                        await InitializeAsync(SelectedStudent, false);
                    MessageBox.Show(result.Message ?? "Record updated successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message ?? "Failed to save record.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                // If the exception comes before the local sync completes, saved stays false, so
                // the edits are kept.
                MessageBox.Show($"An unexpected error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                student.IsBusy = false;
                student.IsVisible = true;
                // The student is reloaded by id only after a save, so unsaved edits are kept
                // when validation, credentials or the save fail.
                if (saved)
                    SelectedStudent = await GetStudentByIdAsync(student.Id);
                // This runs after every attempt, saved or not, so the details panel is shown
                // again.
                if (SelectedStudent != null)
                {
                    ToggleStudentDetails();
                    IsStudentDetailsVisible = true;
                }
            }
        }
    }
}
