/*
 * Reads, inserts and deletes rows of M_BasicUnitPriceHierarchies for one key made of year, month,
 * revision and unit-price category code, all through Dapper on the MySqlConnection given to
 * BaseDao. Rows are either written directly from a list of entities or generated inside the
 * database by stored procedures. Each stored-procedure method receives the target key, a source
 * year, month, revision and district code (plus a magazine code for some ERA calls), and the
 * update user and timestamp. Select returns only enabled rows for a key, while Delete removes
 * every row for that key whatever its Enabled value. The class keeps no state of its own: each
 * method builds its command, sends it and returns the result immediately.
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
    /// 基礎物件単価_M_積上げ階層情報
    /// </summary>
    public sealed class BasicUnitPriceHierarchyDao : BaseDao
    {
        /// <summary>
        /// The connection goes to BaseDao, and every query and command in this class runs through
        /// the Connection property read from there.
        /// </summary>
        public BasicUnitPriceHierarchyDao(MySqlConnection connection) : base(connection) { }

        #region Select
        /// <summary>
        /// Returns the enabled hierarchy rows that match all four key values, read into a list.
        /// Dapper fills each BasicUnitPriceHierarchyDBEntity by matching column aliases to property
        /// names, so if an alias is renamed without its property, that property stays at its
        /// default. When no row matches, the result is an empty list rather than null. The query
        /// has no ORDER BY, so rows come back in whatever order the server returns them, and
        /// callers that need Node or DisplayOrder order must sort the list themselves.
        /// </summary>
        public List<BasicUnitPriceHierarchyDBEntity> Select(
            string basicUnitPriceYear,
            string basicUnitPriceMonth,
            short basicUnitPriceRevision,
            string basicUnitPriceCategoryCode)
        {
            // The SQL text is fixed. Only the parameter values change between calls, so the key
            // values never become part of the statement text.
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append("SELECT");
            sqlBuilder.Append(" MBUPH.BasicUnitPriceYear AS BasicUnitPriceYear,");
            sqlBuilder.Append(" MBUPH.BasicUnitPriceMonth AS BasicUnitPriceMonth,");
            sqlBuilder.Append(" MBUPH.BasicUnitPriceRevision AS BasicUnitPriceRevision,");
            sqlBuilder.Append(" MBUPH.BasicUnitPriceCategoryCode AS BasicUnitPriceCategoryCode,");
            sqlBuilder.Append(" MBUPH.Node AS Node,");
            sqlBuilder.Append(" MBUPH.ParentNode AS ParentNode,");
            sqlBuilder.Append(" MBUPH.ElementType AS ElementType,");
            sqlBuilder.Append(" MBUPH.CategoryCode AS CategoryCode,");
            sqlBuilder.Append(" MBUPH.CategoryName AS CategoryName,");
            sqlBuilder.Append(" MBUPH.BasicUnitPriceCode AS BasicUnitPriceCode,");
            sqlBuilder.Append(" MBUPH.DisplayOrder AS DisplayOrder,");
            sqlBuilder.Append(" MBUPH.Enabled AS Enabled,");
            sqlBuilder.Append(" MBUPH.UpdateUserCode AS UpdateUserCode,");
            sqlBuilder.Append(" MBUPH.UpdateTimestamp AS UpdateTimestamp");
            sqlBuilder.Append(" FROM M_BasicUnitPriceHierarchies MBUPH");
            // Disabled rows are filtered out here. As a result, Select can miss rows that Delete
            // would still remove for the same key.
            sqlBuilder.Append(" WHERE MBUPH.Enabled = True");
            // Each @ placeholder is filled from the property of the same name on the anonymous
            // object below, so a placeholder and its property must be renamed together.
            sqlBuilder.Append(" AND MBUPH.BasicUnitPriceCategoryCode = @BasicUnitPriceCategoryCode");
            sqlBuilder.Append(" AND MBUPH.BasicUnitPriceRevision = @BasicUnitPriceRevision");
            sqlBuilder.Append(" AND MBUPH.BasicUnitPriceMonth = @BasicUnitPriceMonth");
            sqlBuilder.Append(" AND MBUPH.BasicUnitPriceYear = @BasicUnitPriceYear");

            // The property names here are what bind the placeholders; the C# argument names play
            // no part in binding.
            var param = new
            {
                BasicUnitPriceYear = basicUnitPriceYear,
                BasicUnitPriceMonth = basicUnitPriceMonth,
                BasicUnitPriceRevision = basicUnitPriceRevision,
                BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode,
            };

            // ToList copies Dapper's results into a List, matching the declared return type.
            return Connection.Query<BasicUnitPriceHierarchyDBEntity>(sqlBuilder.ToString(), param).ToList();
        }
        #endregion

        #region Insert
        /// <summary>
        /// Inserts every entity in the list using one parameterized statement. When Dapper's
        /// Execute gets a sequence, it runs the statement once per element, binding that entity's
        /// properties by the @ names, and returns the sum of affected rows. For example, three
        /// entities inserting one row each return 3. An empty list runs nothing and returns 0.
        /// </summary>
        public int Insert(IList<BasicUnitPriceHierarchyDBEntity> entities)
        {
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append("INSERT INTO M_BasicUnitPriceHierarchies");
            // The statement has no column list, so its fourteen values are matched by position to
            // the table's column order. If a table column is added, removed or reordered, this
            // insert breaks or writes values into the wrong columns until this list is changed to
            // match.
            sqlBuilder.Append(" VALUES(");
            sqlBuilder.Append(" @BasicUnitPriceYear,");
            sqlBuilder.Append(" @BasicUnitPriceMonth,");
            sqlBuilder.Append(" @BasicUnitPriceRevision,");
            sqlBuilder.Append(" @BasicUnitPriceCategoryCode,");
            sqlBuilder.Append(" @Node,");
            sqlBuilder.Append(" @ParentNode,");
            sqlBuilder.Append(" @ElementType,");
            sqlBuilder.Append(" @CategoryCode,");
            sqlBuilder.Append(" @CategoryName,");
            sqlBuilder.Append(" @BasicUnitPriceCode,");
            sqlBuilder.Append(" @DisplayOrder,");
            sqlBuilder.Append(" @Enabled,");
            sqlBuilder.Append(" @UpdateUserCode,");
            sqlBuilder.Append(" @UpdateTimestamp)");

            // The entities themselves are the parameter source, so each entity type must expose a
            // property for every @ name used above.
            return Connection.Execute(sqlBuilder.ToString(), entities);
        }

        /// <summary>
        /// Has the database create hierarchy rows for the target key by calling the stored
        /// procedure InsertBasicUnitPriceHierarchiesFromCRIBasicUnitPriceCategories1, with the cri
        /// year, month, revision and district code as its source. The procedure, not this method,
        /// decides which rows are created and whether existing rows for the key are touched. The
        /// method only returns the affected-row count the provider reports for the call.
        /// </summary>
        public int InsertFromCRIBasicUnitPriceCategories1(
            string basicUnitPriceYear,
            string basicUnitPriceMonth,
            short basicUnitPriceRevision,
            string basicUnitPriceCategoryCode,
            string criBasicUnitPriceYear,
            string criBasicUnitPriceMonth,
            short criBasicUnitPriceRevision,
            string criBasicUnitPriceDistrictCode,
            int updateUserCode,
            System.DateTime updateTimestamp)
        {
            // Because the command type is StoredProcedure, this string is used as a procedure
            // name, not as SQL text, so it must exactly match the procedure's name in the
            // database.
            var sql = "InsertBasicUnitPriceHierarchiesFromCRIBasicUnitPriceCategories1";

            // Dapper binds each property as a procedure parameter of the same name. The cri
            // arguments are sent under the StdEnabled names, so those names are what the
            // procedure's declared parameters must match.
            var param = new
            {
                BasicUnitPriceYear = basicUnitPriceYear,
                BasicUnitPriceMonth = basicUnitPriceMonth,
                BasicUnitPriceRevision = basicUnitPriceRevision,
                BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode,
                StdEnabledBasicUnitPriceYear = criBasicUnitPriceYear,
                StdEnabledBasicUnitPriceMonth = criBasicUnitPriceMonth,
                StdEnabledBasicUnitPriceRevision = criBasicUnitPriceRevision,
                StdEnabledBasicUnitPriceDistrictCode = criBasicUnitPriceDistrictCode,
                UpdateUserCode = updateUserCode,
                UpdateTimestamp = updateTimestamp
            };

            // Dapper's commandTimeout is in seconds, so this call may run for up to 1000 seconds
            // before the provider abandons it, much longer than the plain statements in this class
            // are given.
            return Connection.Execute(sql, param, commandTimeout: 1000, commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// Takes the same arguments and binds the same parameters as
        /// InsertFromCRIBasicUnitPriceCategories1. Only the procedure differs, so the rows this
        /// call adds are defined by InsertBasicUnitPriceHierarchiesFromCRIBasicUnitPriceCategories2
        /// in the database.
        /// </summary>
        public int InsertFromCRIBasicUnitPriceCategories2(
            string basicUnitPriceYear,
            string basicUnitPriceMonth,
            short basicUnitPriceRevision,
            string basicUnitPriceCategoryCode,
            string criBasicUnitPriceYear,
            string criBasicUnitPriceMonth,
            short criBasicUnitPriceRevision,
            string criBasicUnitPriceDistrictCode,
            int updateUserCode,
            System.DateTime updateTimestamp)
        {
            // As in the other procedure calls, this name must match the database object exactly.
            var sql = "InsertBasicUnitPriceHierarchiesFromCRIBasicUnitPriceCategories2";

            var param = new
            {
                BasicUnitPriceYear = basicUnitPriceYear,
                BasicUnitPriceMonth = basicUnitPriceMonth,
                BasicUnitPriceRevision = basicUnitPriceRevision,
                BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode,
                StdEnabledBasicUnitPriceYear = criBasicUnitPriceYear,
                StdEnabledBasicUnitPriceMonth = criBasicUnitPriceMonth,
                StdEnabledBasicUnitPriceRevision = criBasicUnitPriceRevision,
                StdEnabledBasicUnitPriceDistrictCode = criBasicUnitPriceDistrictCode,
                UpdateUserCode = updateUserCode,
                UpdateTimestamp = updateTimestamp
            };

            return Connection.Execute(sql, param, commandTimeout: 1000, commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// Sends the same key, cri source values and update user and timestamp as the two calls
        /// above, this time to InsertBasicUnitPriceHierarchiesFromCRIBasicUnitPriceCategories3,
        /// which decides which rows it adds.
        /// </summary>
        public int InsertFromCRIBasicUnitPriceCategories3(
            string basicUnitPriceYear,
            string basicUnitPriceMonth,
            short basicUnitPriceRevision,
            string basicUnitPriceCategoryCode,
            string criBasicUnitPriceYear,
            string criBasicUnitPriceMonth,
            short criBasicUnitPriceRevision,
            string criBasicUnitPriceDistrictCode,
            int updateUserCode,
            System.DateTime updateTimestamp)
        {
            var sql = "InsertBasicUnitPriceHierarchiesFromCRIBasicUnitPriceCategories3";

            var param = new
            {
                BasicUnitPriceYear = basicUnitPriceYear,
                BasicUnitPriceMonth = basicUnitPriceMonth,
                BasicUnitPriceRevision = basicUnitPriceRevision,
                BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode,
                StdEnabledBasicUnitPriceYear = criBasicUnitPriceYear,
                StdEnabledBasicUnitPriceMonth = criBasicUnitPriceMonth,
                StdEnabledBasicUnitPriceRevision = criBasicUnitPriceRevision,
                StdEnabledBasicUnitPriceDistrictCode = criBasicUnitPriceDistrictCode,
                UpdateUserCode = updateUserCode,
                UpdateTimestamp = updateTimestamp
            };

            return Connection.Execute(sql, param, commandTimeout: 1000, commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// Sends the same CRI parameter set to
        /// InsertBasicUnitPriceHierarchiesFromCRIBasicUnitPrices, and returns the affected-row
        /// count reported for that procedure.
        /// </summary>
        public int InsertFromCRIBasicUnitPrices(
            string basicUnitPriceYear,
            string basicUnitPriceMonth,
            short basicUnitPriceRevision,
            string basicUnitPriceCategoryCode,
            string criBasicUnitPriceYear,
            string criBasicUnitPriceMonth,
            short criBasicUnitPriceRevision,
            string criBasicUnitPriceDistrictCode,
            int updateUserCode,
            System.DateTime updateTimestamp)
        {
            var sql = "InsertBasicUnitPriceHierarchiesFromCRIBasicUnitPrices";

            var param = new
            {
                BasicUnitPriceYear = basicUnitPriceYear,
                BasicUnitPriceMonth = basicUnitPriceMonth,
                BasicUnitPriceRevision = basicUnitPriceRevision,
                BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode,
                StdEnabledBasicUnitPriceYear = criBasicUnitPriceYear,
                StdEnabledBasicUnitPriceMonth = criBasicUnitPriceMonth,
                StdEnabledBasicUnitPriceRevision = criBasicUnitPriceRevision,
                StdEnabledBasicUnitPriceDistrictCode = criBasicUnitPriceDistrictCode,
                UpdateUserCode = updateUserCode,
                UpdateTimestamp = updateTimestamp
            };

            return Connection.Execute(sql, param, commandTimeout: 1000, commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// The ERA calls take one more argument than the CRI ones, eraMagazineCode, which is sent
        /// as StdEnabledMagazineCode. The other era values go under the same StdEnabled names the
        /// CRI calls use, and the procedure
        /// InsertBasicUnitPriceHierarchiesFromERABasicUnitPriceCategories1 decides the rows
        /// created.
        /// </summary>
        public int InsertFromERABasicUnitPriceCategories1(
            string basicUnitPriceYear,
            string basicUnitPriceMonth,
            short basicUnitPriceRevision,
            string basicUnitPriceCategoryCode,
            string eraBasicUnitPriceYear,
            string eraBasicUnitPriceMonth,
            short eraBasicUnitPriceRevision,
            string eraBasicUnitPriceDistrictCode,
            string eraMagazineCode,
            int updateUserCode,
            System.DateTime updateTimestamp)
        {
            var sql = "InsertBasicUnitPriceHierarchiesFromERABasicUnitPriceCategories1";

            // This object has eleven properties, one more than the CRI calls, so the procedure is
            // called with StdEnabledMagazineCode as an extra named parameter.
            var param = new
            {
                BasicUnitPriceYear = basicUnitPriceYear,
                BasicUnitPriceMonth = basicUnitPriceMonth,
                BasicUnitPriceRevision = basicUnitPriceRevision,
                BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode,
                StdEnabledBasicUnitPriceYear = eraBasicUnitPriceYear,
                StdEnabledBasicUnitPriceMonth = eraBasicUnitPriceMonth,
                StdEnabledBasicUnitPriceRevision = eraBasicUnitPriceRevision,
                StdEnabledBasicUnitPriceDistrictCode = eraBasicUnitPriceDistrictCode,
                StdEnabledMagazineCode = eraMagazineCode,
                UpdateUserCode = updateUserCode,
                UpdateTimestamp = updateTimestamp
            };

            return Connection.Execute(sql, param, commandTimeout: 1000, commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// Has the same arguments and bindings as InsertFromERABasicUnitPriceCategories1, magazine
        /// code included. Only the procedure name differs.
        /// </summary>
        public int InsertFromERABasicUnitPriceCategories2(
            string basicUnitPriceYear,
            string basicUnitPriceMonth,
            short basicUnitPriceRevision,
            string basicUnitPriceCategoryCode,
            string eraBasicUnitPriceYear,
            string eraBasicUnitPriceMonth,
            short eraBasicUnitPriceRevision,
            string eraBasicUnitPriceDistrictCode,
            string eraMagazineCode,
            int updateUserCode,
            System.DateTime updateTimestamp)
        {
            var sql = "InsertBasicUnitPriceHierarchiesFromERABasicUnitPriceCategories2";

            var param = new
            {
                BasicUnitPriceYear = basicUnitPriceYear,
                BasicUnitPriceMonth = basicUnitPriceMonth,
                BasicUnitPriceRevision = basicUnitPriceRevision,
                BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode,
                StdEnabledBasicUnitPriceYear = eraBasicUnitPriceYear,
                StdEnabledBasicUnitPriceMonth = eraBasicUnitPriceMonth,
                StdEnabledBasicUnitPriceRevision = eraBasicUnitPriceRevision,
                StdEnabledBasicUnitPriceDistrictCode = eraBasicUnitPriceDistrictCode,
                StdEnabledMagazineCode = eraMagazineCode,
                UpdateUserCode = updateUserCode,
                UpdateTimestamp = updateTimestamp
            };

            return Connection.Execute(sql, param, commandTimeout: 1000, commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// Has the same ERA parameter set again, sent to
        /// InsertBasicUnitPriceHierarchiesFromERABasicUnitPriceCategories3 with the same
        /// 1000-second timeout.
        /// </summary>
        public int InsertFromERABasicUnitPriceCategories3(
            string basicUnitPriceYear,
            string basicUnitPriceMonth,
            short basicUnitPriceRevision,
            string basicUnitPriceCategoryCode,
            string eraBasicUnitPriceYear,
            string eraBasicUnitPriceMonth,
            short eraBasicUnitPriceRevision,
            string eraBasicUnitPriceDistrictCode,
            string eraMagazineCode,
            int updateUserCode,
            System.DateTime updateTimestamp)
        {
            var sql = "InsertBasicUnitPriceHierarchiesFromERABasicUnitPriceCategories3";

            var param = new
            {
                BasicUnitPriceYear = basicUnitPriceYear,
                BasicUnitPriceMonth = basicUnitPriceMonth,
                BasicUnitPriceRevision = basicUnitPriceRevision,
                BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode,
                StdEnabledBasicUnitPriceYear = eraBasicUnitPriceYear,
                StdEnabledBasicUnitPriceMonth = eraBasicUnitPriceMonth,
                StdEnabledBasicUnitPriceRevision = eraBasicUnitPriceRevision,
                StdEnabledBasicUnitPriceDistrictCode = eraBasicUnitPriceDistrictCode,
                StdEnabledMagazineCode = eraMagazineCode,
                UpdateUserCode = updateUserCode,
                UpdateTimestamp = updateTimestamp
            };

            return Connection.Execute(sql, param, commandTimeout: 1000, commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// Sends the ERA parameter set, including the magazine code, to
        /// InsertBasicUnitPriceHierarchiesFromERABasicUnitPrices and returns the affected-row count
        /// reported for it.
        /// </summary>
        public int InsertFromERABasicUnitPrices(
            string basicUnitPriceYear,
            string basicUnitPriceMonth,
            short basicUnitPriceRevision,
            string basicUnitPriceCategoryCode,
            string eraBasicUnitPriceYear,
            string eraBasicUnitPriceMonth,
            short eraBasicUnitPriceRevision,
            string eraBasicUnitPriceDistrictCode,
            string eraMagazineCode,
            int updateUserCode,
            System.DateTime updateTimestamp)
        {
            var sql = "InsertBasicUnitPriceHierarchiesFromERABasicUnitPrices";

            var param = new
            {
                BasicUnitPriceYear = basicUnitPriceYear,
                BasicUnitPriceMonth = basicUnitPriceMonth,
                BasicUnitPriceRevision = basicUnitPriceRevision,
                BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode,
                StdEnabledBasicUnitPriceYear = eraBasicUnitPriceYear,
                StdEnabledBasicUnitPriceMonth = eraBasicUnitPriceMonth,
                StdEnabledBasicUnitPriceRevision = eraBasicUnitPriceRevision,
                StdEnabledBasicUnitPriceDistrictCode = eraBasicUnitPriceDistrictCode,
                StdEnabledMagazineCode = eraMagazineCode,
                UpdateUserCode = updateUserCode,
                UpdateTimestamp = updateTimestamp
            };

            return Connection.Execute(sql, param, commandTimeout: 1000, commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// The machine-loss calls take an era machine-loss year, month, revision and district code
        /// as their source instead of unit-price values, and take no magazine code. The rows
        /// created are defined by InsertBasicUnitPriceHierarchiesFromERAMachineLossCategories1.
        /// </summary>
        public int InsertFromERAMachineLossCategories1(
            string basicUnitPriceYear,
            string basicUnitPriceMonth,
            short basicUnitPriceRevision,
            string basicUnitPriceCategoryCode,
            string eraMachineLossYear,
            string eraMachineLossMonth,
            short eraMachineLossRevision,
            string eraMachineLossDistrictCode,
            int updateUserCode,
            System.DateTime updateTimestamp)
        {
            var sql = "InsertBasicUnitPriceHierarchiesFromERAMachineLossCategories1";

            // The district code argument is sent under the parameter name
            // StdEnabledMachineLosShopCode. The procedure's parameter is matched by that exact
            // name, not by the argument's name.
            var param = new
            {
                BasicUnitPriceYear = basicUnitPriceYear,
                BasicUnitPriceMonth = basicUnitPriceMonth,
                BasicUnitPriceRevision = basicUnitPriceRevision,
                BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode,
                StdEnabledMachineLossYear = eraMachineLossYear,
                StdEnabledMachineLossMonth = eraMachineLossMonth,
                StdEnabledMachineLossRevision = eraMachineLossRevision,
                StdEnabledMachineLosShopCode = eraMachineLossDistrictCode,
                UpdateUserCode = updateUserCode,
                UpdateTimestamp = updateTimestamp
            };

            return Connection.Execute(sql, param, commandTimeout: 1000, commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// Has the same machine-loss arguments and bindings as InsertFromERAMachineLossCategories1,
        /// and calls the procedure numbered 2.
        /// </summary>
        public int InsertFromERAMachineLossCategories2(
            string basicUnitPriceYear,
            string basicUnitPriceMonth,
            short basicUnitPriceRevision,
            string basicUnitPriceCategoryCode,
            string eraMachineLossYear,
            string eraMachineLossMonth,
            short eraMachineLossRevision,
            string eraMachineLossDistrictCode,
            int updateUserCode,
            System.DateTime updateTimestamp)
        {
            var sql = "InsertBasicUnitPriceHierarchiesFromERAMachineLossCategories2";

            var param = new
            {
                BasicUnitPriceYear = basicUnitPriceYear,
                BasicUnitPriceMonth = basicUnitPriceMonth,
                BasicUnitPriceRevision = basicUnitPriceRevision,
                BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode,
                StdEnabledMachineLossYear = eraMachineLossYear,
                StdEnabledMachineLossMonth = eraMachineLossMonth,
                StdEnabledMachineLossRevision = eraMachineLossRevision,
                StdEnabledMachineLosShopCode = eraMachineLossDistrictCode,
                UpdateUserCode = updateUserCode,
                UpdateTimestamp = updateTimestamp
            };

            return Connection.Execute(sql, param, commandTimeout: 1000, commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// Has the same machine-loss parameter set, sent to the procedure numbered 3.
        /// </summary>
        public int InsertFromERAMachineLossCategories3(
            string basicUnitPriceYear,
            string basicUnitPriceMonth,
            short basicUnitPriceRevision,
            string basicUnitPriceCategoryCode,
            string eraMachineLossYear,
            string eraMachineLossMonth,
            short eraMachineLossRevision,
            string eraMachineLossDistrictCode,
            int updateUserCode,
            System.DateTime updateTimestamp)
        {
            var sql = "InsertBasicUnitPriceHierarchiesFromERAMachineLossCategories3";

            var param = new
            {
                BasicUnitPriceYear = basicUnitPriceYear,
                BasicUnitPriceMonth = basicUnitPriceMonth,
                BasicUnitPriceRevision = basicUnitPriceRevision,
                BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode,
                StdEnabledMachineLossYear = eraMachineLossYear,
                StdEnabledMachineLossMonth = eraMachineLossMonth,
                StdEnabledMachineLossRevision = eraMachineLossRevision,
                StdEnabledMachineLosShopCode = eraMachineLossDistrictCode,
                UpdateUserCode = updateUserCode,
                UpdateTimestamp = updateTimestamp
            };

            return Connection.Execute(sql, param, commandTimeout: 1000, commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// Has the same machine-loss parameter set, sent to the procedure numbered 4. It is the
        /// last of the numbered category calls.
        /// </summary>
        public int InsertFromERAMachineLossCategories4(
            string basicUnitPriceYear,
            string basicUnitPriceMonth,
            short basicUnitPriceRevision,
            string basicUnitPriceCategoryCode,
            string eraMachineLossYear,
            string eraMachineLossMonth,
            short eraMachineLossRevision,
            string eraMachineLossDistrictCode,
            int updateUserCode,
            System.DateTime updateTimestamp)
        {
            var sql = "InsertBasicUnitPriceHierarchiesFromERAMachineLossCategories4";

            var param = new
            {
                BasicUnitPriceYear = basicUnitPriceYear,
                BasicUnitPriceMonth = basicUnitPriceMonth,
                BasicUnitPriceRevision = basicUnitPriceRevision,
                BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode,
                StdEnabledMachineLossYear = eraMachineLossYear,
                StdEnabledMachineLossMonth = eraMachineLossMonth,
                StdEnabledMachineLossRevision = eraMachineLossRevision,
                StdEnabledMachineLosShopCode = eraMachineLossDistrictCode,
                UpdateUserCode = updateUserCode,
                UpdateTimestamp = updateTimestamp
            };

            return Connection.Execute(sql, param, commandTimeout: 1000, commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// Sends the machine-loss parameter set to
        /// InsertBasicUnitPriceHierarchiesFromERAMachineLosses and returns the affected-row count
        /// reported for it.
        /// </summary>
        public int InsertFromERAMachineLosses(
            string basicUnitPriceYear,
            string basicUnitPriceMonth,
            short basicUnitPriceRevision,
            string basicUnitPriceCategoryCode,
            string eraMachineLossYear,
            string eraMachineLossMonth,
            short eraMachineLossRevision,
            string eraMachineLossDistrictCode,
            int updateUserCode,
            System.DateTime updateTimestamp)
        {
            var sql = "InsertBasicUnitPriceHierarchiesFromERAMachineLosses";

            var param = new
            {
                BasicUnitPriceYear = basicUnitPriceYear,
                BasicUnitPriceMonth = basicUnitPriceMonth,
                BasicUnitPriceRevision = basicUnitPriceRevision,
                BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode,
                StdEnabledMachineLossYear = eraMachineLossYear,
                StdEnabledMachineLossMonth = eraMachineLossMonth,
                StdEnabledMachineLossRevision = eraMachineLossRevision,
                StdEnabledMachineLosShopCode = eraMachineLossDistrictCode,
                UpdateUserCode = updateUserCode,
                UpdateTimestamp = updateTimestamp
            };

            return Connection.Execute(sql, param, commandTimeout: 1000, commandType: CommandType.StoredProcedure);
        }
        #endregion

        #region Delete
        /// <summary>
        /// Removes every hierarchy row for the four key values and returns how many were deleted,
        /// or 0 when none match. Unlike Select, it has no Enabled condition, so disabled rows are
        /// removed as well.
        /// </summary>
        public int Delete(
            string basicUnitPriceYear,
            string basicUnitPriceMonth,
            short basicUnitPriceRevision,
            string basicUnitPriceCategoryCode)
        {
            // The WHERE clause lists the key columns in the same order as Select. The order does
            // not change the result, since every condition must hold.
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append("DELETE FROM M_BasicUnitPriceHierarchies");
            sqlBuilder.Append(" WHERE BasicUnitPriceCategoryCode = @BasicUnitPriceCategoryCode");
            sqlBuilder.Append(" AND BasicUnitPriceRevision = @BasicUnitPriceRevision");
            sqlBuilder.Append(" AND BasicUnitPriceMonth = @BasicUnitPriceMonth");
            sqlBuilder.Append(" AND BasicUnitPriceYear = @BasicUnitPriceYear");

            var param = new
            {
                BasicUnitPriceYear = basicUnitPriceYear,
                BasicUnitPriceMonth = basicUnitPriceMonth,
                BasicUnitPriceRevision = basicUnitPriceRevision,
                BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode,
            };

            // This plain statement passes no timeout, so the provider's default applies instead of
            // the 1000 seconds given to the procedure calls.
            return Connection.Execute(sqlBuilder.ToString(), param);
        }
        #endregion
    }
}
