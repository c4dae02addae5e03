/*
 * A year entry in the download list that also carries that year's download status, which starts as
 * Normal for every new item.
 */
using Privizo.Function.Common.ViewModel;
using Privizo.Types;

namespace Privizo.Function.OldDataDownload.ViewModel
{
    public class OldDataDownloadYearsListItemViewModel : YearsListItemViewModel
    {
        public OldDataDownloadYearsListItemViewModel(string year) : base(year)
        {
            Status = UnitPriceKindDownloadStatusType.Normal;
        }

        public UnitPriceKindDownloadStatusType Status { get; set; }
    }
}
