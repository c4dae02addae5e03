/*
 * Loads one machine operation common table from a four-sheet workbook. It reads the header values,
 * a list of formatted remark lines, and every cell of the table sheet with its address, a type
 * taken from its fill color, and its text. The constructor checks sheet count, names and headers
 * and throws on a mismatch. It then runs the three readers in turn; each writes its own property
 * and none depends on another. After the workbook is disposed, it throws if IsValidData fails.
 */
using ClosedXML.Excel;
using Privizo.Common;
using Privizo.Elements;
using Privizo.MasterMaintenance.Excels.Bases;
using Privizo.MasterMaintenance.ExcelVersions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/**
 *  ソースファイル :  MachineOperationCommonTableExcel.cs
 *  バージョン　　 :  1.0.0
 *  概要　　　　　 :  機械運転共通表ワークブッククラス
 *  作成日　　　　 :  R07/05/09
 */
namespace Privizo.MasterMaintenance.Excels
{
    public class MachineOperationCommonTableExcel : BaseExcel
    {
        public struct MachineOperationCommonTableStruct
        {
            public string CommonTableCode;
            public string CommonTableNumber;
            public string CommonTableTitle;
            public string Remarks;
        }

        /// <summary>
        /// Holds one finished remark line: "number. text", or just the text when the number cell is
        /// empty.
        /// </summary>
        public struct MachineOperationCommonTableRemarksStruct
        {
            public string Remarks;
        }

        /// <summary>
        /// Cell is the A1-style address, CellType is 1, 2 or 3 from the background fill, and
        /// CellValue is the cell text after RemoveLineFeedCode.
        /// </summary>
        public struct MachineOperationCommonTableCellStruct
        {
            public string Cell;
            public short CellType;
            public string CellValue;
        }

        public MachineOperationCommonTableStruct MachineOperationCommonTable { get; set; }

        public List<MachineOperationCommonTableRemarksStruct> MachineOperationCommonTableRemarks { get; set; } = new List<MachineOperationCommonTableRemarksStruct>();

        public List<MachineOperationCommonTableCellStruct> MachineOperationCommonTableCells { get; set; } = new List<MachineOperationCommonTableCellStruct>();

        public MachineOperationCommonTableExcel(string filePath, MachineOperationCommonTableExcelVersion excelVersion) : base(new FilePathElement(filePath), excelVersion)
        {
            using (XLWorkbook workbook = new XLWorkbook(ExcelFilePath.Value))
            {
                if (!IsValidFormat(workbook))
                {
                    throw new Exception(GetFormatErrorString());
                }

                ReadCommonTableBaseInformationSheet(workbook);
                ReadCommonTableRemarksSheet(workbook);
                ReadCommonTableSheet(workbook);
            }

            // Runs after the using block, so the workbook is already closed when the data is
            // validated.
            if (!IsValidData())
            {
                throw new Exception(GetDataErrorString());
            }
        }

        #region Format Check
        private bool IsValidFormat(XLWorkbook workbook)
        {
            // A sheet count other than four returns at once; otherwise every name and header check
            // runs and the result depends on FormatErrors.
            if (!IsValidSheetCount(workbook, 4))
            {
                return false;
            }

            {
                IXLWorksheet commonTableBaseInformationSheet = workbook.Worksheet(1);
                SheetNameChecker(commonTableBaseInformationSheet, "共通表基本情報");

                FormatChecker(commonTableBaseInformationSheet.Cell("A1"), "表コード（内部用）");
                FormatChecker(commonTableBaseInformationSheet.Cell("A2"), "表番");
                FormatChecker(commonTableBaseInformationSheet.Cell("A3"), "表題");
            }

            {
                IXLWorksheet commonTableRemarksSheet = workbook.Worksheet(2);
                SheetNameChecker(commonTableRemarksSheet, "共通表備考");

                FormatChecker(commonTableRemarksSheet.Cell("A1"), "番号");
                FormatChecker(commonTableRemarksSheet.Cell("B1"), "備考");
            }

            {
                IXLWorksheet commonTableSheet = workbook.Worksheet(3);
                SheetNameChecker(commonTableSheet, "共通表");
                //ヘッダーが別途存在しないため対象外
            }

            {
                IXLWorksheet versionSheet = workbook.Worksheet(4);
                SheetNameChecker(versionSheet, "バージョン");
                FormatChecker(versionSheet.Cell("A1"), "名称");
                FormatChecker(versionSheet.Cell("A2"), "バージョン");
            }

            if (FormatErrors.Any())
            {
                return false;
            }

            return true;
        }
        #endregion

