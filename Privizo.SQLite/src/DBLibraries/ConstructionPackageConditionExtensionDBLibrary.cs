/*
 * Reads condition extension rows from one revision's package database through
 * ConstructionPackageConditionExtensionDao, either for a whole package code or narrowed by
 * condition code and parent node. Both overloads return the same entity type as the All library
 * but use a different DAO, so the two libraries need not return the same rows for one code.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries.Bases;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    public sealed class ConstructionPackageConditionExtensionDBLibrary :BaseDBLibrary
    {
        public ConstructionPackageConditionExtensionDBLibrary(string constructionPackageYear,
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
            var dao = new ConstructionPackageConditionExtensionDao(Connection);
            return dao.SelectList(constructionPackageCode);
        }
        /// <summary>
        /// conditionCode and parentNode go to the DAO untouched. This class does no null or range
        /// check, so any parent node value, including zero or a negative number, reaches the DAO as
        /// given.
        /// </summary>
        public IEnumerable<ConstructionPackageConditionExtensionDBEntity> Select(
            string constructionPackageCode,
            string conditionCode,
            long parentNode)
        {
            var dao = new ConstructionPackageConditionExtensionDao(Connection);
            return dao.SelectList(constructionPackageCode, conditionCode, parentNode);
        }
    }
}
