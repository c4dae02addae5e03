/*
 * Describes one choice in the stack-type conversion list: the icon type converted from, the icon
 * type converted to, and a price table name to show. Only the constructors set these values.
 */
using Privizo.Types;

namespace Privizo.Function.Popup.Icon.Model {
    public sealed class ConvertStackTypeListItemModel {
        public StackIconType ConvertFormTypeStackNode { get; private set; }
        public StackIconType ConvertToTypeStackNode { get; private set; }
        public string PriceTableDisplayName { get; private set; }

        public ConvertStackTypeListItemModel(StackIconType convertFormTypeStackNode, StackIconType convertToTypeStackNode, string priceTableDisplayName) {
            this.ConvertFormTypeStackNode = convertFormTypeStackNode;
            this.ConvertToTypeStackNode = convertToTypeStackNode;
            this.PriceTableDisplayName = priceTableDisplayName;
        }

        /// <summary>
        /// Without a price table name, PriceTableDisplayName becomes string.Empty rather than null.
        /// </summary>
        public ConvertStackTypeListItemModel(StackIconType convertFormTypeStackNode, StackIconType convertToTypeStackNode) : this(convertFormTypeStackNode, convertToTypeStackNode, string.Empty) {
        }
    }
}
