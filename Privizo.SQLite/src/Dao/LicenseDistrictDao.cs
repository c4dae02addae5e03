/*
 * Reads and maintains licence districts in M_LicenseDistricts, each with a code, name, project
 * kind and display order. SelectList returns the districts of one project kind in display order,
 * and Select fetches one district by code. Upsert updates an existing code or inserts a new one.
 * Writes use the Transaction from BaseDao, and a new district always gets its display order from
 * the table rather than from the entity.
 */
using Dapper;
using Privizo.SQLite.Dao.Bases;
using Privizo.SQLite.DBEntities;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;

namespace Privizo.SQLite.Dao
{
    public sealed class LicenseDistrictDao : BaseDao
    {
        public LicenseDistrictDao(SQLiteConnection connection) : base(connection)
        {

        }

        public LicenseDistrictDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// 許認可地区一覧を取得します
        /// </summary>
        /// <param name="projectKindCode">工事区分</param>
        /// <returns>許認可地区一覧</returns>
        public IEnumerable<LicenseDistrictDBEntity> SelectList(short projectKindCode)
        {
            var sql = new StringBuilder();

            sql.Append("SELECT");
            sql.Append(" MLD.LicenseDistrictCode AS LicenseDistrictCode,");
            sql.Append(" MLD.LicenseDistrictName AS LicenseDistrictName,");
            sql.Append(" MLD.ProjectKindCode AS ProjectKindCode,");
            sql.Append(" MLD.DisplayOrder AS DisplayOrder");
            sql.Append(" FROM M_LicenseDistricts MLD");
            sql.Append(" WHERE MLD.ProjectKindCode = @ProjectKindCode");
            // Districts of the requested project kind come back in ascending DisplayOrder.
            sql.Append(" ORDER BY MLD.DisplayOrder");

            var param = new
            {
                ProjectKindCode = projectKindCode
            };

            return Connection.Query<LicenseDistrictDBEntity>(sql.ToString(), param);
        }

        public LicenseDistrictDBEntity Select(string licenseDistrictCode)
        {
            var sql = new StringBuilder();

            sql.Append("SELECT");
            sql.Append(" MLD.LicenseDistrictCode AS LicenseDistrictCode,");
            sql.Append(" MLD.LicenseDistrictName AS LicenseDistrictName,");
            sql.Append(" MLD.ProjectKindCode AS ProjectKindCode,");
            sql.Append(" MLD.DisplayOrder AS DisplayOrder");
            sql.Append(" FROM M_LicenseDistricts MLD");
            sql.Append(" WHERE MLD.LicenseDistrictCode = @LicenseDistrictCode");

            var param = new
            {
                LicenseDistrictCode = licenseDistrictCode
            };

            // whereでLicenseDistrictCodeを指定しているため、2件以上行が返ってくることは
            // 正常状態ではありえないが、取得件数が1件でない場合はnullを返す
            var results = Connection.Query<LicenseDistrictDBEntity>(sql.ToString(), param);
            // Zero rows and duplicate rows both give null, so a caller cannot tell a missing code
            // from a duplicated one. Count and FirstOrDefault both run over the same query result.
            if (results.Count() != 1)
            {
                return null;
            }

            return results.FirstOrDefault();
        }

        /// <summary>
        /// Update runs first and returns the number of rows whose code matched; Insert adds the
        /// district only when that count is 0, so this method never inserts an existing code a
        /// second time.
        /// </summary>
        public void Upsert(LicenseDistrictDBEntity entity)
        {
            if (Update(entity) == 0)
            {
                Insert(entity);
            }
        }

        private int Insert(LicenseDistrictDBEntity entity)
        {
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_LicenseDistricts");
            sql.Append(" VALUES");
            sql.Append(" (@LicenseDistrictCode,");
            sql.Append(" @LicenseDistrictName,");
            sql.Append(" @ProjectKindCode,");
            sql.Append(" (SELECT");
            // The scalar subquery takes the highest DisplayOrder across all districts of every
            // project kind and adds one. On an empty table MAX is NULL and COALESCE gives 1. For
            // example, existing orders 1 to 5 give the new row 6.
            sql.Append(" COALESCE(MAX(MLD.DisplayOrder) + 1, 1) AS DisplayOrder");
            sql.Append(" FROM M_LicenseDistricts MLD))");

            var param = new
            {
                LicenseDistrictCode = entity.LicenseDistrictCode,
                LicenseDistrictName = entity.LicenseDistrictName,
                ProjectKindCode = entity.ProjectKindCode,
                DisplayOrder = entity.DisplayOrder,
            };

            return Connection.Execute(sql.ToString(), param, Transaction);
        }

        private int Update(LicenseDistrictDBEntity entity)
        {
            var sql = new StringBuilder();
            sql.Append("UPDATE M_LicenseDistricts");
            sql.Append(" SET LicenseDistrictCode = @LicenseDistrictCode,");
            sql.Append(" LicenseDistrictName = @LicenseDistrictName,");
            // Only code, name and project kind are set, so an existing district keeps its display
            // order; the code is matched and written back with the same value.
            sql.Append(" ProjectKindCode = @ProjectKindCode");
            sql.Append(" WHERE LicenseDistrictCode = @LicenseDistrictCode");

            var param = new
            {
                LicenseDistrictCode = entity.LicenseDistrictCode,
                LicenseDistrictName = entity.LicenseDistrictName,
                ProjectKindCode = entity.ProjectKindCode,
            };

            return Connection.Execute(sql.ToString(), param, Transaction);
        }
    }
}
