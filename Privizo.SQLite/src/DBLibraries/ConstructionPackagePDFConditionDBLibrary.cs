/*
 * Fetches a single PDF condition entity for one package code from one revision's package database.
 * Select builds a ConstructionPackagePDFConditionDao over the inherited Connection and returns one
 * object, not a collection. The detail rows for the same code come from
 * ConstructionPackagePDFConditionDetailDBLibrary. The class is not sealed.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries.Bases;
using System.Linq;

namespace Privizo.SQLite.DBLibraries
{
    public class ConstructionPackagePDFConditionDBLibrary :BaseDBLibrary
    {
        public ConstructionPackagePDFConditionDBLibrary(string constructionPackageYear,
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

        public ConstructionPackagePDFConditionDBEntity Select(string constructionPackegeCode)
        {
            var dao = new ConstructionPackagePDFConditionDao(Connection);
            return dao.Select(constructionPackegeCode);
        }

    }
}
