/*
 * Holds one news item row: a code, a display date, a publication window, a subject, a body and a
 * display order. It can be built empty and filled property by property, or filled in one step by
 * the seven-argument constructor. Neither path validates anything, so nulls and any order of dates
 * are stored exactly as given.
 */
using Privizo.SQLite.DBEntities.Bases;
using System;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 新着情報のデータベースエンティティクラス
	/// </summary>
	public sealed class NotificationDBEntity : BaseDBEntity
	{
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public NotificationDBEntity()
        {
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="notificationCode">新着情報コード</param>
        /// <param name="displayDate">表示日付</param>
        /// <param name="publicationStartDate">公開開始日</param>
        /// <param name="publicationEndDate">公開終了日</param>
        /// <param name="subject">件名</param>
        /// <param name="contents">内容</param>
        /// <param name="displayOrder">表示順序</param>
        public NotificationDBEntity(string notificationCode, DateTime displayDate, DateTime publicationStartDate, DateTime publicationEndDate, string subject, string contents, long displayOrder)
        {
            // The code is copied without a null or empty check.
            this.NotificationCode = notificationCode;
            this.DisplayDate = displayDate;
            // Start and end are both DateTime and sit next to each other in the argument list, so
            // passing them swapped still compiles. A start later than the end is stored unchanged,
            // because no ordering check is made here.
            this.PublicationStartDate = publicationStartDate;
            this.PublicationEndDate = publicationEndDate;
            this.Subject = subject;
            this.Contents = contents;
            // The display order is a long, the same type as the ordering columns of the other
            // entities in this namespace.
            this.DisplayOrder = displayOrder;
        }

        /// <summary>
        /// 新着情報コード
        /// </summary>
        public string NotificationCode { get; set; }

        /// <summary>
        /// 表示日付
        /// </summary>
        public DateTime DisplayDate { get; set; }

        /// <summary>
        /// 公開開始日
        /// </summary>
        public DateTime PublicationStartDate { get; set; }

        /// <summary>
        /// 公開終了日
        /// </summary>
        public DateTime PublicationEndDate { get; set; }

        /// <summary>
        /// 件名
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        /// 内容
        /// </summary>
        public string Contents { get; set; }

        /// <summary>
        /// 表示順序
        /// </summary>
        public long DisplayOrder { get; set; }
    }
}
