/*
 * Maintains the link rows of C_YardsticksToCorrections, which tie a yardstick code to a correction
 * code with a default setting and a default value. Select loads every link of one standard
 * category, and Insert adds one link as supplied. Delete removes all links of the standard
 * category at once, across all its yardstick codes. The rows carry no Enabled or update-audit
 * columns, so nothing here stamps or filters them. All SQL runs through Dapper with named @
 * parameters.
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
    public class YardstickToCorrectionDao : BaseDao
    {
        /// <summary>
        /// Passes the connection to BaseDao; Select, Insert and Delete all run on it.
        /// </summary>
        public YardstickToCorrectionDao(MySqlConnection connection) : base(connection)
        {
        }

        #region 検索
        /// <summary>
        /// 検索
        /// </summary>
        public List<YardstickToCorrectionDBEntity> Select(
            string yardstickYear, string yardstickMonth, short yardstickRevision, string yardstickOrdererCategoryCode, string yardstickStandardCategoryCode
            )
        {
            // Returns the links for the five-part key in no set order, because no ORDER BY is
            // given, or an empty list when none exist.
            StringBuilder sb = new StringBuilder();

            sb.Append("SELECT");
            sb.Append(" MYTC.YardstickYear AS YardstickYear,");
            sb.Append(" MYTC.YardstickMonth AS YardstickMonth,");
            sb.Append(" MYTC.YardstickRevision AS YardstickRevision,");
            sb.Append(" MYTC.YardstickOrdererCategoryCode AS YardstickOrdererCategoryCode,");
            sb.Append(" MYTC.YardstickStandardCategoryCode AS YardstickStandardCategoryCode,");
            sb.Append(" MYTC.YardstickCode AS YardstickCode,");
            sb.Append(" MYTC.CorrectionCode AS CorrectionCode,");
            sb.Append(" MYTC.DefaultSetting AS DefaultSetting,");
            sb.Append(" MYTC.DefaultSettingValue AS DefaultSettingValue");
            sb.Append(" FROM C_YardsticksToCorrections MYTC");
            //条件
            sb.Append(" WHERE MYTC.YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            // Equality tests joined by AND select the same rows whatever order they are listed in.
            sb.Append(" AND MYTC.YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sb.Append(" AND MYTC.YardstickRevision = @YardstickRevision");
            sb.Append(" AND MYTC.YardstickMonth = @YardstickMonth");
            sb.Append(" AND MYTC.YardstickYear = @YardstickYear");
            

            // These names must match the @ names above, because Dapper binds parameters by name.
            var query = new
            {
                YardstickYear = yardstickYear,
                YardstickMonth = yardstickMonth,
                YardstickRevision = yardstickRevision,
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = yardstickStandardCategoryCode,
            };

            return Connection.Query<YardstickToCorrectionDBEntity>(sb.ToString(), query).ToList();
        }
        #endregion

        #region 登録
        /// <summary>
        /// 登録
        /// </summary>
        public int Insert(YardstickToCorrectionDBEntity entity)
        {
            // Writes the nine entity values by position, since no column list is named, so they
            // must match the table's column order. Returns the number of rows inserted.
            StringBuilder sb = new StringBuilder();

            sb.Append("INSERT INTO C_YardsticksToCorrections");
            sb.Append(" VALUES(");
            sb.Append(" @YardstickYear,");
            sb.Append(" @YardstickMonth,");
            sb.Append(" @YardstickRevision,");
            sb.Append(" @YardstickOrdererCategoryCode,");
            sb.Append(" @YardstickStandardCategoryCode,");
            sb.Append(" @YardstickCode,");
            sb.Append(" @CorrectionCode,");
            sb.Append(" @DefaultSetting,");
            sb.Append(" @DefaultSettingValue)");

            // Nine properties, one for each @ name in the VALUES list.
            var query = new
            {
                YardstickYear = entity.YardstickYear,
                YardstickMonth = entity.YardstickMonth,
                YardstickRevision = entity.YardstickRevision,
                YardstickOrdererCategoryCode = entity.YardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = entity.YardstickStandardCategoryCode,
                YardstickCode = entity.YardstickCode,
                CorrectionCode = entity.CorrectionCode,
                DefaultSetting = entity.DefaultSetting,
                DefaultSettingValue = entity.DefaultSettingValue
            };

            return Connection.Execute(sb.ToString(), query);
        }
        #endregion

        #region 削除
        /// <summary>
        /// 削除
        /// </summary>
        public int Delete(string yardstickYear, string yardstickMonth, short yardstickRevision,
           string yardstickOrdererCategoryCode, string yardstickStandardCategoryCode)
        {
            // Delete is keyed without YardstickCode, so one call removes the links of every
            // yardstick code in the standard category. The count returned is the total removed
            // across those codes.
            StringBuilder sb = new StringBuilder();

            sb.Append("DELETE FROM C_YardsticksToCorrections");
            sb.Append(" WHERE YardstickYear = @YardstickYear");
            sb.Append(" AND YardstickMonth = @YardstickMonth");
            sb.Append(" AND YardstickRevision = @YardstickRevision");
            sb.Append(" AND YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sb.Append(" AND YardstickStandardCategoryCode = @YardstickStandardCategoryCode");            
            

            var query = new
            {
                YardstickYear = yardstickYear,
                YardstickMonth = yardstickMonth,
                YardstickRevision = yardstickRevision,
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = yardstickStandardCategoryCode,
            };

            return Connection.Execute(sb.ToString(), query);
        }
        #endregion
    }
}
