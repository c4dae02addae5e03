/*
 * Rebuilds the CRI basic unit price master for one year, month, revision and district inside a
 * single ModelHelper.Write callback. Units and cities come from two Excel workbooks and are
 * inserted one row at a time. Categories 1 to 3 and the prices are bulk-loaded from CSV files.
 * Each table is cleared for the same four-part key before its rows are written, so rerunning for
 * that key replaces the data instead of appending to it.
 */
using System;
using System.Collections.Generic;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// CRI基礎単価（号単価）読み込みのモデル
    /// </summary>
    public class LoadCRIBasicUnitPriceModel
    {
        /// <summary>
        /// 単位・都市のExcel、分類1～3のCSV、単価のCSVを指定の年月・地区に読み込みます（一つのトランザクション）。
        /// </summary>
        public void Load(string year, string month, short revision, string districtCode, string unitPath, string cityPath,
            string category1Path, string category2Path, string category3Path, List<string> pricePaths,
            CRIUnitExcelVersion unitExcelVersion, CRICityExcelVersion cityExcelVersion, int userCode, DateTime now)
        {
            var units = new CRIUnitExcel(unitPath, unitExcelVersion);
            var cities = new CRICityExcel(cityPath, cityExcelVersion);

            ModelHelper.Write((connection, transaction) =>
            {
                var unitDao = new CRIBasicUnitPriceUnitDao(connection);
                unitDao.Delete(year, month, revision, districtCode);
                foreach (var unit in units.Units)
                {
                    // Every unit row is stored as enabled and stamped with the caller's userCode
                    // and now, so all rows written by one call share one timestamp.
                    unitDao.Insert(new CRIBasicUnitPriceUnitDBEntity { CRIBasicUnitPriceYear = year, CRIBasicUnitPriceMonth = month, CRIBasicUnitPriceRevision = revision, CRIBasicUnitPriceDistrictCode = districtCode, CRIUnitCode = unit.UnitCode, CRIUnitName = unit.UnitName, Enabled = true, UpdateUserCode = userCode, UpdateTimestamp = now });
                }

                var cityDao = new CRIBasicUnitPriceCityDao(connection);
                cityDao.Delete(year, month, revision, districtCode);
                foreach (var city in cities.Cities)
                {
                    cityDao.Insert(new CRIBasicUnitPriceCityDBEntity { CRIBasicUnitPriceYear = year, CRIBasicUnitPriceMonth = month, CRIBasicUnitPriceRevision = revision, CRIBasicUnitPriceDistrictCode = districtCode, CRICityCode = city.CityCode, CRICityName = city.CityName, Enabled = true, UpdateUserCode = userCode, UpdateTimestamp = now });
                }

                var category1Dao = new LoadCRIBasicUnitPriceCategory1Dao(connection);
                category1Dao.Delete(year, month, revision, districtCode);
                // Each category table is cleared and then filled from its own CSV path in turn.
                // Unlike units and cities, these rows are not parsed here but handed straight to
                // LoadDataLocalInFile.
                category1Dao.LoadDataLocalInFile(year, month, revision, districtCode, category1Path, userCode);
                var category2Dao = new LoadCRIBasicUnitPriceCategory2Dao(connection);
                category2Dao.Delete(year, month, revision, districtCode);
                category2Dao.LoadDataLocalInFile(year, month, revision, districtCode, category2Path, userCode);
                var category3Dao = new LoadCRIBasicUnitPriceCategory3Dao(connection);
                category3Dao.Delete(year, month, revision, districtCode);
                category3Dao.LoadDataLocalInFile(year, month, revision, districtCode, category3Path, userCode);

                // 供用年数と、それを適用する市町村は画面で指定されないので空のまま
                var priceDao = new LoadCRIBasicUnitPriceDao(connection);
                // Price rows are deleted once, before the loop, so every file in pricePaths adds
                // to the same cleared key. With two paths the result holds both files' rows, and
                // an empty list leaves the district with no prices.
                priceDao.Delete(year, month, revision, districtCode);
                foreach (var pricePath in pricePaths)
                {
                    priceDao.LoadDataLocalInFile(year, month, revision, districtCode, pricePath, null, null, userCode);
                }
            });
        }
    }
}
