/*
 * What SQLiteMigration needs of a database file: run SQL, read rows, and one transaction.
 */
using System;
using System.Collections.Generic;

namespace Privizo.SQLiteMigrations
{
    public interface ISQLiteMigrationDBLibrary : IDisposable
    {
        void Execute(string sql);

        IEnumerable<T> Query<T>(string sql);

        void BeginTransaction();

        void Commit();

        void RollBack();
    }
}
