/*
 * View model for the construction package palette on the stack information tab. It wraps the
 * selected base stack node in a ConstructionPackageStackNodeViewModel and exposes its formatted
 * update date and location for binding. KijyunNendo stays empty and the condition view model
 * starts with no conditions. The condition button opens the condition setting dialog, and rounding
 * notifications are forwarded to RoundSettingViewRefreshAction until Dispose unsubscribes.
 */
using Reactive.Bindings;
using Privizo.Function.Popup.PriceTableCondition.ViewModel;
using Privizo.Function.PropertyPanel.Common.ViewModel;
using Privizo.Function.PropertyPanel.Common.ViewModel.ConstructionPackageDetails;
using Privizo.Function.PropertyPanel.Common.ViewModel.ConstructionPackages;
using Privizo.Pages.Stack.Common.ViewModels;
using System;
using System.Linq;

namespace Privizo.Function.PropertyPanel.Sekopa.ViewModel
{
	/// <summary>
	/// スタック情報タブのパレット情報の施工パッケージ
	/// </summary>
	class OriginalSekopaPropertyViewModel : BaseCommonViewModel
	{
		// Xaml Binding Data

		public string UpdateDate { get; set; }
		public LocationViewModel Location { get; set; }
		public ReactiveCommand RcJyoukenButton { get; } = new ReactiveCommand();
		public string KijyunNendo { get; } = string.Empty;
		public GenJyoukenViewModel GenJyoukenViewModel { get; } = new GenJyoukenViewModel(Enumerable.Empty<Core.Entities.ConditionEntity>());
		public ReactivePropertySlim<string> RpConditionLinkErrorMessage { get; } = new ReactivePropertySlim<string>(string.Empty);
		public Action RoundSettingViewRefreshAction { get; set; } = () => { };

		public OriginalSekopaPropertyViewModel()
		{
			var location = new ConstructionPackageStackNodeViewModel(SelectedBaseStackNode, false);
			StackNodeVM = location;

			// Paired with the unsubscribe in Dispose(bool); the handler only forwards to
			// RoundSettingViewRefreshAction.
			RoundSettingNotifier.Received += RoundSettingNotifier_Received;
			RcJyoukenButton.Subscribe(() => OpenConditionSettingDialog());

			// Zero-padded month and day with Japanese year, month and day markers, formatted once
			// at construction.
			UpdateDate = location.UpdateDate.ToString("yyyy年MM月dd日");
			this.Location = StackNodeVM.Location;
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
