/*
 * Keeps a rolling set of backups of the open estimate in a configured directory, each stored as a
 * pair of files with the same base name: the serialized estimate (.bak) and a JSON info record
 * (.bk2). The record holds the source file path, the backup reason, the estimate name, the save
 * time and whether it was an end save. Callers save directly or through BackupCycleOperation,
 * which saves once every configured number of operations. Save takes a snapshot of the state on
 * the calling thread, then writes on a background task and prunes the oldest pairs. After a crash,
 * GetUnexpectedBackupInfo offers the newest pair if it is newer than its source file.
 */
using Privizo.Core.Entities;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Managers;
using Privizo.Common.Serializers.Json;

using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System;

namespace Privizo.Files
{
    public static class BackupFile
    {
        /// <summary>
        /// One serializer instance is shared by every read and write of info records.
        /// </summary>
        private static readonly JsonSerializer<BackupInfoEntity> backupSerializer = new JsonSerializer<BackupInfoEntity>();

        private static readonly object saveLock = new object();
        private static readonly object busyLock = new object();
        private static int pendingSaveCount = 0;

        public const string BackupExtension = ".bak";
        public const string BackupInfoExtension = ".bk2";
        /// <summary>
        /// Empty means no backup path has been chosen for the open estimate, so the next Save looks
        /// one up or creates one.
        /// </summary>
        public static string CurrentBackupFilePath { get; set; } = string.Empty;
        /// <summary>
        /// Copied into the info record's BackupReason on each Save; BackUpReasonNewFile and
        /// BackUpReasonPDF are the values defined here for it.
        /// </summary>
        public static string CurrentNewFileBackUpReason { get; set; }

        public const string BackUpReasonNewFile = "新規";
        public const string BackUpReasonPDF = "PDF";

        public static event EventHandler IsBusyStateChanged;

        /// <summary>
        /// These settings are read from the app config on every access, not cached; int.Parse
        /// throws if a numeric setting is missing or not a number.
        /// </summary>
        public static string BackupDirectory => ConfigurationManager.AppSettings["Backup:InitialDirectory"];
        private static int BackupOperationCycle => int.Parse(ConfigurationManager.AppSettings["Backup:OperationCycle"]);
        private static int BackupMaxHoldingNum => int.Parse(ConfigurationManager.AppSettings["Backup:MaxHoldingNum"]);
        /// <summary>
        /// Counts operations since the last cycle save; each cycle save and
        /// ResetBackupOperationCount set it back to zero.
        /// </summary>
        public static int BackupOperationCount { get; private set; } = 0;

        public static bool IsBusy { get; private set; } = false;

