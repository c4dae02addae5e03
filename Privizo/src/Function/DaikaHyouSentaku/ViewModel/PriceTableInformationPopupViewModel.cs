/*
 * Fills a price table detail popup from one price table list item. GetInformation copies the
 * item's text fields into bindable properties, replacing empty ones with a dash. It then builds a
 * location string from the current construction through LocationUtility and GetLocationText.
 * Finally it switches on the element type to decide which of the kana name, alias name, document
 * and price table type rows are visible. The view binds to the Rp properties, which start as empty
 * strings and visible flags, and each call overwrites the state left by the previous one.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Core.Entities.Location;
using Privizo.Function.DaikaHyouSentaku.Model.Entities;
using Privizo.Model.Location.Utilities;
using Privizo.Types;
using System.Text;

namespace Privizo.Function.DaikaHyouSentaku.ViewModel
{
	/// <summary>
	/// 代価表情報ポップアップのビューモデルクラス
	/// </summary>
	public class PriceTableInformationPopupViewModel : BindableBase
	{
		/// <summary>
		/// 代価表コードのバインド用コレクションを取得
		/// </summary>
		public ReactivePropertySlim<string> RpDisplayCode { get; private set; } = new ReactivePropertySlim<string>(
			string.Empty);

		/// <summary>
		/// 代価表名のバインド用コレクションを取得
		/// </summary>
		public ReactivePropertySlim<string> RpName { get; private set; } = new ReactivePropertySlim<string>(string.Empty);

		/// <summary>
		/// 代価表カナ名の可視状態のバインド用コレクションを取得
		/// </summary>
		public ReactivePropertySlim<bool> RpIsVisibilityNameKana { get; private set; } = new ReactivePropertySlim<bool>(true);

		/// <summary>
		/// 代価表カナ名のバインド用コレクションを取得
		/// </summary>
		public ReactivePropertySlim<string> RpNameKana { get; private set; } = new ReactivePropertySlim<string>(string.Empty);

		/// <summary>
		/// 代価表別名の可視状態のバインド用コレクションを取得
		/// </summary>
		public ReactivePropertySlim<bool> RpIsVisibilityNameAlias { get; private set; } = new ReactivePropertySlim<bool>(true);

		/// <summary>
		/// 代価表別名のバインド用コレクションを取得
		/// </summary>
		public ReactivePropertySlim<string> RpNameAlias { get; private set; } = new ReactivePropertySlim<string>(string.Empty);

		/// <summary>
		/// 規格名のバインド用コレクションを取得
		/// </summary>
		public ReactivePropertySlim<string> RpStandardName { get; private set; } = new ReactivePropertySlim<string>(string.Empty);

		/// <summary>
		/// 単位のバインド用コレクションを取得
		/// </summary>
		public ReactivePropertySlim<string> RpUnit { get; private set; } = new ReactivePropertySlim<string>(string.Empty);

		/// <summary>
		/// 代価表種別の可視状態のバインド用コレクションを取得
		/// </summary>
		public ReactivePropertySlim<bool> RpIsVisibilityPriceTableType { get; private set; } = new ReactivePropertySlim<bool>(true);

		/// <summary>
		/// 代価表種別のバインド用コレクションを取得
		/// </summary>
		public ReactivePropertySlim<PriceTableType> RpPriceTableType { get; private set; } = new ReactivePropertySlim<PriceTableType>(PriceTableType.Default);

		/// <summary>
		/// 更新日のバインド用コレクションを取得
		/// </summary>
		public ReactivePropertySlim<string> RpUpdateDate { get; private set; } = new ReactivePropertySlim<string>(string.Empty);

		/// <summary>
		/// 公表年月のバインド用コレクションを取得
		/// </summary>
		public ReactivePropertySlim<string> RpStatmentYearMonth { get; private set; } = new ReactivePropertySlim<string>(string.Empty);
		
		/// <summary>
		/// 公表年月の可視状態のバインド用コレクションを取得
		/// </summary>
		public ReactivePropertySlim<bool> RpIsVisibilityStatmentYearMonth { get; private set; } = new ReactivePropertySlim<bool>(true);

		/// <summary>
		/// 文書の可視状態のバインド用コレクションを取得
		/// </summary>
		public ReactivePropertySlim<bool> RpIsVisibilityDocument { get; private set; } = new ReactivePropertySlim<bool>(true);

		/// <summary>
		/// 文書のバインド用コレクションを取得
		/// </summary>
		public ReactivePropertySlim<string> RpDocument { get; private set; } = new ReactivePropertySlim<string>(string.Empty);

		/// <summary>
		/// 代価表階層位置のバインド用コレクションを取得
		/// </summary>
		public ReactivePropertySlim<string> RpLocation { get; private set; } = new ReactivePropertySlim<string>(string.Empty);

		/// <summary>
		/// リマークのバインド用コレクションを取得
		/// </summary>
		public ReactivePropertySlim<string> RpComment { get; private set; } = new ReactivePropertySlim<string>(string.Empty);

		/// <summary>
		/// 代価表情報ポップアップのビューモデルオブジェクトを初期化します
		/// </summary>
		public PriceTableInformationPopupViewModel()
		{
		}

		/// <summary>
		/// 情報ポップアップ表示用の情報を取得する
		/// </summary>
		public void GetInformation(PriceTableListItemViewModel priceTableVM)
		{
			// Local helper that turns null or empty text into a dash, so the popup never shows a
			// blank cell; for example an empty unit becomes "-" while "kg" stays "kg".
			string ConvertInvalidData(string target) => string.IsNullOrEmpty(target) ? "-" : target;
			// A null item returns at once and leaves every property showing whatever the previous
			// call set.
			if (priceTableVM == null) return;

			// すべてのプロパティの初期化を行う

			RpDisplayCode.Value = ConvertInvalidData(priceTableVM.PriceTableDisplayCode);
			RpName.Value = ConvertInvalidData(priceTableVM.PriceTableName);
			RpStandardName.Value = ConvertInvalidData(priceTableVM.PriceTableStandardName);
			RpUnit.Value = ConvertInvalidData(priceTableVM.Unit);
			RpUpdateDate.Value = ConvertInvalidData(priceTableVM.UpdateDate);
			RpStatmentYearMonth.Value = ConvertInvalidData(priceTableVM.StatementYearMonth);
			RpComment.Value = ConvertInvalidData(priceTableVM.Remarks);

			// The location is resolved against the construction held by the application-wide
			// construction manager, so that manager must have a value when the popup opens.
			var constructionEntity = App.RpConstructionManager.Value.Construction;
			var priceTableListValueEntity = priceTableVM.ToPriceTableListValueEntity();
			var priceTableLocationEntity = LocationUtility.GetPriceTableLocation(constructionEntity, priceTableListValueEntity);
			RpLocation.Value = GetLocationText(priceTableLocationEntity);

			// Yardstick and machine operation entries show every optional row. Construction
			// packages hide only the price table type. Original entries hide the kana, alias and
			// document rows, and original construction packages also hide the type. Hidden rows
			// keep their earlier text because only the visibility flag is written.
			switch (priceTableVM.ElementType)
			{
				case PriceTableElementType.Yardstick:
				case PriceTableElementType.MachineOperation:
					RpIsVisibilityNameKana.Value = true;
					RpNameKana.Value = ConvertInvalidData(priceTableVM.PriceTableKanaName);
					RpIsVisibilityNameAlias.Value = true;
					RpNameAlias.Value = ConvertInvalidData(priceTableVM.PriceTableAliasName);
					RpIsVisibilityDocument.Value = true;
					RpDocument.Value = ConvertInvalidData(priceTableVM.Document);
					RpIsVisibilityPriceTableType.Value = true;
					RpPriceTableType.Value = priceTableVM.PriceTableType;
					break;

				// The type value is not written here, so the hidden type property keeps whatever
				// the last shown item set.
				case PriceTableElementType.ConstructionPackage:
					RpIsVisibilityNameKana.Value = true;
					RpNameKana.Value = ConvertInvalidData(priceTableVM.PriceTableKanaName);
					RpIsVisibilityNameAlias.Value = true;
					RpNameAlias.Value = ConvertInvalidData(priceTableVM.PriceTableAliasName);
					RpIsVisibilityDocument.Value = true;
					RpDocument.Value = ConvertInvalidData(priceTableVM.Document);
					RpIsVisibilityPriceTableType.Value = false;
					break;

				case PriceTableElementType.OriginalYardstick:
				case PriceTableElementType.OriginalMachineOperation:
					RpIsVisibilityPriceTableType.Value = true;
					RpPriceTableType.Value = priceTableVM.PriceTableType;
					RpIsVisibilityNameKana.Value = false;
					RpIsVisibilityNameAlias.Value = false;
					RpIsVisibilityDocument.Value = false;
					break;
				case PriceTableElementType.OriginalConstructionPackage:
					RpIsVisibilityNameKana.Value = false;
					RpIsVisibilityNameAlias.Value = false;
					RpIsVisibilityDocument.Value = false;
					RpIsVisibilityPriceTableType.Value = false;
					break;
				// The special types write nothing, so both the visibility flags and the optional
				// texts stay as the previous item left them, or at their initial true and empty
				// values.
				case PriceTableElementType.SpecialYardstick:
				case PriceTableElementType.SpecialMachineOperation:
				case PriceTableElementType.SpecialConstructionPackage:
					break;

				// Any other element type throws after the common text fields and the location have
				// already been updated, so the popup can be left partly refreshed.
				default:
					throw new System.NotSupportedException();
			}
			// Runs after the switch and reads the stored year-month text rather than the raw item
			// value.
			RpIsVisibilityStatmentYearMonth.Value = string.IsNullOrEmpty(RpStatmentYearMonth.Value)? false: true;
		}

		/// <summary>
		/// Joins the orderer category name, the standard category name and each node name in order
		/// with "&gt;"; for orderer A, standard B and nodes C and D the result is
		/// "A&gt;B&gt;C&gt;D". A null location gives an empty string, so the popup shows an empty
		/// location instead of failing.
		/// </summary>
		private string GetLocationText(PriceTableLocationEntity priceTableLocationEntity)
		{
			if (priceTableLocationEntity == null) return string.Empty;
			var stringBuilder = new StringBuilder();
			stringBuilder.Append(priceTableLocationEntity.PriceTableOrdererCategoryName.Value);
			stringBuilder.Append(">");
			stringBuilder.Append(priceTableLocationEntity.PriceTableStandardCategoryName.Value);
			// Every node adds one separator before its name, so a location with no nodes yields
			// just "A>B".
			foreach (var node in priceTableLocationEntity.Nodes)
			{
				stringBuilder.Append(">");
				stringBuilder.Append(node.LocationName.Value);
			}
			return stringBuilder.ToString();
		}
	}
}
