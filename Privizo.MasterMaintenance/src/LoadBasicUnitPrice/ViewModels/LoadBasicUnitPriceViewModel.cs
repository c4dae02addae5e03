/*
 * A WPF screen view model for loading basic unit prices from an Excel file. The user picks a
 * year/month/revision period, which reloads the category list; picking a category reloads the
 * price list. The user then picks an .xlsx file. Execute is enabled only when a period, a
 * category, a non-empty path and a prepared Excel version are all present. It loads through the
 * base class's LoadWithDuplicateCheck, refreshes the price list, and shows either a success
 * message or the exception message. Return clears the duplicate-check data with nulls before
 * navigating back to the main menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Prism.Regions;
using Reactive.Bindings;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Configurations;
using Privizo.MasterMaintenance.Entities;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Bases;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.DataStore.Models;

namespace Privizo.MasterMaintenance.Pages.LoadBasicUnitPrice.ViewModels
{
	class LoadBasicUnitPriceViewModel : BaseDuplicateCheckableViewModel
	{
		#region Commandプロパティ

		/// <summary>
		/// 基本単価のExcelファイルを参照Button
		/// </summary>
		public ReactiveCommand ReferenceExcelFileBasicUnitPriceCommand { get; private set; }
		/// <summary>
		/// 戻るButton
		/// </summary>
		public ReactiveCommand ReturnCommand { get; private set; }
		/// <summary>
		/// 実行Button
		/// </summary>
		public ReactiveCommand ExecuteCommand { get; private set; }

		#endregion
		#region 画面更新プロパティ

		public ReactiveProperty<List<YearsListViewModel>> BasicUnitPriceYears { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();
		public ReactiveProperty<YearsListViewModel> SelectedBasicUnitPriceYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();
		public ReactiveProperty<List<KeyValueListViewModel>> BasicUnitPriceCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
		public ReactiveProperty<KeyValueListViewModel> SelectedBasicUnitPriceCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();
		public ReactiveProperty<PathListViewModel> BasicUnitPricePath { get; private set; } = new ReactiveProperty<PathListViewModel>();
		public ReactiveProperty<List<KeyValueListViewModel>> BasicUnitPrices { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();

		#endregion
		#region Excelバージョン

		/// <summary>
		/// Excelのバージョン
		/// </summary>
		public ExcelVersionViewModel<BasicUnitPriceExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<BasicUnitPriceExcelVersion>();

		#endregion

		/// <summary>
		/// constructor
		/// </summary>
		public LoadBasicUnitPriceViewModel(IRegionManager regionManager) : base(regionManager)
		{
			ReferenceExcelFileBasicUnitPriceCommand = new ReactiveCommand();
			ReferenceExcelFileBasicUnitPriceCommand.Subscribe(_ =>
			{
				ReferenceExcelFileBasicUnitPrice();
			});

			ReturnCommand = new ReactiveCommand();
			ReturnCommand.Subscribe(_ =>
			{
				Return();
			});
			// CombineLatest yields only after each of the four sources has produced a value;
			// ReactiveProperty publishes its current value on subscribe, so the command starts out
			// disabled while the selections are still null.
			ExecuteCommand = new [] 
			{
				SelectedBasicUnitPriceYears      .Select(x => x != null),
				SelectedBasicUnitPriceCategory   .Select(x => x != null),
				BasicUnitPricePath               .Select(x => x != null && ! string.IsNullOrEmpty(x.Path)),
				ExcelVersion.RpIsPrepared        .Select(x => x),
			}
			.CombineLatest(x => x.All(y => y))
			.ToReactiveCommand();
			ExecuteCommand.Subscribe(_ =>
			{
				Execute();
			});
			// These handlers drive the cascade: a period change reloads categories, and a category
			// change reloads prices. Both fire whenever the property's Value changes, including to
			// null.
			SelectedBasicUnitPriceYears.PropertyChanged += SelectedBasicUnitPriceYears_PropertyChanged;
			SelectedBasicUnitPriceCategory.PropertyChanged += SelectedBasicUnitPriceCategory_PropertyChanged;

			// Fills the period list once, at construction; it is not reloaded later.
			GetBasicUnitPriceYears();
		}
		/// <summary>
		/// destructor
		/// </summary>
		~LoadBasicUnitPriceViewModel()
		{
			// Detaches the two handlers attached in the constructor.
			SelectedBasicUnitPriceYears.PropertyChanged -= SelectedBasicUnitPriceYears_PropertyChanged;
			SelectedBasicUnitPriceCategory.PropertyChanged -= SelectedBasicUnitPriceCategory_PropertyChanged;
		}
		/// <summary>
		/// Only the category list is reloaded here. This handler does not itself clear the selected
		/// category or the price list.
		/// </summary>
		void SelectedBasicUnitPriceYears_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			GetBasicUnitPriceCategories();
		}
		void SelectedBasicUnitPriceCategory_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Duplicate-check data is rebuilt for the current pair before the prices are fetched;
			// either argument may be null.
			CreateBasicUnitPriceDisplayCodeDuplicateChackData(SelectedBasicUnitPriceYears.Value, SelectedBasicUnitPriceCategory.Value);
			GetBasicUnitPrices();
		}
		/// <summary>
		/// 参照ボタンクリック
		/// </summary>
		private void ReferenceExcelFileBasicUnitPrice()
		{
			Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
			dlg.Title = "ファイル選択";
			dlg.InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory;
			dlg.FilterIndex = 1;
			// FilterIndex is 1-based, so index 1 selects the .xlsx filter, the first entry.
			dlg.Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*";
			dlg.Multiselect = false;
			// ShowDialog returns bool?; on cancel the previously chosen path is left unchanged.
			if (dlg.ShowDialog() == true)
			{
				BasicUnitPricePath.Value = new PathListViewModel(dlg.FileName);
			}
		}
		/// <summary>
		/// 戻るボタンクリック
		/// </summary>
		private void Return()
		{
			// Passing nulls for both period and category before leaving the screen. KeepAlive is
			// set false before navigating to MainMenuView.
			CreateBasicUnitPriceDisplayCodeDuplicateChackData(null, null);
			KeepAlive = false;
			RegionManager.RequestNavigate("MainRegion", "MainMenuView");
		}
		/// <summary>
		/// 実行ボタンクリック
		/// </summary>
		private void Execute()
		{
			try
			{
				// The command guard ensures the period, category and path are non-null here. The
				// user code comes from the DataManagerModel singleton.
				LoadWithDuplicateCheck(new LoadBasicUnitPriceModel(
					SelectedBasicUnitPriceYears.Value.Year,
					SelectedBasicUnitPriceYears.Value.Month,
					SelectedBasicUnitPriceYears.Value.Revision,
					SelectedBasicUnitPriceCategory.Value.Key,

					BasicUnitPricePath.Value.Path,
					ExcelVersion.GetVersion(),
					DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode
					));
				// Runs only if the load did not throw, so the duplicate-check data and price list
				// reflect the newly loaded rows.
				CreateBasicUnitPriceDisplayCodeDuplicateChackData(SelectedBasicUnitPriceYears.Value, SelectedBasicUnitPriceCategory.Value);
				GetBasicUnitPrices();
				MessageBoxView mesW = new MessageBoxView("Privizo", "正常に終了しました");
				mesW.ShowDialog();
			}
			catch (Exception ex)
			{
				// Any exception is reduced to its message and is not rethrown; the refresh steps
				// above are skipped.
				MessageBoxView mesW = new MessageBoxView("Privizo", ex.Message);
				mesW.ShowDialog();
			}
		}
		/// <summary>
		/// 画面更新
		/// </summary>
		private void GetBasicUnitPriceYears()
		{
			var model = new BasicUnitPriceModel();
			BasicUnitPriceYears.Value = model.GetBasicUnitPriceYears()
				.Select(x => new YearsListViewModel(x.BasicUnitPriceYear, x.BasicUnitPriceMonth, x.BasicUnitPriceRevision))
				.ToList();
		}
		/// <summary>
		/// 画面更新
		/// </summary>
		private void GetBasicUnitPriceCategories()
		{
			if (SelectedBasicUnitPriceYears.Value == null)
			{
				return;
			}
			var model = new BasicUnitPriceModel();
			var result = model.GetBasicUnitPriceCategories(SelectedBasicUnitPriceYears.Value.Year, SelectedBasicUnitPriceYears.Value.Month, SelectedBasicUnitPriceYears.Value.Revision);
			// An empty result sets the list to null rather than to an empty list.
			if (result.Count == 0)
			{
				BasicUnitPriceCategories.Value = null;
			}
			else
			{
				BasicUnitPriceCategories.Value = result
					.Select(x => new KeyValueListViewModel(x.BasicUnitPriceCategoryCode, x.BasicUnitPriceCategoryName))
					.ToList();
			}
		}
		/// <summary>
		/// 画面更新
		/// </summary>
		private void GetBasicUnitPrices()
		{
			// If either selection is missing, the price list is cleared.
			if (SelectedBasicUnitPriceYears.Value == null || SelectedBasicUnitPriceCategory.Value == null)
			{
				BasicUnitPrices.Value = null;
				return;
			}
			var model = new BasicUnitPriceModel();
			var result = model.GetBasicUnitPrices(SelectedBasicUnitPriceYears.Value.Year, SelectedBasicUnitPriceYears.Value.Month, SelectedBasicUnitPriceYears.Value.Revision, SelectedBasicUnitPriceCategory.Value.Key);
			if (result.Count == 0)
			{
				BasicUnitPrices.Value = null;
			}
			else
			{
				// The standard name is appended after a space unless it is "". For example, name
				// "A" with standard name "B" shows "A B", and name "A" with standard name "" shows
				// "A".
				BasicUnitPrices.Value = result
					.Select(x => new KeyValueListViewModel(x.BasicUnitPriceCode, x.BasicUnitPriceName + (x.BasicUnitPriceStandardName == "" ? "" : " " + x.BasicUnitPriceStandardName)))
					.ToList();
			}
		}
	}
}
