/*
 * Holds one basic unit price category as get-only values set once by the constructor, and turns
 * them into a category key entity through ToBasicUnitPriceCategoryEntity.
 */
using System;

using Prism.Mvvm;
using Privizo.Types;
using Privizo.Core.Entities;

namespace Privizo.Function.KisoTankaSentaku.ViewModel
{
    /// <summary>
    /// Inherits BindableBase but never raises change notifications, because no property can change
    /// after construction.
    /// </summary>
    public class BasicUnitPriceCategoryListItemViewModel : BindableBase
    {
        public BasicUnitPriceHierarchyCategoryType HierarchyCategoryType { get; }

        public string BasicUnitPriceYear { get; }

        public string BasicUnitPriceMonth { get; }

        public short BasicUnitPriceRevision { get; }

        public string BasicUnitPriceCategoryCode { get; }

        public string BasicUnitPriceCategoryName { get; }

        public bool HasChild { get; }

        public BasicUnitPriceCategoryListItemViewModel(
            BasicUnitPriceHierarchyCategoryType categoryType,
            string basicUnitPriceYear,
            string basicUnitPriceMonth,
            short basicUnitPriceRevision,
            string basicUnitPriceCategoryCode,
            string basicUnitPriceCategoryName,
            bool hasChild)
        {
            HierarchyCategoryType = categoryType;
            // Each string argument throws ArgumentNullException on null, while empty strings are
            // accepted; categoryType, revision and hasChild are stored unchecked.
            BasicUnitPriceYear = basicUnitPriceYear ?? throw new ArgumentNullException();
            BasicUnitPriceMonth = basicUnitPriceMonth ?? throw new ArgumentNullException();
            BasicUnitPriceRevision = basicUnitPriceRevision;
            BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode ?? throw new ArgumentNullException();
            BasicUnitPriceCategoryName = basicUnitPriceCategoryName ?? throw new ArgumentNullException();
            HasChild = hasChild;
        }

        public BasicUnitPriceCategoryEntity ToBasicUnitPriceCategoryEntity()
        {
            // Only year, month, revision and code go into the entity, so the name, hierarchy type
            // and HasChild are left out of it.
            return new BasicUnitPriceCategoryEntity(BasicUnitPriceYear, BasicUnitPriceMonth, BasicUnitPriceRevision, BasicUnitPriceCategoryCode);
        }
    }
}
