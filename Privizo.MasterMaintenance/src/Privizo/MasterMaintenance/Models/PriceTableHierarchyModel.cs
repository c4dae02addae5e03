/*
 * Reads the price table hierarchy for one year, month, revision, orderer category and standard
 * category, and replaces it from an Excel file. Load creates the Excel reader first, then in one
 * transaction deletes every node under the key and inserts the parsed nodes in the reader's order.
 * Each node takes its key from the parameters and its structure from the file.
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
    /// 代価表階層のモデル
    /// </summary>
    public class PriceTableHierarchyModel
    {
        public List<PriceTableHierarchyDBEntity> GetPriceTableHierarchies(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode)
        {
            return ModelHelper.Read(connection => new PriceTableHierarchyDao(connection).Select(year, month, revision, ordererCategoryCode, standardCategoryCode));
        }

        /// <summary>
        /// 代価表階層のExcelを読み込み、指定の基準分類の階層を置き換えます。
        /// </summary>
        public void Load(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode, string path, PriceTableHierarchyExcelVersion excelVersion, int userCode, DateTime now)
        {
            // The reader is created before Write, so if creating it throws, no connection is
            // opened and nothing is deleted.
            var excel = new PriceTableHierarchyExcel(path, excelVersion);

            ModelHelper.Write((connection, transaction) =>
            {
                var dao = new PriceTableHierarchyDao(connection);
                // The delete covers the whole key, so nodes missing from the new file disappear.
                // An Excel file with no nodes leaves the standard category with an empty
                // hierarchy.
                dao.Delete(year, month, revision, ordererCategoryCode, standardCategoryCode);
                foreach (var node in excel.PriceTableHierarchies)
                {
                    // Node, ParentNode and DisplayOrder are copied from the file as they are.
                    // Unlike the category models, this model does not number the rows itself.
                    dao.Insert(new PriceTableHierarchyDBEntity
                    {
                        PriceTableYear = year,
                        PriceTableMonth = month,
                        PriceTableRevision = revision,
                        PriceTableOrdererCategoryCode = ordererCategoryCode,
                        PriceTableStandardCategoryCode = standardCategoryCode,
                        Node = node.Node,
                        ParentNode = node.ParentNode,
                        ElementType = node.ElementType,
                        CategoryCode = node.CategoryCode,
                        CategoryName = node.CategoryName,
                        PriceTableCode = node.PriceTableCode,
                        DisplayOrder = node.DisplayOrder,
                        Enabled = true,
                        UpdateUserCode = userCode,
                        UpdateTimestamp = now,
                    });
                }
            });
        }
    }
}
