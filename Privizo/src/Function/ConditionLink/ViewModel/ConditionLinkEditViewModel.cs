/*
 * Keeps the working state of a condition-link edit for one source price table. RefreshTree builds
 * the stack tree under the construction root, walks it to find the source item and collect the ids
 * already linked, and snapshots those ids as a baseline. The link commands toggle single items and
 * move their ids between the pending link list and the release list, while UpdateEnableButton
 * compares the pending list with the baseline and decides which buttons fit the selected item.
 * ApplyConditionLink passes both lists to ConditionLinkManager, rebuilds the tree and resets the
 * baseline, so RefreshTree must have run first to set the source item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Common;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Managers;
using Privizo.Function.ConditionLink.Model.Manager;

namespace Privizo.Function.ConditionLink.ViewModel
{
    public class ConditionLinkEditViewModel : BindableBase
    {
        #region Constants

        /// <summary>
        /// The link button shows one of these two captions: the release caption only while the
        /// selected item is already linked and is not the source.
        /// </summary>
        private const string SetLinkButtonName = "リンク設定";
        private const string ReleaseLinkButtonName = "リンク解除";

        #endregion Constants

        #region Subscriber/Destriber

        public ReactiveProperty<ConditionLinkTreeItemViewModel> RpSourceTreeItem { get; }
        public ReactiveProperty<IEnumerable<ConditionLinkTreeItemViewModel>> RpLevel0TreeItems { get; }
        public ReactiveProperty<ConditionLinkTreeItemViewModel> RpSelectedTreeItem { get; }

        public ReactiveProperty<string> RpLinkInfomation { get; }

        public ReactiveProperty<bool> RpIsMoveToSelectPriceTableEnabled { get; }
        public ReactiveProperty<bool> RpIsLinkButtonEnabled { get; }
        public ReactiveProperty<bool> RpIsOverrideLinkButtonEnabled { get; }
        public ReactiveProperty<bool> RpIsEdited { get; }

        public ReactiveCommand RcMoveToSelectPriceTable { get; }
        public ReactiveCommand RcSetLink { get; }
        public ReactiveCommand RcSetOverrideLink { get; } 
        public ReactiveProperty<string> RpLinkButtonName { get; }

        #endregion Subscriber/Destriber

        #region Fields

        /// <summary>
        /// Linked ids as they were after the last refresh or apply; UpdateEnableButton compares the
        /// pending list against it to set RpIsEdited.
        /// </summary>
        private List<StackIdElement> LinkTargetStackIdFirstValueList { get; }
        /// <summary>
        /// Pending linked ids, filled by RefreshTree and then changed by SetLinkCommand; it is
        /// passed to ConditionLinkManager on apply.
        /// </summary>
        private List<StackIdElement> LinkTargetStackIdList { get; }
        /// <summary>
        /// Ids released since the last apply; ApplyConditionLink passes it to the manager, then
        /// empties it.
        /// </summary>
        private List<StackIdElement> LinkOffTargetStackIdList { get; }

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Builds the tree for the source price table; the link buttons run only while
        /// UpdateEnableButton allows them, and the override link takes the owner window as its
        /// command parameter.
        /// </summary>
        public ConditionLinkEditViewModel(PriceTableStackEntity sourcePriceTable)
        {
            this.RpSourceTreeItem = new ReactiveProperty<ConditionLinkTreeItemViewModel>();
            this.RpLevel0TreeItems = new ReactiveProperty<IEnumerable<ConditionLinkTreeItemViewModel>>(Enumerable.Empty<ConditionLinkTreeItemViewModel>());
            this.RpSelectedTreeItem = new ReactiveProperty<ConditionLinkTreeItemViewModel>();
            this.RpLinkInfomation = new ReactiveProperty<string>(string.Empty);
            this.RpIsMoveToSelectPriceTableEnabled = new ReactiveProperty<bool>();
            this.RpIsLinkButtonEnabled = new ReactiveProperty<bool>();
            this.RpIsOverrideLinkButtonEnabled = new ReactiveProperty<bool>();
            this.RpIsEdited = new ReactiveProperty<bool>();
            this.RpLinkButtonName = new ReactiveProperty<string>(SetLinkButtonName);
            this.LinkTargetStackIdFirstValueList = new List<StackIdElement>();
            this.LinkTargetStackIdList = new List<StackIdElement>();
            this.LinkOffTargetStackIdList = new List<StackIdElement>();

            this.RcMoveToSelectPriceTable = this.RpIsMoveToSelectPriceTableEnabled.ToReactiveCommand();
            this.RcMoveToSelectPriceTable.Subscribe(_ => this.MoveToSelectPriceTableCommand());
            this.RcSetLink = this.RpIsLinkButtonEnabled.ToReactiveCommand();
            this.RcSetLink.Subscribe(_ => this.SetLinkCommand());
            this.RcSetOverrideLink = this.RpIsOverrideLinkButtonEnabled.ToReactiveCommand();
            this.RcSetOverrideLink.Subscribe(x => this.SetOverrideLinkCommand(x as Window));

            this.RefreshTree(sourcePriceTable);
            this.RpSelectedTreeItem.Subscribe(this.ChangedSelectedTreeItem);
        }

        #endregion Constructor

        #region Methods

        private void RefreshTree(PriceTableStackEntity sourcePriceTable)
        {
            var stackManager = CoreContext.StackManager;
            var rootNode = stackManager.Construction.StackNodes.RootNode;

            // Only top-level stacks that pass IsCheckChildTree for this source become tree roots,
            // and CheckLevel0Item can drop more of them.
            var topLevelStacks = stackManager.Construction.StackNodes.GetChildStacks(rootNode.Stack.StackId)
                .Where(x => ConditionLinkTreeItemViewModel.IsCheckChildTree(x, sourcePriceTable)).OfType<StackEntity>();

            this.RpLevel0TreeItems.Value = topLevelStacks.Select(x => new ConditionLinkTreeItemViewModel(x, sourcePriceTable))
                .Where(x => x.CheckLevel0Item());

            // The pending list is cleared before the walk so that refreshing again does not add
            // the same ids twice.
            this.LinkTargetStackIdList.Clear();
            RefreshTree(sourcePriceTable, this.RpLevel0TreeItems.Value);
            // The baseline is appended to, not replaced; ApplyConditionLink clears it and fills it
            // again after calling this method.
            this.LinkTargetStackIdFirstValueList.AddRange(this.LinkTargetStackIdList.ToArray());

            this.RpSelectedTreeItem.Value = null;
            this.UpdateLinkInfomarion();
        }
        /// <summary>
        /// Walks the tree depth first: it records the last source item found and adds every linked
        /// item's id, children included.
        /// </summary>
        private void RefreshTree(PriceTableStackEntity sourcePriceTable, IEnumerable<ConditionLinkTreeItemViewModel> treeViewItems)
        {
            foreach (var item in treeViewItems)
            {
                if (item.RpIsConditionLinkSource.Value)
                {
                    this.RpSourceTreeItem.Value = item;
                }
                if(item.RpIsConditioLinked.Value)
                {
                    this.LinkTargetStackIdList.Add(item.StackId);
                }

                if(item.ObChildTreeItems.Any())
                {
                    RefreshTree(sourcePriceTable, item.ObChildTreeItems);
                }
            }
        }
        #endregion Methods

        #region Methods

        public void ApplyConditionLink(Window owner)
        {
            var stackManager = CoreContext.StackManager;
            // Finds the source stack by comparing id values, so RpSourceTreeItem must already hold
            // an item.
            var targetNode = stackManager.Construction.StackNodes.FirstOrDefault(x => x.Stack.StackId.Value == this.RpSourceTreeItem.Value.StackId.Value);
            var sourcePriceTable = targetNode?.Stack as PriceTableStackEntity;

            if (sourcePriceTable != null)
            {
                // Row selecting stays muted while links change and the tree is rebuilt, then
                // restarts on the source table.
                DocumentManager.RowHolder.MuteRowSelecting();
                var conditionLinkManager = new ConditionLinkManager(stackManager);
                conditionLinkManager.SetConditionLink(sourcePriceTable, this.LinkTargetStackIdList, this.LinkOffTargetStackIdList);

                this.RefreshTree(sourcePriceTable);

                DocumentManager.RowHolder.RestartRowSelecting(sourcePriceTable.StackId);
                // After applying, the pending list becomes the new baseline, so RpIsEdited turns
                // false on the next button update.
                this.LinkTargetStackIdFirstValueList.Clear();
                this.LinkTargetStackIdFirstValueList.AddRange(this.LinkTargetStackIdList.ToArray());
                this.LinkOffTargetStackIdList.Clear();

                MessageBox.Show(owner, "条件リンクを設定しました", "条件リンク", MessageBoxButton.OK, MessageBoxImage.Information);
                this.UpdateEnableButton();
            }
        }

        private void MoveToSelectPriceTableCommand()
        {
            var item = this.RpSelectedTreeItem.Value;
            if (item != null)
            {
                // A table with a parent opens in its parent's view with the table itself selected;
                // a top-level table opens in its own view.
                DocumentManager.NavigateToStackView(item.Parent?.StackId ?? item.StackId
                    , item.StackId);
            }
        }
        private void SetLinkCommand()
        {
            var selectItem = this.RpSelectedTreeItem.Value;
            if (selectItem != null)
            {
                // Each call toggles the item: a linked item is released and an unlinked one is
                // linked.
                var isConnected = !selectItem.RpIsConditioLinked.Value;
                selectItem.RpIsConditioLinked.Value = isConnected;
                // The source item is never marked as having a link source, even while it is
                // linked.
                selectItem.RpHasLinkSource.Value = isConnected && !selectItem.RpIsConditionLinkSource.Value;
                if (isConnected)
                {
                    var stackId = selectItem.StackId;
                    if (!this.LinkTargetStackIdList.Contains(stackId))
                    {
                        this.LinkTargetStackIdList.Add(stackId);
                    }
                    this.LinkOffTargetStackIdList.Remove(stackId);
                }
                else
                {
                    // Every pending entry with the same id value is removed and recorded for
                    // release; ToArray copies the matches so the list can change during the loop.
                    foreach (var stackId in this.LinkTargetStackIdList.Where(x => x.Value == selectItem.StackId.Value).ToArray())
                    {
                        this.LinkTargetStackIdList.Remove(stackId);
                        this.LinkOffTargetStackIdList.Add(stackId);
                    }
                }

                this.UpdateLinkInfomarion();
                this.UpdateEnableButton(selectItem);
            }
        }

        /// <summary>
        /// Override reuses the normal toggle after a yes. The override button is enabled only for
        /// unlinked items, so the toggle always links here.
        /// </summary>
        private void SetOverrideLinkCommand(Window owner)
        {
            if (MessageBox.Show(owner, "現在の条件に上書きしてリンク設定しますか？", "条件上書きリンク", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                this.SetLinkCommand();
            }
        }

        private void ChangedSelectedTreeItem(ConditionLinkTreeItemViewModel newItem)
        {
            this.UpdateEnableButton();
        }

        /// <summary>
        /// With no item given it works on the current selection; SetLinkCommand passes the item it
        /// just toggled.
        /// </summary>
        private void UpdateEnableButton(ConditionLinkTreeItemViewModel targetItem = null)
        {
            // Edited when the counts differ or a baseline id value is missing from the pending
            // list; for example, a baseline of A,B and a pending list of A,C have equal counts,
            // but B is missing, so the result is edited.
            var isEdited = !(this.LinkTargetStackIdFirstValueList.Count() == this.LinkTargetStackIdList.Count());
            if(!isEdited)
            {
                foreach (var fisrtId in this.LinkTargetStackIdFirstValueList)
                {
                    if(null == this.LinkTargetStackIdList.FirstOrDefault(x => x.Value == fisrtId.Value))
                    {
                        isEdited = true;
                        break;
                    }
                }
            }
            this.RpIsEdited.Value = isEdited;

            var sourceItem = this.RpSourceTreeItem.Value;
            targetItem = targetItem ?? this.RpSelectedTreeItem.Value;
            // Buttons apply only when the target has the same stack icon type as the source;
            // otherwise everything is disabled and the set caption returns.
            if (sourceItem != null 
                && targetItem != null
                && sourceItem.RpStackIconType.Value == targetItem.RpStackIconType.Value)
            {
                var isEnable = !targetItem.RpIsConditionLinkSource.Value;
                var isDifferentCondition = targetItem.RpIsDifferentCondition.Value;

                this.RpIsMoveToSelectPriceTableEnabled.Value = true;
                // The link button stays usable to release an item that is already linked, but it
                // only links an item whose conditions match the source.
                this.RpIsLinkButtonEnabled.Value = (isEnable && (targetItem.RpIsConditioLinked.Value || !isDifferentCondition));
                this.RpLinkButtonName.Value = isEnable && targetItem.RpIsConditioLinked.Value
                    ? ReleaseLinkButtonName
                    : SetLinkButtonName;
                // An unlinked item with different conditions can only be linked through the
                // override button; for example, an unlinked item with different conditions gets
                // link disabled and override enabled.
                this.RpIsOverrideLinkButtonEnabled.Value = isEnable
                                                        && !targetItem.RpIsConditioLinked.Value
                                                        && isDifferentCondition;
            }
            else
            {
                this.RpIsMoveToSelectPriceTableEnabled.Value = false;
                this.RpIsLinkButtonEnabled.Value = false;
                this.RpIsOverrideLinkButtonEnabled.Value = false;
                this.RpLinkButtonName.Value = SetLinkButtonName;
            }
        }

        private void UpdateLinkInfomarion()
        {
            // Shows the pending count minus one, so three ids in the list read as 2.
            this.RpLinkInfomation.Value = $"[リンク元情報]　リンク数:{this.LinkTargetStackIdList.Count() - 1}";
        }

        #endregion Methods
    }
}
