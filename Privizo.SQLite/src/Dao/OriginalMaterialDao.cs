/*
 * Reads and writes the unit price rows of M_OriginalMaterials over the connection held by the base
 * class, building one SQL statement per call and letting Dapper bind named parameters from
 * anonymous objects. CreateTable must run before any other method, and the positional INSERT in
 * Regist depends on its column order. A row is keyed by price table code, condition code,
 * condition item code and basic unit price code; the queries filter on the first three or on all
 * four and always sort by DisplayOrder. Regist and UpdateRecord loop over their input and execute
 * once per entity, and Vacuum compacts the whole database file, not only this table.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// 原単体マスタテーブルのデータアクセスを担います。
    /// </summary>
    public class OriginalMaterialDao : Bases.BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        public OriginalMaterialDao(SQLiteConnection connection) : base(connection)
        {
        }
        /// <summary>
        /// 原単体マスタのレコード数を取得します。
        /// </summary>
        /// <returns>レコード数</returns>
        public int GetRecordCount()
        {
            // COUNT(*) with no WHERE counts every row and always yields exactly one result row, so
            // First never sees an empty result; an empty table gives 0.
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" COUNT(*)");
            sql.Append(" FROM M_OriginalMaterials");
            return this.Connection.Query<int>(sql.ToString()).First();
        }

        /// <summary>
        ///  表示順の最大値を取得します。
        /// </summary>
        public int GetMaxDisplayOrder()
        {
            // Takes the largest DisplayOrder over all price tables and conditions together, not
            // within one group, and ignores gaps, e.g. stored orders 1, 2 and 5 give 5.
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MAX(MOMT.DisplayOrder)");
            sql.Append(" FROM M_OriginalMaterials MOMT");
            return this.Connection.Query<int?>(sql.ToString()).First() ?? 0;
        }

        /// <summary>
        /// 原単体マスタテーブルを作成します。
        /// </summary>
        internal void CreateTable()
        {
            // Only the rounding columns from IsIndividualRoundSettingUnitPrice through RoundMethod
            // accept NULL; every other column is NOT NULL, and UnitPrice is stored as TEXT. The
            // statement has no IF NOT EXISTS, so SQLite raises an error when the table already
            // exists in the database.
            var sql = new StringBuilder();
            sql.AppendLine("CREATE TABLE M_OriginalMaterials(");
            sql.Append(" PriceTableCode TEXT NOT NULL,");
            sql.Append(" ConditionCode TEXT NOT NULL,");
            sql.Append(" ConditionItemCode TEXT NOT NULL,");
            sql.Append(" BasicUnitPriceCode TEXT NOT NULL,");
            sql.Append(" BasicUnitPriceDisplayCode TEXT NOT NULL,");
            sql.Append(" BasicUnitPriceDisplaySubCode TEXT NOT NULL,");
            sql.Append(" BasicUnitPriceName TEXT NOT NULL,");
            sql.Append(" BasicUnitPriceStandardName TEXT NOT NULL,");
            sql.Append(" Unit TEXT NOT NULL,");
            sql.Append(" UnitPrice TEXT NOT NULL,");
            sql.Append(" BasicUnitPriceAggregateCategoryCode TEXT NOT NULL, ");
            sql.Append(" BasicUnitPriceType INTEGER NOT NULL, ");
            sql.Append(" IsNotSiteClosingCorrectionTarget INTEGER NOT NULL, " );
            sql.Append(" UpdateDate TEXT NOT NULL,");
            sql.Append(" Remarks TEXT NOT NULL,");
            sql.Append(" IsIndividualRoundSettingUnitPrice INTEGER,");
            sql.Append(" IsYenStop INTEGER,");
            sql.Append(" YenStopLength INTEGER,");
            sql.Append(" YenStopMethod INTEGER,");
            sql.Append(" IsSignificantDigits INTEGER,");
            sql.Append(" SignificantDigitsLength INTEGER,");
            sql.Append(" SignificantDigitsMethod INTEGER,");
            sql.Append(" RoundLength INTEGER,");
            sql.Append(" RoundMethod INTEGER,");
            sql.Append(" DisplayOrder INTEGER NOT NULL,");
            // The four codes together identify a row, so the four-code Select returns at most one
            // row and UpdateRecord touches at most one row per entity.
            sql.Append(" PRIMARY KEY(PriceTableCode, ConditionCode, ConditionItemCode, BasicUnitPriceCode));");
            this.Connection.Execute(sql.ToString());
        }

        /// <summary>
        /// 原単体マスタレコードを登録します。
        /// </summary>
        /// <param name="registData">登録データ</param>
        internal void Regist(IEnumerable<OriginalMaterialDBEntity> registData)
        {
            var sql = string.Empty;
            // The INSERT names no columns, so its 25 placeholders must stay in the same order as
            // the columns in CreateTable; adding, removing or reordering a column there must be
            // matched here.
            sql = "INSERT INTO M_OriginalMaterials VALUES( @PriceTableCode, @ConditionCode, @ConditionItemCode, @BasicUnitPriceCode, @BasicUnitPriceDisplayCode, " +
                                                                "@BasicUnitPriceDisplaySubCode, @BasicUnitPriceName, @BasicUnitPriceStandardName, @Unit, @UnitPrice, " +
                                                                "@BasicUnitPriceAggregateCategoryCode, @BasicUnitPriceType, " +
                                                                "@IsNotSiteClosingCorrectionTarget, @UpdateDate, @Remarks, " +
                                                                "@IsIndividualRoundSettingUnitPrice, @IsYenStop, @YenStopLength, @YenStopMethod, @IsSignificantDigits, @SignificantDigitsLength, " +
                                                                "@SignificantDigitsMethod, @RoundLength, @RoundMethod, @DisplayOrder); ";

            // Each entity gets its own Execute call with no transaction argument, so a duplicate
            // key or a NULL in a NOT NULL column raises an exception at that entity and ends the
            // loop after the earlier entities have already executed; an empty sequence inserts
            // nothing.
            foreach (var entity in registData)
            {
                // The anonymous object copies the entity's values one to one except UpdateDate,
                // which becomes text holding year, month and day with no time part; in a .NET
                // custom format the '/' is the current culture's date separator.
                var parameter = new
                {
                    entity.PriceTableCode,
                    entity.ConditionCode,
                    entity.ConditionItemCode,
                    entity.BasicUnitPriceCode,
                    entity.BasicUnitPriceDisplayCode,
                    entity.BasicUnitPriceDisplaySubCode,
                    entity.BasicUnitPriceName,
                    entity.BasicUnitPriceStandardName,
                    entity.Unit,
                    entity.UnitPrice,
                    entity.BasicUnitPriceAggregateCategoryCode,
                    entity.BasicUnitPriceType,
                    entity.IsNotSiteClosingCorrectionTarget,
                    UpdateDate = entity.UpdateDate.ToString("yyyy/MM/dd"),
                    entity.Remarks,
                    entity.IsIndividualRoundSettingUnitPrice,
                    entity.IsYenStop,
                    entity.YenStopLength,
                    entity.YenStopMethod,
                    entity.IsSignificantDigits,
                    entity.SignificantDigitsLength,
                    entity.SignificantDigitsMethod,
                    entity.RoundLength,
                    entity.RoundMethod,
                    entity.DisplayOrder
                };
                this.Connection.Execute(sql, parameter);
            }
        }

        /// <summary>
        /// 原単体マスタレコードを更新します。
        /// </summary>
        /// <param name="updateData">更新データ</param>
        internal void UpdateRecord(IEnumerable<OriginalMaterialDBEntity> updateData)
        {
            // Rewrites only the descriptive and price columns of the row found by its full
            // four-code key; IsNotSiteClosingCorrectionTarget, the rounding columns and
            // DisplayOrder keep their stored values. The key columns appear only in WHERE, so this
            // method cannot move a record to a different key.
            var sql = new StringBuilder();
            sql.Append("UPDATE M_OriginalMaterials");
            sql.Append(" SET");
            sql.Append(" BasicUnitPriceDisplayCode = @BasicUnitPriceDisplayCode,");
            sql.Append(" BasicUnitPriceDisplaySubCode = @BasicUnitPriceDisplaySubCode,");
            sql.Append(" BasicUnitPriceName = @BasicUnitPriceName,");
            sql.Append(" BasicUnitPriceStandardName = @BasicUnitPriceStandardName,");
            sql.Append(" Unit = @Unit,");
            sql.Append(" UnitPrice = @UnitPrice,");
            sql.Append(" BasicUnitPriceAggregateCategoryCode = @BasicUnitPriceAggregateCategoryCode,");
            sql.Append(" BasicUnitPriceType = @BasicUnitPriceType,");
            sql.Append(" UpdateDate = @UpdateDate,");
            sql.Append(" Remarks = @Remarks");
            sql.Append(" WHERE PriceTableCode = @PriceTableCode");
            sql.Append(" AND ConditionCode = @ConditionCode");
            sql.Append(" AND ConditionItemCode = @ConditionItemCode");
            sql.Append(" AND BasicUnitPriceCode = @BasicUnitPriceCode");
            var sqlStr = sql.ToString();

            // One Execute runs per entity, and the affected count is not checked, so an entity
            // whose key matches no row changes nothing and raises no error.
            foreach (var entity in updateData)
            {
                // UpdateDate is formatted the same way as in Regist, so updated rows and inserted
                // rows store the date text in the same form.
                var parameter = new
                {
                    entity.PriceTableCode,
                    entity.ConditionCode,
                    entity.ConditionItemCode,
                    entity.BasicUnitPriceCode,
                    entity.BasicUnitPriceDisplayCode,
                    entity.BasicUnitPriceDisplaySubCode,
                    entity.BasicUnitPriceName,
                    entity.BasicUnitPriceStandardName,
                    entity.Unit,
                    entity.UnitPrice,
                    entity.BasicUnitPriceAggregateCategoryCode,
                    entity.BasicUnitPriceType,
                    UpdateDate = entity.UpdateDate.ToString("yyyy/MM/dd"),
                    entity.Remarks
                };

                this.Connection.Execute(sqlStr, parameter);
            }
        }

        /// <summary>
        /// 原単体マスタテーブルから単価データ一覧を、表示順で取得します。
        /// </summary>
        /// <returns>単価データ一覧</returns>
        public IEnumerable<OriginalMaterialDBEntity> SelectAll()
        {
            // Each column is aliased to its own name so that Dapper maps it onto the
            // OriginalMaterialDBEntity member with that name; rows are sorted by DisplayOrder
            // across all price tables and conditions.
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MOMT.PriceTableCode AS PriceTableCode,");
            sql.Append(" MOMT.ConditionCode AS ConditionCode,");
            sql.Append(" MOMT.ConditionItemCode AS ConditionItemCode,");
            sql.Append(" MOMT.BasicUnitPriceCode AS BasicUnitPriceCode,");
            sql.Append(" MOMT.BasicUnitPriceDisplayCode AS BasicUnitPriceDisplayCode,");
            sql.Append(" MOMT.BasicUnitPriceDisplaySubCode AS BasicUnitPriceDisplaySubCode,");
            sql.Append(" MOMT.BasicUnitPriceName AS BasicUnitPriceName,");
            sql.Append(" MOMT.BasicUnitPriceStandardName AS BasicUnitPriceStandardName,");
            sql.Append(" MOMT.Unit AS Unit,");
            sql.Append(" MOMT.UnitPrice AS UnitPrice,");
            sql.Append(" MOMT.BasicUnitPriceAggregateCategoryCode AS BasicUnitPriceAggregateCategoryCode,");
            sql.Append(" MOMT.BasicUnitPriceType AS BasicUnitPriceType,");
            sql.Append(" MOMT.IsNotSiteClosingCorrectionTarget AS IsNotSiteClosingCorrectionTarget,");
            sql.Append(" MOMT.UpdateDate AS UpdateDate,");
            sql.Append(" MOMT.Remarks AS Remarks,");
            sql.Append(" MOMT.IsIndividualRoundSettingUnitPrice AS IsIndividualRoundSettingUnitPrice,");
            sql.Append(" MOMT.IsYenStop AS IsYenStop,");
            sql.Append(" MOMT.YenStopLength AS YenStopLength,");
            sql.Append(" MOMT.YenStopMethod AS YenStopMethod,");
            sql.Append(" MOMT.IsSignificantDigits AS IsSignificantDigits,");
            sql.Append(" MOMT.SignificantDigitsLength AS SignificantDigitsLength,");
            sql.Append(" MOMT.SignificantDigitsMethod AS SignificantDigitsMethod,");
            sql.Append(" MOMT.RoundLength AS RoundLength,");
            sql.Append(" MOMT.RoundMethod AS RoundMethod,");
            sql.Append(" MOMT.DisplayOrder AS DisplayOrder");
            sql.Append(" FROM M_OriginalMaterials MOMT");
            sql.Append(" ORDER BY MOMT.DisplayOrder");
            var sqlStr = sql.ToString();
            // Dapper's Query buffers by default, so all rows are read before the method returns
            // and the result can be enumerated more than once.
            return this.Connection.Query<OriginalMaterialDBEntity>(sqlStr);
        }

        /// <summary>
        /// 原単体マスタテーブルから条件を指定して、単価データ一覧を表示順で取得します。
        /// </summary>
        /// <param name="priceTableCode">構成計算書コード</param>
        /// <param name="conditionCode">条件番号</param>
        /// <param name="conditionItemCode">条件項目コード</param>
        /// <returns>単価データ一覧</returns>
        public IEnumerable<OriginalMaterialDBEntity> Select(string priceTableCode, string conditionCode, string conditionItemCode)
        {
            // Filters on the first three parts of the primary key, so the result can hold many
            // basic unit price rows, or none when that combination is absent.
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append("SELECT");
            sqlBuilder.Append(" MOMT.PriceTableCode AS PriceTableCode,");
            sqlBuilder.Append(" MOMT.ConditionCode AS ConditionCode,");
            sqlBuilder.Append(" MOMT.ConditionItemCode AS ConditionItemCode,");
            sqlBuilder.Append(" MOMT.BasicUnitPriceCode AS BasicUnitPriceCode,");
            sqlBuilder.Append(" MOMT.BasicUnitPriceDisplayCode AS BasicUnitPriceDisplayCode,");
            sqlBuilder.Append(" MOMT.BasicUnitPriceDisplaySubCode AS BasicUnitPriceDisplaySubCode,");
            sqlBuilder.Append(" MOMT.BasicUnitPriceName AS BasicUnitPriceName,");
            sqlBuilder.Append(" MOMT.BasicUnitPriceStandardName AS BasicUnitPriceStandardName,");
            sqlBuilder.Append(" MOMT.Unit AS Unit,");
            sqlBuilder.Append(" MOMT.UnitPrice AS UnitPrice,");
            sqlBuilder.Append(" MOMT.BasicUnitPriceAggregateCategoryCode AS BasicUnitPriceAggregateCategoryCode,");
            sqlBuilder.Append(" MOMT.BasicUnitPriceType AS BasicUnitPriceType,");
            sqlBuilder.Append(" MOMT.IsNotSiteClosingCorrectionTarget AS IsNotSiteClosingCorrectionTarget,");
            sqlBuilder.Append(" MOMT.UpdateDate AS UpdateDate,");
            sqlBuilder.Append(" MOMT.Remarks AS Remarks,");
            sqlBuilder.Append(" MOMT.IsIndividualRoundSettingUnitPrice AS IsIndividualRoundSettingUnitPrice,");
            sqlBuilder.Append(" MOMT.IsYenStop AS IsYenStop,");
            sqlBuilder.Append(" MOMT.YenStopLength AS YenStopLength,");
            sqlBuilder.Append(" MOMT.YenStopMethod AS YenStopMethod,");
            sqlBuilder.Append(" MOMT.IsSignificantDigits AS IsSignificantDigits,");
            sqlBuilder.Append(" MOMT.SignificantDigitsLength AS SignificantDigitsLength,");
            sqlBuilder.Append(" MOMT.SignificantDigitsMethod AS SignificantDigitsMethod,");
            sqlBuilder.Append(" MOMT.RoundLength AS RoundLength,");
            sqlBuilder.Append(" MOMT.RoundMethod AS RoundMethod,");
            sqlBuilder.Append(" MOMT.DisplayOrder AS DisplayOrder");
            sqlBuilder.Append(" FROM M_OriginalMaterials MOMT");
            sqlBuilder.Append(" WHERE PriceTableCode = @PriceTableCode");
            sqlBuilder.Append(" AND ConditionCode = @ConditionCode");
            sqlBuilder.Append(" AND ConditionItemCode = @ConditionItemCode");
            sqlBuilder.Append(" ORDER BY MOMT.DisplayOrder");
            var sql = sqlBuilder.ToString();
            // Dapper binds by name: each member name of this object must match an @name in the
            // WHERE clause, so renaming only one side breaks the query.
            var parameter = new { PriceTableCode = priceTableCode, ConditionCode = conditionCode, ConditionItemCode = conditionItemCode };

            return this.Connection.Query<OriginalMaterialDBEntity>(sql, parameter);
        }

        /// <summary>
        /// 原単体マスタテーブルから条件を指定して、単価データ一覧を表示順で取得します。
        /// </summary>
        /// <param name="priceTableCode">構成計算書コード</param>
        /// <param name="conditionCode">条件番号</param>
        /// <param name="conditionItemCode">条件項目コード</param>
        /// <param name="basicUnitPriceCode">基本単価コード</param>
        /// <returns>単価データ一覧</returns>
        public IEnumerable<OriginalMaterialDBEntity> Select(string priceTableCode, string conditionCode, string conditionItemCode, string basicUnitPriceCode)
        {
            // Adding BasicUnitPriceCode completes the primary key, so the result has at most one
            // row even though the return type is a sequence.
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append("SELECT");
            sqlBuilder.Append(" MOMT.PriceTableCode AS PriceTableCode,");
            sqlBuilder.Append(" MOMT.ConditionCode AS ConditionCode,");
            sqlBuilder.Append(" MOMT.ConditionItemCode AS ConditionItemCode,");
            sqlBuilder.Append(" MOMT.BasicUnitPriceCode AS BasicUnitPriceCode,");
            sqlBuilder.Append(" MOMT.BasicUnitPriceDisplayCode AS BasicUnitPriceDisplayCode,");
            sqlBuilder.Append(" MOMT.BasicUnitPriceDisplaySubCode AS BasicUnitPriceDisplaySubCode,");
            sqlBuilder.Append(" MOMT.BasicUnitPriceName AS BasicUnitPriceName,");
            sqlBuilder.Append(" MOMT.BasicUnitPriceStandardName AS BasicUnitPriceStandardName,");
            sqlBuilder.Append(" MOMT.Unit AS Unit,");
            sqlBuilder.Append(" MOMT.UnitPrice AS UnitPrice,");
            sqlBuilder.Append(" MOMT.BasicUnitPriceAggregateCategoryCode AS BasicUnitPriceAggregateCategoryCode,");
            sqlBuilder.Append(" MOMT.BasicUnitPriceType AS BasicUnitPriceType,");
            sqlBuilder.Append(" MOMT.IsNotSiteClosingCorrectionTarget AS IsNotSiteClosingCorrectionTarget,");
            sqlBuilder.Append(" MOMT.UpdateDate AS UpdateDate,");
            sqlBuilder.Append(" MOMT.Remarks AS Remarks,");
            sqlBuilder.Append(" MOMT.IsIndividualRoundSettingUnitPrice AS IsIndividualRoundSettingUnitPrice,");
            sqlBuilder.Append(" MOMT.IsYenStop AS IsYenStop,");
            sqlBuilder.Append(" MOMT.YenStopLength AS YenStopLength,");
            sqlBuilder.Append(" MOMT.YenStopMethod AS YenStopMethod,");
            sqlBuilder.Append(" MOMT.IsSignificantDigits AS IsSignificantDigits,");
            sqlBuilder.Append(" MOMT.SignificantDigitsLength AS SignificantDigitsLength,");
            sqlBuilder.Append(" MOMT.SignificantDigitsMethod AS SignificantDigitsMethod,");
            sqlBuilder.Append(" MOMT.RoundLength AS RoundLength,");
            sqlBuilder.Append(" MOMT.RoundMethod AS RoundMethod,");
            sqlBuilder.Append(" MOMT.DisplayOrder AS DisplayOrder");
            sqlBuilder.Append(" FROM M_OriginalMaterials MOMT");
            sqlBuilder.Append(" WHERE PriceTableCode = @PriceTableCode");
            sqlBuilder.Append(" AND ConditionCode = @ConditionCode");
            sqlBuilder.Append(" AND ConditionItemCode = @ConditionItemCode");
            sqlBuilder.Append(" AND BasicUnitPriceCode = @BasicUnitPriceCode");
            sqlBuilder.Append(" ORDER BY MOMT.DisplayOrder");
            var sql = sqlBuilder.ToString();
            var parameter = new
            {
                PriceTableCode = priceTableCode,
                ConditionCode = conditionCode,
                ConditionItemCode = conditionItemCode,
                BasicUnitPriceCode = basicUnitPriceCode
            };

            return this.Connection.Query<OriginalMaterialDBEntity>(sql, parameter);
        }
        /// <summary>
        /// 原単体マスタレコードを削除します。
        /// </summary>
        /// <param name="priceTableCode">積算コード</param>
        /// <param name="conditionCode">条件番号</param>
        /// <param name="conditionItemCode">条件項目コード</param>
        /// <param name="basicUnitPriceCodeList">基本単価コード（請負代金）</param>
        public void DeleteRecord(string priceTableCode, string conditionCode, string conditionItemCode, IEnumerable<string> basicUnitPriceCodeList)
        {
            // Deletes the listed basic unit price codes within one price table, condition and
            // condition item; codes that have no row are passed over without error.
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append(" DELETE");
            sqlBuilder.Append(" FROM M_OriginalMaterials");
            sqlBuilder.Append(" WHERE PriceTableCode = @PriceTableCode");
            sqlBuilder.Append(" AND ConditionCode = @ConditionCode");
            sqlBuilder.Append(" AND ConditionItemCode = @ConditionItemCode");
            // Dapper expands 'in @parameters' into one placeholder per array element, e.g. three
            // codes become a list of three parameters; an empty list deletes nothing.
            sqlBuilder.Append(" AND BasicUnitPriceCode in @parameters");
            var sql = sqlBuilder.ToString();
            // ToArray reads the code list once before binding, and a null list throws here before
            // any SQL runs.
            var parameter = new
            {
                PriceTableCode = priceTableCode,
                ConditionCode = conditionCode,
                ConditionItemCode = conditionItemCode,
                parameters = basicUnitPriceCodeList.ToArray()
            };

            this.Connection.Execute(sql, parameter);
        }

        /// <summary>
        /// DBを最適化する
        /// </summary>
        public void Vacuum()
        {
            // VACUUM rebuilds the database file to release the space left by deleted rows; SQLite
            // rejects it while a transaction is open on the connection.
            string sql = "VACUUM";

            this.Connection.Execute(sql);
        }

    }
}
