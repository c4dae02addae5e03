/*
 * Loads the basic unit price aggregate-category workbook into a list of category codes, each with
 * a default flag. The constructor checks a three-sheet layout and throws with the format messages
 * before reading. The reader then walks the data rows, records a message for each bad row, and
 * requires exactly one default row across the sheet. The constructor throws once with all data
 * messages if the data check fails.
 */
using ClosedXML.Excel;
using Privizo.MasterMaintenance.Excels.BasicUnitPriceToAggregate.Entities;
using Privizo.MasterMaintenance.ExcelVersions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.MasterMaintenance.Excels.BasicUnitPriceToAggregate
{
    public class BasicUnitPriceToAggregateExcel : Bases.BaseExcel
    {
        /// <summary>
        /// 基礎単価集計分類マスタ基本情報を取得する
        /// </summary>
        public IEnumerable<BasicUnitPriceToAggregateEntity> BasicUnitPricesToAggregates { get; }


        /// <summary>
        /// Takes a plain path string and wraps it in a FilePathElement for the base class.
        /// </summary>
        public BasicUnitPriceToAggregateExcel(string excelFilePath, BasicUnitPriceToAggregateExcelVersion excelVersion)
                : base(new Elements.FilePathElement(excelFilePath), excelVersion)
        {
            using (var workbook = new XLWorkbook(ExcelFilePath.Value))
            {
                if (!IsValidFormat(workbook))
                {
                    throw new Exception(GetFormatErrorString());
                }

                BasicUnitPricesToAggregates = ReadBasicUnitPricesToAggregates(workbook);

                if (!IsValidData())
                {
                    throw new Exception(GetDataErrorString());
                }
            }
        }        

        private bool IsValidFormat(XLWorkbook workbook)
        {
            // Three sheets are expected here: categories, version and Master.
            if (!IsValidSheetCount(workbook, 3))
            {
                return false;
            }

            {
                var basicInformationWorksheet = workbook.Worksheet(1);
                SheetNameChecker(basicInformationWorksheet, "基礎単価集計分類");
                FormatChecker(basicInformationWorksheet.Cell("A1"), "基礎単価集計分類コード");
                // Header row 1 fixes column A as the code and column B as the default mark.
                FormatChecker(basicInformationWorksheet.Cell("B1"), "デフォルト");
            }

            {
                var versionWorksheet = workbook.Worksheet(2);
                SheetNameChecker(versionWorksheet, "バージョン");
                FormatChecker(versionWorksheet.Cell("A1"), "名称");
                FormatChecker(versionWorksheet.Cell("A2"), "バージョン");
            }

            {
                var masterWorksheet = workbook.Worksheet(3);
                // Masterシート名チェック
                SheetNameChecker(masterWorksheet, "Master");
            }

            if (FormatErrors.Any())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 基礎単価集計分類マスタ基本情報ブックを読み込みます
        /// </summary>
        /// <param name="workbook">XLWorkbook</param>
        /// <returns>基礎単価集計分類マスタ集計分類Entityクラス</returns>
        public IEnumerable<BasicUnitPriceToAggregateEntity> ReadBasicUnitPricesToAggregates(XLWorkbook workbook)
        {
            // A row that fails a check is still added, so the list keeps one entry per sheet row
            // until the data check decides.
            var basicUnitPricesToAggregateEntityList = new List<BasicUnitPriceToAggregateEntity>();

            {
                var worksheet = workbook.Worksheet("基礎単価集計分類");
                // Starts below the header row, and LastRowUsed is re-evaluated on each pass. With
                // only the header the loop does not run, the list stays empty and the default
                // check below records an error.
                for (var rowNumber = 2; rowNumber <= worksheet.LastRowUsed().RowNumber(); rowNumber++)
                {
                    // 基礎単価集計分類コードチェック
                    var basicUnitPriceAggregateCategoryCode = worksheet.Cell(rowNumber, 1).Value.ToString();
                    if (string.IsNullOrEmpty(basicUnitPriceAggregateCategoryCode))
                    {
                        DataErrors.Add($"基礎単価集計分類コードが入力されていません：{worksheet.Name} {rowNumber}行目");
                    }

                    // 基礎単価集計分類コードに"SPECIAL"ではじまる値が設定されていない
                    if (basicUnitPriceAggregateCategoryCode.StartsWith("SPECIAL"))
                    {
                        DataErrors.Add($"分類コードはSPECIALで始まる値を設定できません：{worksheet.Name} {rowNumber}行目");
                    }

                    // デフォルトチェック
                    var defaultSetting = worksheet.Cell(rowNumber, 2).Value.ToString() == "〇" ? true : false;

                    // 基礎単価集計分類タイプEntity追加
                    basicUnitPricesToAggregateEntityList.Add(new BasicUnitPriceToAggregateEntity(basicUnitPriceAggregateCategoryCode, defaultSetting));
                }

                // デフォルトがいずれかの行以外に設定されている場合はエラー
                if (basicUnitPricesToAggregateEntityList.Count(x => x.DefaultSetting) != 1)
                {
                    DataErrors.Add($"いずれか1行のデフォルトを「〇」に設定してください：{worksheet.Name}");
                }

                // The returned array is a snapshot of the list, and the property set from it in
                // the constructor is not updated by later calls to this public method.
                return basicUnitPricesToAggregateEntityList.ToArray();
            }
        }
    }
}
