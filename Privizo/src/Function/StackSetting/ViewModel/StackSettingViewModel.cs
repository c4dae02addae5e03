/*
 * Hosts the settings dialog, initializing each page the first time it is selected. Save works only
 * on pages that were opened and report a change, and it validates all of them before saving any. A
 * failing check saves nothing and brings that page forward. Pages then save in list order; an
 * exception is logged and shown, and it stops the loop with earlier pages left saved. The window
 * closes only when every page succeeds.
 */
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Function.StackSetting.ViewModel
{
	public class StackSettingViewModel : BindableBase
	{
		public InteractionRequest<MessageBoxConfirmation> ShowMessageRequest { get; } = new InteractionRequest<MessageBoxConfirmation>();
		public InteractionRequest<Notification> CloseWindowRequest { get; } = new InteractionRequest<Notification>();

		public ReactiveCommand RcSave { get; } = new ReactiveCommand();
		public ReactiveCommand RcClose { get; } = new ReactiveCommand();
		/// <summary>
		/// List order sets the order in which pages are validated and saved.
		/// </summary>
		public IList<AbstractSettingViewModel> Settings { get; } = new List<AbstractSettingViewModel>()
		{
			new ConstructionInformationSettingViewModel(),
			new PDFExcelImportInformationViewModel(),
			new StackLevelSettingViewModel(),
			new SpecialBasicUnitPriceAggregateCategorySettingViewModel(),
			new OriginalBasicUnitPriceAggregateCategorySettingViewModel(),
			new OriginalUnitSettingViewModel(),
			new RecentStackHistorySettingViewModel(),
			new SiteClosingCorrectionSettingViewModel(),
			new SetClassificationToSummarySettingViewModel(),
			new StackDefaultQuantitySettingViewModel(),
			new UndoRedoSettingViewModel(),
		};
		public ReactiveProperty<AbstractSettingViewModel> RpSelectedSetting { get; } = new ReactiveProperty<AbstractSettingViewModel>();

		[Obsolete("デザイン用")]
		public StackSettingViewModel()
		{
		}

		/// <summary>
		/// Wires the commands and opens the first page.
		/// </summary>
		public StackSettingViewModel(NLog.ILogger logger)
		{
			Logger = logger;
			RcSave.Subscribe(Save);
			RcClose.Subscribe(Close);
			RpSelectedSetting.Subscribe(OnSelectedSettingChanged);
			RpSelectedSetting.Value = Settings.First();
		}

		public NLog.ILogger Logger { get; }

		private void OnSelectedSettingChanged(AbstractSettingViewModel setting)
		{
			// Pages never opened stay uninitialized, and Save skips them because their values were
			// never loaded.
			if (setting != null && !setting.IsInitialized)
			{
				setting.Initialize();
			}
		}

		private void Save()
		{
			var updateTargetSettings = Settings
				.Where(x => x.IsInitialized && x.IsUpdateTarget())
				.ToList();
			foreach (var setting in updateTargetSettings)
			{
				if (!setting.Validate())
				{
					RpSelectedSetting.Value = setting;
					return;
				}
			}
			foreach (var setting in updateTargetSettings)
			{
				try
				{
					setting.Save();
				}
				catch (Exception e)
				{
					var message = $"{setting.Title}の保存処理でエラーが発生しました。";
					Logger.Error(e, message);
					ShowMessageRequest.Raise(new MessageBoxConfirmation() { Content = message, Title = "エラー" });
					return;
				}
			}
			Close();
		}

		/// <summary>
		/// 積上設定ウィンドウを閉じる
		/// </summary>
		/// <remarks>保存したかどうか判定はしない</remarks>
		private void Close()
		{
			// Raising with a null notification only asks the view to close; nothing is checked or
			// saved here.
			CloseWindowRequest.Raise(null);
		}
	}
}
