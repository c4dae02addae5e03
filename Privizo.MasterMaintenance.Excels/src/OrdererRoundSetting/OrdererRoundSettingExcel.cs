/*
 * Loads a two-sheet workbook into a list of pairs, each linking a round-setting code to an orderer
 * code. Read opens the file and checks the format. It then fills OrdererRoundSettings from the
 * first sheet and runs the base data check, throwing with the collected messages if either check
 * fails. The matrix sheet lists setting codes down column A and orderer codes across row 2, with a
 * circle wherever a setting applies to an orderer.
 */
using ClosedXML.Excel;
using Privizo.Common;
using Privizo.Elements;
using Privizo.MasterMaintenance.Excels.Bases;
using Privizo.MasterMaintenance.Excels.OrdererRoundSetting.Entities;
using Privizo.MasterMaintenance.ExcelVersions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.MasterMaintenance.Excels.OrdererRoundSetting
{
    public sealed class OrdererRoundSettingExcel : CorrectionBaseExcel
    {
        #region Properties
        /// <summary>
        /// Assigned only inside Read, once the format check has passed; before that it stays null.
        /// </summary>
        public IEnumerable<OrdererRoundSettingEntity> OrdererRoundSettings { get; private set; }
        #endregion

        #region Constractor
        public OrdererRoundSettingExcel(FilePathElement excelFilePath, OrdererRoundSettingExcelVersion excelVersion) :
            base(excelFilePath, excelVersion)
        {

        }
        #endregion

        #region Public Method
        public void Read()
        {
            using (XLWorkbook workbook = new XLWorkbook(ExcelFilePath.Value))
            {
                if (!IsValidFormat(workbook))
                {
                    throw new Exception(GetFormatErrorString());
                }

                ReadOrdererRoundSettingSheet(workbook);

                // Unlike the format check, the data check runs after the sheet is read, so a throw
                // here still leaves OrdererRoundSettings assigned.
                if (!IsValidData())
                {
                    throw new Exception(GetDataErrorString());
                }
            }
        }
        #endregion

        #region Private Method
        private bool IsValidFormat(XLWorkbook workbook)
        {
            // A wrong sheet count returns before any Worksheet(1) or Worksheet(2) lookup runs.
            if (!IsValidSheetCount(workbook, 2))
            {
                return false;
            }

            {
                var sheet = workbook.Worksheet(1);
                SheetNameChecker(sheet, "発注元端数設定");
                FormatChecker(sheet.Cell("A1"), "端数設定コード");
                FormatChecker(sheet.Cell("B1"), "端数設定名称");
                FormatChecker(sheet.Cell("D1"), "発注元");
            }

            {
                var sheet = workbook.Worksheet(2);
                SheetNameChecker(sheet, "バージョン");
                FormatChecker(sheet.Cell("A1"), "名称");
                FormatChecker(sheet.Cell("A2"), "バージョン");
            }

            // The checker calls' results are not used here; the outcome rests only on whether
            // FormatErrors holds any entry afterwards.
            if (FormatErrors.Any())
            {
                return false;
            }

            return true;
        }

        private void ReadOrdererRoundSettingSheet(XLWorkbook workbook)
        {
            {
                var sheet = workbook.Worksheet("発注元端数設定");
                List<OrdererRoundSettingEntity> entities = new List<OrdererRoundSettingEntity>();

                for (int row = 1; row <= sheet.LastRowUsed().RowNumber(); row++)
                {
                    // Rows 1 to 3 and columns A to C hold headers and labels, so only cells from
                    // D4 onward are tested. For example, a circle in F7 adds a pair with the
                    // setting code from A7 and the orderer code from F2.
                    if (row > 3)
                    {
                        for (int col = 1; col <= sheet.LastColumnUsed().ColumnNumber(); col++)
                        {
                            if (col > 3)
                            {
                                // Surrounding spaces are trimmed, but any other mark or an empty
                                // cell adds nothing, so a setting row without a circle yields no
                                // pair.
                                if (sheet.Cell(row, col).Value.ToString().Trim() == "○")
                                {
                                    entities.Add(new OrdererRoundSettingEntity(
                                        new RoundSettingCodeElement(sheet.Cell(row, 1).Value.ToString())
                                        , new OrdererCodeElement(sheet.Cell(2, col).Value.ToString())
                                        ));
                                }
                            }
                        }
                    }
                }

                OrdererRoundSettings = entities;
            }
        }
        #endregion
    }
}
