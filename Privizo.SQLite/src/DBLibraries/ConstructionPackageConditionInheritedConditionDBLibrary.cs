/*
 * Returns the inherited-condition rows for one package code from the package database selected by
 * the five revision values. Select creates a DAO over the inherited Connection and returns its
 * result unchanged, the same call ConstructionPackageCommonDBLibrary.SelectInheritations makes.
 * Unlike most libraries here, the class is not sealed.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries.Bases;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.SQLite.DBLibraries
{
    public class ConstructionPackageConditionInheritedConditionDBLibrary :BaseDBLibrary
    {
        public ConstructionPackageConditionInheritedConditionDBLibrary(string constructionPackageYear,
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

        /// <summary>
        /// The code is not checked here, so a null or unknown code is handled by the DAO, however
        /// it treats it.
        /// </summary>
        public IEnumerable<ConstructionPackageConditionInheritedConditionDBEntity> Select(string constructionPackageCode)
        {
            var dao = new ConstructionPackageConditionInheritedConditionDao(Connection);
            return dao.Select(constructionPackageCode);

        }
    }
}
