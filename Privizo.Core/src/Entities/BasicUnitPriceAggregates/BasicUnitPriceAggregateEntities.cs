/*
 * Unit prices the user entered per group of equal basic unit prices (基礎単価集計): rows whose
 * code, type, aggregate category, display code, names, unit and master unit price are equal form
 * one group, and an entered price applies to all of them.
 */
using Privizo.Core.Interfaces.Stack;
using Privizo.Types;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Privizo.Core.Entities.BasicUnitPriceAggregates
{
    public class ItemGroupKey
    {
        public string BasicUnitPriceCode { get; }
        public UnitPriceType UnitPriceType { get; }
        public string AggregateCategoryCode { get; }
        public string DisplayCode { get; }
        public bool HasNotationCode { get; }
        public string Name { get; }
        public string StandardName { get; }
        public string Unit { get; }
        public decimal UnitPrice { get; }

        [Newtonsoft.Json.JsonConstructor]
        public ItemGroupKey(string basicUnitPriceCode, UnitPriceType unitPriceType, string aggregateCategoryCode, string displayCode, bool hasNotationCode,
            string name, string standardName, string unit, decimal unitPrice)
        {
            BasicUnitPriceCode = basicUnitPriceCode ?? string.Empty;
            UnitPriceType = unitPriceType;
            AggregateCategoryCode = aggregateCategoryCode ?? string.Empty;
            DisplayCode = displayCode ?? string.Empty;
            HasNotationCode = hasNotationCode;
            Name = name ?? string.Empty;
            StandardName = standardName ?? string.Empty;
            Unit = unit ?? string.Empty;
            UnitPrice = unitPrice;
        }

        /// <summary>The key of a row; its master unit price is the base unit price before input.</summary>
        public ItemGroupKey(IBasicUnitPriceCore stack)
            : this(stack.BasicUnitPriceCode.Value, stack.UnitPriceType.Value, stack.AggregateCategoryCode.Value, stack.DisplayCode.Value,
                  !string.IsNullOrEmpty(stack.NotationCode.Value), stack.Name.Value, stack.StandardName.Value, stack.Unit.Value, stack.SourceBaseUnitPrice.ToDecimal())
        {
        }

        public string KeyString => string.Join("\t", BasicUnitPriceCode, (int)UnitPriceType, AggregateCategoryCode, DisplayCode, HasNotationCode, Name, StandardName, Unit, UnitPrice);

        public bool IsEqualKey(IBasicUnitPriceCore stack) => KeyString == new ItemGroupKey(stack).KeyString;
    }

    public class ItemGroupKeyEqualityComparer : IEqualityComparer<ItemGroupKey>
    {
        public bool Equals(ItemGroupKey x, ItemGroupKey y) => ReferenceEquals(x, y) || (x != null && y != null && x.KeyString == y.KeyString);
        public int GetHashCode(ItemGroupKey obj) => obj.KeyString.GetHashCode();
    }

    /// <summary>Keys are equal for the correction value screen when all but the master unit price are.</summary>
    public class ItemGroupKeyCorrectionValueEqualityComparer : IEqualityComparer<ItemGroupKey>
    {
        public bool Equals(ItemGroupKey x, ItemGroupKey y) => ReferenceEquals(x, y) || (x != null && y != null && x.BasicUnitPriceCode == y.BasicUnitPriceCode
            && x.UnitPriceType == y.UnitPriceType && x.AggregateCategoryCode == y.AggregateCategoryCode && x.DisplayCode == y.DisplayCode && x.HasNotationCode == y.HasNotationCode
            && x.Name == y.Name && x.StandardName == y.StandardName && x.Unit == y.Unit);
        public int GetHashCode(ItemGroupKey obj) => (obj.BasicUnitPriceCode, obj.Name, obj.Unit).GetHashCode();
    }

    /// <summary>A unit price entered for a group.</summary>
    public class InputItem
    {
        public ItemGroupKey Key { get; }
        public decimal InputTanka { get; }

        [Newtonsoft.Json.JsonConstructor]
        public InputItem(ItemGroupKey key, decimal inputTanka)
        {
            Key = key;
            InputTanka = inputTanka;
        }
    }

    /// <summary>The entered unit prices of an estimate, by group key.</summary>
    public class BasicUnitPriceAggregateEntity
    {
        public ObservableDictionary<string, InputItem> ObInputItems { get; set; } = new ObservableDictionary<string, InputItem>();
    }

    /// <summary>A dictionary that tells its watchers when entries are added, removed or cleared.</summary>
    public class ObservableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, INotifyCollectionChanged
    {
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public new void Add(TKey key, TValue value)
        {
            base.Add(key, value);
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new KeyValuePair<TKey, TValue>(key, value)));
        }

        public new bool Remove(TKey key)
        {
            if (!TryGetValue(key, out var value) || !base.Remove(key))
            {
                return false;
            }
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, new KeyValuePair<TKey, TValue>(key, value)));
            return true;
        }

        public new void Clear()
        {
            base.Clear();
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
