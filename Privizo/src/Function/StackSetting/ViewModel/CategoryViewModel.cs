/*
 * One basic-unit-price aggregate category row of the settings pages: its code (given when the row
 * is added), name and basic-unit-price type. Validate gives the message to show, or null.
 */
using Reactive.Bindings;
using Privizo.Core.Entities.Master.BasicUnitPriceAggregates;
using Privizo.Types;

namespace Privizo.Function.StackSetting.ViewModel
{
	public class CategoryViewModel
	{
		public string AggregateCategoryCode { get; set; }

		public ReactiveProperty<string> RpName { get; } = new ReactiveProperty<string>();

		public ReactiveProperty<BasicUnitPriceType> RpBasicUnitPriceType { get; } = new ReactiveProperty<BasicUnitPriceType>();

		public CategoryViewModel()
		{
		}

		public CategoryViewModel(BasicUnitPriceAggregateItemEntity category)
		{
			AggregateCategoryCode = category.BasicUnitPriceAggregateCategoryCode;
			RpName.Value = category.BasicUnitPriceAggregateCategoryName;
			RpBasicUnitPriceType.Value = category.BasicUnitPriceType;
		}

		public string Validate()
		{
			return string.IsNullOrWhiteSpace(RpName.Value) ? "分類名称を入力してください。" : null;
		}

		public CategoryViewModel Clone()
		{
			var clone = new CategoryViewModel { AggregateCategoryCode = AggregateCategoryCode };
			clone.RpName.Value = RpName.Value;
			clone.RpBasicUnitPriceType.Value = RpBasicUnitPriceType.Value;
			return clone;
		}
	}
}
