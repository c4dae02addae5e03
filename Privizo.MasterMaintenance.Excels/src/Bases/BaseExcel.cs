/*
 * Validates an Excel workbook file on construction and supplies shared checking and conversion
 * helpers for the classes that read specific workbooks. The constructor runs three checks in a
 * fixed order: the file exists, it can be opened for writing, and its 「バージョン」 sheet matches the
 * expected name and number. It throws with the collected FileErrors as soon as one check fails.
 * Derived classes then open the workbook themselves and record header mismatches in FormatErrors
 * through IsValidSheetCount, SheetNameChecker and FormatChecker. They record bad cell values in
 * DataErrors and turn each list into an exception message with GetFormatErrorString or
 * GetDataErrorString.
 */
using ClosedXML.Excel;
using Privizo.Elements.Bases;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Privizo.Elements;
using System.Text.RegularExpressions;

namespace Privizo.MasterMaintenance.Excels.Bases
{
    /// <summary>
    /// Derived constructors run after this constructor, so by the time they read the workbook, its
    /// existence, openability and version have already been confirmed.
    /// </summary>
    public abstract class BaseExcel
    {
        /// <summary>
        /// Filled only by the three file checks during construction; GetFileErrorString turns it
        /// into the constructor's exception message.
        /// </summary>
        private List<string> FileErrors { get; } = new List<string>();
        /// <summary>
        /// Shared with derived classes and accumulated rather than stopped at the first problem, so
        /// a single exception can report every header mismatch.
        /// </summary>
        protected List<string> FormatErrors { get; } = new List<string>();
        /// <summary>
        /// Filled by derived readers while they walk the rows; IsValidData and GetDataErrorString
        /// read it once reading is complete.
        /// </summary>
        protected List<string> DataErrors { get; } = new List<string>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="value"></param>
        /// <param name="excelVersion"></param>
        protected BaseExcel(FilePathElement value, BaseExcelVersion excelVersion)
        {
            // A null path throws ArgumentException and a null version throws
            // ArgumentNullException, both before any file access.
            this.ExcelFilePath = value ?? throw new ArgumentException();
            this.ExcelVersion = excelVersion ?? throw new ArgumentNullException();

            // The || short-circuits, so a missing file never reaches CanOpenFile, where
            // File.OpenWrite would otherwise create it. The workbook is parsed only once it can be
            // opened, so FileErrors holds the message of the single check that failed.
            if (!ExistsFile() || !CanOpenFile() || !ConfirmVersion())
            {
                throw new ArgumentException(GetFileErrorString());
            }
        }

        /// <summary>
        /// Excelファイルのパス
        /// </summary>
        public FilePathElement ExcelFilePath { get; }

        /// <summary>
        /// Excelファイルのバージョン
        /// </summary>
        public BaseExcelVersion ExcelVersion { get; }

        /// <summary>
        /// ファイルのエラーを取得
        /// </summary>
        /// <returns></returns>
        private string GetFileErrorString()
        {
            // The first line names the file path and each collected error follows on its own line;
            // with an empty list only the header and a trailing newline remain.
            return  $"右記ファイルを開くときに問題が発生しました：{ExcelFilePath.Value}" +
                    Environment.NewLine +
                    String.Join(Environment.NewLine, FileErrors);
        }

        /// <summary>
        /// Excelフォーマットのエラーを取得
        /// </summary>
        /// <returns></returns>
        protected string GetFormatErrorString()
        {
            return  $"右記ファイルのフォーマット（シート数・シート名・行名・列名）が不正です：{ExcelFilePath.Value}" +
                    Environment.NewLine +
                    String.Join(Environment.NewLine, FormatErrors);
        }

        /// <summary>
        /// Excelファイルのデータエラーを取得
        /// </summary>
        /// <returns></returns>
        protected string GetDataErrorString()
        {
            return  $"右記ファイルに不正なデータが入力されています：{ExcelFilePath.Value}" +
                    Environment.NewLine +
                    String.Join(Environment.NewLine, DataErrors);
        }

        #region Excelファイルのパスチェック

        /// <summary>
        /// ファイル存在確認
        /// </summary>
        /// <returns></returns>
        private bool ExistsFile()
        {
            if (!File.Exists(ExcelFilePath.Value))
            {
                FileErrors.Add("ファイルが存在しません。");

                return false;
            }

            return true;
        }

