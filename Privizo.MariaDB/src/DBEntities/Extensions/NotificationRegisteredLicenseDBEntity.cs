using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities.Extensions
{
  /// <summary>
  /// 通知登録済みライセンス
  /// </summary>
  public sealed class NotificationRegisteredLicenseDBEntity : BaseDBEntity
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
