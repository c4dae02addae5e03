/*
 * Lists all correction codes from a single file whose path CorrectionCodeDBFile builds with no
 * arguments. Every instance therefore reads the same file whatever the revision, and Select takes
 * no key.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.SQLite.DBLibraries
{
    public sealed class CorrectionCodeDBLibrary :BaseDBLibrary
    {
        public CorrectionCodeDBLibrary()
            :base(new CorrectionCodeDBFile().DatabaseFilePath)
        {

        }

        public IEnumerable<CorrectionCodeDBEntity> Select()
        {
            var dao = new CorrectionCodeDao(Connection);
            return dao.Select();
        }
    }
}
