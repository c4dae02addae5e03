/*
 * Pairs a stacked item with the date and time it was last stacked, for one row of the unknown
 * list.
 */
using System;
using Privizo.Core.Interfaces.Stack;

namespace Privizo.Function.Popup.UnknownList.Model
{
    /// <summary>
    /// 不明一覧表示項目アダプタ
    /// </summary>
    public class UnknownListItemAdapter
    {
        /// <summary>
        /// 不明
        /// </summary>
        public IStack Item { get; }

        /// <summary>
        /// 積算日時
        /// </summary>
        public DateTime LatestStackedDateTime { get; }

        /// <summary>
        /// 不明一覧表示項目アダプタ
        /// </summary>
        /// <param name="item">不明</param>
        /// <param name="latestStackedDateTime">積算日時</param>
        public UnknownListItemAdapter(IStack item, DateTime? latestStackedDateTime)
        {
            // A null item throws ArgumentNullException, so Item is never null once the object is
            // built.
            Item = item ?? throw new ArgumentNullException();
            // A missing date becomes DateTime.MinValue, so it compares earlier than any real date.
            LatestStackedDateTime = latestStackedDateTime ?? DateTime.MinValue;
        }
    }
}
