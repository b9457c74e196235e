using System;
using System.Linq;
using System.Text;
using System.Configuration;
using System.Security.Cryptography;

namespace YABlog.BLL
{    
    /// <summary>
    /// TripleDES string encryption. The key is the MD5 hash of the SecurityKey app setting, so
    /// changing that setting makes existing ciphertext unreadable.
    /// </summary>
    public static class EncryptionManager
    {
        public static string Encrypt(string toEncrypt)
        {
            byte[] key;
               
            //Byte array representation of the string to encrypt
            byte[] byteRep = System.Text.Encoding.UTF8.GetBytes(toEncrypt);

            //getting the key from AppSetting in security
            AppSettingsReader reader = new AppSettingsReader();
            // AppSettingsReader throws if SecurityKey is not in appSettings.
            string skey = (string)reader.GetValue("SecurityKey", typeof(string));

            //create md5 conversion - using md5 algo
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            // MD5 gives 16 bytes, a valid two-key TripleDES key size.
            key = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(skey));
            md5.Clear();

            //TripleDES conversion for encryption
            TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
            des.Key = key;
            // Mode and padding must match Decrypt, or decryption fails.
            des.Mode = CipherMode.ECB;
            des.Padding = PaddingMode.PKCS7;

            //encryption process
            //create a tripe des encryption
            ICryptoTransform cTran = des.CreateEncryptor();

            //convert the text to encrypt into encrypted tripleDES format
            byte[] byteEnc = cTran.TransformFinalBlock(byteRep, 0, byteRep.Length);
            des.Clear();

            //convert from bytecode into a string format and return it
            return Convert.ToBase64String(byteEnc, 0, byteEnc.Length);
        }

        /// <summary>
        /// Expects Base64 from Encrypt. Bad Base64 throws FormatException; a different key or
        /// altered bytes usually fails the padding check with CryptographicException.
        /// </summary>
        public static string Decrypt(string cipherString)
        {
            byte[] key;

            //Byte array representation of the string to decrypt
            byte[] bytearray = Convert.FromBase64String(cipherString);

            //getting the key from AppSetting in security
            AppSettingsReader reader = new AppSettingsReader();
            string skey = (string)reader.GetValue("SecurityKey", typeof(string));

            //create md5 conversion - using md5 algo
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            key = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(skey));
            md5.Clear();

            //TripleDES conversion for decryption
            TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
            des.Key = key;
            des.Mode = CipherMode.ECB;
            des.Padding = PaddingMode.PKCS7;

            //decryption process
            //create a triple des decryptor
            ICryptoTransform tcDecrypt = des.CreateDecryptor();

            //convert the encrypted tripleDES data back into plain bytes
            byte[] byteDec = tcDecrypt.TransformFinalBlock(bytearray, 0, bytearray.Length);
            des.Clear();

            //convert from bytecode into a string format and return it
            return System.Text.Encoding.UTF8.GetString(byteDec);
        }

    }
}
