/*
 * The stack manager's input tables: item groups already entered, keyed by unit-price code (each
 * with the keys of its detail rows and its category), and the detail row sets keyed by detail key.
 * Nothing fills them yet, so they start empty and unit-price records are read from the database.
 */
using System.Collections.Generic;
using System.Linq;
using Privizo.Core.Entities;


namespace Privizo.Core.StackData
{
    public class InputItemGroup
    {
        public class Table
        {
            public IDictionary<string, Item> ItemGroups { get; } = new Dictionary<string, Item>();
        }

        public class Item
        {
            public IEnumerable<string> Keys { get; }
            public BasicUnitPriceCategoryEntity Entity { get; }

            public Item(IEnumerable<string> keys, BasicUnitPriceCategoryEntity entity)
            {
                Keys = keys;
                Entity = entity;
            }
        }

        public Table Entity { get; }

        private InputItemGroup(Table entity) => Entity = entity;

        public static InputItemGroup Get(Table table) => new InputItemGroup(table);
    }

    public class InputItemDetailGroup
    {
        public BasicUnitPriceDBEntitySet Entity { get; }

        private InputItemDetailGroup(BasicUnitPriceDBEntitySet entity) => Entity = entity;

        /// <summary>
        /// The detail row set of the first of the keys that the table holds; null when it holds none.
        /// </summary>
        public static InputItemDetailGroup GetInputItemDetailsByKeys(IDictionary<string, BasicUnitPriceDBEntitySet> table, IEnumerable<string> keys)
            => new InputItemDetailGroup(keys.Where(table.ContainsKey).Select(key => table[key]).FirstOrDefault());
    }
}
