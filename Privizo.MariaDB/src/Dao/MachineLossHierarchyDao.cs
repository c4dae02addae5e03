/*
 * Reads, inserts and removes rows of M_MachineLossHierarchies. Each row carries Node, ParentNode,
 * ElementType, category fields, MachineLossCode and DisplayOrder under the four-part key of year,
 * month, revision and loss category code. Rows can be written in two ways. Insert writes a single
 * row from an entity with a positional VALUES list. Five stored-procedure methods (Categories1 to
 * Categories4 and MachineLosses) generate rows from ERA source data. All five take the same ten
 * arguments and differ only in the procedure name they call. Select reads only enabled rows, while
 * Delete removes everything under a key. Names are bound to placeholders and procedure parameters
 * by exact match.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 機械損失階層Dao
    /// </summary>
    public class MachineLossHierarchyDao : BaseDao
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">接続オブジェクト</param>
        public MachineLossHierarchyDao(MySqlConnection connection) : base(connection)
        {
        }

        #endregion

        #region パブリック属性

        #region INTERNAL属性

        /// <summary>
        /// SELECT機械損失階層
        /// </summary>
        /// <param name="machineLossYear">機械損失集計年</param>
        /// <param name="machineLossMonth">機械損失集計月</param>
        /// <param name="machineLossRevision">機械損失改訂番号</param>
        /// <param name="machineLossCategoryCode">機械損失カテゴリコード</param>
        /// <returns>機械損失階層集計Entityリスト</returns>
        public List<MachineLossHierarchyDBEntity> Select(string machineLossYear, string machineLossMonth, short machineLossRevision, string machineLossCategoryCode)
        {
            // Columns are aliased to the property names of MachineLossHierarchyDBEntity so that
            // Dapper can map each row by name.
            var sb = new StringBuilder();
            sb.Append("SELECT");
            sb.Append(" MMLH.MachineLossYear AS MachineLossYear,");
            sb.Append(" MMLH.MachineLossMonth AS MachineLossMonth,");
            sb.Append(" MMLH.MachineLossRevision AS MachineLossRevision,");
            sb.Append(" MMLH.MachineLossCategoryCode AS MachineLossCategoryCode,");
            // Node and ParentNode are returned as stored. This method neither checks that each
            // ParentNode exists nor orders the rows into a tree.
            sb.Append(" MMLH.Node AS Node,");
            sb.Append(" MMLH.ParentNode AS ParentNode,");
            sb.Append(" MMLH.ElementType AS ElementType,");
            sb.Append(" MMLH.CategoryCode AS CategoryCode,");
            sb.Append(" MMLH.CategoryName AS CategoryName,");
            sb.Append(" MMLH.MachineLossCode AS MachineLossCode,");
            // DisplayOrder is selected but not used for sorting, because the query has no ORDER
            // BY. Any ordering must be applied to the returned list.
            sb.Append(" MMLH.DisplayOrder AS DisplayOrder,");
            sb.Append(" MMLH.Enabled AS Enabled,");
            sb.Append(" MMLH.UpdateUserCode AS UpdateUserCode,");
            sb.Append(" MMLH.UpdateTimestamp AS UpdateTimestamp");
            sb.Append(" FROM M_MachineLossHierarchies MMLH");
            // Disabled hierarchy rows are skipped here, although Delete removes them too.
            sb.Append(" WHERE MMLH.Enabled = True");
            sb.Append(" AND MMLH.MachineLossCategoryCode = @MachineLossCategoryCode");
            sb.Append(" AND MMLH.MachineLossRevision = @MachineLossRevision");
            sb.Append(" AND MMLH.MachineLossMonth = @MachineLossMonth");
            sb.Append(" AND MMLH.MachineLossYear = @MachineLossYear");

            // The four members must match the @ placeholders above by name. Dapper ignores case
            // differences but not spelling differences.
            var parameters = new
            {
                MachineLossYear = machineLossYear,
                MachineLossMonth = machineLossMonth,
                MachineLossRevision = machineLossRevision,
                MachineLossCategoryCode = machineLossCategoryCode
            };

            // The rows are materialized into a List, which is empty when nothing matches.
            return this.Connection.Query<MachineLossHierarchyDBEntity>(sb.ToString(), parameters).ToList();
        }

        #endregion

        #region EXTERNAL属性

        /// <summary>
        /// INSERT機械損失階層情報
        /// </summary>
        /// <param name="entity">機械損失階層情報Entity</param>
        /// <returns>影響を受けた行数(0以上：正常, -1：エラー)</returns>
        public int Insert(MachineLossHierarchyDBEntity entity)
        {
            // The INSERT has no column list, so the values fill the table's columns by position.
            // The fourteen placeholders must stay in the same order as the columns of
            // M_MachineLossHierarchies. A column added to the table or reordered there breaks this
            // statement or shifts values into the wrong columns.
            var sb = new StringBuilder();
            sb.Append("INSERT INTO M_MachineLossHierarchies");
            // VALUES must contain exactly fourteen placeholders, one per table column, in table
            // order.
            sb.Append(" VALUES(");
            sb.Append(" @MachineLossYear,");
            sb.Append(" @MachineLossMonth,");
            sb.Append(" @MachineLossRevision,");
            sb.Append(" @MachineLossCategoryCode,");
            sb.Append(" @Node,");
            sb.Append(" @ParentNode,");
            sb.Append(" @ElementType,");
            sb.Append(" @CategoryCode,");
            sb.Append(" @CategoryName,");
            sb.Append(" @MachineLossCode,");
            sb.Append(" @DisplayOrder,");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp)");
            // Each member copies the entity property of the same name. A null reference-type
            // property is sent to the database as NULL.
            var parameters = new
            {
                MachineLossYear = entity.MachineLossYear,
                MachineLossMonth = entity.MachineLossMonth,
                MachineLossRevision = entity.MachineLossRevision,
                MachineLossCategoryCode = entity.MachineLossCategoryCode,
                Node = entity.Node,
                ParentNode = entity.ParentNode,
                ElementType = entity.ElementType,
                CategoryCode = entity.CategoryCode,
                CategoryName = entity.CategoryName,
                MachineLossCode = entity.MachineLossCode,
                DisplayOrder = entity.DisplayOrder,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp,
            };

            // A successful single-row insert reports 1 affected row.
            return this.Connection.Execute(sb.ToString(), parameters);
        }

        /// <summary>
        /// INSERT機械損失階層情報(ERAMachineLossCategories1から)
        /// </summary>
        /// <param name="machineLossYear">機械損失集計年</param>
        /// <param name="machineLossMonth">機械損失集計月</param>
        /// <param name="machineLossRevision">機械損失改訂番号</param>
        /// <param name="machineLossCategoryCode">機械損失カテゴリコード</param>
        /// <param name="eraMachineLossYear">年度機械損失集計年</param>
        /// <param name="eraMachineLossMonth">年度機械損失集計月</param>
        /// <param name="eraMachineLossRevision">年度機械損失改訂番号</param>
        /// <param name="eraMachineLossDistrictCode">年度機械損失地区コード</param>
        /// <param name="updateUserCode">更新ユーザコード</param>
        /// <param name="updateTimestamp">更新日</param>
        /// <returns>影響を受けた行数(0以上：正常, -1：エラー)</returns>
        public int InsertFromERAMachineLossCategories1(string machineLossYear, string machineLossMonth, short machineLossRevision, string machineLossCategoryCode, string eraMachineLossYear, string eraMachineLossMonth, short eraMachineLossRevision, string eraMachineLossDistrictCode, int updateUserCode, System.DateTime updateTimestamp)
        {
            // Categories1 through Categories4 and MachineLosses build the same ten-member
            // parameter set. The only difference between them is the procedure name, so the
            // procedure on the server decides which rows are generated.
            var procedureName = "InsertMachineLossHierarchiesFromERAMachineLossCategories1";
            var parameters = new
            {
                MachineLossYear = machineLossYear,
                MachineLossMonth = machineLossMonth,
                MachineLossRevision = machineLossRevision,
                MachineLossCategoryCode = machineLossCategoryCode,
                ERAMachineLossYear = eraMachineLossYear,
                ERAMachineLossMonth = eraMachineLossMonth,
                ERAMachineLossRevision = eraMachineLossRevision,
                ERAMachineLossDistrictCode = eraMachineLossDistrictCode,
                UpdateUserCode = updateUserCode,
                UpdateTimestamp = updateTimestamp,
            };
            // The procedure runs with a 1000-second timeout, and its name must exist on the server
            // under exactly this spelling.
            return this.Connection.Execute(procedureName, parameters, commandTimeout: 1000, commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// INSERT機械損失階層情報(ERAMachineLossCategories2から)
        /// </summary>
        /// <param name="machineLossYear">機械損失集計年</param>
        /// <param name="machineLossMonth">機械損失集計月</param>
        /// <param name="machineLossRevision">機械損失改訂番号</param>
        /// <param name="machineLossCategoryCode">機械損失カテゴリコード</param>
        /// <param name="eraMachineLossYear">年度機械損失集計年</param>
        /// <param name="eraMachineLossMonth">年度機械損失集計月</param>
        /// <param name="eraMachineLossRevision">年度機械損失改訂番号</param>
        /// <param name="eraMachineLossDistrictCode">年度機械損失地区コード</param>
        /// <param name="updateUserCode">更新ユーザコード</param>
        /// <param name="updateTimestamp">更新日</param>
        /// <returns>影響を受けた行数(0以上：正常, -1：エラー)</returns>
        public int InsertFromERAMachineLossCategories2(string machineLossYear, string machineLossMonth, short machineLossRevision, string machineLossCategoryCode, string eraMachineLossYear, string eraMachineLossMonth, short eraMachineLossRevision, string eraMachineLossDistrictCode, int updateUserCode, System.DateTime updateTimestamp)
        {
            // Same arguments as Categories1. Passing a different target key to one of these calls
            // puts its rows under a different key from the others, and Select and Delete would
            // then treat them separately.
            var procedureName = "InsertMachineLossHierarchiesFromERAMachineLossCategories2";
            var parameters = new
            {
                MachineLossYear = machineLossYear,
                MachineLossMonth = machineLossMonth,
                MachineLossRevision = machineLossRevision,
                MachineLossCategoryCode = machineLossCategoryCode,
                ERAMachineLossYear = eraMachineLossYear,
                ERAMachineLossMonth = eraMachineLossMonth,
                ERAMachineLossRevision = eraMachineLossRevision,
                ERAMachineLossDistrictCode = eraMachineLossDistrictCode,
                UpdateUserCode = updateUserCode,
                UpdateTimestamp = updateTimestamp,
            };
            // The timeout and command type are the same as in the other generator methods. Only
            // procedureName above changes.
            return this.Connection.Execute(procedureName, parameters, commandTimeout: 1000, commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// INSERT機械損失階層情報(ERAMachineLossCategories3から)
        /// </summary>
        /// <param name="machineLossYear">機械損失集計年</param>
        /// <param name="machineLossMonth">機械損失集計月</param>
        /// <param name="machineLossRevision">機械損失改訂番号</param>
        /// <param name="machineLossCategoryCode">機械損失カテゴリコード</param>
        /// <param name="eraMachineLossYear">年度機械損失集計年</param>
        /// <param name="eraMachineLossMonth">年度機械損失集計月</param>
        /// <param name="eraMachineLossRevision">年度機械損失改訂番号</param>
        /// <param name="eraMachineLossDistrictCode">年度機械損失地区コード</param>
        /// <param name="updateUserCode">更新ユーザコード</param>
        /// <param name="updateTimestamp">更新日</param>
        /// <returns>影響を受けた行数(0以上：正常, -1：エラー)</returns>
        public int InsertFromERAMachineLossCategories3(string machineLossYear, string machineLossMonth, short machineLossRevision, string machineLossCategoryCode, string eraMachineLossYear, string eraMachineLossMonth, short eraMachineLossRevision, string eraMachineLossDistrictCode, int updateUserCode, System.DateTime updateTimestamp)
        {
            // The number on the method name matches the number on the procedure name. A new level
            // would need a new method with a matching procedure.
            var procedureName = "InsertMachineLossHierarchiesFromERAMachineLossCategories3";
            var parameters = new
            {
                MachineLossYear = machineLossYear,
                MachineLossMonth = machineLossMonth,
                MachineLossRevision = machineLossRevision,
                MachineLossCategoryCode = machineLossCategoryCode,
                ERAMachineLossYear = eraMachineLossYear,
                ERAMachineLossMonth = eraMachineLossMonth,
                ERAMachineLossRevision = eraMachineLossRevision,
                ERAMachineLossDistrictCode = eraMachineLossDistrictCode,
                UpdateUserCode = updateUserCode,
                UpdateTimestamp = updateTimestamp,
            };
            // The result is the affected-row count the driver reports for this procedure call.
            return this.Connection.Execute(procedureName, parameters, commandTimeout: 1000, commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// INSERT機械損失階層情報(ERAMachineLossCategories4から)
        /// </summary>
        /// <param name="machineLossYear">機械損失集計年</param>
        /// <param name="machineLossMonth">機械損失集計月</param>
        /// <param name="machineLossRevision">機械損失改訂番号</param>
        /// <param name="machineLossCategoryCode">機械損失カテゴリコード</param>
        /// <param name="eraMachineLossYear">年度機械損失集計年</param>
        /// <param name="eraMachineLossMonth">年度機械損失集計月</param>
        /// <param name="eraMachineLossRevision">年度機械損失改訂番号</param>
        /// <param name="eraMachineLossDistrictCode">年度機械損失地区コード</param>
        /// <param name="updateUserCode">更新ユーザコード</param>
        /// <param name="updateTimestamp">更新日</param>
        /// <returns>影響を受けた行数(0以上：正常, -1：エラー)</returns>
        public int InsertFromERAMachineLossCategories4(string machineLossYear, string machineLossMonth, short machineLossRevision, string machineLossCategoryCode, string eraMachineLossYear, string eraMachineLossMonth, short eraMachineLossRevision, string eraMachineLossDistrictCode, int updateUserCode, System.DateTime updateTimestamp)
        {
            // The parameter names, including the ERA prefix and ERAMachineLossDistrictCode, must
            // match the names the procedure declares.
            var procedureName = "InsertMachineLossHierarchiesFromERAMachineLossCategories4";
            var parameters = new
            {
                MachineLossYear = machineLossYear,
                MachineLossMonth = machineLossMonth,
                MachineLossRevision = machineLossRevision,
                MachineLossCategoryCode = machineLossCategoryCode,
                ERAMachineLossYear = eraMachineLossYear,
                ERAMachineLossMonth = eraMachineLossMonth,
                ERAMachineLossRevision = eraMachineLossRevision,
                ERAMachineLossDistrictCode = eraMachineLossDistrictCode,
                UpdateUserCode = updateUserCode,
                UpdateTimestamp = updateTimestamp,
            };
            // This is a long-running call like the others, with the same 1000-second timeout.
            return this.Connection.Execute(procedureName, parameters, commandTimeout: 1000, commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// INSERT機械損失階層情報(ERAMachineLossesから)
        /// </summary>
        /// <param name="machineLossYear">機械損失集計年</param>
        /// <param name="machineLossMonth">機械損失集計月</param>
        /// <param name="machineLossRevision">機械損失改訂番号</param>
        /// <param name="machineLossCategoryCode">機械損失カテゴリコード</param>
        /// <param name="eraMachineLossYear">年度機械損失集計年</param>
        /// <param name="eraMachineLossMonth">年度機械損失集計月</param>
        /// <param name="eraMachineLossRevision">年度機械損失改訂番号</param>
        /// <param name="eraMachineLossDistrictCode">年度機械損失地区コード</param>
        /// <param name="updateUserCode">更新ユーザコード</param>
        /// <param name="updateTimestamp">更新日</param>
        /// <returns>影響を受けた行数(0以上：正常, -1：エラー)</returns>
        public int InsertFromERAMachineLosses(string machineLossYear, string machineLossMonth, short machineLossRevision, string machineLossCategoryCode, string eraMachineLossYear, string eraMachineLossMonth, short eraMachineLossRevision, string eraMachineLossDistrictCode, int updateUserCode, System.DateTime updateTimestamp)
        {
            // This procedure takes its source from ERAMachineLosses instead of a category table,
            // yet it is given the same key, source key and audit values as the four category
            // methods.
            var procedureName = "InsertMachineLossHierarchiesFromERAMachineLosses";
            var parameters = new
            {
                MachineLossYear = machineLossYear,
                MachineLossMonth = machineLossMonth,
                MachineLossRevision = machineLossRevision,
                MachineLossCategoryCode = machineLossCategoryCode,
                ERAMachineLossYear = eraMachineLossYear,
                ERAMachineLossMonth = eraMachineLossMonth,
                ERAMachineLossRevision = eraMachineLossRevision,
                ERAMachineLossDistrictCode = eraMachineLossDistrictCode,
                UpdateUserCode = updateUserCode,
                UpdateTimestamp = updateTimestamp,
            };
            // The result is the affected-row count the driver reports for this procedure call.
            return this.Connection.Execute(procedureName, parameters, commandTimeout: 1000, commandType: CommandType.StoredProcedure);
        }

        #endregion

        #region DELETE機械損失階層

        /// <summary>
        /// DELETE機械損失階層情報
        /// </summary>
        /// <param name="machineLossYear">機械損失集計年</param>
        /// <param name="machineLossMonth">機械損失集計月</param>
        /// <param name="machineLossRevision">機械損失改訂番号</param>
        /// <param name="machineLossCategoryCode">機械損失カテゴリコード</param>
        /// <returns>影響を受けた行数(0以上：正常, -1：エラー)</returns>
        public int Delete(string machineLossYear, string machineLossMonth, short machineLossRevision, string machineLossCategoryCode)
        {
            var sb = new StringBuilder();
            // Every hierarchy row under the key is removed, whether enabled or disabled, whatever
            // its Node, and whichever method inserted it.
            sb.Append("DELETE FROM M_MachineLossHierarchies");
            sb.Append(" WHERE MachineLossCategoryCode = @MachineLossCategoryCode");
            sb.Append(" AND MachineLossRevision = @MachineLossRevision");
            sb.Append(" AND MachineLossMonth = @MachineLossMonth");
            sb.Append(" AND MachineLossYear = @MachineLossYear");

            // Only the four key members are needed, because the condition uses nothing else.
            var parameters = new
            {
                MachineLossYear = machineLossYear,
                MachineLossMonth = machineLossMonth,
                MachineLossRevision = machineLossRevision,
                MachineLossCategoryCode = machineLossCategoryCode
            };
            return this.Connection.Execute(sb.ToString(), parameters);
        }
        #endregion

        #endregion
    }
}
