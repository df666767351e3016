// Stand-in for System.Security.Cryptography.ProtectedData (Windows DPAPI), which does not exist on
// Linux. It is compiled only into the Linux tests, never into the app. The bytes are really
// protected for the current user: AES-GCM under a random key kept in a file that only this user
// may read, in the user's application-data folder.
namespace System.Security.Cryptography
{
    public enum DataProtectionScope
    {
        CurrentUser,
        LocalMachine
    }

    public static class ProtectedData
    {
        private const int NonceSize = 12;
        private const int TagSize = 16;

        public static byte[] Protect(byte[] userData, byte[]? optionalEntropy, DataProtectionScope scope)
        {
            var nonce = RandomNumberGenerator.GetBytes(NonceSize);
            var tag = new byte[TagSize];
            var cipher = new byte[userData.Length];
            using var aes = new AesGcm(UserKey(), TagSize);
            aes.Encrypt(nonce, userData, cipher, tag, optionalEntropy);
            return [.. nonce, .. tag, .. cipher];
        }

        public static byte[] Unprotect(byte[] encryptedData, byte[]? optionalEntropy, DataProtectionScope scope)
        {
            if (encryptedData.Length < NonceSize + TagSize)
                throw new CryptographicException("The data is not protected data.");
            var plain = new byte[encryptedData.Length - NonceSize - TagSize];
            using var aes = new AesGcm(UserKey(), TagSize);
            aes.Decrypt(encryptedData.AsSpan(0, NonceSize), encryptedData.AsSpan(NonceSize + TagSize),
                encryptedData.AsSpan(NonceSize, TagSize), plain, optionalEntropy);
            return plain;
        }

        private static byte[] UserKey()
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "dpapi-standin");
            var file = Path.Combine(folder, "user.key");
            if (File.Exists(file))
                return File.ReadAllBytes(file);
            Directory.CreateDirectory(folder);
            var key = RandomNumberGenerator.GetBytes(32);
            using (var stream = new FileStream(file, new FileStreamOptions
            {
                Mode = FileMode.CreateNew,
                Access = FileAccess.Write,
                UnixCreateMode = UnixFileMode.UserRead | UnixFileMode.UserWrite
            }))
            {
                stream.Write(key);
            }
            return key;
        }
    }
}
