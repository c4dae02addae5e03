-- Schema of Notification.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_Notifications (
    NotificationCode TEXT,
    DisplayDate TEXT,
    PublicationStartDate TEXT,
    PublicationEndDate TEXT,
    Subject TEXT,
    Contents TEXT,
    DisplayOrder INTEGER
);
