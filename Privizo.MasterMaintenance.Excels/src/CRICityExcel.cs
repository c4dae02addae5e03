/*
 * Loads a two-sheet workbook into a list of city code and name pairs. The constructor opens the
 * file at the base class's ExcelFilePath and checks the layout with IsValidFormat. If the layout
 * fails, it throws with GetFormatErrorString before any row is read. Otherwise ReadCitySheet
 * copies the data rows into Cities. After the workbook is disposed, IsValidData runs, and a
 * failure throws with GetDataErrorString.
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
    public class CRICityExcel : BaseExcel
    {
        #region メンバ構造体
        public struct CityStruct
        {
            public string CityCode;
            public string CityName;
        }
        #endregion
        #region プロパティ
        public List<CityStruct> Cities { get; private set; }
        #endregion
        public CRICityExcel(string filePath, CRICityExcelVersion excelVersion) : base(new FilePathElement(filePath), excelVersion)
        {
            //宣言
            Cities = new List<CityStruct>();
            // Cities must already exist here because ReadCitySheet only appends to it. The
            // workbook is disposed at the end of this block, so all cell reading has to happen
            // inside it.
            using (var workbook = new XLWorkbook(ExcelFilePath.Value))
            {
                if (IsValidFormat(workbook) == false)
                {
                    throw new Exception(GetFormatErrorString());
                }
                ReadCitySheet(workbook);
            }
            if (IsValidData() == false)
            {
                throw new Exception(GetDataErrorString());
            }
        }
        /// <summary>
        /// Returns false at once if the sheet count check fails, so the per-cell checks never touch
        /// a missing sheet. Otherwise all name and header checks run, and the result is false only
        /// if FormatErrors holds any entry afterwards.
        /// </summary>
        private bool IsValidFormat(XLWorkbook workbook)
        {
            if (IsValidSheetCount(workbook,2) == false)
            {
                return false;
            }
            {
                var worksheet = workbook.Worksheet(1);
                //シート名の確認
                SheetNameChecker(worksheet, "都市");
                //フォーマットの確認
                FormatChecker(worksheet.Cell("A1"), "都市コード");
                FormatChecker(worksheet.Cell("B1"), "都市名称");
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
        private void ReadCitySheet(XLWorkbook workbook)
        {
            {
                var worksheet = workbook.Worksheet("都市");
                for (int r = 1; r <= worksheet.LastRowUsed().RowNumber(); r++)
                {
                    // Row 1 is the header checked in IsValidFormat. Every later row up to the last
                    // used one is added, even one whose code and name cells are both empty.
                    if (r > 1)
                    {
                        Cities.Add(new CityStruct
                        {
                            CityCode = worksheet.Cell(r, 1).Value.ToString(),
                            CityName = worksheet.Cell(r, 2).Value.ToString()
                        }
                        );
                    }
                }
            }
        }
    }
}
