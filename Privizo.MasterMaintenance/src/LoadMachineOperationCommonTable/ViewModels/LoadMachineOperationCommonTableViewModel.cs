/*
 * Lets the user pick a machine-operation period, then an orderer category, then a standard
 * category, and either load Excel files into that selection or duplicate another selection's
 * common tables into it. Each selection's PropertyChanged handler clears every level below it and
 * queries the next list from MachineOperationModel, so the lists always follow the chain year →
 * orderer category → standard category → common tables. Excel paths are added through a file
 * dialog and removed by their selection flag. Copy records the current keys in CopyData. Paste
 * later sends those keys, together with the current selection, to
 * LoadMachineOperationCommonTableModel.Duplicate.
 */
using Prism.Regions;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Privizo.MasterMaintenance.Configurations;
using Privizo.MasterMaintenance.DataStore.Models;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;
using Privizo.MariaDB.DBEntities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;

namespace Privizo.MasterMaintenance.Pages.LoadMachineOperationCommonTable.ViewModels
{
	/// <summary>
	/// Implements IRegionMemberLifetime so that KeepAlive decides whether the Prism region keeps
	/// this instance after navigating away, and INavigationAware so that IsNavigationTarget can
	/// reuse it.
	/// </summary>
	internal class LoadMachineOperationCommonTableViewModel : IRegionMemberLifetime, INavigationAware
	{
		public IRegionManager RegionManager { get; set; }

		#region コマンド

		/// <summary>
		/// Commands are bound by the view; each one is created and subscribed in the constructor.
		/// </summary>
		public ReactiveCommand ReferenceExcelFileMachineOperationCommonTableCommand { get; private set; } = null;
		public ReactiveCommand ExcludeExcelFileMachineOperationCommonTableCommand { get; private set; } = null;
		public ReactiveCommand ReturnCommand { get; private set; } = null;
		public ReactiveCommand ExecuteCommand { get; private set; } = null;
		public ReactiveCommand RcContextMenuOpeningCommand { get; private set; } = null;
		public ReactiveCommand RcCopyCommand { get; private set; } = null;
		public ReactiveCommand RcPasteCommand { get; private set; } = null;

		#endregion

		#region プロパティ

