/*
 * Singleton that reads the ExcelInitialDirectory app setting once, when the static instance is
 * first created, and exposes it as the starting folder for Excel file dialogs; a missing key gives
 * null.
 */
using System.Configuration;

namespace Privizo.MasterMaintenance.Configurations
{
    /// <summary>
    /// Excelファイル選択ダイアログの初期フォルダ（app.config の appSettings "ExcelInitialDirectory"）
    /// </summary>
    public class ExcelConfiguration
    {
        private static readonly ExcelConfiguration instance = new ExcelConfiguration();

        private ExcelConfiguration()
        {
            InitialDirectory = ConfigurationManager.AppSettings["ExcelInitialDirectory"];
        }

        public static ExcelConfiguration GetInstance() => instance;

        /// <summary>
        /// 初期フォルダ
        /// </summary>
        public string InitialDirectory { get; }
    }
}
