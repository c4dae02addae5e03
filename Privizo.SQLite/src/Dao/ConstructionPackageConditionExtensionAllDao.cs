/*
 * Reads every condition node of a construction package in one query, whatever its place in the
 * tree, together with its selection value and input-value formulas. It only reads, so it has just
 * the connection constructor and passes no transaction to the query.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;

using Privizo.SQLite.Dao.Bases;

namespace Privizo.SQLite.Dao
{
  /// <summary>
  /// 施工条件拡張Allデータアクセスクラス
  /// </summary>
  public class ConstructionPackageConditionExtensionAllDao : BaseDao
  {
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="connection"></param>
    public ConstructionPackageConditionExtensionAllDao(SQLiteConnection connection) : base(connection) { }

    /// <summary>
    /// 施工条件拡張Allのリストを取得する
    /// </summary>
    /// <param name="constructionPackageCode"></param>
    /// <returns></returns>
    public IEnumerable<ConstructionPackageConditionExtensionDBEntity> SelectList(string constructionPackageCode)
    {
      // ConditionItemDisplayCode and CanNotPDFMatching are not selected here, so Dapper leaves
      // those properties of the returned entities at their default values.
      var sb = new StringBuilder();
      sb.Append(@"SELECT");
      sb.Append(@" MCPC.ConstructionPackageCode AS ConstructionPackageCode,");
      sb.Append(@" MCPC.ConditionCode AS ConditionCode,");
      sb.Append(@" MCPC.Node AS Node,");
      sb.Append(@" MCPC.ParentNode AS ParentNode,");
      sb.Append(@" MCPC.ConditionItemCode AS ConditionItemCode,");
      sb.Append(@" MCPC.ConditionTitle AS ConditionTitle,");
      sb.Append(@" MCPC.ConditionTitleAlias AS ConditionTitleAlias,");
      sb.Append(@" MCPC.InputType AS InputType,");
      sb.Append(@" MCPC.ConditionConvertData AS ConditionConvertData,");
      sb.Append(@" MCPC.RecommendFormula AS RecommendFormula,");
      sb.Append(@" MCPC.Annotation AS Annotation,");
      sb.Append(@" MCPC.DisplayOrder AS DisplayOrder,");
      sb.Append(@" MCPCSV.SelectionValue AS SelectionValue,");
      sb.Append(@" MCPCIV.DefaultInputValueFormula AS DefaultInputValueFormula,");
      sb.Append(@" MCPCIV.PlaceHolderValueFormula AS PlaceHolderValueFormula,");
      sb.Append(@" MCPCIV.InputCheckFormula AS InputCheckFormula");
      sb.Append(@" FROM M_ConstructionPackageConditions MCPC");
      // Both joins are LEFT OUTER and match on package code, condition code and node. A node
      // without a selection value or input-value row still appears, with those columns null, and a
      // node with several selection values appears once per value.
      sb.Append(@" LEFT OUTER JOIN M_ConstructionPackageConditionSelectionValues MCPCSV");
      sb.Append(@" ON MCPCSV.Node = MCPC.Node");
      sb.Append(@" AND MCPCSV.ConditionCode = MCPC.ConditionCode");
      sb.Append(@" AND MCPCSV.ConstructionPackageCode = MCPC.ConstructionPackageCode");
      sb.Append(@" LEFT OUTER JOIN M_ConstructionPackageConditionInputValues MCPCIV");
      sb.Append(@" ON MCPCIV.Node = MCPC.Node");
      sb.Append(@" AND MCPCIV.ConditionCode = MCPC.ConditionCode");
      sb.Append(@" AND MCPCIV.ConstructionPackageCode = MCPC.ConstructionPackageCode");
      sb.Append(@" WHERE MCPC.ConstructionPackageCode = @ConstructionPackageCode");
      // Ordering by condition code, then node, then display order keeps each condition's rows
      // together in node order.
      sb.Append(@" ORDER BY MCPC.ConditionCode, MCPC.Node, MCPC.DisplayOrder");

      var param = new
      {
        ConstructionPackageCode = constructionPackageCode
      };

      // Results are buffered, and an unknown package code gives an empty sequence.
      return Connection.Query<ConstructionPackageConditionExtensionDBEntity>(sb.ToString(), param);
    }
  }
}