		/// <summary>
		/// Each list is replaced as a whole rather than changed in place, so its ReactiveProperty
		/// raises a change and the command conditions built on it are re-evaluated.
		/// </summary>
		public ReactiveProperty<List<YearsListViewModel>> MachineOperationYears { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();
		public ReactiveProperty<YearsListViewModel> SelectedMachineOperationYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();

		public ReactiveProperty<List<KeyValueListViewModel>> MachineOperationOrdererCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
		public ReactiveProperty<KeyValueListViewModel> SelectedMachineOperationOrdererCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();

		public ReactiveProperty<List<KeyValueListViewModel>> MachineOperationStandardCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
		public ReactiveProperty<KeyValueListViewModel> SelectedMachineOperationStandardCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();

		public ReactiveProperty<List<KeyValueListViewModel>> MachineOperationCommonTables { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();

		/// <summary>
		/// Holds the Excel files that Execute will load; the exclude and execute commands are
		/// enabled only while this list is non-null and non-empty.
		/// </summary>
		public ReactiveProperty<List<PathListViewModel>> MachineOperationCommonTableFilePaths { get; private set; } = new ReactiveProperty<List<PathListViewModel>>();
		public ExcelVersionViewModel<MachineOperationCommonTableExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<MachineOperationCommonTableExcelVersion>();

		#endregion

		#region プロパティ　右クリックメニュー

		public ReactivePropertySlim<bool> RpIsEnabledContextMenuCopy { get; private set; } = new ReactivePropertySlim<bool>(false);
		public ReactivePropertySlim<bool> RpIsEnabledContextMenuPaste { get; private set; } = new ReactivePropertySlim<bool>(false);
		/// <summary>
		/// Empty until Copy runs; SetContextMenuEnableStatus treats a non-empty text as the sign
		/// that CopyData holds a source selection.
		/// </summary>
		public ReactivePropertySlim<string> RpCopyDataText { get; private set; } = new ReactivePropertySlim<string>(string.Empty);

		#endregion

		/// <summary>
		/// Set to false only by Return, so the region drops this instance once the user goes back
		/// to the main menu.
		/// </summary>
		public bool KeepAlive { get; set; } = true;

		public LoadMachineOperationCommonTableViewModel(IRegionManager regionManager)
		{
			RegionManager = regionManager;

			//コマンド定義

			ReferenceExcelFileMachineOperationCommonTableCommand = new ReactiveCommand();
			ReferenceExcelFileMachineOperationCommonTableCommand.Subscribe(_ => ReferenceExcelFileMachineOperationCommonTable());

			// Enabled only while the path list has entries, which is why
			// ExcludeExcelFileMachineOperationCommonTable can enumerate the list without a null
			// check.
			ExcludeExcelFileMachineOperationCommonTableCommand = MachineOperationCommonTableFilePaths.Select(x => x is not null && x.Count > 0).ToReactiveCommand();
			ExcludeExcelFileMachineOperationCommonTableCommand.Subscribe(_ => ExcludeExcelFileMachineOperationCommonTable());

			ReturnCommand = new ReactiveCommand();
			ReturnCommand.Subscribe(_ => Return());

			// Execute is enabled only when all four selections and inputs are present and the
			// Excel version view model reports it is prepared; a change in any one of the five
			// streams recomputes the result.
			ExecuteCommand = Observable.CombineLatest(
				SelectedMachineOperationYears.Select(x => x is not null),
				SelectedMachineOperationOrdererCategory.Select(x => x is not null),
				SelectedMachineOperationStandardCategory.Select(x => x is not null),
				MachineOperationCommonTableFilePaths.Select(x => x is not null && x.Count > 0),
				ExcelVersion.RpIsPrepared.Select(x => x),
				(w, x, y, z, e) => w && x && y && z && e)
				.ToReactiveCommand();
			ExecuteCommand.Subscribe(_ => Execute());

			// These handlers drive the cascading refresh; the finalizer removes them.
			SelectedMachineOperationYears.PropertyChanged += SelectedMachineOperationYears_PropertyChanged;
			SelectedMachineOperationOrdererCategory.PropertyChanged += SelectedMachineOperationOrdererCategory_PropertyChanged;
			SelectedMachineOperationStandardCategory.PropertyChanged += SelectedMachineOperationStandardCategory_PropertyChanged;

			RcContextMenuOpeningCommand = new ReactiveCommand();
			RcContextMenuOpeningCommand.Subscribe(_ => SetContextMenuEnableStatus());

			RcCopyCommand = new ReactiveCommand();
			RcCopyCommand.Subscribe(_ => Copy());

			RcPasteCommand = new ReactiveCommand();
			RcPasteCommand.Subscribe(_ => Paste());

			//初回実行
			GetMachineOperationYears();
		}

		/// <summary>
		/// Detaches the three PropertyChanged handlers that the constructor attached.
		/// </summary>
		~LoadMachineOperationCommonTableViewModel()
		{
			SelectedMachineOperationYears.PropertyChanged -= SelectedMachineOperationYears_PropertyChanged;
			SelectedMachineOperationOrdererCategory.PropertyChanged -= SelectedMachineOperationOrdererCategory_PropertyChanged;
			SelectedMachineOperationStandardCategory.PropertyChanged -= SelectedMachineOperationStandardCategory_PropertyChanged;
		}

		#region イベント

		//画面プロパティイベント

		/// <summary>
		/// 機種過去実績年月情報_プロパティ変更イベント
		/// </summary>
		private void SelectedMachineOperationYears_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Clears every level below the year first. Clearing the selected orderer category can
			// raise that property's own handler, which clears again and then returns early because
			// its guard finds no orderer selection.
			MachineOperationOrdererCategories.Value = null;
			SelectedMachineOperationOrdererCategory.Value = null;
			MachineOperationStandardCategories.Value = null;
			SelectedMachineOperationStandardCategory.Value = null;
			MachineOperationCommonTables.Value = null;

			// Reloads the orderer categories for the new year; with no year selected, the call
			// does nothing.
			GetMachineOperationOrdererCategories();
		}

		/// <summary>
		/// 機種過去実績部署コード情報_プロパティ変更イベント
		/// </summary>
		private void SelectedMachineOperationOrdererCategory_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Resets only the levels below the orderer category; the year and its list stay
			// unchanged.
			MachineOperationStandardCategories.Value = null;
			SelectedMachineOperationStandardCategory.Value = null;
			MachineOperationCommonTables.Value = null;

			GetMachineOperationStandardCategories();
		}

