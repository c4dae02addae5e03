/*
 * Returns the individual round settings for one package code from the package database chosen by
 * year, month, revision, orderer category code and standard category code. Select builds a
 * ConstructionPackageIndividualRoundSettingDao on the inherited Connection and returns its
 * SelectList result as is. ConstructionPackageCommonDBLibrary offers no method for these rows, so
 * this class is the only way shown to read them.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries.Bases;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    public sealed  class ConstructionPackageIndividualRoundSettingDBLibrary : BaseDBLibrary
    {
        public ConstructionPackageIndividualRoundSettingDBLibrary(string constructionPackageYear,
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

        public IEnumerable<ConstructionPackageIndividualRoundSettingDBEntity> Select(string constructionPackageCode)
        {
            var dao = new ConstructionPackageIndividualRoundSettingDao(Connection);
            return dao.SelectList(constructionPackageCode);
        }
    }
}
