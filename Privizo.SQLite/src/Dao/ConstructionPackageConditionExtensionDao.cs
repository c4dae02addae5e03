/*
 * Reads the condition nodes of a construction package one tree level at a time, each joined with
 * its selection value and its default, placeholder and input-check formulas. The one-argument
 * SelectList returns the nodes whose ParentNode is 0, across all conditions of the package. The
 * three-argument overload returns the children of one node within one condition. A tree can
 * therefore be walked by starting with the first overload and passing each returned row's
 * ConditionCode and Node to the second.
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
  /// 施工条件拡張データアクセスクラス
  /// </summary>
  public class ConstructionPackageConditionExtensionDao : BaseDao
  {
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="connection"></param>
    public ConstructionPackageConditionExtensionDao(SQLiteConnection connection) : base(connection) { }

    /// <summary>
    /// 施工条件拡張のリストを親ノードを指定して取得する（施工条件ツリー構築時に使用）
    /// </summary>
    /// <param name="constructionPackageCode">施工条件パッケージコード</param>
    /// <returns>施工条件拡張データ</returns>
    public IEnumerable<ConstructionPackageConditionExtensionDBEntity> SelectList(string constructionPackageCode)
    {
      var sb = new StringBuilder();
      sb.Append(@"SELECT");
      sb.Append(@" MCPC.ConstructionPackageCode AS ConstructionPackageCode,");
      sb.Append(@" MCPC.ConditionCode AS ConditionCode,");
      sb.Append(@" MCPC.Node AS Node,");
      sb.Append(@" MCPC.ParentNode AS ParentNode,");
      sb.Append(@" MCPC.ConditionItemDisplayCode AS ConditionItemDisplayCode,");
      sb.Append(@" MCPC.ConditionItemCode AS ConditionItemCode,");
      sb.Append(@" MCPC.ConditionTitle AS ConditionTitle,");
      sb.Append(@" MCPC.ConditionTitleAlias AS ConditionTitleAlias,");
      sb.Append(@" MCPC.InputType AS InputType,");
      sb.Append(@" MCPC.ConditionConvertData AS ConditionConvertData,");
      sb.Append(@" MCPC.RecommendFormula AS RecommendFormula,");
      sb.Append(@" MCPC.CanNotPDFMatching AS CanNotPDFMatching,");
      sb.Append(@" MCPC.Annotation AS Annotation,");
      sb.Append(@" MCPC.DisplayOrder AS DisplayOrder,");
      sb.Append(@" MCPCSV.SelectionValue AS SelectionValue,");
      sb.Append(@" MCPCIV.DefaultInputValueFormula AS DefaultInputValueFormula,");
      sb.Append(@" MCPCIV.PlaceHolderValueFormula AS PlaceHolderValueFormula,");
      sb.Append(@" MCPCIV.InputCheckFormula AS InputCheckFormula");
      sb.Append(@" FROM M_ConstructionPackageConditions MCPC");
      // The LEFT OUTER joins on package, condition and node keep nodes that have no selection
      // value or input-value row, with those columns null. A node with several selection values
      // yields one row per value, all sharing the same Node.
      sb.Append(@" LEFT OUTER JOIN M_ConstructionPackageConditionSelectionValues MCPCSV");
      sb.Append(@" ON MCPCSV.Node = MCPC.Node");
      sb.Append(@" AND MCPCSV.ConditionCode = MCPC.ConditionCode");
      sb.Append(@" AND MCPCSV.ConstructionPackageCode = MCPC.ConstructionPackageCode");
      sb.Append(@" LEFT OUTER JOIN M_ConstructionPackageConditionInputValues MCPCIV");
      sb.Append(@" ON MCPCIV.Node = MCPC.Node");
      sb.Append(@" AND MCPCIV.ConditionCode = MCPC.ConditionCode");
      sb.Append(@" AND MCPCIV.ConstructionPackageCode = MCPC.ConstructionPackageCode");
      // ParentNode is bound to the fixed value 0 below, so this overload returns only root-level
      // nodes, for every condition code in the package.
      sb.Append(@" WHERE MCPC.ParentNode = @ParentNode");
      sb.Append(@" AND MCPC.ConstructionPackageCode = @ConstructionPackageCode");
      // Ordering by DisplayOrder alone interleaves rows of different conditions by their display
      // order instead of grouping them by condition.
      sb.Append(@" ORDER BY MCPC.DisplayOrder");

      var param = new
      {
        ConstructionPackageCode = constructionPackageCode,
        ParentNode = 0
      };

      // An empty sequence comes back when the package has no rows with ParentNode 0.
      return Connection.Query<ConstructionPackageConditionExtensionDBEntity>(sb.ToString(), param);
    }

    /// <summary>
    /// 施工条件拡張のリストを親ノードを指定して取得する（施工条件ツリー構築時に使用）
    /// </summary>
    /// <param name="constructionPackageCode">施工条件パッケージコード</param>
    /// <param name="conditionCode">施工条件コード</param>
    /// <param name="parentNode">親階層のノード番号</param>
    /// <returns>施工条件拡張データ</returns>
    public IEnumerable<ConstructionPackageConditionExtensionDBEntity> SelectList(string constructionPackageCode, string conditionCode, long parentNode)
    {
      var sb = new StringBuilder();
      sb.Append(@"SELECT");
      sb.Append(@" MCPC.ConstructionPackageCode AS ConstructionPackageCode,");
      sb.Append(@" MCPC.ConditionCode AS ConditionCode,");
      sb.Append(@" MCPC.Node AS Node,");
      sb.Append(@" MCPC.ParentNode AS ParentNode,");
      sb.Append(@" MCPC.ConditionItemDisplayCode AS ConditionItemDisplayCode,");
      sb.Append(@" MCPC.ConditionItemCode AS ConditionItemCode,");
      sb.Append(@" MCPC.ConditionTitle AS ConditionTitle,");
      sb.Append(@" MCPC.ConditionTitleAlias AS ConditionTitleAlias,");
      sb.Append(@" MCPC.InputType AS InputType,");
      sb.Append(@" MCPC.ConditionConvertData AS ConditionConvertData,");
      sb.Append(@" MCPC.RecommendFormula AS RecommendFormula,");
      sb.Append(@" MCPC.CanNotPDFMatching AS CanNotPDFMatching,");
      sb.Append(@" MCPC.Annotation AS Annotation,");
      sb.Append(@" MCPC.DisplayOrder AS DisplayOrder,");
      sb.Append(@" MCPCSV.SelectionValue AS SelectionValue,");
      sb.Append(@" MCPCIV.DefaultInputValueFormula AS DefaultInputValueFormula,");
      sb.Append(@" MCPCIV.PlaceHolderValueFormula AS PlaceHolderValueFormula,");
      sb.Append(@" MCPCIV.InputCheckFormula AS InputCheckFormula");
      sb.Append(@" FROM M_ConstructionPackageConditions MCPC");
      sb.Append(@" LEFT OUTER JOIN M_ConstructionPackageConditionSelectionValues MCPCSV");
      sb.Append(@" ON MCPCSV.Node = MCPC.Node");
      sb.Append(@" AND MCPCSV.ConditionCode = MCPC.ConditionCode");
      sb.Append(@" AND MCPCSV.ConstructionPackageCode = MCPC.ConstructionPackageCode");
      sb.Append(@" LEFT OUTER JOIN M_ConstructionPackageConditionInputValues MCPCIV");
      sb.Append(@" ON MCPCIV.Node = MCPC.Node");
      sb.Append(@" AND MCPCIV.ConditionCode = MCPC.ConditionCode");
      sb.Append(@" AND MCPCIV.ConstructionPackageCode = MCPC.ConstructionPackageCode");
      // Filtering by ConditionCode as well as ParentNode keeps the lookup within one condition.
      // The joins also key nodes by condition code, so a node number alone is not treated as
      // identifying a node across conditions.
      sb.Append(@" WHERE MCPC.ParentNode = @ParentNode");
      sb.Append(@" AND MCPC.ConditionCode = @ConditionCode");
      sb.Append(@" AND MCPC.ConstructionPackageCode = @ConstructionPackageCode");
      sb.Append(@" ORDER BY MCPC.DisplayOrder");

      // Passing parentNode 0 gives the same root level as the one-argument overload, restricted to
      // one condition. A node with no children yields an empty sequence, which ends the descent
      // along that branch.
      var param = new
      {
        ConstructionPackageCode = constructionPackageCode,
        ConditionCode = conditionCode,
        ParentNode = parentNode
      };

      // Dapper buffers the rows, so the method returns a fully read list, empty when nothing
      // matches.
      return Connection.Query<ConstructionPackageConditionExtensionDBEntity>(sb.ToString(), param);
    }
  }
}
