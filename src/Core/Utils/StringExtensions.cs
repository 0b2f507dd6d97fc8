using System.Security.Cryptography;
using System.Text;

namespace Core.Utils
{
    public static class StringExtensions
    {
        /// <summary>
        /// The MD5 digest of the UTF-8 text, as lower-case hex.
        /// </summary>
        public static string CalculateMD5Hash(this string input)
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(input));
            StringBuilder text = new StringBuilder(hash.Length * 2);
            foreach (byte b in hash)
            {
                text.Append(b.ToString("x2"));
            }
            return text.ToString();
        }
    }
}
