/*
 * Reads, adds and removes cell rows of M_MachineOperationCommonTableCells. Each row belongs to a
 * key of operation year, month, revision, orderer category code and standard category code, and is
 * identified by CommonTableCode and CommonTableCell. Each cell carries a type and a value. Select
 * returns every cell of every common table under the key. Delete works on a narrower scope: one
 * CommonTableCode within the key. Insert writes one cell per call through a positional VALUES
 * list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 機械運転共通表セルDao
    /// </summary>
    public class MachineOperationCommonTableCellDao : BaseDao
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">接続オブジェクト</param>
        public MachineOperationCommonTableCellDao(MySqlConnection connection) : base(connection)
        {
        }

        #endregion

        #region パブリック属性

        #region INTERNAL属性

        /// <summary>
        /// SELECT機械運転共通表セル情報
        /// </summary>
        /// <param name="machineOperationYear">機械運転集計年</param>
        /// <param name="machineOperationMonth">機械運転集計月</param>
        /// <param name="machineOperationRevision">機械運転改訂番号</param>
        /// <param name="machineOperationOrdererCategoryCode">機械運転指示者区分コード</param>
        /// <param name="machineOperationStandardCategoryCode">機械運転規格区分コード</param>
        /// <returns>機械運転共通表セル情報Entityリスト</returns>
        public List<MachineOperationCommonTableCellDBEntity> Select(string machineOperationYear, string machineOperationMonth, short machineOperationRevision, string machineOperationOrdererCategoryCode, string machineOperationStandardCategoryCode)
        {
            // No aliases are used because each selected column has the same name as its
            // MachineOperationCommonTableCellDBEntity property, which is all Dapper needs to map
            // it.
            var sb = new StringBuilder();
            sb.Append("SELECT");
            sb.Append(" MachineOperationYear,");
            sb.Append(" MachineOperationMonth,");
            sb.Append(" MachineOperationRevision,");
            sb.Append(" MachineOperationOrdererCategoryCode,");
            sb.Append(" MachineOperationStandardCategoryCode,");
            sb.Append(" CommonTableCode,");
            sb.Append(" CommonTableCell,");
            sb.Append(" CommonTableCellType,");
            sb.Append(" CommonTableCellValue,");
            sb.Append(" Enabled,");
            sb.Append(" UpdateUserCode,");
            sb.Append(" UpdateTimestamp");
            sb.Append(" FROM M_MachineOperationCommonTableCells");
            // There is no Enabled condition here, unlike the machine-loss selects, so disabled
            // cells are returned as well. The caller sees each cell's Enabled value on the entity.
            sb.Append(" WHERE MachineOperationYear = @MachineOperationYear");
            sb.Append(" AND MachineOperationMonth = @MachineOperationMonth");
            sb.Append(" AND MachineOperationRevision = @MachineOperationRevision");
            sb.Append(" AND MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            sb.Append(" AND MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");

            // All five members must match the @ placeholders by name. The revision is a short and
            // the rest are strings.
            var parameters = new
            {
                MachineOperationYear = machineOperationYear,
                MachineOperationMonth = machineOperationMonth,
                MachineOperationRevision = machineOperationRevision,
                MachineOperationOrdererCategoryCode = machineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = machineOperationStandardCategoryCode
            };

            // Dapper creates one entity per cell row, and ToList collects them into a List. Cells
            // of every CommonTableCode under the key come back together, with no ordering.
            return this.Connection.Query<MachineOperationCommonTableCellDBEntity>(sb.ToString(), parameters).ToList();
        }

        #endregion

        #region EXTERNAL属性

        /// <summary>
        /// INSERT機械運転共通表情報
        /// </summary>
        /// <param name="entity">機械運転共通表情報Entity</param>
        /// <returns>影響を受けた行数(0以上：正常, -1：エラー)</returns>
        public int Insert(MachineOperationCommonTableCellDBEntity entity)
        {
            var sb = new StringBuilder();
            // The INSERT has no column list, so the twelve placeholders fill the columns by
            // position. Their order must match the order of the table's columns.
            sb.Append("INSERT INTO M_MachineOperationCommonTableCells");
            sb.Append(" VALUES ");
            sb.Append("(@MachineOperationYear,");
            sb.Append(" @MachineOperationMonth,");
            sb.Append(" @MachineOperationRevision,");
            sb.Append(" @MachineOperationOrdererCategoryCode,");
            sb.Append(" @MachineOperationStandardCategoryCode,");
            sb.Append(" @CommonTableCode,");
            sb.Append(" @CommonTableCell,");
            sb.Append(" @CommonTableCellType,");
            sb.Append(" @CommonTableCellValue,");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp)");

            // Every member is copied from the entity property of the same name. A null string
            // property is sent as NULL.
            var parameters = new
            {
                MachineOperationYear = entity.MachineOperationYear,
                MachineOperationMonth = entity.MachineOperationMonth,
                MachineOperationRevision = entity.MachineOperationRevision,
                MachineOperationOrdererCategoryCode = entity.MachineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = entity.MachineOperationStandardCategoryCode,
                CommonTableCode = entity.CommonTableCode,
                CommonTableCell = entity.CommonTableCell,
                CommonTableCellType = entity.CommonTableCellType,
                CommonTableCellValue = entity.CommonTableCellValue,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp,
            };

            // A successful single-cell insert reports 1 affected row. Writing a whole table takes
            // one call per cell.
            return this.Connection.Execute(sb.ToString(), parameters);
        }
        #endregion

        #region DELETE機械運転共通表

        /// <summary>
        /// DELETE機械運転共通表情報
        /// </summary>
        /// <param name="machineOperationYear">機械運転集計年</param>
        /// <param name="machineOperationMonth">機械運転集計月</param>
        /// <param name="machineOperationRevision">機械運転改訂番号</param>
        /// <param name="machineOperationOrdererCategoryCode">機械運転指示者区分コード</param>
        /// <param name="machineOperationStandardCategoryCode">機械運転規格区分コード</param>
        /// <param name="commonTableCode">共通表コード</param>
        /// <returns>影響を受けた行数(0以上：正常, -1：エラー)</returns>
        public int Delete(string machineOperationYear, string machineOperationMonth, short machineOperationRevision, string machineOperationOrdererCategoryCode, string machineOperationStandardCategoryCode, string commonTableCode)
        {
            var sb = new StringBuilder();
            // Adding CommonTableCode to the condition limits the delete to one common table's
            // cells under the key. Cells of other tables under the same key stay. Enabled is not
            // checked, so disabled cells are removed too.
            sb.Append("DELETE FROM M_MachineOperationCommonTableCells");
            sb.Append(" WHERE MachineOperationYear = @MachineOperationYear");
            sb.Append(" AND MachineOperationMonth = @MachineOperationMonth");
            sb.Append(" AND MachineOperationRevision = @MachineOperationRevision");
            sb.Append(" AND MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            sb.Append(" AND MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");
            sb.Append(" AND CommonTableCode = @CommonTableCode");

            // CommonTableCode is the extra sixth member, matching the @CommonTableCode placeholder
            // in the condition.
            var parameters = new
            {
                MachineOperationYear = machineOperationYear,
                MachineOperationMonth = machineOperationMonth,
                MachineOperationRevision = machineOperationRevision,
                MachineOperationOrdererCategoryCode = machineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = machineOperationStandardCategoryCode,
                CommonTableCode = commonTableCode
            };
            // The result is the number of cells removed, and 0 when that table has no cells under
            // the key.
            return this.Connection.Execute(sb.ToString(), parameters);
        }
        #endregion

        #endregion
    }
}
