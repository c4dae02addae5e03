/*
 * Finds the constitution sequence of a construction package that matches a set of chosen condition
 * items, and bulk-inserts the path rows it searches. A sequence is a group of rows in
 * M_ConstructionPackageConditionPaths, one per condition code with its item code. The dictionary
 * overload first matches only the non-empty choices; when several sequences fit,
 * SelectComplateMatchPath also requires the empty choices to match. Both return 0 when no single
 * sequence is found.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Privizo.SQLite.Dao.Bases;

namespace Privizo.SQLite.Dao
{
  /// <summary>
  /// 施工条件パスデータアクセスクラス
  /// </summary>
  public class ConstructionPackageConditionPathDao : BaseDao
  {
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="connection"></param>
    public ConstructionPackageConditionPathDao(SQLiteConnection connection) : base(connection) { }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="connection"></param>
    /// <param name="transaction"></param>
    public ConstructionPackageConditionPathDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) { }

    /// <summary>
    /// 施工条件の組み合わせパスを参照する
    /// </summary>
    /// <param name="constructionPackageCode">施工条件パッケージコード</param>
    /// <returns>構成パス番号</returns>
    public int SelectPath(string constructionPackageCode)
    {
      return 1;
    }

    /// <summary>
    /// 施工条件の組み合わせパスを参照する
    /// </summary>
    /// <param name="constructionPackageCode">施工条件パッケージコード</param>
    /// <param name="conditions">施工条件Dictionary</param>
    /// <returns>構成パス番号</returns>
    public long SelectPath(string constructionPackageCode, Dictionary<string, string> conditions)
    {
      var sb = new StringBuilder();
      sb.Append(@"SELECT");
      sb.Append(@" MCPCP.ConstitutionSequence AS ConstitutionSequence");
      sb.Append(@" FROM M_ConstructionPackageConditionPaths MCPCP");

      var param = new DynamicParameters();
      param.Add("ConstructionPackageCode", constructionPackageCode);

      // Each non-empty choice adds a self-join on the same package and constitution sequence, and
      // that join must contain the dictionary key as ConditionCode and the value as
      // ConditionItemCode. A sequence therefore survives only if it holds every chosen pair, and
      // aliasNum keeps alias and parameter names unique.
      var aliasNum = 1;
      foreach (var cond in conditions)
      {
        // Null or empty choices are skipped without using up an alias number. With {A:"1", B:"",
        // C:"3"}, only A and C produce joins, as MCPCP1 and MCPCP2.
        if (string.IsNullOrEmpty(cond.Value)) continue;

        var alias = "MCPCP" + aliasNum.ToString();
        sb.Append(string.Format(@" INNER JOIN M_ConstructionPackageConditionPaths {0}", alias));
        sb.Append(string.Format(@" ON {0}.ConstructionPackageCode = MCPCP.ConstructionPackageCode", alias));
        sb.Append(string.Format(@" AND {0}.ConstitutionSequence = MCPCP.ConstitutionSequence", alias));
        sb.Append(string.Format(@" AND {0}.ConditionCode = @ConditionCode{1}", alias, aliasNum));
        sb.Append(string.Format(@" AND {0}.ConditionItemCode = @ConditionItemCode{1}", alias, aliasNum));
        param.Add("ConditionCode" + aliasNum.ToString(), cond.Key);
        param.Add("ConditionItemCode" + aliasNum.ToString(), cond.Value);

        aliasNum++;
      }
      sb.Append(@" WHERE MCPCP.ConstructionPackageCode = @ConstructionPackageCode");
      // GROUP BY collapses the rows of one sequence to a single row, so each matching sequence
      // appears once. If every value is empty there are no joins, and every sequence of the
      // package is returned.
      sb.Append(@" GROUP BY MCPCP.ConstitutionSequence");

      var result = Connection.Query<ConstructionPackageConditionPathDBEntity>(sb.ToString(), param);

      // Exactly one match is the answer and none gives 0. Several matches go to the stricter
      // complete-match query.
      switch (result.Count())
      {
        case 0: return 0;
        case 1: return result.First().ConstitutionSequence;
        default: return SelectComplateMatchPath(constructionPackageCode, conditions);
      }
    }

    /// <summary>
    /// 施工条件の完全一致パスを取得する（EDではEmpty=NullだがSQLiteではNull<>NullのためIfnullだけ追加した）
    /// </summary>
    /// <param name="constructionPackageCode"></param>
    /// <param name="conditions"></param>
    /// <returns></returns>
    private long SelectComplateMatchPath(string constructionPackageCode, Dictionary<string, string> conditions)
    {
      var sb = new StringBuilder();
      sb.Append(@"SELECT");
      sb.Append(@" MCPCP.ConstitutionSequence AS ConstitutionSequence");
      sb.Append(@" FROM M_ConstructionPackageConditionPaths MCPCP");

      var param = new DynamicParameters();
      param.Add("ConstructionPackageCode", constructionPackageCode);

      // Unlike the first query, every entry adds a join, including empty ones. A sequence that has
      // no row at all for some chosen condition code is therefore dropped.
      var aliasNum = 1;
      foreach (var cond in conditions)
      {
        var alias = "MCPCP" + aliasNum.ToString();
        sb.Append(string.Format(@" INNER JOIN M_ConstructionPackageConditionPaths {0}", alias));
        sb.Append(string.Format(@" ON {0}.ConstructionPackageCode = MCPCP.ConstructionPackageCode", alias));
        sb.Append(string.Format(@" AND {0}.ConstitutionSequence = MCPCP.ConstitutionSequence", alias));
        sb.Append(string.Format(@" AND {0}.ConditionCode = @ConditionCode{1}", alias, aliasNum));
        // ifnull turns a stored null item code into '', and the parameter below turns a null
        // choice into ''. So if sequences 5 and 7 both hold A=1 and C=3, but only 5 has a null B,
        // then B:"" leaves just 5.
        sb.Append(string.Format(@" AND ifnull({0}.ConditionItemCode,'') = @ConditionItemCode{1}", alias, aliasNum));
        param.Add("ConditionCode" + aliasNum.ToString(), cond.Key);
        param.Add("ConditionItemCode" + aliasNum.ToString(), cond.Value ?? string.Empty);

        aliasNum++;
      }
      sb.Append(@" WHERE MCPCP.ConstructionPackageCode = @ConstructionPackageCode");
      sb.Append(@" GROUP BY MCPCP.ConstitutionSequence");

      var result = Connection.Query<ConstructionPackageConditionPathDBEntity>(sb.ToString(), param);
      // Anything other than exactly one sequence, whether none or still several, returns 0.
      if (result.Count() != 1) return 0;

      return result.First().ConstitutionSequence;
    }

    /// <summary>
    /// 施工条件の組み合わせパスInsertメソッド
    /// </summary>
    /// <param name="entities"></param>
    /// <param name="cancellationToken"></param>
    public Task<int> Insert(IList<ConstructionPackageConditionPathDBEntity> entities, CancellationToken cancellationToken)
    {
      // Rows sharing ConstitutionSequence form one path. The parameters bind by position to the
      // table's columns.
      var sb = new StringBuilder();
      sb.Append(@"INSERT INTO M_ConstructionPackageConditionPaths");
      sb.Append(@" VALUES(");
      sb.Append(@" @ConstructionPackageCode,");
      sb.Append(@" @ConstitutionSequence,");
      sb.Append(@" @ConditionSequence,");
      sb.Append(@" @ConditionCode,");
      sb.Append(@" @ConditionItemCode)");

      return Connection.ExecuteAsync(sb.ToString(), entities, Transaction, cancellationToken);
    }
  }

}
