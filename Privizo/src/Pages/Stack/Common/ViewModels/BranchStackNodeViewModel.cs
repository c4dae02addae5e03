/*
 * Keeps a branch row's editable survey unit price and quantity in two-way sync with its
 * BranchStackEntity, and builds its child rows lazily for each view type. Edits made in the view
 * are passed to NodeValueModifier along with the model's current value. Changes in the model are
 * copied back while the view-side handler is detached, so they are not sent back out as edits.
 * Child view models are built once into PhysicalChildren, and CreateChildren then recurses through
 * them. The classification modes follow a path of stack ids, one popped per level.
 */
using System;
using System.Collections.Generic;
using Prism.Commands;
using Reactive.Bindings.Extensions;
using System.Windows;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Types;
using Privizo.Pages.ReportStack.Common;
using Privizo.Pages.Stack.Common;
using System.Windows.Threading;
using Privizo.Views.Main.ViewModels;
using Reactive.Bindings;
using System.Linq;
using Privizo.Core.Elements;
using Privizo.Common.Utility;

namespace Privizo.Pages.Stack.Common.ViewModels
{
    public abstract class BranchStackNodeViewModel : StackNodeViewModel
    {
        public ReactivePropertySlim<string> RpTotalPrice { get; }

        protected BranchStackEntity BranchStack => Stack as BranchStackEntity ?? throw new Exception();
        /// <summary>
        /// DistinctUntilChanged means assigning an equal string raises no PropertyChanged, so an
        /// unchanged value never reaches NodeValueModifier.
        /// </summary>
        public ReactivePropertySlim<string> RpSurveyUnitPrice { get; } = new ReactivePropertySlim<string>(mode: ReactivePropertyMode.DistinctUntilChanged);
        public ReactivePropertySlim<string> RpSurveyQuantity { get; } = new ReactivePropertySlim<string>(mode: ReactivePropertyMode.DistinctUntilChanged);

        protected BranchStackNodeViewModel(IStackNode stackNode, bool isReport = false) : base(stackNode, isReport)
        {
            // The values are seeded before the handlers are attached below, so the initial copy
            // from the model does not count as an edit.
            RpSurveyUnitPrice.Value = BranchStack.SurveyUnitPrice.Value;
            RpSurveyQuantity.Value = BranchStack.SurveyQuantity.Value;

            RpSurveyUnitPrice.PropertyChanged += RpSurveyUnitPrice_PropertyChanged;
            RpSurveyQuantity.PropertyChanged += RpSurveyQuantity_PropertyChanged;

            // These model subscriptions hold this view model from the entity, and are removed in
            // Dispose.
            BranchStack.SurveyUnitPrice.PropertyChanged += ModelSurveyUnitPrice_PropertyChanged;
            BranchStack.SurveyQuantity.PropertyChanged += ModelSurveyQuantity_PropertyChanged;

            // AddTo ties this synchronized property to the base Disposable, so it is released with
            // the row.
            RpTotalPrice = BranchStack.TotalPrice.ToReactivePropertySlimAsSynchronized(x => x.Value, mode: ReactivePropertyMode.DistinctUntilChanged)
                .AddTo(Disposable);
        }

        private void RpSurveyUnitPrice_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The model's current value is passed as the old value and the text in the view as the
            // new value.
            NodeValueModifier.ModifySurveyUnitPrice(StackId, BranchStack.SurveyUnitPrice.Value, RpSurveyUnitPrice.Value, IsReport);
        }

