/*
 * Reads one basic-unit-price memo from a two-sheet workbook into a BasicInformationEntity and
 * exposes its codes through IIndividualBasicUnitPriceExcel. The base constructor first validates
 * the file and version. This constructor then checks the labels on the 基本情報 and バージョン sheets,
 * reads the value column of 基本情報, and throws if any format or data error was recorded. DisplayCode
 * and Code read through BasicInformation, which is set only when reading found no data errors.
 */
using ClosedXML.Excel;
using Privizo.Elements;
using Privizo.MasterMaintenance.Excels.BasicUnitPriceMemo.Entities;
using Privizo.MasterMaintenance.Excels.Bases;
using Privizo.MasterMaintenance.ExcelVersions;
using System;
using System.Linq;

namespace Privizo.MasterMaintenance.Excels.BasicUnitPriceMemo
{
    public sealed class BasicUnitPriceMemoExcel : BaseExcel, IIndividualBasicUnitPriceExcel
    {
        /// <summary>
        /// 基本情報
        /// </summary>
        public BasicInformationEntity BasicInformation { get; private set; }

        /// <summary>
        /// 基礎単価表示コード
        /// </summary>
        public string DisplayCode => BasicInformation.BasicUnitPriceDisplayCode.Value;

        /// <summary>
        /// 基礎単価コード
        /// </summary>
        public string Code => BasicInformation.BasicUnitPriceCode.Value;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="excelFilePath"></param>
        /// <param name="excelVersion"></param>
        public BasicUnitPriceMemoExcel(FilePathElement excelFilePath, BasicUnitPriceMemoExcelVersion excelVersion) : base(excelFilePath, excelVersion)
        {
            using (var workbook = new XLWorkbook(ExcelFilePath.Value))
            {
                if (!IsValidFormat(workbook))      // フォーマットチェック
                {
                    throw new Exception(GetFormatErrorString());
                }
                ReadBasicInformationSheet(workbook);
                // ReadBasicInformationSheet leaves BasicInformation unset whenever it records
                // errors, and this check throws before such an instance can be used.
                if (!IsValidData())                                 // データチェック
                {
                    throw new Exception(GetDataErrorString());
                }
            }
        }

        /// <summary>
        /// フォーマットチェック
        /// </summary>
        private bool IsValidFormat(IXLWorkbook workbook)
        {
            // シート数チェック
            if (!IsValidSheetCount(workbook, 2))
            {
                // Stops before positional lookups so Worksheet(2) is not requested when the sheet
                // count differs.
                return false;
            }

            // 基本情報シートのチェック
            {
                var sheet = workbook.Worksheet(1);
                // シート名チェック
                SheetNameChecker(sheet, "基本情報");

                // Labels sit in column A, rows 1 to 9; ReadBasicInformationSheet reads the
                // matching values from column B of the same rows.
                FormatChecker(sheet.Cell("A1"), "基礎単価コード");
                FormatChecker(sheet.Cell("A2"), "基礎単価表示コード");
                FormatChecker(sheet.Cell("A3"), "基礎単価名称");
                FormatChecker(sheet.Cell("A4"), "基礎単価名称カナ");
                FormatChecker(sheet.Cell("A5"), "基礎単価名称別名");
                FormatChecker(sheet.Cell("A6"), "基礎単価規格名称");
                FormatChecker(sheet.Cell("A7"), "単位");
                FormatChecker(sheet.Cell("A8"), "更新日");
                FormatChecker(sheet.Cell("A9"), "備考");
            }

            // バージョンシートのチェック
            {
                var sheet = workbook.Worksheet(2);
                // シート名チェック
                SheetNameChecker(sheet, "バージョン");

                FormatChecker(sheet.Cell("A1"), "名称");

                FormatChecker(sheet.Cell("A2"), "バージョン");
            }

            // フォーマットエラーのリストが空でないか（falseならフォーマットエラー）
            if (FormatErrors.Any())
            {
                return false;
            }

            return true;
        }

        #region 基本情報シートの取得

        /// <summary>
        /// ［基本情報］シートの取得
        /// </summary>
        private void ReadBasicInformationSheet(IXLWorkbook workbook)
        {
            {
                var sheet = workbook.Worksheet("基本情報");
                // The code in B1 and the name in B3 are required; the other text fields are passed
                // through later without checks.
                string basicUnitPriceCode = sheet.Cell(1, 2).Value.ToString();
                if (string.IsNullOrEmpty(basicUnitPriceCode))
                {
                    DataErrors.Add($"基礎単価コードが入力されていません：{sheet.Name}");
                }

                string basicUnitPriceName = sheet.Cell(3, 2).Value.ToString();
                if (string.IsNullOrEmpty(basicUnitPriceName))
                {
                    DataErrors.Add($"基礎単価名称が入力されていません：{sheet.Name}");
                }

                // DateTime.Now never reaches the entity: an empty cell adds an error and the
                // method returns, and otherwise TryParse overwrites it.
                DateTime updateDate = DateTime.Now;
                if (string.IsNullOrEmpty(sheet.Cell(8, 2).Value.ToString()))
                {
                    DataErrors.Add($"更新日が入力されていません：{sheet.Name}");
                }
                else if (!DateTime.TryParse(sheet.Cell(8, 2).Value.ToString(), out updateDate))
                {
                    // DateTime.TryParse uses the current culture's formats, so text that does not
                    // parse under that culture is reported as invalid.
                    DataErrors.Add($"更新日の値が不正です：{sheet.Name}");
                }

                if (DataErrors.Count() > 0)
                {
                    // All three required-field errors are gathered before this return, so the
                    // constructor reports them together; BasicInformation stays null.
                    return;
                }

                // Cells B2, B4 to B7 and B9 are wrapped as text even when empty.
                var information = new BasicInformationEntity(
                    new BasicUnitPriceCodeElement(basicUnitPriceCode),
                    new BasicUnitPriceDisplayCodeElement(sheet.Cell(2, 2).Value.ToString()),
                    new BasicUnitPriceNameElement(basicUnitPriceName),
                    new BasicUnitPriceNameKanaElement(sheet.Cell(4, 2).Value.ToString()),
                    new BasicUnitPriceNameAliasElement(sheet.Cell(5, 2).Value.ToString()),
                    new BasicUnitPriceStandardNameElement(sheet.Cell(6, 2).Value.ToString()),
                    new UnitElement(sheet.Cell(7, 2).Value.ToString()),
                    new UpdateDateElement(updateDate),
                    new BasicUnitPriceRemarksElement(sheet.Cell(9, 2).Value.ToString())
                );

                // Assigned only after the entity is fully built, so an exception from any element
                // constructor leaves the property unset.
                BasicInformation = information;
            }
        }

        #endregion
    }
}
