using Privizo.MariaDB.DBEntities.Bases;
using System;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// 条件面の継承条件
    /// 2020/01/03時点<para />
    /// </summary>
    public class MachineOperationConditionInheritedConditionDBEntity : CommonColumnDBEntity
    {
        /// <summary>
        /// 機械基準別オペレーション一式年度<para />
        /// </summary>
        public String MachineOperationYear { get; set; }
        /// <summary>
        /// 機械基準別オペレーション一式月度<para />
        /// </summary>
        public String MachineOperationMonth { get; set; }
        /// <summary>
        /// 機械基準別オペレーション一式改訂<para />
        /// </summary>
        public Int16 MachineOperationRevision { get; set; }
        /// <summary>
        /// 機械基準別オペレーション発注者別区分コード<para />
        /// </summary>
        public String MachineOperationOrdererCategoryCode { get; set; }
        /// <summary>
        /// 機械基準別オペレーション機械基準別区分コード<para />
        /// </summary>
        public String MachineOperationStandardCategoryCode { get; set; }
        /// <summary>
        /// 機械基準別オペレーションコード<para />
        /// </summary>
        public String MachineOperationCode { get; set; }
        /// <summary>
        /// 条件コード<para />
        /// </summary>
        public String ConditionCode { get; set; }
        /// <summary>
        /// 条件選択項目コード<para />
        /// </summary>
        public String ConditionItemCode { get; set; }
        /// <summary>
        /// 参照代価表種別<para />
        /// </summary>
        public String InheritedPriceTableType { get; set; }
        /// <summary>
        /// 参照代価表名コード<para />
        /// </summary>
        public String InheritedPriceTableCode { get; set; }
        /// <summary>
        /// 参照条件コード<para />
        /// </summary>
        public String InheritedConditionCode { get; set; }
        /// <summary>
        /// 参照条件項目コード<para />
        /// </summary>
        public String InheritedConditionItemCode { get; set; }

        public MachineOperationConditionInheritedConditionDBEntity() : base() { }
    }
}
