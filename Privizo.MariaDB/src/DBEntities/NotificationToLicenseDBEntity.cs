using Privizo.MariaDB.DBEntities.Bases;
using System.Dynamic;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// お知らせ公開ライセンステーブルデータエンティティ
    /// </summary>
    public sealed class NotificationToLicenseDBEntity : BaseDBEntity
    {
        #region プロパティ

        /// <summary>
        /// お知らせコード
        /// </summary>
        public string NotificationCode { get; set; }

        /// <summary>
        /// プロダクトキー
        /// </summary>
        public string ProductKey { get; set; }

        #endregion プロパティ
    }
}
