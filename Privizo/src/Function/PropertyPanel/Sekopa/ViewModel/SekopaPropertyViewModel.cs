/*
 * View model for the construction package palette. The constructor wraps the selected base stack
 * node in a ConstructionPackageStackNodeViewModel and copies the update date, statement period,
 * standard year and conditions from it once, so later node changes are not reflected. It also
 * loads the price-table PDF source for the node. Rounding setting notifications are forwarded to
 * RoundSettingViewRefreshAction, which the owning view points at the rounding sub-view's Refresh.
 */
using Reactive.Bindings;
using Privizo.Core.Entities.PDFSource;
using Privizo.Function.Popup.PriceTableCondition.ViewModel;
using Privizo.Function.PropertyPanel.Common.ViewModel;
using Privizo.Function.PropertyPanel.Common.ViewModel.ConstructionPackages;
using Privizo.Pages.Stack.Common.ViewModels;
using System;

namespace Privizo.Function.PropertyPanel.Sekopa.ViewModel
{
	/// <summary>
	/// 施工データ情報タブのパレット情報
	/// </summary>
	internal class SekopaPropertyViewModel : BaseCommonViewModel
	{
		public string UpdateDate { get; set; }
		public string StatementYearMonth { get; }

		public LocationViewModel Location { get; set; }
		public ReactivePropertySlim<PriceTablePDFSourceEntity> RpPDFSource { get; } = new ReactivePropertySlim<PriceTablePDFSourceEntity>();
		public ReactiveCommand RcJyoukenButton { get; } = new ReactiveCommand();
		
		/// <summary>
		/// Both the condition button command and direct callers end up opening the condition
		/// setting dialog from the base class.
		/// </summary>
		public void ClickRcJyoukenButton()
		{
			OpenConditionSettingDialog();
		}

		public string KijyunNendo { get; set; }
		public GenJyoukenViewModel GenJyoukenViewModel { get; }
		public ReactivePropertySlim<string> RpConditionLinkErrorMessage { get; private set; } = new ReactivePropertySlim<string>(string.Empty);
		public ReactivePropertySlim<string> RpConditionSisetteiErrorMessage { get; private set; } = new ReactivePropertySlim<string>(string.Empty);

		public Action RoundSettingViewRefreshAction { get; set; } = () => { };

		public SekopaPropertyViewModel() : base()
		{
			// 施工パッケージを表示
			var location = new ConstructionPackageStackNodeViewModel(SelectedBaseStackNode, false);
			StackNodeVM = location;

			UpdateDate = location.UpdateDate.ToString("yyyy年MM月dd日");
			// The statement year and month are converted by the shared FormatConverter into the
			// Japanese calendar year display form.
			StatementYearMonth = Privizo.Common.Converter.FormatConverter.GetDisplayJapaneseCalendarYear(location.StatementYearMonth);

			Location = this.StackNodeVM.Location;
			RcJyoukenButton.Subscribe(ClickRcJyoukenButton);

			// フォームテキストを表示
			KijyunNendo = location.GetDisplayStandardYear();
			GenJyoukenViewModel = new GenJyoukenViewModel(location.Conditions);
			RoundSettingNotifier.Received += RoundSettingNotifier_Received;

			// The PDF source is read once at construction; later changes to the node's PDF source
			// are not picked up here.
			RpPDFSource.Value = PriceTableConditionPopupViewModel.GetPriceTablePDFSource(location);
		}

		private void RoundSettingNotifier_Received(object sender, EventArgs e)
		{
			RoundSettingViewRefreshAction?.Invoke();
		}

		/// <summary>
		/// Detaches from RoundSettingNotifier and drops the view callback only on explicit
		/// disposal, so no refresh reaches a released rounding sub-view.
		/// </summary>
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
