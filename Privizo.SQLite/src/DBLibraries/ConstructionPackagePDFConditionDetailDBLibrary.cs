/*
 * Returns the PDF condition detail rows for one package code from the package database selected by
 * the five revision values. Select creates a ConstructionPackagePDFConditionDetailDao on the
 * inherited Connection and returns its result unchanged. These rows pair with the single entity
 * that ConstructionPackagePDFConditionDBLibrary returns for the same code, and
 * ConstructionPackageCommonDBLibrary offers both reads on one instance.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries.Bases;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.SQLite.DBLibraries
{
    public class ConstructionPackagePDFConditionDetailDBLibrary :BaseDBLibrary
    {
        public ConstructionPackagePDFConditionDetailDBLibrary(string constructionPackageYear,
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
        public IEnumerable<ConstructionPackagePDFConditionDetailDBEntity> Select(string constructionPackageCode)
        {
            var dao = new ConstructionPackagePDFConditionDetailDao(Connection);
            return dao.Select(constructionPackageCode);
        }

    }
}
