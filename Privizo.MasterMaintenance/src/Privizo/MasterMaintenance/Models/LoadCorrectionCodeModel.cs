/*
 * Replaces the whole correction code master, and the table of basic unit price types each
 * correction targets, from one Excel file. The workbook is opened in the constructor.
 * LoadCorrectionCodes deletes both tables in full and refills them in one ModelHelper.Write call,
 * with a shared user code and timestamp.
 */
using System;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 補正コード読み込みのモデル
    /// </summary>
    public class LoadCorrectionCodeModel
    {
        private readonly CorrectionCodeExcel excel;
        private readonly int userCode;

        public LoadCorrectionCodeModel(string path, CorrectionCodeExcelVersion excelVersion, int userCode)
        {
            // Opened here, so any exception from reading the workbook surfaces when the model is
            // built, before any database call.
            excel = new CorrectionCodeExcel(path, excelVersion);
            this.userCode = userCode;
        }

        /// <summary>
        /// 補正コードと補正対象の基礎単価タイプを置き換えます。
        /// </summary>
        public void LoadCorrectionCodes()
        {
            var now = DateTime.Now;
            ModelHelper.Write((connection, transaction) =>
            {
                var codeDao = new CorrectionCodeDao(connection);
                var targetDao = new CorrectionTargetBasicUnitPriceTypeDao(connection);
                // Both deletes take no scope, so every existing row of both tables goes, including
                // codes absent from the file.
                codeDao.Delete();
                targetDao.Delete();
                foreach (var code in excel.CorrectionCodes)
                {
                    codeDao.Insert(new CorrectionCodeDBEntity
                    {
                        CorrectionCode = code.CorrectionCode,
                        CorrectionName = code.CorrectionName,
                        CorrectionIconFileName = code.CorrectionIconFileName,
                        CorrectionType = code.CorrectionType,
                        CorrectionTarget = code.CorrectionTarget,
                        Remarks = code.Remarks,
                        CanNotPDFMatching = code.CanNotPDFMatching,
                        CorrectionNameRegex = code.CorrectionNameRegex,
                        PriorityOrder = code.PriorityOrder,
                        Enabled = true,
                        UpdateUserCode = userCode,
                        UpdateTimestamp = now,
                    });
                }
                // Numbering restarts at 1 whenever the code differs from the previous row, so it
                // depends on the rows for one code being adjacent: the codes A, A, B, A give 1, 2,
                // 1, 1.
                short sequence = 0;
                string previous = null;
                foreach (var target in excel.CorrectionTargetBasicUnitPriceTypes)
                {
                    // 補正コードごとの連番
                    sequence = target.CorrectionCode == previous ? (short)(sequence + 1) : (short)1;
                    // Updated after the sequence is computed, so the comparison on the next row
                    // sees this row's code.
                    previous = target.CorrectionCode;
                    targetDao.Insert(new CorrectionTargetBasicUnitPriceTypeDBEntity
                    {
                        CorrectionCode = target.CorrectionCode,
                        TargetBasicUnitPriceTypeSequence = sequence,
                        TargetBasicUnitPriceType = target.TargetBasicUnitPriceType,
                        Enabled = true,
                        UpdateUserCode = userCode,
                        UpdateTimestamp = now,
                    });
                }
            });
        }
    }
}
