/*
 * Holds one successful parse result as an immutable pair: the parser name and the source file
 * path, both fixed by the constructor. It derives from BindableBase but raises no change
 * notifications, since neither value can change after construction.
 */
using Prism.Mvvm;

namespace Privizo.Function.NewCreatePDFExcel.Model
{
    /// <summary>
    /// 解析が成功したタグ情報機能を提供する
    /// </summary>
    public class SuccessParseFile : BindableBase
    {
        /// <summary>
        /// 解析が成功したタグ情報のコンストラクタ
        /// </summary>
        /// <param name="pdfParserName">pdf解析再プロセスの名前</param>
        /// <param name="originalFilePath">オリジァナルファイルパス</param>
        public SuccessParseFile(string pdfParserName, string originalFilePath)
        {
            this.PDFParserName = pdfParserName;
            this.OriginalFilePath = originalFilePath;
        }

        /// <summary>
        /// 解析が成功したpdfパーサー名を取得する
        /// </summary>
        public string PDFParserName { get; }


        /// <summary>
        /// 解析が成功したオリジナルファイルパスの取得をする
        /// </summary>
        public string OriginalFilePath { get; }

    }
}
