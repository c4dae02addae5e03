/*
 * Loads an Excel workbook of orderer categories into a chosen price-table period. The user creates
 * or picks a year, month and revision entry, browses to a file and prepares an Excel version.
 * Execute is enabled only when all three are set; it then calls
 * PriceTableOrdererCategoryModel.Load and refreshes the category list for the selected period.
 * Changing the selected period also reloads that list through a PropertyChanged handler. KeepAlive
 * holds the instance in its region until Return clears it and navigates to the main menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;
using Privizo.MasterMaintenance.Windows.CreateYears.Views;
using Prism.Regions;
using Reactive.Bindings;
using Privizo.MasterMaintenance.DataStore.Models;
using Privizo.MasterMaintenance.Configurations;
using Microsoft.Win32;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.ExcelVersions;

namespace Privizo.MasterMaintenance.Pages.LoadPriceTableOrdererCategory.ViewModels
{
	internal class LoadPriceTableOrdererCategoryViewModel : IRegionMemberLifetime, INavigationAware
	{
		public IRegionManager RegionManager { get; set; }

		public ReactiveCommand EntryPriceTableYearsCommand { get; private set; }
		public ReactiveCommand DeletePriceTableYearsCommand { get; private set; }
		public ReactiveCommand ReferenceExcelFilePriceTableOrdererCategoryCommand { get; private set; }
		public ReactiveCommand ReturnCommand { get; private set; }
		public ReactiveCommand ExecuteCommand { get; private set; }
		/// <summary>
		/// While true, Prism keeps this instance in the region across navigation. Return sets it to
		/// false before navigating away so the page is discarded.
		/// </summary>
		public bool KeepAlive { get; set; } = true;
		/// <summary>
		/// Each refresh assigns a new list rather than changing the old one, so the
		/// ReactiveProperty raises a change notification.
		/// </summary>
		public ReactiveProperty<List<YearsListViewModel>> PriceTableYears { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();
		public ReactiveProperty<YearsListViewModel> SelectedPriceTableYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();
		public ReactiveProperty<PathListViewModel> PriceTableOrdererCategoryPath { get; private set; } = new ReactiveProperty<PathListViewModel>();
		/// <summary>
		/// Holds null rather than an empty list both when no period is selected and when the period
		/// has no categories.
		/// </summary>
		public ReactiveProperty<List<KeyValueListViewModel>> PriceTableOrdererCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
		public ExcelVersionViewModel<PriceTableOrdererCategoryExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<PriceTableOrdererCategoryExcelVersion>();

		public LoadPriceTableOrdererCategoryViewModel(IRegionManager regionManager)
		{
			RegionManager = regionManager;

			EntryPriceTableYearsCommand = new ReactiveCommand();
			EntryPriceTableYearsCommand.Subscribe(_ =>
			{
				EntryPriceTableYears();
			});

			DeletePriceTableYearsCommand = new ReactiveCommand();
			DeletePriceTableYearsCommand.Subscribe(_ =>
			{
				DeletePriceTableYears();
			});

			ReferenceExcelFilePriceTableOrdererCategoryCommand = new ReactiveCommand();
			ReferenceExcelFilePriceTableOrdererCategoryCommand.Subscribe(_ =>
			{
				ReferenceExcelFilePriceTableOrdererCategory();
			});

			ReturnCommand = new ReactiveCommand();
			ReturnCommand.Subscribe(_ =>
			{
				Return();
			});

			// CombineLatest recomputes the flag whenever any of the three sources changes. With a
			// period selected and a path set but RpIsPrepared false, the flag is true && true &&
			// false, so the command stays disabled. A path whose string is empty also disables it.
			ExecuteCommand = Observable.CombineLatest(
					SelectedPriceTableYears.Select(x => x != null),
					PriceTableOrdererCategoryPath.Select(x => x != null && !string.IsNullOrEmpty(x.Path)),
					ExcelVersion.RpIsPrepared.Select(x => x == true),
					(y, z, e) => y && z && e)
				.ToReactiveCommand();
			ExecuteCommand.Subscribe(_ =>
			{
				Execute();
			});

			// The handler runs whenever Value is assigned, including by the Entry and Delete
			// methods, so every selection change reloads the categories.
			SelectedPriceTableYears.PropertyChanged += SelectedPriceTableYears_PropertyChanged;

			// Only the period list is loaded here. Nothing is selected yet, so
			// PriceTableOrdererCategories stays null until the user picks a period.
			GetPriceTableYears();
		}

		~LoadPriceTableOrdererCategoryViewModel()
		{
			SelectedPriceTableYears.PropertyChanged -= SelectedPriceTableYears_PropertyChanged;
		}

		// ComboBoxの選択値が変更が呼ばれた場合
		private void SelectedPriceTableYears_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			GetPriceTableOrdererCategories();
		}

		/// <summary>
		/// 適用年月入力
		/// </summary>
		private void EntryPriceTableYears()
		{
			CreateYearsView createYearsView = new CreateYearsView();
			if (createYearsView.ShowDialog() == true)
			{
				// The dialog's selected values are turned into strings. The same strings are used
				// for the insert and for finding the new entry after the reload.
				string selectedYear = createYearsView.cbYears.SelectedValue.ToString();
				string selectedMonth = createYearsView.cbMonths.SelectedValue.ToString();
				PriceTableYearsModel priceTableYearsModel = new PriceTableYearsModel();
				// The revision returned for this year and month is the one inserted and then
				// matched below.
				short revision = priceTableYearsModel.GetPriceTableYearsMaxRevision(selectedYear, selectedMonth);
				priceTableYearsModel.Insert(selectedYear, selectedMonth, revision, DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode, DateTime.Now);
				// Reloads the list from the store so the new row appears before it is selected.
				GetPriceTableYears();

				// 追加されたデータをComboBoxに表示する
				SelectedPriceTableYears.Value = PriceTableYears.Value.Find(x => x.Year == selectedYear && x.Month == selectedMonth && x.Revision == revision);
			}
		}

		/// <summary>
		/// 適用年月削除
		/// </summary>
		private void DeletePriceTableYears()
		{
			if (SelectedPriceTableYears.Value == null)
			{
				return;
			}

			PriceTableYearsModel priceTableYearsModel = new PriceTableYearsModel();
			// Deletes by the full key of year, month and revision, so other revisions of the same
			// month are kept.
			priceTableYearsModel.Delete(SelectedPriceTableYears.Value.Year, SelectedPriceTableYears.Value.Month, SelectedPriceTableYears.Value.Revision);
			GetPriceTableYears();

			// 先頭のデータをComboBoxに表示する
			SelectedPriceTableYears.Value = PriceTableYears.Value.FirstOrDefault();
		}

		/// <summary>
		/// ExcelPriceTableOrdererCategoryファイル参照
		/// </summary>
		private void ReferenceExcelFilePriceTableOrdererCategory()
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Title = "ファイル選択";
			openFileDialog.InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory;
			openFileDialog.FilterIndex = 1;
			openFileDialog.Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*";
			openFileDialog.Multiselect = false;

			if (openFileDialog.ShowDialog() == true)
			{
				// Runs only when the dialog is confirmed; cancelling keeps the previous path.
				// Assigning a new object re-evaluates whether Execute can run.
				PriceTableOrdererCategoryPath.Value = new PathListViewModel(openFileDialog.FileName);
			}
		}

		/// <summary>
		/// 戻る
		/// </summary>
		private void Return()
		{
			KeepAlive = false;

			// Replaces this page in MainRegion with the main menu.
			RegionManager.RequestNavigate("MainRegion", "MainMenuView");
		}

		/// <summary>
		/// 実行
		/// </summary>
		private void Execute()
		{
			try
			{
				PriceTableOrdererCategoryModel priceTableOrdererCategoryModel = new PriceTableOrdererCategoryModel();
				// Relies on the command's enable condition to guarantee a selected period and a
				// non-empty path. Any exception from the load or the refresh is shown as its
				// message text and goes no further.
				priceTableOrdererCategoryModel.Load(SelectedPriceTableYears.Value.Year, SelectedPriceTableYears.Value.Month, SelectedPriceTableYears.Value.Revision, PriceTableOrdererCategoryPath.Value.Path, ExcelVersion.GetVersion(), DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode, DateTime.Now);

				// コンボボックスの更新
				GetPriceTableOrdererCategories();

				MessageBoxView messageBoxView = new MessageBoxView("Privizo", "正常に終了しました");
				messageBoxView.ShowDialog();
			}
			catch (Exception exception)
			{
				MessageBoxView messageBoxView = new MessageBoxView("Privizo", exception.Message);
				messageBoxView.ShowDialog();
			}
		}

		/// <summary>
		/// 適用年月の取得
		/// </summary>
		private void GetPriceTableYears()
		{
			PriceTableYearsModel priceTableYearsModel = new PriceTableYearsModel();
			PriceTableYears.Value = priceTableYearsModel.GetPriceTableYears().Select(x => new YearsListViewModel(x.PriceTableYear, x.PriceTableMonth, x.PriceTableRevision)).ToList();
		}

		/// <summary>
		/// 受注区分の取得
		/// </summary>
		private void GetPriceTableOrdererCategories()
		{
			if (SelectedPriceTableYears.Value == null)
			{
				PriceTableOrdererCategories.Value = null;
				return;
			}

			PriceTableOrdererCategoryModel priceTableOrdererCategoryModel = new PriceTableOrdererCategoryModel();
			var priceTableOrdererCategories = priceTableOrdererCategoryModel.GetPriceTableOrdererCategories(SelectedPriceTableYears.Value.Year, SelectedPriceTableYears.Value.Month, SelectedPriceTableYears.Value.Revision);
			// An empty result is treated the same as having no selection.
			if (priceTableOrdererCategories.Count == 0)
			{
				PriceTableOrdererCategories.Value = null;
				return;
			}
			PriceTableOrdererCategories.Value = priceTableOrdererCategories.Select(x => new KeyValueListViewModel(x.PriceTableOrdererCategoryCode, x.PriceTableOrdererCategoryName)).ToList();
		}

		public bool IsNavigationTarget(NavigationContext navigationContext)
		{
			// Returning true lets Prism reuse this live instance when navigation returns to this
			// view, so its selections are kept.
			return true;
		}

		public void OnNavigatedFrom(NavigationContext navigationContext)
		{
		}

		public void OnNavigatedTo(NavigationContext navigationContext)
		{
		}
	}
}
