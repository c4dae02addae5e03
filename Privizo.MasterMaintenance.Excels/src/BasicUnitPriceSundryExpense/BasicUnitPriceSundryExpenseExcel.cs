/*
 * Loads a sundry-expense basic unit price workbook into a basic-information entity and an optional
 * rate entity. The constructor checks the four-sheet layout and throws with the format messages.
 * It then reads the basic information sheet and the rate sheet, and throws once with all collected
 * data messages if the data check fails. The rate reader reads BasicInformation to decide whether
 * a rate is allowed and whether to keep it, so the basic information result must be assigned
 * first.
 */
using ClosedXML.Excel;
using Privizo.Elements;
using Privizo.MasterMaintenance.Excels.BasicUnitPriceSundryExpense.Entities;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.Types;
using System;
using System.Linq;

namespace Privizo.MasterMaintenance.Excels.BasicUnitPriceSundryExpense
{
    public sealed class BasicUnitPriceSundryExpenseExcel : Bases.BaseExcel, Bases.IIndividualBasicUnitPriceExcel
    {
        /// <summary>
        /// 基本情報を取得します
        /// </summary>
        public BasicInformationEntity BasicInformation { get; private set; }

        /// <summary>
        /// 率を取得します
        /// </summary>
        public SundryExpenseRateEntity SundryExpenseRate { get; private set; }

        public string DisplayCode => BasicInformation.BasicUnitPriceDisplayCode.Value;

        public string Code => BasicInformation.BasicUnitPriceCode.Value;


        public BasicUnitPriceSundryExpenseExcel(FilePathElement excelFilePath, BasicUnitPriceSundryExpenseExcelVersion excelVersion)
                : base(excelFilePath, excelVersion)
        {
            using (var workbook = new XLWorkbook(ExcelFilePath.Value))
            {
                if (!IsValidFormat(workbook))
                {
                    throw new Exception(GetFormatErrorString());
                }

                BasicInformation = ReadBasicInformationSheet(workbook);
                // Must follow the assignment above, because ReadRateSheet reads
                // BasicInformation.BasicUnitPriceType.
                SundryExpenseRate = ReadRateSheet(workbook);

                if (!IsValidData())
                {
                    throw new Exception(GetDataErrorString());
                }
            }
        }        

        /// <summary>
        /// Sheet 2 must be named 率 and carry the label 率 in A1; ReadRateSheet reads the value
        /// beside it in B1.
        /// </summary>
        private bool IsValidFormat(XLWorkbook workbook)
        {
            if (!IsValidSheetCount(workbook, 4))
            {
                return false;
            }

            {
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
                var basicInformationWorksheet = workbook.Worksheet(2);
                SheetNameChecker(basicInformationWorksheet, "率");
                FormatChecker(basicInformationWorksheet.Cell("A1"), "率");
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
        /// 諸雑費ブックの「基本情報」シートを読み込みます
        /// </summary>
        /// <param name="workbook">XLWorkbook</param>
        /// <returns>基本情報のEntityクラス</returns>
        private BasicInformationEntity ReadBasicInformationSheet(XLWorkbook workbook)
        {
            {
                // There is no early return here: the entity is always built, even after errors, so
                // the rate reader can still use the type. Messages recorded here are judged later
                // by the constructor's data check.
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

                // 表示されている「基礎単価タイプ」を列挙型「BasicUnitPriceType」に変換する
                var basicUnitPriceType = ConvertToBasicUnitPriceType(worksheet.Cell(7, 2).Value.ToString());

                return new BasicInformationEntity(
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
        /// 諸雑費ブックの「率」シートを読み込みます
        /// </summary>
        /// <param name="workbook">XLWorkbook</param>
        /// <returns>率のEntityクラス</returns>
        private SundryExpenseRateEntity ReadRateSheet(XLWorkbook workbook)
        {
            {
                var worksheet = workbook.Worksheet("率");
                var rateCodeValue = worksheet.Cell(1, 2).Value.ToString();
                // 率に値が設定されていて「基礎単価タイプ」が「諸雑費（まるめ）」だったらエラー
                if (!string.IsNullOrEmpty(rateCodeValue) && BasicInformation.BasicUnitPriceType.Value == BasicUnitPriceType.SundryExpenseRound)
                {
                    DataErrors.Add($"諸雑費（まるめ）に率が設定されています： {worksheet.Name}");
                }

                // Blank becomes "0" before parsing. Example: blank gives 0, "5.5" gives 5.5, and
                // "abc" records an error while result becomes 0.
                rateCodeValue = rateCodeValue == "" ? "0" : rateCodeValue;
                if (!decimal.TryParse(rateCodeValue, out decimal result))
                {
                    DataErrors.Add($"率が数値ではありません：{worksheet.Name}");
                }

                // 基礎単価タイプが「諸雑費（率）」または「諸雑費（率＋まるめ）」の場合はEntityを保持する。
                if (BasicInformation.BasicUnitPriceType.Value == BasicUnitPriceType.SundryExpenseRate ||
                    BasicInformation.BasicUnitPriceType.Value == BasicUnitPriceType.SundryExpenseRateRound)
                {
                    return new SundryExpenseRateEntity(new SundryExpenseRateElement(result));
                }

                return null;
            }
        }

        /// <summary>
        /// 基礎単価の種別を表す文字列を、列挙型に変換する
        /// </summary>
        /// <param name="value">基礎単価の種別を表す、マスタで表示されている名称</param>
        /// <returns>BasicUnitPriceType</returns>
        private static BasicUnitPriceType ConvertToBasicUnitPriceType(string value)
        {
            var basicUnitPriceType = BasicUnitPriceType.None;
            switch (value)
            {
                // Exact match on the displayed names, including the full-width parentheses and
                // plus sign; any other text leaves None.
                case "諸雑費（率）":
                    basicUnitPriceType = BasicUnitPriceType.SundryExpenseRate;
                    break;
                case "諸雑費（率＋まるめ）":
                    basicUnitPriceType = BasicUnitPriceType.SundryExpenseRateRound;
                    break;
                case "諸雑費（まるめ）":
                    basicUnitPriceType = BasicUnitPriceType.SundryExpenseRound;
                    break;
            }

            return basicUnitPriceType;
        }

    }
}
