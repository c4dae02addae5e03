/*
 * Bulk-inserts condition rows into M_ConstructionPackageConditions. Each row is one node of a
 * package's condition tree, linked to its parent by ParentNode, and the extension DAOs read these
 * rows back.
 */
using Privizo.SQLite.DBEntities;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;

using Privizo.SQLite.Dao.Bases;
using System.Threading.Tasks;
using System.Threading;

namespace Privizo.SQLite.Dao
{
  /// <summary>
  /// 施工条件データアクセスクラス
  /// </summary>
  public class ConstructionPackageConditionDao : BaseDao
  {
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="connection"></param>
    public ConstructionPackageConditionDao(SQLiteConnection connection) : base(connection) { }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="connection"></param>
    /// <param name="transaction"></param>
    public ConstructionPackageConditionDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) { }

    /// <summary>
    /// 施工条件Insertメソッド
    /// </summary>
    /// <param name="entities"></param>
    /// <param name="cancellationToken"></param>
    public Task<int> Insert(IList<ConstructionPackageConditionDBEntity> entities, CancellationToken cancellationToken)
    {
      // The statement has no column list, so the fourteen parameters bind by position and must
      // match the table's column order exactly. ExecuteAsync runs once per entity with the base
      // class's Transaction and returns the total rows inserted.
      var sb = new StringBuilder();
      sb.Append(@"INSERT INTO M_ConstructionPackageConditions");
      sb.Append(@" VALUES(");
      sb.Append(@" @ConstructionPackageCode,");
      sb.Append(@" @ConditionCode,");
      sb.Append(@" @Node,");
      sb.Append(@" @ParentNode,");
      sb.Append(@" @ConditionItemDisplayCode,");
      sb.Append(@" @ConditionItemCode,");
      sb.Append(@" @ConditionTitle,");
      sb.Append(@" @ConditionTitleAlias,");
      sb.Append(@" @InputType,");
      sb.Append(@" @ConditionConvertData,");
      sb.Append(@" @RecommendFormula,");
      sb.Append(@" @CanNotPDFMatching,");
      sb.Append(@" @Annotation,");
      sb.Append(@" @DisplayOrder)");

      return Connection.ExecuteAsync(sb.ToString(), entities, Transaction, cancellationToken);
    }
  }

}
