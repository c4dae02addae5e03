/*
 * Reads basic unit price records from local SQLite price databases and wraps them in
 * BasicUnitPriceData. One method loads a full record with every related table from the database
 * picked by year, month, revision and category. Another loads master records with only aggregates
 * and corrections, and the last builds entries from constitutions stored in the original price
 * table database. A missing database or record gives null or is left out of the result.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Privizo.Function.DaikaHyouSentaku.Model.Entities;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.DBEntities;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries;

namespace Privizo.Function.DaikaHyouSentaku.Model.DbModel
{
	/// <summary>
	/// DBUtilityクラスは、Entityと物理データベース間を取り持つプロパティを提供します。
	/// </summary>
	public static class BasicUnitPriceDBUtility
	{
		/// <summary>
		/// Returns null when the matching database file, or the code inside it, is absent;
		/// otherwise it bundles the record with its category and all related rows.
		/// </summary>
		public static Privizo.Function.DaikaHyouSentaku.Model.Entities.DBEntities.BasicUnitPriceData GetBasicUnitPriceAsOriginalPriceTableDetail(string basicUnitPriceCode, string year, string month, short revision, string categoryCode)
		{
			var file = new Privizo.SQLite.DBFiles.BasicUnitPriceDBFile(year, month, revision, categoryCode);
			if (!File.Exists(file.DatabaseFilePath))
			{
				// 年月、編集回数、部門コードが一致するデータベースが存在しない場合は終了します。
				return null;
			}

			using (BasicUnitPriceCommonDBLibrary commonLibrary = new BasicUnitPriceCommonDBLibrary(year, month, revision, categoryCode))
			{
				var basicUnitPriceExtension = commonLibrary.SelectBasicUnitPrice(basicUnitPriceCode);
				if (basicUnitPriceExtension == null)
				{
					// 基本単価コードが一致するデータが存在しない場合は終了します。
					return null;
				}
				// Each list is turned into an array here, while the library is still open, before
				// the using block disposes it.
				var aggregates = commonLibrary.SelectAggregates(basicUnitPriceCode).ToArray();
				var corrections = commonLibrary.SelectCorrections(basicUnitPriceCode).ToArray();
				var basicUnitPriceAdditionRates = commonLibrary.SelectBasicUnitPriceAdditionRates(basicUnitPriceCode).ToArray();
				var basicUnitPriceCoefficients = commonLibrary.SelectBasicUnitPriceCoefficients(basicUnitPriceCode).ToArray();
				var marketUnitPriceSiteClosingCorrection = commonLibrary.SelectMarketUnitPriceSiteClosingCorrection(basicUnitPriceCode);
				var standardUnitPrices = commonLibrary.SelectStandardUnitPrices(basicUnitPriceCode).ToArray();
				var unitConversion = commonLibrary.SelectUnitConversions(basicUnitPriceCode).ToArray();

				// データをEntityに提供、返却
				return new BasicUnitPriceData(
					new Privizo.Core.Entities.BasicUnitPriceCategoryEntity(year, month, revision, categoryCode),
					basicUnitPriceExtension,
					aggregates,
					corrections,
					basicUnitPriceAdditionRates,
					basicUnitPriceCoefficients,
					marketUnitPriceSiteClosingCorrection,
					standardUnitPrices,
					unitConversion
				);
			}
		}

		/// <summary>
		/// Looks up each code in the master extension and returns one entry per found code, in
		/// input order. Codes without a record are skipped, and repeated codes give repeated
		/// entries. Only aggregates and corrections are loaded, and each entry is marked
		/// StackType.OriginalBasicUnitPrice.
		/// </summary>
		public static IEnumerable<BasicUnitPriceData> GetOriginalBasicUnitPrices(IEnumerable<string> basicUnitPriceCodes)
		{
			List<BasicUnitPriceData> basicUnitPrices = new List<BasicUnitPriceData>();
			OriginalBasicUnitPriceExtensionDBLibrary originalLibrary = new OriginalBasicUnitPriceExtensionDBLibrary();

			foreach (var basicUnitPriceCode in basicUnitPriceCodes)
			{
				// 基本単価拡張からマスタの基本単価をselectします。
				BasicUnitPriceExtensionDBEntity basicUnitPriceEntity = originalLibrary.Select(basicUnitPriceCode);
				if (basicUnitPriceEntity != null)
				{
					// テーブル CE51 基本単価経費集計設定 [Aggregate]
					var aggregates = originalLibrary.SelectAggregates(basicUnitPriceCode);
					// テーブル CE50 基本単価補正設定 [Correction]
					var corrections = originalLibrary.SelectCorrections(basicUnitPriceCode);

					basicUnitPrices.Add(new BasicUnitPriceData(basicUnitPriceEntity, Privizo.Types.StackType.OriginalBasicUnitPrice, aggregates, corrections));
				}
			}

			return basicUnitPrices.ToArray();
		}

		/// <summary>
		/// 基本単価マスタから原価表作成(帳票の作成)時に保存した基本単価を取得します。
		/// </summary>
		/// <param name="specialBacicUnitPriceSources">
		/// Item1 に選択された基本単価コードを文字列で指定します。
		/// Item2 に構成付き単価取得条件を取得します。
		/// </param>
		/// <returns>基本単価エンティティです。</returns>
		public static IEnumerable<BasicUnitPriceData> GetOriginalPriceTableBasicUnitPrices(IEnumerable<(string basicUnitPriceCode, OriginalUnitPriceTableConstitutionEntity constitution)> specialBacicUnitPriceSources)
		{
			List<BasicUnitPriceData> basicUnitPrices = new List<BasicUnitPriceData>();
			// One context serves all lookups. A pair is kept only if a special constitution with
			// the same price table code and constitution sequence exists. Its entry then takes the
			// aggregate category code and price type from that stored row.
			using (var originalPriceTableContext = new Privizo.SQLite.CodeFirst.DBContexts.OriginalPriceTableDbContext())
			{
				foreach (var item in specialBacicUnitPriceSources)
				{
					var basicUnitPriceCode = item.basicUnitPriceCode;
					var constitution = item.constitution;
					// FirstOrDefault runs one query per pair, and when several rows match, the
					// first one returned is used.
					var original = originalPriceTableContext.OriginalUnitPriceTableSpecialConstitutions.FirstOrDefault(x => x.PriceTableCode == constitution.PriceTableCode && x.ConstitutionSequence == constitution.ConstitutionSequence);
					if (original != null)
					{
						basicUnitPrices.Add(new BasicUnitPriceData(basicUnitPriceCode, original.BasicUnitPriceAggregateCategoryCode, original.BasicUnitPriceType, constitution));
					}
				}
				// The array is built before the context is disposed, so callers receive finished
				// results.
				return basicUnitPrices.ToArray();
			}
		}
	}
}
