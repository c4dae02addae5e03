/*
 * Presents one level of the condition hierarchy as a list of item view models, with a selected
 * item and a double-clicked item. The two public constructors differ only in how the level is
 * derived: an item parent gives its Level + 1, and a missing parent gives level 0 with a null code
 * and node. A level-0 parent always gives 1, and a parent at Level 2 yields a list at level 3. A
 * change of RpSelectedItem keeps one node selected among Items, a double-click is forwarded to
 * ItemDoubleClickedAction, and Dispose disposes every item along with its own properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Function.DaikaHyouSentaku.Model.Managers.Conditions;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.Conditions;

namespace Privizo.Function.DaikaHyouSentaku.ViewModel.Conditions
{
    /// <summary>
    /// 条件リストボックスのViewModel.
    /// </summary>
    public partial class PriceTableConditionListBoxViewModel : BindableBase, System.IDisposable
    {
        #region プロパティ

        /// <summary>
        /// 条件管理者.
        /// </summary>
        public ConditionManager ConditionManager { get; }

        /// <summary>
        /// 条件項目一覧.
        /// </summary>
        public IEnumerable<PriceTableConditionListItemViewModel> Items { get; }

        /// <summary>
        /// 選択項目.
        /// </summary>
        public ReactiveProperty<PriceTableConditionListItemViewModel> RpSelectedItem { get; }

        /// <summary>
        /// ダブルクリック項目.
        /// </summary>
        public ReactiveProperty<PriceTableConditionListItemViewModel> RpDoubleClickedItem { get; }

        /// <summary>
        /// 項目ダブルクリックアクション.
        /// </summary>
        private Action<PriceTableConditionListItemViewModel> ItemDoubleClickedAction { get; set; }

        #endregion

        /// <summary>
        /// オーバーロード：コンストラクタ.
        /// </summary>
        /// <param name="conditionManager">条件管理者.</param>
        /// <param name="parentCondition">親条件のViewModel.</param>
        /// <param name="selectedItemChangedAction">選択項目変更時アクション.</param>
        /// <param name="moveToNextConditionByInputAction">条件の値確定後に次の条件を解除するアクション.</param>
        /// <param name="itemDoubleClickedAction">選択項目ダブルクリック処理.</param>
        public PriceTableConditionListBoxViewModel(
            ConditionManager conditionManager,
            PriceTableConditionListItemViewModel parentCondition,
            Action<PriceTableConditionListItemViewModel> selectedItemChangedAction,
            Action<PriceTableConditionListItemViewModel> moveToNextConditionByInputAction,
            Action<PriceTableConditionListItemViewModel> itemDoubleClickedAction)
            : this(
                conditionManager,
                parentCondition?.Value.ConditionCode,
                parentCondition?.Value.Node,
                parentCondition == null ? 0 : parentCondition.Level + 1,
                selectedItemChangedAction,
                moveToNextConditionByInputAction,
                itemDoubleClickedAction)
        {
        }

        /// <summary>
        /// オーバーロード：コンストラクタ.
        /// </summary>
        /// <param name="conditionManager">条件管理者.</param>
        /// <param name="parentCondition">親条件のViewModel.</param>
        /// <param name="selectedItemChangedAction">選択項目変更時アクション.</param>
        /// <param name="moveToNextConditionByInputAction">条件の値確定後に次の条件を解除するアクション.</param>
        /// <param name="itemDoubleClickedAction">選択項目ダブルクリック処理.</param>
        public PriceTableConditionListBoxViewModel(
            ConditionManager conditionManager,
            PriceTableConditionLevel0ListItemViewModel parentCondition,
            Action<PriceTableConditionListItemViewModel> selectedItemChangedAction,
            Action<PriceTableConditionListItemViewModel> moveToNextConditionByInputAction,
            Action<PriceTableConditionListItemViewModel> itemDoubleClickedAction)
            : this(
                conditionManager,
                parentCondition?.Value.ConditionCode,
                parentCondition?.Value.Node,
                1,
                selectedItemChangedAction,
                moveToNextConditionByInputAction,
                itemDoubleClickedAction)
        {
        }

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="conditionManager">条件管理者.</param>
        /// <param name="parentConditionCode">親条件の条件コード（級0はnull）.</param>
        /// <param name="parentNode">親条件のノード（級0はnull）.</param>
        /// <param name="level">深さ.</param>
        /// <param name="selectedItemChangedAction">選択項目変更時アクション.</param>
        /// <param name="moveToNextConditionByInputAction">条件の値確定後に次の条件を解除するアクション.</param>
        /// <param name="itemDoubleClickedAction">選択項目ダブルクリック処理.</param>
        private PriceTableConditionListBoxViewModel(
            ConditionManager conditionManager,
            Core.Elements.ConditionCodeElement parentConditionCode,
            Core.Elements.NodeElement parentNode,
            int level,
            Action<PriceTableConditionListItemViewModel> selectedItemChangedAction,
            Action<PriceTableConditionListItemViewModel> moveToNextConditionByInputAction,
            Action<PriceTableConditionListItemViewModel> itemDoubleClickedAction)
        {
            this.ConditionManager = conditionManager;
            var conditions = parentConditionCode == null || parentNode == null
                ? conditionManager.GetLevel0Conditions()
                : conditionManager.GetConditions(parentConditionCode.Value, parentNode.Value);
            this.Items = conditions
                .Select(x => new PriceTableConditionListItemViewModel(conditionManager, x, level, selectedItemChangedAction, moveToNextConditionByInputAction))
                .ToArray();
            this.RpSelectedItem = new ReactiveProperty<PriceTableConditionListItemViewModel>(this.Items.FirstOrDefault(x => x.RpIsSelected.Value));
            this.RpDoubleClickedItem = new ReactiveProperty<PriceTableConditionListItemViewModel>(mode: ReactivePropertyMode.None);
            this.ItemDoubleClickedAction = itemDoubleClickedAction;
            this.RpSelectedItem.PropertyChanged += this.RpSelectedItem_PropertyChanged;
            this.RpDoubleClickedItem.PropertyChanged += this.RpDoubleClickedItem_PropertyChanged;
        }

        #region プロパティ変更通知イベント

        /// <summary>
        /// 「RpSelectedItem」プロパティ変更通知イベント.
        /// </summary>
        /// <param name="sender">イベント発行元.</param>
        /// <param name="e">イベント引数.</param>
        private void RpSelectedItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The sender must be a reactive property of item view models, and any other sender
            // throws InvalidCastException; its Value is null when the selection is cleared.
            var itemViewModel = (sender as IReactiveProperty<PriceTableConditionListItemViewModel> ?? throw new System.InvalidCastException()).Value;
            if (itemViewModel == null)
            {
                // With nothing selected, every item is marked unselected.
                foreach (var item in Items)
                {
                    item.RpIsSelected.Value = false;
                }
            }
            else
            {
                foreach (var item in Items)
                {
                    // Items are compared by Node value rather than by reference: with nodes 1, 2
                    // and 3 and node 2 chosen, the items for 1 and 3 are cleared and the chosen
                    // item is left alone here.
                    if (item.Value.Node.Value != itemViewModel.Value.Node.Value)
                    {
                        item.RpIsSelected.Value = false;
                    }
                }

                // The new item is marked last, after the others are cleared. Because an item's
                // RpIsSelected change runs its UpdateSelect, the ConditionManager sees the old
                // conditions deselected before the new one is selected.
                itemViewModel.RpIsSelected.Value = true;
            }
        }

        /// <summary>
        /// 「RpDoubleClickedItem」プロパティ変更通知イベント.
        /// </summary>
        /// <param name="sender">イベント発行元.</param>
        /// <param name="e">イベント引数.</param>
        private void RpDoubleClickedItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // As above, a sender of any other type throws InvalidCastException.
            var viewModel = sender as IReactiveProperty<PriceTableConditionListItemViewModel> ?? throw new System.InvalidCastException();
            // The clicked item, possibly null, is passed on unchanged; after Dispose the action is
            // null and nothing is invoked.
            ItemDoubleClickedAction?.Invoke(viewModel.Value);
        }

        #endregion

        #region IDisposable メソッド

        /// <summary>
        /// IDisposable.Disposeメソッド.
        /// </summary>
        public void Dispose()
        {
            // The action is dropped first, so no double-click is forwarded during teardown.
            ItemDoubleClickedAction = null;

            // The list box owns its items, so disposing it disposes every item; an item shared
            // with another list box would be disposed as well.
            foreach (var item in Items)
            {
                item.Dispose();
            }

            // Both handlers are detached so the properties hold no reference back to this list
            // box.
            this.RpSelectedItem.PropertyChanged -= this.RpSelectedItem_PropertyChanged;
            this.RpDoubleClickedItem.PropertyChanged -= this.RpDoubleClickedItem_PropertyChanged;
            this.RpSelectedItem.Dispose();
            this.RpDoubleClickedItem.Dispose();
        }

        #endregion
    }
}
