// Stand-in for the phone's ProtectedData (the two-argument Protect/Unprotect of Windows Phone 7): encrypts with
// AES and an app key that is made once and kept in the app's isolated storage, so that data lasts between launches.
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;

namespace System.Security.Cryptography
{
    public static class ProtectedData
    {
        private const string KeyFileName = "ProtectedData.key";

        /// <summary>
        /// The platform's ProtectedData uses the Windows data protection API; this stub instead
        /// uses AES-CBC, prepending the IV to the output, with a 32-byte key read from or first
        /// written to ProtectedData.key in isolated storage.
        /// </summary>
        public static byte[] Protect(byte[] userData, byte[] optionalEntropy)
        {
            using (Aes aes = CreateAes(optionalEntropy))
            {
                aes.GenerateIV();
                byte[] cipherText = aes.EncryptCbc(userData, aes.IV);
                byte[] result = new byte[aes.IV.Length + cipherText.Length];
                aes.IV.CopyTo(result, 0);
                cipherText.CopyTo(result, aes.IV.Length);
                return result;
            }
        }

        public static byte[] Unprotect(byte[] encryptedData, byte[] optionalEntropy)
        {
            using (Aes aes = CreateAes(optionalEntropy))
            {
                int ivLength = aes.BlockSize / 8;
                return aes.DecryptCbc(encryptedData.AsSpan(ivLength), encryptedData.AsSpan(0, ivLength));
            }
        }

        private static Aes CreateAes(byte[] optionalEntropy)
        {
            byte[] key = ReadOrCreateKey();
            if (optionalEntropy != null)
            {
                key = SHA256.HashData(key.Concat(optionalEntropy).ToArray());
            }

            Aes aes = Aes.Create();
            aes.Key = key;
            return aes;
        }

        private static byte[] ReadOrCreateKey()
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            if (store.FileExists(KeyFileName))
            {
                using (IsolatedStorageFileStream stream = store.OpenFile(KeyFileName, FileMode.Open, FileAccess.Read))
                {
                    byte[] key = new byte[32];
                    stream.ReadExactly(key);
                    return key;
                }
            }

            byte[] newKey = RandomNumberGenerator.GetBytes(32);
            using (IsolatedStorageFileStream stream = store.OpenFile(KeyFileName, FileMode.Create, FileAccess.Write))
            {
                stream.Write(newKey, 0, newKey.Length);
            }

            return newKey;
        }
    }
}
