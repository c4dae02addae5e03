/*
 * Loads yardstick PDF conditions and their detail rows from Excel workbooks, one yardstick per
 * file, into destination year, month, revision and category keys. It also copies all of them from
 * source keys to destination keys. The first constructor sets the destination keys and file list
 * for Execute, and the second sets source and destination keys for Duplicate, so each method needs
 * its own constructor. Both methods work inside one Write callback: they delete the destination
 * condition and detail rows for a yardstick code before inserting, which keeps the two tables in
 * step per code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.Elements;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels.PDFCondition;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 歩掛PDF条件の読み込みと複製のモデル
    /// </summary>
    public class LoadYardstickPDFConditionModel
    {
        /// <summary>
        /// Source keys, set only by the copying constructor; null and zero otherwise.
        /// </summary>
        private readonly string sourceYear;
        private readonly string sourceMonth;
        private readonly short sourceRevision;
        private readonly string sourceOrdererCategoryCode;
        private readonly string sourceStandardCategoryCode;
        private readonly string destYear;
        private readonly string destMonth;
        private readonly short destRevision;
        private readonly string destOrdererCategoryCode;
        private readonly string destStandardCategoryCode;
        /// <summary>
        /// Workbook paths, set only by the loading constructor.
        /// </summary>
        private readonly List<string> filePaths;
        private readonly YardstickPDFConditionExcelVersion excelVersion;
        private readonly int userCode;

        /// <summary>
        /// Excel（1ファイル1歩掛）を指定の年月・分類に読み込むモデル
        /// </summary>
        public LoadYardstickPDFConditionModel(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode,
            List<string> filePaths, YardstickPDFConditionExcelVersion excelVersion, int userCode)
        {
            destYear = year;
            destMonth = month;
            destRevision = revision;
            destOrdererCategoryCode = ordererCategoryCode;
            destStandardCategoryCode = standardCategoryCode;
            this.filePaths = filePaths;
            this.excelVersion = excelVersion;
            this.userCode = userCode;
        }

        /// <summary>
        /// ある年月・分類のPDF条件を別の年月・分類に複製するモデル
        /// </summary>
        public LoadYardstickPDFConditionModel(string sourceYear, string sourceMonth, short sourceRevision, string sourceOrdererCategoryCode, string sourceStandardCategoryCode,
            string destYear, string destMonth, short destRevision, string destOrdererCategoryCode, string destStandardCategoryCode, int userCode)
        {
            this.sourceYear = sourceYear;
            this.sourceMonth = sourceMonth;
            this.sourceRevision = sourceRevision;
            this.sourceOrdererCategoryCode = sourceOrdererCategoryCode;
            this.sourceStandardCategoryCode = sourceStandardCategoryCode;
            this.destYear = destYear;
            this.destMonth = destMonth;
            this.destRevision = destRevision;
            this.destOrdererCategoryCode = destOrdererCategoryCode;
            this.destStandardCategoryCode = destStandardCategoryCode;
            this.userCode = userCode;
        }

        /// <summary>
        /// 読み込み：歩掛ごとにPDF条件と明細を置き換えます（一つのトランザクション）。
        /// </summary>
        public void Execute()
        {
            // The workbooks are built before the write callback starts, so anything thrown while
            // opening a file comes before any delete.
            var excels = filePaths.Select(path => new YardstickPDFConditionExcel(new FilePathElement(path), excelVersion)).ToList();
            // One timestamp for every row of this run.
            var now = DateTime.Now;

            ModelHelper.Write((connection, transaction) =>
            {
                var conditionDao = new YardstickPDFConditionDao(connection);
                var detailDao = new YardstickPDFConditionDetailDao(connection);
                foreach (var excel in excels)
                {
                    // Condition and detail rows for this code are deleted under the destination
                    // keys first, so reloading a code leaves only the workbook's rows. Codes in no
                    // workbook are untouched.
                    conditionDao.Delete(destYear, destMonth, destRevision, destOrdererCategoryCode, destStandardCategoryCode, excel.Code);
                    detailDao.Delete(destYear, destMonth, destRevision, destOrdererCategoryCode, destStandardCategoryCode, excel.Code);
                    // Enabled is always true here; UpdateDate comes from the workbook, and
                    // UpdateUserCode and UpdateTimestamp come from this run.
                    var condition = new YardstickPDFConditionDBEntity { YardstickCode = excel.Code, UpdateDate = excel.UpdateDate, Enabled = true, UpdateUserCode = userCode, UpdateTimestamp = now };
                    condition.YardstickYear = destYear;
                    condition.YardstickMonth = destMonth;
                    condition.YardstickRevision = destRevision;
                    condition.YardstickOrdererCategoryCode = destOrdererCategoryCode;
                    condition.YardstickStandardCategoryCode = destStandardCategoryCode;
                    conditionDao.Insert(condition);
                    // Every detail repeats the yardstick code and destination keys;
                    // ConditionTitleRegex is stored as read.
                    foreach (var detail in excel.Details)
                    {
                        var entity = new YardstickPDFConditionDetailDBEntity { YardstickCode = excel.Code, ConditionCode = detail.ConditionCode, ConditionItemCode = detail.ConditionItemCode, ConditionTitleRegex = detail.ConditionTitleRegex, Enabled = true, UpdateUserCode = userCode, UpdateTimestamp = now };
                        entity.YardstickYear = destYear;
                    entity.YardstickMonth = destMonth;
                    entity.YardstickRevision = destRevision;
                    entity.YardstickOrdererCategoryCode = destOrdererCategoryCode;
                    entity.YardstickStandardCategoryCode = destStandardCategoryCode;
                        detailDao.Insert(entity);
                    }
                }
            });
        }

        /// <summary>
        /// 複製：コピー元のPDF条件と明細を貼り付け先に置き換えて登録します（一つのトランザクション）。
        /// </summary>
        public void Duplicate()
        {
            var now = DateTime.Now;
            ModelHelper.Write((connection, transaction) =>
            {
                var conditionDao = new YardstickPDFConditionDao(connection);
                var detailDao = new YardstickPDFConditionDetailDao(connection);
                // Both source lists are read in full before any destination delete, so the deletes
                // below cannot change what gets copied.
                var conditions = conditionDao.Select(sourceYear, sourceMonth, sourceRevision, sourceOrdererCategoryCode, sourceStandardCategoryCode);
                var details = detailDao.Select(sourceYear, sourceMonth, sourceRevision, sourceOrdererCategoryCode, sourceStandardCategoryCode);
                foreach (var condition in conditions)
                {
                    // Destination rows are deleted only for codes that have a source condition
                    // row. The loaded entity is then re-keyed to the destination and restamped,
                    // and it keeps its other columns such as Enabled and UpdateDate.
                    conditionDao.Delete(destYear, destMonth, destRevision, destOrdererCategoryCode, destStandardCategoryCode, condition.YardstickCode);
                    detailDao.Delete(destYear, destMonth, destRevision, destOrdererCategoryCode, destStandardCategoryCode, condition.YardstickCode);
                    condition.YardstickYear = destYear;
                    condition.YardstickMonth = destMonth;
                    condition.YardstickRevision = destRevision;
                    condition.YardstickOrdererCategoryCode = destOrdererCategoryCode;
                    condition.YardstickStandardCategoryCode = destStandardCategoryCode;
                    condition.UpdateUserCode = userCode;
                    condition.UpdateTimestamp = now;
                    conditionDao.Insert(condition);
                }
                // Details are inserted after all conditions, through CopyInsert, with the same
                // re-keying and stamping; their deletes already ran by code in the loop above.
                foreach (var detail in details)
                {
                    detail.YardstickYear = destYear;
                    detail.YardstickMonth = destMonth;
                    detail.YardstickRevision = destRevision;
                    detail.YardstickOrdererCategoryCode = destOrdererCategoryCode;
                    detail.YardstickStandardCategoryCode = destStandardCategoryCode;
                    detail.UpdateUserCode = userCode;
                    detail.UpdateTimestamp = now;
                    detailDao.CopyInsert(detail);
                }
            });
        }
    }
}
