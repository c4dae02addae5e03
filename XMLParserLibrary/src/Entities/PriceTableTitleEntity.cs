/*
 * Extends the price table heading with its branch number, attached correction and
 * management-category information, applicable year version, total amount, unit price, stack kind,
 * a flag for names broken by special conditions, and an expense area index. It is built through
 * its Json.NET constructor, which forwards the shared heading fields to PriceTableTitleBaseEntity.
 */
using Newtonsoft.Json;
using Privizo.Types;
using XMLParserLibrary.Elements;

namespace XMLParserLibrary.Entities
{
    /// <summary>
    /// 内訳書比較対象名称情報Entity
    /// </summary>
    /// <remarks>①内訳書比較対象名称情報</remarks>
    public class PriceTableTitleEntity : PriceTableTitleBaseEntity
    {
        /// <summary>
        /// santeisu is forwarded to the base as titleSanteisu. keihitaisyouryouiki defaults to -1
        /// when omitted, matching the property initializer.
        /// </summary>
        [JsonConstructor]
        public PriceTableTitleEntity(string pdfSourcePath, int titlePage, int totalLineNumber, int pageLineNumber, string titleNumberCode, string titleCode, string titleName, string titleStandardName, double santeisu, string titleQuantityUnit, string titleBranchNumber, AttachConfirmHoseiInformation attachConfirmHoseiInformation, AttachKanrikuInformationEntity AttachKanrikuInformation, string titleApplicableYearVersion, ApproximateDoubleElemnt titleGoukeikingaku = null, double? titleTanka = null, PDFTitleStackKind titleStackKind = PDFTitleStackKind.Default, bool titleIsSpecial = false, int keihitaisyouryouiki = -1)
            : base(pdfSourcePath, titlePage, totalLineNumber, pageLineNumber, titleNumberCode, titleCode, titleName, titleStandardName, santeisu, titleQuantityUnit)
        {
            TitleBranchNumber = titleBranchNumber;
            TitleHeaderAttachConfirmHoseiInformation = attachConfirmHoseiInformation;
            TitleHeaderKanrikuInfo = AttachKanrikuInformation;
            TitleApplicableYearVersion = titleApplicableYearVersion;
            // TitleGoukeikingaku, TitleTanka, TitleStackKind and TitleIsSpecial have internal
            // setters, so other code in this assembly may revise them after construction. The
            // remaining fields are fixed once the object is built.
            TitleGoukeikingaku = titleGoukeikingaku;
            TitleTanka = titleTanka;
            TitleStackKind = titleStackKind;
            TitleIsSpecial = titleIsSpecial;
            Keihitaisyouryouiki = keihitaisyouryouiki;
        }
        /// <summary>
        /// 枝番号コード
        /// </summary>
        /// <remarks>枝番号コードチェック時に使用</remarks>
        public string TitleBranchNumber { get; private set; }
        /// <summary>
        /// 見出しに貼り付いている補正情報
        /// </summary>
        public AttachConfirmHoseiInformation TitleHeaderAttachConfirmHoseiInformation { get; }
        /// <summary>
        /// 見出しに貼り付いている管理区分情報
        /// </summary>
        public AttachKanrikuInformationEntity TitleHeaderKanrikuInfo { get; private set; }
        /// <summary>
        /// 適用年度版
        /// </summary>
        public string TitleApplicableYearVersion { get; private set; }
        /// <summary>
        /// 合計金額
        /// </summary>
        public ApproximateDoubleElemnt TitleGoukeikingaku { get;  internal set; }
        /// <summary>
        /// 単価（円）
        /// </summary>
        public double? TitleTanka { get; internal set; }

        public PDFTitleStackKind TitleStackKind { get; internal set; }
        /// <summary>
        /// 特殊条件で改行された名称の場合
        /// </summary>
        public bool TitleIsSpecial { get; internal set; }

        /// <summary>
        /// The default is -1 both here and in the constructor, so a heading built without an index
        /// always reads -1.
        /// </summary>
        public int Keihitaisyouryouiki { get; private set; } = -1;
    }
}
