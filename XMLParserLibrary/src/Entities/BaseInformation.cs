/*
 * Records which PDF file and which page a piece of extracted data came from; both values are fixed
 * at construction.
 */
namespace XMLParserLibrary.Entities
{
    /// <summary>
    /// 添付-基本情報エンティティクラス
    /// </summary>
    public class BaseInformation
    {
        /// <summary>
        /// 添付-基本情報エンティティクラスのインスタンス化
        /// </summary>
        /// <param name="pdfSourcePath">PDFソースパス</param>
        /// <param name="page">ページ</param>
        public BaseInformation(string pdfSourcePath, int page)
        {
            // No check is made, so a null path or a zero page is kept as given.
            PDFSourcePath = pdfSourcePath;
            Page = page;
        }

        /// <summary>
        /// PDFソースパス
        /// </summary>
        public string PDFSourcePath { get; private set; }

        /// <summary>
        /// ページ
        /// </summary>
        public int Page { get; private set; }
    }
}
