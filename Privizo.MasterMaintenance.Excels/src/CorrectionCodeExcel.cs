/*
 * Loads the correction-code workbook. After checking its four-sheet layout and header labels, the
 * constructor reads each master row into a CorrectionCodeStruct. It reads each target row into a
 * pair of a code and a basic unit price type. Both readers validate as they go, adding messages to
 * DataErrors instead of stopping. One exception is raised after both sheets are read, while the
 * workbook is still open. On both sheets a code must start with "CR" and must not be one of the
 * reserved codes CR801 to CR804 or CR911 to CR913.
 */
using Privizo.Elements;
using Privizo.MasterMaintenance.Excels.Bases;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.MasterMaintenance.Excels
{
    /// <summary>
    /// 補正コードExcel管理クラス
    /// </summary>
    public class CorrectionCodeExcel : BaseExcel
    {
        #region プロパティ
        /// <summary>
        /// One entry per master row from row 2 on, added even when that row produced data errors.
        /// </summary>
        public List<CorrectionCodeStruct> CorrectionCodes { get; } = new List<CorrectionCodeStruct>();

        public List<CorrectionTargetBasicUnitPriceType> CorrectionTargetBasicUnitPriceTypes { get; } = new List<CorrectionTargetBasicUnitPriceType>();
        #endregion

        #region 構造体・列挙体
        public struct CorrectionCodeStruct
        {
            public string CorrectionCode;

            public string CorrectionName;

            public string CorrectionIconFileName;

            public string CorrectionType;  // 数値

            public short CorrectionTarget;

            public string Remarks;


            /// <summary>
            /// True only when column F holds exactly 〇; any other text, including blank, gives
            /// false.
            /// </summary>
            public bool CanNotPDFMatching;

            public string CorrectionNameRegex;

            /// <summary>
            /// Zero when column H is blank or is not an integer.
            /// </summary>
            public int PriorityOrder;
        }

        /// <summary>
        /// Backed by short so a value fits CorrectionTarget with a plain cast, e.g. UnitPrice
        /// becomes 0.
        /// </summary>
        public enum EnumTargetType : short
        {
            UnitPrice = 0,
            Quantity,
            Amount,
            NotSupported
        }

        /// <summary>
        /// One row of the 補正対象 sheet. Its code is not checked for duplicates or against the master
        /// sheet.
        /// </summary>
        public struct CorrectionTargetBasicUnitPriceType
        {
            public string CorrectionCode;

            public short TargetBasicUnitPriceType;

        }

        #endregion

        #region コンストラクタ
        public CorrectionCodeExcel(string filePath, CorrectionCodeExcelVersion excelVersion)
            : base(new FilePathElement(filePath), excelVersion)
        {
            using (var workbook = new ClosedXML.Excel.XLWorkbook(ExcelFilePath.Value))
            {
                if (!IsValidFormat(workbook))
                {
                    throw new Exception(GetFormatErrorString());
                }

                ReadCorrectionCodeSheet(workbook);
                ReadCorrectionTargetBasicUnitPriceTypeSheet(workbook);

                // Checked inside the using block and after both readers, so problems from both
                // sheets are handled together.
                if (!IsValidData())
                {
                    throw new Exception(GetDataErrorString());
                }
            }
        }
        #endregion

        #region Private
        private bool IsValidFormat(ClosedXML.Excel.XLWorkbook workbook)
        {
            //ワークシートの数が想定と違ったら、ここで返す
            if (!IsValidSheetCount(workbook, 4))
            {
                // Returning here keeps the positional Worksheet lookups below from asking for
                // sheets that a smaller workbook does not have.
                return false;
            }

            // マスタシート
            {
                var sheet = workbook.Worksheet(1);
                SheetNameChecker(sheet, "補正コードマスタ");

                FormatChecker(sheet.Cell("A1"), "補正コード");
                FormatChecker(sheet.Cell("B1"), "補正名称");
                FormatChecker(sheet.Cell("C1"), "補正アイコンファイル名称");
                FormatChecker(sheet.Cell("D1"), "補正タイプ");
                FormatChecker(sheet.Cell("E1"), "備考");
                FormatChecker(sheet.Cell("F1"), "PDFマッチング不可");
                FormatChecker(sheet.Cell("G1"), "補正名称正規表現");
                FormatChecker(sheet.Cell("H1"), "補正優先順位");
            }

            // 補正対象シート
            {
                var sheet = workbook.Worksheet(2);
                SheetNameChecker(sheet, "補正対象");

                FormatChecker(sheet.Cell("A1"), "補正コード");
                FormatChecker(sheet.Cell("B1"), "補正対象基礎単価タイプ");
            }


            // バージョンシート
            {
                var sheet = workbook.Worksheet(3);
                SheetNameChecker(sheet, "バージョン");

                FormatChecker(sheet.Cell("A1"), "名称");
                FormatChecker(sheet.Cell("A2"), "バージョン");
            }

            // Master
            {
                var sheet = workbook.Worksheet(4);
                SheetNameChecker(sheet, "Master");
            }

            // フォーマットエラーが一件でもあったらfalseを返す
            if (FormatErrors.Any())
            {
                return false;
            }

            return true;
        }

        private void ReadCorrectionCodeSheet(ClosedXML.Excel.XLWorkbook workbook)
        {
            {
                var worksheet = workbook.Worksheet("補正コードマスタ");
                // Starts at row 2 to skip the header. A blank row inside the used range fails the
                // CR check, because an empty code does not start with "CR".
                for (var row = 2; row <= worksheet.LastRowUsed().RowNumber(); row++)
                {
                    var correctionCode = worksheet.Cell(row, 1).Value.ToString().Trim();
                    // The comparison is case-sensitive, so "cr100" is reported.
                    if(!correctionCode.StartsWith("CR"))
                    {
                        DataErrors.Add(string.Format("補正コードの先頭はCRとしてください。 [補正コードマスタ]シート, {0}行目, 入力値：{1}"
                            , row, correctionCode));
                    }

                    // Matches exactly after trimming, so "CR801 " is rejected while "CR8010" is
                    // accepted.
                    if (correctionCode switch
                    {
                        // システム用補正コードは登録不可
                        "CR911" or "CR801" => true,
                        "CR912" or "CR802" => true,
                        "CR913" or "CR803" => true,
                        "CR804" => true,
                        _ => false,
                    })
                    {
                        DataErrors.Add(string.Format("システムで予約されているコードが使われています。 [補正コードマスタ]シート, {0}行目, 入力値：{1}"
                            , row, correctionCode));
                    }

                    var correctionName = worksheet.Cell(row, 2).Value.ToString().Trim();
                    if (string.IsNullOrEmpty(correctionName))
                    {
                        DataErrors.Add(string.Format("補正名称を入力してください。 [補正コードマスタ]シート, {0}行目"
                            , row));
                    }

                    var correctionIconFileName = worksheet.Cell(row, 3).Value.ToString().Trim();
                    // Column D goes to ToCorrectionType untrimmed, unlike columns A to C.
                    var correctionType = worksheet.Cell(row, 4).Value.ToString().ToCorrectionType();

                    // Not read from the sheet; every row gets UnitPrice, stored as 0.
                    var correctionTarget = CorrectionCodeExcel.EnumTargetType.UnitPrice;

                    var remarks = worksheet.Cell(row, 5).Value.ToString();

                    var canNotPDFMatching = worksheet.Cell(row, 6).Value.ToString() == "〇" ? true : false;

                    var correctionNameRegex = worksheet.Cell(row, 7).Value.ToString();
                    // An invalid pattern is reported, but the row is still stored with that
                    // pattern text.
                    if(!IsCheckRegexPattern(correctionNameRegex))
                    {
                        DataErrors.Add("補正名称正規表現エラー：" + correctionNameRegex + " 補正コードマスタ");
                    }

                    var priorityOrderString = worksheet.Cell(row, 8).Value.ToString();
                    var priorityOrder = 0;
                    // A blank cell means 0 with no error. A non-integer such as "1.5" is reported,
                    // and TryParse leaves priorityOrder at 0.
                    if (!string.IsNullOrEmpty(priorityOrderString)
                        && !int.TryParse(priorityOrderString, out priorityOrder))
                    {
                        DataErrors.Add(string.Format("補正優先順位は整数で入力してください。 [補正コードマスタ]シート, {0}行目, 入力値：{1}"
                            , row, priorityOrderString));
                    }

                    // CorrectionType is stored as the parsed type's integer value written as text;
                    // e.g. a type whose value is 1 becomes "1".
                    var correctionCodeStruct = new CorrectionCodeStruct
                    {
                        CorrectionCode = correctionCode,
                        CorrectionName = correctionName,
                        CorrectionIconFileName = correctionIconFileName,
                        CorrectionType = ((int)correctionType).ToString(),
                        CorrectionTarget = (short)correctionTarget,
                        Remarks = remarks,
                        CanNotPDFMatching = canNotPDFMatching,
                        CorrectionNameRegex = correctionNameRegex,
                        PriorityOrder = priorityOrder
                    };

                    CorrectionCodes.Add(correctionCodeStruct);
                }
            }
        }

        private void ReadCorrectionTargetBasicUnitPriceTypeSheet(ClosedXML.Excel.XLWorkbook workbook)
        {
            {
                var worksheet = workbook.Worksheet("補正対象");
                for (var row = 2; row <= worksheet.LastRowUsed().RowNumber(); row++)
                {
                    // The same prefix and reserved-code rules as the master sheet apply to each
                    // target row.
                    var correctionCode = worksheet.Cell(row, 1).Value.ToString().Trim();
                    if (!correctionCode.StartsWith("CR"))
                    {
                        DataErrors.Add(string.Format("補正コードの先頭はCRとしてください。 [補正コードマスタ]シート, {0}行目, 入力値：{1}"
                            , row, correctionCode));
                    }

                    if (correctionCode switch
                    {
                        // システム用補正コードは登録不可
                        "CR911" or "CR801" => true,
                        "CR912" or "CR802" => true,
                        "CR913" or "CR803" => true,
                        "CR804" => true,
                        _ => false,
                    })
                    {
                        DataErrors.Add(string.Format("システムで予約されているコードが使われています。 [補正コードマスタ]シート, {0}行目, 入力値：{1}"
                            , row, correctionCode));
                    }
                    var targetCode = worksheet.Cell(row, 2).Value.ToString();
                    // A missing target type is reported only when the code is present. A fully
                    // blank row triggers the CR error instead.
                    if(string.IsNullOrEmpty(targetCode) && !string.IsNullOrEmpty(correctionCode))
                    {
                        DataErrors.Add(string.Format("補正対象基礎単価タイプを指定してください。 [補正コードマスタ]シート, {0}行目, 入力値：{1}"
                            , row, correctionCode));
                    }

                    // The text goes to the base-class helper even when it is empty or was reported
                    // above, and the row is added regardless.
                    short targetBasicUnitPriceType = BaseExcel.ParseBasicUnitPriceTypeShort(targetCode);

                    var correctionTargetBasicUnitPriceType = new CorrectionTargetBasicUnitPriceType()
                    {
                        CorrectionCode = correctionCode,
                        TargetBasicUnitPriceType = targetBasicUnitPriceType
                    };

                    CorrectionTargetBasicUnitPriceTypes.Add(correctionTargetBasicUnitPriceType);
                }
            }
        }

        #endregion
    }
}
