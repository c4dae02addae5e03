/*
 * Reads custom unit prices together with their price type and rounding settings, filtered by code,
 * display code, name or not at all. Every public method attaches the summary database file under
 * the alias BUPA, runs the query built by SetSelectAllSQL plus its own WHERE clause, and then
 * detaches, all on the one connection given to the constructor. Attach and detach must stay
 * paired, because SQLite rejects a second attach under an alias that is still in use. Dapper's
 * default buffered Query reads all rows before the detach, so the returned sequences do not depend
 * on the attachment afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Privizo.SQLite.Dao.Bases;
using Privizo.SQLite.DBEntities;
using System.Data.SQLite;

using Dapper;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// 独自単価拡張情報の検索を行うDao。
    /// </summary>
    public class OriginalBasicUnitPriceExtensionDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="connection">単価地区DBの接続コネクション</param>
        public OriginalBasicUnitPriceExtensionDao(SQLiteConnection connection) : base(connection)
        {

        }

        /// <summary>
        /// 独自単価拡張情報を全検索を行うSQLを構築する。
        /// </summary>
        /// <param name="query">クエリに格納する領域</param>
        private void SetSelectAllSQL(StringBuilder query)
        {
            // Both branches of BUAOC read base tables only, so the CTE yields one flat list of
            // category code and price type pairs. These are the aggregate categories that have a
            // row in C_OriginalBasicUnitPricesToAggregates, plus every custom category. SQLite
            // looks up these unqualified table names in the main and the attached databases, so a
            // table that exists only in the summary file is found through BUPA.
            query.Append(@"WITH RECURSIVE BUAOC AS");
            query.Append(@" (SELECT");
            query.Append(@" MBUPA.BasicUnitPriceAggregateCategoryCode AS BasicUnitPriceAggregateCategoryCode,");
            query.Append(@" MBUPA.BasicUnitPriceType AS BasicUnitPriceType");
            query.Append(@" FROM M_BasicUnitPriceAggregates MBUPA");
            query.Append(@" INNER JOIN C_OriginalBasicUnitPricesToAggregates COBUPTA");
            query.Append(@" ON MBUPA.BasicUnitPriceAggregateCategoryCode = COBUPTA.BasicUnitPriceAggregateCategoryCode");

            query.Append(@" UNION ALL");
            query.Append(@" SELECT ");
            query.Append(@" MBOC.BasicUnitPriceOriginalCategoryCode AS BasicUnitPriceAggregateCategoryCode,");
            query.Append(@" MBOC.BasicUnitPriceType AS BasicUnitPriceType");
            query.Append(@" FROM M_OriginalBasicUnitPriceOriginalCategories MBOC)");

            // A price is returned once for each BUAOC row carrying its category code, so a code
            // that appears twice in BUAOC (for example once from each branch) brings the same
            // price back twice.
            query.Append(@"SELECT");
            query.Append(@" MBUP.BasicUnitPriceCode AS BasicUnitPriceCode,");
            query.Append(@" MBUP.BasicUnitPriceDisplayCode AS BasicUnitPriceDisplayCode,");
            query.Append(@" MBUP.BasicUnitPriceName AS BasicUnitPriceName,");
            // Columns with no source here get fixed values ('' or '0') so that every column name
            // matches a property of the shared entity, which Dapper fills by name.
            query.Append(@" '' AS BasicUnitPriceNameKana,");
            query.Append(@" '' AS BasicUnitPriceNameAlias,");
            query.Append(@" MBUP.BasicUnitPriceStandardName AS BasicUnitPriceStandardName,");
            query.Append(@" MBUP.BasicUnitPriceAggregateCategoryCode AS BasicUnitPriceAggregateCategoryCode,");
            query.Append(@" MBUP.DisplayOrder AS DisplayOrder,");
            query.Append(@" '0' AS BasicUnitPriceSequence,");
            query.Append(@" BUAOC.BasicUnitPriceType AS BasicUnitPriceType,");
            query.Append(@" MBUP.Unit AS Unit,");
            query.Append(@" MBUP.UnitPrice AS UnitPrice,");
            query.Append(@" '0' AS UnitPriceType,");
            query.Append(@" MBUP.IsNotSiteClosingCorrectionTarget AS IsNotSiteClosingCorrectionTarget,");
            query.Append(@" '' AS Document,");
            query.Append(@" '' AS SelectionUnitPrice,");
            query.Append(@" MBUP.UpdateDate AS UpdateDate,");
            query.Append(@" MBUP.Remarks AS Remarks,");
            // 端数処理設定外部結合
            query.Append(@" MOBUPRS.IsYenStop AS IsYenStop,");
            query.Append(@" MOBUPRS.YenStopLength AS YenStopLength,");
            query.Append(@" MOBUPRS.YenStopMethod AS YenStopMethod,");
            query.Append(@" MOBUPRS.IsSignificantDigits AS IsSignificantDigits,");
            query.Append(@" MOBUPRS.SignificantDigitsLength AS SignificantDigitsLength,");
            query.Append(@" MOBUPRS.SignificantDigitsMethod AS SignificantDigitsMethod,");
            query.Append(@" MOBUPRS.RoundLength AS RoundLength,");
            query.Append(@" MOBUPRS.RoundMethod AS RoundMethod");
            query.Append(@" FROM M_OriginalBasicUnitPrices MBUP");        // 独自単価名称
            query.Append(@" INNER JOIN BUAOC");
            query.Append(@" ON MBUP.BasicUnitPriceAggregateCategoryCode = BUAOC.BasicUnitPriceAggregateCategoryCode");
            // The outer join keeps prices that have no rounding row; for those prices all eight
            // rounding columns come back as NULL.
            query.Append(@" LEFT JOIN M_OriginalBasicUnitPriceRoundSettings MOBUPRS");
            query.Append(@" ON MOBUPRS.BasicUnitPriceCode = MBUP.BasicUnitPriceCode");
        }

        /// <summary>
        /// 独自単価情報をコードから検索する。
        /// </summary>
        /// <param name="basicUnitPriceAggregateDBFile">単価集計DBファイル名</param>
        /// <param name="basicUnitPriceCode">独自単価情報を取得するコード</param>
        /// <returns>独自単価情報</returns>
        public BasicUnitPriceExtensionDBEntity Select(string basicUnitPriceAggregateDBFile, string basicUnitPriceCode)
        {
            AttachDatabase(basicUnitPriceAggregateDBFile);

            IEnumerable<BasicUnitPriceExtensionDBEntity> getInfoList;
            try
            {
                var query = new StringBuilder();
                SetSelectAllSQL(query);
                query.Append(@" WHERE MBUP.BasicUnitPriceCode = @BasicUnitPriceCode");

                var parameters = new
                {
                    BasicUnitPriceCode = basicUnitPriceCode
                };

                // There is no ORDER BY, so when several rows share the code, First below takes
                // whichever row SQLite yields first.
                getInfoList = Connection.Query<BasicUnitPriceExtensionDBEntity>(query.ToString(), parameters);
            }
            finally
            {
                DetachDatabase();
            }

            // No match gives null rather than an exception. A null code also ends here, because an
            // SQL comparison with NULL is never true.
            if (getInfoList.Count() <= 0)
            {
                // 見つからなければnullを返す。
                return null;
            }

            return getInfoList.First();
        }

        /// <summary>
        /// 独自単価情報を表示用コードから検索する。
        /// </summary>
        /// <param name="basicUnitPriceAggregateDBFile">単価集計DBファイル名</param>
        /// <param name="displayCode">独自単価情報を取得する表示コード</param>
        /// <returns>独自単価情報</returns>
        public IEnumerable<BasicUnitPriceExtensionDBEntity> SelectFromDisplayCode(string basicUnitPriceAggregateDBFile, string displayCode)
        {
            AttachDatabase(basicUnitPriceAggregateDBFile);

            var query = new StringBuilder();
            SetSelectAllSQL(query);
            // This is an exact equality match on the display code. Several prices may share a
            // display code, so a sequence is returned, and it is empty when none match.
            query.Append(@" WHERE MBUP.BasicUnitPriceDisplayCode = @BasicUnitPriceDisplayCode");

            var parameters = new
            {
                BasicUnitPriceDisplayCode = displayCode
            };

            IEnumerable<BasicUnitPriceExtensionDBEntity> getInfoList;
            try
            {
                getInfoList = Connection.Query<BasicUnitPriceExtensionDBEntity>(query.ToString(), parameters);
            }
            finally
            {
                DetachDatabase();
            }

            return getInfoList;
        }

        /// <summary>
        /// 独自単価情報を名称から検索する。
        /// </summary>
        /// <param name="basicUnitPriceAggregateDBFile">単価集計DBファイル名</param>
        /// <param name="name">独自単価情報を取得する名称</param>
        /// <returns>独自単価情報</returns>
        public IEnumerable<BasicUnitPriceExtensionDBEntity> SelectFromName(string basicUnitPriceAggregateDBFile, string name)
        {
            AttachDatabase(basicUnitPriceAggregateDBFile);

            var query = new StringBuilder();
            SetSelectAllSQL(query);
            // The name must match in full, with no partial or LIKE matching, and a null name
            // returns an empty sequence.
            query.Append(@" WHERE MBUP.BasicUnitPriceName = @BasicUnitPriceName");

            var parameters = new
            {
                BasicUnitPriceName = name
            };

            IEnumerable<BasicUnitPriceExtensionDBEntity> getInfoList;
            try
            {
                getInfoList = Connection.Query<BasicUnitPriceExtensionDBEntity>(query.ToString(), parameters);
            }
            finally
            {
                DetachDatabase();
            }

            return getInfoList;
        }

        /// <summary>
        /// 独自単価情報を全て取得する。
        /// </summary>
        /// <param name="basicUnitPriceAggregateDBFile">単価集計DBファイル名</param>
        /// <returns>独自単価情報のリスト</returns>
        public IEnumerable<BasicUnitPriceExtensionDBEntity> SelectAll(string basicUnitPriceAggregateDBFile)
        {
            AttachDatabase(basicUnitPriceAggregateDBFile);

            var query = new StringBuilder();
            SetSelectAllSQL(query);

            // With no WHERE clause every price that joins to BUAOC is returned. A price whose
            // category code is in neither branch of the CTE is dropped by the inner join.
            IEnumerable<BasicUnitPriceExtensionDBEntity> getInfoList;
            try
            {
                getInfoList = Connection.Query<BasicUnitPriceExtensionDBEntity>(query.ToString());
            }
            finally
            {
                DetachDatabase();
            }

            return getInfoList;
        }

        /// <summary>
        /// 単価集計DBにアタッチする。
        /// </summary>
        /// <param name="basicUnitPriceAggregateDBFile">単価集計DBファイル名（フルパス）</param>
        private void AttachDatabase(string basicUnitPriceAggregateDBFile)
        {
            var query = new StringBuilder();
            // The file path is bound as a parameter and the alias BUPA is fixed, so this class can
            // have only one summary database attached at a time.
            query.Append(@"ATTACH DATABASE @DBFile AS BUPA;");

            var parameters = new
            {
                DBFile = basicUnitPriceAggregateDBFile
            };

            Connection.Execute(query.ToString(), parameters);
        }

        /// <summary>
        /// 単価集計DBにデタッチする。
        /// </summary>
        private void DetachDatabase()
        {
            var query = new StringBuilder();
            // Removes the alias added by AttachDatabase. SQLite raises an error if nothing is
            // attached under BUPA, so this must follow a successful attach.
            query.Append(@"DETACH BUPA;");

            Connection.Execute(query.ToString());
        }
    }
}
