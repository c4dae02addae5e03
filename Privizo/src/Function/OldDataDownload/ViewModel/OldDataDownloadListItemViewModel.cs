/*
 * Extends the common key/value list item with a download status. The status starts as Normal and
 * can be reassigned freely afterwards.
 */
namespace Privizo.Function.OldDataDownload.ViewModel
{
    public class OldDataDownloadListItemViewModel : Privizo.Function.Common.ViewModel.ListItemViewModel
    {
        public OldDataDownloadListItemViewModel(string key, string value) : base(key, value)
        {
            this.Status = Types.UnitPriceKindDownloadStatusType.Normal;
        }

        public Types.UnitPriceKindDownloadStatusType Status { get; set; }
    }
}
