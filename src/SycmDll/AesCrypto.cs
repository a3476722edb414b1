/*
 * Decrypts and encrypts text with AES-128 in CBC mode with PKCS7 padding, using a key and IV taken
 * from the UTF-8 bytes of two fixed 16-character strings, and converts between hex, Base64 and
 * bytes around it. Ciphertext comes into the decryptors as hex and leaves as Base64 from Encrypt
 * or as uppercase hex from Encrypt2Hex. Decryptored and Encrypt2Hex form a matching pair, because
 * HexToBase64 reads only uppercase hex digits. Every method builds its own cipher object, so the
 * class keeps no state and calls need no order.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.IO;

namespace SycmDll
{   
    public class AesCrypto
    {
        /// <summary>
        /// Decodes hex ciphertext to a UTF-8 string, and an empty or null argument is replaced by a
        /// built-in hex string. An odd-length argument throws from HexStringToBytes before the try
        /// block. Any failure inside the try block, such as wrong padding, leaves the result as the
        /// empty string.
        /// </summary>
        public string ExcelDecryptor(string cmdata)
        {
            if (string.IsNullOrEmpty(cmdata)) cmdata = "3c31973b1c8b8426e0dc354a0cb25a72d4c786257b779e0221ff37aaf9e113301b6b34c996865e30760b15156ff1efba651625a579316ddf3eb49cf71afd87bced22f686028522c0a9c6cba00af3d31d87ca9a4dd203198a095077c3bf5fc57856c6a5e28e8584080a6c2a2aaea795ea54d174c082e1c1408645b01afb4b8dadcbcaa3aa5d1c837546b9dbe544690e100f7efe58c0e0dd103710474e938dc021e92bb984d614a1267722f024764822a28d02dc453a1b9ee5a48464631bb7d052c4a8f047cc095ea013f751bc374a0400c74e93a412e37f61af90088dd42506bd";

            byte[] baSource = HexStringToBytes(cmdata);
            // The bytes go to Base64 and straight back through FromBase64String, so inputByteArray
            // holds the same bytes as baSource.
            string source = Convert.ToBase64String(baSource);
            string target = "";
            try
            {
                RijndaelManaged rm = new RijndaelManaged();
                rm.Padding = PaddingMode.PKCS7;
                rm.Mode = CipherMode.CBC;
                // Both strings are 16 ASCII characters, which gives a 16-byte key and IV and so
                // selects AES-128 with the default 128-bit block.
                ICryptoTransform cTransform = rm.CreateDecryptor(System.Text.Encoding.UTF8.GetBytes("AES_KEY_16_BYTES"), System.Text.Encoding.UTF8.GetBytes("AES_IV__16_BYTES"));

                //转换为字节数组的输入 
                byte[] inputByteArray = Convert.FromBase64String(source);
                MemoryStream ms = new MemoryStream(inputByteArray);
                CryptoStream cs = new CryptoStream(ms, cTransform, CryptoStreamMode.Read);
                // The buffer is as long as the ciphertext, and PKCS7 plaintext is always shorter
                // (32 cipher bytes hold at most 31), so the unread tail stays zero and the Trim
                // below cuts it off.
                byte[] resultArray = new byte[inputByteArray.Length];
                cs.Read(resultArray, 0, resultArray.Length);
                target = System.Text.Encoding.UTF8.GetString(resultArray);
                target = target.Trim('\0');
            }
            catch (Exception ex)
            { 
            
            }
            return target;
        }
        /// <summary>
        /// Works the same way as ExcelDecryptor but is static, so callers need no instance.
        /// </summary>
        public static string Decryptor(string cmdata)
        {
            if (string.IsNullOrEmpty(cmdata)) cmdata = "3c31973b1c8b8426e0dc354a0cb25a72d4c786257b779e0221ff37aaf9e113301b6b34c996865e30760b15156ff1efba651625a579316ddf3eb49cf71afd87bced22f686028522c0a9c6cba00af3d31d87ca9a4dd203198a095077c3bf5fc57856c6a5e28e8584080a6c2a2aaea795ea54d174c082e1c1408645b01afb4b8dadcbcaa3aa5d1c837546b9dbe544690e100f7efe58c0e0dd103710474e938dc021e92bb984d614a1267722f024764822a28d02dc453a1b9ee5a48464631bb7d052c4a8f047cc095ea013f751bc374a0400c74e93a412e37f61af90088dd42506bd";

            byte[] baSource = HexStringToBytes(cmdata);
            string source = Convert.ToBase64String(baSource);
            string target = "";
            try
            {
                RijndaelManaged rm = new RijndaelManaged();
                rm.Padding = PaddingMode.PKCS7;
                rm.Mode = CipherMode.CBC;
                ICryptoTransform cTransform = rm.CreateDecryptor(System.Text.Encoding.UTF8.GetBytes("AES_KEY_16_BYTES"), System.Text.Encoding.UTF8.GetBytes("AES_IV__16_BYTES"));

                //转换为字节数组的输入 
                byte[] inputByteArray = Convert.FromBase64String(source);
                MemoryStream ms = new MemoryStream(inputByteArray);
                CryptoStream cs = new CryptoStream(ms, cTransform, CryptoStreamMode.Read);
                byte[] resultArray = new byte[inputByteArray.Length];
                cs.Read(resultArray, 0, resultArray.Length);
                target = System.Text.Encoding.UTF8.GetString(resultArray);
                target = target.Trim('\0');
            }
            catch (Exception ex)
            { 
            
            }
            return target;
        }

        /// <summary>
        /// Turns each pair of hex digits, in either case, into one byte, so "0aFF" gives {0x0A,
        /// 0xFF}. A string of odd length throws ArgumentException.
        /// </summary>
        public static byte[] HexStringToBytes(String source)
        {
            if (source.Length % 2 != 0)
            {
                throw new ArgumentException("Argument must be divisible by two.", "source");
            }
            byte[] buffer = new byte[source.Length / 2];
            for (int i = 0; i < buffer.Length; i++)
            {
                buffer[i] = System.Convert.ToByte(source.Substring(i * 2, 2), 16);
            }
            return buffer;
        }

        /// <summary>
        /// Encodes as Base64 each pair of uppercase hex digits that the regex finds. Lowercase
        /// letters and other characters are skipped, so "0A1b2C" matches only "0A" and "2C" and
        /// yields {0x0A, 0x2C}.
        /// </summary>
        public static string HexToBase64(string hexStr)
        {
		    var matches = System.Text.RegularExpressions.Regex.Matches(hexStr.ToString(), "[A-F0-9]{2}");
		    var bts = new byte[matches.Count];
		    for (var i = 0; i < matches.Count; i++)
		    {
		        bts[i] = byte.Parse(matches[i].Value, System.Globalization.NumberStyles.HexNumber);
		    }
		    //获取base64
		    return Convert.ToBase64String(bts);
        }

        /// <summary>
        /// Writes each byte as two uppercase hex digits, so {0x0A, 0xFF} gives "0AFF", the form
        /// HexToBase64 reads back.
        /// </summary>
        public static string ToBase16String(byte[] inArray)
        {
            StringBuilder builder = new StringBuilder(inArray.Length * 2);
            for (int i = 0; i < inArray.Length; i++)
            {
                builder.AppendFormat("{0:X2}", inArray[i]);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Reverses Encrypt2Hex: the uppercase hex goes to Base64 and back to bytes, then
        /// TransformFinalBlock decrypts and removes the padding in one step. Unlike Decryptor it
        /// catches nothing, so bad padding or a wrong length throws to the caller.
        /// </summary>
        public static string Decryptored(string str)
        {
            
            byte[] aesByte = System.Convert.FromBase64String(HexToBase64(str));

		    RijndaelManaged rijndaelCipher = new RijndaelManaged()
		    {
			    Key = System.Text.Encoding.UTF8.GetBytes("AES_KEY_16_BYTES"),
			    IV = System.Text.Encoding.UTF8.GetBytes("AES_IV__16_BYTES"),
			    Mode = CipherMode.CBC,
			    //用padding可以在c#中解密
			    Padding = PaddingMode.PKCS7
		    };
		    var transform = rijndaelCipher.CreateDecryptor();
		    var plainText = transform.TransformFinalBlock(aesByte, 0, aesByte.Length);
		    return System.Text.Encoding.UTF8.GetString(plainText);
        }
        /// <summary>
        /// Encrypts the UTF-8 bytes and returns Base64. PKCS7 always adds 1 to 16 bytes, so a
        /// 5-byte input gives 16 cipher bytes and 24 Base64 characters, and a 16-byte input gives
        /// 32 cipher bytes.
        /// </summary>
        public static string Encrypt(string str)
        {
            byte[] inputByteArray = System.Text.Encoding.UTF8.GetBytes(str);
            RijndaelManaged rijndaelCipher = new RijndaelManaged();
            rijndaelCipher.Key = System.Text.Encoding.UTF8.GetBytes("AES_KEY_16_BYTES");
            rijndaelCipher.IV = System.Text.Encoding.UTF8.GetBytes("AES_IV__16_BYTES");
            rijndaelCipher.Mode = CipherMode.CBC;
            rijndaelCipher.Padding = PaddingMode.PKCS7;

            var transform = rijndaelCipher.CreateEncryptor();

            var result = transform.TransformFinalBlock(inputByteArray, 0, inputByteArray.Length);

            return Convert.ToBase64String(result, 0, result.Length);
        }

        public static string Encrypt2Hex(string str)
        {
            byte[] inputByteArray = System.Text.Encoding.UTF8.GetBytes(str);
            RijndaelManaged rijndaelCipher = new RijndaelManaged();
            rijndaelCipher.Key = System.Text.Encoding.UTF8.GetBytes("AES_KEY_16_BYTES");
            rijndaelCipher.IV = System.Text.Encoding.UTF8.GetBytes("AES_IV__16_BYTES");
            rijndaelCipher.Mode = CipherMode.CBC;
            rijndaelCipher.Padding = PaddingMode.PKCS7;

            var transform = rijndaelCipher.CreateEncryptor();
            var result = transform.TransformFinalBlock(inputByteArray, 0, inputByteArray.Length);//得到加密后的字节
            // BitConverter writes "0A-FF", and removing the dashes leaves "0AFF", the uppercase
            // form Decryptored requires.
            var aesHex = BitConverter.ToString(result).Replace("-", string.Empty);//将密文转化为HEX
            return aesHex;
        }
    }
}
