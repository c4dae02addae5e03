/*
 * Keeps the summary row for one current condition in step with its items. A change to any item's
 * selection, value or recommendation ends in SetConditionString. That method rebuilds
 * RpConditionValues from CurrentCondition.GetSelectedConditionLayers and shows the factor type of
 * the deepest selected layer in RpConditionSelectedFactor. Dispose detaches all three handlers
 * from every item in CurrentCondition.Items and releases RpIsVisible.
 */
using System.Collections.Generic;
using System.Linq;
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.Conditions;
using Privizo.Types;

namespace Privizo.Function.DaikaHyouSentaku.ViewModel.CurrentConditions
{
    /// <summary>
    /// 現状条件一覧表示リストの項目のViewModel.
    /// </summary>
    public class CurrentConditionListItemViewModel : BindableBase, System.IDisposable
    {
        #region プロパティ

        /// <summary>
        /// 現在の条件.
        /// </summary>
        private Model.Entities.Conditions.PriceTableCurrentCondition CurrentCondition { get; }

        /// <summary>
        /// 条件名.
        /// </summary>
        public string ConditionTitle { get; }

        /// <summary>
        /// 選択された現状項目.
        /// </summary>
        public ReactiveProperty<string> RpConditionSelectedFactor { get; }

        /// <summary>
        /// 条件値一覧.
        /// </summary>
        public ReactiveProperty<IEnumerable<CurrentConditionInputConditionViewModel>> RpConditionValues { get; }

        /// <summary>
        /// 表示状態.
        /// </summary>
        public ReactiveProperty<bool> RpIsVisible { get; }

        #endregion

        /// <summary>
        /// Titled by the condition's root item; the summary follows every item's selection, value
        /// and recommendation from the start.
        /// </summary>
        public CurrentConditionListItemViewModel(Model.Entities.Conditions.PriceTableCurrentCondition currentCondition)
        {
            CurrentCondition = currentCondition;
            ConditionTitle = currentCondition.RootItem.ConditionTitle;
            RpConditionSelectedFactor = new ReactiveProperty<string>(string.Empty);
            RpConditionValues = new ReactiveProperty<IEnumerable<CurrentConditionInputConditionViewModel>>();
            RpIsVisible = new ReactiveProperty<bool>(true);

            foreach (var item in CurrentCondition.Items)
            {
                item.IsSelected.PropertyChanged += this.IsSelected_PropertyChanged;
                item.ConditionItemValue.PropertyChanged += this.ConditionItemValue_PropertyChanged;
                item.Recommend.PropertyChanged += this.Recommend_PropertyChanged;
            }

            SetConditionString();
        }

        #region プロパティ変更通知イベント

        /// <summary>
        /// 「IsSelected」プロパティ変更通知イベント.
        /// </summary>
        /// <param name="sender">イベント発行元.</param>
        /// <param name="e">イベント引数.</param>
        private void IsSelected_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A null sender leaves the summary untouched.
            if (sender == null)
            {
                return;
            }

            // The sender's text is parsed as a bool, and anything other than "True" or "False" (in
            // any case) makes bool.Parse throw; a true value always falls through to a rebuild.
            if (!bool.Parse(sender.ToString()))
            {
                // On a deselection the rebuild is skipped while any item with a nonzero ParentNode
                // is still selected, so only a deselection that leaves none of those items
                // selected refreshes the summary.
                if (CurrentCondition.Items.Where(x => x.ParentNode.Value != 0).Any(x => x.IsSelected.Value))
                {
                    return;
                }
            }

            SetConditionString();
        }

        /// <summary>
        /// 「ConditionItemValue」プロパティ変更通知イベント.
        /// </summary>
        /// <param name="sender">イベント発行元.</param>
        /// <param name="e">イベント引数.</param>
        private void ConditionItemValue_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            SetConditionString();
        }

        /// <summary>
        /// 「Recommend」プロパティ変更通知イベント.
        /// </summary>
        /// <param name="sender">イベント発行元.</param>
        /// <param name="e">イベント引数.</param>
        private void Recommend_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            SetConditionString();
        }

        #endregion

        /// <summary>
        /// 条件をセットする.
        /// </summary>
        private void SetConditionString()
        {
            var items = CurrentCondition.GetSelectedConditionLayers();
            // ToArray builds the child view models once, so the bound list is not re-enumerated
            // into fresh instances on every read.
            RpConditionValues.Value = items.Select(x => new CurrentConditionInputConditionViewModel(x)).ToArray();
            // The last layer is the deepest selected one: with layers A, B and C the display name
            // of C's FactorType is shown, and with no layers the text is empty.
            RpConditionSelectedFactor.Value = items.Any() ? items.Last().FactorType.GetDisplayName() : string.Empty;
        }

        #region IDisposable Support

        /// <summary>
        /// IDisposable Support.
        /// </summary>
        /// <param name="disposing">disposing.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // All three property-changed subscriptions are removed from each item; a handler
                // left attached would keep this view model reachable from the item.
                foreach (var item in this.CurrentCondition.Items)
                {
                    item.IsSelected.PropertyChanged -= this.IsSelected_PropertyChanged;
                    item.ConditionItemValue.PropertyChanged -= this.ConditionItemValue_PropertyChanged;
                    item.Recommend.PropertyChanged -= this.Recommend_PropertyChanged;
                }

                RpIsVisible.Dispose();
            }
        }

        /// <summary>
        /// Dispose.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        #endregion
    }
}
