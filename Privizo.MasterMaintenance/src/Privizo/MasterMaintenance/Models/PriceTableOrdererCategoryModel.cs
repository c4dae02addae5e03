/*
 * Replaces the orderer categories of one year, month and revision in four tables at once: the
 * price table categories and the yardstick, machine operation and construction package categories.
 * Load creates the Excel reader, then in one transaction deletes the period from all four tables.
 * For each Excel row it inserts one entity and the three entities converted from it, so the four
 * tables are rewritten together or not at all.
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
    /// 代価表発注元分類のモデル
    /// </summary>
    public class PriceTableOrdererCategoryModel
    {
        public List<PriceTableOrdererCategoryDBEntity> GetPriceTableOrdererCategories(string year, string month, short revision)
        {
            return ModelHelper.Read(connection => new PriceTableOrdererCategoryDao(connection).Select(year, month, revision));
        }

        /// <summary>
        /// 発注元分類のExcelを読み込み、代価表と歩掛・機械運転・施工パッケージの発注元分類を置き換えます。
        /// </summary>
        public void Load(string year, string month, short revision, string path, PriceTableOrdererCategoryExcelVersion excelVersion, int userCode, DateTime now)
        {
            var excel = new PriceTableOrdererCategoryExcel(path, excelVersion);

            ModelHelper.Write((connection, transaction) =>
            {
                var dao = new PriceTableOrdererCategoryDao(connection);
                var yardstickDao = new YardstickOrdererCategoryDao(connection);
                var machineOperationDao = new MachineOperationOrdererCategoryDao(connection);
                var constructionPackageDao = new ConstructionPackageOrdererCategoryDao(connection);
                // The deletes are keyed only by year, month and revision, so every orderer
                // category of the period is removed, including ones that are absent from the file.
                dao.Delete(year, month, revision);
                yardstickDao.Delete(year, month, revision);
                machineOperationDao.Delete(year, month, revision);
                constructionPackageDao.Delete(year, month, revision);
                // The counter is pre-incremented, so the first row gets display order 1, the
                // second 2, and so on in file order.
                long displayOrder = 0;
                foreach (var category in excel.PriceTableOrdererCategories)
                {
                    var entity = new PriceTableOrdererCategoryDBEntity
                    {
                        PriceTableYear = year,
                        PriceTableMonth = month,
                        PriceTableRevision = revision,
                        PriceTableOrdererCategoryCode = category.PriceTableOrdererCategoryCode,
                        PriceTableOrdererCategoryName = category.PriceTableOrdererCategoryName,
                        DisplayOrder = ++displayOrder,
                        Enabled = true,
                        UpdateUserCode = userCode,
                        UpdateTimestamp = now,
                    };
                    dao.Insert(entity);
                    // The three copies are converted from the entity just inserted, so each table
                    // receives one row per Excel row.
                    yardstickDao.Insert(entity.ToYardstickOrdererCategoryEntity());
                    machineOperationDao.Insert(entity.ToMachineOperationOrdererCategoryEntity());
                    constructionPackageDao.Insert(entity.ToConstructionPackageOrdererCategoryEntity());
                }
            });
        }
    }
}
