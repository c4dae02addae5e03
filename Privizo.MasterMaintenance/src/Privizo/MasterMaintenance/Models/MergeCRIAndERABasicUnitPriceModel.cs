/*
 * Rebuilds the basic unit prices and their hierarchy for one year, month and revision from a CRI
 * source period and an ERA source period, all inside the single transaction that ModelHelper.Write
 * opens and commits. Merge first replaces the matching rows for the target period from the CSV
 * file, then clears the target price and hierarchy rows for each source category code. It then
 * inserts prices from CRI and then ERA, and builds the hierarchy for each source in turn. If any
 * DAO call throws, Commit is never reached, so the deletes made earlier in the call are not
 * committed either.
 */
using System;
using System.Linq;
using Privizo.MariaDB.Dao;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// CRIとERAの単価を基礎単価にマージするモデル
    /// </summary>
    public class MergeCRIAndERABasicUnitPriceModel
    {
        /// <summary>
        /// 照合CSVを読み込み、CRI・ERAそれぞれの基礎単価分類に階層と基礎単価を作り直します（一つのトランザクション）。
        /// マージ方法（1：最小、2：平均）を受け取るDAOはないので、照合CSVとストアドプロシージャの規則に従います。
        /// </summary>
        public void Merge(string year, string month, short revision, string matchingPath, short mergeMode,
            string criCategoryCode, string criYear, string criMonth, short criRevision, string criDistrictCode,
            string eraCategoryCode, string eraYear, string eraMonth, short eraRevision, string eraDistrictCode,
            string eraMagazineCode, DateTime updateDate, int userCode)
        {
            ModelHelper.Write((connection, transaction) =>
            {
                var matchDao = new MatchCRIAndERABasicUnitPriceDao(connection);
                // The matching rows of the target period are deleted before the CSV at
                // matchingPath is loaded, so running Merge again replaces that period's matching
                // data instead of adding to it.
                matchDao.Delete(year, month, revision);
                matchDao.LoadDataLocalInFile(year, month, revision, matchingPath, userCode);

                var priceDao = new BasicUnitPriceDao(connection);
                var hierarchyDao = new BasicUnitPriceHierarchyDao(connection);
                // Distinct keeps the same category from being deleted twice when CRI and ERA share
                // one code: if both codes are equal, the loop runs once, otherwise twice.
                foreach (var categoryCode in new[] { criCategoryCode, eraCategoryCode }.Distinct())
                {
                    priceDao.Delete(year, month, revision, categoryCode);
                    hierarchyDao.Delete(year, month, revision, categoryCode);
                }

                // Each of the two price inserts receives both the CRI and the ERA period and
                // district, while the hierarchy inserts below receive only the values of their own
                // source.
                priceDao.InsertFromCRIBasicUnitPrices(year, month, revision, criCategoryCode, criYear, criMonth, criRevision, criDistrictCode, eraYear, eraMonth, eraRevision, eraDistrictCode, userCode, updateDate);
                priceDao.InsertFromERABasicUnitPrices(year, month, revision, eraCategoryCode, criYear, criMonth, criRevision, criDistrictCode, eraYear, eraMonth, eraRevision, eraDistrictCode, eraMagazineCode, userCode, updateDate);
                // The CRI hierarchy is built in a fixed order: category levels 1, 2 and 3, then
                // the price entries. The same sequence follows for ERA.
                hierarchyDao.InsertFromCRIBasicUnitPriceCategories1(year, month, revision, criCategoryCode, criYear, criMonth, criRevision, criDistrictCode, userCode, updateDate);
                hierarchyDao.InsertFromCRIBasicUnitPriceCategories2(year, month, revision, criCategoryCode, criYear, criMonth, criRevision, criDistrictCode, userCode, updateDate);
                hierarchyDao.InsertFromCRIBasicUnitPriceCategories3(year, month, revision, criCategoryCode, criYear, criMonth, criRevision, criDistrictCode, userCode, updateDate);
                hierarchyDao.InsertFromCRIBasicUnitPrices(year, month, revision, criCategoryCode, criYear, criMonth, criRevision, criDistrictCode, userCode, updateDate);
                // The ERA hierarchy calls also pass eraMagazineCode, which none of the CRI calls
                // take.
                hierarchyDao.InsertFromERABasicUnitPriceCategories1(year, month, revision, eraCategoryCode, eraYear, eraMonth, eraRevision, eraDistrictCode, eraMagazineCode, userCode, updateDate);
                hierarchyDao.InsertFromERABasicUnitPriceCategories2(year, month, revision, eraCategoryCode, eraYear, eraMonth, eraRevision, eraDistrictCode, eraMagazineCode, userCode, updateDate);
                hierarchyDao.InsertFromERABasicUnitPriceCategories3(year, month, revision, eraCategoryCode, eraYear, eraMonth, eraRevision, eraDistrictCode, eraMagazineCode, userCode, updateDate);
                hierarchyDao.InsertFromERABasicUnitPrices(year, month, revision, eraCategoryCode, eraYear, eraMonth, eraRevision, eraDistrictCode, eraMagazineCode, userCode, updateDate);
            });
        }
    }
}
