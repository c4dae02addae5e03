/*
 * Starts the web API stand-in at the port of its own setting (Privizo.WebApi.exe.config: WebApi:Port)
 * on the tests' copy of the master database (MariaDB:ConnectionString of the tests' settings); the
 * tests reach it through the WebApi:RootUrl setting.
 */
using MySql.Data.MySqlClient;
using Privizo.WebApi;
using System;
using System.Configuration;
using System.IO;
using Xunit;

namespace Privizo.Updater.Tests
{
    [CollectionDefinition(Name)]
    public sealed class WebApiServerFixture : IDisposable, ICollectionFixture<WebApiServerFixture>
    {
        public const string Name = "web API stand-in";

        public WebApiServerFixture()
        {
            var settings = ConfigurationManager.OpenExeConfiguration(typeof(WebApiServer).Assembly.Location).AppSettings.Settings;
            ConnectionString = ConfigurationManager.AppSettings["MariaDB:ConnectionString"];
            Server = new WebApiServer(int.Parse(settings["WebApi:Port"].Value), ConnectionString, Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
            Server.Start();
        }

        public string ConnectionString { get; }

        public WebApiServer Server { get; }

        public MySqlConnection OpenMasterDatabase()
        {
            var connection = new MySqlConnection(ConnectionString);
            connection.Open();
            return connection;
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }
}
