/*
 * Computes a Base64 HMAC-SHA256 of the request data keyed by authCreationKey, with both strings
 * encoded as ASCII.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace Core.Utils
{
    public class Crypto
    {
        public static string GetHMAC(string authCreationKey, string requestData)
        {
            HMACSHA256 hmac = new HMACSHA256(Encoding.ASCII.GetBytes(authCreationKey));
            return Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(requestData)));
        }
    }
}
