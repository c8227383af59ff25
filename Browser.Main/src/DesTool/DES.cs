/*
 * Converts text to DES ciphertext written as uppercase hex, and back again. The same ASCII key
 * string serves as both key and IV. Text becomes bytes through Encoding.Default and passes through
 * a CryptoStream with the provider's default CBC mode and PKCS7 padding. Both directions swallow
 * exceptions and return whatever output was produced up to that point. The static wrappers use one
 * shared instance and StringKey.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Windows;
using System.Dynamic;

namespace DesTool
{
    public class DES
    {
        public static DES dd = new DES();
        /// <summary>
        /// DES needs exactly 8 bytes for key and IV, so this must be 8 ASCII characters or every
        /// call fails and returns empty or partial output.
        /// </summary>
        public static string StringKey = "CHANGEME";
       
        public static string StringDecder(string str)
        {
            return dd.DesDecrypt(str, StringKey);
        }
        public static string StringEncoder(string str)
        {
            return dd.DesEncrypt(str, StringKey);
        }
        /// <summary>
        /// DES 加密字符
        /// </summary>
        /// <param name="pToEncrypt">待加密的字符串</param>
        /// <param name="sKey"> KEY 必须为8位</param>
        /// <returns>十六进制表示的密文</returns>
        public string DesEncrypt(string pToEncrypt, string sKey)
        {
            StringBuilder ret = new StringBuilder();
            try
            {
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                byte[] inputByteArray = Encoding.Default.GetBytes(pToEncrypt);
                des.Key = Encoding.ASCII.GetBytes(sKey);
                des.IV = Encoding.ASCII.GetBytes(sKey);
                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write);
                cs.Write(inputByteArray, 0, inputByteArray.Length);
                // Padding is added here, so a 5-byte input becomes one 8-byte block.
                cs.FlushFinalBlock();
                foreach (byte b in ms.ToArray())
                {
                    // Each byte becomes two uppercase hex digits, for example 0x0A becomes "0A",
                    // so one block yields 16 characters.
                    ret.AppendFormat("{0:X2}", b);
                }
            }
            catch (System.Exception e)
            {

            }
            // Any exception happens before the hex loop, so a failure returns an empty string.
            return ret.ToString();
        }

        /// <summary>
        /// DES 解密字符串
        /// </summary>
        /// <param name="pToDecrypt">待解密的字符串</param>
        /// <param name="sKey">密钥，且必须为8位</param>
        /// <returns>解密后的字符串</returns>
        public string DesDecrypt(string pToDecrypt, string sKey)
        {
			System.IO.MemoryStream ms = new System.IO.MemoryStream();//用于流的形式
            try
            {
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                //Put the input string into the byte array
                byte[] inputByteArray = new byte[pToDecrypt.Length / 2];
                // Reads pairs of hex digits, for example "4A" becomes 74; an odd trailing
                // character is ignored, and a non-hex pair throws FormatException, which is
                // caught, so nothing is decrypted.
                for (int x = 0; x < pToDecrypt.Length / 2; x++)
                {
                    int i = (Convert.ToInt32(pToDecrypt.Substring(x * 2, 2), 16));
                    inputByteArray[x] = (byte)i;
                }

                //建立加密对象的密钥和偏移量
                //使得输入密码必须输入英文文本
                des.Key = Encoding.ASCII.GetBytes(sKey);
                des.IV = Encoding.ASCII.GetBytes(sKey);
                CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write);
                cs.Write(inputByteArray, 0, inputByteArray.Length);
                // Removes padding; a wrong key or altered text usually throws here, leaving only
                // the blocks already decrypted in ms.
                cs.FlushFinalBlock();
            }
            catch (System.Exception e)
            {
            }
            return Encoding.Default.GetString(ms.ToArray());
        }
    }
}
