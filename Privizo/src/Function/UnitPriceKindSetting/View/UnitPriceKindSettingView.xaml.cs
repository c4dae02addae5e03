/*
 * Hosts the unit-price settings dialog and carries out its result. The XAML creates the view model
 * as the DataContext, and the view model is given WindowClose as its Close callback, so a close
 * through the view model runs WindowClose. On OK with a changed selection, WindowClose clears tool
 * windows and report tabs, returns the display to the root stack, passes the new settings to the
 * construction manager, recalculates stacks and expenses, and re-initialises undo/redo. The
 * window's placement is saved on closing and restored once its source is initialised.
 */
using System;
using System.Windows;

using Privizo.Common;
using Privizo.Types;
using static Privizo.Core.CoreContext;
using Privizo.Core.UndoRedo;
using Privizo.Core.Entities;
using Privizo.Core.Elements;

using Privizo.Model.Utilities;
using Privizo.Function.UnitPriceKindSetting.Model;
using Privizo.Function.UnitPriceKindSetting.ViewModel;

namespace Privizo.Function.UnitPriceKindSetting.View
{
	/// <summary>
	/// UnitPriceKindSettingView.xaml の相互作用ロジック
	/// </summary>
	public partial class UnitPriceKindSettingView : Window, IDisposable
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public UnitPriceKindSettingView()
		{
			//---------
			//初期化
			//---------
			// コンポーネントの初期化
			InitializeComponent();

			// This must come after InitializeComponent, because the XAML creates the DataContext
			// there; before that, VM would throw InvalidCastException.
			this.VM.Close = WindowClose;
		}

		#region プロパティおよびメソッド
		/// <summary>
		/// ViewModel
		/// </summary>
		private UnitPriceKindSettingViewModel VM => (this.DataContext as UnitPriceKindSettingViewModel) ?? throw new InvalidCastException();
		/// <summary>
		/// ウィンドウクローズ時のイベント
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			base.OnClosing(e);
			// If a handler cancelled closing, the window stays open and its placement is not
			// saved.
			if (e.Cancel) { return; }

			var settings = new Privizo.Common.Windows.WindowSettings();
			settings.Save(this);

