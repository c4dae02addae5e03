/*
 * Base class for a price table heading line: source path, page, line numbers across the document
 * and within the page, number code, code, name, standard, the TitleSanteisu count and the quantity
 * unit. PriceTableTitleEntity extends it and passes these values through to this constructor.
 */
namespace XMLParserLibrary.Entities
{
    public class PriceTableTitleBaseEntity
    {
        /// <summary>
        /// titlePage fills Page, and every other argument fills the property with the matching
        /// name. Assignment order does not matter, because no value depends on another. The
        /// empty-string default of TitleStandardName is always replaced, so passing null leaves it
        /// null.
        /// </summary>
        public PriceTableTitleBaseEntity(string pdfSourcePath, int titlePage, int totalLineNumber, int pageLineNumber, string titleNumberCode, string titleCode, string titleName, string titleStandardName, double titleSanteisu, string titleQuantityUnit)
        {
            PDFSourcePath = pdfSourcePath;
            Page = titlePage;
            TotalLineNumber = totalLineNumber;
            PageLineNumber = pageLineNumber;
            TitleNumberCode = titleNumberCode;
            TitleCode = titleCode;
            TitleName = titleName;
            TitleSanteisu = titleSanteisu;
            TitleQuantityUnit = titleQuantityUnit;
            TitleStandardName = titleStandardName;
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
        /// 番号コード
        /// </summary>
        public string TitleNumberCode { get; private set; }

        /// <summary>
        /// コード
        /// </summary>
        public string TitleCode { get; private set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string TitleName { get; private set; }

        /// <summary>
        /// 規格
        /// </summary>
        public string TitleStandardName { get; private set; } = string.Empty;

        /// <summary>
        /// 算定数
        /// </summary>
        public double TitleSanteisu { get; private set; }

        /// <summary>
        /// 数量単位
        /// </summary>
        public string TitleQuantityUnit { get; private set; }

    }
}
