using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities.Extensions
{
  /// <summary>
  /// ライセンスユーザ備考
  /// </summary>
  public sealed class LicenseUserRemarksDBEntity: BaseDBEntity
  {
    /// <summary>
    /// プロダクトキー
    /// </summary>
    public string ProductKey { get; set; }

    /// <summary>
    /// 備考
    /// </summary>
    public string Remarks { get; set; }
  }
}
