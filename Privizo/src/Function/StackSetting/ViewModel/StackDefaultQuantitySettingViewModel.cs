/*
 * Keeps the two default quantities for new stacks in the application's user settings. Initialize
 * reads them, and any exact difference from the stored values counts as a change. Save writes both
 * values, persists the settings and refreshes the App.SettingsData copy.
 */
using Reactive.Bindings;
using System;

namespace Privizo.Function.StackSetting.ViewModel
{
	public class StackDefaultQuantitySettingViewModel : AbstractSettingViewModel
	{
		public override string Title => "積上デフォルト数量";

		public ReactivePropertySlim<double> RpBasicUnitPriceQuantity { get; } = new ReactivePropertySlim<double>();
		public ReactivePropertySlim<double> RpPriceTableQuantity { get; } = new ReactivePropertySlim<double>();



		protected override void InitializeInternal()
		{
			RpBasicUnitPriceQuantity.Value = Properties.Settings.Default.StackDefaultBasicUnitPriceQuantitySetting;
			RpPriceTableQuantity.Value = Properties.Settings.Default.StackDefaultPriceTableQuantitySetting;
		}

		public override bool Validate()
		{
			return true;
		}

		public override bool IsUpdateTarget()
		{
			bool result = false;

			// Equals on doubles compares exactly, so any edit that alters a stored value, however
			// small, counts as a change.
			if (!RpBasicUnitPriceQuantity.Value.Equals(Properties.Settings.Default.StackDefaultBasicUnitPriceQuantitySetting)
				|| !RpPriceTableQuantity.Value.Equals(Properties.Settings.Default.StackDefaultPriceTableQuantitySetting))
			{
				result = true;
			}

			return result;
		}

		public override void Save()
		{
			Properties.Settings.Default.StackDefaultBasicUnitPriceQuantitySetting = RpBasicUnitPriceQuantity.Value;
			Properties.Settings.Default.StackDefaultPriceTableQuantitySetting = RpPriceTableQuantity.Value;
			Properties.Settings.Default.Save();

			// The dictionary is cleared and refilled from every setting, not just these two, so it
			// matches the saved settings in full.
			App.SettingsData.Clear();
			foreach (System.Configuration.SettingsPropertyValue currentProperty in Properties.Settings.Default.PropertyValues)
			{
				App.SettingsData.Add(currentProperty.Name, currentProperty.PropertyValue);
			}
		}
	}
}
