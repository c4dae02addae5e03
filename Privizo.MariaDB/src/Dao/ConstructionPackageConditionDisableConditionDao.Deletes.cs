/*
 * Removes all disable-condition rows of one construction package and returns Dapper's count of
 * deleted rows. A row is removed only when year, month, revision, orderer category, standard
 * category and package code all match. Insert numbers a new row from the highest sequence stored
 * under the same six key columns, so after this delete the next Insert for that package starts
 * again at 1.
 */
using Dapper;

namespace Privizo.MariaDB.Dao
{
    public partial class ConstructionPackageConditionDisableConditionDao
    {

        public int Delete(string constructionPackageYear, string constructionPackageMonth, short constructionPackageRevision
            ,string constructionPackageOrdererCategoryCode, string constructionPackageStandardCategoryCode, string constructionPackageCode)
        {
            var sql = new System.Text.StringBuilder();

            sql.Append("DELETE FROM M_ConstructionPackageConditionDisableConditions");
            // All six key columns must be equal. A null argument matches nothing, because a
            // comparison with NULL is never true in SQL.
            sql.Append(" WHERE ConstructionPackageCode = @ConstructionPackageCode");
            sql.Append(" AND ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
            sql.Append(" AND ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sql.Append(" AND ConstructionPackageRevision = @ConstructionPackageRevision");
            sql.Append(" AND ConstructionPackageMonth = @ConstructionPackageMonth");
            sql.Append(" AND ConstructionPackageYear = @ConstructionPackageYear");
            // 条件の削除。
            var parms = new
            {
                ConstructionPackageYear = constructionPackageYear,
                ConstructionPackageMonth = constructionPackageMonth,
                ConstructionPackageRevision = constructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode,
                ConstructionPackageCode = constructionPackageCode,
            };

            // Returns 0 when the package has no rows.
            return Connection.Execute(sql.ToString(), parms);
        }
    }
}
