/*
 * Replaces construction package PDF conditions and their detail rows in one destination scope
 * (year, month, revision, orderer category and standard category). The rows come either from Excel
 * files or from a copy of another scope. Each constructor suits one method: the file constructor
 * feeds Execute and the copy constructor feeds Duplicate. Both methods work one package code at a
 * time, deleting the destination rows for a code before inserting new ones, so packages not named
 * in the input keep their rows. Both stamp every row with the user code and one shared timestamp.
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
    /// 施工パッケージPDF条件の読み込みと複製のモデル
    /// </summary>
    public class LoadConstructionPackagePDFConditionModel
    {
        /// <summary>
        /// Set only by the copy constructor; under the file constructor these stay null or zero.
        /// </summary>
        private readonly string sourceYear;
        private readonly string sourceMonth;
        private readonly short sourceRevision;
        private readonly string sourceOrdererCategoryCode;
        private readonly string sourceStandardCategoryCode;
        /// <summary>
        /// Set by both constructors; every delete and insert is keyed on these five values.
        /// </summary>
        private readonly string destYear;
        private readonly string destMonth;
        private readonly short destRevision;
        private readonly string destOrdererCategoryCode;
        private readonly string destStandardCategoryCode;
        /// <summary>
        /// Set only by the file constructor; under the copy constructor filePaths is null, so
        /// Execute throws at its Select call before any database work.
        /// </summary>
        private readonly List<string> filePaths;
        private readonly ConstructionPackagePDFConditionExcelVersion excelVersion;
        private readonly int userCode;

        /// <summary>
        /// Excel（1ファイル1施工パッケージ）を指定の年月・分類に読み込むモデル
        /// </summary>
        public LoadConstructionPackagePDFConditionModel(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode,
            List<string> filePaths, ConstructionPackagePDFConditionExcelVersion excelVersion, int userCode)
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
        public LoadConstructionPackagePDFConditionModel(string sourceYear, string sourceMonth, short sourceRevision, string sourceOrdererCategoryCode, string sourceStandardCategoryCode,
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
        /// 読み込み：施工パッケージごとにPDF条件と明細を置き換えます（一つのトランザクション）。
        /// </summary>
        public void Execute()
        {
            // ToList builds every workbook object before ModelHelper.Write is entered, so an
            // exception from any of them comes before a row is deleted.
            var excels = filePaths.Select(path => new ConstructionPackagePDFConditionExcel(new FilePathElement(path), excelVersion)).ToList();
            // Taken once so that every row this call writes carries the same UpdateTimestamp.
            var now = DateTime.Now;

            ModelHelper.Write((connection, transaction) =>
            {
                var conditionDao = new ConstructionPackagePDFConditionDao(connection);
                var detailDao = new ConstructionPackagePDFConditionDetailDao(connection);
                foreach (var excel in excels)
                {
                    // Both tables are cleared for this package code only. If two files carry the
                    // same code, the later file's delete removes what the earlier one inserted, so
                    // the last file wins.
                    conditionDao.Delete(destYear, destMonth, destRevision, destOrdererCategoryCode, destStandardCategoryCode, excel.Code);
                    detailDao.Delete(destYear, destMonth, destRevision, destOrdererCategoryCode, destStandardCategoryCode, excel.Code);
                    // UpdateDate comes from the workbook, while UpdateTimestamp is the load time.
                    var condition = new ConstructionPackagePDFConditionDBEntity { ConstructionPackageCode = excel.Code, UpdateDate = excel.UpdateDate, Enabled = true, UpdateUserCode = userCode, UpdateTimestamp = now };
                    condition.ConstructionPackageYear = destYear;
                    condition.ConstructionPackageMonth = destMonth;
                    condition.ConstructionPackageRevision = destRevision;
                    condition.ConstructionPackageOrdererCategoryCode = destOrdererCategoryCode;
                    condition.ConstructionPackageStandardCategoryCode = destStandardCategoryCode;
                    conditionDao.Insert(condition);
                    // Each detail takes its condition code, item code and title regex from the
                    // sheet, and the package code and scope from its parent condition.
                    foreach (var detail in excel.Details)
                    {
                        var entity = new ConstructionPackagePDFConditionDetailDBEntity { ConstructionPackageCode = excel.Code, ConditionCode = detail.ConditionCode, ConditionItemCode = detail.ConditionItemCode, ConditionTitleRegex = detail.ConditionTitleRegex, Enabled = true, UpdateUserCode = userCode, UpdateTimestamp = now };
                        entity.ConstructionPackageYear = destYear;
                    entity.ConstructionPackageMonth = destMonth;
                    entity.ConstructionPackageRevision = destRevision;
                    entity.ConstructionPackageOrdererCategoryCode = destOrdererCategoryCode;
                    entity.ConstructionPackageStandardCategoryCode = destStandardCategoryCode;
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
                var conditionDao = new ConstructionPackagePDFConditionDao(connection);
                var detailDao = new ConstructionPackagePDFConditionDetailDao(connection);
                // Both selects finish before any destination row is deleted. When source and
                // destination are the same scope, the rows already in memory are what get written
                // back.
                var conditions = conditionDao.Select(sourceYear, sourceMonth, sourceRevision, sourceOrdererCategoryCode, sourceStandardCategoryCode);
                var details = detailDao.Select(sourceYear, sourceMonth, sourceRevision, sourceOrdererCategoryCode, sourceStandardCategoryCode);
                foreach (var condition in conditions)
                {
                    // Destination rows are cleared per source package code in both tables; an
                    // empty source deletes and inserts nothing.
                    conditionDao.Delete(destYear, destMonth, destRevision, destOrdererCategoryCode, destStandardCategoryCode, condition.ConstructionPackageCode);
                    detailDao.Delete(destYear, destMonth, destRevision, destOrdererCategoryCode, destStandardCategoryCode, condition.ConstructionPackageCode);
                    // The selected entity is reused: only its scope keys, user code and timestamp
                    // are overwritten, so every other column keeps the source value.
                    condition.ConstructionPackageYear = destYear;
                    condition.ConstructionPackageMonth = destMonth;
                    condition.ConstructionPackageRevision = destRevision;
                    condition.ConstructionPackageOrdererCategoryCode = destOrdererCategoryCode;
                    condition.ConstructionPackageStandardCategoryCode = destStandardCategoryCode;
                    condition.UpdateUserCode = userCode;
                    condition.UpdateTimestamp = now;
                    conditionDao.Insert(condition);
                }
                // Details are written in a second pass after all conditions, through CopyInsert,
                // with the same rewrite of keys, user code and timestamp.
                foreach (var detail in details)
                {
                    detail.ConstructionPackageYear = destYear;
                    detail.ConstructionPackageMonth = destMonth;
                    detail.ConstructionPackageRevision = destRevision;
                    detail.ConstructionPackageOrdererCategoryCode = destOrdererCategoryCode;
                    detail.ConstructionPackageStandardCategoryCode = destStandardCategoryCode;
                    detail.UpdateUserCode = userCode;
                    detail.UpdateTimestamp = now;
                    detailDao.CopyInsert(detail);
                }
            });
        }
    }
}
