/*
 * Reads and bulk-inserts the remark rows of a common table in
 * M_ConstructionPackageCommonTableRemarks through Dapper on the connection held by BaseDao. Select
 * returns one common table's remarks in sequence order, and Insert writes a list of entities in
 * one call under the base class's Transaction.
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
  /// 施工条件共通表備考データアクセスクラス
  /// </summary>
  public class ConstructionPackageCommonTableRemarksDao : BaseDao
  {
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="connection"></param>
    public ConstructionPackageCommonTableRemarksDao(SQLiteConnection connection) : base(connection) { }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="connection"></param>
    /// <param name="transaction"></param>
    public ConstructionPackageCommonTableRemarksDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) { }

    /// <summary>
    /// 施工条件共通表備考Selectメソッド。
    /// </summary>
    /// <param name="commonTableCode">共通表コード</param>
    /// <returns>施工条件共通表備考データ</returns>
    public IEnumerable<ConstructionPackageCommonTableRemarksDBEntity> Select(string commonTableCode)
    {
      var sb = new StringBuilder();
      sb.Append(@"SELECT");
      sb.Append(@" CommonTableCode,");
      sb.Append(@" CommonTableRemarksSequence,");
      sb.Append(@" Remarks AS Remarks");
      sb.Append(@" FROM M_ConstructionPackageCommonTableRemarks");
      sb.Append(@" WHERE CommonTableCode = @CommonTableCode");
      // Ordering by CommonTableRemarksSequence returns the remarks in their sequence order;
      // without it SQLite gives no guaranteed row order.
      sb.Append(@" ORDER BY CommonTableRemarksSequence");

      var param = new
      {
        CommonTableCode = commonTableCode,
      };

      return Connection.Query<ConstructionPackageCommonTableRemarksDBEntity>(sb.ToString(), param);
    }

    /// <summary>
    /// 施工条件共通表備考Insertメソッド
    /// </summary>
    /// <param name="entities"></param>
    /// <param name="cancellationToken"></param>
    public Task<int> Insert(IList<ConstructionPackageCommonTableRemarksDBEntity> entities, CancellationToken cancellationToken)
    {
      // VALUES lists no column names, so the three parameters must stay in the table's column
      // order. Dapper runs the statement once per element of entities, and the task yields the
      // summed affected-row count, which is 0 for an empty list.
      var sb = new StringBuilder();
      sb.Append(@"INSERT INTO M_ConstructionPackageCommonTableRemarks");
      sb.Append(@" VALUES(");
      sb.Append(@" @CommonTableCode,");
      sb.Append(@" @CommonTableRemarksSequence,");
      sb.Append(@" @Remarks)");

      return Connection.ExecuteAsync(sb.ToString(), entities, Transaction, cancellationToken);
    }

  }
}
