/*
 * Runs caller-supplied SQL against whatever database file path is given to the constructor. It
 * implements ISQLiteMigrationDBLibrary, so migration code can issue statements and read results
 * through the inherited Connection with Dapper.
 */
using System.Collections.Generic;
using Dapper;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLiteMigrations;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// ユニバーサルのDBライブラリです。
    /// </summary>
    public sealed class UniversalDBLibrary : BaseDBLibrary, ISQLiteMigrationDBLibrary
    {
        /// <summary>
        /// ユニバーサルのDBライブラリのコンストラクタです。
        /// </summary>
        public UniversalDBLibrary(string databaseFilePath)
            : base(databaseFilePath)
        {
        }

        /// <summary>
        /// クエリを実行します。
        /// </summary>
        /// <param name="query">クエリ文</param>
        public void Execute(string query)
        {
            // Dapper's Execute returns the affected row count, which is discarded here.
            Connection.Execute(query);
        }

        /// <summary>
        /// クエリを実行します。
        /// </summary>
        /// <typeparam name="T">返却するクラスの型</typeparam>
        /// <param name="query">クエリ文</param>
        /// <returns>行</returns>
        public IEnumerable<T> Query<T>(string query)
        {
            // Dapper buffers rows by default, so the results are materialised before this method
            // returns.
            return Connection.Query<T>(query);
        }
    }
}
