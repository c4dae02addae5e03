/*
 * A list item for the settings dialog: the base item's key and value plus an IsSettingItem flag
 * supplied by the caller.
 */
using Privizo.Types;
using Privizo.Function.Common.ViewModel;

namespace Privizo.Function.UnitPriceKindSetting.ViewModel
{
	/// <summary>
	/// 単価年月等設定画面リスト項目ビューモデル
	/// </summary>
	public class UnitPriceKindSettingListItemViewModel: ListItemViewModel
	{
		/// <summary>
		/// 設定値かのフラグ
		/// </summary>
		public bool IsSettingItem { get; private set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="key">ListItemViewModelのメンバー</param>
		/// <param name="value">ListItemViewModelのメンバー</param>
		/// <param name="isSettingItem">設定値かのフラグ</param>
		public UnitPriceKindSettingListItemViewModel(string key, string value, bool isSettingItem)
			: base(key, value)
		{
			// The private setter means that, for other classes, the flag is fixed once the
			// constructor has run.
			this.IsSettingItem = isSettingItem;
		}
	}
}
