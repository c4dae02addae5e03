using Privizo.MariaDB.DBEntities.Bases;
using System;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// 機械損料マスタ<para />
    /// 2020/01/13時点<para />
    /// </summary>
    public class MachineLossCategoryDBEntity : CommonColumnDBEntity
    {
        /// <summary>
        /// 機械損料年度<para />
        /// </summary>
        public String MachineLossYear { get; set; }
        /// <summary>
        /// 機械損料月度<para />
        /// </summary>
        public String MachineLossMonth { get; set; }
        /// <summary>
        /// 機械損料改訂<para />
        /// </summary>
        public Int16 MachineLossRevision { get; set; }
        /// <summary>
        /// 機械損料名称区分コード<para />
        /// </summary>
        public String MachineLossCategoryCode { get; set; }
        /// <summary>
        /// 機械損料名称区分<para />
        /// </summary>
        public String MachineLossCategoryName { get; set; }
        /// <summary>
        /// 表示順<para />
        /// </summary>
        public Int64 DisplayOrder { get; set; }

        public MachineLossCategoryDBEntity() : base() { }
    }
}
