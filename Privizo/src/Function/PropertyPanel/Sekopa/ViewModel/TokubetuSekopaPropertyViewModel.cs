/*
 * View model for the special construction set palette. It wraps the selected base stack node in a
 * SpecialConstructionPackageStackNodeViewModel as StackNodeVM, and its only other job is to relay
 * rounding setting notifications to RoundSettingViewRefreshAction. The owning view replaces the
 * no-op default action. Dispose detaches the handler and drops the action.
 */
using Privizo.Function.PropertyPanel.Common.ViewModel;
using Privizo.Function.PropertyPanel.Common.ViewModel.ConstructionPackages;
using Privizo.Pages.Stack.Common.ViewModels;
using System;

namespace Privizo.Function.PropertyPanel.Sekopa.ViewModel
{
	/// <summary>
	/// 施工データ情報タブの回路情報の単価積算UIの特殊施工セット パレット情報
	/// </summary>
	class TokubetuSekopaPropertyViewModel : BaseCommonViewModel
	{
		public Action RoundSettingViewRefreshAction { get; set; } = () => { };

		public TokubetuSekopaPropertyViewModel() : base()
		{
			// 施工パッケージを表示
			var location = new SpecialConstructionPackageStackNodeViewModel(SelectedBaseStackNode, false);
			StackNodeVM = location;

			RoundSettingNotifier.Received += RoundSettingNotifier_Received;
		}

		private void RoundSettingNotifier_Received(object sender, EventArgs e)
		{
			RoundSettingViewRefreshAction?.Invoke();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				RoundSettingNotifier.Received -= RoundSettingNotifier_Received;
				RoundSettingViewRefreshAction = null;
			}
			base.Dispose(disposing);
		}
	}
}
