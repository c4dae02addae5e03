/*
 * Wraps the site-closing-correction routes of the web API. Each method passes an inherited WebApi
 * route, plus an anonymous argument object where it needs one, to the inherited Get and returns
 * that task without awaiting it. Only the years list and the accomplish codes take no arguments.
 * Year, month and revision choose a period, and an orderer category code narrows that period
 * further. The class holds no state of its own beyond ConnectionBase.
 */
using Privizo.WebAPI.Entities.SiteClosingCorrections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Privizo.WebClient
{
    public class SiteClosingCorrectionConnection : ConnectionBase
    {
        public Task<IList<SiteClosingCorrectionYearsEntity>> GetAllSiteClosingCorrectionYears()
        {
            return Get<IList<SiteClosingCorrectionYearsEntity>>(this.WebApi("SiteClosingCorrection/GetAllSiteClosingCorrectionYears"));
        }
        public Task<IList<SiteClosingCorrectionOrdererCategoryEntity>> GetAllSiteClosingCorrectionOrdererCategories(string year, string month, short revision)
        {
            // The anonymous object's property names are taken from the parameter names, so
            // renaming a parameter also renames what Get receives.
            return Get<IList<SiteClosingCorrectionOrdererCategoryEntity>>(this.WebApi("SiteClosingCorrection/GetAllSiteClosingCorrectionOrdererCategories"),
                new
                {
                    year, month, revision
                });
        }
        /// <summary>
        /// Takes the same period keys as the category list above, but returns one years entity
        /// instead of a list.
        /// </summary>
        public Task<SiteClosingCorrectionYearsEntity> GetSiteClosingCorrectionYears(string year, string month, short revision)
        {
            return Get<SiteClosingCorrectionYearsEntity>(this.WebApi("SiteClosingCorrection/GetSiteClosingCorrectionYears"),
                new
                {
                    year, month, revision
                });
        }
        public Task<SiteClosingCorrectionOrdererCategoryEntity> GetSiteClosingCorrectionOrdererCategory(string year, string month, short revision, string ordererCategoryCode)
        {
            return Get<SiteClosingCorrectionOrdererCategoryEntity>(this.WebApi("SiteClosingCorrection/GetSiteClosingCorrectionOrdererCategory"),
                new
                {
                    year, month, revision, ordererCategoryCode
                });
        }
        /// <summary>
        /// Takes the same four keys as GetSiteClosingCorrectionOrdererCategory; only the route and
        /// the result type differ.
        /// </summary>
        public Task<SiteClosingCorrectionResultEntity> GetSiteClosingCorrection(string year, string month, short revision, string ordererCategoryCode)
        {
            return Get<SiteClosingCorrectionResultEntity>(this.WebApi("SiteClosingCorrection/GetSiteClosingCorrection"),
                new
                {
                    year, month, revision, ordererCategoryCode
                });
        }
        /// <summary>
        /// Has no period or category arguments, so this side sends no filter for the accomplish
        /// codes.
        /// </summary>
        public Task<IList<SiteClosingCorrectionAccomplishCodeEntity>> GetSiteClosingCorrectionAccomplishCodes()
        {
            return Get<IList<SiteClosingCorrectionAccomplishCodeEntity>>(this.WebApi("SiteClosingCorrection/GetSiteClosingCorrectionAccomplishCodes"));
        }
    }
}
