/*
 * Loads the basic unit price hierarchy for one year, month, revision and category in two
 * cancellable steps that run on the thread pool. ReadExcel opens the workbook and keeps it in a
 * field. Load maps the workbook's nodes to entities, deletes the stored hierarchy for the key and
 * inserts the new nodes. ReadExcel must have completed before Load is called, because Load reads
 * the field that ReadExcel sets.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 基礎単価階層読み込みのモデル（読み込みと登録を別々に、中止できるように実行）
    /// </summary>
    public class LoadBasicUnitPriceHierarchyModel
    {
        private readonly string year;
        private readonly string month;
        private readonly short revision;
        private readonly string categoryCode;
        private readonly string path;
        private readonly BasicUnitPriceHierarchyExcelVersion excelVersion;
        private readonly int userCode;
        private readonly DateTime now;
        /// <summary>
        /// Null until the ReadExcel task has run; Load dereferences it, so calling Load first
        /// throws a NullReferenceException inside its task.
        /// </summary>
        private BasicUnitPriceHierarchyExcel excel;

        public LoadBasicUnitPriceHierarchyModel(string year, string month, short revision, string categoryCode, string path, BasicUnitPriceHierarchyExcelVersion excelVersion, int userCode, DateTime now)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
            this.categoryCode = categoryCode;
            this.path = path;
            this.excelVersion = excelVersion;
            this.userCode = userCode;
            this.now = now;
        }

        public Task ReadExcel(CancellationToken token)
        {
            // The token only stops this task if it is cancelled before the task starts; once the
            // workbook read is under way, the token does not interrupt it.
            return Task.Run(() => excel = new BasicUnitPriceHierarchyExcel(path, excelVersion), token);
        }

        public Task Load(CancellationToken token)
        {
            return Task.Run(() =>
            {
                // ToList builds every entity before any database call, so a mapping failure leaves
                // the stored rows untouched. DisplayOrder is copied from each node rather than
                // numbered here.
                var entities = excel.BasicUnitPriceHierarchies.Select(node => new BasicUnitPriceHierarchyDBEntity
                {
                    BasicUnitPriceYear = year,
                    BasicUnitPriceMonth = month,
                    BasicUnitPriceRevision = revision,
                    BasicUnitPriceCategoryCode = categoryCode,
                    Node = node.Node,
                    ParentNode = node.ParentNode,
                    ElementType = node.ElementType,
                    CategoryCode = node.CategoryCode,
                    CategoryName = node.CategoryName,
                    BasicUnitPriceCode = node.BasicUnitPriceCode,
                    DisplayOrder = node.DisplayOrder,
                    Enabled = true,
                    UpdateUserCode = userCode,
                    UpdateTimestamp = now,
                }).ToList();
                // Last point at which cancellation stops the load before the existing hierarchy is
                // deleted.
                token.ThrowIfCancellationRequested();

                ModelHelper.Write((connection, transaction) =>
                {
                    var dao = new BasicUnitPriceHierarchyDao(connection);
                    dao.Delete(year, month, revision, categoryCode);
                    dao.Insert(entities);
                    // Checked after the insert, so a cancellation requested during the write makes
                    // the callback throw OperationCanceledException instead of returning normally.
                    token.ThrowIfCancellationRequested();
                });
            }, token);
        }
    }
}
