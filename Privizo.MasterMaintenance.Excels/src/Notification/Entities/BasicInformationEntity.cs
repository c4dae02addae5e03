/*
 * Holds a notification's code, display date, publication start and end dates, and subject. The
 * constructor stores each value as given, without comparing the dates, and private setters keep it
 * unchanged afterward.
 */
using System;

namespace Privizo.MasterMaintenance.Excels.Notification.Entities
{
    public sealed class BasicInformationEntity
    {
        public string NotificationCode { get; private set; }

        public DateTime DisplayDate { get; private set; }

        public DateTime PublicationStartDate { get; private set; }

        public DateTime PublicationEndDate { get; private set; }

        public string Subject { get; private set; }


        public BasicInformationEntity(string notificationCode,
                                      DateTime displayDate,
                                      DateTime publicationStartDate,
                                      DateTime publicationEndDate,
                                      string subject)
        {
            NotificationCode = notificationCode;
            DisplayDate = displayDate;
            PublicationStartDate = publicationStartDate;
            PublicationEndDate = publicationEndDate;
            Subject = subject;
        }
    }
}
