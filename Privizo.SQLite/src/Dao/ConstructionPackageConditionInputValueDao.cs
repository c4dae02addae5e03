/*
 * Bulk-inserts input-value rows into M_ConstructionPackageConditionInputValues. Each row gives the
 * default-value, placeholder and input-check formulas of one condition node, and the extension
 * DAOs read these rows back through joins on package code, condition code and node.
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
  /// 施工条件入力値データアクセスクラス
  /// </summary>
  public class ConstructionPackageConditionInputValueDao : BaseDao
  {
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="connection"></param>
    public ConstructionPackageConditionInputValueDao(SQLiteConnection connection) : base(connection) { }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="connection"></param>
    /// <param name="transaction"></param>
    public ConstructionPackageConditionInputValueDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) { }

    /// <summary>
    /// 施工条件入力値Insertメソッド
    /// </summary>
    /// <param name="entities"></param>
    /// <param name="cancellationToken"></param>
    public Task<int> Insert(IList<ConstructionPackageConditionInputValueDBEntity> entities, CancellationToken cancellationToken)
    {
      // The extension queries join these rows on package, condition code and node, so those three
      // values must equal the ones on the matching condition row or the formulas read back as
      // null. Parameters bind by position, and the result is the summed insert count.
      var sb = new StringBuilder();
      sb.Append(@"INSERT INTO M_ConstructionPackageConditionInputValues");
      sb.Append(@" VALUES(");
      sb.Append(@" @ConstructionPackageCode,");
      sb.Append(@" @ConditionCode,");
      sb.Append(@" @Node,");
      sb.Append(@" @DefaultInputValueFormula,");
      sb.Append(@" @PlaceHolderValueFormula,");
      sb.Append(@" @InputCheckFormula)");

      return Connection.ExecuteAsync(sb.ToString(), entities, Transaction, cancellationToken);
    }
  }

}
