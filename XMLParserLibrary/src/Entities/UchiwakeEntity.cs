/*
 * Holds one breakdown line of the price table: where it was read, its line information and nesting
 * level, an expense target area index, and the correction and management-category information
 * attached at the header. It also holds the name and standard, the survey unit price and quantity,
 * the total price, the contract unit, quantity, unit price and price, the summary, and the
 * expense-burden entries. All values arrive through the Json.NET constructor, which assigns them
 * unchanged. No amount is computed from another, so Price is not checked against Quantity times
 * UnitPrice.
 */
using System.Collections.Generic;
using XMLParserLibrary.Elements;
using Newtonsoft.Json;

namespace XMLParserLibrary.Entities
{
    /// <summary>
    /// 内訳Entity
    /// </summary>
    public class UchiwakeEntity
    {
        /// <summary>
        /// Json.NET fills these parameters by matching JSON property names, ignoring case, so a
        /// renamed parameter stops receiving its saved value. The string defaults on PDFSourcePath,
        /// Name, Standard, QuantityUnit and Summary are always overwritten, so null arguments give
        /// null properties.
        /// </summary>
        [JsonConstructor]
        public UchiwakeEntity(
            string pdfSourcePath
            , int page
            , int totalLineNumber
            , int pageLineNumber
            , LineInformationEntity lineInformation
            , int level
            , int keihitaisyouryouiki
            , AttachConfirmHoseiInformation attachConfirmHoseiInformation
            , IEnumerable<AttachKanrikuInformationEntity> attachKanrikuInformations
            , string name
            , string standard
            , double? surveyUnitPrice
            , double? surveyQuantity
            , ApproximateDoubleElemnt totalPrice
            , string quantityUnit
            , ApproximateDoubleElemnt quantity
            , ApproximateDoubleElemnt unitPrice
            , ApproximateDoubleElemnt price
            , string summary
            , IEnumerable<string> expenseAreaInformations
            )
        {
            PDFSourcePath = pdfSourcePath;
            Page = page;
            TotalLineNumber = totalLineNumber;
            PageLineNumber = pageLineNumber;
            LineInformation = lineInformation;
            // Level is the nesting depth of the line. Keihitaisyouryouiki is always assigned from
            // the argument, so its -1 property default never survives construction.
            Level = level;
            Keihitaisyouryouiki = keihitaisyouryouiki;
            // These two are getter-only auto properties, so unlike the rest they cannot be changed
            // after construction, even by code inside this class.
            AttachConfirmHoseiInformation = attachConfirmHoseiInformation;
            AttachKanrikuInformations = attachKanrikuInformations;
            Name = name;
            Standard = standard;
            // Survey price and quantity are nullable doubles, while the contract quantity, unit
            // price and price are ApproximateDoubleElemnt. The surveyed and contracted figures for
            // one line therefore travel together.
            SurveyUnitPrice = surveyUnitPrice;
            SurveyQuantity = surveyQuantity;
            TotalPrice = totalPrice;
            QuantityUnit = quantityUnit;
            Quantity = quantity;
            UnitPrice = unitPrice;
            Price = price;
            Summary = summary;
            // The expense-burden sequence is stored by reference as given, without copying or a
            // null check.
            ExpenseAreaInformations = expenseAreaInformations;
        }

        /// <summary>
        /// PDFファイルのパス
        /// </summary>
        public string PDFSourcePath { get; private set; } = string.Empty;
        /// <summary>
        /// ページ番号
        /// </summary>
        public int Page { get; private set; }
        /// <summary>
        /// 総合行番号
        /// </summary>
        public int TotalLineNumber { get; private set; }
        /// <summary>
        /// ページ行番号
        /// </summary>
        /// <remarks>ページの中で最初の行を「1」となるように格納</remarks>
        public int PageLineNumber { get; private set; }
        /// <summary>
        /// 内訳行情報
        /// </summary>
        public LineInformationEntity LineInformation { get; private set; }
        /// <summary>
        /// 階層
        /// </summary>
        public int Level { get; private set; }
        /// <summary>
        /// 経費対象領域Index
        /// </summary>
        public int Keihitaisyouryouiki { get; private set; } = -1;
        /// <summary>
        /// ヘッダ部に貼られている補正情報
        /// </summary>
        public AttachConfirmHoseiInformation AttachConfirmHoseiInformation { get; }
        /// <summary>
        /// ヘッダ部に貼られている管理区分情報
        /// </summary>
        public IEnumerable<AttachKanrikuInformationEntity> AttachKanrikuInformations { get; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; private set; } = string.Empty;
        /// <summary>
        /// 規格
        /// </summary>
        public string Standard { get; private set; } = string.Empty;
        /// <summary>
        /// 積算単価
        /// </summary>
        public double? SurveyUnitPrice { get; private set; }
        /// <summary>
        /// 積算数量
        /// </summary>
        public double? SurveyQuantity { get; private set; }
        /// <summary>
        /// 合計金額
        /// </summary>
        public ApproximateDoubleElemnt TotalPrice { get; private set; }
        /// <summary>
        /// 請負数単位
        /// </summary>
        public string QuantityUnit { get; private set; } = string.Empty;
        /// <summary>
        /// 請負数
        /// </summary>
        public ApproximateDoubleElemnt Quantity { get; private set; }
        /// <summary>
        /// 請負単価
        /// </summary>
        public ApproximateDoubleElemnt UnitPrice { get; private set; }
        /// <summary>
        /// 請負金額
        /// </summary>
        public ApproximateDoubleElemnt Price { get; private set; }
        /// <summary>
        /// 摘要
        /// </summary>
        public string Summary { get; private set; } = string.Empty;
        /// <summary>
        /// 経費負担区分
        /// </summary>
        /// <remarks>見積比較のフラグ用に配列にしておく</remarks>
        public IEnumerable<string> ExpenseAreaInformations { get; private set; } 

    }
}
