/*
 * Derives the database file password by appending a fixed suffix to the given text; null or empty
 * input is rejected.
 */
using System;

namespace Privizo.TemporaryLicense.Models
{
    internal static class TemporaryLicenseHelper
    {
        /// <summary>
        /// ファイルのパスワードを作成します。
        /// </summary>
        public static string CreatePassword(string source)
        {
            if (string.IsNullOrEmpty(source)) throw new ArgumentNullException("source");

            // For example, source "ABC" yields "ABCsc".
            return source + "sc";
        }
    }
}
