/*
 * Returns every condition extension row for one package code through
 * ConstructionPackageConditionExtensionAllDao, reading the package database picked by the five
 * revision values. It yields the same entity type as
 * ConstructionPackageConditionExtensionDBLibrary but through a different DAO, and it offers no
 * condition or parent-node filter. Each call builds its own DAO on the inherited Connection, the
 * same call ConstructionPackageCommonDBLibrary.SelectConditions makes.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries.Bases;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    public sealed class ConstructionPackageConditionExtensionAllDBLibrary :BaseDBLibrary
    {
        public ConstructionPackageConditionExtensionAllDBLibrary(string constructionPackageYear,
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

        public IEnumerable<ConstructionPackageConditionExtensionDBEntity> Select(string constructionPackageCode)
        {
            var dao = new ConstructionPackageConditionExtensionAllDao(Connection);
            return dao.SelectList(constructionPackageCode);
        }
    }
}
