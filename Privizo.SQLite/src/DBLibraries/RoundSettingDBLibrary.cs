/*
 * Reads a round setting.
 */
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// Fetches one round setting by code from the round setting file, returning a single entity.
    /// </summary>
    public sealed class RoundSettingDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// The path comes from a new RoundSettingDBFile, the same file class
        /// RoundSettingDetailDBLibrary uses.
        /// </summary>
        public RoundSettingDBLibrary() : base(new RoundSettingDBFile().DatabaseFilePath) { }

        public RoundSettingDBEntity Select(string roundSettingCode)
        {
            var dao = new RoundSettingDao(Connection);
            return dao.Select(roundSettingCode);
        }
    }
}
