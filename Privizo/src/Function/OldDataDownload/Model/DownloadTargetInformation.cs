/*
 * Holds what is to be downloaded: licence key, orderer code, price district code and name, and the
 * years. It does no checks, so any value may be null until set.
 */
using Privizo.WebAPI.Entities.Licenses;

namespace Privizo.Function.OldDataDownload.Model
{
    public class DownloadTargetInformation
    {
        public string DownloadTargetLicenceKey { get; set; }
        public string DownloadTargetOrdererCode { get; set; }
        public string DownloadTargetUnitPriceDistrictCode { get; set; }
        public string DownloadTargetUnitPriceDistrictName { get; set; }
        public UnitPriceYearsEntity DownloadTargetYears { get; set; }
    }
}