        private void RpSurveyQuantity_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            NodeValueModifier.ModifySurveyQuantity(StackId, BranchStack.SurveyQuantity.Value, RpSurveyQuantity.Value, IsReport);
        }

        private void ModelSurveyUnitPrice_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The sender must be the entity's UnitPriceElement; any other sender throws
            // ArgumentException.
            var raw = sender as UnitPriceElement ?? throw new ArgumentException();
            // The view handler is detached around the assignment; without this, copying the model
            // value would call ModifySurveyUnitPrice again as if the user had typed it.
            RpSurveyUnitPrice.PropertyChanged -= RpSurveyUnitPrice_PropertyChanged;
            RpSurveyUnitPrice.Value = raw.Value;
            RpSurveyUnitPrice.PropertyChanged += RpSurveyUnitPrice_PropertyChanged;
        }

        private void ModelSurveyQuantity_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var raw = sender as QuantityElement ?? throw new ArgumentException();
            // The same detach and reattach as for unit price, so a model change is not echoed back
            // as a quantity edit.
            RpSurveyQuantity.PropertyChanged -= RpSurveyQuantity_PropertyChanged;
            RpSurveyQuantity.Value = raw.Value;
            RpSurveyQuantity.PropertyChanged += RpSurveyQuantity_PropertyChanged;
        }

        protected override void Dispose(bool disposing)
        {
            // The model events are detached only on explicit disposal; the base class then
            // releases the rest.
            if (disposing)
            {
                BranchStack.SurveyUnitPrice.PropertyChanged -= ModelSurveyUnitPrice_PropertyChanged;
                BranchStack.SurveyQuantity.PropertyChanged -= ModelSurveyQuantity_PropertyChanged;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Branch rows always allow lower navigation, and by default the lower icon follows that.
        /// </summary>
        protected override bool IsEnabledLower()
        {
            return true;
        }

        protected override bool IsVisibleLowerIcon()
        {
            return IsEnabledLower();
        }

        public override void CreateChildren(RowCreationInfo rowCreationInfo)
        {
            // TargetViewType values other than these three create no children.
            switch (rowCreationInfo.TargetViewType)
            {
                case TargetViewType.Home: CreateHomeChildren(rowCreationInfo); break;
                case TargetViewType.Hierarchical: CreateHierarchicalChildren(rowCreationInfo); break;
                case TargetViewType.Classification: CreateClassificationChildren(rowCreationInfo); break;
            }
        }

        private void CreateHomeChildren(RowCreationInfo rowCreationInfo)
        {
            // When this row's children are not visible, the row is marked as created without
            // building or refreshing anything.
            if (!rowCreationInfo.IsVisibleChildren(this))
            {
                IsCreatedHomeChildren = true;
                return;
            }
            CreatePhysicalChildren();
            if (!IsCreatedHomeChildren)
            {
                // The refresh is queued on the UI dispatcher and runs after this call returns, and
                // only on the first pass; later calls only recurse.
                Application.Current.Dispatcher.InvokeAsync(() => HomeChildren.Refresh(_ => true));
                IsCreatedHomeChildren = true;
            }
            // The loop runs over a copy, so it is not affected if the collection changes while the
            // children recurse.
            foreach (var x in PhysicalChildren.ToArray())
            {
                x.CreateChildren(rowCreationInfo);
            }
        }

        private void CreateHierarchicalChildren(RowCreationInfo rowCreationInfo)
        {
            if (!rowCreationInfo.IsVisibleChildren(this))
            {
                IsCreatedHierarchicalChildren = true;
                return;
            }
            CreatePhysicalChildren();
            if (!IsCreatedHierarchicalChildren)
            {
                Application.Current.Dispatcher.InvokeAsync(() => HierarchicalChildren.Refresh(_ => true));
                IsCreatedHierarchicalChildren = true;
            }
            foreach (var x in PhysicalChildren.ToArray())
            {
                x.CreateChildren(rowCreationInfo);
            }
        }

        private void CreateClassificationChildren(RowCreationInfo rowCreationInfo)
        {
            CreatePhysicalChildren();
            // The next path element picks the only child to descend into. Single throws if no
            // child, or more than one child, has that id. For example, with the path [A, B], this
            // row descends into child A, and A then pops B.
            if (rowCreationInfo.Pop() is StackIdElement target)
            {
                var child = PhysicalChildren.Single(x => x.StackId.Value == target.Value);
                child.CreateChildren(rowCreationInfo);
            }
        }

        public override void ReportCreateChildren(ReportRowCreationInfo rowCreationInfo)
        {
            switch (rowCreationInfo.TargetViewType)
            {
                case ReportStackTargetViewType.ReportHierarchical: ReportCreateHierarchicalChildren(rowCreationInfo); break;
                case ReportStackTargetViewType.ReportClassification: ReportCreateClassificationChildren(rowCreationInfo); break;
            }
        }

        private void ReportCreateHierarchicalChildren(ReportRowCreationInfo rowCreationInfo)
        {
            if (!rowCreationInfo.IsVisibleChildren(this))
            {
                IsCreatedHierarchicalChildren = true;
                return;
            }
            CreatePhysicalChildren();
            if (!IsCreatedHierarchicalChildren)
            {
                // Unlike the view paths, the report path refreshes at once instead of through the
                // dispatcher.
                HierarchicalChildren.Refresh(_ => true);
                IsCreatedHierarchicalChildren = true;
            }
            foreach (var x in PhysicalChildren.ToArray())
            {
                x.ReportCreateChildren(rowCreationInfo);
            }
        }

        private void ReportCreateClassificationChildren(ReportRowCreationInfo rowCreationInfo)
        {
            CreatePhysicalChildren();
            if (rowCreationInfo.Pop() is StackIdElement target)
            {
                var child = PhysicalChildren.Single(x => x.StackId.Value == target.Value);
                child.ReportCreateChildren(rowCreationInfo);
            }
        }

        private void CreatePhysicalChildren()
        {
            // Child view models are created once; later calls reuse PhysicalChildren.
            if (!IsCreatedChildren)
            {
                PhysicalChildren.AddRange(CreateChildStackViewModels());
                IsCreatedChildren = true;
            }
        }
    }
}
