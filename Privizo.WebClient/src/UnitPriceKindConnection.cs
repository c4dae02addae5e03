/*
 * Reads unit-price data by increasingly specific keys. The district list needs no arguments, and a
 * district code gives that district's year list. The district code plus year, month and revision
 * gives one unit-price kind result.
 */
using Privizo.WebAPI.Entities.UnitPriceKinds;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Privizo.WebClient
{
    public class UnitPriceKindConnection : ConnectionBase
    {
        public Task<IList<UnitPriceDistrictEntity>> GetAllUnitPriceDistricts()
        {
            return Get<IList<UnitPriceDistrictEntity>>(this.WebApi("UnitPriceKind/GetAllUnitPriceDistricts"));
        }
        /// <summary>
        /// Unlike the other year lists in these connections, this one is filtered, here by the
        /// district code.
        /// </summary>
        public Task<IList<UnitPriceYearsEntity>> GetUnitPriceYears(string unitPriceDistrictCode)
        {
            return Get<IList<UnitPriceYearsEntity>>(this.WebApi("UnitPriceKind/GetUnitPriceYears"),
                new
                {
                    unitPriceDistrictCode
                });
        }
        public Task<UnitPriceKindResultEntity> GetUnitPriceKind(string unitPriceDistrictCode, string year, string month, short revision)
        {
            // The district code is listed before the period fields here.
            return Get<UnitPriceKindResultEntity>(this.WebApi("UnitPriceKind/GetUnitPriceKind"),
                new
                {
                    unitPriceDistrictCode, year, month, revision
                });
        }
    }
}
