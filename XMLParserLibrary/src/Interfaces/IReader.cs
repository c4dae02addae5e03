/*
 * Internal contract that exposes only how many pages were read successfully.
 */
namespace XMLParserLibrary.Interfaces
{
    /// <summary>
    /// 書式ごとのリーダー（読み取れたページ数で書式を選ぶ）
    /// </summary>
    internal interface IReader
    {
        int SuccessReadPage { get; }
    }
}
