/*
 * Pairs a catalogue header entity with the time it was last stacked into the estimate, as the
 * input for one list row. A null time becomes DateTime.MinValue, which BasicUnitPriceDataModel
 * reads as never stacked.
 */
using Privizo.Core.StackData;
using System;

namespace Privizo.Function.KisoTankaSentaku.Model
{
	/// <summary>
	/// 基礎単価一覧アイテムクラス
	/// </summary>
	public class BasicUnitPriceListItemAdapter
	{
		/// <summary>
		/// 基礎単価ステージデータ
		/// </summary>
		public BasicUnitPriceHeaderEntity BasicUnitPrice { get; }

		/// <summary>
		/// 直近のスタック日（初期値未スタック）
		/// </summary>
		public DateTime LatestStackedDateTime { get; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="basicUnitPrice">基礎単価情報</param>
		/// <param name="latestStackedDateTime">直近のスタック日</param>
		public BasicUnitPriceListItemAdapter(BasicUnitPriceHeaderEntity basicUnitPrice, DateTime? latestStackedDateTime)
		{
			// A null entity throws at once, so BasicUnitPrice is never null once the object has
			// been built.
			this.BasicUnitPrice = basicUnitPrice ?? throw new ArgumentNullException();
			this.LatestStackedDateTime = latestStackedDateTime ?? DateTime.MinValue;
		}
	}
}
