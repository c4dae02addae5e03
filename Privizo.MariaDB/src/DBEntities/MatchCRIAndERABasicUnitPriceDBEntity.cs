using Privizo.MariaDB.DBEntities.Bases;
using System.Dynamic;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// CRIと対になるERA素材テーブルデータエンティティ
    /// </summary>
    public class MatchCRIAndERABasicUnitPriceDBEntity : CommonColumnDBEntity
    {
        #region プロパティ

        /// <summary>
        /// 基礎単価年
        /// </summary>
        public string BasicUnitPriceYear { get; set; }

        /// <summary>
        /// 基礎単価月
        /// </summary>
        public string BasicUnitPriceMonth { get; set; }

        /// <summary>
        /// 基礎単価版
        /// </summary>
        public short BasicUnitPriceRevision { get; set; }

        /// <summary>
        /// 基礎単価コード
        /// </summary>
        public string BasicUnitPriceCode { get; set; }

        /// <summary>
        /// 基礎単価名
        /// </summary>
        public string BasicUnitPriceName { get; set; }

        /// <summary>
        /// 基礎単価規格名
        /// </summary>
        public string BasicUnitPriceStandardName { get; set; }

        /// <summary>
        ///CRI分類コード1
        /// </summary>
        public string CRICategory1Code { get; set; }

        /// <summary>
        ///CRI分類コード2
        /// </summary>
        public string CRICategory2Code { get; set; }

        /// <summary>
        ///CRI分類コード3
        /// </summary>
        public string CRICategory3Code { get; set; }

        /// <summary>
        ///CRI分類コード4
        /// </summary>
        public string CRICategory4Code { get; set; }

        /// <summary>
        /// 	ERAのコード
        /// </summary>
        public string ERAMaterialCode { get; set; }

        #endregion プロパティ
    }
}
