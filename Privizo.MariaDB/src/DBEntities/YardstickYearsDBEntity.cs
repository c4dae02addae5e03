using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities
{
  /// <summary>
  /// 単価年度（作業歩掛）
  /// </summary>
  public class YardstickYearsDBEntity : CommonColumnDBEntity
  {
    /// <summary>
    /// 作業歩掛年度
    /// </summary>
    public string YardstickYear { get; set; }

    /// <summary>
    /// 作業歩掛月
    /// </summary>
    public string YardstickMonth { get; set; }

    /// <summary>
    /// 改定
    /// </summary>
    public short YardstickRevision { get; set; }
  }
}
