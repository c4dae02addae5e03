/*
 * Builds the panel state for the special basic unit price item. It wraps the selected stack node
 * in a special basic unit price node view model and creates the aggregation category view model
 * from the special stack entity. It offers no update date and disposes the category view model
 * along with itself.
 */
using static Privizo.Core.CoreContext;
using Privizo.Core.Entities.Stack;
using Privizo.Function.PropertyPanel.Common.ViewModel;
using Privizo.Pages.Stack.Common.ViewModels;
using Reactive.Bindings;

namespace Privizo.Function.PropertyPanel.Kisotanka.ViewModel
{
    internal class TokubetuKisotankaPropertyViewModel : BaseCommonViewModel
    {
        public TokubetuKisotankaPropertyViewModel() : base()
        {
            // Uses the special node view model, which supplies the add-to-database and return
            // checks the view calls when its menu opens.
            this.StackNodeVM = new SpecialBasicUnitPriceStackNodeViewModel(this.SelectedBaseStackNode, false);

            this.AggregateCategory = new BasicUnitPriceAggregateCategoryViewModel(this.SelectedBaseStackNode.Stack as SpecialBasicUnitPriceStackEntity);
        }

        /// <summary>
        /// 集計用区分
        /// </summary>
        public BasicUnitPriceAggregateCategoryViewModel AggregateCategory { get; }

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
