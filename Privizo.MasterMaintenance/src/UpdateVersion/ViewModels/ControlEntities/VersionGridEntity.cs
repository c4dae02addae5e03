/*
 * Holds one version row for grid display, copying the file name and version number from a database
 * entity.
 */
using System;

namespace Privizo.MasterMaintenance.Pages.UpdateVersion.ViewModels.ControlEntities
{
    public class VersionGridEntity
    {
        public VersionGridEntity(MariaDB.DBEntities.VersionDBEntity dbEntity)
        {
            FileName = dbEntity.FileName;
            Version = dbEntity.Version;
        }

        public string FileName { get; set; }
        public long Version { get; set; }
    }
}
