/*
 * Represents one orderer category in the orderer list. The constructor keeps the given entity and
 * copies its year, month, revision and code. It looks up the display name through the price table
 * accessor of the core construction and always reports a child. ToOrdererCategoryEntity rebuilds
 * an entity from the kept one's key fields.
 */
using Prism.Mvvm;
using Privizo.Core;
using Privizo.Core.Entities;
using System;

namespace Privizo.Function.DaikaHyouSentaku.ViewModel
{
	/// <summary>
	/// 発注者区分一覧のビューモデルクラス
	/// </summary>
	public class PriceTableOrdererCategoryListItemViewModel : BindableBase
	{
		/// <summary>
		/// 発注者年を取得
		/// </summary>
		public string PriceTableYear { get; }

		/// <summary>
		/// 発注者月を取得
		/// </summary>
		public string PriceTableMonth { get; }

		/// <summary>
		/// 発注者版を取得
		/// </summary>
		public short PriceTableRevision { get; }

		/// <summary>
		/// 発注者区分コードを取得
		/// </summary>
		public string PriceTableOrdererCategoryCode { get; }

		/// <summary>
		/// 発注者区分名を取得
		/// </summary>
		public string PriceTableOrdererCategoryName { get; }

		/// <summary>
		/// 発注者アイテムに子要素が存在するかを取得
		/// </summary>
		public bool HasChild { get; }

		/// <summary>
		/// 発注者アイテムが持つ発注者区分のクラスを取得
		/// </summary>
		private OrdererCategoryEntity OrdererCategory { get; }

		/// <summary>
		/// 発注者区分一覧のビューモデルオブジェクトを初期化します
		/// </summary>
		/// <param name="orderer">発注者区分のエンティティ</param>
		public PriceTableOrdererCategoryListItemViewModel(OrdererCategoryEntity orderer)
		{
			//引数確認
			OrdererCategory = orderer ?? throw new System.ArgumentNullException();

			//対象のデータを設定していく
			PriceTableYear = OrdererCategory.Year;
			PriceTableMonth = OrdererCategory.Month;
			PriceTableRevision = OrdererCategory.Revision;
			PriceTableOrdererCategoryCode = OrdererCategory.OrdererCategoryCode;
			// The name is not on the entity; it is fetched from the construction held by
			// CoreContext, which must be available before items are created.
			PriceTableOrdererCategoryName = CoreContext.Construction.PriceTableAccessor.GetOrdererName(OrdererCategory);
			// Every orderer item reports children, whatever the entity holds.
			HasChild = true;
		}

		/// <summary>
		/// 発注者区分一覧アイテムのエンティティに変換します
		/// </summary>
		/// <returns>変換した発注者区分のエンティティ</returns>
		public OrdererCategoryEntity ToOrdererCategoryEntity()
		{
			// Returns a new instance with the four key fields, not the stored one.
			return new OrdererCategoryEntity(
				OrdererCategory.Year,
				OrdererCategory.Month,
				OrdererCategory.Revision,
				OrdererCategory.OrdererCategoryCode);
		}
	}
}
