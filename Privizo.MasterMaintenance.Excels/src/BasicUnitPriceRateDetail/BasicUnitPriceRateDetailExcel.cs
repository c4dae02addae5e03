/*
 * Loads a rate-detail basic unit price workbook with ClosedXML into one basic-information entity
 * and a list of rate-detail rows. The constructor opens the file and checks the four-sheet layout,
 * throwing with the collected format messages before any value is read. Next it reads the basic
 * information sheet and then the rate detail sheet. Neither reader throws; each appends messages
 * to the shared DataErrors list, and the constructor throws once with all of them if the data
 * check fails. DisplayCode and Code read through BasicInformation.
 */
using ClosedXML.Excel;
using Privizo.Elements;
using Privizo.MasterMaintenance.Excels.BasicUnitPriceRateDetail.Entities;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.MasterMaintenance.Excels.BasicUnitPriceRateDetail
{
    public sealed class BasicUnitPriceRateDetailExcel : Bases.BaseExcel, Bases.IIndividualBasicUnitPriceExcel
    {
        /// <summary>
        /// 基本情報を取得します
        /// </summary>
        public BasicInformationEntity BasicInformation { get; private set; }

        /// <summary>
        /// 率詳細情報を取得します
        /// </summary>
        public List<RateDetailEntity> RateDetails { get; private set; } = new List<RateDetailEntity>();

        /// <summary>
        /// Throws if BasicInformation is null, which is the case when the basic information sheet
        /// recorded errors.
        /// </summary>
        public string DisplayCode => BasicInformation.BasicUnitPriceDisplayCode.Value;

        public string Code => BasicInformation.BasicUnitPriceCode.Value;


        public BasicUnitPriceRateDetailExcel(FilePathElement excelFilePath, BasicUnitPriceRateDetailExcelVersion excelVersion)
                : base(excelFilePath, excelVersion)
        {
            // The workbook is disposed when this block ends, so all reading happens inside it; the
            // readers pass cell text, not cells, into the entities.
            using (var workbook = new XLWorkbook(ExcelFilePath.Value))
            {
                if (!IsValidFormat(workbook))
                {
                    throw new Exception(GetFormatErrorString());
                }

                // The rate detail reader does not use BasicInformation, so it runs even after the
                // first sheet recorded errors, and messages from both sheets are reported
                // together.
                ReadBasicInformationSheet(workbook);
                ReadRateDetailSheet(workbook);

                // The readers only append to DataErrors; the decision to throw is made here
                // through the base class's IsValidData.
                if (!IsValidData())
                {
                    throw new Exception(GetDataErrorString());
                }
            }
        }        

        /// <summary>
        /// Sheets are checked by position here and fetched by name in the readers, and the name
        /// checks make both refer to the same sheets. The checker results are not used directly:
        /// the outcome is read from FormatErrors at the end, so every mismatch is collected before
        /// false is returned. A wrong sheet count returns at once, before any sheet is indexed.
        /// </summary>
        private bool IsValidFormat(XLWorkbook workbook)
        {
            if (!IsValidSheetCount(workbook, 4))
            {
                return false;
            }

            {
                // Labels sit in column A, rows 1 to 10, and ReadBasicInformationSheet reads each
                // value from column B of the same row.
                var basicInformationWorksheet = workbook.Worksheet(1);
                SheetNameChecker(basicInformationWorksheet, "基本情報");
                FormatChecker(basicInformationWorksheet.Cell("A1"), "基礎単価コード");
                FormatChecker(basicInformationWorksheet.Cell("A2"), "基礎単価表示コード");
                FormatChecker(basicInformationWorksheet.Cell("A3"), "基礎単価名称");
                FormatChecker(basicInformationWorksheet.Cell("A4"), "基礎単価名称カナ");
                FormatChecker(basicInformationWorksheet.Cell("A5"), "基礎単価名称別名");
                FormatChecker(basicInformationWorksheet.Cell("A6"), "基礎単価規格名称");
                FormatChecker(basicInformationWorksheet.Cell("A7"), "基礎単価タイプ");
                FormatChecker(basicInformationWorksheet.Cell("A8"), "単位");
                FormatChecker(basicInformationWorksheet.Cell("A9"), "更新日");
                FormatChecker(basicInformationWorksheet.Cell("A10"), "備考");
            }

            {
                // Header row 1, columns A to E, fixes the column order the row reader relies on:
                // name, minimum, maximum, rate name, formula.
                var rateDetailWorksheet = workbook.Worksheet(2);
                SheetNameChecker(rateDetailWorksheet, "率詳細");
                FormatChecker(rateDetailWorksheet.Cell("A1"), "表示用名称");
                FormatChecker(rateDetailWorksheet.Cell("B1"), "最小値");
                FormatChecker(rateDetailWorksheet.Cell("C1"), "最大値");
                FormatChecker(rateDetailWorksheet.Cell("D1"), "率表示用名称");
                FormatChecker(rateDetailWorksheet.Cell("E1"), "率計算式");
            }

            {
                var versionWorksheet = workbook.Worksheet(3);
                SheetNameChecker(versionWorksheet, "バージョン");
                FormatChecker(versionWorksheet.Cell("A1"), "名称");
                FormatChecker(versionWorksheet.Cell("A2"), "バージョン");
            }

            {
                var masterWorksheet = workbook.Worksheet(4);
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
        /// 率詳細ブックの「基本情報」シートを読み込みます
        /// </summary>
        /// <param name="workbook">XLWorkbook</param>
        private void ReadBasicInformationSheet(XLWorkbook workbook)
        {
            {
                // Cell(row, column) is one-based, so Cell(1, 2) is B1, beside the A1 label. Only
                // code, name, type and update date are required; the other six values may be
                // blank.
                var worksheet = workbook.Worksheet("基本情報");
                // 基礎単価コードチェック
                var basicUnitPriceCodeValue = worksheet.Cell(1, 2).Value.ToString();
                if (string.IsNullOrEmpty(basicUnitPriceCodeValue))
                {
                    DataErrors.Add($"基礎単価コードが入力されていません：{worksheet.Name}");
                }

                // 基礎単価名称チェック
                var basicUnitPriceNameValue = worksheet.Cell(3, 2).Value.ToString();
                if (string.IsNullOrEmpty(basicUnitPriceNameValue))
                {
                    DataErrors.Add($"基礎単価名称が入力されていません：{worksheet.Name}");
                }

                // 基礎単価タイプチェック
                if (string.IsNullOrEmpty(worksheet.Cell(7, 2).Value.ToString()))
                {
                    DataErrors.Add($"基礎単価タイプが選択されていません：{worksheet.Name}");
                }

                // 更新日チェック
                var updateDateValue = DateTime.Now;
                // The current time only fills the out variable. An empty cell records an error and
                // the early return below discards the value, and a non-empty cell is overwritten
                // by TryParse, which uses the current culture.
                if (string.IsNullOrEmpty(worksheet.Cell(9, 2).Value.ToString()))
                {
                    DataErrors.Add($"更新日が入力されていません：{worksheet.Name}");
                }
                else
                {
                    if (!DateTime.TryParse(worksheet.Cell(9, 2).Value.ToString(), out updateDateValue))
                    {
                        DataErrors.Add($"更新日の値が不正です：{worksheet.Name}");
                    }
                }

                // With any message in DataErrors the entity is not built and BasicInformation
                // stays null.
                if (DataErrors.Count() > 0)
                {
                    return;
                }

                // 表示されている「基礎単価タイプ」を列挙型「BasicUnitPriceType」に変換する
                var basicUnitPriceType = ConvertToBasicUnitPriceType(worksheet.Cell(7, 2).Value.ToString());

                BasicInformation =  new BasicInformationEntity(
                    new BasicUnitPriceCodeElement(basicUnitPriceCodeValue),
                    new BasicUnitPriceDisplayCodeElement(worksheet.Cell(2, 2).Value.ToString()),
                    new BasicUnitPriceNameElement(basicUnitPriceNameValue),
                    new BasicUnitPriceNameKanaElement(worksheet.Cell(4, 2).Value.ToString()),
                    new BasicUnitPriceNameAliasElement(worksheet.Cell(5, 2).Value.ToString()),
                    new BasicUnitPriceStandardNameElement(worksheet.Cell(6, 2).Value.ToString()),
                    new BasicUnitPriceTypeElement(basicUnitPriceType),
                    new UnitElement(worksheet.Cell(8, 2).Value.ToString()),
                    new UpdateDateElement(updateDateValue),
                    new BasicUnitPriceRemarksElement(worksheet.Cell(10, 2).Value.ToString())
                    );
            }
        }

        /// <summary>
        /// 率詳細ブックの「率詳細」シートを読み込みます
        /// </summary>
        /// <param name="workbook">XLWorkbook</param>
        private void ReadRateDetailSheet(XLWorkbook workbook)
        {
            {
                // Row 1 is the header, so a last used row below 2 means no data. Example: header
                // plus rows 2 to 4 gives lastRowNumber 4 and three entities.
                var worksheet = workbook.Worksheet("率詳細");
                // ヘッダー部以外にデータが無かったら空データの設定不備エラー
                var lastRowNumber = worksheet.LastRowUsed().RowNumber();
                if (lastRowNumber < 2)
                {
                    DataErrors.Add($"データが入力されていません：{worksheet.Name}");
                    return;
                }

                // Blank rows between data rows are still visited; they record missing-value errors
                // and are added as entities.
                for (var index = 1; index <= lastRowNumber; index++)
                {
                    // ヘッダー部以下の処理
                    if (index != 1)
                    {
                        // 表示用名称チェック
                        var displayName = worksheet.Cell(index, 1).Value.ToString();
                        if (string.IsNullOrEmpty(displayName))
                        {
                            DataErrors.Add($"表示用名称が入力されていません：{worksheet.Name} {index.ToString()}行目");
                        }

                        // 率表示用名称チェック
                        var rateDisplayName = worksheet.Cell(index, 4).Value.ToString();
                        if (string.IsNullOrEmpty(rateDisplayName))
                        {
                            DataErrors.Add($"率表示用名称が入力されていません：{worksheet.Name} {index.ToString()}行目");
                        }

                        // 率計算式チェック
                        var rateFormula = worksheet.Cell(index, 5).Value.ToString();
                        if (string.IsNullOrEmpty(rateFormula))
                        {
                            DataErrors.Add($"率計算式が入力されていません：{worksheet.Name} {index.ToString()}行目");
                        }

                        // Added even when a required column was empty; minimum and maximum are
                        // passed as raw text with no numeric check.
                        var rateDetailEntity = new RateDetailEntity(
                            new DisplayNameElement(displayName),
                            new RateDetailMinimumValueElement(worksheet.Cell(index, 2).Value.ToString()),
                            new RateDetailMaximumValueElement(worksheet.Cell(index, 3).Value.ToString()),
                            new RateDisplayNameElement(rateDisplayName),
                            new RateFormulaElement(rateFormula)
                            );

                        RateDetails.Add(rateDetailEntity);
                    }
                }
            }
        }

        /// <summary>
        /// 基礎単価の種別を表す文字列を、列挙型に変換する
        /// </summary>
        /// <param name="value">基礎単価の種別を表す、マスタで表示されている名称</param>
        /// <returns>BasicUnitPriceType</returns>
        private BasicUnitPriceType ConvertToBasicUnitPriceType(string value)
        {
            // Matching is exact on the displayed type name; any other text, blank included,
            // returns None and records no error.
            var basicUnitPriceType = BasicUnitPriceType.None;
            switch (value)
            {
                case "事業損失防止施設費":
                    basicUnitPriceType = BasicUnitPriceType.BusinessLossPrevention;
                    break;
                case "仮設費率詳細":
                    basicUnitPriceType = BasicUnitPriceType.TemporaryCost;
                    break;
            }

            return basicUnitPriceType;
        }
    }
}
