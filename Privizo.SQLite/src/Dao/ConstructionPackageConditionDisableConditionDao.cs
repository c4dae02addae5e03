/*
 * Reads and bulk-inserts the disable conditions of a construction package in
 * M_ConstructionPackageConditionDisableConditions. Each row holds a sequence, a formula, and the
 * condition code and item code it refers to. Select returns one package's rows, and Insert writes
 * a list under the base class's Transaction.
 */
using Dapper;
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
  /// 施工条件無効条件データアクセスクラス
  /// </summary>
  public class ConstructionPackageConditionDisableConditionDao : BaseDao
  {
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="connection"></param>
    public ConstructionPackageConditionDisableConditionDao(SQLiteConnection connection) : base(connection) { }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="connection"></param>
    /// <param name="transaction"></param>
    public ConstructionPackageConditionDisableConditionDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) { }

    /// <summary>
    /// 施工条件無効条件Selectメソッド
    /// </summary>
    /// <param name="constructionPackageCode"></param>
    /// <returns></returns>
    public IEnumerable<ConstructionPackageConditionDisableConditionDBEntity> Select(string constructionPackageCode)
    {
      var sb = new StringBuilder();
      sb.Append(@"SELECT");
      sb.Append(@" MCPCDC.ConstructionPackageCode,");
      sb.Append(@" MCPCDC.DisableConditionSequence,");
      sb.Append(@" MCPCDC.DisableConditionFormula,");
      sb.Append(@" MCPCDC.DisableConditionCode,");
      sb.Append(@" MCPCDC.DisableConditionItemCode");
      sb.Append(@" FROM M_ConstructionPackageConditionDisableConditions MCPCDC");
      sb.Append(@" WHERE MCPCDC.ConstructionPackageCode = @ConstructionPackageCode");
      // Rows come back ordered by DisableConditionSequence, so callers get the disable conditions
      // in their defined sequence rather than in storage order.
      sb.Append(@" ORDER BY MCPCDC.DisableConditionSequence");

      var param = new
      {
        ConstructionPackageCode = constructionPackageCode
      };

      // An unknown package code yields an empty sequence. The formula text is returned as stored
      // and is not evaluated here.
      return Connection.Query<ConstructionPackageConditionDisableConditionDBEntity>(sb.ToString(), param);
    }


    /// <summary>
    /// 施工条件無効条件Insertメソッド
    /// </summary>
    /// <param name="entities"></param>
    /// <param name="cancellationToken"></param>
    public Task<int> Insert(IList<ConstructionPackageConditionDisableConditionDBEntity> entities, CancellationToken cancellationToken)
    {
      // Parameters bind to columns by position, so their order must match the table. Dapper
      // executes once per entity and returns the total inserted count.
      var sb = new StringBuilder();
      sb.Append(@"INSERT INTO M_ConstructionPackageConditionDisableConditions");
      sb.Append(@" VALUES(");
      sb.Append(@" @ConstructionPackageCode,");
      sb.Append(@" @DisableConditionSequence,");
      sb.Append(@" @DisableConditionFormula,");
      sb.Append(@" @DisableConditionCode,");
      sb.Append(@" @DisableConditionItemCode)");

      return Connection.ExecuteAsync(sb.ToString(), entities, Transaction, cancellationToken);
    }

  }
}
