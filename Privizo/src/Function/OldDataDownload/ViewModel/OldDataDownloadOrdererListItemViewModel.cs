/*
 * Extends the common orderer list item with a download status that starts as Normal. The default
 * stack view type and fix level are passed to the base unchanged.
 */
namespace Privizo.Function.OldDataDownload.ViewModel
{
    public class OldDataDownloadOrdererListItemViewModel : Privizo.Function.Common.ViewModel.OrdererListItemViewModel
    {
        public OldDataDownloadOrdererListItemViewModel(string key, string value, Types.StackViewType defaultStackViewType, int defaultStackFixLevel) : base(key, value, defaultStackViewType, defaultStackFixLevel)
        {
            this.Status = Types.UnitPriceKindDownloadStatusType.Normal;
        }

        public Types.UnitPriceKindDownloadStatusType Status { get; set; }
    }
}
