using System.Collections.Generic;

namespace Privizo.WebAPI.Entities.Yardsticks
{
    /// <summary>
    /// 積算基準単価表共通表結果エンティティ
    /// </summary>
    public class YardstickCommonTableResultEntity
    {
        /// <summary>
        /// 標準単価表共通表エンティティリスト
        /// </summary>
        /// <value>The yardstick common tables.</value>
        public IList<YardstickCommonTableEntity> YardstickCommonTables { get; set; }
        /// <summary>
        /// 標準単価表共通表セルエンティティリスト
        /// </summary>
        /// <value>The yardstick common table cells.</value>
        public IList<YardstickCommonTableCellEntity> YardstickCommonTableCells { get; set; }
        /// <summary>
        /// 標準単価表共通表備考エンティティリスト
        /// </summary>
        /// <value>The yardstick common table remarks.</value>
        public IList<YardstickCommonTableRemarksEntity> YardstickCommonTableRemarks { get; set; }
    }
}
