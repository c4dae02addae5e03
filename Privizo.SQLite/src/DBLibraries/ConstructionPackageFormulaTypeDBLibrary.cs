/*
 * Lists the formula types stored in one revision's package database. Select takes no package code,
 * creates a ConstructionPackageFormulaTypeDao on the inherited Connection and returns its Select
 * result unchanged. This matches ConstructionPackageCommonDBLibrary.SelectFormulaTypes for the
 * same five constructor values.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries.Bases;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.SQLite.DBLibraries
{
    public sealed class ConstructionPackageFormulaTypeDBLibrary :BaseDBLibrary
    {
        public ConstructionPackageFormulaTypeDBLibrary(string constructionPackageYear,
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

        public IEnumerable<ConstructionPackageFormulaTypeDBEntity> Select()
        {
            var dao = new ConstructionPackageFormulaTypeDao(Connection);
            return dao.Select();
        }
    }
}
