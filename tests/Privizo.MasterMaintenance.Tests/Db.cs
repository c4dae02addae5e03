using System.Configuration;
using Dapper;
using MySql.Data.MySqlClient;
using Xunit;

namespace Privizo.MasterMaintenance.Tests
{
    /// <summary>The tests that write the master database run one after another.</summary>
    [CollectionDefinition("MariaDB", DisableParallelization = true)]
    public sealed class MariaDBCollection
    {
    }

    /// <summary>Direct SQL on the local MariaDB, to set up rows and to find what a page wrote.</summary>
    internal static class Db
    {
        public static MySqlConnection Open()
        {
            var connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["MariaDB"].ConnectionString);
            connection.Open();
            return connection;
        }

        public static int Execute(string sql, object parameters = null)
        {
            using (var connection = Open())
            {
                return connection.Execute(sql, parameters);
            }
        }

        public static T Scalar<T>(string sql, object parameters = null)
        {
            using (var connection = Open())
            {
                return connection.ExecuteScalar<T>(sql, parameters);
            }
        }
    }
}
