using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using BriraTix.Core.Interface;

namespace BriraTix.Algorithm.Model
{
    /// <summary>
    /// Algorithms olan class
    /// </summary>
    public class Algorithms : IAlgorithms
    {
        private readonly ICustomLogger _customLogger;
        /// <summary>
        /// Algorithms
        /// </summary>
        /// <param name="icl">Log</param>

        public Algorithms(ICustomLogger icl)
        {
            _customLogger = icl;
        }

        /// <summary>
        /// hash md5 - Sifrelenmis input dondurur
        /// </summary>
        /// <param name="input">String</param>
        /// <returns></returns>
        public string getMd5Hash(string input)
        {
            try
            {
                var md5 = MD5.Create();
                // Bytes come from Encoding.Default, so the resulting hash depends on that
                // encoding. A null input throws, gets logged, and returns "".
                var data = md5.ComputeHash(Encoding.Default.GetBytes(input));
                var sBuilder = new StringBuilder();
                foreach (var t in data)
                {
                    // "x2" writes each byte as two lowercase hex digits, so 16 bytes become 32
                    // characters.
                    sBuilder.Append(t.ToString("x2"));
                }

                return sBuilder.ToString();
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
                // Callers get "" instead of an exception and must check for it.
                return "";
            }
        }

        /// <summary>
        /// Md5hash - File
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public string getMd5FileHash(string fileName)
        {
            try
            {
                MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                byte[] result = md5.ComputeHash(fileStream);
                fileStream.Close();
                // Removing the dashes leaves 32 uppercase hex characters, unlike the lowercase
                // output of getMd5Hash.
                return BitConverter.ToString(result).Replace("-", "");
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
                return "";
            }
        }

        /// <summary>
        /// MD5 Hash verify
        /// </summary>
        /// <param name="input"></param>
        /// <param name="hash"></param>
        /// <returns></returns>
        public bool verifyMd5Hash(string input, string hash)
        {
            // Hash the input.
            string hashOfInput = getMd5Hash(input);

            // Create a StringComparer an compare the hashes.
            StringComparer comparer = StringComparer.OrdinalIgnoreCase;

            // The case-insensitive compare lets an uppercase hash match the lowercase output of
            // getMd5Hash.
            return 0 == comparer.Compare(hashOfInput, hash);
        }


        /// <summary>
        /// Sifrelenmis RC4 hash
        /// </summary>
        /// <param name="sisAuthenticate"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        public string DecodeRC4Hash(IAuthenticate sisAuthenticate, string input)
        {
            return sisAuthenticate.DecodeRC4Hash(input);
        }
    }
}
