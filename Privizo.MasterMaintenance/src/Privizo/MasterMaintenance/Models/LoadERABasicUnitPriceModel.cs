/*
 * Loads ERA basic unit price categories and prices for one year, month, revision and district from
 * text files in one ModelHelper.Write call. The category file is loaded before the price files.
 */
using System;
using System.Collections.Generic;
using Privizo.MariaDB.Dao;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// ERA基礎単価読み込みのモデル
    /// </summary>
    public class LoadERABasicUnitPriceModel
    {
        /// <summary>
        /// 分類のテキストと単価のテキスト（Shift_JIS、CRLF）を指定の年月・地区に読み込みます（一つのトランザクション）。
        /// </summary>
        public void Load(string year, string month, short revision, string districtCode, string categoryPath, List<string> pricePaths, int userCode, DateTime now)
        {
            ModelHelper.Write((connection, transaction) =>
            {
                var categoryDao = new LoadERABasicUnitPriceCategoryDao(connection);
                categoryDao.Delete(year, month, revision, districtCode);
                categoryDao.LoadDataLocalInFile(year, month, revision, districtCode, categoryPath, userCode);

                var priceDao = new LoadERABasicUnitPriceDao(connection);
                // Prices are deleted once, before the loop, so every price file is appended to the
                // same cleared district; an empty list leaves the district with no prices.
                priceDao.Delete(year, month, revision, districtCode);
                foreach (var pricePath in pricePaths)
                {
                    priceDao.LoadDataLocalInFile(year, month, revision, districtCode, pricePath, userCode);
                }
            });
        }
    }
}
