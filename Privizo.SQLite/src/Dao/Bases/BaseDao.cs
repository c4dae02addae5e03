/*
 * Holds the SQLite connection and optional transaction that every DAO deriving from it uses for
 * its statements. Both are set once by a constructor and have private setters, so they stay fixed
 * for the life of the DAO.
 */
using System.Data.SQLite;

namespace Privizo.SQLite.Dao.Bases
{
    /// <summary>
    /// データアクセスの基底クラス。
    /// </summary>
    public abstract class BaseDao
    {
        /// <summary>
        /// SQLiteコネクションオブジェクト。
        /// </summary>
        protected SQLiteConnection Connection { get; private set; }

        /// <summary>
        /// SQLiteトランザクションオブジェクト。
        /// </summary>
        protected SQLiteTransaction Transaction { get; private set; }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="connection">SQLiteコネクションオブジェクト。</param>
        public BaseDao(SQLiteConnection connection)
        {
            // Transaction remains null here, so statements of such a DAO pass a null transaction.
            this.Connection = connection;
        }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="connection">SQLiteコネクションオブジェクト。</param>
        /// <param name="transaction">SQLiteトランザクションオブジェクト。</param>
        public BaseDao(SQLiteConnection connection, SQLiteTransaction transaction)
        {
            // Sharing the caller's transaction lets several DAOs built on the same connection and
            // transaction write inside one unit of work.
            this.Connection = connection;
            this.Transaction = transaction;
        }
    }
}