			//ウィンドウ状態を保存
			Privizo.Properties.Settings.Default.HasuuSetteiViewSetting = settings;
			// Writes the captured placement to the user settings under HasuuSetteiViewSetting,
			// which OnSourceInitialized reads back.
			Privizo.Properties.Settings.Default.Save();
		}

		/// <summary>
		/// ソース設定時のイベント
		/// </summary>
		protected override void OnSourceInitialized(EventArgs e)
		{
			// Restoring here applies the saved placement before the window is shown. On first use
			// the setting is null, so the default placement stays.
			base.OnSourceInitialized(e);

			//ウィンドウ復元
			Privizo.Properties.Settings.Default.HasuuSetteiViewSetting?.Load(this);
		}

		/// <summary>
		/// ウィンドウ終了処理
		/// </summary>
		/// <param name="dialogResult">DialogResult</param>
		void WindowClose(bool dialogResult)
		{
			// Called only when dialogResult is true, because the && below stops on false. It
			// returns true as soon as any of the seven values differs between the construction and
			// the view model, for example the same district and year but a different revision.
			// Every selected item must be set, since each one's Key, Year, Month or Revision is
			// read.
			bool IsChangedUnitPriceKindSetting()
			{
				if (App.RpConstructionManager.Value.Construction.BusinessClassificationType.Value != this.VM.RpBusinessClassificationType.Value
				|| App.RpConstructionManager.Value.Construction.LicenseDistrictCode.Value != this.VM.RpSelectedLicenseDistrict.Value.Key
				|| App.RpConstructionManager.Value.Construction.OrdererCode.Value != this.VM.RpSelectedOrderer.Value.Key
				|| App.RpConstructionManager.Value.Construction.UnitPriceDistrictCode.Value != this.VM.RpSelectedUnitPriceDistrict.Value.Key
				|| App.RpConstructionManager.Value.Construction.UnitPriceYear.UnitPriceKindYear.Value != this.VM.RpSelectedUnitPriceYear.Value.Year
				|| App.RpConstructionManager.Value.Construction.UnitPriceYear.UnitPriceKindMonth.Value != this.VM.RpSelectedUnitPriceMonth.Value.Month
				|| App.RpConstructionManager.Value.Construction.UnitPriceYear.UnitPriceKindRevision.Value != this.VM.RpSelectedUnitPriceRevision.Value.Revision)
				{
					return true;
				}

				return false;
			}

			// 「OK」の場合、単価年月等が変わっていれば（選択した状態にも）、単価年月等を更新する
			if (dialogResult && IsChangedUnitPriceKindSetting())
			{//「OK」 && 単価年月等が変わっている
				//Undo/Redo追加の設定を一時的に消す
				UndoRedo.IsNotAddUndoMode = true;

				// ツールウインドウを消す
				App.PrivizoMainWindow.ClearToolWindows();

				// 報告書タブ
				ReportDocumentManager.ClearReportTab();

				// 報告書(単価集約)タブ
				ReportBasicUnitPriceAggregateDocumentManager.ClearReportBasicUnitPriceAggregateTab();

				// 初期状態に戻す（全体積算内訳を表示）
				App.RpConstructionManager.Value.Construction.RpDisplayStackId.Value = App.RpConstructionManager.Value.Construction.StackNodes.RootStackId;
				// Display and selection are both set to the root stack, and these are the ids
				// passed to UndoRedoInitialize at the end.
				App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value = App.RpConstructionManager.Value.Construction.StackNodes.RootStackId;
				App.RpConstructionManager.Value.StackManager.RefreshStackNodeViewModels();

				// The new settings are built from the selected items, and the selected orderer
				// also supplies the default stack view type and fix level. The two trailing
				// arguments are positional: whether a unit-price database exists for the chosen
				// district, year, month and revision, and whether UnitPriceKindUtility judges that
				// an update is needed for all seven values.
				App.RpConstructionManager.Value.ChangeUnitPriceKind(
					businessClassificationTypeElement: new BusinessClassificationTypeElement(this.VM.RpBusinessClassificationType.Value),
					licenseDistrictCodeElement: new LicenseDistrictCodeElement(this.VM.RpSelectedLicenseDistrict.Value.Key, this.VM.RpSelectedLicenseDistrict.Value.Value),
					ordererCodeElement: new OrdererCodeElement(this.VM.RpSelectedOrderer.Value.Key, this.VM.RpSelectedOrderer.Value.Value),
					unitPriceDistrictCodeElement: new UnitPriceDistrictCodeElement(this.VM.RpSelectedUnitPriceDistrict.Value.Key, this.VM.RpSelectedUnitPriceDistrict.Value.Value),
					unitPriceYearEntity: new UnitPriceYearEntity(new UnitPriceYearElement(this.VM.RpSelectedUnitPriceYear.Value.Year), new UnitPriceMonthElement(this.VM.RpSelectedUnitPriceMonth.Value.Month), new UnitPriceRevisionElement(this.VM.RpSelectedUnitPriceRevision.Value.Revision)),
					defaultStackViewType: this.VM.RpSelectedOrderer.Value.DefaultStackViewType,
					defaultStackFixLevel: this.VM.RpSelectedOrderer.Value.DefaultStackFixLevel,
					(DBUtility.ExistsUnitPriceKindDB(this.VM.RpSelectedUnitPriceDistrict.Value.Key, this.VM.RpSelectedUnitPriceYear.Value.Year, this.VM.RpSelectedUnitPriceMonth.Value.Month, this.VM.RpSelectedUnitPriceRevision.Value.Revision))
					, UnitPriceKindUtility.IsNeedToUpdateUnitPriceKind((short)this.VM.RpBusinessClassificationType.Value, this.VM.RpSelectedLicenseDistrict.Value.Key, this.VM.RpSelectedOrderer.Value.Key, this.VM.RpSelectedUnitPriceDistrict.Value.Key, this.VM.RpSelectedUnitPriceYear.Value.Year, this.VM.RpSelectedUnitPriceMonth.Value.Month, this.VM.RpSelectedUnitPriceRevision.Value.Revision)
				);

				DocumentManager.RowHolder.SetStackManagersEvent();

				// Copies the existence flag, as ChangeUnitPriceKind left it on the construction,
				// to the main window view model.
				App.PrivizoMainWindowViewModel.RpExistsUnitPriceKindDB.Value = App.RpConstructionManager.Value.Construction.ExistsUnitPriceKindDB.Value;

				// The expense changer runs before the stack-node changer, and both run before any
				// recalculation below.
				new UnitPriceKindChangeToExpenseKindChanger().Change();

				new UnitPriceKindChengeToStackNodesChanger().Change();

				// Recalculation starts from the root stack in a fixed order: CalculateLower,
				// AggregateLower, CalculateUpper, then EvaluateLowerErrors, followed by the
				// expense totals.
				App.RpConstructionManager.Value.StackManager.CalculateLower(App.RpConstructionManager.Value.Construction.StackNodes.RootNode.Stack.StackId, false);
				App.RpConstructionManager.Value.StackManager.AggregateLower(App.RpConstructionManager.Value.Construction.StackNodes.RootNode.Stack.StackId);
				App.RpConstructionManager.Value.StackManager.CalculateUpper(App.RpConstructionManager.Value.Construction.StackNodes.RootNode.Stack.StackId, false);
				App.RpConstructionManager.Value.StackManager.EvaluateLowerErrors(App.RpConstructionManager.Value.Construction.StackNodes.RootNode.Stack.StackId);

				App.RpConstructionManager.Value.Construction.Expense.CalculateAll();

				// RootStackを表示する
				UndoRedo.UndoRedoInitialize(Privizo.Core.CoreContext.Construction.DocumentViewType.DocumentViewType.Value, App.RpConstructionManager.Value.Construction.RpDisplayStackId.Value, App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value);
			}

			// DialogResult can only be set on a window opened with ShowDialog. It becomes the
			// value ShowDialog returns, for both OK and cancel.
			this.DialogResult = dialogResult;
			this.Close();
		}
		#endregion

		#region IDisposable Support
		private bool disposedValue = false;

		protected virtual void Dispose(bool disposing)
		{
			// A repeated Dispose call finds the flag already set and does nothing.
			if (!disposedValue)
			{
				disposedValue = true;
			}
		}

		// このコードは、破棄可能なパターンを正しく実装できるように追加されました。
		public void Dispose()
		{
			// このコードを変更しないでください。クリーンアップ コードを上の Dispose(bool disposing) に記述します。
			Dispose(true);
		}
		#endregion
	}
}
