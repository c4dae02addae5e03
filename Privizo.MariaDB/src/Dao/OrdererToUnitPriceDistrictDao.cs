/*
 * Manages C_OrderersToUnitPriceDistricts, which links orderer codes to unit price district codes.
 * Select reads every link as a list, Insert adds one, and Delete removes them all; the class keeps
 * no state of its own beyond the inherited Connection.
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
    /// 発注者と積算価格地域マスタのデータアクセスオブジェクトクラスです。
    /// </summary>
    public class OrdererToUnitPriceDistrictDao : BaseDao
    {
        /// <summary>
        /// 発注者と積算価格地域マスタのデータアクセスオブジェクトクラスのデフォルトコンストラクタです。
        /// </summary>
        /// <param name="connection">
        /// データベースとの接続を表す MySqlConnection インスタンスです。
        /// </param>
        public OrdererToUnitPriceDistrictDao(MySqlConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// 発注者と積算価格地域のマスタのSELECT文を発行します。
        /// </summary>
        /// <returns>
        /// 発注者と積算価格地域のマスタのテーブルのレコードです。
        /// </returns>
        public System.Collections.Generic.IEnumerable<OrdererToUnitPriceDistrictDBEntity> Select()
        {
            // Returns all links with no filter or sort; ToList forces the whole result to be read
            // before the method returns.
            var query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" COTUPD.OrdererCode AS OrdererCode,");
            query.Append(" COTUPD.UnitPriceDistrictCode AS UnitPriceDistrictCode");
            query.Append(" FROM C_OrderersToUnitPriceDistricts COTUPD");

            return Connection.Query<OrdererToUnitPriceDistrictDBEntity>(query.ToString()).ToList();
        }

        /// <summary>
        /// 発注者と積算価格地域マスタのINSERT文を発行します。
        /// </summary>
        /// <param name="entity">
        /// 発注者と積算価格地域マスタに対応したエンティティです。
        /// </param>
        /// <returns>
        /// 変更行数です。
        /// </returns>
        public int Insert(OrdererToUnitPriceDistrictDBEntity entity)
        {
            var query = new StringBuilder();
            query.Append("INSERT INTO C_OrderersToUnitPriceDistricts");
            // No column list is given, so the two parameters must follow the table's column order:
            // OrdererCode, then UnitPriceDistrictCode.
            query.Append(" VALUES(");
            query.Append(" @OrdererCode,");
            query.Append(" @UnitPriceDistrictCode)");
            // Property names in this object match the @ placeholders, and Dapper binds them by
            // name, so renaming only one side leaves that placeholder without a value.
            var parameters = new
            {
                OrdererCode            = entity.OrdererCode,
                UnitPriceDistrictCode  = entity.UnitPriceDistrictCode
            };

            return Connection.Execute(query.ToString(), parameters);
        }

        /// <summary>
        /// 発注者と積算価格地域マスタのDELETE文を発行します。
        /// </summary>
        /// <returns>
        /// 変更行数です。
        /// </returns>
        public int Delete()
        {
            // Deletes every link in the table and returns the number of rows removed, 0 when it
            // was already empty.
            var query = new StringBuilder();
            query.Append("DELETE FROM C_OrderersToUnitPriceDistricts");

            return Connection.Execute(query.ToString());
        }
    }
}
