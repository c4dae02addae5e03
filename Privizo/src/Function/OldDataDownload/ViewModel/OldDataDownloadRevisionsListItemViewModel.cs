/*
 * Adds a download status to the shared revision list entry, and every new entry starts at Normal.
 */
using Privizo.Function.Common.ViewModel;
using Privizo.Types;

namespace Privizo.Function.OldDataDownload.ViewModel
{
    public class OldDataDownloadRevisionsListItemViewModel : RevisionsListItemViewModel
    {
        public OldDataDownloadRevisionsListItemViewModel(short revision) : base(revision)
        {
            Status = UnitPriceKindDownloadStatusType.Normal;
        }

        /// <summary>
        /// Plain auto-property whose setter raises no change notification.
        /// </summary>
        public UnitPriceKindDownloadStatusType Status { get; set; }
    }
}
