/*
 * Replaces every orderer-to-rounding-setting assignment with the pairs read from one Excel file,
 * in one ModelHelper.Write call.
 */
using System;
using Privizo.Elements;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels.OrdererRoundSetting;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 発注元の端数設定読み込みのモデル
    /// </summary>
    public class LoadOrdererRoundSettingModel
    {
        /// <summary>
        /// The userCode and now parameters are not written to the assignment rows.
        /// </summary>
        public void Load(string path, OrdererRoundSettingExcelVersion excelVersion, int userCode, DateTime now)
        {
            var excel = new OrdererRoundSettingExcel(new FilePathElement(path), excelVersion);
            excel.Read();

            ModelHelper.Write((connection, transaction) =>
            {
                var dao = new OrdererToRoundSettingDao(connection);
                // Clears all assignments, so an orderer missing from the file ends up with none.
                dao.Delete();
                foreach (var setting in excel.OrdererRoundSettings)
                {
                    // Both codes are element wrappers and are unwrapped with Value.
                    dao.Insert(new OrdererToRoundSettingDBEntity { OrdererCode = setting.OrdererCode.Value, RoundSettingCode = setting.RoundSettingCode.Value });
                }
            });
        }
    }
}
