/*
 * Turns a string into Base64 text by TripleDES encryption of its UTF-8 bytes. The key is either
 * the MD5 hash of the constant (16 bytes, two-key TripleDES) or the constant's own UTF-8 bytes (24
 * bytes).
 */
using System;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;

namespace DbgSupport
{
    //
    // Obfuscates names and serial numbers before they are written to the debug files.
    //
    public class DbgEncrypt
    {
        // placeholder key (24 characters, so that it also serves unhashed)
        private const string _key = "CatalystEX.DbgSupport.00";

        public static string Encrypt(string toEncrypt, bool useHashing)
        {
            try
            {
                byte[] keyArray;
                byte[] toEncryptArray = Encoding.UTF8.GetBytes(toEncrypt);

                if (useHashing)
                {
                    MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
                    keyArray = hashmd5.ComputeHash(Encoding.UTF8.GetBytes(_key));
                    hashmd5.Clear();
                }
                else
                {
                    keyArray = Encoding.UTF8.GetBytes(_key);
                }

                TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
                tdes.Key = keyArray;
                tdes.Mode = CipherMode.ECB;
                // ECB with PKCS7 pads to 8-byte blocks: 5 input bytes give 8 cipher bytes (12
                // Base64 characters), and 8 input bytes give 16, since a full pad block is added.
                tdes.Padding = PaddingMode.PKCS7;

                ICryptoTransform cTransform = tdes.CreateEncryptor();
                // An empty input still yields one padded block.
                byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                tdes.Clear();

                return Convert.ToBase64String(resultArray, 0, resultArray.Length);
            }
            catch (Exception msge)
            {
                Trace.WriteLine(string.Format("** Exception caught in DbgEncrypt.Encrypt, message: [{0}]", msge.Message));
                // Any failure is traced and gives "", so the caller cannot tell an error from
                // empty output.
                return "";
            }
        }
    }
}
