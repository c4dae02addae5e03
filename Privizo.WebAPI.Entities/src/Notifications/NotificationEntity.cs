/*
 * Sealed record for one notification, holding its code, subject, contents, display order and three
 * dates. The DateTime fields are not nullable, so any that are never set hold DateTime.MinValue.
 */
using System;

namespace Privizo.WebAPI.Entities.Notifications
{
    public sealed class NotificationEntity : CommonColumnEntity
    {
        public string NotificationCode { get; set; }

        public DateTime DisplayDate { get; set; }

        public DateTime PublicationStartDate { get; set; }

        public DateTime PublicationEndDate { get; set; }

        public string Subject { get; set; }

        public string Contents { get; set; }

        public Int64 DisplayOrder { get; set; }
    }
}
