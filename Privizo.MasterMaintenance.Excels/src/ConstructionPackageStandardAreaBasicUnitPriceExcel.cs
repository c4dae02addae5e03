/*
 * Loads the standard-area basic unit price workbook. The constructor opens the file and checks
 * that it has exactly the three expected sheets with their headers. It then reads each row of the
 * price sheet into a code and price pair. A layout problem throws before any reading, and the base
 * data check can still throw after the workbook is closed. Both columns are kept as text, so
 * prices are not checked as numbers here.
 */
using Privizo.Elements;
using Privizo.MasterMaintenance.Excels.Bases;
using Privizo.MasterMaintenance.ExcelVersions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.MasterMaintenance.Excels
{
    /// <summary>
    /// 施工パッケージ標準地区基礎単価Excel管理クラス
    /// </summary>
    public class ConstructionPackageStandardAreaBasicUnitPriceExcel : BaseExcel
    {
        #region プロパティ
        /// <summary>
        /// Filled only by the constructor. The private setter stops callers from replacing the
        /// list, but they can still change its contents.
        /// </summary>
        public List<ConstructionPackageStandardAreaBasicUnitPriceStruct> ConstructionPackageStandardAreaBasicUnitPrices { get; private set; } = new List<ConstructionPackageStandardAreaBasicUnitPriceStruct>();
        #endregion

        #region 構造体・列挙体
        public struct ConstructionPackageStandardAreaBasicUnitPriceStruct
        {
            public string BasicUnitPriceCode;
            public string UnitPrice;
        }
        #endregion

        #region コンストラクタ
        public ConstructionPackageStandardAreaBasicUnitPriceExcel(string filePath
            , ConstructionPackageStandardAreaBasicUnitPriceExcelVersion excelVersion)
            : base(new FilePathElement(filePath), excelVersion)
        {
            // All sheet access stays inside this block because the workbook is disposed at its
            // end.
            using (var workbook = new ClosedXML.Excel.XLWorkbook(ExcelFilePath.Value))
            {
                if (!IsValidFormat(workbook))
                {
                    throw new Exception(GetFormatErrorString());
                }

                ReadStandardAreaBasicUnitPriceSheet(workbook);
            }

            if (!IsValidData())
            {
                throw new Exception(GetDataErrorString());
            }
        }
        #endregion

        #region Private
        private bool IsValidFormat(ClosedXML.Excel.XLWorkbook workbook)
        {
            //ワークシートの数が想定と違ったら、ここで返す
            if (!IsValidSheetCount(workbook, 3))
            {
                // Returning early keeps the positional lookups below from asking for sheets that a
                // smaller workbook lacks.
                return false;
            }

            // 標準地区基礎単価シート
            {
                var sheet = workbook.Worksheet(1);
                // The price sheet must come first. The reader later finds it by this same name.
                SheetNameChecker(sheet, "標準地区基礎単価");

                FormatChecker(sheet.Cell("A1"), "基礎単価コード");
                FormatChecker(sheet.Cell("B1"), "単価");
            }

            // バージョンシート
            {
                var sheet = workbook.Worksheet(2);
                SheetNameChecker(sheet, "バージョン");

                FormatChecker(sheet.Cell("A1"), "名称");
                FormatChecker(sheet.Cell("A2"), "バージョン");
            }

            // Master
            {
                var sheet = workbook.Worksheet(3);
                SheetNameChecker(sheet, "Master");
            }

            // フォーマットエラーが一件でもあったらfalseを返す
            if (FormatErrors.Any())
            {
                return false;
            }

            return true;
        }

        private void ReadStandardAreaBasicUnitPriceSheet(ClosedXML.Excel.XLWorkbook workbook)
        {
            {
                var worksheet = workbook.Worksheet("標準地区基礎単価");
                // Row 1 is the header checked above. Every row from 2 to the last used row is
                // added, so a blank row in the middle yields an entry with empty strings.
                for (var row = 1; row <= worksheet.LastRowUsed().RowNumber(); row++)
                {
                    if (row > 1)
                    {
                        var standardAreaBasicUnitPrice = new ConstructionPackageStandardAreaBasicUnitPriceStruct()
                        {
                            BasicUnitPriceCode = worksheet.Cell(row, 1).Value.ToString(),
                            UnitPrice = worksheet.Cell(row, 2).Value.ToString()
                        };

                        ConstructionPackageStandardAreaBasicUnitPrices.Add(standardAreaBasicUnitPrice);
                    }
                }
            }
        }
        #endregion
    }
}
