/*
 * Makes a backup of an open estimate and checks when it is offered as left by an unexpected end.
 * It is offered while the saved file is older than the backup. It is not offered once the backup
 * is recorded as ended, or when the saved file is newer.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Practices.Unity;
using NLog;
using Privizo.Files;
using Xunit;

namespace Privizo.Tests
{
    public class BackupTests
    {
        static string Path(string name) => System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ClientTestData", name);

        /// <summary>
        /// Subscribes before calling Save so a raise during Save is not missed, then waits up to
        /// thirty seconds for the first IsBusyStateChanged; timing out fails the test.
        /// </summary>
        static void SaveBackup(bool isEndSave)
        {
            using (var saved = new ManualResetEventSlim())
            {
                EventHandler handler = (sender, e) => saved.Set();
                BackupFile.IsBusyStateChanged += handler;
                BackupFile.Save(isEndSave);
                Assert.True(saved.Wait(TimeSpan.FromSeconds(30)));
                BackupFile.IsBusyStateChanged -= handler;
            }
        }

        [SQLiteFact]
        public void ABackupLeftByAnUnexpectedEndIsOfferedRestoredAndThenNoLonger()
        {
            TestFolder.Reset();
            Estimate.Open();
            File.WriteAllText(Path("a.privizo"), "saved before the edits");
            // Dated a minute back so the backup made next is newer than the saved file; the second
            // test dates it a minute ahead for the opposite case.
            File.SetLastWriteTime(Path("a.privizo"), DateTime.Now.AddMinutes(-1));
            App.RpCurrentFilePath.Value = Path("a.privizo");
            BackupFile.CurrentBackupFilePath = string.Empty;

            SaveBackup(isEndSave: false);

            var (infoPath, info) = BackupFile.GetUnexpectedBackupInfo();
            Assert.Equal(Path("a.privizo"), info.FilePath);
            Assert.Equal("テスト工事", info.ConstructionName);
            Assert.Single(BackupFile.GetAllBackupInfo());

            // Restored as the start screen loads a file.
            var container = new UnityContainer();
            container.RegisterType<ILogger>(new InjectionFactory(x => LogManager.GetLogger("logfile")));
            // Execute returns a task; Result blocks until the backup text is migrated, and that
            // text then opens with both rows.
            var text = container.Resolve<PrivizoFileMigration>().Execute(info.BackupFilePath).Result;
            Assert.Equal(new[] { "土工", "砕石" }, Estimate.RowNames(Estimate.Reopen(PrivizoFile.Deserialize(text), string.Empty)));

            // Recorded as ended when offered, it is not offered again.
            BackupFile.SaveBackupInfo(info.FilePath, info.BackupFilePath, info.BackupReason, infoPath, info.ConstructionName, isEndSave: true);
            Assert.Null(BackupFile.GetUnexpectedBackupInfo().BackupInfo);
        }

        [SQLiteFact]
        public void ABackupOlderThanItsSavedFileIsNotOffered()
        {
            TestFolder.Reset();
            Estimate.Open();
            App.RpCurrentFilePath.Value = Path("a.privizo");
            BackupFile.CurrentBackupFilePath = string.Empty;

            SaveBackup(isEndSave: false);
            File.WriteAllText(Path("a.privizo"), "saved after the backup");
            File.SetLastWriteTime(Path("a.privizo"), DateTime.Now.AddMinutes(1));

            Assert.Null(BackupFile.GetUnexpectedBackupInfo().BackupInfo);
        }
    }
}