        /// <summary>
        /// ファイルオープンチェック
        /// </summary>
        /// <returns></returns>
        private bool CanOpenFile()
        {
            try
            {
                // File.OpenWrite needs write access, so a read-only file or one held open by
                // another process fails here; the stream is disposed at once and nothing is
                // written.
                using (var stream = File.OpenWrite(ExcelFilePath.Value))
                {

                }
            }
            catch (Exception ex)
            {
                FileErrors.Add("ファイルオープンに失敗しました。" +
                    Environment.NewLine +
                    ex.Message);

                return false;
            }
            
            return true;
        }

        /// <summary>
        /// エクセルバージョンチェック
        /// </summary>
        /// <returns></returns>
        private bool ConfirmVersion()
        {
            try
            {
                var isBool = false;
                using (var workbook = new XLWorkbook(ExcelFilePath.Value))
                {
                    // The sheet is looked up by name, not position; cell B1 holds the template
                    // name and B2 the version number, and both must equal ExcelVersion.
                    if (workbook.TryGetWorksheet("バージョン", out IXLWorksheet sheet))
                    {
                        // バージョン名称チェック
                        string versionName = sheet.Cell(1, 2).Value.ToString();

                        // バージョン番号チェック
                        if (int.TryParse(sheet.Cell(2, 2).Value.ToString(), out int versionNo))
                        {
                            // Example: B1 matching the expected name but B2 holding 3 when
                            // ExcelVersion.Version is 2 records an error showing both "ver.2" and
                            // "ver.3".
                            if (versionName == ExcelVersion.Name && versionNo == ExcelVersion.Version)
                            {
                                isBool = true;
                            }
                            else
                            {
                                string error =  "テンプレートが正しくありません。" +
                                                Environment.NewLine +
                                                $"必要なテンプレート：{ExcelVersion.Name} ver.{ExcelVersion.Version}" +
                                                Environment.NewLine +
                                                $"実際のテンプレート：{versionName} ver.{versionNo}";

                                FileErrors.Add(error);
                            }
                        }
                        else
                        {
                            // Reached when B2 is blank or not an integer, e.g. "v2".
                            FileErrors.Add("バージョンが取得できません。");
                        }
                    }
                    else
                    {
                        FileErrors.Add("バージョンシートがありません。");
                    }
                    // Returned inside the using block, so the workbook is disposed whether or not
                    // the check passed.
                    return isBool;
                }
            }
            catch (Exception ex)
            {
                // Any exception while opening or reading the workbook is recorded here instead of
                // propagating, so the constructor reports it through the same file error message.
                FileErrors.Add("バージョンチェックに失敗しました。" +
                                Environment.NewLine +
                                ex.Message);

                return false;
            }
        }
        
        #endregion

        #region 共通チェックのラッパー

        /// <summary>
        /// シート数のチェック
        /// </summary>
        protected bool IsValidSheetCount(IXLWorkbook book, int sheetExpected)
        {
            // Compares the exact total, so an extra sheet fails as well as a missing one.
            if (book.Worksheets.Count != sheetExpected)
            {
                FormatErrors.Add($"シートの数は{sheetExpected}です。");

                return false;
            }

            return true;
        }

        /// <summary>
        /// シート名のチェック
        /// </summary>
        protected void SheetNameChecker(IXLWorksheet sheet, string correct)
        {
            // Exact, case-sensitive comparison; it only records an error, so callers inspect
            // FormatErrors afterwards.
            if (sheet.Name != correct)
            {
                FormatErrors.Add($"シート「{sheet.Name}」の正しい名前は「{correct}」です。");
            }
        }

        /// <summary>
        /// Passes when the cell text contains the expected label, so extra text around it is
        /// allowed. Before comparing, CRLF and lone CR in the cell are treated as LF: "単価\r\nコード"
        /// becomes "単価\nコード" and matches an expected "単価\nコード".
        /// </summary>
        protected void FormatChecker(IXLCell cell, string correct, params int[] offset)
        {
            if (offset.Length == 2)
            {
                // Only when offset has exactly two values is the checked cell shifted, by rows
                // then columns: Cell("A1") with offset 1, 2 checks C2. Any other count leaves the
                // cell as given.
                cell = cell.Worksheet.Cell(cell.Address.RowNumber + offset[0], cell.Address.ColumnNumber + offset[1]);
            }

            // 改行コード「\r\n」「\r」は「\n」とみなして比較する（エクセルファイルは変更しない）
            if (!cell.Value.ToString().Replace("\r\n", "\r").Replace("\r", "\n").Contains(correct))
            {
                // The message rewrites CR and LF in the expected label as the literal text \r and
                // \n so they stay visible in one line.
                FormatErrors.Add($"シート「{cell.Worksheet.Name}」のセル{cell.Address.ColumnLetter}{cell.Address.RowNumber.ToString()}は「{correct.Replace("\r", @"\r").Replace("\n", @"\n")}」です。");
            }
        }

