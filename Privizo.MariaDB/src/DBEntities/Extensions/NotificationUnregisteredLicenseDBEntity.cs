using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities.Extensions
{
  /// <summary>
  /// 通知未登録ライセンス
  /// </summary>
  public sealed class NotificationUnregisteredLicenseDBEntity : BaseDBEntity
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
