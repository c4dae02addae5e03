/*
 * Singleton that reads the CSVInitialDirectory app setting once, when its static instance is
 * created, and exposes it as the starting folder for CSV file dialogs; a missing key gives null.
 */
using System.Configuration;

namespace Privizo.MasterMaintenance.Configurations
{
    /// <summary>
    /// CSVファイル選択ダイアログの初期フォルダ（app.config の appSettings "CSVInitialDirectory"）
    /// </summary>
    public class CSVConfiguration
    {
        private static readonly CSVConfiguration instance = new CSVConfiguration();

        private CSVConfiguration()
        {
            InitialDirectory = ConfigurationManager.AppSettings["CSVInitialDirectory"];
        }

        public static CSVConfiguration GetInstance() => instance;

        /// <summary>
        /// 初期フォルダ
        /// </summary>
        public string InitialDirectory { get; }
    }
}
