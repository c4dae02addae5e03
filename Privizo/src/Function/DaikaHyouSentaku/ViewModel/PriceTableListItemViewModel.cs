/*
 * Wraps one row of the price table list for binding. The constructor takes the price table from an
 * adapter and copies its keys and texts into read-only properties. It also formats the update
 * date, statement year-month and display name, and marks whether the row was stacked recently. The
 * row owns a detail popup view model that is filled from this row each time the popup command
 * runs. It can also turn itself back into the list value and standard category entities.
 */
using System;
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Function.DaikaHyouSentaku.Model.Entities;
using Privizo.Elements;
using Privizo.Function.Common.ViewModel;
using Privizo.Core.StackData;
using Privizo.Core.Entities;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.ScreenSources;
using System.Windows;
using Privizo.Types;
using Privizo.Common.Converter;
using static Privizo.Function.DaikaHyouSentaku.ViewModel.Utilities.BreadCrumbsUtility;
using ActiproSoftware.Windows.Controls;
using System.Windows.Controls;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;

namespace Privizo.Function.DaikaHyouSentaku.ViewModel
{
	/// <summary>
	/// 代価表一覧のビューモデルクラス
	/// </summary>
	public class PriceTableListItemViewModel : BindableBase
	{
		/// <summary>
		/// 最近スタックされたものかどうかの通知クラスを取得
		/// </summary>
		public ReactiveProperty<bool> RpIsRecentStacked { get; } = new ReactiveProperty<bool>(false);
		
		/// <summary>
		/// 代価表年を取得
		/// </summary>
		public string PriceTableYear { get; }

		/// <summary>
		/// 代価表月を取得
		/// </summary>
		public string PriceTableMonth { get; }

		/// <summary>
		/// 代価表版を取得
		/// </summary>
		public short PriceTableRevision { get; }

		/// <summary>
		/// 代価表発注者コードを取得
		/// </summary>
		public string PriceTableOrdererCategoryCode { get; }

		/// <summary>
		/// 代価表規格区分コードを取得
		/// </summary>
		public string PriceTableStandardCategoryCode { get; }

		/// <summary>
		/// 代価表ノードを取得
		/// </summary>
		public long Node { get; }

		/// <summary>
		/// 代価表要素種別を取得
		/// </summary>
		public PriceTableElementType ElementType { get; }

		/// <summary>
		/// 代価表コードを取得
		/// </summary>
		public string PriceTableCode { get; }

		/// <summary>
		/// 代価表表示コードを取得
		/// </summary>
		public string PriceTableDisplayCode { get; }

		/// <summary>
		/// 代価表名を取得
		/// </summary>
		public string PriceTableName { get; }

		/// <summary>
		/// 代価表規格を取得
		/// </summary>
		public string PriceTableStandardName { get; }

		/// <summary>
		/// 代価表単位を取得
		/// </summary>
		public string Unit { get; }

		/// <summary>
		/// 代価表備考を取得
		/// </summary>
		public string Remarks { get; }

		/// <summary>
		/// 代価表ドキュメントを取得
		/// </summary>
		public string Document { get; }

		/// <summary>
		/// 代価表備考が存在するかどうか
		/// </summary>
		public bool IsExistsRemarks { get; }

		/// <summary>
		/// 更新日付を取得
		/// </summary>
		public string UpdateDate { get; }

		/// <summary>
		/// 公表年月を取得
		/// </summary>
		public string StatementYearMonth { get; }

		/// <summary>
		/// 代価表表示名を取得
		/// </summary>
		public string PriceTableDisplayName { get; }

		/// <summary>
		/// 代価表カナ名を取得
		/// </summary>
		public string PriceTableKanaName { get; }

		/// <summary>
		/// 代価表別名を取得
		/// </summary>
		public string PriceTableAliasName { get; }

		/// <summary>
		/// 代価表種別を取得
		/// </summary>
		public PriceTableType PriceTableType { get; }

		/// <summary>
		/// 代価表が独自かどうかを取得　規格区分不一致を表示するかどうかを判断するため使用
		/// </summary>
		public bool IsOriginal
		{
			// True only for the three original element types; the standard and special types give
			// false.
			get
			{
				return
					ElementType == PriceTableElementType.OriginalYardstick ||
					ElementType == PriceTableElementType.OriginalMachineOperation ||
					ElementType == PriceTableElementType.OriginalConstructionPackage;
			}
		}

		/// <summary>
		/// 詳細ポップアップを開く際使用するコマンドを取得
		/// </summary>
		public ReactiveCommand RcOpenedInformationPopup { get; } = new ReactiveCommand();

		/// <summary>
		/// 詳細ポップアップバインド用クラスを取得
		/// </summary>
		public PriceTableInformationPopupViewModel InformationPopupViewModelObj { get; private set; } = new PriceTableInformationPopupViewModel();

