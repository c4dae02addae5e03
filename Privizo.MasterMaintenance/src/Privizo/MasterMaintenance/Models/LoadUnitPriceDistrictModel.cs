/*
 * Replaces the unit price districts and the assignments of orderers to districts with the contents
 * of a workbook. Districts get a display order from their workbook position. Each district's
 * orderers are written as mapping rows right after the district itself.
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
    /// 単価地区読み込みのモデル
    /// </summary>
    public class LoadUnitPriceDistrictModel
    {
        /// <summary>
        /// 単価地区と発注元への所属を置き換えます。
        /// </summary>
        public void Load(string path, UnitPriceDistrictExcelVersion excelVersion, int userCode, DateTime now)
        {
            var excel = new UnitPriceDistrictExcel(new FilePathElement(path), excelVersion);

            ModelHelper.Write((connection, transaction) =>
            {
                var districtDao = new UnitPriceDistrictDao(connection);
                var ordererDao = new OrdererToUnitPriceDistrictDao(connection);
                // Both tables are cleared without a key, so districts and mappings that are absent
                // from the workbook are removed.
                districtDao.Delete();
                ordererDao.Delete();
                // The counter is incremented before use, so the first district gets 1 and the next
                // gets 2, in workbook order.
                long displayOrder = 0;
                foreach (var district in excel.UnitPriceDistricts)
                {
                    districtDao.Insert(new UnitPriceDistrictDBEntity
                    {
                        UnitPriceDistrictCode = district.UnitPriceDistrictCode,
                        UnitPriceDistrictName = district.UnitPriceDistrictName,
                        DisplayOrder = ++displayOrder,
                        Enabled = true,
                        UpdateUserCode = userCode,
                        UpdateTimestamp = now,
                    });
                    foreach (var orderer in district.Orderers)
                    {
                        // Mapping rows carry only the two codes, with no enabled flag or audit
                        // fields.
                        ordererDao.Insert(new OrdererToUnitPriceDistrictDBEntity { OrdererCode = orderer.OrdererCode, UnitPriceDistrictCode = district.UnitPriceDistrictCode });
                    }
                }
            });
        }
    }
}
