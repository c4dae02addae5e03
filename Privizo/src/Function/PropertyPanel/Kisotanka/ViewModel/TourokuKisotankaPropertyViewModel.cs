/*
 * Builds the panel state for the registered basic unit price item. It wraps the selected stack
 * node in a basic unit price node view model, formats the update date once and creates the
 * aggregation category view model from the stack entity. The category view model is disposed
 * together with this view model.
 */
using static Privizo.Core.CoreContext;
using Privizo.Core.Entities.Stack;
using Privizo.Function.PropertyPanel.Common.ViewModel;
using Privizo.Pages.Stack.Common.ViewModels;
using Reactive.Bindings;
using System.Reactive.Linq;

namespace Privizo.Function.PropertyPanel.Kisotanka.ViewModel
{
    internal class TourokuKisotankaPropertyViewModel : BaseCommonViewModel
    {
        public TourokuKisotankaPropertyViewModel() : base()
        {
            var stackNode = new BasicUnitPriceStackNodeViewModel(this.SelectedBaseStackNode, false);
            this.StackNodeVM = stackNode;

            // The date is formatted once at construction, with 年, 月 and 日 after the year, month
            // and day.
            this.UpdateDate = stackNode.RpUpdateDate.Value.ToString("yyyy年MM月dd日");

            // Throws if the selected stack is not a BasicUnitPriceStackEntity, so this panel never
            // receives another stack kind.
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
