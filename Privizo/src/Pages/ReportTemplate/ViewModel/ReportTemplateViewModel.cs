/*
 * Drives the report page. Init loads the full and recent report lists and starts bulk data
 * building in ReportDataManager. The manager's LoadingStart and Loaded events toggle
 * RpIsCreatingData and preselect the most recent report. A selection change, listened to only on
 * the active tab, builds a PageReport and pushes it to the view through LoadDocumentPage. Print,
 * PDF and Excel output then rewrite the recent history with the shown report first. Dispose raises
 * Dispoing so the view can free the viewer and its message filter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Rendering.IO;
using Prism.Mvvm;
using Prism.Regions;
using Reactive.Bindings;
using Privizo.Common;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Managers;
using Privizo.Function.ReportSetting.View;
using Privizo.Model.RecentUsedReport;
using Privizo.Model.Notifiers;
using Privizo.Pages.ReportTemplate.Model;
using Privizo.SQLite.DBEntities;
using Privizo.Types;
using System.Windows;
using Microsoft.Win32;

namespace Privizo.Pages.ReportTemplate.ViewModel
{
	[RegionMemberLifetime(KeepAlive = false)]
	public class ReportTemplateViewModel : BindableBase, INavigationAware, IDisposable
	{

		#region プロパティ
		/// <summary>
		/// Both properties read the App globals on every access, so they always follow the current
		/// construction.
		/// </summary>
		private Core.Managers.ReportDataManager ReportDataManager => App.ReportManager.ReportDataManager;
		private ConstructionEntity Construction => App.RpReportConstructionManager.Value.Construction;
		/// <summary>
		/// Holds the last report built, or null before any selection. Print and export return early
		/// while it is null.
		/// </summary>
		private GrapeCity.ActiveReports.PageReport PageReportData { get; set; }

		#region バインディング用プロパティー
		/// <summary>
		/// 選択中のタブのインデックス
		/// </summary>
		public ReactivePropertySlim<int> RpTabPageIndex { get; }
		/// <summary>
		/// Tab indexes 0 and 1 map to these values. Any other index, such as the preview tab, falls
		/// to the default branches.
		/// </summary>
		public enum PageTabIndex
		{
			General,
			Recent
		}

		/// <summary>
		/// 帳票リスト
		/// </summary>
		public ReactivePropertySlim<IEnumerable<ReportTemplateItemViewModel>> RpReportItems { get; }

		/// <summary>
		///最近使用した帳票リスト
		/// </summary>
		public ReactivePropertySlim<IEnumerable<ReportTemplateItemViewModel>> RpRecentlyReportItems { get; }

		/// <summary>
		///  帳票リストから選択したアイテム
		/// </summary>
		public ReactivePropertySlim<ReportTemplateItemViewModel> RpSelectedItem { get; }

		/// <summary>
		/// 最近使用した帳票リストから選択したアイテム
		/// </summary>
		public ReactivePropertySlim<ReportTemplateItemViewModel> RpRecentlySelectedItem { get; }

		/// <summary>
		/// 帳票リストが空の場合trueになる
		/// </summary>
		public ReadOnlyReactivePropertySlim<bool> RpIsReportItemEmpty { get; }

		/// <summary>
		/// 最近使用した帳票リストが空の場合trueになる
		/// </summary>
		public ReadOnlyReactivePropertySlim<bool> RpIsRecentlyItemEmpty { get; }

		/// <summary>
		/// 現在画面に表示されている　帳票テンプレートViewModel
		/// </summary>
		public ReactivePropertySlim<ReportTemplateItemViewModel> RpCurrentHandleReportVM { get; }


		/// <summary>
		/// 一覧表の出力データ作成中
		/// </summary>
		public ReactivePropertySlim<bool> RpIsCreatingData { get; }

		#endregion
		/// <summary>
		/// Set by Init. LoadReportItem calls it without a null check, so Init must run before any
		/// selection or update.
		/// </summary>
		public Action<PageReport> LoadDocumentPage { get; private set; }
		#endregion
		#region バインディングコマンドプロパティ


		public ReactiveCommand RcBackReportView { get; }

		/// <summary>
		///  帳票設定ボタンクリックコマンド
		/// </summary>
		public ReactiveCommand RcOpenReportSettingWindow { get; }

		/// <summary>
		///  PDF  出力ボタンクリックコマンド
		/// </summary>
		public ReactiveCommand RcOutputPDFReport { get; }

		/// <summary>
		///  EXCEL 出力ボタンクリックコマンド
		/// </summary>
		public ReactiveCommand RcOutputExcelReport { get; }

		/// <summary>
		///  印刷ボタンクリックコマンド
		/// </summary>
		public ReactiveCommand RcPrintReport { get; }


		#endregion

		#region UpdateNotifier

		public UpdateReportTemplateNotifier UpdateReportTemplateNotifier { get; }

		#endregion

		public ReportTemplateViewModel()
		{
			this.RpTabPageIndex = new ReactivePropertySlim<int>((int)PageTabIndex.General);
			this.RpReportItems = new ReactivePropertySlim<IEnumerable<ReportTemplateItemViewModel>>();
			this.RpRecentlyReportItems = new ReactivePropertySlim<IEnumerable<ReportTemplateItemViewModel>>();
			this.RpSelectedItem = new ReactivePropertySlim<ReportTemplateItemViewModel>();
			this.RpRecentlySelectedItem = new ReactivePropertySlim<ReportTemplateItemViewModel>();
			this.RpIsReportItemEmpty = this.RpReportItems.Select(x => x?.Any() != true).ToReadOnlyReactivePropertySlim();
			this.RpIsRecentlyItemEmpty = this.RpRecentlyReportItems.Select(x => x?.Any() != true).ToReadOnlyReactivePropertySlim();
			this.RpCurrentHandleReportVM = new ReactivePropertySlim<ReportTemplateItemViewModel>();
			this.RpIsCreatingData = new ReactivePropertySlim<bool>(false);

			this.RcBackReportView = new ReactiveCommand().WithSubscribe(() => ReportDocumentManager.BackBeforeReportView());
			this.RcOpenReportSettingWindow = new ReactiveCommand().WithSubscribe(this.OpenReportSetting);
			this.RcOutputPDFReport = new ReactiveCommand().WithSubscribe(this.OutputPDFFile);
			this.RcOutputExcelReport = new ReactiveCommand().WithSubscribe(this.OutputExcelFile);
			this.RcPrintReport = new ReactiveCommand().WithSubscribe(this.PrintReport);

			this.UpdateReportTemplateNotifier = new UpdateReportTemplateNotifier();

			// The current index is delivered at once, so the General list's selection handler is
			// attached before Init preselects a report.
			this.RpTabPageIndex.Subscribe(this.ChangedTabPageIndex);
		}

		public event EventHandler Dispoing;

		public void Init(Action<PageReport> loadPageAction)
		{
			this.LoadDocumentPage = loadPageAction;

			// The recent list arrives through the out parameter alongside the full list.
			var reportItemList = ReportTemplateManager.LoadReportViewModels(this.Construction.UnitPriceKind, out var recentViews);

			//工事別内訳選択されていないまたは内訳がなし選択されいている
			this.RpReportItems.Value = reportItemList;
			if (this.RpReportItems.Value.Any() == false)
			{
				this.RpIsCreatingData.Value = false;
				// With an empty list, the recent list stays unset and neither the manager events
				// nor the notifier are subscribed.
				return;
			}

			this.RpRecentlyReportItems.Value = recentViews;

			//出力に必要なデータを一括的に作成
			this.ReportDataManager.LoadingStart += ReportSetting_LoadingStart;
			this.ReportDataManager.Loaded += ReportSetting_Loaded;
			this.ReportDataManager.SetOutpuConstructiontData();

			//更新
			this.UpdateReportTemplateNotifier.Received += UpdateReport;
		}
		#region Report Setting

		private void ReportSetting_LoadingStart(object sender, System.EventArgs e)
		{
			this.RpIsCreatingData.Value = true;
		}

		private void ReportSetting_Loaded(object sender, System.EventArgs e)
		{
			this.RpIsCreatingData.Value = false;

			//現在表示されている帳票　つまり 最近つかった帳票リストのインデックス0のアイテムに選択する
			if (this.RpRecentlyReportItems.Value?.Any() == true)
			{
				var selectItem = this.RpRecentlyReportItems.Value.FirstOrDefault();
				// Looks the newest recent report up in the full list by code. That selection then
				// loads it only if the General tab handler is attached.
				this.RpSelectedItem.Value = this.RpReportItems.Value.FirstOrDefault(x => x.RpReportCode.Value == selectItem.RpReportCode.Value);
			}
			// Detaches itself so the preselection runs once per build. UpdateReport attaches it
			// again.
			this.ReportDataManager.Loaded -= ReportSetting_Loaded;
		}

		private void OpenReportSetting()
		{
			var settingWindow = new ReportSettingView(ReportSettingViewType.Construction)
			{
				ShowInTaskbar = false,
				Owner = App.PrivizoMainWindow
			};

			var result = settingWindow.ShowDialog();
			if (result == true)
			{
				this.UpdateReport(null, null);
			}
		}

		#endregion

		/// <summary>
		/// Runs on notifier updates and after a confirmed settings dialog. It rebuilds the output
		/// data and reloads the report that is currently shown.
		/// </summary>
		private void UpdateReport(object sender, EventArgs e)
		{
			if (this.RpReportItems.Value.Any() == false)
			{
				this.RpIsCreatingData.Value = false;
				return;
			}
			this.RpIsCreatingData.Value = true;
			this.ReportDataManager.Loaded -= this.ReportSetting_Loaded;
			// Removing before adding keeps exactly one subscription, even if the previous Loaded
			// never fired.
			this.ReportDataManager.Loaded += this.ReportSetting_Loaded;

			//出力に必要なデータを一括的に作成
			this.ReportDataManager.SetOutpuConstructiontData();
			this.LoadReportItem(this.RpCurrentHandleReportVM.Value);
		}


		private void LoadReportItem(ReportTemplateItemViewModel itemVM)
		{
			// The new report replaces PageReportData. The view disposes the report it replaces.
			this.PageReportData = ReportTemplateManager.CreatePageReport(itemVM);
			this.LoadDocumentPage(this.PageReportData);
		}

		/// <summary>
		/// Attached to only one of the two selection properties at a time, so setting the other
		/// list's selection here does not re-enter. Example: on the General tab, choosing code X
		/// selects the recent item with code X, or null if X is not in the recent list.
		/// </summary>
		private void SelectedItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var reactiveObj = sender as ReactivePropertySlim<ReportTemplateItemViewModel>;
			if (reactiveObj == null)
			{
				return;
			}
			var newItem = reactiveObj.Value;
			if (newItem !=null &&  newItem != null && RpCurrentHandleReportVM.Value != newItem)
			{
                switch ((PageTabIndex)RpTabPageIndex.Value)
                {
                    case PageTabIndex.General:
						this.RpRecentlySelectedItem.Value = this.RpRecentlyReportItems.Value.FirstOrDefault(x => x.RpReportCode.Value == newItem.RpReportCode.Value);
						break;
                    case PageTabIndex.Recent:
						this.RpSelectedItem.Value = this.RpReportItems.Value.FirstOrDefault(x => x.RpReportCode.Value == newItem.RpReportCode.Value);
						break;
                    default:
                        this.RpSelectedItem.Value = null;
                        this.RpRecentlySelectedItem.Value = null;
                        break;
                }
                this.RpCurrentHandleReportVM.Value = newItem;
				this.LoadReportItem(newItem);
			}
		}
		public void ChangedTabPageIndex(int index)
		{

			// Moves the single selection handler to the list of the active tab. Removing a handler
			// that was never added has no effect.
			switch ((PageTabIndex)index)
			{
				case PageTabIndex.General:
					RpSelectedItem.PropertyChanged += this.SelectedItem_PropertyChanged;
					RpRecentlySelectedItem.PropertyChanged -= this.SelectedItem_PropertyChanged;
					break;
				case PageTabIndex.Recent:
					RpSelectedItem.PropertyChanged -= this.SelectedItem_PropertyChanged;
					RpRecentlySelectedItem.PropertyChanged += this.SelectedItem_PropertyChanged;
					break;
				default:
					//何もしないTab  "報告書プレビューTab)
					RpSelectedItem.PropertyChanged -= this.SelectedItem_PropertyChanged;
					RpRecentlySelectedItem.PropertyChanged -= this.SelectedItem_PropertyChanged;
					break;
			}
		}
		private void PrintReport()
		{
			if(this.PageReportData==null)
			{
				return;
			}
			try
			{
				PrintExtension.Print(PageReportData.Document, true, true);
				// History is updated only when printing throws nothing. Any exception only shows a
				// message.
				this.UpdateRecentUsedReportDB();
			}
			catch
			{
				ReportMessageBox.ShowMessageBoxPrintException();
				return;
			}
		}
		private void OutputPDFFile()
		{
			if (this.PageReportData == null)
			{
				return;
			}
			var saveFileDialog1 = new SaveFileDialog
			{
				Title = "ファイル保存",
				FilterIndex = 1,
				Filter = "PDFファイル(.pdf)|*.pdf|All Files (*.*)|*.*",
				FileName = this.Construction.ConstructionName.Value
			};
			var res = saveFileDialog1.ShowDialog();
			if (res == true)
			{
				try
				{
					// False selects PDF here, while the Excel output passes true. The default file
					// name is the construction name.
					ReportTemplateManager.ExportExcelPDF(
					saveFileDialog1.FileName,
					false,
					PageReportData.Document
					);
					this.UpdateRecentUsedReportDB();
					ReportMessageBox.ShowMessageBoxPDFOutput(saveFileDialog1.FileName);
				}
				catch (Exception)
				{
					ReportMessageBox.ShowMessageBoxPDFExcelException();
					return;
				}

			}
		}

		private void OutputExcelFile()
		{
			if (this.PageReportData == null)
			{
				return;
			}
			var saveFileDialog1 = new SaveFileDialog
			{
				Title = "ファイル保存",
				FilterIndex = 1,
				Filter = "Excelファイル(.Xlsx)|*.xlsx|All Files (*.*)|*.*",
				FileName = this.Construction.ConstructionName.Value
			};
			var res = saveFileDialog1.ShowDialog();
			if (res == true)
			{
				try
				{
					ReportTemplateManager.ExportExcelPDF(
					saveFileDialog1.FileName,
					true,
					PageReportData.Document
				);
					// The history is recorded before the success message is shown.
					this.UpdateRecentUsedReportDB();
					ReportMessageBox.ShowMessageBoxExcelOutput(saveFileDialog1.FileName);
				}
				catch
				{
					ReportMessageBox.ShowMessageBoxPDFExcelException();
					return;
				}
			}
		}



		//最近使用履歴を作成する
		// 作成は、印刷、Excel出力、PDF出力を押下する
		private void UpdateRecentUsedReportDB()
		{
			var curentVM = this.RpCurrentHandleReportVM.Value;
			// Entries made from a file path have no year, so they are not recorded.
			if (curentVM == null || string.IsNullOrEmpty(curentVM.RpReportYear.Value))
			{
				return;
			}

			var data = new List<RecentUsedReportDBEntity>
			{
				new RecentUsedReportDBEntity
				{
					ReportYear = curentVM.RpReportYear.Value,
					ReportMonth = curentVM.RpReportMonth.Value,
					ReportRevision =curentVM.RpReportRevision.Value,
					ReportCategoryCode = curentVM.RpReportCategoryCode.Value,
					ReportCode = curentVM.RpReportCode.Value,
					DisplayOrder = 0
				}
			};

			//最近使用帳票リストが空の場合　=　データベースはない
			if (this.RpRecentlyReportItems.Value.Any() == false)
			{
				// An empty recent list means nothing is stored yet, so nothing needs to be
				// deleted.
				RecentUsedReportDBManager.Regist(data);
			}
			else
			{

				//最近使用帳票リストの中で現在画面に表示されている帳票テンプレートと一致しないものを選択する (一致するものは、最新順に並び替えているため)
				var notCurrentVMList = this.RpRecentlyReportItems.Value.Where(x => x != curentVM);
				if (notCurrentVMList.Any())
				{
					data.AddRange(notCurrentVMList.Select(x => new RecentUsedReportDBEntity
					{
						ReportYear = x.RpReportYear.Value,
						ReportMonth = x.RpReportMonth.Value,
						ReportRevision = x.RpReportRevision.Value,
						ReportCategoryCode = x.RpReportCategoryCode.Value,
						ReportCode = x.RpReportCode.Value,
						DisplayOrder = data.Count
					}));
				}
				foreach (var item in this.Construction.UnitPriceKind.Reports)
				{
					// Deletes by year, month, revision and category for every report of the unit
					// price kind. The stored history is fully replaced by data.
					RecentUsedReportDBManager.DeleteRecord(item.ReportYear.Value, item.ReportMonth.Value, item.ReportRevision.Value, item.ReportCategoryCode.Value);
				}
				RecentUsedReportDBManager.Regist(data);
			}
			this.RpRecentlySelectedItem.Value = null;
			//アイテムの更新
			this.RpRecentlyReportItems.Value =
				(from recents in data
				 join viewModels in this.RpReportItems.Value
					 on new { recents.ReportYear, recents.ReportMonth, recents.ReportRevision, recents.ReportCode }
					 equals new { ReportYear = viewModels.RpReportYear.Value, ReportMonth = viewModels.RpReportMonth.Value, ReportRevision = viewModels.RpReportRevision.Value, ReportCode = viewModels.RpReportCode.Value }
				 select viewModels).ToList();

			// Finds the current report in the rebuilt list with all five keys. The result is null
			// when no entry matches.
			this.RpCurrentHandleReportVM.Value = this.RpRecentlyReportItems.Value.FirstOrDefault(x => x.RpReportYear.Value == curentVM.RpReportYear.Value &&
																   x.RpReportMonth.Value == curentVM.RpReportMonth.Value &&
																   x.RpReportRevision.Value == curentVM.RpReportRevision.Value &&
																   x.RpReportCategoryCode.Value == curentVM.RpReportCategoryCode.Value &&
																   x.RpReportCode.Value == curentVM.RpReportCode.Value);
			// This equals RpCurrentHandleReportVM, so the selection handler does not reload the
			// report.
			this.RpRecentlySelectedItem.Value = this.RpCurrentHandleReportVM.Value;
		}
		#region インターフェイスイベント処理

		/// <summary>
		/// インスタンスの再利用を行わないため　falseを返す
		/// </summary>
		/// <param name="navigationContext"></param>
		/// <returns></returns>
		public bool IsNavigationTarget(NavigationContext navigationContext)
		{
			// Together with KeepAlive false, each navigation creates a new view model.
			return false;
		}

		public void OnNavigatedFrom(NavigationContext navigationContext)
		{
			this.ReportDataManager.Loaded -= ReportSetting_Loaded;
			this.ReportDataManager.LoadingStart -= ReportSetting_LoadingStart;
		}

		public void OnNavigatedTo(NavigationContext navigationContext)
		{
		}
		#endregion


		public void Dispose()
		{
			this.ReportDataManager.Loaded -= ReportSetting_Loaded;
			this.ReportDataManager.LoadingStart -= ReportSetting_LoadingStart;
			// The report is only released here. The view disposes it.
			PageReportData = null;
			this.RpTabPageIndex.Dispose();
			this.RpReportItems.Dispose();
			this.RpRecentlyReportItems.Dispose();
			this.RpSelectedItem.Dispose();
			this.RpRecentlySelectedItem.Dispose();
			this.RpIsReportItemEmpty.Dispose();
			this.RpIsRecentlyItemEmpty.Dispose();
			this.RpCurrentHandleReportVM.Dispose();
			this.RcBackReportView.Dispose();
			this.RcOpenReportSettingWindow.Dispose();
			this.RcOutputExcelReport.Dispose();
			this.RcOutputPDFReport.Dispose();
			this.RcPrintReport.Dispose();
			this.RpIsCreatingData.Dispose();
			// Raised after the properties are disposed, so the view disposes the viewer and
			// current report and removes its message filter.
			this.Dispoing?.Invoke(this, EventArgs.Empty);
			UpdateReportTemplateNotifier.Received -= this.UpdateReport;
		}
	}
}
