/*
 * Represents one standard category in the standard category list. The constructor keeps the given
 * extended entity and copies its year, month, revision, orderer code, standard code, name and
 * child flag into read-only properties. ToStandardCategoryEntity rebuilds the plain category
 * entity from the kept one, leaving out the name and child flag.
 */
using Prism.Mvvm;
using Privizo.Core.Entities;
using System;

namespace Privizo.Function.DaikaHyouSentaku.ViewModel
{
	/// <summary>
	/// 規格区分一覧のビューモデルクラス
	/// </summary>
	public class PriceTableStandardCategoryListItemViewModel : BindableBase
	{
		/// <summary>
		/// 規格年を取得
		/// </summary>
		public string PriceTableYear { get; }

		/// <summary>
		/// 規格月を取得
		/// </summary>
		public string PriceTableMonth { get; }

		/// <summary>
		/// 規格版を取得
		/// </summary>
		public short PriceTableRevision { get; }

		/// <summary>
		/// 規格発注者コードを取得
		/// </summary>
		public string PriceTableOrdererCategoryCode { get; }

		/// <summary>
		/// 規格区分コードを取得
		/// </summary>
		public string PriceTableStandardCategoryCode { get; }

		/// <summary>
		/// 規格区分名を取得
		/// </summary>
		public string PriceTableStandardCategoryName { get; }

		/// <summary>
		/// 規格アイテムに子要素が存在するかを取得
		/// </summary>
		public bool HasChild { get; }

		/// <summary>
		/// 規格アイテムが持つ規格拡張区分のクラスを取得
		/// </summary>
		private StandardCategoryExtendedEntity StandardCategory { get; }

		/// <summary>
		/// 規格区分一覧のビューモデルオブジェクトを初期化します
		/// </summary>
		/// <param name="standard">規格拡張区分のエンティティ</param>
		public PriceTableStandardCategoryListItemViewModel(StandardCategoryExtendedEntity standard)
		{
			//引数確認
			StandardCategory = standard ?? throw new System.ArgumentNullException();

			//対象のデータを設定していく
			PriceTableYear = standard.Year;
			PriceTableMonth = standard.Month;
			PriceTableRevision = standard.Revision;
			PriceTableOrdererCategoryCode = standard.OrdererCategoryCode;
			PriceTableStandardCategoryCode = standard.StandardCategoryCode;
			PriceTableStandardCategoryName = standard.StandardCategoryName;
			// Unlike the orderer items, which always report children, the child flag here comes
			// from the entity.
			HasChild = standard.HasChild;
		}

		/// <summary>
		/// 標準区分一覧アイテムのエンティティに変換します
		/// </summary>
		/// <returns>変換した標準区分のエンティティ</returns>
		public StandardCategoryEntity ToStandardCategoryEntity()
		{
			// Uses the same five key fields in the same order as
			// PriceTableListItemViewModel.ToStandardCategoryEntity, so a list row and its standard
			// category item produce matching keys.
			return new StandardCategoryEntity(
				StandardCategory.Year,
				StandardCategory.Month,
				StandardCategory.Revision,
				StandardCategory.OrdererCategoryCode,
				StandardCategory.StandardCategoryCode);
		}
	}
}