		/// <summary>
		/// 選択された代価表の規格の年を取得　規格区分不一致を表示するかどうかを判断するため使用
		/// </summary>
		private YearMonthRevisionListItemViewModel SelectedPriceTableStandardYear { get; }

		/// <summary>
		/// 代価表一覧のビューモデルオブジェクトを初期化します
		/// </summary>
		/// <param name="adapter">代価表一覧表示用アダプタ</param>
		/// <param name="selectedPriceTableStandardYear">選ばれた規格年</param>
		public PriceTableListItemViewModel(
			PriceTableListItemAdapter adapter,
			YearMonthRevisionListItemViewModel selectedPriceTableStandardYear)
		{
			//引数確認
			if (adapter == null) throw new ArgumentNullException();
			// Both a null adapter and an adapter without a price table are rejected before any
			// property is set.
			var priceTable = adapter.PriceTable ?? throw new ArgumentNullException();

			//バインド対象の値を設定していく
			PriceTableYear = priceTable.Year;
			PriceTableMonth = priceTable.Month;
			PriceTableRevision = priceTable.Revision;
			PriceTableOrdererCategoryCode = priceTable.OrdererCategoryCode;
			PriceTableStandardCategoryCode = priceTable.StandardCategoryCode;
			Node = priceTable.Node;
			ElementType = priceTable.ElementType;
			PriceTableCode = priceTable.PriceTableCode;
			PriceTableDisplayCode = priceTable.DisplayCode;
			PriceTableName = priceTable.Name;
			PriceTableStandardName = priceTable.StandardName;
			Unit = priceTable.Unit;
			Remarks = priceTable.Remarks;
			PriceTableKanaName = priceTable.NameKana;
			PriceTableAliasName = priceTable.NameAlias;
			PriceTableType = priceTable.PriceTableType;
			// An empty document is stored as a dash, so later consumers such as the popup always
			// see a non-empty value.
			Document = string.IsNullOrEmpty(priceTable.Document) ? "-" : priceTable.Document;

			//データの整形
			UpdateDate = priceTable.UpdateDate.ToString("yyyy年MM月dd日") ?? string.Empty;
			// Like the update date above, the statement year-month is stored only as display text
			// made by GetDisplayJapaneseCalendarYear; ToPriceTableListValueEntity later passes on
			// these formatted strings.
			StatementYearMonth = FormatConverter.GetDisplayJapaneseCalendarYear(priceTable.StatementYearMonth);
			// IsExistsRemarks is false for null or empty remarks but true for remarks made only of
			// spaces.
			IsExistsRemarks = (!string.IsNullOrEmpty(Remarks));
			// The display name is empty unless the table has price table data and a non-default
			// type. For example, a table with data and a non-default type shows that type's
			// display name, while the same table without data shows nothing.
			PriceTableDisplayName = (priceTable.HasPriceTableData) ?
				(priceTable.PriceTableType == PriceTableType.Default) ?
					string.Empty :
					priceTable.PriceTableType.GetDisplayName() :
					string.Empty;

			// A latest stacked time equal to DateTime.MinValue counts as never stacked; any other
			// time marks the row as recently stacked.
			RpIsRecentStacked.Value = adapter.LatestStackedDateTime != DateTime.MinValue;

			//一致確認の値はこちらで持っておく
			SelectedPriceTableStandardYear = selectedPriceTableStandardYear;

			//値の紐付けを行う
			RcOpenedInformationPopup.Subscribe(OpenedInformationPopup);
		}

		/// <summary>
		/// メモリ上に蓄積する前に代価表一覧アイテムのエンティティに変換します
		/// </summary>
		/// <returns>代価表一覧アイテムのエンティティ</returns>
		public PriceTableListValueEntity ToPriceTableListValueEntity()
		{
			// Builds the entity from the stored properties, so the update date and statement
			// year-month arrive as the formatted texts made in the constructor.
			return new PriceTableListValueEntity(
				ElementType,
				Node,
				PriceTableCode,
				PriceTableDisplayCode,
				PriceTableName,
				PriceTableStandardName,
				Unit,
				Remarks,
				UpdateDate,
				StatementYearMonth
			);
		}

		/// <summary>
		/// 標準区分一覧アイテムのエンティティに変換します
		/// </summary>
		/// <returns>標準区分一覧アイテムのエンティティ</returns>
		public StandardCategoryEntity ToStandardCategoryEntity()
		{
			// Carries the five key fields that identify the table's standard category: year,
			// month, revision, orderer code and standard code.
			return new StandardCategoryEntity(
				PriceTableYear,
				PriceTableMonth,
				PriceTableRevision,
				PriceTableOrdererCategoryCode,
				PriceTableStandardCategoryCode);
		}

		/// <summary>
		/// ポップアップが開かれた場合
		/// </summary>
		private void OpenedInformationPopup()
		{
			// The popup is refreshed from this row's current properties on every command
			// execution, not once at construction.
			InformationPopupViewModelObj.GetInformation(this);
		}
	}
}
