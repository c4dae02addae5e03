/*
 * Holds one registered unit price line from a PDF: source path, page, document and page line
 * numbers, code and sub code, name, standard, unit, unit price and aggregate category code. It
 * also holds the attached management categories, summary lines, unit-price correction information,
 * and a flag excluding the line from site-closure correction. GridContentsCoreEntity refers to
 * registered unit prices through the separate UsedTourokutankaInformationEntity type, not through
 * this class.
 */
using XMLParserLibrary.Elements;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XMLParserLibrary.Entities
{
    /// <summary>
    /// 登録単価Entity
    /// </summary>
    public class TourokutankaEntity
    {
        /// <summary>
        /// The summary parameter fills Summaries, and tankaHosei fills AttachTankaHoseiInformation.
        /// isNotSiteClosingCorrectionTarget is optional and false when omitted, so a row is a
        /// site-closure correction target unless the caller says otherwise.
        /// </summary>
        [JsonConstructor]
        public TourokutankaEntity(string pdfSourcePath, int page, int totalLineNumber, int pageLineNumber, string code, string subCode, string name, string standard, string quantityUnit, ApproximateDoubleElemnt unitPrice, string aggregateCategoryCodeElement, IEnumerable<AttachKanrikuInformationEntity> attachKanrikuInformations, IEnumerable<string> summary, AttachTankaHoseiInformationEntity tankaHosei, bool isNotSiteClosingCorrectionTarget = false)
        {
            PDFSourcePath = pdfSourcePath;
            Page = page;
            TotalLineNumber = totalLineNumber;
            PageLineNumber = pageLineNumber;
            Code = code;
            SubCode = subCode;
            Name = name;
            Standard = standard;
            QuantityUnit = quantityUnit;
            // UnitPrice is an ApproximateDoubleElemnt, like the prices in the grid rows and
            // breakdown lines, rather than a plain double.
            UnitPrice = unitPrice;
            AggregateCategoryCodeElement = aggregateCategoryCodeElement;
            // Both sequences are stored by reference without copying or null checks, so a null
            // argument leaves the property null.
            AttachKanrikuInformations = attachKanrikuInformations;
            Summaries = summary;
            AttachTankaHoseiInformation = tankaHosei;
            IsNotSiteClosingCorrectionTarget = isNotSiteClosingCorrectionTarget;
        }
        /// <summary>
        /// PDFファイルのパス
        /// </summary>
        public string PDFSourcePath { get; private set; }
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
        /// コード
        /// </summary>
        public string Code { get; private set; }
        /// <summary>
        /// サブコード
        /// </summary>
        public string SubCode { get; private set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; private set; }
        /// <summary>
        /// 規格
        /// </summary>
        public string Standard { get; private set; }
        /// <summary>
        /// 単位
        /// </summary>
        public string QuantityUnit { get; private set; }
        /// <summary>
        /// 単価
        /// </summary>
        public ApproximateDoubleElemnt UnitPrice { get; private set; }
        /// <summary>
        /// 集計区分コードID
        /// </summary>
        public string AggregateCategoryCodeElement { get; private set; }
        /// <summary>
        /// 管理区分
        /// </summary>
        public IEnumerable<AttachKanrikuInformationEntity> AttachKanrikuInformations { get; private set; }
        /// <summary>
        /// 摘要
        /// </summary>
        public IEnumerable<string> Summaries { get; private set; }
        /// <summary>
        /// 単価補正情報
        /// </summary>
        public AttachTankaHoseiInformationEntity AttachTankaHoseiInformation { get; private set; }
        /// <summary>
        /// 現場閉所補正対象外
        /// </summary>
        public bool IsNotSiteClosingCorrectionTarget { get; private set; }
    }
}
