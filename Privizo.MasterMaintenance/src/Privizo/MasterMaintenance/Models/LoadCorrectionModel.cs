/*
 * Loads correction definitions for one year, month and revision from Excel files, one correction
 * per file. The constructor opens every workbook. TryGetAlertMessage checks the workbooks against
 * the correction code master and can be called before Load. Load rewrites each correction's
 * rounding, constant, input, selection and table selection values. Everything Load writes shares
 * the user code and one timestamp.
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
    /// 補正読み込みのモデル（1ファイル1補正）
    /// </summary>
    public class LoadCorrectionModel
    {
        private readonly string year;
        private readonly string month;
        private readonly short revision;
        private readonly List<CorrectionExcel> excels;
        private readonly int userCode;

        public LoadCorrectionModel(string year, string month, short revision, List<string> paths, CorrectionExcelVersion excelVersion, int userCode)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
            // ToList builds every CorrectionExcel now, so reading errors show up at construction,
            // and both methods reuse the same objects.
            excels = paths.Select(path => new CorrectionExcel(path, excelVersion)).ToList();
            this.userCode = userCode;
        }

        /// <summary>
        /// 補正コードマスタにない補正、または補正タイプのシートが空の補正があれば、その一覧を返します。
        /// </summary>
        public bool TryGetAlertMessage(out string message)
        {
            // The master is read in its own ModelHelper.Read call and reduced to pairs of code and
            // type, which each workbook checks itself against.
            var codes = ModelHelper.Read(connection => new CorrectionCodeDao(connection).Select()).Select(x => (x.CorrectionCode, x.CorrectionType)).ToList();
            // Only non-empty messages are joined, one per line; when there are no problems,
            // message is an empty string and the method returns false.
            message = string.Join(Environment.NewLine, excels.Select(x => x.GetAlertMessage(codes)).Where(x => !string.IsNullOrEmpty(x)));
            return !string.IsNullOrEmpty(message);
        }

        /// <summary>
        /// 補正ごとに、端数処理・定数値・入力値・選択値・表選択値を置き換えます（一つのトランザクション）。
        /// </summary>
        public void Load()
        {
            var now = DateTime.Now;
            ModelHelper.Write((connection, transaction) =>
            {
                foreach (var excel in excels)
                {
                    var code = excel.Correction.CorrectionCode;
                    var roundDao = new CorrectionRoundSettingValueDao(connection);
                    var constantDao = new CorrectionConstantValueDao(connection);
                    var inputDao = new CorrectionInputValueDao(connection);
                    var selectionDao = new CorrectionSelectionValueDao(connection);
                    var tableDao = new CorrectionTableSelectionValueDao(connection);
                    // The five value tables are cleared for this correction code only. A later
                    // file with the same code deletes what an earlier one wrote, so the last file
                    // wins.
                    roundDao.Delete(year, month, revision, code);
                    constantDao.Delete(year, month, revision, code);
                    inputDao.Delete(year, month, revision, code);
                    selectionDao.Delete(year, month, revision, code);
                    tableDao.Delete(year, month, revision, code);

                    // The correction row itself is not deleted; InsertOnDuplicateKeyUpdate adds
                    // it, or rewrites the existing row with the same key.
                    new CorrectionDao(connection).InsertOnDuplicateKeyUpdate(new CorrectionDBEntity { CorrectionYear = year, CorrectionMonth = month, CorrectionRevision = revision, CorrectionCode = code, Enabled = true, UpdateUserCode = userCode, UpdateTimestamp = now });

                    var round = excel.CorrectionRoundSetting;
                    // Flags become 1 or 0 and the method enums become their int values. The
                    // argument order must match the CorrectionRoundSettingDBEntity constructor:
                    // yen stop, significant digits and rounding, then enabled, user and timestamp.
                    roundDao.Insert(new CorrectionRoundSettingDBEntity(year, month, revision, code,
                        round.YenStop.IsYenStop.Value ? 1 : 0, (int)round.YenStop.YenStopLength.Value, (int)round.YenStop.YenStopMethod.Value,
                        round.SignificantDigits.IsSignificantDigits.Value ? 1 : 0, round.SignificantDigits.SignificantDigitsLength.Value, (int)round.SignificantDigits.SignificantDigitsMethod.Value,
                        round.Round.RoundLength.Value, (int)round.Round.RoundMethod.Value, true, userCode, now));
                    // One constant row and one input row are written for each correction.
                    constantDao.Insert(new CorrectionConstantValueDBEntity { CorrectionYear = year, CorrectionMonth = month, CorrectionRevision = revision, CorrectionCode = code, ConstantValue = excel.CorrectionConstantValue.ConstantValue, Enabled = true, UpdateUserCode = userCode, UpdateTimestamp = now });
                    inputDao.Insert(new CorrectionInputValueDBEntity
                    {
                        CorrectionYear = year, CorrectionMonth = month, CorrectionRevision = revision, CorrectionCode = code,
                        DefaultInputValue = excel.CorrectionInputValue.DefaultInputValue,
                        PlaceHolderValue = excel.CorrectionInputValue.PlaceHolderValue,
                        InputCheckFormula = excel.CorrectionInputValue.InputCheckFormula,
                        Enabled = true, UpdateUserCode = userCode, UpdateTimestamp = now,
                    });
                    // Declared inside the file loop, so numbering starts over for each correction.
                    // The pre-increment makes the first selection 1, and DisplayOrder reads the
                    // value already incremented, so three selections get sequence and order 1, 2
                    // and 3.
                    short sequence = 0;
                    foreach (var selection in excel.CorrectionSelectionValues)
                    {
                        selectionDao.Insert(new CorrectionSelectionValueDBEntity
                        {
                            CorrectionYear = year, CorrectionMonth = month, CorrectionRevision = revision, CorrectionCode = code,
                            SelectionSequence = ++sequence,
                            SelectionValue = selection.SelectionValue,
                            SelectionDisplayValue = selection.SelectionDisplayValue,
                            SelectionIconFileName = selection.SelectionIconFileName,
                            DisplayOrder = sequence,
                            Enabled = true, UpdateUserCode = userCode, UpdateTimestamp = now,
                        });
                    }
                    // Table cells carry their own Cell position from the sheet, so no sequence is
                    // generated for them.
                    foreach (var cell in excel.CorrectionTableSelectionValues)
                    {
                        tableDao.Insert(new CorrectionTableSelectionValueDBEntity
                        {
                            CorrectionYear = year, CorrectionMonth = month, CorrectionRevision = revision, CorrectionCode = code,
                            Cell = cell.Cell,
                            CellType = cell.CellType,
                            CellValue = cell.CellValue,
                            CellIconFileName = cell.CellIconFileName,
                            Enabled = true, UpdateUserCode = userCode, UpdateTimestamp = now,
                        });
                    }
                }
            });
        }
    }
}
