using Privizo.MariaDB.DBEntities.Bases;
using System.Dynamic;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// 仮設エリア階層拡張テーブルデータエンティティ
    /// </summary>
    public class StackAreaHierarchyExtensionDBEntity : CommonColumnDBEntity
    {
        #region プロパティ

        /// <summary>
        /// 仮設計算年
        /// </summary>
        public string StackAreaYear { get; set; }

        /// <summary>
        /// 仮設計算月
        /// </summary>
        public string StackAreaMonth { get; set; }

        /// <summary>
        /// 仮設計算版
        /// </summary>
        public short StackAreaRevision { get; set; }

        /// <summary>
        /// 仮設計算発注者カテゴリコード
        /// </summary>
        public string StackAreaOrdererCategoryCode { get; set; }

        /// <summary>
        /// ノード
        /// </summary>
        public long Node { get; set; }

        /// <summary>
        /// 親ノード
        /// </summary>
        public long ParentNode { get; set; }

        /// <summary>
        ///仮設エリアコード
        /// </summary>
        public string StackAreaCode { get; set; }

        /// <summary>
        ///仮設エリア名
        /// </summary>
        public string StackAreaName { get; set; }

        /// <summary>
        ///仮設エリア階層区分
        /// </summary>
        public int StackAreaType { get; set; }      

        /// <summary>
        /// 表示順
        /// </summary>
        public long DisplayOrder { get; set; }

        #endregion プロパティ
    }
}