        #region Read Sheet
        private void ReadCommonTableBaseInformationSheet(XLWorkbook workbook)
        {
            {
                // Values sit in column B of rows 1 to 3; the labels in column A are only checked
                // by the format check.
                IXLWorksheet sheet = workbook.Worksheet("共通表基本情報");
                MachineOperationCommonTableStruct machineOperationCommonTable = new MachineOperationCommonTableStruct();
                machineOperationCommonTable.CommonTableCode = sheet.Cell(1, 2).Value.ToString();
                machineOperationCommonTable.CommonTableNumber = sheet.Cell(2, 2).Value.ToString();
                machineOperationCommonTable.CommonTableTitle = sheet.Cell(3, 2).Value.ToString();

                // Assigned as a whole because the property holds a struct, and setting a field
                // through the property would change only a copy.
                MachineOperationCommonTable = machineOperationCommonTable;
            }
        }

        private void ReadCommonTableRemarksSheet(XLWorkbook workbook)
        {
            {
                IXLWorksheet sheet = workbook.Worksheet("共通表備考");
                // Row 1 is the header; a later row is kept only when its number or its remark has
                // non-whitespace text, so fully blank rows drop out.
                for (int rowNumber = 1; rowNumber <= sheet.LastRowUsed().RowNumber(); rowNumber++)
                {
                    if (rowNumber != 1)
                    {
                        if ((!sheet.Cell(rowNumber, 1).Value.ToString().Trim().Equals(string.Empty)) || (!sheet.Cell(rowNumber, 2).Value.ToString().Trim().Equals(string.Empty)))
                        {
                            StringBuilder remarksStringBuilder = new StringBuilder();

                            // This test does not trim and only decides whether to prefix the
                            // number. Example: number "1" with remark "abc" gives "1. abc", and an
                            // empty number cell with "abc" gives "abc".
                            if (string.IsNullOrEmpty(sheet.Cell(rowNumber, 1).Value.ToString()))
                            {
                                remarksStringBuilder.Append(RemoveLineFeedCode(sheet.Cell(rowNumber, 2).Value.ToString()));
                            }
                            else
                            {
                                remarksStringBuilder.Append(sheet.Cell(rowNumber, 1).Value.ToString());
                                remarksStringBuilder.Append(". ");
                                remarksStringBuilder.Append(RemoveLineFeedCode(sheet.Cell(rowNumber, 2).Value.ToString()));
                            }

                            MachineOperationCommonTableRemarksStruct machineOperationCommonTableRemarks;
                            machineOperationCommonTableRemarks.Remarks = remarksStringBuilder.ToString();

                            MachineOperationCommonTableRemarks.Add(machineOperationCommonTableRemarks);
                        }

                    }
                }
            }
        }

        private void ReadCommonTableSheet(XLWorkbook workbook)
        {
            {
                IXLWorksheet sheet = workbook.Worksheet("共通表");
                // Walks the full rectangle from A1 to the last used row and column in row-major
                // order, so empty cells inside it also become entries; this sheet has no header
                // row to skip.
                for (int rowNumber = 1; rowNumber <= sheet.LastRowUsed().RowNumber(); rowNumber++)
                {
                    for (int columnNumber = 1; columnNumber <= sheet.LastColumnUsed().ColumnNumber(); columnNumber++)
                    {
                        MachineOperationCommonTableCellStruct machineOperationCommonTableCell = new MachineOperationCommonTableCellStruct();

                        IXLCell cell = sheet.Cell(rowNumber, columnNumber);

                        machineOperationCommonTableCell.Cell = cell.Address.ToString();
                        // Type 1 needs a theme fill of Accent6 and type 2 one of Accent1, each
                        // with exactly this ThemeTint. The tint is compared as an exact double, so
                        // any other tint, a direct color or no fill gives type 3.
                        if (cell.Style.Fill.BackgroundColor.ColorType == XLColorType.Theme && cell.Style.Fill.BackgroundColor.ThemeColor == XLThemeColor.Accent6 && cell.Style.Fill.BackgroundColor.ThemeTint == -0.249977111117893)
                        {
                            machineOperationCommonTableCell.CellType = 1;
                        }
                        else if (cell.Style.Fill.BackgroundColor.ColorType == XLColorType.Theme && cell.Style.Fill.BackgroundColor.ThemeColor == XLThemeColor.Accent1 && cell.Style.Fill.BackgroundColor.ThemeTint == -0.249977111117893)
                        {
                            machineOperationCommonTableCell.CellType = 2;
                        }
                        else
                        {
                            machineOperationCommonTableCell.CellType = 3;
                        }
                        
                        // Cell text gets the same RemoveLineFeedCode cleanup that the remark text
                        // gets.
                        machineOperationCommonTableCell.CellValue = RemoveLineFeedCode(cell.Value.ToString());

                        MachineOperationCommonTableCells.Add(machineOperationCommonTableCell);

                    }
                }
            }
        }
        #endregion

    }
}
