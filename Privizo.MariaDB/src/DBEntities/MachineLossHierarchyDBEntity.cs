using Privizo.MariaDB.DBEntities.Bases;
using System;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// 機械損料マスタ<para />
    /// 2020/01/13時点<para />
    /// </summary>
    public class MachineLossHierarchyDBEntity : CommonColumnDBEntity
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
        /// 機械工種階層ノードID<para />
        /// </summary>
        public Int64 Node { get; set; }
        /// <summary>
        /// 機械工種階層親ノードID<para />
        /// </summary>
        public Int64 ParentNode { get; set; }
        /// <summary>
        /// 機械工種階層要素種別（カテゴリ：1、工種：2）<para />
        /// </summary>
        public Int16 ElementType { get; set; }
        /// <summary>
        /// カテゴリーコード<para />
        /// </summary>
        public String CategoryCode { get; set; }
        /// <summary>
        /// カテゴリー名称<para />
        /// </summary>
        public String CategoryName { get; set; }
        /// <summary>
        /// 機械損料コード<para />
        /// </summary>
        public String MachineLossCode { get; set; }
        /// <summary>
        /// 表示順<para />
        /// </summary>
        public Int64 DisplayOrder { get; set; }

        public MachineLossHierarchyDBEntity() : base() { }
    }
}
