/*
 * Reads and bulk-inserts the deployment rows of a construction package in
 * M_ConstructionPackageConditionDeployments. Each row links the package to a target price table,
 * condition and condition item, and carries a basic unit price code, names, unit, quantity and
 * unit price. Select filters by package code only, and Insert writes a whole list under the base
 * class's Transaction.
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
  /// 施工条件配置データアクセスクラス
  /// </summary>
  public class ConstructionPackageConditionDeploymentDao : BaseDao
  {
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="connection"></param>
    public ConstructionPackageConditionDeploymentDao(SQLiteConnection connection) : base(connection) { }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="connection"></param>
    /// <param name="transaction"></param>
    public ConstructionPackageConditionDeploymentDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) { }

    /// <summary>
    /// 施工条件配置Selectメソッド
    /// </summary>
    /// <param name="constructionPackageCode">施工条件パッケージコード</param>
    /// <returns>施工条件配置データ</returns>
    public IEnumerable<ConstructionPackageConditionDeploymentDBEntity> Select(string constructionPackageCode)
    {
      var sb = new StringBuilder();

      sb.Append(@"SELECT");
      sb.Append(@" CPCD.ConstructionPackageCode,");
      sb.Append(@" CPCD.TargetPriceTableCode,");
      sb.Append(@" CPCD.TargetPriceTableType,");
      sb.Append(@" CPCD.TargetConditionCode,");
      sb.Append(@" CPCD.TargetConditionItemCode,");
      sb.Append(@" CPCD.TextInputValue,");
      sb.Append(@" CPCD.BasicUnitPriceCode,");
      sb.Append(@" CPCD.Name,");
      sb.Append(@" CPCD.StandardName,");
      sb.Append(@" CPCD.Unit,");
      sb.Append(@" CPCD.Quantity,");
      sb.Append(@" CPCD.UnitPrice");
      sb.Append(@" FROM M_ConstructionPackageConditionDeployments CPCD");
      // No ORDER BY is applied, so callers must not rely on the order of the returned rows.
      sb.Append(@" WHERE CPCD.ConstructionPackageCode = @ConstructionPackageCode");

      var param = new
      {
        ConstructionPackageCode = constructionPackageCode
      };

      // Dapper's Query buffers by default, so the rows are read into a list before the method
      // returns. An unknown package code yields an empty sequence, not null.
      return Connection.Query<ConstructionPackageConditionDeploymentDBEntity>(sb.ToString(), param);
    }


    /// <summary>
    /// 施工条件配置Insertメソッド
    /// </summary>
    /// <param name="entities">施工条件配置データ</param>
    /// <param name="cancellationToken"></param>
    public Task<int> Insert(IList<ConstructionPackageConditionDeploymentDBEntity> entities, CancellationToken cancellationToken)
    {
      // The twelve parameters match columns by position because VALUES has no column list, so
      // adding or reordering a table column means changing this list too. The result is the summed
      // count over all entities.
      var sb = new StringBuilder();
      sb.Append(@"INSERT INTO M_ConstructionPackageConditionDeployments");
      sb.Append(@" VALUES (");
      sb.Append(@" @ConstructionPackageCode,");
      sb.Append(@" @TargetPriceTableCode,");
      sb.Append(@" @TargetPriceTableType,");
      sb.Append(@" @TargetConditionCode,");
      sb.Append(@" @TargetConditionItemCode,");
      sb.Append(@" @TextInputValue,");
      sb.Append(@" @BasicUnitPriceCode,");
      sb.Append(@" @Name,");
      sb.Append(@" @StandardName,");
      sb.Append(@" @Unit,");
      sb.Append(@" @Quantity,");
      sb.Append(@" @UnitPrice)");

      return Connection.ExecuteAsync(sb.ToString(), entities, Transaction, cancellationToken);
    }

  }
}
