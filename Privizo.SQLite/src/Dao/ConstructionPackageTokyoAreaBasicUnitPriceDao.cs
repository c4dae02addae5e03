/*
 * Looks up one basic unit price by code in M_ConstructionPackageStandardAreaBasicUnitPrices, the
 * table that ConstructionPackageStandardAreaBasicUnitPriceDao fills, and returns it as a Tokyo
 * area price entity.
 */
namespace Privizo.SQLite.Dao
{
    using Dapper;
    using Privizo.SQLite.Dao.Bases;
    using Privizo.SQLite.DBEntities;
    using System.Data.SQLite;
    using System.Linq;
    using System.Text;

    public class ConstructionPackageTokyoAreaBasicUnitPriceDao : BaseDao
    {
        public ConstructionPackageTokyoAreaBasicUnitPriceDao(SQLiteConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// 東京地区基本単価を取得する。
        /// </summary>
        /// <param name="tokyoAreaBasicUnitPriceCode">東京地区基本単価コード</param>
        /// <returns>東京地区基本単価</returns>
        public ConstructionPackageTokyoAreaBasicUnitPriceDBEntity Select(string tokyoAreaBasicUnitPriceCode)
        {
            var sql = new StringBuilder();

            sql.Append("SELECT");
            // The aliases rename the stored columns to the Tokyo property names, so Dapper maps
            // them onto ConstructionPackageTokyoAreaBasicUnitPriceDBEntity.
            sql.Append(" MCPTABUP.StandardBasicUnitPriceCode AS TokyoAreaBasicUnitPriceCode,");
            sql.Append(" MCPTABUP.StandardBasicUnitPrice AS TokyoAreaBasicUnitPrice");
            sql.Append(" FROM M_ConstructionPackageStandardAreaBasicUnitPrices MCPTABUP");
            sql.Append(" WHERE MCPTABUP.StandardBasicUnitPriceCode = @StandardAreaBasicUnitPriceCode");

            var param = new
            {
                StandardAreaBasicUnitPriceCode = tokyoAreaBasicUnitPriceCode
            };

            var result = Connection.Query<ConstructionPackageTokyoAreaBasicUnitPriceDBEntity>(sql.ToString(), param).ToList();

            // Only an exact single match is returned. Zero rows, or two or more rows with the same
            // code, both give null.
            return (result.Count == 1) ? result[0] : null;
        }
    }
}
