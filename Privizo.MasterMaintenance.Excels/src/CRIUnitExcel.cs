/*
 * Reads a two-sheet workbook of unit codes and names into Units. Construction opens the file at
 * ExcelFilePath, validates sheet count, sheet names and header cells, then reads the unit rows. It
 * throws with GetFormatErrorString when the layout is wrong, so no rows are read in that case.
 * Once the workbook is closed, IsValidData is checked, and a failure throws with
 * GetDataErrorString.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;
using Privizo.Elements;
using Privizo.MasterMaintenance.Excels.Bases;
using Privizo.MasterMaintenance.ExcelVersions;

namespace Privizo.MasterMaintenance.Excels
{
    public class CRIUnitExcel : BaseExcel
    {
        #region メンバ構造体
        public struct UnitStruct
        {
            public string UnitCode;
            public string UnitName;
        }
        #endregion
        #region プロパティ
        public List<UnitStruct> Units { get; private set; }
        #endregion
        public CRIUnitExcel(string filePath, CRIUnitExcelVersion excelVersion) : base(new FilePathElement(filePath), excelVersion)
        {
            //宣言
            Units = new List<UnitStruct>();
            // Units is created before this block because ReadUnitSheet adds to it. The workbook
            // lives only inside the block, so reading must finish before it ends.
            using (var workbook = new XLWorkbook(ExcelFilePath.Value))
            {
                if (IsValidFormat(workbook) == false)
                {
                    throw new Exception(GetFormatErrorString());
                }
                ReadUnitSheet(workbook);
            }
            if (IsValidData() == false)
            {
                throw new Exception(GetDataErrorString());
            }
        }
        /// <summary>
        /// The count check comes first so that Worksheet(1) and Worksheet(2) are only reached when
        /// enough sheets exist. After every name and header check has run, any entry in
        /// FormatErrors makes the result false.
        /// </summary>
        private bool IsValidFormat(XLWorkbook workbook)
        {
            if (IsValidSheetCount(workbook, 2) == false)
            {
                return false;
            }
            {
                var worksheet = workbook.Worksheet(1);
                //シート名の確認
                SheetNameChecker(worksheet, "単位");
                //フォーマットの確認
                FormatChecker(worksheet.Cell("A1"), "単位コード");
                FormatChecker(worksheet.Cell("B1"), "単位名称");
            }
            {
                var worksheet = workbook.Worksheet(2);
                //シート名の確認
                SheetNameChecker(worksheet, "バージョン");
                FormatChecker(worksheet.Cell("A1"), "名称");
                FormatChecker(worksheet.Cell("A2"), "バージョン");
            }
            if (FormatErrors.Any())
            {
                return false;
            }
            return true;
        }
        private void ReadUnitSheet(XLWorkbook workbook)
        {
            {
                var worksheet = workbook.Worksheet("単位");
                for (int r = 1; r <= worksheet.LastRowUsed().RowNumber(); r++)
                {
                    // Skips only the header row. All other rows through the last used row become
                    // entries in sheet order, including rows where both columns are blank.
                    if (r > 1)
                    {
                        Units.Add(new UnitStruct
                        {
                            UnitCode = worksheet.Cell(r, 1).Value.ToString(),
                            UnitName = worksheet.Cell(r, 2).Value.ToString()
                        }
                        );
                    }
                }
            }
        }
    }
}
