/*
 * Lists the standard categories of one revision from a file chosen by year, month, revision and
 * orderer category code. Unlike the package libraries it takes no standard category code, so its
 * file depends on four values only. Select reads with no key and returns the DAO's SelectList
 * result over the inherited Connection unchanged.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries.Bases;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    public sealed class ConstructionPackageStandardCategoryDBLibrary : BaseDBLibrary
    {
        public ConstructionPackageStandardCategoryDBLibrary(string constructionPackageYear,
                                string constructionPackageMonth,
                                short constructionPackageRevision,
                                string constructionPackageOrdererCategoryCode)
            : base(new DBFiles.ConstructionPackageStandardCategoryDBFile(constructionPackageYear,
                                constructionPackageMonth,
                                constructionPackageRevision,
                                constructionPackageOrdererCategoryCode).DatabaseFilePath)
        { }

        public IEnumerable<ConstructionPackageStandardCategoryDBEntity> Select()
        {
            var dao = new ConstructionPackageStandardCategoryDao(Connection);
            return dao.SelectList();
        }
    }
}
