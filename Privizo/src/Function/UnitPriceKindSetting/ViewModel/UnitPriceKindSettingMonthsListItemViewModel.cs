/*
 * A month entry for the settings dialog's list, adding an IsSettingItem flag to the base month
 * item.
 */
using Privizo.Types;
using Privizo.Function.Common.ViewModel;

namespace Privizo.Function.UnitPriceKindSetting.ViewModel
{
	/// <summary>
	/// 単価年月等設定画面(月)リスト項目ビューモデル
	/// </summary>
	public class UnitPriceKindSettingMonthsListItemViewModel: MonthsListItemViewModel
	{
		/// <summary>
		/// 設定値かのフラグ
		/// </summary>
		public bool IsSettingItem { get; private set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="month">MonthsListItemViewModelのメンバー</param>
		/// <param name="isSettingItem">設定値かのフラグ</param>
		public UnitPriceKindSettingMonthsListItemViewModel(string month, bool isSettingItem)
			: base(month)
		{
			// Fixed after construction. The base class receives the month as a string.
			this.IsSettingItem = isSettingItem;
		}
	}
}
