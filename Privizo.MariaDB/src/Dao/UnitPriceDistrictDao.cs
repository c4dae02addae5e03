/*
 * Reads and maintains the unit price districts. Both Select overloads return enabled districts in
 * display order: one returns all of them, the other only those linked to a given orderer through
 * C_OrderersToUnitPriceDistricts. Insert appends a district after the current highest display
 * order, and Delete clears the whole table. A rebuild is therefore a Delete followed by Inserts,
 * numbered 1, 2, 3 in call order.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 単価地区テーブルのDaoクラスです
    /// </summary>
    public class UnitPriceDistrictDao : BaseDao
    {

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">MySqlの接続情報</param>
        public UnitPriceDistrictDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// 単価地区テーブルを取得します
        /// </summary>
        /// <returns>単価地区情報</returns>
        public IEnumerable<UnitPriceDistrictDBEntity> Select()
        {
            var query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" MUPD.UnitPriceDistrictCode AS UnitPriceDistrictCode,");
            query.Append(" MUPD.UnitPriceDistrictName AS UnitPriceDistrictName,");
            query.Append(" MUPD.DisplayOrder AS DisplayOrder,");
            query.Append(" MUPD.Enabled AS Enabled,");
            query.Append(" MUPD.UpdateUserCode AS UpdateUserCode,");
            query.Append(" MUPD.UpdateTimestamp AS UpdateTimestamp");
            query.Append(" FROM M_UnitPriceDistricts MUPD");
            // Disabled districts are filtered out, so this list is not a full copy of the table.
            query.Append(" WHERE MUPD.Enabled = True");
            query.Append(" ORDER BY MUPD.DisplayOrder");

            return Connection.Query<UnitPriceDistrictDBEntity>(query.ToString()).ToList();
        }

        /// <summary>
        /// 単価地区テーブルを取得します
        /// </summary>
        /// <param name="ordererCode">発注機関コード</param>
        /// <returns>単価地区情報</returns>
        public IEnumerable<UnitPriceDistrictDBEntity> Select(string ordererCode)
        {
            var query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" MUPD.UnitPriceDistrictCode AS UnitPriceDistrictCode,");
            query.Append(" MUPD.UnitPriceDistrictName AS UnitPriceDistrictName,");
            query.Append(" MUPD.DisplayOrder AS DisplayOrder,");
            query.Append(" MUPD.Enabled AS Enabled,");
            query.Append(" MUPD.UpdateUserCode AS UpdateUserCode,");
            query.Append(" MUPD.UpdateTimestamp AS UpdateTimestamp");
            query.Append(" FROM M_UnitPriceDistricts MUPD");
            // The orderer filter sits in the ON clause; with an INNER JOIN this keeps the same
            // rows a WHERE condition would. A district linked to the orderer by more than one
            // mapping row appears once per such row.
            query.Append(" INNER JOIN C_OrderersToUnitPriceDistricts COTUPD");
            query.Append(" ON COTUPD.UnitPriceDistrictCode = MUPD.UnitPriceDistrictCode");
            query.Append(" AND COTUPD.OrdererCode = @OrdererCode");
            query.Append(" WHERE MUPD.Enabled = True");
            query.Append(" ORDER BY MUPD.DisplayOrder");

            var param = new
            {
                OrdererCode = ordererCode
            };

            // An orderer with no linked districts, or a null code (which matches nothing), gives
            // an empty list.
            return Connection.Query<UnitPriceDistrictDBEntity>(query.ToString(), param).ToList();
        }

        /// <summary>
        /// 単価地区テーブルにインサートする
        /// </summary>
        /// <param name="entity">設定する値</param>
        /// <returns>更新した数</returns>
        public int Insert(UnitPriceDistrictDBEntity entity)
        {
            var query = new StringBuilder();
            // Values fill the table's columns by position, so the six entries must follow its
            // column order.
            query.Append("INSERT INTO M_UnitPriceDistricts");
            query.Append(" VALUES(");
            query.Append(" @UnitPriceDistrictCode,");
            query.Append(" @UnitPriceDistrictName,");
            // The display order is taken from the table, not the entity. With districts numbered
            // up to 7 the new one gets 8, and an empty table gives 1.
            query.Append(" (SELECT");
            query.Append(" COALESCE(MAX(MUPD.DisplayOrder) + 1, 1) AS DisplayOrder");
            query.Append(" FROM M_UnitPriceDistricts MUPD),");
            query.Append(" @Enabled,");
            query.Append(" @UpdateUserCode,");
            query.Append(" @UpdateTimestamp)");
            var param = new
            {
                entity.UnitPriceDistrictCode,
                entity.UnitPriceDistrictName,
                entity.DisplayOrder,
                entity.Enabled,
                entity.UpdateUserCode,
                entity.UpdateTimestamp
            };

            return Connection.Execute(query.ToString(), param);
        }

        /// <summary>
        /// 単価地区テーブルから削除する
        /// </summary>
        /// <returns>削除した数</returns>
        public int Delete()
        {
            var query = new StringBuilder();
            // There is no WHERE clause, so every district is removed, including disabled ones.
            query.Append("DELETE FROM M_UnitPriceDistricts");

            return Connection.Execute(query.ToString());
        }
    }
}
