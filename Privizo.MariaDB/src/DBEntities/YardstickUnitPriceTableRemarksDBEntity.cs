using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities
{
  /// <summary>
  /// 単価表備考（作業歩掛）
  /// </summary>
  public class YardstickUnitPriceTableRemarksDBEntity : CommonColumnDBEntity
  {
    /// <summary>
    /// 単価年度
    /// </summary>
    public string YardstickYear { get; set; }

    /// <summary>
    /// 単価月
    /// </summary>
    public string YardstickMonth { get; set; }

    /// <summary>
    /// 改定
    /// </summary>
    public short YardstickRevision { get; set; }

    /// <summary>
    /// 発注者分類コード
    /// </summary>
    public string YardstickOrdererCategoryCode { get; set; }

    /// <summary>
    /// 基準分類コード
    /// </summary>
    public string YardstickStandardCategoryCode { get; set; }

    /// <summary>
    /// 作業歩掛コード
    /// </summary>
    public string YardstickCode { get; set; }

    /// <summary>
    /// 表連番
    /// </summary>
    public short YardstickUnitPriceTableRemarksSequence { get; set; }

    /// <summary>
    /// 備考
    /// </summary>
    public string Remarks { get; set; }
  }
}