		/// <summary>
		/// 機種過去実績基準分類コード情報_プロパティ変更イベント
		/// </summary>
		private void SelectedMachineOperationStandardCategory_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// A standard category change affects only the common table list.
			MachineOperationCommonTables.Value = null;

			GetMachineOperationCommonTables();
		}

		#endregion

		#region メソッド

		/// <summary>
		/// 機種過去実績年月の取得
		/// </summary>
		private void GetMachineOperationYears()
		{
			// Loads the periods once, from the constructor; each YearsListViewModel keeps year,
			// month and revision together as a single selectable key.
			MachineOperationModel mo = new MachineOperationModel();
			MachineOperationYears.Value = mo.GetMachineOperationYears().Select(x => new YearsListViewModel(x.MachineOperationYear, x.MachineOperationMonth, x.MachineOperationRevision)).ToList();
		}

		/// <summary>
		/// 機種過去実績部署分類の取得
		/// </summary>
		private void GetMachineOperationOrdererCategories()
		{
			// Guards against the cascade calling this after the year has been cleared.
			if (SelectedMachineOperationYears.Value is null)
			{
				return;
			}

			MachineOperationModel mo = new MachineOperationModel();
			MachineOperationOrdererCategories.Value = mo.GetMachineOperationOrdererCategories(
				SelectedMachineOperationYears.Value.Year,
				SelectedMachineOperationYears.Value.Month,
				SelectedMachineOperationYears.Value.Revision)
				.Select(x => new KeyValueListViewModel(x.MachineOperationOrdererCategoryCode, x.MachineOperationOrdererCategoryName)).ToList();
		}

		/// <summary>
		/// 機種過去実績基準分類の取得
		/// </summary>
		private void GetMachineOperationStandardCategories()
		{
			// Both parent selections are needed as query keys; a missing one leaves the list at
			// the null that the calling handler set.
			if (SelectedMachineOperationYears.Value is null)
			{
				return;
			}
			if (SelectedMachineOperationOrdererCategory.Value is null)
			{
				return;
			}

			MachineOperationModel mo = new MachineOperationModel();
			MachineOperationStandardCategories.Value = mo.GetMachineOperationStandardCategories(
				SelectedMachineOperationYears.Value.Year,
				SelectedMachineOperationYears.Value.Month,
				SelectedMachineOperationYears.Value.Revision,
				SelectedMachineOperationOrdererCategory.Value.Key)
				.Select(x => new KeyValueListViewModel(x.MachineOperationStandardCategoryCode, x.MachineOperationStandardCategoryName)).ToList();
		}

		/// <summary>
		/// 機種過去実績共通表の取得
		/// </summary>
		private void GetMachineOperationCommonTables()
		{
			// All three selections form the query key, so this returns without querying unless
			// every level is chosen.
			if (SelectedMachineOperationYears.Value is null)
			{
				return;
			}
			if (SelectedMachineOperationOrdererCategory.Value is null)
			{
				return;
			}
			if (SelectedMachineOperationStandardCategory.Value is null)
			{
				return;
			}

			MachineOperationModel mo = new MachineOperationModel();
			// The display text is the title alone when the number is an empty string, otherwise
			// the number, a space and the title; for example, number "A-1" and title "Pump" give
			// "A-1 Pump".
			MachineOperationCommonTables.Value = mo.GetMachineOperationCommonTables(
				SelectedMachineOperationYears.Value.Year,
				SelectedMachineOperationYears.Value.Month,
				SelectedMachineOperationYears.Value.Revision,
				SelectedMachineOperationOrdererCategory.Value.Key,
				SelectedMachineOperationStandardCategory.Value.Key)
				.Select(x => new KeyValueListViewModel(x.CommonTableCode, x.CommonTableNumber == "" ? x.CommonTableTitle : $"{ x.CommonTableNumber} {x.CommonTableTitle}")).ToList();
		}

