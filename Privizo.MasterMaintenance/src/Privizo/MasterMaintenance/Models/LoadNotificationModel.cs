/*
 * Reads one notice from an Excel file and writes it as a single row through an insert-or-update
 * keyed on the table's keys, so loading the same notice code again overwrites the stored notice.
 */
using System;
using Privizo.Elements;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels.Notification;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// お知らせ読み込みのモデル
    /// </summary>
    public class LoadNotificationModel
    {
        /// <summary>
        /// The caller supplies userCode and now, and they are written as the row's audit values.
        /// </summary>
        public void Load(string path, NotificationExcelVersion excelVersion, int userCode, DateTime now)
        {
            var excel = new NotificationExcel(new FilePathElement(path), excelVersion);
            // Read runs before the write, so the BasicInformation and Contents values are ready
            // when the entity is built.
            excel.Read();

            // No delete runs first: notices not in this file remain, and only the matching key is
            // inserted or updated.
            ModelHelper.Write((connection, transaction) =>
                new NotificationDao(connection).InsertOnDuplicateKeyUpdate(new NotificationDBEntity
                {
                    NotificationCode = excel.BasicInformation.NotificationCode,
                    DisplayDate = excel.BasicInformation.DisplayDate,
                    PublicationStartDate = excel.BasicInformation.PublicationStartDate,
                    PublicationEndDate = excel.BasicInformation.PublicationEndDate,
                    Subject = excel.BasicInformation.Subject,
                    Contents = excel.Contents.Contents,
                    Enabled = true,
                    UpdateUserCode = userCode,
                    UpdateTimestamp = now,
                }));
        }
    }
}
