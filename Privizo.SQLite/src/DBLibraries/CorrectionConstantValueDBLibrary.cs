/*
 * Lists the correction constant values of one correction revision, whose file CorrectionDBFile
 * picks from year, month and revision alone, with no category codes. Select takes no key and
 * returns the DAO's SelectList result over the inherited Connection unchanged.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries.Bases;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    public sealed class CorrectionConstantValueDBLibrary :BaseDBLibrary
    {
        public CorrectionConstantValueDBLibrary(string correctionYear,
                                string correctionMonth,
                                short correctionRevision)
            : base(new DBFiles.CorrectionDBFile(correctionYear,
                                correctionMonth,
                                correctionRevision).DatabaseFilePath)
        { }

        public IEnumerable<CorrectionConstantValueDBEntity> Select()
        {
            var dao = new CorrectionConstantValueDao(Connection);
            return dao.SelectList();
        }
    }
}
