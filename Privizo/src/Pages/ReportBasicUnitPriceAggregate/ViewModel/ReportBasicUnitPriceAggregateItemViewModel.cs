/*
 * Holds one aggregated unit-price row for display and selection. The constructor copies quantity,
 * unit, unit price, amount and category name into read-only properties. It puts display code, name
 * and standard name into reactive properties that the screen can edit. Every row starts ticked.
 * The owning screen view model watches RpIsChecked to recompute its total and button states, and
 * later reads the three reactive text values back, so edits made on screen are what goes into the
 * report output.
 */
using System;
using Reactive.Bindings;

namespace Privizo.Pages.ReportBasicUnitPriceAggregate.ViewModel
{
    /// <summary>
    /// 参照設計の参照設計の明細データリストの1行を表すViewModel
    /// </summary>
    public class ReportBasicUnitPriceAggregateItemViewModel : IDisposable
    {
        /// <summary>
        /// チェックのバインド用
        /// （Dispose不要ｗ）
        /// </summary>
        public ReactivePropertySlim<bool> RpIsChecked { get; set; } = new ReactivePropertySlim<bool>(true);

        /// <summary>
        /// 実数量のバインド用
        /// </summary>
        public decimal ActualQuantity { get; }

        /// <summary>
        /// 単位のバインド用
        /// </summary>
        public string Unit { get; }

        /// <summary>
        /// 数量単価のバインド用
        /// </summary>
        public decimal? UnitPrice { get; }

        /// <summary>
        /// 金額のバインド用
        /// </summary>
        public decimal ActualPrice { get; }

        /// <summary>
        /// 集計カテゴリ名のバインド用
        /// </summary>
        public string AggregateCategoryName { get; }

        /// <summary>
        /// 適用基準名初期化用
        /// (画面でユーザーが編集可能なので使われない)
        /// </summary>
        public ReactivePropertySlim<string> RpStandardName { get; set; } = new ReactivePropertySlim<string>();

        /// <summary>
        /// 表示コード初期化用
        /// (画面でユーザーが編集可能なので使われない)
        /// </summary>
        public ReactivePropertySlim<string> RpDisplayCode { get; set; } = new ReactivePropertySlim<string>();

        /// <summary>
        /// 名称初期化用
        /// (画面でユーザーが編集可能なので使われない)
        /// </summary>
        public ReactivePropertySlim<string> RpName { get; set; } = new ReactivePropertySlim<string>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="aggregateCategoryName"></param>
        /// <param name="displayCode"></param>
        /// <param name="name"></param>
        /// <param name="standardName"></param>
        /// <param name="actualQuantity"></param>
        /// <param name="unit"></param>
        /// <param name="inputUnitPrice"></param>
        /// <param name="actualPrice"></param>
        public ReportBasicUnitPriceAggregateItemViewModel(string aggregateCategoryName, string displayCode, string name, string standardName, decimal actualQuantity, string unit, decimal? inputUnitPrice, decimal actualPrice)
        {
            AggregateCategoryName = aggregateCategoryName;
            // These three values only seed the editable cells. The parent's Output reads
            // RpDisplayCode, RpName and RpStandardName at output time, so whatever the user typed
            // replaces the value passed here.
            RpDisplayCode.Value = displayCode;
            RpName.Value = name;
            RpStandardName.Value = standardName;
            ActualQuantity = actualQuantity;
            Unit = unit;
            // The unit price may be null and is passed through as is. ActualPrice is never null
            // and is the only value the parent sums into its total.
            UnitPrice = inputUnitPrice;
            ActualPrice = actualPrice;
        }

        /// <summary>
        /// Dispose
        /// （Dispose不要ｗ）
        /// </summary>
        public void Dispose()
        {
        }
    }
}
