/*
 * Reads the site-closing correction accomplish codes.
 */
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// Lists the site-closing correction accomplish codes from their own file; neither the
    /// constructor nor Select takes a key.
    /// </summary>
    public sealed class SiteClosingCorrectionAccomplishCodeDBLibrary : BaseDBLibrary
    {
        public SiteClosingCorrectionAccomplishCodeDBLibrary() : base(new SiteClosingCorrectionAccomplishCodeDBFile().DatabaseFilePath) { }

        /// <summary>
        /// Each call builds a new DAO on the inherited Connection and passes its result straight
        /// through.
        /// </summary>
        public IEnumerable<SiteClosingCorrectionAccomplishCodeDBEntity> Select()
        {
            var dao = new SiteClosingCorrectionAccomplishCodeDao(Connection);
            return dao.Select();
        }
    }
}
