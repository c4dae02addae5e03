/*
 * Looks up construction packages in one revision's package database by package code, display code
 * or name, or lists them all. Every method creates its own ConstructionPackageDao over the
 * inherited Connection and returns the DAO's result unchanged.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.SQLite.DBLibraries
{
    public sealed class ConstructionPackageDBLibrary :BaseDBLibrary
    {
        public ConstructionPackageDBLibrary(string constructionPackageYear,
                                string constructionPackageMonth,
                                short constructionPackageRevision,
                                string constructionPackageOrdererCategoryCode,
                                string constructionPackageStandardCategoryCode)
            : base(new ConstructionPackageDBFile(constructionPackageYear,
                                constructionPackageMonth,
                                constructionPackageRevision,
                                constructionPackageOrdererCategoryCode,
                                constructionPackageStandardCategoryCode).DatabaseFilePath)
        { }

        /// <summary>
        /// Only the package-code lookup returns a single entity. The display-code and name lookups
        /// return collections, so their callers must handle zero, one or several packages.
        /// </summary>
        public ConstructionPackageDBEntity Select(string constructionPackageCode)
        {
            var dao = new ConstructionPackageDao(Connection);
            return dao.Select(constructionPackageCode);
        }

        public IEnumerable<ConstructionPackageDBEntity> SelectFromDisplayCode(string displayCode)
        {
            var dao = new ConstructionPackageDao(Connection);
            return dao.SelectFromDisplayCode(displayCode);
        }

        /// <summary>
        /// Calls the DAO's SelectFromName, so whether the name must match exactly or in part is
        /// decided there, not here.
        /// </summary>
        public IEnumerable<ConstructionPackageDBEntity> SelectName(string name)
        {
            var dao = new ConstructionPackageDao(Connection);
            return dao.SelectFromName(name);
        }

        /// <summary>
        /// Takes no key and returns every row that the DAO's SelectAll yields for this file.
        /// </summary>
        public IEnumerable<ConstructionPackageDBEntity> SelectAll()
        {
            var dao = new ConstructionPackageDao(Connection);
            return dao.SelectAll();
        }
    }
}
