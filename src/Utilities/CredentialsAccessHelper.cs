/*
 * Gates access with a password prompt: it resolves the current school id, asks for a password in a
 * modal input box, and compares the entry with an exact, case-sensitive match against that
 * school's AdminPass in AppCache.SchoolData. A missing school id, a blank entry or an unknown
 * school returns false silently; only a wrong password shows a warning.
 */
using Microsoft.VisualBasic;
using SchoolUI.Data.Entities;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace SchoolUI.Utilities
{
    public static class CredentialsAccessHelper
    {

        public static async Task<bool> VerifyAsync()
        {

            int? schoolId = await UserDataHelper.GetSchoolIdAsync();
            if (schoolId == null)
                return false;

            string enteredPassword = Interaction.InputBox(
                "Enter credentials page password",
                "Security Check",
                ""
            );

            // Cancelling the input box returns an empty string, so it is handled like a blank
            // entry.
            if (string.IsNullOrWhiteSpace(enteredPassword))
                return false;

            School school = AppCache.SchoolData.FirstOrDefault(s => s.Id == schoolId);

            if (school == null)
                return false;

            if (enteredPassword != school.AdminPass)
            {
                MessageBox.Show(
                    "Invalid password.",
                    "Access Denied",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning
                );

                return false;
            }
            return true;
        }
    }
}
