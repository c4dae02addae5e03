/*
 * Reads every condition of one yardstick in a single query, each joined with its selection values
 * and input-value formulas. The only constructor takes a connection alone, so the read takes no
 * transaction, and the class never writes.
 */
using Dapper;
using Privizo.SQLite.Dao.Bases;
using Privizo.SQLite.DBEntities;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// 物件概要書面表条件入力Cache生成専用テーブルDao
    /// </summary>
    public class YardstickConditionExtensionAllDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">接続情報</param>
        public YardstickConditionExtensionAllDao(SQLiteConnection connection)
            : base(connection)
        {

        }

        /// <summary>
        /// SELECT
        /// </summary>
        /// <param name="yardstickCode">物件概要書面表コード</param>
        /// <returns>検索結果</returns>
        /// <remarks>物件概要書面表コードに紐づく条件を一括で取得する(MyDocumentHouse向け)。</remarks>
        public IEnumerable<YardstickConditionExtensionDBEntity> SelectList(string yardstickCode)
        {
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MYC.YardstickCode AS YardstickCode,");
            sql.Append(" MYC.ConditionCode AS ConditionCode,");
            sql.Append(" MYC.Node AS Node,");
            sql.Append(" MYC.ParentNode AS ParentNode,");
            sql.Append(" MYC.ConditionItemDisplayCode AS ConditionItemDisplayCode,");
            sql.Append(" MYC.ConditionItemCode AS ConditionItemCode,");
            sql.Append(" MYC.ConditionTitle AS ConditionTitle,");
            sql.Append(" MYC.ConditionTitleAlias AS ConditionTitleAlias,");
            sql.Append(" MYC.InputType AS InputType,");
            sql.Append(" MYC.RecommendFormula AS RecommendFormula,");
            sql.Append(" MYC.CanNotPDFMatching AS CanNotPDFMatching,");
            sql.Append(" MYC.Annotation AS Annotation,");
            sql.Append(" MYC.DisplayOrder AS DisplayOrder,");
            sql.Append(" MYC.ConditionConvertData AS ConditionConvertData,");
            sql.Append(" MYCSV.SelectionValue AS SelectionValue,");
            sql.Append(" MYCIV.DefaultInputValueFormula AS DefaultInputValueFormula,");
            sql.Append(" MYCIV.PlaceHolderValueFormula AS PlaceHolderValueFormula,");
            sql.Append(" MYCIV.InputCheckFormula AS InputCheckFormula");
            // Unlike the YardstickConditionExtensionDao queries there is no ParentNode filter, so
            // the whole condition tree of the yardstick is returned.
            sql.Append(" FROM M_YardstickConditions MYC");
            // LEFT OUTER JOIN keeps a condition that has no selection values, with SelectionValue
            // null; a condition with three selection values appears as three rows.
            sql.Append(" LEFT OUTER JOIN M_YardstickConditionSelectionValues MYCSV");
            sql.Append(" ON MYCSV.Node = MYC.Node");
            sql.Append(" AND MYCSV.ConditionCode = MYC.ConditionCode");
            sql.Append(" AND MYCSV.YardstickCode = MYC.YardstickCode");
            // Joined the same way on Node, ConditionCode and YardstickCode; conditions without
            // input values get nulls in the three formula columns, and several input-value rows
            // multiply the rows again, e.g. 3 selection values times 2 input rows gives 6.
            sql.Append(" LEFT OUTER JOIN M_YardstickConditionInputValues MYCIV");
            sql.Append(" ON MYCIV.Node = MYC.Node");
            sql.Append(" AND MYCIV.ConditionCode = MYC.ConditionCode");
            sql.Append(" AND MYCIV.YardstickCode = MYC.YardstickCode");
            sql.Append(" WHERE MYC.YardstickCode = @YardstickCode");
            // Sorted by condition code, then node, then display order, so each condition's nodes
            // and their repeated join rows sit together.
            sql.Append(" ORDER BY MYC.ConditionCode, MYC.Node, MYC.DisplayOrder");
            var param = new
            {
                YardstickCode = yardstickCode
            };

            // The AS aliases equal the entity's property names, which is how Dapper fills each
            // field.
            return Connection.Query<YardstickConditionExtensionDBEntity>(sql.ToString(), param);
        }
    }
}
