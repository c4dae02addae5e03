namespace Privizo.SQLite.DBEntities
{
    using Privizo.SQLite.DBEntities.Bases;

    /// <summary>
    /// 機械運転共通タブルセルデータベースエンティティです。
    /// </summary>
    public sealed class MachineOperationCommonTableCellDBEntity : BaseDBEntity
    {
        /// <summary>
        /// 共通テーブルコードを取得または設定します。
        /// </summary>
        /// <returns>共通テーブルコード</returns>
        public string CommonTableCode { get; set; }
        /// <summary>
        /// 共通テーブルセルを取得または設定します。
        /// </summary>
        /// <returns>共通テーブルセル</returns>
        public string CommonTableCell { get; set; }
        /// <summary>
        /// 共通テーブルセル種別を取得または設定します。
        /// 0: 数値　1: 参照　2: 文字列
        /// </summary>
        /// <returns>共通テーブルセル種別</returns>
        public short CommonTableCellType { get; set; }
        /// <summary>
        /// 共通テーブルセル値を取得または設定します。
        /// </summary>
        /// <returns>共通テーブルセル値</returns>
        public string CommonTableCellValue { get; set; }
    }
}
