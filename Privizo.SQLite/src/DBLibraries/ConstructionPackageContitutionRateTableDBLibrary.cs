/*
 * Fetches a single rate table entity for a package code and constitution sequence from the package
 * database chosen by the five revision values. Select returns one object, not a collection,
 * straight from ConstructionPackageContitutionRateTableDao.Select over the inherited Connection.
 * What comes back when no row matches is left to that DAO.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries.Bases;
using System.Linq;

namespace Privizo.SQLite.DBLibraries
{
    public sealed class ConstructionPackageContitutionRateTableDBLibrary : BaseDBLibrary
    {
        public ConstructionPackageContitutionRateTableDBLibrary(string constructionPackageYear,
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

        public ConstructionPackageContitutionRateTableDBEntity Select(string constructionPackageCode, long constitutionSequence)
        {
            var dao = new ConstructionPackageContitutionRateTableDao(Connection);
            return dao.Select(constructionPackageCode, constitutionSequence);
        }
    }
}
