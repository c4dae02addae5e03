/*
 * Holds the screen's current view kind as an observable value that starts at SELECTION, and the
 * two methods set it to the selection or progress state.
 */
using Reactive.Bindings;

namespace Privizo.Function.OldDataDownload.Model
{
    public class OldDataDownloadManager
    {
        //
        // 表示中Viewの種類
        // 
        public enum TypeView
        {
            SELECTION,
            PROGRESS_BAR,
            RETRY_DOWNLOAD
        }

        public ReactiveProperty<TypeView> RpViewType { get; set; } = new ReactiveProperty<TypeView>(TypeView.SELECTION);


        #region Method
        public void ShowSelection()
        {
            // ReactiveProperty by default notifies only when the value differs, so calling this
            // while already on SELECTION raises no change.
            RpViewType.Value = TypeView.SELECTION;
        }

        public void ShowProgressBar()
        {
            RpViewType.Value = TypeView.PROGRESS_BAR;
        }
        #endregion Method
    }
}
