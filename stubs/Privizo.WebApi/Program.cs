/*
 * Starts the stand-in web API (WebApiServer) on 127.0.0.1 at the port of the setting WebApi:Port
 * (or the first argument), reading the master database of the setting MariaDB:ConnectionString
 * and keeping the collected logs and files in the folder of the setting DataCollect:Directory.
 * It runs until Enter is pressed or its input is closed.
 */
using System;
using System.Configuration;

namespace Privizo.WebApi
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var port = int.Parse(args.Length > 0 ? args[0] : ConfigurationManager.AppSettings["WebApi:Port"]);
            using (var server = new WebApiServer(port, ConfigurationManager.AppSettings["MariaDB:ConnectionString"], ConfigurationManager.AppSettings["DataCollect:Directory"]))
            {
                server.Start();
                Console.WriteLine("Privizo web API stand-in listening on " + server.RootUrl);
                Console.ReadLine();
            }
        }
    }
}
