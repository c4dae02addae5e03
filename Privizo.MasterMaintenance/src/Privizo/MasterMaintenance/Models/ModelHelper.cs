/*
 * Opens MariaDB connections from the connection string held by the MariaDBConfiguration instance
 * and runs model work on them. Read passes an open connection to a function and disposes it once
 * the function returns. Write also begins a transaction and commits it only when the action
 * returns without throwing.
 */
using System;
using MySql.Data.MySqlClient;
using Privizo.MasterMaintenance.Configurations;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// マスタDB（MariaDB）への接続を開くモデル共通処理
    /// </summary>
    internal static class ModelHelper
    {
        /// <summary>
        /// 接続を開きます。
        /// </summary>
        public static MySqlConnection Open()
        {
            var connection = new MySqlConnection(MariaDBConfiguration.GetInstance().ConnectionString);
            connection.Open();
            return connection;
        }

        /// <summary>
        /// 接続先サーバーだけを替えて接続を開きます。
        /// </summary>
        public static MySqlConnection Open(string server)
        {
            // The builder copies every setting from the configured string and replaces only
            // Server, so the credentials, database and other options stay the same.
            var builder = new MySqlConnectionStringBuilder(MariaDBConfiguration.GetInstance().ConnectionString) { Server = server };
            var connection = new MySqlConnection(builder.ConnectionString);
            connection.Open();
            return connection;
        }

        /// <summary>
        /// 読み込み処理を実行します。
        /// </summary>
        public static T Read<T>(Func<MySqlConnection, T> func)
        {
            using (var connection = Open())
            {
                // The value is returned and the connection is then disposed, so a function that
                // queries lazily must materialize its result inside the call, as the ToList calls
                // in these models do.
                return func(connection);
            }
        }

        /// <summary>
        /// 一つのトランザクションで書き込み処理を実行します（例外時はロールバック）。
        /// </summary>
        public static void Write(Action<MySqlConnection, MySqlTransaction> action)
        {
            using (var connection = Open())
            using (var transaction = connection.BeginTransaction())
            {
                action(connection, transaction);
                // If the action throws, Commit is skipped and the transaction and connection are
                // disposed without being committed.
                transaction.Commit();
            }
        }
    }
}
