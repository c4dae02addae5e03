/*
 * Fetches a single basic unit price entity from one revision's package database. Unlike the other
 * package reads, it is keyed by a standard unit price code, not a package code. Select builds a
 * ConstructionPackageTokyoAreaBasicUnitPriceDao on the inherited Connection and returns one
 * object, and what comes back for an unknown code is left to that DAO.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries.Bases;
using System.Linq;

namespace Privizo.SQLite.DBLibraries
{
    public sealed class ConstructionPackageTokyoAreaBasicUnitPriceDBLibrary :BaseDBLibrary
    {
        public ConstructionPackageTokyoAreaBasicUnitPriceDBLibrary(string constructionPackageYear,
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
        public ConstructionPackageTokyoAreaBasicUnitPriceDBEntity Select(string standardUnitPriceCode)
        {
            var dao = new ConstructionPackageTokyoAreaBasicUnitPriceDao(Connection);
            return dao.Select(standardUnitPriceCode);
        }
    }
}
