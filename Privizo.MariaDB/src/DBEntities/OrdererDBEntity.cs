using Privizo.MariaDB.DBEntities.Bases;
using System.Dynamic;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// 発注者テーブルデータエンティティ
    /// </summary>
    public class OrdererDBEntity : CommonColumnDBEntity
    {
        #region プロパティ

        /// <summary>
        /// 発注者コード
        /// </summary>
        public string OrdererCode { get; set; }

        /// <summary>
        /// 発注者名
        /// </summary>
        public string OrdererName { get; set; }

        /// <summary>
        /// 既定の仮設計算書の表示種別
        /// </summary>
        public int DefaultStackViewType { get; set; }

        /// <summary>
        /// 既定の仮設計算書の固定レベル
        /// </summary>
        public int DefaultStackFixLevel { get; set; }

        /// <summary>
        /// 表示順
        /// </summary>
        public long DisplayOrder { get; set; }

        #endregion プロパティ
    }
}
