/*
 * Returns the correction-condition rows for one package code from the package database picked by
 * year, month, revision and the two category codes. Select creates a
 * ConstructionPackageCorrectionConditionDao over the inherited Connection and passes its result
 * back unchanged. ConstructionPackageCommonDBLibrary.SelectCorrectionConditions makes the
 * identical call, so both agree for the same file and code.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries.Bases;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.SQLite.DBLibraries
{
    public sealed class ConstructionPackageCorrectionConditionDBLibrary :BaseDBLibrary
    {
        public ConstructionPackageCorrectionConditionDBLibrary(string constructionPackageYear,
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

        public IEnumerable<ConstructionPackageCorrectionConditionDBEntity> Select(string constructionPackageCode)
        {
            var dao = new ConstructionPackageCorrectionConditionDao(Connection);
            return dao.Select(constructionPackageCode);
        }
    }
}
