using Privizo.MariaDB.DBEntities.Bases;
using System.Dynamic;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// 仮設計算年テーブルデータエンティティ
    /// </summary>
    public class StackAreaYearsDBEntity : CommonColumnDBEntity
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

        #endregion プロパティ
    }
}
