using System.Configuration;

namespace Privizo.MasterMaintenance.Configurations
{
    /// <summary>
    /// MariaDBの接続設定（app.config の connectionStrings "MariaDB" と appSettings "ProductionServer"）
    /// </summary>
    public class MariaDBConfiguration
    {
        private static readonly MariaDBConfiguration instance = new MariaDBConfiguration();

        private MariaDBConfiguration()
        {
            ConnectionString = ConfigurationManager.ConnectionStrings["MariaDB"]?.ConnectionString;
            ProductionServer = ConfigurationManager.AppSettings["ProductionServer"];
        }

        public static MariaDBConfiguration GetInstance() => instance;

        /// <summary>
        /// 接続文字列
        /// </summary>
        public string ConnectionString { get; }

        /// <summary>
        /// 本番環境のDBサーバー（app.config の appSettings "ProductionServer"。接続文字列のほかの値は共通）
        /// </summary>
        public string ProductionServer { get; }
    }
}
