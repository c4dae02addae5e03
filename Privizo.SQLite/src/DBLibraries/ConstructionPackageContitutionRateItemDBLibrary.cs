/*
 * Reads rate item rows for a package from one revision's package database, keyed by package code
 * plus a long constitution sequence. Separately, SelectConstructionSequenceCounts returns a list
 * of long values for a package code. Both methods build a new
 * ConstructionPackageContitutionRateItemDao on the inherited Connection per call and return its
 * result untouched.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries.Bases;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    public sealed class ConstructionPackageContitutionRateItemDBLibrary :BaseDBLibrary
    {
        public ConstructionPackageContitutionRateItemDBLibrary(string constructionPackageYear,
                                string constructionPackageMonth,
                                short constructionPackageRevision,
                                string constructionPackageOrdererCategoryCode,
                                string constructionPackageStandardCategoryCode)
            : base(new DBFiles.ConstructionPackageDBFile(constructionPackageYear,
                                constructionPackageMonth,
                                constructionPackageRevision,
                                constructionPackageOrdererCategoryCode,
                                constructionPackageStandardCategoryCode).DatabaseFilePath)
        { }

        /// <summary>
        /// This pair of package code and constitution sequence is also the key that
        /// ConstructionPackageContitutionRateTableDBLibrary.Select takes. One sequence value can
        /// therefore fetch both its item list here and its single table entity there.
        /// </summary>
        public IEnumerable<ConstructionPackageContitutionRateItemDBEntity> Select(string constructionPackageCode, long constitutionSequence)
        {
            var dao = new ConstructionPackageContitutionRateItemDao(Connection);
            return dao.SelectList(constructionPackageCode, constitutionSequence);
        }

        public IEnumerable<long> SelectConstructionSequenceCounts(string constructionPackageCode)
        {
            var dao = new ConstructionPackageContitutionRateItemDao(Connection);
            return dao.SelectConstructionSequenceCounts(constructionPackageCode);
        }
    }
}
