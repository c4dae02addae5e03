/*
 * Reads machine loss categories from a two-sheet workbook into a list of code and name pairs,
 * taken as text from columns A and B of each data row of the first sheet. The constructor runs the
 * format check first and throws with the format errors on a mismatch. It then reads the rows,
 * closes the workbook, and throws if IsValidData fails.
 */
using ClosedXML.Excel;
using Privizo.Common;
using Privizo.Elements;
using Privizo.MasterMaintenance.Excels.Bases;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;

/**
 *  ソースファイル :  MachineLossCategoryExcel.cs
 *  バージョン　　 :  1.0.0
 *  概要　　　　　 :  機械損料分類ワークブッククラス
 *  作成日　　　　 :  R07/05/01
 */
namespace Privizo.MasterMaintenance.Excels
{
    /// <summary>
    /// 機械損料分類ExcelBook
    /// </summary>
    public class MachineLossCategoryExcel : BaseExcel
    {
        public struct MachineLossCategoryStruct {
            public string MachineLossCategoryCode;
            public string MachineLossCategoryName;
        }

        /// <summary>
        /// 機械損料分類
        /// </summary>
        public List<MachineLossCategoryStruct> MachineLossCategories { get; private set; }

        public MachineLossCategoryExcel(string filePath, MachineLossCategoryExcelVersion excelVersion) : base(new FilePathElement(filePath), excelVersion)
        {
            MachineLossCategories = new List<MachineLossCategoryStruct>();

            using (XLWorkbook workbook = new XLWorkbook(ExcelFilePath.Value))
            {
                if (!IsValidFormat(workbook))
                {
                    throw new Exception(GetFormatErrorString());
                }

                ReadMachineLossCategorySheet(workbook);
            }

            if (!IsValidData())
            {
                throw new Exception(GetDataErrorString());
            }
        }



        #region Format Check
        private bool IsValidFormat(XLWorkbook workbook)
        {
            // Expects exactly two sheets, the category sheet and the version sheet, with no
            // "Master" sheet as the other workbooks here require; a wrong count returns before any
            // other check.
            if (!IsValidSheetCount(workbook, 2))
            {
                return false;
            }

            {
                IXLWorksheet machineLossCategorySheet = workbook.Worksheet(1);
                SheetNameChecker(machineLossCategorySheet, "機械損料分類");

                FormatChecker(machineLossCategorySheet.Cell("A1"), "機械損料分類コード");
                FormatChecker(machineLossCategorySheet.Cell("B1"), "機械損料分類名称");
            }

            {
                IXLWorksheet versionSheet = workbook.Worksheet(2);
                SheetNameChecker(versionSheet, "バージョン");
                FormatChecker(versionSheet.Cell("A1"), "名称");
                FormatChecker(versionSheet.Cell("A2"), "バージョン");
            }

            // Every sheet name and header check above runs before this decision, which rests only
            // on whether FormatErrors holds anything.
            if (FormatErrors.Any())
            {
                return false;
            }

            return true;
        }
        #endregion

        #region Read Sheet
        private void ReadMachineLossCategorySheet(XLWorkbook workbook)
        {
            {
                // Fetched by name, while the format check reached the same sheet by index 1 and
                // compared its name.
                IXLWorksheet sheet = workbook.Worksheet("機械損料分類");
                for (int rowNumber = 1; rowNumber <= sheet.LastRowUsed().RowNumber(); rowNumber++)
                {
                    // Row 1 is the header; every later row up to the last used one becomes an
                    // entry, blank ones included.
                    if (rowNumber > 1)
                    {
                        MachineLossCategoryStruct machineLossCategory;
                        machineLossCategory.MachineLossCategoryCode = sheet.Cell(rowNumber, 1).Value.ToString();
                        machineLossCategory.MachineLossCategoryName = sheet.Cell(rowNumber, 2).Value.ToString();

                        MachineLossCategories.Add(machineLossCategory);
                    }
                }
            }
        }

        #endregion

    }
}
