/*
 * A revision entry for the settings dialog's list, adding an IsSettingItem flag to the base
 * revision item, which takes the revision as a short.
 */
using Privizo.Types;
using Privizo.Function.Common.ViewModel;

namespace Privizo.Function.UnitPriceKindSetting.ViewModel
{
	/// <summary>
	/// 単価年月等設定画面(補正年版数)リスト項目ビューモデル
	/// </summary>
	public class UnitPriceKindSettingRevisionsListItemViewModel : RevisionsListItemViewModel
	{
		/// <summary>
		/// 設定値かのフラグ
		/// </summary>
		public bool IsSettingItem { get; private set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="revision">RevisionsListItemViewModelのメンバー</param>
		/// <param name="isSettingItem">設定値かのフラグ</param>
		public UnitPriceKindSettingRevisionsListItemViewModel(short revision, bool isSettingItem)
			: base(revision)
		{
			// Set only here, and the private setter keeps it unchanged from outside the class.
			this.IsSettingItem = isSettingItem;
		}
	}
}
