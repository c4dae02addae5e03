/*
 * Wraps one SQLite connection that is opened as soon as the object is built and closed on Dispose,
 * and tracks at most one transaction at a time. Callers call BeginTransaction, then Commit or
 * RollBack, and each of these clears the Transaction property so that a new transaction can start.
 * Dispose rolls back any transaction still held before closing the connection. Subclasses run
 * their queries through the protected Connection.
 */
using System;
using System.Data.SQLite;

namespace Privizo.TemporaryLicense.Databases
{
    internal abstract class BaseDbLibrary : IDisposable
    {
        #region プロパティ

        /// <summary>
        /// コネクション。
        /// </summary>
        protected SQLiteConnection Connection { get; private set; }

        /// <summary>
        /// トランザクション。
        /// </summary>
        protected SQLiteTransaction Transaction { get; private set; }

        #endregion プロパティ

        #region メソッド

        /// <summary>
        /// データベースライブラリのコンストラクタ。
        /// </summary>
        /// <param name="connectionString">接続文字列。</param>
        public BaseDbLibrary(string connectionString)
        {
            // A null or empty string is rejected before any connection object is created, and both
            // cases throw ArgumentNullException.
            if (string.IsNullOrEmpty(connectionString)) throw new ArgumentNullException(nameof(connectionString));

            this.Connection = new SQLiteConnection(connectionString);

            // Opening here means a built instance is already connected, and a failure to open
            // propagates out of the constructor.
            this.Open();
        }

        /// <summary>
        /// データベースの暗号化パスワードを設定します。
        /// </summary>
        /// <param name="password">パスワード。</param>
        public void SetDatabasePassword(string password)
        {
            this.Connection.ChangePassword(password);
        }

        /// <summary>
        /// トランザクションを開始します。
        /// </summary>
        public void BeginTransaction()
        {
            // A second BeginTransaction while one is held throws SQLiteException instead of
            // nesting.
            if (this.Transaction is null)
            {
                this.Transaction = this.Connection.BeginTransaction();
            }
            else
            {
                throw new SQLiteException();
            }
        }

        /// <summary>
        /// コミットします。
        /// </summary>
        public void Commit()
        {
            if (!(this.Transaction is null))
            {
                this.Transaction.Commit();
                // Disposing and nulling the transaction lets BeginTransaction accept a new one,
                // and stops Dispose from rolling back work that is already committed.
                this.Transaction.Dispose();
                this.Transaction = null;
            }
            else
            {
                throw new SQLiteException();
            }
        }

        /// <summary>
        /// ロールバックを発生させます。
        /// </summary>
        public void RollBack()
        {
            if (!(this.Transaction is null))
            {
                this.Transaction.Rollback();
                this.Transaction.Dispose();
                this.Transaction = null;
            }
            else
            {
                throw new SQLiteException();
            }
        }

        /// <summary>
        /// 保持する破棄可能なリソースをすべて解放します。
        /// </summary>
        public void Dispose()
        {
            // This guard is needed because RollBack throws when no transaction exists.
            if (!(this.Transaction is null))
            {
                this.RollBack();
            }

            this.Close();
        }

        /// <summary>
        /// DBに接続します。
        /// </summary>
        private void Open()
        {
            this.Connection.Open();
        }

        /// <summary>
        /// DBへの接続を閉じます。
        /// </summary>
        private void Close()
        {
            this.Connection.Close();
        }

        #endregion メソッド
    }
}
