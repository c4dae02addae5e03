/*
 * Thrown by SQLiteMigration.Execute when an upgrade step fails.
 */
using System;

namespace Privizo.SQLiteMigrations
{
    public class SQLiteUpgradeException : Exception
    {
        public SQLiteUpgradeException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
