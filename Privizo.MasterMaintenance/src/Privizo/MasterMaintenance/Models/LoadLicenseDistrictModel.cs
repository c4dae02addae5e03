/*
 * Replaces the whole license district table with the workbook's rows. Load reads the file, then,
 * in one ModelHelper.Write callback, deletes every district and inserts each one, converting the
 * project kind name to a code.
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
    /// ライセンス地域読み込みのモデル
    /// </summary>
    public class LoadLicenseDistrictModel
    {
        public void Load(string path, LicenseDistrictExcelVersion excelVersion, int userCode, DateTime now)
        {
            var excel = new LicenseDistrictExcel(new FilePathElement(path), excelVersion);

            ModelHelper.Write((connection, transaction) =>
            {
                var dao = new LicenseDistrictDao(connection);
                // Delete takes no scope, so every existing district is removed, not just those in
                // the file.
                dao.Delete();
                foreach (var district in excel.LicenseDistricts)
                {
                    // Only the exact name 土木 maps to 0; any other value, including a blank,
                    // becomes 1.
                    dao.Insert(new LicenseDistrictDBEntity
                    {
                        LicenseDistrictCode = district.LicenseDistrictCode,
                        LicenseDistrictName = district.LicenseDistrictName,
                        // 事業区分：土木 = 0、建築 = 1
                        ProjectKindCode = (short)(district.ProjectKindName == "土木" ? 0 : 1),
                        Enabled = true,
                        UpdateUserCode = userCode,
                        UpdateTimestamp = now,
                    });
                }
            });
        }
    }
}
