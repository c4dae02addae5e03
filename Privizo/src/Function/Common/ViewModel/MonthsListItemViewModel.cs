/*
 * A month list entry that keeps the month as text and displays it with a 月 suffix, so "4" shows as
 * "4月". No range check is made on the month.
 */
using Prism.Mvvm;

namespace Privizo.Function.Common.ViewModel
{
    /// <summary>
    /// 月リストボックスアイテム用のモデル
    /// </summary>
    public class MonthsListItemViewModel : BindableBase
    {
        /// <summary>
        /// constractor
        /// </summary>
        /// <param name="month">月</param>
        public MonthsListItemViewModel(string month)
        {
            Month = month;
        }

        /// <summary>
        /// 月
        /// </summary>
        public string Month { get; }

        /// <summary>
        /// 画面表示項目 月
        /// </summary>
        public string DisplayMonth => $"{Month}月";
    }
}
