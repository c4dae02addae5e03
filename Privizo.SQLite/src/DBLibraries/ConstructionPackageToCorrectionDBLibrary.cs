/*
 * Returns the package-to-correction rows for one package code from the package database selected
 * by the five revision values. Select builds a ConstructionPackageToCorrectionDao over the
 * inherited Connection and returns its SelectList result unchanged.
 * ConstructionPackageCommonDBLibrary.SelectCorrections makes the same call, so both return the
 * same rows for the same file and code.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries.Bases;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    public sealed class ConstructionPackageToCorrectionDBLibrary :BaseDBLibrary
    {
        public ConstructionPackageToCorrectionDBLibrary(string constructionPackageYear,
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

        public IEnumerable<ConstructionPackageToCorrectionDBEntity> Select(string constructionPackageCode)
        {
            var dao = new ConstructionPackageToCorrectionDao(Connection);
            return dao.SelectList(constructionPackageCode);
        }
    }
}
