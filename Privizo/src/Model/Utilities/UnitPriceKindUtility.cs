/*
 * Decides whether the unit-price-category list needs updating by walking a chain of master
 * lookups, each keyed by the previous level's code. The answer is false as soon as any level has
 * no rows. It is true only when a newer revision exists for the same district, year and month.
 */
using System.Linq;
using Privizo.Core.Entities.Construction;
using Privizo.SQLite.DBLibraries;

namespace Privizo.Model.Utilities
{
    /// <summary>
    /// 単価区分ファイル利用ユーティリティクラスです。
    /// </summary>
    public static class UnitPriceKindUtility
    {
        /// <summary>
        /// 単価区分リストファイルを更新必要可否を取得します。
        /// </summary>
        /// <param name="construction"></param>
        /// <returns></returns>
        public static bool IsNeedToUpdateUnitPriceKind(ConstructionEntity construction)
            => IsNeedToUpdateUnitPriceKind((short)(int)construction.BusinessClassificationType.Value, construction.LicenseDistrictCode.Value, construction.OrdererCode.Value,
                construction.UnitPriceDistrictCode.Value, construction.UnitPriceYear.UnitPriceKindYear.Value, construction.UnitPriceYear.UnitPriceKindMonth.Value,
                construction.UnitPriceYear.UnitPriceKindRevision.Value);

        /// <summary>
        /// 単価区分リストファイルを更新必要可否を取得します。
        /// </summary>
        /// <param name="businessClassificationType"></param>
        /// <param name="licenseDistrictCode"></param>
        /// <param name="ordererCode"></param>
        /// <param name="unitPriceDistrictCode"></param>
        /// <param name="unitPriceYear"></param>
        /// <param name="unitPriceMonth"></param>
        /// <param name="unitPriceRevision"></param>
        /// <returns></returns>
        public static bool IsNeedToUpdateUnitPriceKind(short businessClassificationType, string licenseDistrictCode, string ordererCode,
            string unitPriceDistrictCode, string unitPriceYear, string unitPriceMonth, short unitPriceRevision)
        {
            // 事業区分
            using (var licenseDistrictDBLibrary = new LicenseDistrictDBLibrary())
            {
                // Level one: license districts listed under the business classification. No rows
                // means nothing to compare, so the method answers false.
                var isDataBusinessClassificationTypeCode = licenseDistrictDBLibrary.SelectList(businessClassificationType).Any();

                if (!isDataBusinessClassificationTypeCode)
                {
                    return false;
                }

                // The libraries are nested, so each one stays open until the method returns from
                // the innermost level.
                using (var ordererDBLibrary = new OrdererDBLibrary())
                {
                    // 発注者
                    var isDataOrdererCode = ordererDBLibrary.SelectList(licenseDistrictCode).Any();

                    // Level two: orderers under the license district code. An empty list stops the
                    // chain with false.
                    if (!isDataOrdererCode)
                    {
                        return false;
                    }

                    using (var unitPriceDistrictDBLibrary = new UnitPriceDistrictDBLibrary())
                    {
                        // 単価表地区コード
                        var isDataUnitPriceDistrictCode = unitPriceDistrictDBLibrary.SelectList(ordererCode).Any();

                        // Level three: unit-price districts under the orderer code. An empty list
                        // stops the chain with false.
                        if (!isDataUnitPriceDistrictCode)
                        {
                            return false;
                        }

                        // Final check: a row must match district, year and month and have a
                        // revision strictly greater than the current one. For example, with
                        // current revision 2, a stored revision 3 gives true, while stored
                        // revisions 1 and 2 alone give false.
                        using (var unitPriceYearsDBLibrary = new UnitPriceYearsDBLibrary())
                        {
                            // 単価表年
                            return unitPriceYearsDBLibrary.Select(unitPriceDistrictCode)
                                .Any(x => x.UnitPriceDistrictCode == unitPriceDistrictCode && x.UnitPriceYear == unitPriceYear && x.UnitPriceMonth == unitPriceMonth && x.UnitPriceRevision > unitPriceRevision);
                        }
                    }
                }
            }
        }
    }
}
