/*
 * Asks one revision's package database for a single long path value for a package code, either on
 * its own or together with a dictionary of condition values. Each overload builds its own DAO on
 * the inherited Connection and returns the DAO's number unchanged.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries.Bases;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    public sealed class ConstructionPackageConditionPathDBLibrary :BaseDBLibrary
    {
        public ConstructionPackageConditionPathDBLibrary(string constructionPackageYear,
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

        public long SelectPath(string constructionPackageCode)
        {
            var dao = new ConstructionPackageConditionPathDao(Connection);
            return dao.SelectPath(constructionPackageCode);
        }
        /// <summary>
        /// The dictionary is handed over as is, with no copy, null check or key check here. What
        /// counts as a match, and what an empty dictionary yields, is settled by the DAO's
        /// SelectPath.
        /// </summary>
        public long SelectPath(string constructionPackageCode, Dictionary<string, string> conditions)
        {
            var dao = new ConstructionPackageConditionPathDao(Connection);
            return dao.SelectPath(constructionPackageCode, conditions);
        }

    }
}
