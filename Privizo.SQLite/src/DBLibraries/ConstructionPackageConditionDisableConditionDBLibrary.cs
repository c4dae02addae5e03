/*
 * Returns the disable-condition rows for one package code from one revision's package database.
 * The constructor turns the five revision values into a ConstructionPackageDBFile path for the
 * base class. Select creates a DAO over the inherited Connection and returns its result unchanged.
 * ConstructionPackageCommonDBLibrary.SelectDisables makes the same DAO call, so both give the same
 * rows for the same file and code.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries.Bases;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.SQLite.DBLibraries
{
    public sealed class ConstructionPackageConditionDisableConditionDBLibrary :BaseDBLibrary
    {
        public ConstructionPackageConditionDisableConditionDBLibrary(string constructionPackageYear,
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

        public IEnumerable<ConstructionPackageConditionDisableConditionDBEntity> Select(string constructionPackageCode)
        {
            var dao = new ConstructionPackageConditionDisableConditionDao(Connection);
            return dao.Select(constructionPackageCode);
        }
    }
}
