/*
 * Returns the valid-path rows for one package code from the package database picked by year,
 * month, revision, orderer category code and standard category code. Select builds a
 * ConstructionPackageConditionPathValidDao over the inherited Connection and returns its
 * SelectList result unchanged. Nothing is filtered or kept between calls, so two calls each go to
 * the DAO again.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries.Bases;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    public sealed class ConstructionPackageConditionPathValidDBLibrary :BaseDBLibrary
    {
        public ConstructionPackageConditionPathValidDBLibrary(string constructionPackageYear,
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

        public IEnumerable<ConstructionPackageConditionPathValidDBEntity> Select(string constructionPackageCode)
        {
            var dao = new ConstructionPackageConditionPathValidDao(Connection);
            return dao.SelectList(constructionPackageCode);
        }
    }
}
