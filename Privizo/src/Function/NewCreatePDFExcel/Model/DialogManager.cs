/*
 * Keeps track of which dialog view is active, held as a reactive value. Each Show method assigns a
 * single enum member, so views bound to RpViewType switch when it changes.
 */
using Reactive.Bindings;

namespace Privizo.Function.NewCreatePDFExcel.Model
{
    /// <summary>
    /// 表示するダイアログの切り替えを管理する
    /// </summary>
    public class DialogManager
    {
        /// <summary>
        /// 表示中のダイアログ種別
        /// </summary>
        public ReactiveProperty<TypeView> RpViewType { get; set; } = new ReactiveProperty<TypeView>(TypeView.DIALOG_TANKAKUBUN);

        /// <summary>
        /// Sets the same view that RpViewType starts with.
        /// </summary>
        public void ShowTankakubun()
        {
            RpViewType.Value = TypeView.DIALOG_TANKAKUBUN;
        }

        public void ShowAddFiles()
        {
            // Assigning the view already shown raises no change notification, because
            // ReactiveProperty by default notifies only on distinct values.
            RpViewType.Value = TypeView.DIALOG_ADDFILES;
        }

        public void ShowToXMLProgressBarView()
        {
            RpViewType.Value = TypeView.DIALOG_TOXMLPROGRESSBAR;
        }

        public void ShowOverView()
        {
            RpViewType.Value = TypeView.DIALOG_OVERVIEW;
        }

        public void ShowToTsumiageProgressBarView()
        {
            RpViewType.Value = TypeView.DIALOG_TOTSUMIAGEPROGRESSBAR;
        }

        public void ShowFailedImportView()
        {
            RpViewType.Value = TypeView.DIALOG_FAILEDIMPORT;
        }

        /// <summary>
        /// ダイアログ種別
        /// </summary>
        public enum TypeView
        {
            /// <summary>
            /// The explicit numbers fix each member's underlying value, running from 0 to 5.
            /// </summary>
            DIALOG_TANKAKUBUN = 0,
            DIALOG_ADDFILES = 1,
            DIALOG_TOXMLPROGRESSBAR = 2,
            DIALOG_OVERVIEW = 3,
            DIALOG_TOTSUMIAGEPROGRESSBAR = 4,
            DIALOG_FAILEDIMPORT = 5,
        }
    }
}
