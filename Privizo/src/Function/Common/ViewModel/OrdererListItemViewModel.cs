/*
 * One orderer list entry: a key, a display value, and a default stacking mode and default fix
 * level carried with it.
 */
using Prism.Mvvm;
using Privizo.Types;

namespace Privizo.Function.Common.ViewModel
{
    /// <summary>
    /// 部署リストボックスアイテム用のモデル
    /// </summary>
    public class OrdererListItemViewModel : BindableBase
    {
        /// <summary>
        /// constractor
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="value">値</param>
        public OrdererListItemViewModel(string key, string value, StackViewType defaultStackViewType, int defaultStackFixLevel)
        {
            // All four values are set once here and are read-only afterwards, so a changed default
            // needs a new entry.
            Key = key;
            Value = value;
            DefaultStackViewType = defaultStackViewType;
            DefaultStackFixLevel = defaultStackFixLevel;
        }

        /// <summary>
        /// キー
        /// </summary>
        public string Key { get; }

        /// <summary>
        /// 値
        /// </summary>
        public string Value { get; }

        /// <summary>
        /// デフォルト積み上げ方法の列挙
        /// </summary>
        public StackViewType DefaultStackViewType { get; }

        /// <summary>
        /// デフォルト固定レベル
        /// </summary>
        public int DefaultStackFixLevel { get; }
    }
}