		/// <summary>
		/// Excelファイルの参照
		/// </summary>
		private void ReferenceExcelFileMachineOperationCommonTable()
		{
			// Multiselect allows several workbooks at once; FilterIndex 1 selects the .xlsx filter
			// by default.
			Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog()
			{
				Title = "ファイル選択",
				InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory,
				FilterIndex = 1,
				Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*",
				Multiselect = true,
			};
			bool? r = dialog.ShowDialog();

			// A cancelled or closed dialog returns false or null and leaves the path list as it
			// was.
			if (r is true)
			{
				// Builds a fresh list holding the existing paths followed by the newly chosen
				// ones. No duplicate check is made, so choosing the same file twice lists it
				// twice.
				List<PathListViewModel> list = new List<PathListViewModel>();
				if (MachineOperationCommonTableFilePaths.Value is not null)
				{
					foreach (PathListViewModel d in MachineOperationCommonTableFilePaths.Value)
					{
						list.Add(new(d.Path));
					}
				}
				foreach (string fileName in dialog.FileNames)
				{
					list.Add(new(fileName));
				}
				MachineOperationCommonTableFilePaths.Value = list;
			}
		}

		/// <summary>
		/// Excelファイルの解除
		/// </summary>
		private void ExcludeExcelFileMachineOperationCommonTable()
		{
			// Keeps only the entries whose IsSelected is false. If nothing is selected, an equal
			// list is assigned and the command stays enabled.
			List<PathListViewModel> list = new List<PathListViewModel>();

			foreach (PathListViewModel p in MachineOperationCommonTableFilePaths.Value)
			{
				if (p.IsSelected is false)
				{
					list.Add(p);
				}
			}
			MachineOperationCommonTableFilePaths.Value = list;
		}

		/// <summary>
		/// 戻る
		/// </summary>
		private void Return()
		{
			// Must be set before navigating so that the region removes this view when MainMenuView
			// replaces it.
			KeepAlive = false;
			RegionManager.RequestNavigate("MainRegion", "MainMenuView");
		}

		/// <summary>
		/// 実行
		/// </summary>
		private void Execute()
		{
			// Any failure in loading or refreshing is caught and its message shown in a dialog, so
			// the page stays usable.
			try
			{
				LoadMachineOperationCommonTableModel load = new LoadMachineOperationCommonTableModel();
				// The Value properties are read without null checks because ExecuteCommand can
				// only fire while every one of them is set.
				load.Load(
					SelectedMachineOperationYears.Value.Year,
					SelectedMachineOperationYears.Value.Month,
					SelectedMachineOperationYears.Value.Revision,
					SelectedMachineOperationOrdererCategory.Value.Key,
					SelectedMachineOperationStandardCategory.Value.Key,
					MachineOperationCommonTableFilePaths.Value.Select(x => x.Path).ToList(), 
					ExcelVersion.GetVersion(),
					DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode);

				// Requeries the common tables so the list shows what the load just wrote.
				GetMachineOperationCommonTables();

				MessageBoxView message = new MessageBoxView("Privizo", "正常に終了しました");
				message.ShowDialog();
			}
			catch (Exception ex)
			{
				MessageBoxView message = new MessageBoxView("Privizo", ex.Message);
				message.ShowDialog();
			}
		}

		/// <summary>
		/// 右クリックメニューの使用可否設定
		/// </summary>
		private void SetContextMenuEnableStatus()
		{
			//コピー
			if (SelectedMachineOperationStandardCategory.Value is not null)
			{
				RpIsEnabledContextMenuCopy.Value = true;
			}
			else
			{
				RpIsEnabledContextMenuCopy.Value = false;
			}

			//貼り付け
			if (RpCopyDataText.Value != string.Empty && SelectedMachineOperationStandardCategory.Value is not null && MachineOperationCommonTables.Value.Any() is false)
			{
				RpIsEnabledContextMenuPaste.Value = true;
			}
			else
			{
				RpIsEnabledContextMenuPaste.Value = false;
			}
		}

