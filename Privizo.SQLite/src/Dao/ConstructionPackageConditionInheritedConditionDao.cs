/*
 * Reads and bulk-inserts the inherited conditions of a construction package in
 * M_ConstructionPackageConditionInheritedConditions. Each row maps a condition and condition item
 * of this package to a condition and item of a price table, given by InheritedPriceTableType and
 * InheritedPriceTableCode. Select returns all rows of one package, and Insert writes a list under
 * the base class's Transaction.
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
  /// 施工条件継承条件データアクセスクラス
  /// </summary>
  public class ConstructionPackageConditionInheritedConditionDao : BaseDao
  {
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="connection"></param>
    public ConstructionPackageConditionInheritedConditionDao(SQLiteConnection connection) : base(connection) { }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="connection"></param>
    /// <param name="transaction"></param>
    public ConstructionPackageConditionInheritedConditionDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) { }

    /// <summary>
    /// 施工条件継承条件Selectメソッド
    /// </summary>
    /// <param name="constructionPackageCode">施工条件パッケージコード</param>
    /// <returns>施工条件継承条件データ</returns>
    public IEnumerable<ConstructionPackageConditionInheritedConditionDBEntity> Select(string constructionPackageCode)
    {
      var sb = new StringBuilder();

      sb.Append(@"SELECT");
      sb.Append(@" MCPCIC.ConstructionPackageCode,");
      sb.Append(@" MCPCIC.ConditionCode,");
      sb.Append(@" MCPCIC.ConditionItemCode,");
      sb.Append(@" MCPCIC.InheritedPriceTableType,");
      sb.Append(@" MCPCIC.InheritedPriceTableCode,");
      sb.Append(@" MCPCIC.InheritedConditionCode,");
      sb.Append(@" MCPCIC.InheritedConditionItemCode");
      sb.Append(@" FROM M_ConstructionPackageConditionInheritedConditions MCPCIC");
      // There is no ORDER BY, so row order is whatever SQLite returns.
      sb.Append(@" WHERE MCPCIC.ConstructionPackageCode = @ConstructionPackageCode");

      var param = new
      {
        ConstructionPackageCode = constructionPackageCode
      };

      // An unknown package code gives an empty sequence, and the rows are buffered before the
      // method returns.
      return Connection.Query<ConstructionPackageConditionInheritedConditionDBEntity>(sb.ToString(), param);
    }

    /// <summary>
    /// 施工条件継承条件Insertメソッド
    /// </summary>
    /// <param name="entities"></param>
    /// <param name="cancellationToken"></param>
    public Task<int> Insert(IList<ConstructionPackageConditionInheritedConditionDBEntity> entities, CancellationToken cancellationToken)
    {
      // The seven parameters bind by position to the table's columns, since VALUES has no column
      // list. Dapper runs the insert once per entity and returns the total count, which is 0 for
      // an empty list.
      var sb = new StringBuilder();
      sb.Append(@"INSERT INTO M_ConstructionPackageConditionInheritedConditions");
      sb.Append(@" VALUES(");
      sb.Append(@" @ConstructionPackageCode,");
      sb.Append(@" @ConditionCode,");
      sb.Append(@" @ConditionItemCode,");
      sb.Append(@" @InheritedPriceTableType,");
      sb.Append(@" @InheritedPriceTableCode,");
      sb.Append(@" @InheritedConditionCode,");
      sb.Append(@" @InheritedConditionItemCode)");

      return Connection.ExecuteAsync(sb.ToString(), entities, Transaction, cancellationToken);
    }

  }
}
