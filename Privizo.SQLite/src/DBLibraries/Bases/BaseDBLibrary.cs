/*
 * Base of every DB library: owns (or borrows) one SQLite connection and at most one transaction.
 * A library made from a path opens its own connection, with the drive GUID as password when
 * SQLite:UsePassword is set, and closes it on Dispose; a library made from a connection shares
 * the caller's open connection and leaves it open.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using Privizo.Client.Hardware;
using Privizo.SQLite.Configurations;

namespace Privizo.SQLite.DBLibraries.Bases
{
    public abstract class BaseDBLibrary : IDisposable
    {
        /// <summary>
        /// Largest number of host parameters that SQLite takes in one statement.
        /// </summary>
        protected const int SqlParamMaxCount = 999;

        private readonly bool ownsConnection;

        protected SQLiteConnection Connection { get; private set; }

        protected SQLiteTransaction Transaction { get; private set; }

        protected BaseDBLibrary(string databaseFilePath)
        {
            var builder = new SQLiteConnectionStringBuilder { DataSource = databaseFilePath };
            if (SQLiteConfiguration.UsePassword)
            {
                builder.Password = HardDiskDrive.DriveGUID;
            }

            this.Connection = new SQLiteConnection(builder.ToString());
            this.Connection.Open();
            this.ownsConnection = true;
        }

        protected BaseDBLibrary(SQLiteConnection connection)
        {
            this.Connection = connection;
        }

        /// <summary>
        /// Only when passwords are used. true: puts the drive-GUID password on a new file. false:
        /// re-keys an existing file that could not be read with the drive GUID, opening it without
        /// a password first.
        /// </summary>
        public void SetDatabasePassword(bool useHardwareId)
        {
            if (!SQLiteConfiguration.UsePassword)
            {
                return;
            }

            if (!useHardwareId)
            {
                var builder = new SQLiteConnectionStringBuilder(this.Connection.ConnectionString) { Password = null };
                this.Connection.Close();
                this.Connection.ConnectionString = builder.ToString();
                this.Connection.Open();
            }

            this.Connection.ChangePassword(HardDiskDrive.DriveGUID);
        }

        public void BeginTransaction()
        {
            if (!(this.Transaction is null))
            {
                throw new SQLiteException();
            }

            this.Transaction = this.Connection.BeginTransaction();
        }

        public void Commit()
        {
            if (this.Transaction is null)
            {
                throw new SQLiteException();
            }

            this.Transaction.Commit();
            this.Transaction.Dispose();
            this.Transaction = null;
        }

        public void RollBack()
        {
            if (this.Transaction is null)
            {
                throw new SQLiteException();
            }

            this.Transaction.Rollback();
            this.Transaction.Dispose();
            this.Transaction = null;
        }

        public void Dispose()
        {
            if (!(this.Transaction is null))
            {
                this.RollBack();
            }

            if (this.ownsConnection)
            {
                this.Connection.Close();
                this.Connection.Dispose();
            }
        }

        /// <summary>
        /// Splits a sequence into batches of at most size items (for IN (...) lists).
        /// </summary>
        protected static IEnumerable<IEnumerable<T>> Chunks<T>(IEnumerable<T> source, int size)
        {
            var list = source.ToList();
            for (var i = 0; i < list.Count; i += size)
            {
                yield return list.Skip(i).Take(size);
            }
        }
    }
}
