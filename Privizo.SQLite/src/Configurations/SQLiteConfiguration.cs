/*
 * Exposes three appSettings entries as typed static properties, reading the configuration value
 * each time a property is read.
 */
using System.Configuration;

namespace Privizo.SQLite.Configurations
{
    /// <summary>
    /// SQLite環境設定クラス。
    /// </summary>
    public static class SQLiteConfiguration
    {
        /// <summary>
        /// DBファイル用初期ディレクトリ。
        /// </summary>
        public static string InitialDirectory
        {
            get
            {
                // A missing key makes the indexer return null, and ToString then throws
                // NullReferenceException, so this key must be present.
                return ConfigurationManager.AppSettings["SQLite:InitialDirectory"].ToString();
            }
        }

        /// <summary>
        /// ユーザーDBファイル用初期ディレクトリ。
        /// </summary>
        public static string InitialUserDirectory
        {
            get
            {
                return ConfigurationManager.AppSettings["SQLite:InitialUserDirectory"].ToString();
            }
        }

        /// <summary>
        /// パスワードを使用するかどうか。
        /// </summary>
        public static bool UsePassword
        {
            get
            {
                // bool.Parse accepts only true or false, in any letter case and ignoring
                // surrounding white space. Any other text throws FormatException, and a missing
                // key throws before parsing.
                return bool.Parse(ConfigurationManager.AppSettings["SQLite:UsePassword"].ToString());
            }
        }
    }
}
