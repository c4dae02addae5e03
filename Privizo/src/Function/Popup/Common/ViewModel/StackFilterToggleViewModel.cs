/*
 * Holds ten checkbox flags and seven visibility flags for output categories of quantities and unit
 * prices, and turns them into a list of category codes for output. The constructor first hides
 * seven categories when the passed node, or the parent of the currently displayed stack, is a
 * construction package detail. It then hooks every checked flag so that any toggle raises one
 * shared change notification on the view model. GetSelectionSet returns the codes of the checked
 * categories. When none is checked, it falls back to DefaultSelectionSet, which returns every
 * visible category plus the three basic unit price kinds that have no visibility flag.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Core;
using Privizo.Core.Entities.Stack;
using Privizo.Model.DocumentRegistration;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Types;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Privizo.Function.Popup.Common.ViewModel
{
    /// <summary>
    /// 内訳書、鏡、展開図、EXCEL出力の数量と単価表示を切り替えるフィルターのViewModelです。
    /// </summary>
    public class StackFilterToggleViewModel : BindableBase
    {

        /// <summary>
        /// Rplist  物差し のIsCheckedのプロパティです。
        /// </summary>
        public ReactivePropertySlim<bool> RpYardstickIsChecked { get; } = new ReactivePropertySlim<bool>();

        /// <summary>
        /// Rplist  当初物差し のIsCheckedのプロパティです。
        /// </summary>
        public ReactivePropertySlim<bool> RpOriginalYardstickIsChecked { get; } = new ReactivePropertySlim<bool>();

        /// <summary>
        /// Rplist  工事単位 のIsCheckedのプロパティです。
        /// </summary>
        public ReactivePropertySlim<bool> RpConstructionPackageIsChecked { get; } = new ReactivePropertySlim<bool>();

        /// <summary>
        /// Rplist  当初工事単位 のIsCheckedのプロパティです。
        /// </summary>
        public ReactivePropertySlim<bool> RpOriginalConstructionPackageIsChecked { get; } = new ReactivePropertySlim<bool>();

        /// <summary>
        /// Rplist  機械運転 のIsCheckedのプロパティです。
        /// </summary>
        public ReactivePropertySlim<bool> RpMachineOperationIsChecked { get; } = new ReactivePropertySlim<bool>();

        /// <summary>
        /// Rplist  当初機械運転 のIsCheckedのプロパティです。
        /// </summary>
        public ReactivePropertySlim<bool> RpOriginalMachineOperationIsChecked { get; } = new ReactivePropertySlim<bool>();

        /// <summary>
        /// Rplist  単価表・歩掛表　単価 のIsCheckedのプロパティです。
        /// </summary>
        public ReactivePropertySlim<bool> RpBasicUnitPriceIsChecked { get; } = new ReactivePropertySlim<bool>();

        /// <summary>
        /// Rplist  当初単価表・歩掛表 のIsCheckedのプロパティです。
        /// </summary>
        public ReactivePropertySlim<bool> RpOriginalBasicUnitPriceIsChecked { get; } = new ReactivePropertySlim<bool>();

        /// <summary>
        /// Rplist  登録用単価 のIsCheckedのプロパティです。
        /// </summary>
        public ReactivePropertySlim<bool> RpRegistrationBasicUnitPriceIsChecked { get; } = new ReactivePropertySlim<bool>();

        /// <summary>
        /// Rplist  システム単価 のIsCheckedのプロパティです。
        /// </summary>
        public ReactivePropertySlim<bool> RpSystemBasicUnitPriceIsChecked { get; } = new ReactivePropertySlim<bool>();

        /// <summary>
        /// Rplist  物差し のIsVisibleのプロパティです。
        /// </summary>
        public ReactivePropertySlim<bool> RpYardstickIsVisible { get; } = new ReactivePropertySlim<bool>(true);

        /// <summary>
        /// Rplist  当初物差し のIsVisibleのプロパティです。
        /// </summary>
        public ReactivePropertySlim<bool> RpOriginalYardstickIsVisible { get; } = new ReactivePropertySlim<bool>(true);

        /// <summary>
        /// Rplist  工事単位 のIsVisibleのプロパティです。
        /// </summary>
        public ReactivePropertySlim<bool> RpConstructionPackageIsVisible { get; } = new ReactivePropertySlim<bool>(true);

        /// <summary>
        /// Rplist  当初工事単位 のIsVisibleのプロパティです。
        /// </summary>
        public ReactivePropertySlim<bool> RpOriginalConstructionPackageIsVisible { get; } = new ReactivePropertySlim<bool>(true);

        /// <summary>
        /// Rplist  機械運転 のIsVisibleのプロパティです。
        /// </summary>
        public ReactivePropertySlim<bool> RpMachineOperationIsVisible { get; } = new ReactivePropertySlim<bool>(true);

        /// <summary>
        /// Rplist  当初機械運転 のIsVisibleのプロパティです。
        /// </summary>
        public ReactivePropertySlim<bool> RpOriginalMachineOperationIsVisible { get; } = new ReactivePropertySlim<bool>(true);

        /// <summary>
        /// Rplist  システム単価 のIsVisibleのプロパティです。
        /// </summary>
        public ReactivePropertySlim<bool> RpSystemBasicUnitPriceIsVisible { get; } = new ReactivePropertySlim<bool>(true);


        /// <summary>
        /// イニシャライザーです。
        /// </summary>
        /// <param name="stackNode"></param>
        public StackFilterToggleViewModel(BaseStackNodeViewModel stackNode)
        {
            #region 固定計上用レイアウトに切り替わった場合の表示フォルタ            
            // Looks up the node currently shown by matching each node's stack ID to the displayed
            // stack ID; SingleOrDefault gives null when nothing matches and throws if two nodes
            // share that ID. The found node's parent ID feeds the next check.
            var displayStackNode =  CoreContext.Construction.StackNodes.SingleOrDefault(x => x.Stack.StackId.Value == CoreContext.Construction.RpDisplayStackId.Value.Value);
            // The fixed layout applies either when the given node is itself a package detail node
            // or when the displayed node's parent stack is a package detail stack; either
            // condition alone is enough.
            if (stackNode is ConstructionPackageDetailStackNodeViewModel
                || CoreContext.Construction.StackNodes.SingleOrDefault(x => x.Stack.StackId.Value == displayStackNode?.ParentStackId.Value)?.Stack is Core.Interfaces.Stack.IConstructionPackageDetailStack)
            {
                // Only the seven flags below are cleared. The basic, original basic and
                // registration unit price categories have no visibility flag, so they stay
                // available in this layout. All visibility flags start true, so outside this
                // layout every category is visible.
                RpYardstickIsVisible.Value = false;
                RpOriginalYardstickIsVisible.Value = false;
                RpConstructionPackageIsVisible.Value = false;
                RpOriginalConstructionPackageIsVisible.Value = false;
                RpMachineOperationIsVisible.Value = false;
                RpOriginalMachineOperationIsVisible.Value = false;
                RpSystemBasicUnitPriceIsVisible.Value = false;
            }
            #endregion

            // Only the ten checked flags are hooked, all to the same handler; changes to
            // visibility flags raise nothing through it.
            RpYardstickIsChecked.PropertyChanged += ToggleIsChecked_PropertyChanged;

            RpOriginalYardstickIsChecked.PropertyChanged += ToggleIsChecked_PropertyChanged;

            RpConstructionPackageIsChecked.PropertyChanged += ToggleIsChecked_PropertyChanged;

            RpOriginalConstructionPackageIsChecked.PropertyChanged += ToggleIsChecked_PropertyChanged;

            RpMachineOperationIsChecked.PropertyChanged += ToggleIsChecked_PropertyChanged;

            RpOriginalMachineOperationIsChecked.PropertyChanged += ToggleIsChecked_PropertyChanged;

            RpBasicUnitPriceIsChecked.PropertyChanged += ToggleIsChecked_PropertyChanged;

            RpOriginalBasicUnitPriceIsChecked.PropertyChanged += ToggleIsChecked_PropertyChanged;

            RpRegistrationBasicUnitPriceIsChecked.PropertyChanged += ToggleIsChecked_PropertyChanged;

            RpSystemBasicUnitPriceIsChecked.PropertyChanged += ToggleIsChecked_PropertyChanged;
        }

        /// <summary>
        /// Re-raises any toggle's change as one PropertyChanged on this view model, using the
        /// handler's own name as the property name. A listener watching that name learns the
        /// selection may have changed without subscribing to ten properties.
        /// </summary>
        private void ToggleIsChecked_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(ToggleIsChecked_PropertyChanged));
        }

        /// <summary>
        /// 出力項目取得処理です。
        /// </summary>
        /// <returns>
        /// 出力項目のリストです。
        /// </returns>
        public IEnumerable<int> GetSelectionSet()
        {
            // Codes are collected in a fixed order, from yardstick through system unit price,
            // whatever order the boxes were ticked in.
            var selectionSetList = new List<int>();

            // Checked flags are read without consulting visibility, so a category that is checked
            // but hidden is still output.
            if (RpYardstickIsChecked.Value)
            {
                // Each category is added as the integer code that ToInt gives for its type.
                selectionSetList.Add(KeywordComplementItemKindType.YARDSTICK.ToInt());
            }

            if (RpOriginalYardstickIsChecked.Value)
            {
                selectionSetList.Add(KeywordComplementItemKindType.ORIGINAL_YARDSTICK.ToInt());
            }

            if (RpConstructionPackageIsChecked.Value)
            {
                selectionSetList.Add(KeywordComplementItemKindType.CONSTRUCTION_PACKAGE.ToInt());
            }

            if (RpOriginalConstructionPackageIsChecked.Value)
            {
                selectionSetList.Add(KeywordComplementItemKindType.ORIGINAL_CONSTRUCTION_PACKAGE.ToInt());
            }

            if (RpMachineOperationIsChecked.Value)
            {
                selectionSetList.Add(KeywordComplementItemKindType.MACHINE_OPERATION.ToInt());
            }

            if (RpOriginalMachineOperationIsChecked.Value)
            {
                selectionSetList.Add(KeywordComplementItemKindType.ORIGINAL_MACHINE_OPERATION.ToInt());
            }

            if (RpBasicUnitPriceIsChecked.Value)
            {
                selectionSetList.Add(KeywordComplementItemKindType.BASIC_UNIT_PRICE.ToInt());
            }

            if (RpOriginalBasicUnitPriceIsChecked.Value)
            {
                selectionSetList.Add(KeywordComplementItemKindType.ORIGINAL_BASIC_UNIT_PRICE.ToInt());
            }

            if (RpRegistrationBasicUnitPriceIsChecked.Value)
            {
                selectionSetList.Add(KeywordComplementItemKindType.REGISTRATION_BASIC_UNIT_PRICE.ToInt());
            }

            if (RpSystemBasicUnitPriceIsChecked.Value)
            {
                selectionSetList.Add(KeywordComplementItemKindType.SYSTEM_UNIT_PRICE.ToInt());
            }

            // An empty selection means select-all. For example, with nothing checked the normal
            // layout yields all ten codes, while the package detail layout yields only the three
            // basic unit price codes.
            if (selectionSetList.Count > 0)
            {
                // Returned as an array copy, so callers can't add to the internal list.
                return selectionSetList.ToArray();
            }
            else
            {
                return DefaultSelectionSet();
            }

        }

        /// <summary>
        /// Builds the fallback from visibility rather than from the checked flags, in the same
        /// category order as GetSelectionSet.
        /// </summary>
        private IEnumerable<int> DefaultSelectionSet()
        {
            var selectionSetList = new List<int>();

            // 禁止表示ではない場合
            // 表示可能フラグが立っている場合

            if (RpYardstickIsVisible.Value)
            {
                selectionSetList.Add(KeywordComplementItemKindType.YARDSTICK.ToInt());
            }

            if (RpOriginalYardstickIsVisible.Value)
            {
                selectionSetList.Add(KeywordComplementItemKindType.ORIGINAL_YARDSTICK.ToInt());
            }

            if (RpConstructionPackageIsVisible.Value)
            {
                selectionSetList.Add(KeywordComplementItemKindType.CONSTRUCTION_PACKAGE.ToInt());
            }

            if (RpOriginalConstructionPackageIsVisible.Value)
            {
                selectionSetList.Add(KeywordComplementItemKindType.ORIGINAL_CONSTRUCTION_PACKAGE.ToInt());
            }

            if (RpMachineOperationIsVisible.Value)
            {
                selectionSetList.Add(KeywordComplementItemKindType.MACHINE_OPERATION.ToInt());
            }

            if (RpOriginalMachineOperationIsVisible.Value)
            {
                selectionSetList.Add(KeywordComplementItemKindType.ORIGINAL_MACHINE_OPERATION.ToInt());
            }

            // These three kinds are added unconditionally because no visibility flag exists for
            // them, so the default set is never empty.
            selectionSetList.Add(KeywordComplementItemKindType.BASIC_UNIT_PRICE.ToInt());

            selectionSetList.Add(KeywordComplementItemKindType.ORIGINAL_BASIC_UNIT_PRICE.ToInt());

            selectionSetList.Add(KeywordComplementItemKindType.REGISTRATION_BASIC_UNIT_PRICE.ToInt());

            if (RpSystemBasicUnitPriceIsVisible.Value)
            {
                selectionSetList.Add(KeywordComplementItemKindType.SYSTEM_UNIT_PRICE.ToInt());
            }

            return selectionSetList.ToArray();
        }
    }
}