        /// <summary>
        /// All app state is captured here on the calling thread before Task.Run, so the background
        /// work writes the estimate as it was at call time even if another estimate is opened
        /// meanwhile. A non-empty serializeText is written as given, without serializing again.
        /// </summary>
        public static void Save(bool isEndSave, string serializeText = null)
        {
            var constructionManager = App.RpConstructionManager.Value;
            var construction = constructionManager.Construction;
            if (string.IsNullOrEmpty(serializeText))
            {
                serializeText = PrivizoFile.Serialize(construction);
            }
            var currentFilePath = App.RpCurrentFilePath.Value;
            var currentBackupFilePath = CurrentBackupFilePath;
            var backUpReason = CurrentNewFileBackUpReason;
            lock (busyLock)
            {
                pendingSaveCount++;
                IsBusy = true;
            }
            Task.Run(() =>
            {
                lock (saveLock)
                {
                    try
                    {
                        if (string.IsNullOrWhiteSpace(currentBackupFilePath) && App.RpConstructionManager.Value == constructionManager)
                        {
                            currentBackupFilePath = CurrentBackupFilePath;
                        }
                        if (!Directory.Exists(BackupDirectory))
                        {
                            Directory.CreateDirectory(BackupDirectory);
                        }
                        var backupInfos = Directory.GetFiles(BackupDirectory, $"*{BackupInfoExtension}");
                        // Pruning is needed once the count of info files reaches MaxHoldingNum; for
                        // example, with 5 allowed and 5 present, one must go before a new pair is added.
                        var isNeedDeleteOld = backupInfos.Length >= BackupMaxHoldingNum;
                        // The directory is scanned only when pruning or when no backup path is known yet;
                        // otherwise the known .bak is simply overwritten.
                        if (isNeedDeleteOld || string.IsNullOrWhiteSpace(currentBackupFilePath))
                        {
                            var backupInfoList = new List<BackupInfoEntity>();
                            var isExsitCurrentFilePath = false;
                            foreach (var backupInfo in backupInfos)
                            {
                                if (TryLoadBackUpInfo(backupInfo, out var readBackupInfoEntity))
                                {
                                    backupInfoList.Add(readBackupInfoEntity);
                                    // A record for the same source file gives the backup path to reuse, so
                                    // one estimate file keeps a single backup pair.
                                    if (currentFilePath != readBackupInfoEntity.FilePath)
                                    {
                                        continue;
                                    }
                                    isExsitCurrentFilePath = true;
                                    currentBackupFilePath = readBackupInfoEntity.BackupFilePath;
                                    // Without pruning, the scan stops at the first match; with pruning,
                                    // every record is loaded so all of them can be ranked by date.
                                    if (isNeedDeleteOld)
                                    {
                                        continue;
                                    }
                                    break;
                                }
                                // Info files that fail to load are deleted together with their .bak
                                // partner, so damaged pairs stop counting toward the limit.
                                File.Delete(backupInfo);
                                File.Delete(backupInfo.Replace(BackupInfoExtension,BackupExtension));
                            }
                            if (string.IsNullOrWhiteSpace(currentBackupFilePath))
                            {
                                // Path.GetRandomFileName is used without its random extension, and a new
                                // name is drawn until no file of that name exists.
                                currentBackupFilePath = Path.Combine(BackupDirectory, Path.GetRandomFileName().Split('.')[0] + BackupExtension);
                                while (File.Exists(currentBackupFilePath))
                                {
                                    currentBackupFilePath = Path.Combine(BackupDirectory, Path.GetRandomFileName().Split('.')[0] + BackupExtension);
                                }
                            }
                            // The path is published only if the captured construction manager is still the
                            // current one, so a backup for an estimate that is no longer open does not
                            // become current.
                            if (App.RpConstructionManager.Value == constructionManager)
                            {
                                CurrentBackupFilePath = currentBackupFilePath;
                            }
                            // Deletion happens only when a new pair is about to be added. Records are
                            // sorted newest first and all but the newest MaxHoldingNum - 1 are removed;
                            // for example, 5 allowed and 6 present keeps 4, and the new pair makes 5.
                            if (isNeedDeleteOld && !isExsitCurrentFilePath)
                            {
                                foreach (var oldBackupInfo in backupInfoList.OrderByDescending(x => x.UpdateDate).Skip(BackupMaxHoldingNum - 1))
                                {
                                    File.Delete(oldBackupInfo.BackupFilePath);
                                    File.Delete(oldBackupInfo.BackupFilePath.Replace(BackupExtension,BackupInfoExtension));
                                }
                            }
                        }
                        // The info path is made from the backup path by swapping the extension.
                        Save(construction, currentFilePath, currentBackupFilePath, backUpReason, currentBackupFilePath.Replace(BackupExtension, BackupInfoExtension), serializeText, isEndSave);
                    }
                    finally
                    {
                        lock (busyLock)
                        {
                            pendingSaveCount--;
                            IsBusy = pendingSaveCount > 0;
                        }
                        // Raised on the thread-pool thread that runs the task, not on the UI thread.
                        IsBusyStateChanged?.Invoke(null, EventArgs.Empty);
                    }
                }
            });
        }

        /// <summary>
        /// 現在の保存先ファイルのバックアップを削除する
        /// </summary>
        public static void DeleteCurrent()
        {
            // Does nothing when no backup path has been chosen, and leaves CurrentBackupFilePath
            // unchanged either way.
            if (!string.IsNullOrWhiteSpace(CurrentBackupFilePath))
            {
                Delete(CurrentBackupFilePath);
            }
        }

        /// <summary>
        /// 指定先ファイルのバックアップを削除する
        /// </summary>
        public static void Delete(string filePath)
        {
            File.Delete(filePath);
            File.Delete(filePath.Replace(BackupExtension, BackupInfoExtension));
        }

        /// <summary>
        /// For example, with OperationCycle 10, calls 1–9 only count and call 10 resets the count
        /// and saves; a cycle of 1 or less saves on every call.
        /// </summary>
        public static void BackupCycleOperation(string serializeText = null)
        {
            BackupOperationCount++;
            if (BackupOperationCount >= BackupOperationCycle)
            {
                BackupOperationCount = 0;
                Save(false, serializeText);
            }
        }

        public static void ResetBackupOperationCount()
        {
            BackupOperationCount = 0;
        }

