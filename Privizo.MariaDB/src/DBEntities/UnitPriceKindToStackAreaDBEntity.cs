using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities {
    /// <summary>
    ///単価表種類に対する保管料エリア参照定義テーブルDBEntity
    /// </summary>
    public class UnitPriceKindToStackAreaDBEntity : BaseDBEntity {
        /// <summary>
        ///単価地区コード
        /// </summary>
        public string UnitPriceDistrictCode { get; set; }

        /// <summary>
        ///単価年度
        /// </summary>
        public string UnitPriceYear { get; set; }

        /// <summary>
        ///単価月
        /// </summary>
        public string UnitPriceMonth { get; set; }

        /// <summary>
        ///単価版
        /// </summary>
        public short UnitPriceRevision { get; set; }

        /// <summary>
        ///保管料エリア年度
        /// </summary>
        public string StackAreaYear { get; set; }

        /// <summary>
        ///保管料エリア月
        /// </summary>
        public string StackAreaMonth { get; set; }

        /// <summary>
        ///保管料エリア版
        /// </summary>
        public short StackAreaRevision { get; set; }

        /// <summary>
        ///保管料エリア発注区分具備コード
        /// </summary>
        public string StackAreaOrdererCategoryCode { get; set; }

        /// <summary>
        ///保管料エリア発注区分具備名称
        /// </summary>
        public string StackAreaOrdererCategoryName { get; set; }
    }
}
