/*
 * Drives the detail list for one construction-package price table node. A change of the screen
 * content rebuilds everything: the current node, its child detail rows, the base year, the
 * standard name, the unit-price formulas and whether Back is possible. Navigation forward, back or
 * to a breadcrumb is delegated to the screen layer manager, which changes the current screen and
 * so triggers that rebuild again.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Core.CalculationModels.ConstructionPackage;
using Privizo.Core.Elements;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Nodes;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using Privizo.Function.DaikaHyouSentaku.Model.Types;
using Privizo.Function.DaikaHyouSentaku.ViewModel.Details;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Privizo.Common.Utility;
using Privizo.Core.Interfaces.Stack;

namespace Privizo.Function.DaikaHyouSentaku.ViewModel
{
    internal class DaikaSekopaMeisaiViewModel : BindableBase, IDisposable
    {
        public ReactiveProperty<ScreenLayerManager> RpContent { get; }
        public ReactiveProperty<PriceTableConstructionPackageViewModel> RpCurrentNode { get; }

        public ReactiveProperty<string> RpKijyunNendo { get; }
        public ReactiveProperty<ReadOnlyCollection<PriceTableConstructionPackageDetailViewModel>> RpItems { get; }
        public ReactiveProperty<PriceTableConstructionPackageDetailViewModel> RpSelectedItem { get; }
        public ReactiveProperty<string> RpStandardString { get; }
        public ObservableCollection<DisplayFormulaViewModel> DisplayFormulas { get; }

        public ReactiveProperty<bool> RpIsEnableGoNextButton { get; }
        public ReactiveProperty<bool> RpIsEnableGoBackButton { get; }

        public ReactiveCommand<StackIdElement> RcBreadCrumbs { get; }
        public ReactiveCommand RcNextView { get; }
        public ReactiveCommand RcGoBack { get; }
        public ReactiveCommand RcCalculationBasis { get; }

        /// <summary>
        /// Creates the properties and binds the commands (next and back only while their buttons
        /// are enabled); the designer gets the sample node instead of the content handlers.
        /// </summary>
        public DaikaSekopaMeisaiViewModel()
        {
            RpContent = new ReactiveProperty<ScreenLayerManager>();
            RpCurrentNode = new ReactiveProperty<PriceTableConstructionPackageViewModel>();
            RpKijyunNendo = new ReactiveProperty<string>();
            RpItems = new ReactiveProperty<ReadOnlyCollection<PriceTableConstructionPackageDetailViewModel>>();
            RpSelectedItem = new ReactiveProperty<PriceTableConstructionPackageDetailViewModel>();
            RpStandardString = new ReactiveProperty<string>();
            DisplayFormulas = new ObservableCollection<DisplayFormulaViewModel>();
            RpIsEnableGoNextButton = new ReactiveProperty<bool>();
            RpIsEnableGoBackButton = new ReactiveProperty<bool>();
            RcBreadCrumbs = new ReactiveCommand<StackIdElement>();
            RcBreadCrumbs.Subscribe(x => On_GoTo(x));
            RcNextView = RpIsEnableGoNextButton.ToReactiveCommand();
            RcNextView.Subscribe(_ => On_RcNextView());
            RcGoBack = RpIsEnableGoBackButton.ToReactiveCommand();
            RcGoBack.Subscribe(_ => On_RcGoBack());
            RcCalculationBasis = new ReactiveCommand();
            RcCalculationBasis.Subscribe(_ => On_RcCalculationBasis());
            if (DesignerProperties.GetIsInDesignMode(new System.Windows.DependencyObject()))
            {
                SetDesignDummyData();
                return;
            }

            RpContent.PropertyChanged += RpContent_PropertyChanged;
            RpSelectedItem.PropertyChanged += RpSelectedItem_PropertyChanged;
        }

        private void RpContent_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only construction-package selection screens are valid here; any other screen source
            // throws instead of showing a blank list.
            var entity = RpContent.Value.CurrentScreen.ScreenSource as ConstructionPackagePriceTableSelectionEntity;
            if (entity is null)
                throw new Exception();
            var node = entity.GetNode();

            // This must be set before RefreshDisplayFormulas, which reads the current node's error
            // flag, formulas and unit price.
            var previousNode = RpCurrentNode.Value;
            RpCurrentNode.Value = new PriceTableConstructionPackageViewModel(node);
            previousNode?.Dispose();
            RpKijyunNendo.Value = RpContent.Value.PriceTableSelectionManager.PriceTableStandard.JapaneseCalendarYear;

            // The node's StackId is the key for finding its child detail rows in the selection
            // manager.
            var priceTableChildren = RpContent.Value.PriceTableSelectionManager.GetPriceTableChildrenNodes(RpCurrentNode.Value.StackId);

            var previousItems = RpItems.Value;
            RpItems.Value = priceTableChildren.Select(x => new PriceTableConstructionPackageDetailViewModel(x)).ToList().AsReadOnly();
            if (previousItems != null)
            {
                foreach (var item in previousItems)
                {
                    item.Dispose();
                }
            }

            RefreshDisplayFormulas();

            RpStandardString.Value = entity.ResolveStandardName();
            RpIsEnableGoBackButton.Value = RpContent.Value.IsCurrentScreenBackable();
        }

        public void On_GoTo(object param)
        {
            // Breadcrumb parameters that are not a StackIdElement are ignored.
            if (!(param is StackIdElement stackId))
                return;
            RpContent.Value.GoTo(stackId);
        }

        public void On_RcNextView()
        {
            // ヘッダで検索した時はnullが入ってしまう。
            if (RpSelectedItem.Value == null)
                return;
            // Moves to the selected row's own child level by its StackId.
            RpContent.Value.GoToNext(RpSelectedItem.Value.StackId);
        }

        private void On_RcGoBack()
        {
            RpContent.Value.BackToPrevious();

        }
        #region NextViewDisable

        private void RpSelectedItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Runs on each selection change so the Next button follows GetCanGoNext.
            RpIsEnableGoNextButton.Value = GetCanGoNext();
        }

        /// <summary>明細リストでの選択変更を受け取ります。</summary>
        /// <param name="selectedItem">変更後に選択されている単価表明細</param>
        public void On_SekopaItemSelectoinChange(PriceTableConstructionPackageDetailViewModel selectedItem)
        {
            RpSelectedItem.Value = selectedItem ?? null;
        }

        #endregion

        #region CalculationBasis

        private void On_RcCalculationBasis()
        {
            DisplayFormulaGenerator.GoAuthorityPage();
        }

        private void RefreshDisplayFormulas()
        {
            // Cleared first so the formulas never mix entries from the previous node.
            DisplayFormulas.Clear();

            // A node with an error gets one fixed message entry with no formula lines instead of
            // calculated formulas.
            if (RpCurrentNode.Value.RpHasError.Value)
            {
                DisplayFormulas.Add(new DisplayFormulaViewModel("エラーがあるため表示できません", Enumerable.Empty<string>()));
                return;
            }

            // Each display formula is paired with its key type so the generator can label the
            // result sets.
            var formulaTypes = RpCurrentNode.Value.ConstructionPackageDisplayFormulas.Select(x => (type: x.Key, formula: x.Value.DisplayFormula)).ToArray();
            var currentValue = RpCurrentNode.Value.RpSurveyUnitPrice.Value;
            // Only children implementing IConstructionPackageDetailStack are passed on as the
            // other details used in the calculation.
            var otherDetail = RpContent.Value.PriceTableSelectionManager.GetPriceTableChildren(RpCurrentNode.Value.StackId).OfType<IConstructionPackageDetailStack>().ToArray();

            // The selector supplies, for each detail, its standard-area standard unit price and
            // its estimate-area unit price as a pair.
            var displayFormulaSets = DisplayFormulaGenerator.GetDisplayFormulaSets(formulaTypes, currentValue, otherDetail, x =>
            {
                var detail = (ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity)x;
                return (detail.StandardArea.StandardUnitPrice.Value, detail.EstimateArea.UnitPrice.Value);
            }).ToArray();

            // Each generated set becomes one titled entry with its formula lines copied into an
            // array.
            DisplayFormulas.AddRange(displayFormulaSets.Select(x => new DisplayFormulaViewModel(x.Title, x.Formulas.ToArray())));
        }

        #endregion


        #region CommonMethod

        /// <summary>
        /// Next is allowed only when a row is selected and that row has children to move into.
        /// </summary>
        private bool GetCanGoNext()
        {
            // 選択されていない場合は移動不可
            if (RpSelectedItem.Value == null)
                return false;

            // 選択項目が移動不可能なら移動不可
            if (RpSelectedItem.Value.RpHasChild.Value == false)
                return false;

            return true;
        }
        #endregion


        #region DesignData

        private void SetDesignDummyData()
        {
            // Builds a sample package node flagged with an error, so a layout using it shows the
            // error presentation.
            var dummy = new PriceTableConstructionPackageViewModel();
            dummy.RpStackType.Value = StackType.ConstructionPackage;
            dummy.RpStackIconType.Value = StackIconType.ConstructionPackage;
            dummy.RpName.Value = "施工パッケージ";
            dummy.RpHasError.Value = true;
            dummy.RpErrorType.Value = PriceTableErrorType.Error;

            RpCurrentNode.Value = dummy;
        }
        #endregion
        /// <summary>
        /// Removes both handlers and disposes the node and every detail row built from the last
        /// content change.
        /// </summary>
        public void Dispose()
        {
            RpContent.PropertyChanged -= RpContent_PropertyChanged;
            RpSelectedItem.PropertyChanged -= RpSelectedItem_PropertyChanged;
            if (RpItems.Value != null)
            {
                foreach (var item in RpItems.Value)
                {
                    item.Dispose();
                }
            }
            RpCurrentNode.Value?.Dispose();
        }

        /// <summary>
        /// Immutable title and formula-line pair bound by the calculation-basis list.
        /// </summary>
        public class DisplayFormulaViewModel : BindableBase
        {
            public DisplayFormulaViewModel(string name, IEnumerable<string> formulas)
            {
                Name = name;
                Formulas = formulas;
            }

            public string Name { get; }
            public IEnumerable<string> Formulas { get; }
        }
    }
}
