/*
 * Shows an element only when the bound item is an estimated unit price. It accepts the enum
 * itself, a price-table selection row (through its Value wrapper), a basic unit price header, or a
 * cross-search row whose Source is such a header. Every other value, null included, gives Hidden,
 * which keeps the element's layout space instead of collapsing it.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails;
using Privizo.Core.StackData;
using Privizo.Core.Elements;
using ActiproSoftware.Windows.Controls.Grids.Editors;
using System.Windows.Controls;
using Prism.Regions;
using Privizo.Function.Popup.UnknownList.ViewModel;
using Privizo.Types;

namespace Privizo.Common
{
	internal class EstimatedUnitPriceTypeToVisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if(value is UnitPriceType unitPriceType)
			{
				if(unitPriceType == UnitPriceType.EstimatedUnitPrice)
				{
					return Visibility.Visible;
				}
			}
			if(value is BasicUnitPricePriceTableSelectionEntity bupHeaderRow)
			{
				if(bupHeaderRow.UnitPriceType.Value == UnitPriceType.EstimatedUnitPrice)
				{
					return Visibility.Visible;
				}
			}
			if (value is BasicUnitPriceHeaderEntity basicUnitPriceHeaderEntity)
			{
				if (basicUnitPriceHeaderEntity.UnitPriceType == UnitPriceType.EstimatedUnitPrice)
				{
					return Visibility.Visible;
				}
			}
			// A cross-search row whose Source is some other type falls through to Hidden.
			if(value is CrossSearchRowViewModel crossSearchRowViewModel)
			{
				if(crossSearchRowViewModel.Source is BasicUnitPriceHeaderEntity basicUnitPriceHeader)
				{
					if(basicUnitPriceHeader.UnitPriceType == UnitPriceType.EstimatedUnitPrice)
					{
						return Visibility.Visible;
					}
				}
			}

			return Visibility.Hidden;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return null;
		}
	}
}
