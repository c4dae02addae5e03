using System.Configuration;

namespace Privizo.MasterMaintenance.Configurations
{
    /// <summary>
    /// MariaDBの接続設定（app.config の connectionStrings "MariaDB"）
    /// </summary>
    public class MariaDBConfiguration
    {
        private static readonly MariaDBConfiguration instance = new MariaDBConfiguration();

        private MariaDBConfiguration()
        {
            ConnectionString = ConfigurationManager.ConnectionStrings["MariaDB"]?.ConnectionString;
        }

        public static MariaDBConfiguration GetInstance() => instance;

        /// <summary>
        /// 接続文字列
        /// </summary>
        public string ConnectionString { get; }
    }
}
