/*
 * Describes one aggregate category of basic unit prices: its row number, name, code, a
 * system-category flag, and reactive status, item count and count visibility for binding. The
 * private count handler sets visibility true only for a count above zero, so 0 hides it and 2
 * shows it.
 */
using System;
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Function.EditOriginalBasicUnitPrice.Model;
using Privizo.SQLite.DBEntities;

namespace Privizo.Function.EditOriginalBasicUnitPrice.ViewModel
{
    /// <summary>
    /// Rows hold a reference to one of these objects, and their checks compare it sometimes by
    /// reference and sometimes by CategoryCode.
    /// </summary>
    public class OriginalBasicUnitPriceCategoryViewModel : BindableBase
    {
        /// <summary>行番号</summary>
        public long           Node           { get; }
        /// <summary>材料集計分類名</summary>
        public string         CategoryName   { get; }
        /// <summary>材料集計分類CD</summary>
        public string         CategoryCode   { get; }
        /// <summary>システム材料分類判別</summary>
        public bool           IsSystemCategory { get; }
        /// <summary>ステータス</summary>
        public ReactiveProperty<OriginalBasicUnitPriceEditStatusType> RpStatusType { get; }
        /// <summary>カウント表示判別</summary>
        public ReactiveProperty<bool> RpIsShowCount { get; }
        /// <summary>カウント</summary>
        public ReactiveProperty<int>  RpItemCount  { get; }

        /// <summary>
        /// The count is shown from the start when isShowCount is set, and afterwards whenever the
        /// category holds items.
        /// </summary>
        public OriginalBasicUnitPriceCategoryViewModel(long node, string categoryName, string categoryCode, bool isSystemCategory, bool isShowCount)
        {
            Node = node;
            CategoryName = categoryName;
            CategoryCode = categoryCode;
            IsSystemCategory = isSystemCategory;
            RpStatusType = new ReactiveProperty<OriginalBasicUnitPriceEditStatusType>(OriginalBasicUnitPriceEditStatusType.None);
            RpIsShowCount = new ReactiveProperty<bool>(isShowCount);
            RpItemCount = new ReactiveProperty<int>(0, ReactivePropertyMode.DistinctUntilChanged);
            RpItemCount.Subscribe(ChangedItemCount);
        }
        
        /// <summary>
        /// カウント更新
        /// </summary>
        /// <param name="newValue">入力値</param>
        private void ChangedItemCount(int newValue)
        {
            // カウント表示判別更新
            RpIsShowCount.Value = newValue > 0;
        }
    }
}
