/*
 * Internal contract that exposes only a count of successfully converted items.
 */
namespace XMLParserLibrary.Interfaces
{
    /// <summary>
    /// 書式ごとの変換クラス（変換できた項目数）
    /// </summary>
    internal interface IDefaultDataConverter
    {
        int SuccessConvertPoint { get; }
    }
}
