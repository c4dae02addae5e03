/*
 * Reads and rewrites the M_Orderers master table. Both Select overloads return only rows whose
 * Enabled column is true, sorted by DisplayOrder; the second also keeps only orderers that have a
 * row in C_LicenseDistrictsToOrderers for the given license district. Insert appends one orderer
 * and lets the database choose its DisplayOrder, while Delete empties the whole table. A Delete
 * followed by Inserts therefore rebuilds the table with DisplayOrder values 1, 2, 3 and so on, in
 * call order.
 */
using System.Linq;
using System.Text;

using Dapper;

using MySql.Data.MySqlClient;

using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 発注者マスタのデータアクセスオブジェクトクラスです。
    /// </summary>
    public class OrdererDao : BaseDao
    {
        /// <summary>
        /// 発注者マスタのデータアクセスオブジェクトクラスのデフォルトコンストラクタです。
        /// </summary>
        /// <param name="connection">
        /// データベースとの接続を表す MySqlConnection インスタンスです。
        /// </param>
        public OrdererDao(MySqlConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// 発注者マスタのSELECT文を発行します。
        /// </summary>
        /// <returns>
        /// 発注者マスタのテーブルのレコードです。
        /// </returns>
        public System.Collections.Generic.IEnumerable<OrdererDBEntity> Select()
        {
            var query = new StringBuilder();
            query.Append("SELECT");
            // Each column is aliased to its own name so Dapper maps it onto the same-named
            // OrdererDBEntity property.
            query.Append(" MO.OrdererCode AS OrdererCode,");
            query.Append(" MO.OrdererName AS OrdererName,");
            query.Append(" MO.DefaultStackViewType AS DefaultStackViewType,");
            query.Append(" MO.DefaultStackFixLevel AS DefaultStackFixLevel,");
            query.Append(" MO.DisplayOrder AS DisplayOrder,");
            query.Append(" MO.Enabled AS Enabled,");
            query.Append(" MO.UpdateUserCode AS UpdateUserCode,");
            query.Append(" MO.UpdateTimestamp AS UpdateTimestamp");
            query.Append(" FROM M_Orderers MO");
            // Disabled orderers are left out of the result even though they stay in the table.
            query.Append(" WHERE MO.Enabled = True");
            query.Append(" ORDER BY MO.DisplayOrder");

            return Connection.Query<OrdererDBEntity>(query.ToString()).ToList();
        }

        /// <summary>
        /// 発注者マスタのSELECT文を発行します。
        /// </summary>
        /// <param name="licenseDistrictCode">
        /// ライセンス管轄コードです。
        /// </param>
        /// <returns>
        /// 発注者マスタのテーブルのレコードです。
        /// </returns>
        public System.Collections.Generic.IEnumerable<OrdererDBEntity> Select(string licenseDistrictCode)
        {
            var query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" MO.OrdererCode AS OrdererCode,");
            query.Append(" MO.OrdererName AS OrdererName,");
            query.Append(" MO.DefaultStackViewType AS DefaultStackViewType,");
            query.Append(" MO.DefaultStackFixLevel AS DefaultStackFixLevel,");
            query.Append(" MO.DisplayOrder AS DisplayOrder,");
            query.Append(" MO.Enabled AS Enabled,");
            query.Append(" MO.UpdateUserCode AS UpdateUserCode,");
            query.Append(" MO.UpdateTimestamp AS UpdateTimestamp");
            query.Append(" FROM M_Orderers MO");
            // Putting the district condition in the INNER JOIN's ON clause keeps only orderers
            // linked to that district; an unknown or unlinked district code gives an empty list.
            // If the link table held the same orderer and district pair twice, that orderer would
            // appear twice.
            query.Append(" INNER JOIN C_LicenseDistrictsToOrderers CLDTO");
            query.Append(" ON CLDTO.OrdererCode = MO.OrdererCode");
            query.Append(" AND CLDTO.LicenseDistrictCode = @LicenseDistrictCode");
            query.Append(" WHERE MO.Enabled = True");
            query.Append(" ORDER BY MO.DisplayOrder");

            var parameters = new
            {
                LicenseDistrictCode = licenseDistrictCode
            };

            return Connection.Query<OrdererDBEntity>(query.ToString(), parameters).ToList();
        }

        /// <summary>
        /// 発注者マスタのINSERT文を発行します。
        /// </summary>
        /// <param name="entity">
        /// 発注者マスタに対応したエンティティです。
        /// </param>
        /// <returns>
        /// 変更行数です。
        /// </returns>
        public int Insert(OrdererDBEntity entity)
        {
            var query = new StringBuilder();
            query.Append("INSERT INTO M_Orderers");
            query.Append(" VALUES(");
            query.Append(" @OrdererCode,");
            query.Append(" @OrdererName,");
            query.Append(" @DefaultStackViewType,");
            query.Append(" @DefaultStackFixLevel,");
            // DisplayOrder is computed by the database, not taken from the entity: one more than
            // the largest DisplayOrder in the table, or 1 when the table is empty because MAX then
            // yields NULL. For example, existing orders 1, 2 and 5 give 6. The MAX covers disabled
            // rows too.
            query.Append(" (SELECT");
            query.Append(" COALESCE(MAX(MO.DisplayOrder) + 1, 1) AS DisplayOrder");
            query.Append(" FROM M_Orderers MO),");
            query.Append(" @Enabled,");
            query.Append(" @UpdateUserCode,");
            query.Append(" @UpdateTimestamp)");
            // No DisplayOrder is read from the entity; the remaining parameters and the subquery
            // fill the unnamed VALUES list in the table's column order.
            var parameters = new
            {
                OrdererCode           = entity.OrdererCode,
                OrdererName           = entity.OrdererName,
                DefaultStackViewType  = entity.DefaultStackViewType,
                DefaultStackFixLevel  = entity.DefaultStackFixLevel,
                Enabled               = entity.Enabled,
                UpdateUserCode        = entity.UpdateUserCode,
                UpdateTimestamp       = entity.UpdateTimestamp
            };

            return Connection.Execute(query.ToString(), parameters);
        }

        /// <summary>
        /// 発注者マスタのDELETE文を発行します。
        /// </summary>
        /// <returns>
        /// 変更行数です。
        /// </returns>
        public int Delete()
        {
            // With no WHERE clause this removes every orderer, enabled or not, and returns the
            // number of rows removed.
            var query = new StringBuilder();
            query.Append("DELETE FROM M_Orderers");

            return Connection.Execute(query.ToString());
        }
    }
}
