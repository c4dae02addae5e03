/*
 * Reads the remarks for one common table code from a revision's common table database. Like the
 * cell library, it resolves its file through ConstructionPackageCommonTableDBFile rather than
 * ConstructionPackageDBFile. It therefore reads the same file as a
 * ConstructionPackageCommonTableCellDBLibrary built from the same five values.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries.Bases;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.SQLite.DBLibraries
{
    public sealed class ConstructionPackageCommonTableRemarksDBLibrary :BaseDBLibrary
    {
        public ConstructionPackageCommonTableRemarksDBLibrary(string constructionPackageYear,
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

        /// <summary>
        /// The key is a common table code, not a package code, and it is passed unchanged to a DAO
        /// created for this call.
        /// </summary>
        public IEnumerable<ConstructionPackageCommonTableRemarksDBEntity> Select(string commonTableCode)
        {
            var dao = new ConstructionPackageCommonTableRemarksDao(Connection);
            return dao.Select(commonTableCode);
        }
    }
}
