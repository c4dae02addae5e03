/*
 * Extends the common month list item with a download status. The status starts as Normal and can
 * be reassigned afterwards.
 */
namespace Privizo.Function.OldDataDownload.ViewModel
{
    public class OldDataDownloadMonthsListItemViewModel : Privizo.Function.Common.ViewModel.MonthsListItemViewModel
    {
        public OldDataDownloadMonthsListItemViewModel(string month) : base(month)
        {
            this.Status = Types.UnitPriceKindDownloadStatusType.Normal;
        }

        public Types.UnitPriceKindDownloadStatusType Status { get; set; }
    }
}
