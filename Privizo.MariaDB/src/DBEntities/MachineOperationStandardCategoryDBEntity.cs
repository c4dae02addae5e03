using Privizo.MariaDB.DBEntities.Bases;
using System;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// 機械基準別オペレーション機械基準区分別機種表示マスタ<para />
    /// 2020/01/16時点<para />
    /// </summary>
    public class MachineOperationStandardCategoryDBEntity : CommonColumnDBEntity
    {
        /// <summary>
        /// 機械基準別オペレーション年度<para />
        /// </summary>
        public String MachineOperationYear { get; set; }
        /// <summary>
        /// 機械基準別オペレーション月度<para />
        /// </summary>
        public String MachineOperationMonth { get; set; }
        /// <summary>
        /// 機械基準別オペレーション改訂<para />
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
        /// 機械基準別オペレーション機械基準別機種名称<para />
        /// </summary>
        public String MachineOperationStandardCategoryName { get; set; }
        /// <summary>
        /// 表示順<para />
        /// </summary>
        public Int64 DisplayOrder { get; set; }

        public MachineOperationStandardCategoryDBEntity() : base() { }
    }
}
