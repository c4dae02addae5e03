/*
 * Turns one catalogue row, reached through a list-item adapter, into a bindable row for the price
 * list. The constructor always copies the identity fields. It copies the price, unit, remarks,
 * date, document and rate only when the entity reports price data; otherwise it fills them with
 * empty strings, the standard price type and a zero rate. It then derives the remarks flag, the
 * stack icon and the recently-stacked flag from those values. It also wires the popup command,
 * which hands this row to its own popup view model when the command runs.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Function.Common.Model;
using Privizo.Function.KisoTankaSentaku.ViewModel;
using Privizo.Core.StackData;
using Privizo.Types;
using System;
using System.Windows.Media;

namespace Privizo.Function.KisoTankaSentaku.Model
{
	/// <summary>
	/// 基礎単価情報データモデルクラス
	/// </summary>
	public class BasicUnitPriceDataModel : BindableBase
	{
		#region プロパティ

		/// <summary>
		/// 基礎単価スタックアイコン
		/// </summary>
		public ReactiveProperty<StackIconType> RpStackIconType { get; set; } = new ReactiveProperty<StackIconType>();

		/// <summary>
		/// 基礎単価直近スタックフラグ
		/// </summary>
		public ReactiveProperty<bool> RpIsRecentStacked { get; } = new ReactiveProperty<bool>(false);

		/// <summary>
		/// 基礎単価コード
		/// </summary>
		public string BasicUnitPriceCode { get; private set; }

		/// <summary>
		/// 基礎単価表示コード
		/// </summary>
		public DisplayCodeDataModel DisplayCodeData { get; private set; }

		/// <summary>
		/// 基礎単価名称
		/// </summary>
		public string BasicUnitPriceName { get; private set; }

		/// <summary>
		/// 基礎単価名称（仮名）
		/// </summary>
		public string BasicUnitPriceNameKana { get; private set; }

		/// <summary>
		/// 基礎単価名称（略称）
		/// </summary>
		public string BasicUnitPriceNameAlias { get; private set; }

		/// <summary>
		/// 基礎単価表示副コード
		/// </summary>
		public string BasicUnitPriceDisplaySubCode { get; private set; }

		/// <summary>
		/// 基礎単価規格名称
		/// </summary>
		public string BasicUnitPriceStandardName { get; private set; }

		/// <summary>
		/// 基礎単価種別
		/// </summary>
		public BasicUnitPriceType BasicUnitPriceType { get; private set; }

		/// <summary>
		/// 単位
		/// </summary>
		public string Unit { get; private set; }

		/// <summary>
		/// 基礎単価（変換元データを保持）
		/// </summary>
		public string BaseUnitPrice { get; }

		/// <summary>
		/// 基礎単価種別（市場単価）
		/// </summary>
		public UnitPriceType UnitPriceType { get; }

		/// <summary>
		/// 単価
		/// </summary>
		public ReactiveProperty<string> RpUnitPrice { get; } = new ReactiveProperty<string>();

		/// <summary>
		/// 単価の色
		/// </summary>
		public ReactiveProperty<Brush> RpUnitPriceColor { get; } = new ReactiveProperty<Brush>(Brushes.Black);

		/// <summary>
		/// 単価入力フラグ
		/// </summary>
		public ReactiveProperty<bool> RpIsInputUnitPrice { get; } = new ReactiveProperty<bool>(false);

		/// <summary>
		/// 備考
		/// </summary>
		public string Remarks { get; private set; }

		/// <summary>
		/// 備考が入力されている場合有効
		/// </summary>
		public bool IsRemarksVisible { get; private set; }

		/// <summary>
		/// 更新日
		/// </summary>
		public string UpdateDate { get; private set; }

		/// <summary>
		/// ノード番号
		/// </summary>
		public long Node { get; private set; }

		/// <summary>
		/// 文書
		/// </summary>
		public string Document { get; private set; }

		/// <summary>
		/// 選択単価
		/// </summary>
		public string SelectionUnitPrice { get; }

		/// <summary>
		/// 基礎単価抽出区分コード
		/// </summary>
		public string BasicUnitPriceAggregateCategoryCode { get; }

		/// <summary>
		/// 基礎単価階層化区分
		/// </summary>
		public BasicUnitPriceHierarchyCategoryType HierarchyCategoryType { get; }

		/// <summary>
		/// 基礎単価年
		/// </summary>
		public string Year { get; }

		/// <summary>
		/// 基礎単価月
		/// </summary>
		public string Month { get; }

		/// <summary>
		/// 基礎単価改訂
		/// </summary>
		public short Revision { get; }

		/// <summary>
		/// 基礎単価区分コード
		/// </summary>
		public string PriceCategoryCode { get; internal set; }

		/// <summary>
		/// 賃料率
		/// </summary>
		private readonly decimal rate;
		/// <summary>
		/// Get-only over a readonly field, so the value is fixed at construction: the entity's rate
		/// when price data exists, otherwise 0.
		/// </summary>
		public decimal Rate
		{
			get { return this.rate; }
		}


		/// <summary>
		/// 基礎単価情報
		/// </summary>
		public BasicUnitPriceInformationEntity BasicUnitPriceInformation { get; }

		/// <summary>
		/// 未登録の基礎単価覧有効フラグ
		/// </summary>
		public ReactivePropertySlim<bool> RpIsUnusedRegistrationBasicUnitPrice { get; } = new ReactivePropertySlim<bool>(false);

		/// <summary>
		/// Each execution runs OpenedInformationPopup, which is subscribed at the end of the
		/// constructor, and passes this row to InformationPopupViewModelObj again.
		/// </summary>
		public ReactiveCommand RcOpenedInformationPopup { get; } = new ReactiveCommand();

		/// <summary>
		/// Created together with the row and never replaced by the code shown, so every opening of
		/// this row's popup refreshes the same instance.
		/// </summary>
		public InformationPopupViewModel InformationPopupViewModelObj { get; private set; } = new InformationPopupViewModel();

		#endregion プロパティ

		#region コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public BasicUnitPriceDataModel(BasicUnitPriceListItemAdapter adapter)
		{
			// Both the adapter and its BasicUnitPrice must be non-null; either one missing throws
			// ArgumentNullException with no parameter name.
			if (adapter == null)
			{
				throw new ArgumentNullException();
			}

			var basicUnitPrice = adapter.BasicUnitPrice ?? throw new ArgumentNullException();

			this.BasicUnitPriceInformation = basicUnitPrice.BasicUnitPriceInformation;
			this.HierarchyCategoryType = basicUnitPrice.HierarchyCategoryType;
			this.Year = basicUnitPrice.BasicUnitPriceYear;
			this.Month = basicUnitPrice.BasicUnitPriceMonth;
			this.Revision = basicUnitPrice.BasicUnitPriceRevision;
			this.PriceCategoryCode = basicUnitPrice.BasicUnitPriceCategoryCode;

			this.BasicUnitPriceCode = basicUnitPrice.BasicUnitPriceCode;
			// The display sub code is kept only for registered basic unit prices, and every other
			// hierarchy category shows it blank. BasicUnitPriceDisplaySubCode, set below, still
			// holds the raw sub code whatever the category is.
			this.DisplayCodeData = new DisplayCodeDataModel()
			{
				DisplayCode = basicUnitPrice.DisplayCode,
				DisplaySubCode = (this.HierarchyCategoryType == BasicUnitPriceHierarchyCategoryType.RegistrationBasicUnitPrice)
					? basicUnitPrice.DisplaySubCode
					: string.Empty,
			};
			this.BasicUnitPriceName = basicUnitPrice.Name;
			this.BasicUnitPriceNameKana = basicUnitPrice.NameKana;
			this.BasicUnitPriceNameAlias = basicUnitPrice.NameAlias;
			this.BasicUnitPriceStandardName = basicUnitPrice.StandardName;
			this.BasicUnitPriceType = basicUnitPrice.BasicUnitPriceType;
			this.BasicUnitPriceDisplaySubCode = basicUnitPrice.DisplaySubCode;

			// 基礎単価本体。
			if (basicUnitPrice.HasBasicUnitPriceData)
			{
				// BaseUnitPrice and RpUnitPrice start from the same UnitPrice text. BaseUnitPrice
				// is get-only and keeps the source value, while RpUnitPrice can change through
				// binding.
				this.BasicUnitPriceAggregateCategoryCode = basicUnitPrice.AggregateCategoryCode;
				this.Unit = basicUnitPrice.Unit;
				this.BaseUnitPrice = basicUnitPrice.UnitPrice.ToString();
				this.UnitPriceType = basicUnitPrice.UnitPriceType;
				this.RpUnitPrice.Value = basicUnitPrice.UnitPrice.ToString();
				this.Remarks = basicUnitPrice.Remarks;
				// Formatted here into year, month and day with Japanese unit characters, so the
				// view gets a finished string rather than a DateTime.
				this.UpdateDate = basicUnitPrice.UpdateDate.ToString("yyyy年MM月dd日");
				this.Document = basicUnitPrice.Document;
				this.SelectionUnitPrice = basicUnitPrice.SelectionUnitPrice;

				this.rate = basicUnitPrice.Rate;
			}
			else
			{
				// Rows without price data get empty strings instead of nulls, so bound cells show
				// blank. The price type falls back to StandardUnitPrice.
				this.BasicUnitPriceAggregateCategoryCode = string.Empty;
				this.Unit = string.Empty;
				this.BaseUnitPrice = string.Empty;
				this.UnitPriceType = UnitPriceType.StandardUnitPrice;
				this.RpUnitPrice.Value = string.Empty;
				this.Remarks = string.Empty;
				this.UpdateDate = string.Empty;
				this.Document = string.Empty;
				this.SelectionUnitPrice = string.Empty; ;

				this.rate = 0;
			}

			// Has to come after both branches have assigned Remarks; remarks that are only
			// whitespace count as absent.
			this.IsRemarksVisible = !string.IsNullOrWhiteSpace(this.Remarks);
			this.Node = basicUnitPrice.Node;

			// Has to come after HierarchyCategoryType and BasicUnitPriceType are set, because
			// GetStackIconType reads both of them, and IsSystemUnitPrice as well for other
			// categories.
			this.RpStackIconType.Value = this.GetStackIconType();
			// The adapter turns a null stacked time into DateTime.MinValue, so any other value
			// means the row has been stacked before.
			this.RpIsRecentStacked.Value = (adapter.LatestStackedDateTime != DateTime.MinValue);

			RcOpenedInformationPopup.Subscribe(OpenedInformationPopup);
		}

		#endregion コンストラクタ

		#region 基礎単価データ取得

		/// <summary>
		/// システム機能の施工単価かどうか
		/// </summary>
		/// <returns>システム機能の施工単価かどうか</returns>
		public bool IsSystemUnitPrice()
			=> this.BasicUnitPriceType switch
			{
				BasicUnitPriceType.SundryExpenseRate => true,
				BasicUnitPriceType.SundryExpenseRateRound => true,
				BasicUnitPriceType.SundryExpenseRound => true,
				BasicUnitPriceType.Memo => true,
				BasicUnitPriceType.BusinessLossPrevention => true,
				BasicUnitPriceType.TemporaryCost => true,
				_ => false
			};

		#endregion 基礎単価データ取得

		#region  スタックアイコン取得

		/// <summary>
		/// スタックアイコン種別取得処理
		/// </summary>
		/// <returns>アイコン区分</returns>
		private StackIconType GetStackIconType()
			=> this.HierarchyCategoryType switch
			{
				BasicUnitPriceHierarchyCategoryType.RegistrationBasicUnitPrice => StackIconType.RegistrationBasicUnitPrice,
				BasicUnitPriceHierarchyCategoryType.OriginalBasicUnitPrice => StackIconType.OriginalBasicUnitPrice,
				_ => this.IsSystemUnitPrice() ? StackIconType.SystemUnitPrice : StackIconType.BasicUnitPrice,
			};

		#endregion  スタックアイコン取得


		/// <summary>
		/// Passes the whole row, so the popup view model reads its fields from this instance.
		/// </summary>
		private void OpenedInformationPopup()
		{
			this.InformationPopupViewModelObj.GetInformation(this);
		}

	}
}
