/*
 * Derives every RDS name for one environment from its id. For example, "Staging" gives DB and
 * Snapshot "neco-Staging", OldDB "old-neco-Staging" and Server "neco-staging.db.example".
 */
using System;

namespace Privizo.MasterMaintenance.Pages.UpdateVersion.ViewModels
{
    public class RdsIdentifier
    {
        public RdsIdentifier(string id, string name)
        {
            Id = id;
            Name = name;
            DB = "neco-" + id;
            Snapshot = "neco-" + id;
            OldDB = "old-neco-" + id;
            Server = "neco-" + id.ToLower() + ".db.example";
        }

        public string Id { get; }
        public string Name { get; }
        public string DB { get; }
        public string Snapshot { get; }
        public string OldDB { get; }
        public string Server { get; }
    }
}
