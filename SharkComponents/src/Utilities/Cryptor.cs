using System;
using System.Text;

namespace Shark.Utilities
{
    public static class Cryptor
    {
        /// <summary>
        /// Base64 of the text's UTF-8 bytes.
        /// </summary>
        public static string ToBase64(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }
    }
}
