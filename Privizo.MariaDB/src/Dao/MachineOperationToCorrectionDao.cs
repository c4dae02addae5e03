/*
 * Reads, adds and removes rows of the C_MachineOperationsToCorrections table. Each row links a
 * machine operation code to a correction code and carries a default setting and value. Every call
 * builds its SQL in a StringBuilder and passes values through an anonymous object whose property
 * names match the @ placeholders. Dapper then runs it on the connection held by BaseDao. Select
 * and Delete filter on the same five columns (year, month, revision, orderer category and standard
 * category), so Delete removes exactly the rows that Select returns for the same arguments.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;

namespace Privizo.MariaDB.Dao
{
    public class MachineOperationToCorrectionDao : BaseDao
    {
        /// <summary>
        /// The connection is passed up to BaseDao and reached through its Connection property;
        /// nothing in this class opens, closes or disposes it.
        /// </summary>
        public MachineOperationToCorrectionDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Select マスタ：機械設備作業-補正メンテナンス取得
        /// </summary>
        /// <param name="machineOperationYear">機械設備作業年</param>
        /// <param name="machineOperationMonth">機械設備作業月</param>
        /// <param name="machineOperationRevision">機械設備作業改訂</param>
        /// <param name="machineOperationOrdererCategoryCode">機械設備作業発注区分コード</param>
        /// <param name="machineOperationStandardCategoryCode">機械設備作業規格区分コード</param>
        /// <returns>マスタ：機械設備作業-補正メンテナンス取得エンティティリスト</returns>
        public List<MachineOperationToCorrectionDBEntity> Select(
            string machineOperationYear
            , string machineOperationMonth
            , Int16 machineOperationRevision
            , string machineOperationOrdererCategoryCode
            , string machineOperationStandardCategoryCode)
        {
            // The query does not filter on MachineOperationCode, so one call returns the
            // correction links of every operation code under the given year, month, revision and
            // category pair.
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            // Each alias equals a MachineOperationToCorrectionDBEntity property name because
            // Dapper matches columns to properties by name; a renamed alias leaves that property
            // at its default instead of raising an error.
            sql.Append(" MMOTC.MachineOperationYear AS MachineOperationYear,");
            sql.Append(" MMOTC.MachineOperationMonth AS MachineOperationMonth,");
            sql.Append(" MMOTC.MachineOperationRevision AS MachineOperationRevision,");
            sql.Append(" MMOTC.MachineOperationOrdererCategoryCode AS MachineOperationOrdererCategoryCode,");
            sql.Append(" MMOTC.MachineOperationStandardCategoryCode AS MachineOperationStandardCategoryCode,");
            sql.Append(" MMOTC.MachineOperationCode AS MachineOperationCode,");
            sql.Append(" MMOTC.CorrectionCode AS CorrectionCode,");
            sql.Append(" MMOTC.DefaultSetting AS DefaultSetting,");
            sql.Append(" MMOTC.DefaultSettingValue AS DefaultSettingValue");
            sql.Append(" FROM C_MachineOperationsToCorrections MMOTC");
            // Every condition is an equality joined by AND, so a null argument compares as NULL,
            // matches no row, and yields an empty list.
            sql.Append(" WHERE MMOTC.MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");
            sql.Append(" AND MMOTC.MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            // The revision is bound as Int16, so only values from -32768 to 32767 can be asked
            // for.
            sql.Append(" AND MMOTC.MachineOperationRevision = @MachineOperationRevision");
            sql.Append(" AND MMOTC.MachineOperationMonth = @MachineOperationMonth");
            sql.Append(" AND MMOTC.MachineOperationYear = @MachineOperationYear");

            var param = new
            {
                MachineOperationYear = machineOperationYear,
                MachineOperationMonth = machineOperationMonth,
                MachineOperationRevision = machineOperationRevision,
                MachineOperationOrdererCategoryCode = machineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = machineOperationStandardCategoryCode
            };

            // When nothing matches, the result is an empty list rather than null. Because the SQL
            // has no ORDER BY, the order of the rows is not guaranteed.
            return Connection.Query<MachineOperationToCorrectionDBEntity>(sql.ToString(), param).ToList();
        }

        /// <summary>
        /// Insert マスタ：機械設備作業-補正メンテナンス登録
        /// </summary>
        /// <param name="entity">エンティティ</param>
        /// <returns>影響行数</returns>
        public int Insert(MachineOperationToCorrectionDBEntity entity)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("INSERT INTO C_MachineOperationsToCorrections");
            // No column list is given, so the nine values bind by position and must follow the
            // table's column order exactly; adding or reordering a table column breaks this
            // statement.
            sql.Append(" VALUES(");
            sql.Append(" @MachineOperationYear,");
            sql.Append(" @MachineOperationMonth,");
            sql.Append(" @MachineOperationRevision,");
            sql.Append(" @MachineOperationOrdererCategoryCode,");
            sql.Append(" @MachineOperationStandardCategoryCode,");
            sql.Append(" @MachineOperationCode,");
            sql.Append(" @CorrectionCode,");
            sql.Append(" @DefaultSetting,");
            sql.Append(" @DefaultSettingValue)");

            var param = new
            {
                MachineOperationYear = entity.MachineOperationYear,
                MachineOperationMonth = entity.MachineOperationMonth,
                MachineOperationRevision = entity.MachineOperationRevision,
                MachineOperationOrdererCategoryCode = entity.MachineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = entity.MachineOperationStandardCategoryCode,
                MachineOperationCode = entity.MachineOperationCode,
                CorrectionCode = entity.CorrectionCode,
                DefaultSetting = entity.DefaultSetting,
                DefaultSettingValue = entity.DefaultSettingValue
            };

            // Execute returns the affected row count, which is 1 for a stored row. A row the
            // database rejects surfaces as an exception from the driver rather than as a return of
            // 0.
            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// Delete 機械設備作業-補正メンテナンス削除
        /// </summary>
        /// <param name="machineOperationYear">機械設備作業年</param>
        /// <param name="machineOperationMonth">機械設備作業月</param>
        /// <param name="machineOperationRevision">機械設備作業改訂</param>
        /// <param name="machineOperationOrdererCategoryCode">機械設備作業発注区分コード</param>
        /// <param name="machineOperationStandardCategoryCode">機械設備作業規格区分コード</param>
        /// <returns>影響行数</returns>
        public int Delete(
            string machineOperationYear
            , string machineOperationMonth
            , Int16 machineOperationRevision
            , string machineOperationOrdererCategoryCode
            , string machineOperationStandardCategoryCode)
        {
            StringBuilder sql = new StringBuilder();
            // There is no MachineOperationCode condition, so the correction rows of every
            // operation code under these five keys go at once. A key combination with no rows
            // changes nothing and returns 0.
            sql.Append("DELETE FROM C_MachineOperationsToCorrections");
            sql.Append(" WHERE MachineOperationYear = @MachineOperationYear");
            sql.Append(" AND MachineOperationMonth = @MachineOperationMonth");
            sql.Append(" AND MachineOperationRevision = @MachineOperationRevision");
            sql.Append(" AND MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            sql.Append(" AND MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");

            var param = new
            {
                MachineOperationYear = machineOperationYear,
                MachineOperationMonth = machineOperationMonth,
                MachineOperationRevision = machineOperationRevision,
                MachineOperationOrdererCategoryCode = machineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = machineOperationStandardCategoryCode
            };

            return Connection.Execute(sql.ToString(), param);
        }
    }
}
