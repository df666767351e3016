/*
 * Supplies the database password, which is generated once, stored encrypted with Windows DPAPI for
 * the current user, and read back and decrypted on later calls.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;


namespace SchoolUI.Data.Security
{
    public static class SecureKeyManager
    {
        private static readonly string AppFolder =
            Path.Combine(Environment.GetFolderPath(
                Environment.SpecialFolder.ApplicationData),
                "SchoolUI");

        private static readonly string KeyFile =
            Path.Combine(AppFolder, "db.key");

        public static string GetOrCreateKey()
        {
            Directory.CreateDirectory(AppFolder);

            if (File.Exists(KeyFile))
            {
                byte[] encrypted = File.ReadAllBytes(KeyFile);

                // CurrentUser scope means only the same Windows account can decrypt the key; under
                // another account, or with the file copied elsewhere, Unprotect throws and the
                // database cannot be opened.
                byte[] decrypted = ProtectedData.Unprotect(
                    encrypted,
                    null,
                    DataProtectionScope.CurrentUser);

                return Encoding.UTF8.GetString(decrypted);
            }

            // Two GUIDs in N format give 32 hex digits each, so the key is 64 characters long.
            string key =
                Guid.NewGuid().ToString("N") +
                Guid.NewGuid().ToString("N");

            byte[] data = Encoding.UTF8.GetBytes(key);

            byte[] protectedData = ProtectedData.Protect(
                data,
                null,
                DataProtectionScope.CurrentUser);

            File.WriteAllBytes(KeyFile, protectedData);

            return key;
        }
    }
}
