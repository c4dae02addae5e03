/*
 * What is written beside a backup of an estimate: which file it backs up, where the backup is,
 * why and when it was made, and whether the estimate was closed after it.
 */
using System;

namespace Privizo.Core.Entities
{
    public class BackupInfoEntity
    {
        public string FilePath { get; set; } = string.Empty;
        public string BackupFilePath { get; set; } = string.Empty;
        public string BackupReason { get; set; } = string.Empty;
        public string ConstructionName { get; set; } = string.Empty;
        public DateTime UpdateDate { get; set; }
        public bool IsEndSave { get; set; }
    }
}
