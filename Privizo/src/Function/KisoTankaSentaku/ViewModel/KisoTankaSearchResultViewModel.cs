/*
 * Runs keyword searches for base unit prices on a background task, optionally narrowed to the
 * selected category node, then filters the results and shows them 100 per page. A change of the
 * selected node id, a confirmed filter dialog, or the base class's search trigger all lead to
 * SearchKisoTanka. That method trims the word and either leaves search mode or starts
 * ExecuteSearch. Each new search cancels the shared CancellationTokenSource and replaces it with a
 * fresh one. Switching the view type to the search-result view copies the last selected category
 * item's node id, which in turn restarts the search.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interactivity;
using Prism.Commands;
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Common;
using Privizo.Function.KisoTankaSentaku.Model;
using Privizo.Types;
using Privizo.Model.OriginalMaterial;

namespace Privizo.Function.KisoTankaSentaku.ViewModel
{
	internal class KisoTankaSearchResultViewModel : KisoTankaSentakuViewModelBase
	{
		#region プロパティ

		public ReactivePropertySlim<bool> RpIsBusy { get; } = new ReactivePropertySlim<bool>(false);

		/// <summary>
		/// The mode omits DistinctUntilChanged, so assigning the same node id again still raises
		/// PropertyChanged and reruns the search. A value of -1 makes CreateSearchData search
		/// without a category.
		/// </summary>
		public ReactivePropertySlim<long> RpSelectItemNodeId { get; } = new ReactivePropertySlim<long>(0L, ReactivePropertyMode.RaiseLatestValueOnSubscribe);

		/// <summary>
		/// Replaced on every search in CreateSearchData and cancelled on Dispose.
		/// </summary>
		private CancellationTokenSource CancellationTokenSource { get; set; } = new CancellationTokenSource();

		#endregion

		#region Construction/Destruction

		public KisoTankaSearchResultViewModel()
		{
			// In the designer no handlers are attached and paging is left unset.
			if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(new System.Windows.DependencyObject())) { return; }

			RpSearchManager.PropertyChanged += RpSearchManager_PropertyChanged;
			RpSelectItemNodeId.PropertyChanged += RpSelectHierarchyCategoryItem_PropertyChanged;
			this.InitializePaging();
		}

		private void RpSelectHierarchyCategoryItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			this.RpSearchManager.Value.SelectItemNodeId = RpSelectItemNodeId.Value;
			this.SearchKisoTanka();
		}

		protected override void SearchKisoTanka()
		{
			// The trimmed word is written back, so a word made only of whitespace counts as empty
			// and ends search mode instead of searching.
			this.RpSearchManager.Value.RpSearchWord.Value = this.RpSearchManager.Value.RpSearchWord.Value.Trim();
			if (string.IsNullOrEmpty(this.RpSearchManager.Value.RpSearchWord.Value))
			{
				// Passes the first selected price, or null when nothing is selected.
				this.RpSearchManager.Value.ExitSearch(this.RpSelectedBasicUnitPrices.Value.FirstOrDefault());
			}
			else
			{
				this.ExecuteSearch();
			}
		}
		protected override void ClearSearchWord()
		{
			RpSearchManager.Value.ExitSearch(this.RpSelectedBasicUnitPrices.Value.FirstOrDefault());
		}

		protected override void ShowFilterEditWindow()
		{
			var result = this.RpSearchManager.Value.ShowFilterSelectView();
			// The dialog result is a nullable bool, so a closed or cancelled dialog (false or
			// null) does not search.
			if (result == true)
			{
				this.SearchKisoTanka();
			}
		}

		private async void ExecuteSearch()
		{
			string searchWord = this.RpSearchManager.Value.RpSearchWord.Value;
			if (string.IsNullOrEmpty(searchWord))
			{
				throw new Exception("入力値無しの検索不可");
			}

			// The list and paging are cleared before awaiting, so the old results are gone while
			// busy. RpIsListEmpty stays false during the search.
			this.RpIsBusy.Value = true;
			this.RpBasicUnitPrices.Value = Enumerable.Empty<Privizo.Core.StackData.BasicUnitPriceHeaderEntity>();
			this.SetPage();
			this.RpIsListEmpty.Value = false;

			var resultList = Enumerable.Empty<Privizo.Core.StackData.BasicUnitPriceHeaderEntity>();
			var searchToken = CancellationToken.None;
			try
			{
				var searchTask = this.CreateSearchData(searchWord);
				searchToken = this.CancellationTokenSource.Token;
				resultList = await searchTask;
			}
			catch (Exception ex)
			{
				// A cancelled search is swallowed and leaves resultList empty. Other errors are
				// rethrown from this async void method.
				if (!(ex is OperationCanceledException))
				{
					System.Console.WriteLine(ex.Message);
					throw ex;

				}
			}

			if (!searchToken.IsCancellationRequested)
			{
				this.RpIsBusy.Value = false;
				this.RpBasicUnitPrices.Value = resultList;
				this.SetPage();
				this.RpIsListEmpty.Value = !resultList.Any();
			}
		}
		private Task<IEnumerable<Core.StackData.BasicUnitPriceHeaderEntity>> CreateSearchData(string searchWord)
		{
			// Both values are read on the calling thread before Task.Run, so later changes do not
			// affect this search.
			var viewMode = this.RpSearchManager.Value.RpSelectBasicUnitPriceCategory.Value;
			var node = this.RpSelectItemNodeId.Value;

			// Cancels any search still running before a new token is issued.
			this.CancellationTokenSource?.Cancel();
			this.CancellationTokenSource?.Dispose();
			this.CancellationTokenSource = new CancellationTokenSource();
			var cancellationToken = this.CancellationTokenSource.Token;

			// Passing the token means a search cancelled before it starts ends as a cancelled
			// task. Awaiting it then throws OperationCanceledException.
			return Task.Run(() =>
			{
				IEnumerable<Core.StackData.BasicUnitPriceHeaderEntity> resultList;
				// With no category or a node of -1, the keyword is searched across all prices.
				if (viewMode == null || node == -1)
				{
					resultList = Privizo.Core.CoreContext.Construction.BasicUnitPriceAccessor.GetBasicUnitPriceListBySearch(searchWord, cancellationToken);
				}
				else
				{
					var type = viewMode.HierarchyCategoryType;
					var category = viewMode.ToBasicUnitPriceCategoryEntity();

					resultList = Privizo.Core.CoreContext.Construction.BasicUnitPriceAccessor.GetBasicUnitPriceListBySearch(type, category, node, searchWord, cancellationToken);
				}

				if (cancellationToken.IsCancellationRequested)
				{
					return Enumerable.Empty<Core.StackData.BasicUnitPriceHeaderEntity>();
				}

				// When choosing substitute materials, only these seven price types are kept.
				// ToArray runs the filter now, on the background thread.
				if (this.RpIsSelectDaikaMaterial.Value)
				{
					resultList = resultList
					.Where(x =>
					{
						switch (x.BasicUnitPriceType)
						{
							case BasicUnitPriceType.BasicUnitPrice:
								return true;
							case BasicUnitPriceType.Loss:
								return true;
							case BasicUnitPriceType.LaborCost:
								return true;
							case BasicUnitPriceType.RentMachine:
								return true;
							case BasicUnitPriceType.RentMaterial:
								return true;
							case BasicUnitPriceType.MachineLoss:
								return true;
							case BasicUnitPriceType.Material:
								return true;
							default:
								return false;
						}
					}).ToArray();

				}

				return this.RpSearchManager.Value.GetFilteredBasicUnitPrices(resultList);
			}, cancellationToken);
		}

		private void RpSearchManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Attaches the view-type handler to the manager's current RpViewType.
			this.RpSearchManager.Value.RpViewType.PropertyChanged += this.RpViewType_PropertyChanged;
		}

		private void RpViewType_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var viewType = this.RpSearchManager.Value.RpViewType.Value;
			switch (viewType)
			{
				case Model.SearchManager.TypeView.KISOTANKA_SENTAKU:
					break;
				case Model.SearchManager.TypeView.KISOTANKA_KENSAKUKEKKA:
					HierarchyCategoryItem item = this.RpSearchManager.Value.SelectedItemArray?.LastOrDefault();
					// Uses the node of the last selected category item, or 0 when there is none.
					this.RpSelectItemNodeId.Value = item?.Node ?? 0;
					break;
				default:
					// Any view type other than the two above throws.
					throw new Exception();
			}
		}

		/// <summary>
		/// Example: 250 results give maxPageIndex (249/100)+1 = 3. Page 2 shows rows 201–250 with
		/// previous enabled and next disabled, while page 0 shows rows 1–100.
		/// </summary>
		protected override void SetPage(int targetPageIndex = 0, long targetNode = 0)
		{
			if (this.RpBasicUnitPrices.Value == null || !this.RpBasicUnitPrices.Value.Any())
			{
				this.InitializePaging();
				return;
			}

			int total = this.RpBasicUnitPrices.Value.Count();
			this.RpBasicUnitPriceCount.Value = total;
			int maxPageIndex = (total - 1) / DisplayTableCount + 1;
			if (targetPageIndex < 0 || targetPageIndex >= maxPageIndex)
			{ throw new Exception($"指定ページ無し {targetPageIndex}page"); }

			// Items are reordered by the recent-use stack before paging, so page slices follow
			// that order.
			var items = App.PrivizoMainWindowViewModel.BasicUnitPriceRecentStackOrderer.GetOrderedItems(this.RpBasicUnitPrices.Value, true);

			int min;
			int max;
			(min, max) = targetPageIndex == 0
				? (1, Math.Min(total, DisplayTableCount))
				: (targetPageIndex * DisplayTableCount + 1, Math.Min(total, (targetPageIndex + 1) * DisplayTableCount));

			this.RpCurrentPageIndex.Value = targetPageIndex;
			this.RpBasicUnitPriceCountFrom.Value = min;
			this.RpBasicUnitPriceCountTo.Value = max;
			this.RpHasPreviousList.Value = min > DisplayTableCount;
			this.RpHasNextList.Value = max < total;

			this.RpDisplayBasicUnitPrices.Value = items
				.Skip(targetPageIndex * DisplayTableCount)
				.Take(DisplayTableCount)
				.Select(x =>
				{
					return new BasicUnitPriceDataModel(x);
				})
				.ToArray();

			this.SetIsUnusedRegistrationBasicUnitPriceParam();
			// The page is non-empty after the checks above, and its first row becomes the
			// selection.
			this.RpSelectedBasicUnitPrices.Value = new BasicUnitPriceDataModel[] { this.RpDisplayBasicUnitPrices.Value.First() };

			ScrollToSelectedRowRequest.Raise(null);
		}

		protected override void AddDaikaMaterial()
		{
			var list = this.RpSelectedBasicUnitPrices.Value;
			if (list != null && list.Any())
			{
				// System unit prices and codes already in RegistedMaterialList are dropped from
				// registration.
				var candidate = list
					.Where(x => (
						(x.RpStackIconType.Value != StackIconType.SystemUnitPrice) &&
						!this.RegistedMaterialList.Contains(x.BasicUnitPriceCode) //既に登録されている資材コードは登録候補から除外する
						));
				if (candidate.Any())
				{
					var target = this.RpMaterialTargetInfo.Value;
					OriginalMaterialDBManager.Regist(target.Item1, target.Item2, target.Item3, candidate);
				}
				else
				{
					// When nothing qualifies, the window stays open and the target info is kept.
					return;
				}
			}

			// Reached after registering or when nothing was selected. Either way the target is
			// reset and the window closes.
			this.RpMaterialTargetInfo.Value = (string.Empty, string.Empty, string.Empty);
			this.WindowClose();
		}
		#endregion

		#region Dispose

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing)
			{
				// Cancels any running search and detaches the handlers added in the constructor
				// and in RpSearchManager_PropertyChanged.
				this.CancellationTokenSource?.Cancel();
				this.CancellationTokenSource?.Dispose();
				this.RpSearchManager.Value.RpViewType.PropertyChanged -= this.RpViewType_PropertyChanged;
				this.RpSearchManager.PropertyChanged -= this.RpSearchManager_PropertyChanged;
			}
		}
		#endregion
	}
}
