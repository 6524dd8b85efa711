// Replacement for the missing part of CI.QuickSave (see README): the root files under the storage location.
using System.IO;
using System.Security.Cryptography;
using System.Text;
using CI.QuickSave.Core.Util;
using Newtonsoft.Json.Linq;

namespace CI.QuickSave.Core.Storage
{
    public static class FileAccess
    {
        /// <summary>
        /// The folder of the root files, as in the library: StorageLocation/QuickSave.
        /// </summary>
        public static string BasePath
        {
            get { return Path.Combine(QuickSaveGlobalSettings.StorageLocation, "QuickSave"); }
        }

        public static bool Exists(string filename)
        {
            return File.Exists(filename);
        }

        /// <summary>
        /// The keys of a root, or null if it was never saved.
        /// </summary>
        internal static JObject Load(string root, QuickSaveSettings settings)
        {
            string path = PathOf(root);
            if (!File.Exists(path))
            {
                return null;
            }
            string text = File.ReadAllText(path);
            if (settings.SecurityMode == SecurityMode.Aes)
            {
                text = Decrypt(text, settings.Password);
            }
            return JObject.Parse(Compression.Decompress(text, settings.CompressionMode));
        }

        internal static void Save(string root, QuickSaveSettings settings, JObject items)
        {
            string text = Compression.Compress(items.ToString(), settings.CompressionMode);
            if (settings.SecurityMode == SecurityMode.Aes)
            {
                text = Encrypt(text, settings.Password);
            }
            Directory.CreateDirectory(BasePath);
            File.WriteAllText(PathOf(root), text);
        }

        private static string PathOf(string root)
        {
            return $"{BasePath}/{root}.json";
        }

        // AES-256 with a key derived from the password; the text is salt + IV + cipher, in Base64.
        private static string Encrypt(string text, string password)
        {
            byte[] salt = RandomNumberGenerator.GetBytes(16);
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key(password, salt);
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV);
                byte[] data = new byte[32 + cipher.Length];
                salt.CopyTo(data, 0);
                aes.IV.CopyTo(data, 16);
                cipher.CopyTo(data, 32);
                return System.Convert.ToBase64String(data);
            }
        }

        private static string Decrypt(string text, string password)
        {
            byte[] data = System.Convert.FromBase64String(text);
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key(password, data[..16]);
                return Encoding.UTF8.GetString(aes.DecryptCbc(data[32..], data[16..32]));
            }
        }

        private static byte[] Key(string password, byte[] salt)
        {
            return Rfc2898DeriveBytes.Pbkdf2(password, salt, 10000, HashAlgorithmName.SHA256, 32);
        }
    }
}
