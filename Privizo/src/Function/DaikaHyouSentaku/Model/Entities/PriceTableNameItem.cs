/*
 * Holds two name strings as a record, so they are compared by value rather than by reference.
 */
namespace Privizo.Function.DaikaHyouSentaku.Model.Entities
{
    public record PriceTableNameItem
    {
        public string Name { get; }
        public string StandardName { get; }

        public PriceTableNameItem(string name, string standardName)
        {
            // A null argument and an empty one produce equal items.
            Name = name ?? string.Empty;
            StandardName = standardName ?? string.Empty;
        }
    }
}