        /// <summary>
        /// データが問題ないか
        /// </summary>
        protected bool IsValidData()
        {
            //データエラーのリストが空でないか（falseならデータエラー）
            if (DataErrors.Any())
            {
                // Looks only at DataErrors, so derived classes must finish every read before
                // calling it.
                return false;
            }

            return true;
        }

        #endregion

        #region 各値の入力変換処理

        /// <summary>
        /// 単価データ入力種別を作成
        /// </summary>
        /// <param name="input">入力</param>
        /// <returns></returns>
        protected static string ParsePriceTableInputType(string input)
        {
            // The null-conditional plus Trim means surrounding spaces are ignored, e.g. " 計算値 "
            // gives "20", and null, empty or unrecognised text all give "00".
            switch (input?.Trim())
            {
                case "入力値":
                    return "10";
                case "計算値":
                    return "20";
                case "参照値":
                    return "30";
                default:
                    return "00";
            }
        }

        /// <summary>
        /// 基礎単価タイプに変換する
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        protected static short ParseBasicUnitPriceTypeShort(string input)
        {
            // Unlike ParsePriceTableInputType the input is not trimmed, so labels must match
            // exactly, including full-width parentheses; the cast yields the enum's underlying
            // value as a short.
            switch (input)
            {
                case "基礎単価":
                    return (short)BasicUnitPriceType.BasicUnitPrice;
                case "諸雑費（率）":
                    return (short)BasicUnitPriceType.SundryExpenseRate;
                case "諸雑費（率＋まるめ）":
                    return (short)BasicUnitPriceType.SundryExpenseRateRound;
                case "諸雑費（まるめ）":
                    return (short)BasicUnitPriceType.SundryExpenseRound;
                case "メモ行":
                    return (short)BasicUnitPriceType.Memo;
                case "事業損失防止施設費":
                    return (short)BasicUnitPriceType.BusinessLossPrevention;
                case "仮設費率詳細":
                    return (short)BasicUnitPriceType.TemporaryCost;
                case "損耗費":
                    return (short)BasicUnitPriceType.Loss;
                case "労務費":
                    return (short)BasicUnitPriceType.LaborCost;
                case "賃料（機械）":
                    return (short)BasicUnitPriceType.RentMachine;
                case "賃料（材料）":
                    return (short)BasicUnitPriceType.RentMaterial;
                case "損料":
                    return (short)BasicUnitPriceType.MachineLoss;
                case "材料費":
                    return (short)BasicUnitPriceType.Material;
                // Any unmatched text, an empty cell included, throws ArgumentException with no
                // message, which ends the caller's read at once instead of adding to DataErrors.
                default:
                    //ここが叩かれるということは基礎単価タイプを正しく入力していない
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// ハイフンを除去
        /// </summary>
        /// <param name="value">入力</param>
        /// <returns></returns>
        protected string RemoveHyphen(string value)
        {
            // Only text that is a single hyphen after trimming becomes empty, e.g. " - " gives ""
            // while " A-1 " gives "A-1"; value must not be null because Trim is called on it.
            return (value.Trim() == "-") ? "" : value.Trim();
        }

        /// <summary>
        /// 改行コードを削除
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected string RemoveLineFeedCode(string value)
        {
            // Removes every CR and LF rather than replacing them, so "A\r\nB" becomes "AB".
            return value.Replace("\r", "").Replace("\n", "");
        }
        #endregion

        #region その他の共通処理

        /// <summary>
        /// エクセル設定値の正規表現パターンのチェック
        /// </summary>
        /// <param name="pattern"></param>
        /// <returns></returns>
        public bool IsCheckRegexPattern(string pattern)
        {
            try
            {
                // A null or empty pattern counts as valid and is never compiled.
                if (!string.IsNullOrEmpty(pattern))
                {
                    // The Regex is built only to test the pattern; an invalid one such as "[a"
                    // throws and the method returns false.
                    new Regex(pattern);
                }
            }
            catch
            {
                return false;
            }

            return true;
        }
        #endregion

    }
}
