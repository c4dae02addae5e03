/*
 * Reads conditions of a yardstick filtered by parent node, joined with their selection values and
 * input-value formulas exactly as YardstickConditionExtensionAllDao joins them. One SelectList
 * fixes the parent node to 0 and spans all condition codes; the other takes the condition code and
 * parent node from the caller, so a returned Node can be passed back as parentNode to read the
 * next level. The only constructor takes a connection alone, so these reads take no transaction.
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
    public class YardstickConditionExtensionDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">接続情報</param>
        public YardstickConditionExtensionDao(SQLiteConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// SELECT
        /// </summary>
        /// <param name="yardstickCode">物件概要書面表コード</param>
        /// <returns>検索結果</returns>
        /// <remarks>物件概要書面表コードに紐づく子ノードで開閉時不可能条件ではない条件を取得する（MyDocumentHouse向け）。</remarks>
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
            // Column order in this SELECT differs from YardstickConditionExtensionAllDao, which
            // has no effect because Dapper matches by the AS names.
            sql.Append(" MYC.ConditionConvertData AS ConditionConvertData,");
            sql.Append(" MYC.RecommendFormula AS RecommendFormula,");
            sql.Append(" MYC.CanNotPDFMatching AS CanNotPDFMatching,");
            sql.Append(" MYC.Annotation AS Annotation,");
            sql.Append(" MYC.DisplayOrder AS DisplayOrder,");
            sql.Append(" MYCSV.SelectionValue AS SelectionValue,");
            sql.Append(" MYCIV.DefaultInputValueFormula AS DefaultInputValueFormula,");
            sql.Append(" MYCIV.PlaceHolderValueFormula AS PlaceHolderValueFormula,");
            sql.Append(" MYCIV.InputCheckFormula AS InputCheckFormula");
            sql.Append(" FROM M_YardstickConditions MYC");
            // A condition with no selection-value row still appears, with SelectionValue null; one
            // with several appears once per value.
            sql.Append(" LEFT OUTER JOIN M_YardstickConditionSelectionValues MYCSV");
            sql.Append(" ON MYCSV.Node = MYC.Node");
            sql.Append(" AND MYCSV.ConditionCode = MYC.ConditionCode");
            sql.Append(" AND MYCSV.YardstickCode = MYC.YardstickCode");
            // Input-value rows join on the same three keys; their count multiplies the rows again,
            // and a missing one leaves the three formula columns null.
            sql.Append(" LEFT OUTER JOIN M_YardstickConditionInputValues MYCIV");
            sql.Append(" ON MYCIV.Node = MYC.Node");
            sql.Append(" AND MYCIV.ConditionCode = MYC.ConditionCode");
            sql.Append(" AND MYCIV.YardstickCode = MYC.YardstickCode");
            // ParentNode is bound to the constant 0 below, so only rows whose ParentNode is 0 are
            // returned, across every condition code of the yardstick.
            sql.Append(" WHERE MYC.ParentNode = @ParentNode");
            sql.Append(" AND MYC.YardstickCode = @YardstickCode");
            // Only DisplayOrder sorts, so rows of different condition codes interleave by display
            // order, and ties come in whatever order SQLite yields.
            sql.Append(" ORDER BY MYC.DisplayOrder");
            var param = new
            {
                YardstickCode = yardstickCode,
                ParentNode = 0
            };

            // Each joined row becomes one entity; a yardstick with no such rows yields an empty
            // sequence.
            return Connection.Query<YardstickConditionExtensionDBEntity>(sql.ToString(), param);
        }

        /// <summary>
        /// SELECT
        /// </summary>
        /// <param name="yardstickCode">物件概要書面表コード</param>
        /// <param name="conditionCode">条件コード</param>
        /// <param name="parentNode">親ノード番号</param>
        /// <returns>検索結果</returns>
        /// <remarks>物件概要書面表コードに紐づく子ノードで開閉時不可能条件ではない条件を取得する(KibanCalc向け)。</remarks>
        public IEnumerable<YardstickConditionExtensionDBEntity> SelectList(
            string yardstickCode,
            string conditionCode,
            long parentNode)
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
            sql.Append(" MYC.ConditionConvertData AS ConditionConvertData,");
            sql.Append(" MYC.RecommendFormula AS RecommendFormula,");
            sql.Append(" MYC.CanNotPDFMatching AS CanNotPDFMatching,");
            sql.Append(" MYC.Annotation AS Annotation,");
            sql.Append(" MYC.DisplayOrder AS DisplayOrder,");
            sql.Append(" MYCSV.SelectionValue AS SelectionValue,");
            sql.Append(" MYCIV.DefaultInputValueFormula AS DefaultInputValueFormula,");
            sql.Append(" MYCIV.PlaceHolderValueFormula AS PlaceHolderValueFormula,");
            sql.Append(" MYCIV.InputCheckFormula AS InputCheckFormula");
            sql.Append(" FROM M_YardstickConditions MYC");
            sql.Append(" LEFT OUTER JOIN M_YardstickConditionSelectionValues MYCSV");
            sql.Append(" ON MYCSV.Node = MYC.Node");
            sql.Append(" AND MYCSV.ConditionCode = MYC.ConditionCode");
            sql.Append(" AND MYCSV.YardstickCode = MYC.YardstickCode");
            sql.Append(" LEFT OUTER JOIN M_YardstickConditionInputValues MYCIV");
            sql.Append(" ON MYCIV.Node = MYC.Node");
            sql.Append(" AND MYCIV.ConditionCode = MYC.ConditionCode");
            sql.Append(" AND MYCIV.YardstickCode = MYC.YardstickCode");
            // Parent node and condition code both come from the caller: e.g. parentNode 5 returns
            // only the rows of that condition code whose ParentNode is 5, and passing 0 gives the
            // first overload's result narrowed to one condition code.
            sql.Append(" WHERE MYC.ParentNode = @ParentNode");
            sql.Append(" AND MYC.ConditionCode = @ConditionCode");
            sql.Append(" AND MYC.YardstickCode = @YardstickCode");
            // Sorted by DisplayOrder only; rows that tie, such as the join repeats of one node,
            // come in no set order among themselves.
            sql.Append(" ORDER BY MYC.DisplayOrder");
            var param = new
            {
                YardstickCode = yardstickCode,
                ConditionCode = conditionCode,
                ParentNode = parentNode
            };

            // Returns an empty sequence when no row under that condition code has the given parent
            // node.
            return Connection.Query<YardstickConditionExtensionDBEntity>(sql.ToString(), param);
        }
    }
}
