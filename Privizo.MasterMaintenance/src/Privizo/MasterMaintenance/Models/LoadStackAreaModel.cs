/*
 * Replaces the stack areas and their hierarchy for one year, month, revision and orderer category,
 * using a workbook of hierarchy nodes. Each node yields one hierarchy row. The area a node points
 * to is inserted the first time its code appears, so the area table is derived from the node list
 * rather than read from a separate list. Both tables are cleared for the key before any insert.
 */
using System;
using System.Collections.Generic;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 積上領域（領域と階層）読み込みのモデル
    /// </summary>
    public class LoadStackAreaModel
    {
        private readonly string year;
        private readonly string month;
        private readonly short revision;
        private readonly string ordererCategoryCode;
        private readonly string path;
        private readonly StackAreaExcelVersion excelVersion;
        private readonly int userCode;

        public LoadStackAreaModel(string year, string month, short revision, string ordererCategoryCode, string path, StackAreaExcelVersion excelVersion, int userCode)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
            this.ordererCategoryCode = ordererCategoryCode;
            this.path = path;
            this.excelVersion = excelVersion;
            this.userCode = userCode;
        }

        public void Execute()
        {
            // The workbook is opened and the timestamp taken before the write callback, so a load
            // failure stops the run before the deletes and all rows share one time.
            var excel = new StackAreaExcel(path, excelVersion);
            var now = DateTime.Now;

            ModelHelper.Write((connection, transaction) =>
            {
                var areaDao = new StackAreaDao(connection);
                var hierarchyDao = new StackAreaHierarchyDao(connection);
                // Both tables are cleared for the key first, so areas and nodes that are absent
                // from the workbook do not remain.
                areaDao.Delete(year, month, revision, ordererCategoryCode);
                hierarchyDao.Delete(year, month, revision, ordererCategoryCode);
                // Tracks the area codes already inserted in this run, so the area table gets one
                // row per code.
                var areas = new HashSet<string>();
                foreach (var node in excel.StackAreaHierarchies)
                {
                    // HashSet.Add returns false for a code that was already seen. If two nodes
                    // point to area X, only the first node's name and type are stored for X.
                    if (areas.Add(node.StackAreaCode))
                    {
                        areaDao.Insert(new StackAreaDBEntity
                        {
                            StackAreaYear = year,
                            StackAreaMonth = month,
                            StackAreaRevision = revision,
                            StackAreaOrdererCategoryCode = ordererCategoryCode,
                            StackAreaCode = node.StackAreaCode,
                            StackAreaName = node.StackAreaName,
                            StackAreaType = node.StackAreaType,
                            Enabled = true,
                            UpdateUserCode = userCode,
                            UpdateTimestamp = now,
                        });
                    }
                    // Every node gets a hierarchy row, including nodes whose area was already
                    // inserted. Parent and display order come straight from the workbook.
                    hierarchyDao.Insert(new StackAreaHierarchyDBEntity
                    {
                        StackAreaYear = year,
                        StackAreaMonth = month,
                        StackAreaRevision = revision,
                        StackAreaOrdererCategoryCode = ordererCategoryCode,
                        Node = node.Node,
                        ParentNode = node.ParentNode,
                        StackAreaCode = node.StackAreaCode,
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
