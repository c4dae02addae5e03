/*
 * Holds a key and value pair for lists. DisplayKeyValue joins them with a full-width colon: key
 * "01" and value "A" give "01：A".
 */
using Prism.Mvvm;

namespace Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls
{
    /// <summary>
    /// キーと値の一覧用のViewModelです。
    /// </summary>
    public class KeyValueListViewModel : BindableBase
    {
        public string Key { get; set; }
        public string Value { get; set; }

        /// <summary>
        /// 表示用のキーと値を返します。
        /// </summary>
        public string DisplayKeyValue
            => $"{Key}：{Value}";

        public KeyValueListViewModel(string key, string value)
        {
            Key = key;
            Value = value;
        }
    }
}
