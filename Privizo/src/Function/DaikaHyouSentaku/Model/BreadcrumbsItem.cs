/*
 * Wraps one of three category list item view models as a breadcrumb entry with an id and a display
 * name. Only the item property that matches the constructor used is set and the other two stay
 * null, so readers must check which one is present.
 */
using System;
using Privizo.Function.DaikaHyouSentaku.ViewModel;

namespace Privizo.Function.DaikaHyouSentaku.Model
{
    public class BreadcrumbsItem
    {
        public BreadcrumbsItem(int id, PriceTableOrdererCategoryListItemViewModel value)
        {
            this.Id = id;
            // A null item throws ArgumentException before Name is read from it.
            this.OrdererCategoryListItem = value ?? throw new ArgumentException();
            this.Name = value.PriceTableOrdererCategoryName;
        }

        public BreadcrumbsItem(int id, PriceTableStandardCategoryListItemViewModel value)
        {
            this.Id = id;
            this.StandardCategoryItem = value ?? throw new ArgumentException();
            this.Name = value.PriceTableStandardCategoryName;
        }

        public BreadcrumbsItem(int id, PriceTableHierarchyCategoryListItemViewModel value)
        {
            this.Id = id;
            this.HierarchyCategoryItem = value ?? throw new ArgumentException();
            this.Name = value.CategoryName;
        }

        public int Id { get; }
        public PriceTableOrdererCategoryListItemViewModel OrdererCategoryListItem { get; }
        public PriceTableStandardCategoryListItemViewModel StandardCategoryItem { get; }
        public PriceTableHierarchyCategoryListItemViewModel HierarchyCategoryItem { get; }
        public string Name { get; }
    }
}
