/*
 * Replaces the whole orderer master and the orderer-to-license-district links from one Excel file.
 * Both tables are emptied, then filled again from the file, in one ModelHelper.Write call.
 */
using System;
using Privizo.Elements;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 発注元読み込みのモデル
    /// </summary>
    public class LoadOrdererModel
    {
        /// <summary>
        /// 発注元とライセンス地域への所属を置き換えます。
        /// </summary>
        public void Load(string path, OrdererExcelVersion excelVersion, int userCode, DateTime now)
        {
            // Only the object is created here. No separate Read call is made before the orderers
            // are used.
            var excel = new OrdererExcel(new FilePathElement(path), excelVersion);

            ModelHelper.Write((connection, transaction) =>
            {
                var ordererDao = new OrdererDao(connection);
                var districtDao = new LicenseDistrictToOrdererDao(connection);
                // Both deletes take no key, so every orderer and every district link is removed
                // before the file's rows go in.
                ordererDao.Delete();
                districtDao.Delete();
                // Pre-increment gives display orders that start at 1 and follow the file order:
                // the third orderer gets 3.
                long displayOrder = 0;
                foreach (var orderer in excel.Orderers)
                {
                    ordererDao.Insert(new OrdererDBEntity
                    {
                        OrdererCode = orderer.OrdererCode,
                        OrdererName = orderer.OrdererName,
                        DefaultStackViewType = orderer.DefaultStackViewType,
                        DefaultStackFixLevel = orderer.DefaultStackFixLevel,
                        DisplayOrder = ++displayOrder,
                        Enabled = true,
                        UpdateUserCode = userCode,
                        UpdateTimestamp = now,
                    });
                    // Each district link is written right after its orderer, with the orderer's
                    // code.
                    foreach (var district in orderer.LicenseDistricts)
                    {
                        districtDao.Insert(new LicenseDistrictToOrdererDBEntity { LicenseDistrictCode = district.LicenseDistrictCode, OrdererCode = orderer.OrdererCode });
                    }
                }
            });
        }
    }
}
