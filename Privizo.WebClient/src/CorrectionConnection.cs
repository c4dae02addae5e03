/*
 * Typed GET calls for correction data: the edition year list, one edition, its correction result,
 * and two code lists. Each method passes a WebApi action address to the inherited Get, plus year,
 * month and revision where the method takes them. Get requires a 200 status and deserializes the
 * MessagePack body.
 */
using Privizo.WebAPI.Entities.Corrections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Privizo.WebClient
{
    public class CorrectionConnection : ConnectionBase
    {
        public Task<IList<CorrectionYearsEntity>> GetAllCorrectionYears()
        {
            return Get<IList<CorrectionYearsEntity>>(this.WebApi("Correction/GetAllCorrectionYears"));
        }
        public Task<CorrectionYearsEntity> GetCorrectionYears(string year, string month, short revision)
        {
            return Get<CorrectionYearsEntity>(this.WebApi("Correction/GetCorrectionYears"),
                new
                {
                    year,
                    month,
                    revision,
                });
        }
        /// <summary>
        /// Takes the same arguments as GetCorrectionYears but returns the correction result entity.
        /// </summary>
        public Task<CorrectionResultEntity> GetCorrection(string year, string month, short revision)
        {
            return Get<CorrectionResultEntity>(this.WebApi("Correction/GetCorrection"),
                new
                {
                    year,
                    month,
                    revision,
                });
        }
        /// <summary>
        /// Like the method below, it takes no arguments, so the request carries no query.
        /// </summary>
        public Task<IList<CorrectionCodeEntity>> GetCorrectionCodes()
        {
            return Get<IList<CorrectionCodeEntity>>(this.WebApi("Correction/GetCorrectionCodes"));
        }
        public Task<IList<CorrectionTargetBasicUnitPriceTypeEntity>> GetCorrectionTargetBasicUnitPriceTypes()
        {
            return Get<IList<CorrectionTargetBasicUnitPriceTypeEntity>>(this.WebApi("Correction/GetCorrectionTargetBasicUnitPriceTypes"));
        }
    }
}
