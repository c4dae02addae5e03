/*
 * Reads, adds and removes rows of M_MachineOperationConditionDeployments through the Connection
 * inherited from BaseDao, using Dapper to bind anonymous-object properties to the @-named
 * parameters of SQL built as text. Select returns every row under a five-part key of year, month,
 * revision, orderer category code and standard category code, so one call covers all machine
 * operation codes in that key. Delete narrows the same key to one MachineOperationCode and removes
 * every row under it, while Insert writes a single row per call. No state is kept between calls;
 * each method builds its own statement and runs it at once on the shared connection.
 */
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 機種工種工事条件値展開Dao
    /// </summary>
    public class MachineOperationConditionDeploymentDao
        : BaseDao
    {
        /// <summary>
        /// DB接続を渡して初期化
        /// </summary>
        /// <param name="connection">接続(接続、トランザクション情報を含む)</param>
        public MachineOperationConditionDeploymentDao(MySqlConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// 機種工種工事条件値展開情報取得
        /// </summary>
        /// <param name="machineOperationYear"></param>
        /// <param name="machineOperationMonth"></param>
        /// <param name="machineOperationRevision"></param>
        /// <param name="machineOperationOrdererCategoryCode"></param>
        /// <param name="machineOperationStandardCategoryCode"></param>
        /// <returns></returns>
        public List<MachineOperationConditionDeploymentDBEntity> Select(
            string machineOperationYear,
            string machineOperationMonth,
            short machineOperationRevision,
            string machineOperationOrdererCategoryCode,
            string machineOperationStandardCategoryCode
        )
        {
            // Each column is named explicitly, and Dapper maps every column onto the entity
            // property of the same name, so renaming a column here or a property on the entity
            // leaves that property at its default value.
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MOCD.MachineOperationYear,");
            sql.Append(" MOCD.MachineOperationMonth,");
            sql.Append(" MOCD.MachineOperationRevision,");
            sql.Append(" MOCD.MachineOperationOrdererCategoryCode,");
            sql.Append(" MOCD.MachineOperationStandardCategoryCode,");
            sql.Append(" MOCD.MachineOperationCode,");
            sql.Append(" MOCD.TargetPriceTableCode,");
            sql.Append(" MOCD.TargetPriceTableType,");
            sql.Append(" MOCD.TargetConditionCode,");
            sql.Append(" MOCD.TargetConditionItemCode,");
            sql.Append(" MOCD.TextInputValue,");
            sql.Append(" MOCD.BasicUnitPriceCode,");
            sql.Append(" MOCD.Name,");
            sql.Append(" MOCD.StandardName,");
            sql.Append(" MOCD.Unit,");
            sql.Append(" MOCD.Quantity,");
            sql.Append(" MOCD.UnitPrice,");
            sql.Append(" MOCD.Enabled,");
            sql.Append(" MOCD.UpdateUserCode,");
            sql.Append(" MOCD.UpdateTimestamp");
            sql.Append(" FROM M_MachineOperationConditionDeployments MOCD");
            // All five conditions are joined with AND and compared by equality, so a null argument
            // matches no row (NULL never equals a value in SQL) and the result is then an empty
            // list.
            sql.Append(" WHERE MOCD.MachineOperationYear = @MachineOperationYear");
            sql.Append(" AND MOCD.MachineOperationMonth = @MachineOperationMonth");
            sql.Append(" AND MOCD.MachineOperationRevision = @MachineOperationRevision");
            sql.Append(" AND MOCD.MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            sql.Append(" AND MOCD.MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");

            // Property names of this anonymous object must match the @ placeholders exactly,
            // because Dapper binds parameters by name; revision goes in as a short, the other four
            // as strings.
            var parameters = new
            {
                MachineOperationYear = machineOperationYear,
                MachineOperationMonth = machineOperationMonth,
                MachineOperationRevision = machineOperationRevision,
                MachineOperationOrdererCategoryCode = machineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = machineOperationStandardCategoryCode
            };

            // When nothing matches, Query yields an empty sequence, so callers get an empty list
            // rather than null.
            return Connection.Query<MachineOperationConditionDeploymentDBEntity>(sql.ToString(), parameters).ToList();
        }

        /// <summary>
        /// 機種工種工事条件値展開情報登録
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public int Insert(MachineOperationConditionDeploymentDBEntity entity)
        {
            var sql = new StringBuilder();
            // No column list follows the table name, so the twenty values are matched to the
            // table's columns by position; they must stay in the table's column order, the same
            // order Select reads them, and adding, removing or reordering a table column breaks
            // this statement until the list here is changed to match.
            sql.Append("INSERT INTO M_MachineOperationConditionDeployments");
            sql.Append(" VALUES (");
            sql.Append(" @MachineOperationYear,");
            sql.Append(" @MachineOperationMonth,");
            sql.Append(" @MachineOperationRevision,");
            sql.Append(" @MachineOperationOrdererCategoryCode,");
            sql.Append(" @MachineOperationStandardCategoryCode,");
            sql.Append(" @MachineOperationCode,");
            sql.Append(" @TargetPriceTableCode,");
            sql.Append(" @TargetPriceTableType,");
            sql.Append(" @TargetConditionCode,");
            sql.Append(" @TargetConditionItemCode,");
            sql.Append(" @TextInputValue,");
            sql.Append(" @BasicUnitPriceCode,");
            sql.Append(" @Name,");
            sql.Append(" @StandardName,");
            sql.Append(" @Unit,");
            sql.Append(" @Quantity,");
            sql.Append(" @UnitPrice,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            // Each member takes its name from the entity property, which is also the placeholder
            // name used above, so renaming a property must be mirrored in the SQL.
            var parameters = new
            {
                entity.MachineOperationYear,
                entity.MachineOperationMonth,
                entity.MachineOperationRevision,
                entity.MachineOperationOrdererCategoryCode,
                entity.MachineOperationStandardCategoryCode,
                entity.MachineOperationCode,
                entity.TargetPriceTableCode,
                entity.TargetPriceTableType,
                entity.TargetConditionCode,
                entity.TargetConditionItemCode,
                entity.TextInputValue,
                entity.BasicUnitPriceCode,
                entity.Name,
                entity.StandardName,
                entity.Unit,
                entity.Quantity,
                entity.UnitPrice,
                entity.Enabled,
                entity.UpdateUserCode,
                entity.UpdateTimestamp
            };

            // Execute returns the number of rows affected, 1 for a written row; if the table
            // rejects the row, for example on a duplicate key, the driver throws rather than
            // returning 0.
            return Connection.Execute(sql.ToString(), parameters);
        }

        /// <summary>
        /// 機種工種工事条件値展開情報削除
        /// </summary>
        /// <param name="machineOperationYear"></param>
        /// <param name="machineOperationMonth"></param>
        /// <param name="machineOperationRevision"></param>
        /// <param name="machineOperationOrdererCategoryCode"></param>
        /// <param name="machineOperationStandardCategoryCode"></param>
        /// <param name="machineOperationCode"></param>
        /// <returns></returns>
        public int Delete(
            string machineOperationYear,
            string machineOperationMonth,
            short machineOperationRevision,
            string machineOperationOrdererCategoryCode,
            string machineOperationStandardCategoryCode,
            string machineOperationCode
        )
        {
            var sql = new StringBuilder();
            sql.Append("DELETE FROM M_MachineOperationConditionDeployments");
            // Unlike Select, this WHERE also requires MachineOperationCode, so only rows of one
            // code within the five-part key are removed; there is no per-row condition, so every
            // row for that code goes at once.
            sql.Append(" WHERE MachineOperationYear = @MachineOperationYear");
            sql.Append(" AND MachineOperationMonth = @MachineOperationMonth");
            sql.Append(" AND MachineOperationRevision = @MachineOperationRevision");
            sql.Append(" AND MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            sql.Append(" AND MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");
            sql.Append(" AND MachineOperationCode = @MachineOperationCode");

            var parameters = new
            {
                MachineOperationYear = machineOperationYear,
                MachineOperationMonth = machineOperationMonth,
                MachineOperationRevision = machineOperationRevision,
                MachineOperationOrdererCategoryCode = machineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = machineOperationStandardCategoryCode,
                MachineOperationCode = machineOperationCode
            };

            // The returned count is the number of rows deleted and is 0 when none matched, which
            // this method does not treat as an error.
            return Connection.Execute(sql.ToString(), parameters);
        }
    }
}
