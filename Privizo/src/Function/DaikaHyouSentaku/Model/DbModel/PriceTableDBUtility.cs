/*
 * Each public method opens its own database context or library object inside a using block and
 * reads what it needs. It disposes that object before the caller gets the result, so the methods
 * share no state and need no call order. The two constitution readers first load every matching
 * table for one price-table code into arrays. They then stitch the rows together in memory with
 * inner joins keyed on the code and a sequence number. Results come back as arrays of entity
 * objects built from the joined rows, or as a plain string for the survey price.
 */
using Privizo.Function.DaikaHyouSentaku.Model.Entities;
using Privizo.Function.DaikaHyouSentaku.Model.Types;
using Privizo.SQLite.CodeFirst.DBContexts;
using Privizo.SQLite.CodeFirst.DBEntities;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries;
using Privizo.Types;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Function.DaikaHyouSentaku.Model.DbModel
{
    public static class PriceTableDBUtility
    {
        #region 標準区分（別紙03 工事区分表）

        /// <summary>
        /// 標準区分（別紙03 工事区分表）を取得
        /// </summary>
        /// <param name="priceTableYear">単価表の年</param>
        /// <param name="priceTableMonth">単価表の月</param>
        /// <param name="priceTableRevision">単価表の改定版</param>
        /// <param name="priceTableOrdererCategoryCode">単価表の発注区分コード</param>
        /// <returns></returns>
        public static IEnumerable<PriceTableStandardCategoryDBEntity> GetPriceTableStandardCategories(string priceTableYear, string priceTableMonth, short priceTableRevision, string priceTableOrdererCategoryCode)
        {
            // 条件に基づき該当情報を取得する
            using (PriceTableStandardCategoryDBLibrary dbLibrary = new PriceTableStandardCategoryDBLibrary(priceTableYear, priceTableMonth, priceTableRevision, priceTableOrdererCategoryCode))
            {
                // The four arguments go to the library's constructor, not to Select, so the filter
                // is fixed when the library is created and Select takes no conditions of its own.
                return dbLibrary.Select();
            }
        }

        #endregion

        #region オリジナル単価表の構成

        /// <summary>
        /// オリジナル単価表の構成を取得
        /// </summary>
        /// <param name="priceTableCode">単価表コード</param>
        /// <returns></returns>
        public static IEnumerable<OriginalUnitPriceTableConstitutionEntity> GetOriginalPriceTableUnitPriceConstitutions(string priceTableCode)
        {
            using (OriginalPriceTableDbContext originalPriceTableDbContext = new OriginalPriceTableDbContext())
            {
                // Each ToArray runs its query while the context is still open, so the joins below
                // work on plain arrays rather than on database queries. All six sets are filtered
                // by the same code, so the code part of every join key always matches and only
                // ConstitutionSequence decides which rows pair up.
                var constitutions = originalPriceTableDbContext.OriginalUnitPriceTableConstitutions
                    .Where(x => x.PriceTableCode == priceTableCode)
                    .ToArray();

                var quantities = originalPriceTableDbContext.OriginalUnitPriceTableConstitutionQuantities
                    .Where(x => x.PriceTableCode == priceTableCode)
                    .ToArray();

                var unitPrices = originalPriceTableDbContext.OriginalUnitPriceTableConstitutionUnitPrices
                    .Where(x => x.PriceTableCode == priceTableCode)
                    .ToArray();

                var prices = originalPriceTableDbContext.OriginalUnitPriceTableConstitutionPrices
                    .Where(x => x.PriceTableCode == priceTableCode)
                    .ToArray();

                var rates = originalPriceTableDbContext.OriginalUnitPriceTableConstitutionRates
                    .Where(x => x.PriceTableCode == priceTableCode)
                    .ToArray();

                var years = originalPriceTableDbContext.OriginalUnitPriceTableConstitutionYears
                    .Where(x => x.PriceTableCode == priceTableCode)
                    .ToArray();

                // These are inner joins, so a constitution row survives only if each of the five
                // other sets has a row with the same sequence, and duplicate rows multiply. For
                // example, sequence 2 with two quantity rows and one row in every other set gives
                // two entities, while sequence 3 with no rate row gives none. Each join wraps the
                // previous pair in a new object, which is why the final selector reaches back
                // through a.a.a.a to get the constitution.
                return constitutions
                    // Quantities
                    .Join(quantities, c => new { c.PriceTableCode, c.ConstitutionSequence }, q => new { q.PriceTableCode, q.ConstitutionSequence }, (c, q) => new
                    {
                        c,
                        q,
                    })
                    // UnitPrices
                    .Join(unitPrices, a => new { a.c.PriceTableCode, a.c.ConstitutionSequence }, u => new { u.PriceTableCode, u.ConstitutionSequence }, (a, u) => new
                    {
                        a,
                        u,
                    })
                    // Prices
                    .Join(prices, a => new { a.a.c.PriceTableCode, a.a.c.ConstitutionSequence }, p => new { p.PriceTableCode, p.ConstitutionSequence }, (a, p) => new
                    {
                        a,
                        p,
                    })
                    // Rates
                    .Join(rates, a => new { a.a.a.c.PriceTableCode, a.a.a.c.ConstitutionSequence }, r => new { r.PriceTableCode, r.ConstitutionSequence }, (a, r) => new
                    {
                        a,
                        r,
                    })
                    // Years
                    .Join(years, a => new { a.a.a.a.c.PriceTableCode, a.a.a.a.c.ConstitutionSequence }, y => new { y.PriceTableCode, y.ConstitutionSequence }, (a, y) => new OriginalUnitPriceTableConstitutionEntity(a.a.a.a.c, a.a.a.a.q, a.a.a.u, a.a.p, a.r, y))
                    .ToArray();
            }
        }

        #endregion

        #region 特殊な工事一式の明細構成

        /// <summary>
        /// 特殊な工事一式の明細構成を取得
        /// </summary>
        /// <param name="priceTableCode">単価表コード</param>
        /// <returns></returns>
        public static IEnumerable<OriginalUnitPriceTableConstitutionEntity> GetSpecialConstructionPackageDetailConstitutions(string priceTableCode)
        {
            using (OriginalPriceTableDbContext originalPriceTableDbContext = new OriginalPriceTableDbContext())
            {
                // 工事一式の表でない場合は引数不正のため空データを返却
                if (!originalPriceTableDbContext.OriginalPriceTables.Single(x => x.PriceTableCode == priceTableCode).IsConstructionPackage)
                {
                    // The Single call above throws when no table, or more than one, has this code.
                    // An empty result therefore only means the table exists and is not a
                    // construction package.
                    return Enumerable.Empty<OriginalUnitPriceTableConstitutionEntity>();
                }

                // Rate items drive this method, and the constitutions and years are only attached
                // to them. The quantity, unit price, price and rate tables are not read here at
                // all.
                var originalConstructionPackageContitutionRateItems = originalPriceTableDbContext.OriginalConstructionPackageContitutionRateItems
                    .Where(x => x.PriceTableCode == priceTableCode)
                    .ToArray();

                var constitutions = originalPriceTableDbContext.OriginalUnitPriceTableConstitutions
                    .Where(x => x.PriceTableCode == priceTableCode)
                    .ToArray();

                var years = originalPriceTableDbContext.OriginalUnitPriceTableConstitutionYears
                    .Where(x => x.PriceTableCode == priceTableCode)
                    .ToArray();

                // A rate item's DisplayOrder is cast to short so it can match
                // ConstitutionSequence. For example, a rate item with display order 4 pairs with
                // constitution sequence 4 and year row 4. Rows are then kept only when the
                // constitution's ReferenceType converts to SpecialBasicUnitPrice, with None given
                // as the fallback for the conversion.
                return originalConstructionPackageContitutionRateItems
                    // OriginalUnitPriceTableConstitution
                    .Join(constitutions, r => new { r.PriceTableCode, DisplayOrder = (short)r.DisplayOrder }, c => new { c.PriceTableCode, DisplayOrder = c.ConstitutionSequence }, (r, c) => new
                    {
                        r,
                        c,
                    })
                    // Years
                    .Join(years, a => new { a.r.PriceTableCode, DisplayOrder = (short)a.r.DisplayOrder }, y => new { y.PriceTableCode, DisplayOrder = y.ConstitutionSequence }, (a, y) => new
                    {
                        a,
                        y,
                    })
                    // 比率参照先が工事一式の明細単価
                    .Where(a => a.a.c.ReferenceType.ToEnum<UnitPriceTableReferenceType>(UnitPriceTableReferenceType.None) == UnitPriceTableReferenceType.SpecialBasicUnitPrice)
                    .Select(a => new OriginalUnitPriceTableConstitutionEntity(a.a.r, a.a.c, a.y))
                    .ToArray();
            }
        }

        #endregion

        #region オリジナル単価表の現場調査単価

        /// <summary>
        /// オリジナル単価表の現場調査単価を取得
        /// </summary>
        /// <param name="priceTableCode">単価表コード</param>
        /// <returns></returns>
        public static string GetOriginalPriceTableFixedSurveyUnitPrice(string priceTableCode)
        {
            using (OriginalPriceTableDbContext originalPriceTableDbContext = new OriginalPriceTableDbContext())
            {
                // When several rows share the code, the first one the query returns is used. When
                // no row exists, or its price is null, the method returns an empty string instead
                // of null.
                return originalPriceTableDbContext.OriginalPriceTableFixedSurveyUnitPrices
                    .Where(x => x.PriceTableCode == priceTableCode)
                    .FirstOrDefault()?.FixedSurveyUnitPrice ?? string.Empty;
            }
        }

        #endregion
    }
}
