/*
 * Makes unopened SQLite connections to a database file, with the drive GUID as password when
 * passwords are used.
 */
using System.Data.SQLite;
using Privizo.Client.Hardware;

namespace Privizo.SQLite.Configurations
{
    public class SQLiteConnectionFactory
    {
        private readonly bool usePassword;

        public SQLiteConnectionFactory() : this(SQLiteConfiguration.UsePassword)
        {
        }

        public SQLiteConnectionFactory(bool usePassword)
        {
            this.usePassword = usePassword;
        }

        public SQLiteConnection Create(string path)
        {
            var builder = new SQLiteConnectionStringBuilder { DataSource = path };
            if (this.usePassword)
            {
                builder.Password = HardDiskDrive.DriveGUID;
            }

            return new SQLiteConnection(builder.ToString());
        }
    }
}
