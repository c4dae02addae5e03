/*
 * Pairs a fixed key with a display value for a combo-box entry. Key can be set only in the
 * constructor, while Value stays writable, but assigning it raises no property-change notice.
 */
using Prism.Mvvm;

using Privizo.Common;

namespace Privizo.Function.Common.ViewModel
{
    /// <summary>
    /// コンボボックスアイテム用のモデル
    /// </summary>
    public class ListItemViewModel : BindableBase
    {
        /// <summary>
        /// コンボボックス用のモデル
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="value">アイテム名</param>
        public ListItemViewModel(string key, string value)
        {
            Key = key;
            Value = value;
        }

        /// <summary>
        /// キー の取得
        /// </summary>
        public string Key { get; private set; }

        /// <summary>
        /// 値 の取得・設定
        /// </summary>
        public string Value { get; set; }
    }
}
