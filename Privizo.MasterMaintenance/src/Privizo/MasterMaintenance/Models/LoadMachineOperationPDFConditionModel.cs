/*
 * Reads machine-operation PDF conditions and their details into one
 * year/month/revision/orderer-category/standard-category scope, either from Excel files or by
 * copying them from another scope. The first constructor fills only the destination fields, the
 * file list and the Excel version, for Execute. The second fills the source and destination
 * fields, for Duplicate. Both operations run their deletes and inserts inside a single
 * ModelHelper.Write call, and every row written in one call gets the same user code and timestamp.
 * For each machine-operation code, rows are replaced: the destination condition and detail rows
 * for that code are deleted, then inserted again.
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
    /// 機械運転PDF条件の読み込みと複製のモデル
    /// </summary>
    public class LoadMachineOperationPDFConditionModel
    {
        /// <summary>
        /// The source key is set only by the copy constructor and is read only by Duplicate. After
        /// the Excel constructor it stays null, or 0 for the revision.
        /// </summary>
        private readonly string sourceYear;
        private readonly string sourceMonth;
        private readonly short sourceRevision;
        private readonly string sourceOrdererCategoryCode;
        private readonly string sourceStandardCategoryCode;
        /// <summary>
        /// The destination key is set by both constructors, and every row that Execute or Duplicate
        /// writes is stamped with it.
        /// </summary>
        private readonly string destYear;
        private readonly string destMonth;
        private readonly short destRevision;
        private readonly string destOrdererCategoryCode;
        private readonly string destStandardCategoryCode;
        /// <summary>
        /// These are set only by the Excel constructor, so Execute needs that constructor. After
        /// the copy constructor, filePaths is null, and the Select in Execute throws.
        /// </summary>
        private readonly List<string> filePaths;
        private readonly MachineOperationPDFConditionExcelVersion excelVersion;
        private readonly int userCode;

        /// <summary>
        /// Excel（1ファイル1機械運転）を指定の年月・分類に読み込むモデル
        /// </summary>
        public LoadMachineOperationPDFConditionModel(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode,
            List<string> filePaths, MachineOperationPDFConditionExcelVersion excelVersion, int userCode)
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
        public LoadMachineOperationPDFConditionModel(string sourceYear, string sourceMonth, short sourceRevision, string sourceOrdererCategoryCode, string sourceStandardCategoryCode,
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
        /// 読み込み：機械運転ごとにPDF条件と明細を置き換えます（一つのトランザクション）。
        /// </summary>
        public void Execute()
        {
            // Each Excel object is created before the write starts, from a path and the shared
            // version. ToList makes sure every file object exists before any row is deleted.
            var excels = filePaths.Select(path => new MachineOperationPDFConditionExcel(new FilePathElement(path), excelVersion)).ToList();
            // All condition and detail rows from this call share this one timestamp.
            var now = DateTime.Now;

            ModelHelper.Write((connection, transaction) =>
            {
                var conditionDao = new MachineOperationPDFConditionDao(connection);
                var detailDao = new MachineOperationPDFConditionDetailDao(connection);
                foreach (var excel in excels)
                {
                    // Deletes go by machine-operation code, so the load replaces only the codes
                    // found in the files. Other codes in the destination scope are left alone. If
                    // two files carry the same code, the second file's delete removes what the
                    // first inserted, so the later file wins.
                    conditionDao.Delete(destYear, destMonth, destRevision, destOrdererCategoryCode, destStandardCategoryCode, excel.Code);
                    detailDao.Delete(destYear, destMonth, destRevision, destOrdererCategoryCode, destStandardCategoryCode, excel.Code);
                    // UpdateDate comes from the Excel file. UpdateTimestamp is the time of the
                    // load.
                    var condition = new MachineOperationPDFConditionDBEntity { MachineOperationCode = excel.Code, UpdateDate = excel.UpdateDate, Enabled = true, UpdateUserCode = userCode, UpdateTimestamp = now };
                    condition.MachineOperationYear = destYear;
                    condition.MachineOperationMonth = destMonth;
                    condition.MachineOperationRevision = destRevision;
                    condition.MachineOperationOrdererCategoryCode = destOrdererCategoryCode;
                    condition.MachineOperationStandardCategoryCode = destStandardCategoryCode;
                    conditionDao.Insert(condition);
                    // Each detail row repeats the parent's code and the destination key, so the
                    // rows line up with the condition inserted above.
                    foreach (var detail in excel.Details)
                    {
                        var entity = new MachineOperationPDFConditionDetailDBEntity { MachineOperationCode = excel.Code, ConditionCode = detail.ConditionCode, ConditionItemCode = detail.ConditionItemCode, ConditionTitleRegex = detail.ConditionTitleRegex, Enabled = true, UpdateUserCode = userCode, UpdateTimestamp = now };
                        entity.MachineOperationYear = destYear;
                    entity.MachineOperationMonth = destMonth;
                    entity.MachineOperationRevision = destRevision;
                    entity.MachineOperationOrdererCategoryCode = destOrdererCategoryCode;
                    entity.MachineOperationStandardCategoryCode = destStandardCategoryCode;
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
            // One timestamp is used for every copied condition and detail.
            var now = DateTime.Now;
            ModelHelper.Write((connection, transaction) =>
            {
                var conditionDao = new MachineOperationPDFConditionDao(connection);
                var detailDao = new MachineOperationPDFConditionDetailDao(connection);
                // Both source reads run before any destination row is deleted.
                var conditions = conditionDao.Select(sourceYear, sourceMonth, sourceRevision, sourceOrdererCategoryCode, sourceStandardCategoryCode);
                var details = detailDao.Select(sourceYear, sourceMonth, sourceRevision, sourceOrdererCategoryCode, sourceStandardCategoryCode);
                // Each source entity is rekeyed in place to the destination and inserted again.
                // Its code, UpdateDate and Enabled stay as they were in the source.
                foreach (var condition in conditions)
                {
                    // Destination details are deleted here, per condition code. The detail loop
                    // below must therefore run after this loop, or it would insert rows that a
                    // later delete would remove.
                    conditionDao.Delete(destYear, destMonth, destRevision, destOrdererCategoryCode, destStandardCategoryCode, condition.MachineOperationCode);
                    detailDao.Delete(destYear, destMonth, destRevision, destOrdererCategoryCode, destStandardCategoryCode, condition.MachineOperationCode);
                    condition.MachineOperationYear = destYear;
                    condition.MachineOperationMonth = destMonth;
                    condition.MachineOperationRevision = destRevision;
                    condition.MachineOperationOrdererCategoryCode = destOrdererCategoryCode;
                    condition.MachineOperationStandardCategoryCode = destStandardCategoryCode;
                    condition.UpdateUserCode = userCode;
                    condition.UpdateTimestamp = now;
                    conditionDao.Insert(condition);
                }
                // Details are rekeyed the same way as conditions and written with CopyInsert, not
                // with Insert.
                foreach (var detail in details)
                {
                    detail.MachineOperationYear = destYear;
                    detail.MachineOperationMonth = destMonth;
                    detail.MachineOperationRevision = destRevision;
                    detail.MachineOperationOrdererCategoryCode = destOrdererCategoryCode;
                    detail.MachineOperationStandardCategoryCode = destStandardCategoryCode;
                    detail.UpdateUserCode = userCode;
                    detail.UpdateTimestamp = now;
                    detailDao.CopyInsert(detail);
                }
            });
        }
    }
}
