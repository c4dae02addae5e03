/*
 * Screen model for a price-book row that copies the book's year, month, revision and price table
 * type from the stack when it is built. It then sets the price table label and picks an icon that
 * tells original entries from regular ones.
 */
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Elements;
using Privizo.Types;
using Reactive.Bindings;
using System.Reactive.Linq;
using Privizo.Core.Entities;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.Managers;

namespace Privizo.Pages.Stack.Common.ViewModels
{
    public class YardstickStackNodeViewModel
        : PriceTableStackNodeViewModel
    {
        public YardstickYearElement YardstickYear
        { get; }

        public YardstickMonthElement YardstickMonth
        { get; }

        public YardstickRevisionElement YardstickRevision
        { get; }

        public PriceTableType PriceTableType
        { get; }

        public YardstickStackNodeViewModel(IStackNode stackNode, bool isReport = false) : base(stackNode, isReport)
        {
            var yardstick = (IYardstickStack)stackNode.Stack;

            // New element objects are built from the stack's current values, and nothing in this
            // class updates them after construction.
            YardstickYear = new YardstickYearElement(yardstick.YardstickYear.Value);
            YardstickMonth = new YardstickMonthElement(yardstick.YardstickMonth.Value);
            YardstickRevision = new YardstickRevisionElement(yardstick.YardstickRevision.Value);
            PriceTableType = yardstick.PriceTableType.Value;
            // PriceTableType.Nothing leaves the label as it was set before; any other type shows
            // its display name.
            if (PriceTableType != PriceTableType.Nothing)
            {
                RpPriceTableTypeText.Value = PriceTableType.GetDisplayName();
            }
            // OriginalYardstick gets its own icon. Every other type that reaches this class,
            // including SpecialYardstick through its subclass, gets the Yardstick icon here.
            RpStackIconType.Value = yardstick.StackType.Value == StackType.OriginalYardstick ? StackIconType.OriginalYardstick : StackIconType.Yardstick;

        }
    }
}
