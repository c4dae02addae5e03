/*
 * Returns the remark rows for one package code from one revision's package database, resolved from
 * year, month, revision and the orderer and standard category codes. Select creates a
 * ConstructionPackageRemarksDao on the inherited Connection and returns its result as is. These
 * are package remarks, read from a different file than the common table remarks of
 * ConstructionPackageCommonTableRemarksDBLibrary.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries.Bases;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.SQLite.DBLibraries
{
    public sealed class ConstructionPackageRemarksDBLibrary :BaseDBLibrary
    {
        public ConstructionPackageRemarksDBLibrary(string constructionPackageYear,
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

        public IEnumerable<ConstructionPackageRemarksDBEntity> Select(string constructionPackageCode)
        {
            var dao = new ConstructionPackageRemarksDao(Connection);
            return dao.Select(constructionPackageCode);
        }
    }
}
