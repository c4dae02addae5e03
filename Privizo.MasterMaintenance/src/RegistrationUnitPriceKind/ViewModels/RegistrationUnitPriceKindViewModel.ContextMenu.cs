/*
 * Handles the context menu and item reordering for the unit price kind registration screen. Copy
 * snapshots every registered list into CopyDatas and labels the source district and years in
 * RpCopyDataText. Paste replaces the lists of the currently selected district and years with that
 * snapshot, rewrites the price table standard rows through UnitPriceKindModel, and ends by calling
 * Entry to save. SetContextMenuEnableStatus ties the two together: Copy is offered only when a
 * year is selected and something is shown, Paste only after a copy while every checked list is
 * empty. MoveUp and MoveDown reorder items on the basic unit price and price table standard tabs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Models.DuplicateChecks;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Bases;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Pages.RegistrationUnitPriceKind.Controls;

namespace Privizo.MasterMaintenance.Pages.RegistrationUnitPriceKind.ViewModels
{
	/// <summary>
	/// [ViewModel] 単価種類登録　ビューモデルクラス
	/// </summary>
	internal partial class RegistrationUnitPriceKindViewModel
		: BaseViewModel
	{
		// ※イベント系

		/// <summary>
		/// コンテキストメニューの有効状態更新
		/// </summary>
		private void SetContextMenuEnableStatus()
		{
			// 空データか否かをチェックする
			bool IsBlankData()
			{
				// True only when all nine checked lists are empty; a single item in any of them
				// counts as data. PriceTableStandards itself is not among them, since the standard
				// detail rows are judged through AllRegisteredPriceTableStandards.
				if (!RegisteredBasicUnitPrices.Value.Any()
				&& !RegisteredMachineLosses.Value.Any()
				&& !AllRegisteredPriceTableStandards.Value.Any()
				&& !RegisteredExpenseKinds.Value.Any()
				&& !RegisteredStackAreas.Value.Any()
				&& !RegisteredCorrections.Value.Any()
				&& !RegisteredSiteClosingCorrections.Value.Any()
				&& !RegisteredExpenseKindAggregates.Value.Any()
				&& !RegisteredReports.Value.Any())
				{
					return true;
				}
				return false;
			}

			// 表示対象が存在する場合はコンテキストメニュー内のコピーを有効にする
			if (SelectedUnitPriceYears.Value != null && !IsBlankData())
			{
				// A selected year is required because Copy reads
				// SelectedUnitPriceYears.Value.DisplayYears and the district's DisplayKeyValue to
				// build its label.
				RpIsEnabledContextMenuCopy.Value = true;
			}
			else
			{
				RpIsEnabledContextMenuCopy.Value = false;
			}

			// コピーが存在し、表示対象が空の場合はコンテキストメニュー内の貼り付けを有効にする
			if (RpCopyDataText.Value != string.Empty && IsBlankData())
			{
				// Paste is allowed only onto an empty target, so it never has to merge with
				// existing rows; a non-empty RpCopyDataText is the sign that Copy has run.
				RpIsEnabledContextMenuPaste.Value = true;
			}
			else
			{
				RpIsEnabledContextMenuPaste.Value = false;
			}
		}

		/// <summary>
		/// コンテキストメニュー内 コピー
		/// </summary>
		private void Copy()
		{
			// 各一覧のコピー実施

			// 基本単価
			CopyDatas.CopyRegisteredBasicUnitPrices = new ObservableCollection<UnitPriceKindToBasicUnitPriceListItemViewModel>();
			// Each list gets a fresh collection so that replacing or editing the live collections
			// later does not change the snapshot; the items themselves are added as they are, not
			// cloned.
			foreach (UnitPriceKindToBasicUnitPriceListItemViewModel model in RegisteredBasicUnitPrices.Value)
			{
				CopyDatas.CopyRegisteredBasicUnitPrices.Add(model);
			}
			// 機械損料
			CopyDatas.CopyRegisteredMachineLosses = new ObservableCollection<UnitPriceKindToMachineLossListItemViewModel>();
			foreach (UnitPriceKindToMachineLossListItemViewModel model in RegisteredMachineLosses.Value)
			{
				CopyDatas.CopyRegisteredMachineLosses.Add(model);
			}
			// 標準歩掛
			CopyDatas.CopyPriceTableStandards = new ObservableCollection<YearsListViewModel>();
			// PriceTableStandards holds the standard year entries; the detail rows under them are
			// copied separately from AllRegisteredPriceTableStandards below.
			foreach (YearsListViewModel model in PriceTableStandards.Value)
			{
				CopyDatas.CopyPriceTableStandards.Add(model);
			}
			// 登録済みの標準歩掛
			CopyDatas.CopyAllRegisteredPriceTableStandards = new ObservableCollection<UnitPriceKindToPriceTableListItemViewModel>();
			foreach (UnitPriceKindToPriceTableListItemViewModel model in AllRegisteredPriceTableStandards.Value)
			{
				CopyDatas.CopyAllRegisteredPriceTableStandards.Add(model);
			}
			// 経費率
			CopyDatas.CopyRegisteredExpenseKinds = new ObservableCollection<UnitPriceKindToExpenseKindListItemViewModel>();
			foreach (UnitPriceKindToExpenseKindListItemViewModel model in RegisteredExpenseKinds.Value)
			{
				CopyDatas.CopyRegisteredExpenseKinds.Add(model);
			}
			// 公表対象単価
			CopyDatas.CopyRegisteredStackAreas = new ObservableCollection<UnitPriceKindToStackAreaListItemViewModel>();
			foreach (UnitPriceKindToStackAreaListItemViewModel model in RegisteredStackAreas.Value)
			{
				CopyDatas.CopyRegisteredStackAreas.Add(model);
			}
			// 補正係数
			CopyDatas.CopyRegisteredCorrections = new ObservableCollection<YearsListViewModel>();
			foreach (YearsListViewModel model in RegisteredCorrections.Value)
			{
				CopyDatas.CopyRegisteredCorrections.Add(model);
			}
			// 現場閉所・全面通行止め標準
			CopyDatas.CopyRegisteredSiteClosingCorrections = new ObservableCollection<UnitPriceKindToSiteClosingCorrectionListItemViewModel>();
			foreach (UnitPriceKindToSiteClosingCorrectionListItemViewModel model in RegisteredSiteClosingCorrections.Value)
			{
				CopyDatas.CopyRegisteredSiteClosingCorrections.Add(model);
			}
			// 経費率集計対象単価
			CopyDatas.CopyRegisteredExpenseKindAggregates = new ObservableCollection<YearsListViewModel>();
			foreach (YearsListViewModel model in RegisteredExpenseKindAggregates.Value)
			{
				CopyDatas.CopyRegisteredExpenseKindAggregates.Add(model);
			}
			// レポート対象単価
			CopyDatas.CopyRegisteredReports = new ObservableCollection<UnitPriceKindToReportListItemViewModel>();
			foreach (UnitPriceKindToReportListItemViewModel model in RegisteredReports.Value)
			{
				CopyDatas.CopyRegisteredReports.Add(model);
			}

			// コピーデータを指定する
			RpCopyDataText.Value = "コピー中データ  " + SelectedUnitPriceDistrict.Value.DisplayKeyValue + "  /  " + SelectedUnitPriceYears.Value.DisplayYears;
		}

		/// <summary>
		/// コンテキストメニュー内 貼り付け
		/// </summary>
		private void Paste()
		{
			// 事前処理

			// 基本単価はDisplayCodeの重複チェックのためあらかじめ削除しておく
			// ※削除時は一度全て削除して再登録する必要が生じるので、削すり替え後データが存在しているか判断する必要はない
			foreach (UnitPriceKindToBasicUnitPriceListItemViewModel model in RegisteredBasicUnitPrices.Value)
			{
				// Removing the current codes first means the store afterwards holds only the
				// pasted entries' codes, which the display code duplicate check relies on.
				BasicUnitPriceDisplayCodeStore.Remove(model.BasicUnitPriceYear, model.BasicUnitPriceMonth, model.BasicUnitPriceRevision, model.BasicUnitPriceCategoryCode);

				// 選択済みの基本単価は全て解除しておく
				SelectedRegisteredBasicUnitPrice.Value = null;
			}
			// A new collection replaces the old one instead of clearing it, so the snapshot
			// collection in CopyDatas is never the object being filled.
			RegisteredBasicUnitPrices.Value = new ObservableCollection<UnitPriceKindToBasicUnitPriceListItemViewModel>();
			foreach (UnitPriceKindToBasicUnitPriceListItemViewModel model in CopyDatas.CopyRegisteredBasicUnitPrices)
			{
				RegisteredBasicUnitPrices.Value.Add(model);
			}
			foreach (UnitPriceKindToBasicUnitPriceListItemViewModel model in RegisteredBasicUnitPrices.Value)
			{
				// Registers the pasted codes only after the list is rebuilt, so the store and
				// RegisteredBasicUnitPrices end with the same keys.
				BasicUnitPriceDisplayCodeStore.Add(model.BasicUnitPriceYear, model.BasicUnitPriceMonth, model.BasicUnitPriceRevision, model.BasicUnitPriceCategoryCode);
			}

			// 機械損料の一覧を初期化
			RegisteredMachineLosses.Value = new ObservableCollection<UnitPriceKindToMachineLossListItemViewModel>();
			// 機械損料のコピーデータを反映
			foreach (UnitPriceKindToMachineLossListItemViewModel model in CopyDatas.CopyRegisteredMachineLosses)
			{
				// Machine losses have no code store to keep in step, so the list is simply
				// replaced.
				RegisteredMachineLosses.Value.Add(model);
			}

			// 標準歩掛のInsert/Deleteを個別に実行できないため、一度RemoveAllを実行する
			UnitPriceKindModel unitPriceKindModel = new UnitPriceKindModel();

			// 標準歩掛の有無をチェック
			if (PriceTableStandards.Value.Any())
			{
				// Every existing standard of the target district and year is deleted from both
				// tables before the copied ones are inserted, because single rows cannot be
				// inserted or deleted; with no existing standards the deletes are skipped.
				foreach (YearsListViewModel years in PriceTableStandards.Value)
				{
					// 単価種類（標準歩掛）削除処理実行
					unitPriceKindModel.RemoveUnitPriceKindsToPriceTableStandards(SelectedUnitPriceDistrict.Value.Key, SelectedUnitPriceYears.Value.Year, SelectedUnitPriceYears.Value.Month, SelectedUnitPriceYears.Value.Revision, years.Year, years.Month, years.Revision);
					// 単価種類（標準歩掛）削除処理実行（積算基準4.0対応）
					unitPriceKindModel.RemoveUnitPriceKindsToPriceTables(SelectedUnitPriceDistrict.Value.Key, SelectedUnitPriceYears.Value.Year, SelectedUnitPriceYears.Value.Month, SelectedUnitPriceYears.Value.Revision, years.Year, years.Month, years.Revision);
				}
			}

			// 標準歩掛のコピー
			Boolean isDefault = true;
			// Inserts one row per copied standard under the target district and year. isDefault
			// starts true and is cleared after the first row, so with copied years [A, B, C] only
			// A is stored with IsDefault set.
			foreach (YearsListViewModel years in CopyDatas.CopyPriceTableStandards)
			{
				// 単価種類（標準歩掛）Insert
				UnitPriceKindToPriceTableStandardDBEntity entity = new UnitPriceKindToPriceTableStandardDBEntity();
				entity.UnitPriceDistrictCode = SelectedUnitPriceDistrict.Value.Key;
				entity.UnitPriceYear = SelectedUnitPriceYears.Value.Year;
				entity.UnitPriceMonth = SelectedUnitPriceYears.Value.Month;
				entity.UnitPriceRevision = SelectedUnitPriceYears.Value.Revision;
				entity.PriceTableStandardYear = years.Year;
				entity.PriceTableStandardMonth = years.Month;
				entity.PriceTableStandardRevision = years.Revision;
				// 先頭のアイテムのIsDefaultをオンにする
				entity.IsDefault = isDefault;
				isDefault = false;

				unitPriceKindModel.EntryUnitPriceKindsToPriceTableStandards(entity);
			}
			// 貼り付け対象の標準歩掛を再取得する
			GetUnitPriceKindsToPriceTableStandards();

			// 標準歩掛に保存済みの標準歩掛情報を再登録
			PriceTableStandards.Value = new ObservableCollection<YearsListViewModel>();
			// After the reload the in-memory list is rebuilt from the snapshot, so the tab shows
			// the copied years in their copied order.
			if (CopyDatas.CopyPriceTableStandards != null)
			{
				foreach (YearsListViewModel model2 in CopyDatas.CopyPriceTableStandards)
				{
					PriceTableStandards.Value.Add(model2);
				}
			}

			// 典型単価コード設定テーブルに登録されている単価一覧と、コピー対象の標準歩掛一覧からデータのみ差し替える
			AllRegisteredPriceTableStandards.Value = new ObservableCollection<UnitPriceKindToPriceTableListItemViewModel>();
			// Detail rows are taken from the snapshot as they are, keeping their own standard
			// year, month and revision.
			foreach (UnitPriceKindToPriceTableListItemViewModel model in CopyDatas.CopyAllRegisteredPriceTableStandards)
			{
				AllRegisteredPriceTableStandards.Value.Add(model);
			}

			// 経費率を再登録
			RegisteredExpenseKinds.Value = new ObservableCollection<UnitPriceKindToExpenseKindListItemViewModel>();
			foreach (UnitPriceKindToExpenseKindListItemViewModel model in CopyDatas.CopyRegisteredExpenseKinds)
			{
				RegisteredExpenseKinds.Value.Add(model);
			}

			// 公表対象単価を再登録
			RegisteredStackAreas.Value = new ObservableCollection<UnitPriceKindToStackAreaListItemViewModel>();
			foreach (UnitPriceKindToStackAreaListItemViewModel model in CopyDatas.CopyRegisteredStackAreas)
			{
				RegisteredStackAreas.Value.Add(model);
			}

			// 補正係数を再登録
			RegisteredCorrections.Value = new ObservableCollection<YearsListViewModel>();
			foreach (YearsListViewModel model in CopyDatas.CopyRegisteredCorrections)
			{
				RegisteredCorrections.Value.Add(model);
			}

			// 現場閉所・全面通行止め標準を再登録
			RegisteredSiteClosingCorrections.Value = new ObservableCollection<UnitPriceKindToSiteClosingCorrectionListItemViewModel>();
			foreach (UnitPriceKindToSiteClosingCorrectionListItemViewModel model in CopyDatas.CopyRegisteredSiteClosingCorrections)
			{
				RegisteredSiteClosingCorrections.Value.Add(model);
			}

			// 経費率集計対象単価を再登録
			RegisteredExpenseKindAggregates.Value = new ObservableCollection<YearsListViewModel>();
			foreach (YearsListViewModel model in CopyDatas.CopyRegisteredExpenseKindAggregates)
			{
				RegisteredExpenseKindAggregates.Value.Add(model);
			}

			// レポート対象単価を再登録
			RegisteredReports.Value = new ObservableCollection<UnitPriceKindToReportListItemViewModel>();
			foreach (UnitPriceKindToReportListItemViewModel model in CopyDatas.CopyRegisteredReports)
			{
				RegisteredReports.Value.Add(model);
			}

			// 保存処理を実行する
			Entry();
		}

		/// <summary>
		/// 項目上移動処理
		/// </summary>
		private void MoveUp()
		{
			// 選択タブのインデックスで処理を分ける
			// 0:基本単価　1:機械損料　2:標準歩掛
			if (RpTabIndex.Value == 0)
			{
				// Tab 0 moves within RegisteredBasicUnitPrices only; tab 2 also moves the matching
				// detail row; other tabs do nothing. At index 0 the item is already first and
				// stays.
				if (SelectedRegisteredBasicUnitPrice.Value != null)
				{
					int index = RegisteredBasicUnitPrices.Value.IndexOf(SelectedRegisteredBasicUnitPrice.Value);
					// 上端かどうか
					if (index != 0)
					{
						RegisteredBasicUnitPrices.Value.Move(index, index - 1);
					}
				}
			}
			else if (RpTabIndex.Value == 2)
			{
				if (SelectedRegisteredPriceTableStandard.Value != null)
				{
					// 年度テーブルのアイテムを上へ移動させる
					// この時下位テーブルのNoが重複している場合が生じる
					// (Noを登録用のModelクラスへ保持させてそのまま使用している仕様から)
					// 年度と区分の2つで歩掛情報が絶対一意になるためこの時点では問題なしと判断する
					int index = RegisteredPriceTableStandards.Value.IndexOf(SelectedRegisteredPriceTableStandard.Value);
					// 上端かどうか
					if (index != 0)
					{
						RegisteredPriceTableStandards.Value.Move(index, index - 1);
					}

					// 典型単価コード設定テーブルで保持している歩掛情報順に並べたので、同じ順序にする
					List<UnitPriceKindToPriceTableListItemViewModel> itemListByHierarchy = AllRegisteredPriceTableStandards.Value.Where(x =>
						x.PriceTableStandardYear == SelectedRegisteredPriceTableStandard.Value.PriceTableStandardYear
						&& x.PriceTableStandardMonth == SelectedRegisteredPriceTableStandard.Value.PriceTableStandardMonth
						&& x.PriceTableStandardRevision == SelectedRegisteredPriceTableStandard.Value.PriceTableStandardRevision).ToList();

					// 保持している区分階層とこれから並び替えを行う階層で項目を一致させる
					UnitPriceKindToPriceTableListItemViewModel thisitem = itemListByHierarchy.Where(x =>
					x.PriceTableYear == SelectedRegisteredPriceTableStandard.Value.PriceTableYear
					&& x.PriceTableMonth == SelectedRegisteredPriceTableStandard.Value.PriceTableMonth
					&& x.PriceTableRevision == SelectedRegisteredPriceTableStandard.Value.PriceTableRevision
					&& x.DisplayValue == SelectedRegisteredPriceTableStandard.Value.DisplayValue).First();

					// 区分階層の移動を実施
					int itemIndex = itemListByHierarchy.IndexOf(thisitem);
					// The group is every detail row under the same standard year, month and
					// revision; the selected row swaps with the previous row of its group inside
					// the full list. This runs even when the standard year was already first. For
					// [X1, Y1, X2, X3] with X3 selected, Move(3, 2) gives [X1, Y1, X3, X2].
					if (itemIndex != 0)
					{
						UnitPriceKindToPriceTableListItemViewModel previousItem = itemListByHierarchy[itemIndex - 1];
						// Move removes at the first index and inserts at the second, so with a row
						// of another group in between, [X1, Y1, X2] with X2 selected becomes [X2,
						// X1, Y1] after Move(2, 0).
						AllRegisteredPriceTableStandards.Value.Move(AllRegisteredPriceTableStandards.Value.IndexOf(thisitem), AllRegisteredPriceTableStandards.Value.IndexOf(previousItem));
					}
				}
			}
		}

		/// <summary>
		/// 項目下移動処理
		/// </summary>
		private void MoveDown()
		{
			// ※上移動処理と内容は酷似しているので、コメントについては上と差分があるもののみを記述する
			if (RpTabIndex.Value == 0)
			{
				if (SelectedRegisteredBasicUnitPrice.Value != null)
				{
					int index = RegisteredBasicUnitPrices.Value.IndexOf(SelectedRegisteredBasicUnitPrice.Value);

					// The last item cannot move down; Count - 1 is its index.
					if (index != RegisteredBasicUnitPrices.Value.Count - 1)
					{
						RegisteredBasicUnitPrices.Value.Move(index, index + 1);
					}
				}
			}
			else if (RpTabIndex.Value == 2)
			{
				if (SelectedRegisteredPriceTableStandard.Value != null)
				{
					// The standard year moves only when not already last; the detail row move
					// below runs either way.
					int index = RegisteredPriceTableStandards.Value.IndexOf(SelectedRegisteredPriceTableStandard.Value);

					if (index != RegisteredPriceTableStandards.Value.Count - 1)
					{
						RegisteredPriceTableStandards.Value.Move(index, index + 1);
					}

					List<UnitPriceKindToPriceTableListItemViewModel> itemListByHierarchy = AllRegisteredPriceTableStandards.Value.Where(x =>
						x.PriceTableStandardYear == SelectedRegisteredPriceTableStandard.Value.PriceTableStandardYear
						&& x.PriceTableStandardMonth == SelectedRegisteredPriceTableStandard.Value.PriceTableStandardMonth
						&& x.PriceTableStandardRevision == SelectedRegisteredPriceTableStandard.Value.PriceTableStandardRevision).ToList();

					UnitPriceKindToPriceTableListItemViewModel thisitem = itemListByHierarchy.Where(x =>
					x.PriceTableYear == SelectedRegisteredPriceTableStandard.Value.PriceTableYear
					&& x.PriceTableMonth == SelectedRegisteredPriceTableStandard.Value.PriceTableMonth
					&& x.PriceTableRevision == SelectedRegisteredPriceTableStandard.Value.PriceTableRevision
					&& x.DisplayValue == SelectedRegisteredPriceTableStandard.Value.DisplayValue).First();

					int itemIndex = itemListByHierarchy.IndexOf(thisitem);
					// 下端かどうか
					if (itemIndex != itemListByHierarchy.Count() - 1)
					{
						// The end check uses the group's own last row, so a detail row can still
						// move within its group when its standard year is last.
						UnitPriceKindToPriceTableListItemViewModel nextItem = itemListByHierarchy[itemIndex + 1];
						// Moving onto the next row's index places the selected row right after it:
						// for [X1, Y1, X2] with X1 selected, Move(0, 2) gives [Y1, X2, X1].
						AllRegisteredPriceTableStandards.Value.Move(AllRegisteredPriceTableStandards.Value.IndexOf(thisitem), AllRegisteredPriceTableStandards.Value.IndexOf(nextItem));
					}
				}
			}
		}

		/// <summary>
		/// コピーする情報の構造
		/// </summary>
		public struct CopyDatasStruct
		{
			/// <summary>
			/// One snapshot collection per list, filled by Copy and read by Paste;
			/// CopyPriceTableStandards keeps the standard year entries while
			/// CopyAllRegisteredPriceTableStandards keeps the detail rows under them.
			/// </summary>
			public ObservableCollection<UnitPriceKindToBasicUnitPriceListItemViewModel> CopyRegisteredBasicUnitPrices;
			public ObservableCollection<UnitPriceKindToMachineLossListItemViewModel> CopyRegisteredMachineLosses;
			public ObservableCollection<YearsListViewModel> CopyPriceTableStandards;
			public ObservableCollection<UnitPriceKindToPriceTableListItemViewModel> CopyAllRegisteredPriceTableStandards;
			public ObservableCollection<UnitPriceKindToExpenseKindListItemViewModel> CopyRegisteredExpenseKinds;
			public ObservableCollection<UnitPriceKindToStackAreaListItemViewModel> CopyRegisteredStackAreas;
			public ObservableCollection<YearsListViewModel> CopyRegisteredCorrections;
			public ObservableCollection<UnitPriceKindToSiteClosingCorrectionListItemViewModel> CopyRegisteredSiteClosingCorrections;
			public ObservableCollection<YearsListViewModel> CopyRegisteredExpenseKindAggregates;
			public ObservableCollection<UnitPriceKindToReportListItemViewModel> CopyRegisteredReports;
		}
	}
}
