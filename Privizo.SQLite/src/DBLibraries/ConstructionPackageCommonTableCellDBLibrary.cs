/*
 * Reads every common table cell from one revision's common table database. The constructor takes
 * the same five values as the package libraries but builds a ConstructionPackageCommonTableDBFile,
 * so it opens a different file from ConstructionPackageDBFile. Select takes no key and returns
 * whatever a DAO, built fresh over the inherited Connection on each call, yields.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries.Bases;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.SQLite.DBLibraries
{
    public sealed  class ConstructionPackageCommonTableCellDBLibrary :BaseDBLibrary
    {
        public ConstructionPackageCommonTableCellDBLibrary(string constructionPackageYear,
                                string constructionPackageMonth,
                                short constructionPackageRevision,
                                string constructionPackageOrdererCategoryCode,
                                string constructionPackageStandardCategoryCode)
            : base(new DBFiles.ConstructionPackageCommonTableDBFile(constructionPackageYear,
                                constructionPackageMonth,
                                constructionPackageRevision,
                                constructionPackageOrdererCategoryCode,
                                constructionPackageStandardCategoryCode).DatabaseFilePath)
        { }
        public IEnumerable<ConstructionPackageCommonTableCellDBEntity> Select()
        {
            var dao = new ConstructionPackageCommonTableCellDao(Connection);
            return dao.Select();
        }
    }
}
