/*
 * An orderer entry for the settings dialog's list: the base orderer item, which also carries a
 * default stack view type and fix level, plus an IsSettingItem flag.
 */
using Privizo.Types;
using Privizo.Function.Common.ViewModel;

namespace Privizo.Function.UnitPriceKindSetting.ViewModel
{
	/// <summary>
	/// 単価年月等設定画面(発注者)リスト項目ビューモデル
	/// </summary>
	public class UnitPriceKindSettingOrdererListItemViewModel : OrdererListItemViewModel
	{
		/// <summary>
		/// 設定値かのフラグ
		/// </summary>
		public bool IsSettingItem { get; private set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="key">OrdererListItemViewModelのメンバー</param>
		/// <param name="value">OrdererListItemViewModelのメンバー</param>
		/// <param name="defaultStackViewType">OrdererListItemViewModelのメンバー</param>
		/// <param name="defaultStackFixLevel">OrdererListItemViewModelのメンバー</param>
		/// <param name="isSettingItem">設定値かのフラグ</param>
		public UnitPriceKindSettingOrdererListItemViewModel(string key, string value, StackViewType defaultStackViewType, int defaultStackFixLevel, bool isSettingItem)
			: base(key, value, defaultStackViewType, defaultStackFixLevel)
		{
			// When an orderer is the selection on OK, WindowClose passes its DefaultStackViewType
			// and DefaultStackFixLevel to ChangeUnitPriceKind along with its key and value.
			this.IsSettingItem = isSettingItem;
		}
	}
}
