/*
 * Reads the details of a round setting.
 */
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// Lists the detail rows of one round setting code, read from a RoundSettingDBFile path like
    /// the round setting itself.
    /// </summary>
    public sealed class RoundSettingDetailDBLibrary : BaseDBLibrary
    {
        public RoundSettingDetailDBLibrary() : base(new RoundSettingDBFile().DatabaseFilePath) { }

        /// <summary>
        /// Returns a sequence, whereas RoundSettingDBLibrary returns one entity for the same code.
        /// </summary>
        public IEnumerable<RoundSettingDetailDBEntity> Select(string roundSettingCode)
        {
            var dao = new RoundSettingDetailDao(Connection);
            return dao.Select(roundSettingCode);
        }
    }
}
