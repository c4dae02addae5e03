/*
 * Builds the panel state for the original basic unit price item. It wraps the selected stack node
 * in a basic unit price node view model, formats its update date once and creates the aggregation
 * category view model from the stack entity, which is disposed with this view model.
 */
using static Privizo.Core.CoreContext;
using Privizo.Core.Entities.Stack;
using Privizo.Function.PropertyPanel.Common.ViewModel;
using Privizo.Pages.Stack.Common.ViewModels;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using Reactive.Bindings;
using System;
using System.Collections.Generic;
using System.Reactive.Linq;

namespace Privizo.Function.PropertyPanel.Kisotanka.ViewModel
{
    internal class OriginalKisotankaPropertyViewModel : BaseCommonViewModel
    {
        public OriginalKisotankaPropertyViewModel() : base()
        {
            var stackNode = new BasicUnitPriceStackNodeViewModel(this.SelectedBaseStackNode, false);
            this.StackNodeVM = stackNode;

            // The date string is fixed at construction with 年, 月 and 日 after the year, month and
            // day; it does not follow later date changes.
            this.UpdateDate = stackNode.RpUpdateDate.Value.ToString("yyyy年MM月dd日");

            // Throws if the selected stack is not a BasicUnitPriceStackEntity.
            var stack = this.SelectedBaseStackNode.Stack as BasicUnitPriceStackEntity ?? throw new System.Exception();

            this.AggregateCategory = new BasicUnitPriceAggregateCategoryViewModel(stack);
        }

        /// <summary>
        /// 集計用区分
        /// </summary>
        public BasicUnitPriceAggregateCategoryViewModel AggregateCategory { get; }

        public string UpdateDate { get; }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                this.AggregateCategory.Dispose();
            }
        }
    }
}
