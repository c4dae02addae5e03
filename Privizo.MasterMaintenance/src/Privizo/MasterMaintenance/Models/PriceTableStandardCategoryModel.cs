/*
 * Replaces the standard categories of one orderer category for one year, month and revision. It
 * writes four tables at once: the price table categories and the yardstick, machine operation and
 * construction package categories. Load creates the Excel reader, then in one transaction deletes
 * that orderer category's rows from all four tables. For each Excel row it inserts one entity and
 * three entities converted from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 代価表基準分類のモデル
    /// </summary>
    public class PriceTableStandardCategoryModel
    {
        public List<PriceTableStandardCategoryDBEntity> GetPriceTableStandardCategories(string year, string month, short revision, string ordererCategoryCode)
        {
            return ModelHelper.Read(connection => new PriceTableStandardCategoryDao(connection).Select(year, month, revision, ordererCategoryCode));
        }

        /// <summary>
        /// 基準分類のExcelを読み込み、代価表と歩掛・機械運転・施工パッケージの基準分類を置き換えます。
        /// </summary>
        public void Load(string year, string month, short revision, string ordererCategoryCode, string path, PriceTableStandardCategoryExcelVersion excelVersion, int userCode, DateTime now)
        {
            var excel = new PriceTableStandardCategoryExcel(path, excelVersion);

            ModelHelper.Write((connection, transaction) =>
            {
                var dao = new PriceTableStandardCategoryDao(connection);
                var yardstickDao = new YardstickStandardCategoryDao(connection);
                var machineOperationDao = new MachineOperationStandardCategoryDao(connection);
                var constructionPackageDao = new ConstructionPackageStandardCategoryDao(connection);
                // The deletes include the orderer category code, so standard categories under
                // other orderer categories of the same period stay untouched.
                dao.Delete(year, month, revision, ordererCategoryCode);
                yardstickDao.Delete(year, month, revision, ordererCategoryCode);
                machineOperationDao.Delete(year, month, revision, ordererCategoryCode);
                constructionPackageDao.Delete(year, month, revision, ordererCategoryCode);
                // The counter starts at zero on every call, so display order runs from 1 to n
                // within this orderer category, following file order.
                long displayOrder = 0;
                foreach (var category in excel.PriceTableStandardCategories)
                {
                    var entity = new PriceTableStandardCategoryDBEntity
                    {
                        PriceTableYear = year,
                        PriceTableMonth = month,
                        PriceTableRevision = revision,
                        PriceTableOrdererCategoryCode = ordererCategoryCode,
                        PriceTableStandardCategoryCode = category.PriceTableStandardCategoryCode,
                        PriceTableStandardCategoryName = category.PriceTableStandardCategoryName,
                        DisplayOrder = ++displayOrder,
                        Enabled = true,
                        UpdateUserCode = userCode,
                        UpdateTimestamp = now,
                    };
                    dao.Insert(entity);
                    // The three copies are converted from the entity just inserted, so each of
                    // those tables gains one row per Excel row.
                    yardstickDao.Insert(entity.ToYardstickStandardCategoryEntity());
                    machineOperationDao.Insert(entity.ToMachineOperationStandardCategoryEntity());
                    constructionPackageDao.Insert(entity.ToConstructionPackageStandardCategoryEntity());
                }
            });
        }
    }
}