		/// <summary>
		/// コピー
		/// </summary>
		private void Copy()
		{
			// Stores both the keys and the display text so that Paste can compare codes and show a
			// readable source even after the selections change.
			CopyData.Years = SelectedMachineOperationYears.Value;
			CopyData.MachineOperationOrdererCategoryCode = SelectedMachineOperationOrdererCategory.Value.Key;
			CopyData.MachineOperationStandardCategoryCode = SelectedMachineOperationStandardCategory.Value.Key;
			CopyData.MachineOperationStandardCategoryDisplayKeyValue = SelectedMachineOperationStandardCategory.Value.DisplayKeyValue;

			// Setting this text also enables paste in SetContextMenuEnableStatus from now on.
			RpCopyDataText.Value = $"コピー中データ  {SelectedMachineOperationYears.Value.DisplayYears}  /  {SelectedMachineOperationOrdererCategory.Value.DisplayKeyValue}  /  {SelectedMachineOperationStandardCategory.Value.DisplayKeyValue}";
		}

		/// <summary>
		/// 貼り付け
		/// </summary>
		private void Paste()
		{
			// Copying across different standard category codes is allowed, but only after the user
			// confirms in a yes/no dialog.
			if (SelectedMachineOperationStandardCategory.Value.Key != CopyData.MachineOperationStandardCategoryCode)
			{
				YesNoMessageBoxView ynmessage = new YesNoMessageBoxView("Privizo", $"コピー元と貼り付け先で基準分類コードが異なります。本当に実行しますか？\n\nコピー元       {CopyData.MachineOperationStandardCategoryDisplayKeyValue}\n貼り付け先  {SelectedMachineOperationStandardCategory.Value.DisplayKeyValue}");
				ynmessage.ShowDialog();
				// Any answer other than Yes, including closing the dialog, cancels the paste
				// without changing anything.
				if (ynmessage.MessageBoxResult != MessageBoxResult.Yes)
				{
					return;
				}
			}

			try
			{
				LoadMachineOperationCommonTableModel load = new LoadMachineOperationCommonTableModel();
				// Passes the copied source keys first and the current target keys second, along
				// with the current user code.
				load.Duplicate(
					CopyData.Years.Year,
					CopyData.Years.Month,
					CopyData.Years.Revision,
					CopyData.MachineOperationOrdererCategoryCode,
					CopyData.MachineOperationStandardCategoryCode,
					SelectedMachineOperationYears.Value.Year,
					SelectedMachineOperationYears.Value.Month,
					SelectedMachineOperationYears.Value.Revision,
					SelectedMachineOperationOrdererCategory.Value.Key,
					SelectedMachineOperationStandardCategory.Value.Key,
					DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode);

				// Refreshes the target's common tables, which are now non-empty, so a later
				// context menu opening no longer offers paste there.
				GetMachineOperationCommonTables();

				MessageBoxView message = new MessageBoxView("Privizo", "正常に終了しました");
				message.ShowDialog();
			}
			catch (Exception ex)
			{
				MessageBoxView message = new MessageBoxView("Privizo", ex.Message);
				message.ShowDialog();
			}
		}

		#endregion

		#region コピーデータ

		/// <summary>
		/// コピーデータ構造体
		/// </summary>
		public struct CopyDatasStruct
		{
			public YearsListViewModel Years;
			public string MachineOperationOrdererCategoryCode;
			public string MachineOperationStandardCategoryCode;
			public string MachineOperationStandardCategoryDisplayKeyValue;
		}

		private CopyDatasStruct CopyData;

		#endregion

		#region 画面遷移

		/// <summary>
		/// Returning true makes Prism reuse this instance, with its selections and copied data,
		/// whenever the view is navigated to again while it is kept alive.
		/// </summary>
		public bool IsNavigationTarget(NavigationContext navigationContext)
		{
			return true;
		}

		public void OnNavigatedFrom(NavigationContext navigationContext)
		{

		}

		public void OnNavigatedTo(NavigationContext navigationContext)
		{

		}

		#endregion
	}
}
