/*
 * Keeps a user name and password in the application's isolated storage, each in its own file,
 * encrypted with ProtectedData. StoreHashedCredentials encodes both values as UTF-8, protects them
 * and writes them through SaveToFile. RetrieveHashedCredentials reads both files back through
 * ReadFromFile and reverses those steps. Both calls pass null as the extra entropy, so a read only
 * succeeds for data written this way.
 */
using System;
using System.IO.IsolatedStorage;
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace DalvoNo.Mobile.WP7.FollwIt.Framework
{
    public static class Security
    {
        /// <summary>
        /// These are file names in isolated storage, one for the user name and one for the
        /// password.
        /// </summary>
        private static string _credUser = "FollwItCred1.dat";
        private static string _credPassw = "FollwItCred2.dat";

        private static void SaveToFile(byte[] encryptedData, string fileName)
        {
            IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication();

            // Any earlier file is removed first, so afterwards the file holds only the newest
            // encrypted bytes.
            if (isoStore.FileExists(fileName))
            {
                isoStore.DeleteFile(fileName);
            }

            IsolatedStorageFileStream stream = new IsolatedStorageFileStream(fileName,
                                                                 FileMode.Create,
                                                                 FileAccess.Write,
                                                                 isoStore);
            stream.Write(encryptedData, 0, encryptedData.Length);
            stream.Close();
        }

        private static byte[] ReadFromFile(string fileName)
        {
            IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication();
            byte[] retBuff = null;

            // A missing file yields null rather than an empty array, and the caller checks for
            // that.
            if (isoStore.FileExists(fileName))
            {
                IsolatedStorageFileStream stream = new IsolatedStorageFileStream(fileName,
                                                         FileMode.Open,
                                                         FileAccess.Read,
                                                         isoStore);
                retBuff = new byte[stream.Length];

                // The buffer is sized to the whole stream and filled with a single Read call.
                stream.Read(retBuff, 0, retBuff.Length);

                stream.Close();
            }

            return retBuff;
        }

        public static void StoreHashedCredentials(string userName, string password)
        {
            byte[] userNameData = Encoding.UTF8.GetBytes(userName);
            byte[] passwordData = Encoding.UTF8.GetBytes(password);
            byte[] encryptedUserNameData = ProtectedData.Protect(userNameData, null);
            byte[] encryptedPasswordData = ProtectedData.Protect(passwordData, null);
            
            SaveToFile(encryptedUserNameData, _credUser);
            SaveToFile(encryptedPasswordData, _credPassw);
        }

        public static void RetrieveHashedCredentials(out string userName, out string password)
        {
            userName = String.Empty;
            password = String.Empty;

            byte[] encryptedUserNameData = ReadFromFile(_credUser);
            byte[] encryptedPasswordData = ReadFromFile(_credPassw);

            // Both files must exist; if either is missing, both outputs stay empty, so a partial
            // pair is never returned.
            if (!Object.ReferenceEquals(encryptedUserNameData, null) && !Object.ReferenceEquals(encryptedPasswordData, null))
            {
                byte[] decryptedUserNameData = ProtectedData.Unprotect(encryptedUserNameData, null);
                byte[] decryptedPasswordData = ProtectedData.Unprotect(encryptedPasswordData, null);

                // Decoding uses the same UTF-8 encoding as the store path, over the full decrypted
                // length.
                userName = Encoding.UTF8.GetString(decryptedUserNameData, 0, decryptedUserNameData.Length);
                password = Encoding.UTF8.GetString(decryptedPasswordData, 0, decryptedPasswordData.Length);
            }
        }
    }
}
