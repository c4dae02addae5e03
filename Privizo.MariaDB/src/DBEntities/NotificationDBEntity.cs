using Privizo.MariaDB.DBEntities.Bases;
using System;
using System.Dynamic;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// お知らせテーブルデータエンティティ
    /// </summary>
    public sealed class NotificationDBEntity : CommonColumnDBEntity
    {
        #region プロパティ

        /// <summary>
        /// お知らせコード
        /// </summary>
        public string NotificationCode { get; set; }

        /// <summary>
        /// 表示日時
        /// </summary>
        public DateTime DisplayDate { get; set; }

        /// <summary>
        /// 公開開始日時
        /// </summary>
        public DateTime PublicationStartDate { get; set; }

        /// <summary>
        /// 公開終了日時
        /// </summary>
        public DateTime PublicationEndDate { get; set; }

        /// <summary>
        /// 件名
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        /// 本文
        /// </summary>
        public string Contents { get; set; }

        /// <summary>
        /// 表示順
        /// </summary>
        public long DisplayOrder { get; set; }

        #endregion プロパティ
    }
}