        /// <summary>
        /// Any exception while reading or deserializing, such as a missing or malformed file, gives
        /// false and a null entity.
        /// </summary>
        public static bool TryLoadBackUpInfo(string backupInfoPath, out BackupInfoEntity backupInfoEntity)
        {
            try
            {
                backupInfoEntity = LoadBackupInfo(backupInfoPath);
                return true;
            }
            catch
            {
                backupInfoEntity = null;
                return false;
            }
        }

        /// <summary>
        /// Only the newest record by UpdateDate is considered, so if it came from an end save
        /// nothing is returned even when older records did not. A backup made at 10:05 of a file
        /// last written at 10:00 is offered; one made at 9:55 is not. When nothing qualifies, the
        /// result is (null, null).
        /// </summary>
        public static (string BackupInfoPath, BackupInfoEntity BackupInfo) GetUnexpectedBackupInfo()
        {
            string backupInfoPath = null;
            BackupInfoEntity unexpectedBackupInfo = null;
            if (Directory.Exists(BackupDirectory))
            {
                foreach (var path in Directory.GetFiles(BackupDirectory, $"*{BackupInfoExtension}"))
                {
                    if (TryLoadBackUpInfo(path, out var backupInfoEntity))
                    {
                        if (unexpectedBackupInfo == null || unexpectedBackupInfo.UpdateDate < backupInfoEntity.UpdateDate)
                        {
                            backupInfoPath = path;
                            unexpectedBackupInfo = backupInfoEntity;
                        }
                    }
                }
            }
            if (unexpectedBackupInfo != null && !unexpectedBackupInfo.IsEndSave)
            {
                // If the source file is missing, UpdateDate is compared with itself, so the record
                // qualifies.
                if ((File.Exists(unexpectedBackupInfo.FilePath) ? File.GetLastWriteTime(unexpectedBackupInfo.FilePath) : unexpectedBackupInfo.UpdateDate) <= unexpectedBackupInfo.UpdateDate)
                {
                    return (backupInfoPath, unexpectedBackupInfo);
                }
            }
            return default;
        }

        /// <summary>
        /// The backup content is written before the info record that points at it.
        /// </summary>
        private static void Save(ConstructionEntity construction, string filePath, string backupFilePath, string backUpReason, string backupInfoPath, string mainserializeText, bool isEndSave)
        {
            PrivizoFile.SaveText(backupFilePath, mainserializeText);
            SaveBackupInfo(filePath, backupFilePath, backUpReason, backupInfoPath, construction.ConstructionName.Value, isEndSave);
        }

        /// <summary>
        /// isNotBackupReasonEmpty is true when backUpReason is null or empty. FilePath is stored as
        /// an empty string only when filePath is empty and a reason is given; otherwise it is
        /// stored as passed. UpdateDate is local time, which matches File.GetLastWriteTime in
        /// recovery.
        /// </summary>
        public static void SaveBackupInfo(string filePath, string backupFilePath, string backUpReason, string backupInfoPath, string constructionName, bool isEndSave)
        {
            var isNotBackupReasonEmpty = string.IsNullOrEmpty(backUpReason);
            var isNotFilePathEmpty = string.IsNullOrEmpty(filePath) && !isNotBackupReasonEmpty;
            var backupInfoEntity = new BackupInfoEntity
            {
                FilePath = isNotFilePathEmpty ? string.Empty : filePath,
                BackupFilePath = backupFilePath,
                BackupReason = backUpReason ?? string.Empty,
                ConstructionName = constructionName,
                UpdateDate = DateTime.Now,
                IsEndSave = isEndSave
            };
            var backupInfoText = backupSerializer.Serialize(backupInfoEntity);
            PrivizoFile.SaveText(backupInfoPath, backupInfoText);
        }

        public static BackupInfoEntity LoadBackupInfo(string backupInfoPath)
        {
            var backupInfoText = PrivizoFile.LoadText(backupInfoPath);
            return backupSerializer.Deserialize(backupInfoText);
        }

        /// <summary>
        /// The directory is read lazily when enumeration starts; records that fail to load are
        /// skipped but, unlike in Save, are not deleted.
        /// </summary>
        public static IEnumerable<BackupInfoEntity> GetAllBackupInfo()
        {
            if (Directory.Exists(BackupDirectory))
            {
                foreach (var path in Directory.GetFiles(BackupDirectory, $"*{BackupInfoExtension}"))
                {
                    if (TryLoadBackUpInfo(path, out var backupInfoEntity))
                    {
                        yield return backupInfoEntity;
                    }
                }
            }
        }
    }
}
