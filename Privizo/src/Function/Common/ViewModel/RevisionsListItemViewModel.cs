/*
 * A revision list entry holding a short revision number and a label with a "rev." prefix, so 3
 * shows as "rev.3".
 */
using Prism.Mvvm;

namespace Privizo.Function.Common.ViewModel
{
    /// <summary>
    /// リビジョンリストボックスアイテム用のモデル
    /// </summary>
    public class RevisionsListItemViewModel : BindableBase
    {
        /// <summary>
        /// constractor
        /// </summary>
        /// <param name="revision">リビジョン</param>
        public RevisionsListItemViewModel(short revision)
        {
            // Revision is read-only, so the label never changes after construction.
            Revision = revision;
        }

        /// <summary>
        /// リビジョン
        /// </summary>
        public short Revision { get; }

        /// <summary>
        /// 画面表示項目 リビジョンステータス
        /// </summary>
        public string DisplayRevision => $"rev.{Revision}";
    }
}
