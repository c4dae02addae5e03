/*
 * Converts the price tables and construction-package tables that the reader collected into a list
 * of DaikahyouEntity records, each pairing a title entity with a grid of detail lines. All work
 * happens in the constructor, which walks the detail tables first and the package tables second.
 * For each table it builds the title through CreateTitleEntity, derives site conditions for Genba
 * titles, and converts the rows with the method that matches the table kind. Rows are classified
 * and corrected by searching normalized text for the words held in ConverterConf. Numeric cells
 * are parsed into ApproximateDoubleElemnt values that keep blank and unparseable cells apart.
 */
using Privizo.Common;
using Privizo.Common.Format;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using XMLParserLibrary.Elements;
using XMLParserLibrary.Entities;
using XMLParserLibrary.Parsers.Common;
using XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Entities;
using XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Reader;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Converter
{
    /// <summary>
    /// 読み取った内訳を標準の形式の代価表データに変換するコンバーター.
    /// </summary>
	internal class LorrimexKendoKigyotyoDefaultDaikahyouConverter
	{
		#region Property

		/// <summary>
		/// Holds every keyword and pattern that the conversion matches against, so changing a word
		/// there changes how rows are classified, excluded or split.
		/// </summary>
		private LorrimexKendoKigyotyoConverterConf ConverterConf { get; } = new LorrimexKendoKigyotyoConverterConf();

        /// <summary>
        /// 代価表用のデータ.
        /// </summary>
        public IEnumerable<DaikahyouEntity> DaikahyouDatas { get; private set; }

        /// <summary>
        /// 正常に変換できた個数を格納している.
        /// </summary>
        public int SuccessConvertPoint { get; private set; }

		#endregion Property

		/// <summary>
		/// The whole conversion runs here, so DaikahyouDatas is complete once construction returns
		/// and nothing else has to be called first.
		/// </summary>
		internal LorrimexKendoKigyotyoDefaultDaikahyouConverter
			(string originalPath,
			AHPDFXMLLorrimexKendoKigyotyoReader beforeData)
        {
			// Output order follows input order, with all detail-table records ahead of all package
			// records.
			List<DaikahyouEntity> daikahyouDatas = new List<DaikahyouEntity>();

			int totalLineNumber = 0;
			int pageLineCount = 0;
			int pageNumber = 0;
			//内訳明細書.
			if (beforeData.PriceTables != null && beforeData.PriceTables.Any())
			{
				foreach (var targetPriceTable in beforeData.PriceTables)
				{
					// The row whose normalized name equals the total word only supplies the title
					// total; CreateGridContentsEntity filters out that same row, so it never
					// appears among the detail lines.
					var grandTotalPriceContent = targetPriceTable.GridContents.FirstOrDefault(x => x.Name.ReplacePrivizoFormatStringEx() == ConverterConf.GridContentsTotalPriceWord);

					// The total is null when there is no total row or its UnitPrice is null or
					// empty; non-numeric text still yields an element, with temp left at 0 by the
					// failed TryParse and the third argument true.
					var gokei_kingaku = grandTotalPriceContent != null && (double.TryParse(grandTotalPriceContent.UnitPrice, out double temp) || !string.IsNullOrEmpty(grandTotalPriceContent.UnitPrice)) ? new ApproximateDoubleElemnt(temp, false, !string.IsNullOrEmpty(grandTotalPriceContent.UnitPrice)) : null;

					var titleEntity = CreateTitleEntity(originalPath, totalLineNumber, pageLineCount, pageNumber, targetPriceTable.Title, gokei_kingaku, beforeData);
					AdvanceCounters(ref totalLineNumber, ref pageLineCount, ref pageNumber, targetPriceTable.Title.Page);

					// Conditions are taken only for Genba titles; Shochuko titles get an empty
					// sequence, which then flows into the grid entity.
					IEnumerable<PDFConditionEntity> conditions = titleEntity.TitleStackKind == PDFTitleStackKind.Genba ? GetConditions(targetPriceTable.Title.TitleStandardNameOrConditions) : Enumerable.Empty<PDFConditionEntity>();

					// The grid entity receives the conditions alongside the converted rows.
					var gridContentsEntity = CreateGridContentsEntity(originalPath, conditions, targetPriceTable.GridContents);
					daikahyouDatas.Add(new DaikahyouEntity(titleEntity, gridContentsEntity));
				}
			}
			//工事パッケージ.
			if (beforeData.PriceTableConstructionPackages != null && beforeData.PriceTableConstructionPackages.Any())
			{
				foreach (var targetPriceTable in beforeData.PriceTableConstructionPackages)
				{
					// Package tables have no total row, so the title total is passed as null.
					var titleEntity = CreateTitleEntity(originalPath, totalLineNumber, pageLineCount, pageNumber, targetPriceTable.Title, null, beforeData);
					AdvanceCounters(ref totalLineNumber, ref pageLineCount, ref pageNumber, targetPriceTable.Title.Page);

					// The same Genba-only rule for conditions applies to package titles.
					IEnumerable<PDFConditionEntity> conditions = titleEntity.TitleStackKind == PDFTitleStackKind.Genba ? GetConditions(targetPriceTable.Title.TitleStandardNameOrConditions) : Enumerable.Empty<PDFConditionEntity>();

					//工事パッケージ
					var gridContentsEntity = CreateGridContentsConstructionPackagesEntity(originalPath, conditions, targetPriceTable.GridContents);
					daikahyouDatas.Add(new DaikahyouEntity(titleEntity, gridContentsEntity));
				}
			}

			// Assigned once with the filled list; it stays empty when the reader supplied neither
			// kind of table.
			this.DaikahyouDatas = daikahyouDatas;
		}

		/// <summary>
		/// 表題情報の作成.
		/// </summary>
		/// <param name="originalPath"></param>
		/// <param name="totalLineNumber"></param>
		/// <param name="pageLineCount"></param>
		/// <param name="pageNumber"></param>
		/// <param name="readerTitle"></param>
		/// <param name="titleGoukeikingaku"></param>
		/// <param name="beforeData"></param>
		/// <returns></returns>
		private PriceTableTitleEntity CreateTitleEntity
			(string originalPath,
			int totalLineNumber,
			int pageLineCount,
			int pageNumber,
			LorrimexKendoKigyotyoPriceTableTitleEntity readerTitle,
            ApproximateDoubleElemnt titleGoukeikingaku,
			AHPDFXMLLorrimexKendoKigyotyoReader beforeData)
		{
			// These adjustments act on the method's own copies of the counters, and the resulting
			// values go into the returned title.
			totalLineNumber++;
			// A title on a new page restarts the per-page count at 1; another title on the same
			// page increments it.
			if (readerTitle.Page != pageNumber)
			{
				pageNumber = readerTitle.Page;
				pageLineCount = 1;
			}
			else
			{
				pageLineCount++;
			}

			// -1 stays as the result when no expense-target number can be determined by either
			// branch below.
			int keihitaisyoNumber = -1;

			//該当の工事の経費対象番号の取得.
			if (beforeData?.TitleDocuments != null && beforeData.TitleDocuments.Any(x => x.IsTenzai))
			{
				// Takes the first title document on the nearest page before the current page
				// number, which is the title page that governs this table.
				var targetTitleDocument = beforeData.TitleDocuments.FirstOrDefault(
					x => x.Page == beforeData.TitleDocuments.Where(y => y.Page < pageNumber).Max(z => (int?)z.Page));

				// Finds the first site item whose non-blank construction name appears inside that
				// title page's construction name, with both sides normalized before comparing.
				var setti = beforeData.ExpenseInformationByConstructionSites.ExpensesInformationByConstructionSiteItems.FirstOrDefault(x => targetTitleDocument != null && !string.IsNullOrEmpty(x.ConstructionName) && !string.IsNullOrWhiteSpace(x.ConstructionName) && targetTitleDocument.TitlePageConstructionName.ReplacePrivizoFormatStringEx().Contains(x.ConstructionName.ReplacePrivizoFormatStringEx()));
				if (setti != null)
				{
					// The design title's FromTheBeginningNumbers result becomes the number, or -1
					// when that call yields null.
					keihitaisyoNumber = setti.DesignTitle.FromTheBeginningNumbers() ?? (-1);
				}
			}
			else if (beforeData?.TreeDocuments.Select(x => x.KeihitaisyouryouikiNumber).GroupBy(x => x).Count() > 1)
			{
				// This branch is reached only when the tree documents carry more than one distinct
				// number; the number then comes from the tree document on the nearest earlier
				// page.
				keihitaisyoNumber = beforeData.TreeDocuments.FirstOrDefault(
					x => x.Page == beforeData.TreeDocuments.Where(y => y.Page < pageNumber).Max(z => (int?)z.Page))?.KeihitaisyouryouikiNumber ?? (-1);
			}

			// The quantity defaults to 1 for a blank survey quantity; text that fails to parse
			// gives 0.
			double givenUnitPlus = 0;
			if (!string.IsNullOrEmpty(readerTitle.TitleSurveyQuantity))
			{
				// For example, "2.5" gives 2.5, while an empty value skips this branch and gives
				// 1.
				double.TryParse(readerTitle.TitleSurveyQuantity.ReplacePrivizoFormatStringEx(), out double tryFormat);
				givenUnitPlus = tryFormat;
			}
			else
			{
				givenUnitPlus = 1;
			}

			// Parsed separately from givenUnitPlus, so a blank quantity yields 0 here but 1 above;
			// both values go into the title.
			double.TryParse(readerTitle.TitleSurveyQuantity.ReplacePrivizoFormatStringEx(), out double tryTitleUnitDouble);

			// Default never survives, because the branches below always pick Shochuko or Genba.
			var titleKind = PDFTitleStackKind.Default;

			var titleKindText = readerTitle.TitleStackKindText.ReplacePrivizoFormatStringEx();

			//titleStackKind判定ここから.
			if (titleKindText.Contains(ConverterConf.TitleStackKindWord1))
			{
				// Any kind text containing TitleStackKindWord1 is Shochuko, and everything else
				// becomes Genba.
				titleKind = PDFTitleStackKind.Shochuko;
			}
			else
			{
				// Genba is also the fallback for an empty kind text.
				titleKind = PDFTitleStackKind.Genba;
			}
			//titleStackKind判定ここまで.
			string titleNumberAndCode = titleKind switch
			{
				//工番.
				PDFTitleStackKind.Shochuko => (readerTitle.TitleStackKindText + readerTitle.TitleNumberCode).ReplacePrivizoFormatStringEx(),
				//中項コード.
				_ => (ConverterConf.TitleNumberCodePrefixWord + readerTitle.TitleNumberCode.FromTheBeginningNumbers().ToString() + ConverterConf.TitleNumberCodeSuffixWord + titleKindText).ReplacePrivizoFormatStringEx(),
			};

            // The second-to-last argument is true when the kind text contains TitleStackKindWord2,
            // and the last is the expense-target number resolved above.
            return new PriceTableTitleEntity
				(originalPath,
				readerTitle.Page,
				totalLineNumber,
				pageLineCount,
				titleNumberAndCode,
				readerTitle.TitleCode.ReplacePrivizoFormatStringEx(),
				readerTitle.TitleName.ReplacePrivizoFormatStringEx(),
				string.Empty,
				givenUnitPlus,
				readerTitle.TitleUnit.ReplacePrivizoFormatStringEx(),
				string.Empty,
				new AttachConfirmHoseiInformation(),
				new AttachKanrikuInformationEntity(false, string.Empty),
				string.Empty,
				titleGoukeikingaku, tryTitleUnitDouble,
				titleKind,
				titleKindText.Contains(ConverterConf.TitleStackKindWord2), keihitaisyoNumber);
		}

		/// <summary>
		/// Advances the caller's counters the same way CreateTitleEntity does for its title.
		/// </summary>
		private static void AdvanceCounters(ref int totalLineNumber, ref int pageLineCount, ref int pageNumber, int page)
		{
			totalLineNumber++;
			if (page != pageNumber)
			{
				pageNumber = page;
				pageLineCount = 1;
			}
			else
			{
				pageLineCount++;
			}
		}

		/// <summary>
		/// 現場条件情報の取得.
		/// </summary>
		/// <param name="titleStandardNameOrConditions"></param>
		/// <returns></returns>
		private IEnumerable<PDFConditionEntity> GetConditions(string titleStandardNameOrConditions) => titleStandardNameOrConditions.ReplacePrivizoFormatStringEx().Replace(ConverterConf.ConditionsTitleWord, string.Empty).Split(ConverterConf.ConditionsSplitWord).Select(x => new PDFConditionEntity(string.Empty, string.Empty, string.Empty, x, false, false));

		/// <summary>
		/// 明細情報の作成.
		/// </summary>
		/// <param name="originalPath"></param>
		/// <param name="conditions"></param>
		/// <param name="gridContents"></param>
		/// <returns></returns>
		private GridContentsEntity CreateGridContentsEntity(
			string originalPath,
			IEnumerable<PDFConditionEntity> conditions,
			IEnumerable<LorrimexKendoKigyotyoGridContentsEntity> gridContents)
		{
			// One core entity is added per surviving row, in the reader's row order.
			List<GridContentsCoreEntity> bucketGridContentsEntity = new List<GridContentsCoreEntity>();

			// Skips rows with a null, empty or whitespace name, and the total row used for the
			// title total.
			foreach (var content in gridContents.Where(x => !string.IsNullOrEmpty(x.Name) && !string.IsNullOrWhiteSpace(x.Name) && x.Name.ReplacePrivizoFormatStringEx() != ConverterConf.GridContentsTotalPriceWord))
			{
				//名称.
				var contentName = content.Name.ReplacePrivizoFormatStringEx();
				// Summary fragments are joined with no separator, so a keyword split across two
				// summary lines can still be found.
				var contentSummariesJoin = string.Join(string.Empty, content.Summaries).ReplacePrivizoFormatStringEx();

				// Rows that match none of the miscellaneous-cost checks keep this Default line
				// information.
				LineInformationEntity lineInformationEntity = new LineInformationEntity(LineInformationType.Default);

				//諸雑費の場合に対応.
				if (contentName.Contains(ConverterConf.ShozappiNameWord1) || contentSummariesJoin.Contains(ConverterConf.ShozappiSummaryWord2))
				{
					// Both the aggregation mark and the percentage rate are read from the joined
					// summaries.
					if (contentName.Contains(ConverterConf.ShozappiRitsuMarumeWord))
					{
						var keisanMark = ConverterUtility.GetKeisanyoSyozappiSyuukeiMark_Name(contentSummariesJoin, ConverterConf.ShozappiSummaryWord2, ConverterConf.ShozappiMultiplicationWord).mark;
						var syozappiRitsu = ConverterUtility.GetSyozappiRitu_Name(contentSummariesJoin, ConverterConf.ShozappiMultiplicationWord, ConverterConf.ShozappiUnitPercentWord).ritu;

						lineInformationEntity = new LineInformationEntity(LineInformationType.RituMarume, keisanMark, syozappiRitsu);
					}
					else if (contentName.Contains(ConverterConf.ShozappiMarumeWord))
					{
						// The Marume type carries only the aggregation mark and no rate.
						var keisanMark = ConverterUtility.GetKeisanyoSyozappiSyuukeiMark_Name(contentSummariesJoin, ConverterConf.ShozappiSummaryWord2, ConverterConf.ShozappiMultiplicationWord).mark;
						lineInformationEntity = new LineInformationEntity(LineInformationType.Marume, keisanMark);
					}
					else if (contentName.Contains(ConverterConf.ShozappiRitsuWord))
					{
						var keisanMark = ConverterUtility.GetKeisanyoSyozappiSyuukeiMark_Name(contentSummariesJoin, ConverterConf.ShozappiSummaryWord2, ConverterConf.ShozappiMultiplicationWord).mark;
						var syozappiRitsu = ConverterUtility.GetSyozappiRitu_Name(contentSummariesJoin, ConverterConf.ShozappiMultiplicationWord, ConverterConf.ShozappiUnitPercentWord).ritu;

						lineInformationEntity = new LineInformationEntity(LineInformationType.Ritu, keisanMark, syozappiRitsu);
					}
					else if (contentSummariesJoin.Contains(ConverterConf.RituSentakuSummaryWord))
					{
						// Rate-selection rows store the mark together with the normalized standard
						// name followed by the joined summaries.
						lineInformationEntity = new LineInformationEntity(ConverterUtility.GetKeisanyoSyozappiSyuukeiMark_Name(contentSummariesJoin, ConverterConf.ShozappiSummaryWord2, ConverterConf.ShozappiMultiplicationWord).mark, content.StandardName.ReplacePrivizoFormatStringEx() + contentSummariesJoin);
					}
					else if (contentSummariesJoin.Contains(ConverterConf.ShozappiSummaryWord2) && contentSummariesJoin.Contains(ConverterConf.ShozappiMultiplicationWord))
					{
						// When the name has none of the type words, the summaries must contain
						// both the summary word and the multiplication word to get
						// RituOrRituMarume.
						var keisanMark = ConverterUtility.GetKeisanyoSyozappiSyuukeiMark_Name(contentSummariesJoin, ConverterConf.ShozappiSummaryWord2, ConverterConf.ShozappiMultiplicationWord).mark;
						var syozappiRitsu = ConverterUtility.GetSyozappiRitu_Name(contentSummariesJoin, ConverterConf.ShozappiMultiplicationWord, ConverterConf.ShozappiUnitPercentWord).ritu;

						lineInformationEntity = new LineInformationEntity(LineInformationType.RituOrRituMarume, keisanMark, syozappiRitsu);
					}
				}

				// Each row gets its own correction container, which gathers the night and
				// constraint entries below.
				var attachConfirmHoseiInformation = new AttachConfirmHoseiInformation();
				// Normalized first, so the night word can be stripped before the price is parsed.
				var unitPriceString = content.UnitPrice.ReplacePrivizoFormatStringEx();

				//夜間補正の場合.
				if (contentSummariesJoin.Contains(ConverterConf.YakanHoseiWord) || unitPriceString.Contains(ConverterConf.YakanHoseiWord))
				{
					// The night correction is recorded when the word appears in either the
					// summaries or the unit-price cell.
					attachConfirmHoseiInformation.HoseiInformations.Add(
						new HoseiInformation(ConverterConf.YakanHoseiWord, false));
					// Removing the word leaves only the number, so a cell holding a price plus the
					// word still parses as that price.
					unitPriceString = unitPriceString.Replace(ConverterConf.YakanHoseiWord, string.Empty);
				}
				//制約補正の場合.
				if (contentSummariesJoin.Contains(ConverterConf.SeiyakuHoseiWord))
				{
					// The number following the constraint word is stored as text, or as an empty
					// string when none is found.
					var seiyakuMatch = ConverterUtility.GetNumberAfterSpecificWord(contentSummariesJoin, ConverterConf.SeiyakuHoseiWord);
					var seiyakuMatchString = seiyakuMatch.HasValue ? seiyakuMatch.ToString() : string.Empty;
					var detailStandardUnitPriceHoseiInformations = new List<DetailHoseiInformation>()
					{
						new DetailHoseiInformation(
							string.Empty,
							seiyakuMatchString)
					};
					attachConfirmHoseiInformation.HoseiInformations.Add(
						new HoseiInformation(ConverterConf.SeiyakuHoseiWord, detailStandardUnitPriceHoseiInformations, false));
				}

				//番号コードと名称の分割.
				string titleNumberCodeString = string.Empty;
				// Both parts stay empty when the code text is blank.
				string goenSplitName = string.Empty;

				// The number-and-code text is split into a code matched by TitleNumberCodeWord and
				// the remaining name.
				var pasteItemTitleNumberAndCode = content.TitleNumberAndCode.ReplacePrivizoFormatStringEx();
				if (!string.IsNullOrEmpty(pasteItemTitleNumberAndCode) && !string.IsNullOrWhiteSpace(pasteItemTitleNumberAndCode))
				{
					if (Regex.IsMatch(pasteItemTitleNumberAndCode, ConverterConf.TitleNumberCodeWord))
					{
						// Only the first regex match becomes the code, but Replace then removes
						// every occurrence of that text from the name.
						titleNumberCodeString = Regex.Match(pasteItemTitleNumberAndCode, ConverterConf.TitleNumberCodeWord).Value;
						goenSplitName = pasteItemTitleNumberAndCode.Replace(titleNumberCodeString, string.Empty);
					}
					else
					{
						// Without a match, the whole text is treated as the name and the code
						// stays empty.
						goenSplitName = pasteItemTitleNumberAndCode;
					}
				}

				// Each cell is parsed three ways: a blank cell sets IsBlank, a numeric one stores
				// its value, and any other text stores 0.
				ApproximateDoubleElemnt contentQuantity = new ApproximateDoubleElemnt();
				if (!string.IsNullOrEmpty(content.Quantity))
				{
					// Quantity and price are parsed from the raw cell, while the unit price uses
					// the normalized string with the night word removed.
					if (double.TryParse(content.Quantity.VBReplaceNarrow(), out double tryQuantity))
					{
						contentQuantity.Value = tryQuantity;
					}
					else
					{
						contentQuantity.Value = 0;
					}
				}
				else
				{
					// IsBlank, not Value, is what tells an empty cell apart from a cell that reads
					// 0.
					contentQuantity.IsBlank = true;
				}

				ApproximateDoubleElemnt contentUnitPriceElemnt = new ApproximateDoubleElemnt();
				if (!string.IsNullOrEmpty(unitPriceString))
				{
					if (double.TryParse(unitPriceString.VBReplaceNarrow(), out double tryUnitPrice))
					{
						contentUnitPriceElemnt.Value = tryUnitPrice;
					}
					else
					{
						contentUnitPriceElemnt.Value = 0;
					}
				}
				else
				{
					contentUnitPriceElemnt.IsBlank = true;
				}

				ApproximateDoubleElemnt contentPriceElemnt = new ApproximateDoubleElemnt();
				if (!string.IsNullOrEmpty(content.Price))
				{
					if (double.TryParse(content.Price.VBReplaceNarrow(), out double tryPrice))
					{
						contentPriceElemnt.Value = tryPrice;
					}
					else
					{
						contentPriceElemnt.Value = 0;
					}
				}
				else
				{
					contentPriceElemnt.IsBlank = true;
				}

				// Summaries are split here into numeric aggregation marks and plain comment lines,
				// which go to separate constructor arguments.
				var syozappiSyuukeiMarks = GetSyozappiSyuukeiMarksSummaryInformations(content.Summaries);

				// The name is passed as read, not normalized, while the normalized form was used
				// only for the checks above.
				bucketGridContentsEntity.Add(
					new GridContentsCoreEntity
					(
						originalPath,
						content.Page,
						content.LineNumber,
						lineInformationEntity,
						string.Empty,
						attachConfirmHoseiInformation,
						Enumerable.Empty<AttachKanrikuInformationEntity>(),
						goenSplitName,
						content.Name, //明細文.
						content.StandardName,
						Enumerable.Empty<PDFConditionEntity>(),
						content.QuantityUnit,
						contentQuantity,
						contentUnitPriceElemnt,
						contentPriceElemnt,
						syozappiSyuukeiMarks.comments,
						syozappiSyuukeiMarks.marks,
						titleNumberCodeString,
						new AttachTankaHoseiInformationEntity(),
						new List<UsedTourokutankaInformationEntity>()
					)
				);
			}
			// The grid carries the rows, the conditions passed in, and no branch numbers.
			return new GridContentsEntity(bucketGridContentsEntity, conditions, Enumerable.Empty<BranchNumberEntity>());
		}

		/// <summary>
		/// 諸雑費集計記号と摘要情報の取得.
		/// </summary>
		/// <param name="summaries"></param>
		/// <returns></returns>
		private (IEnumerable<int> marks, IEnumerable<string> comments) GetSyozappiSyuukeiMarksSummaryInformations(IEnumerable<string> summaries)
		{
			// A summary line adds to either the marks or the comments, never to both.
			List<int> syozappiSyuukeiMarks = new List<int>();
			List<string> summariesInformations = new List<string>();
			foreach (var content in summaries)
			{
				// Lines that are empty after normalization are dropped entirely.
				var contentText = content.ReplacePrivizoFormatStringEx();
				if (!string.IsNullOrEmpty(contentText))
				{
					//集計記号が含まれている場合.
					if (Regex.IsMatch(contentText, ConverterConf.SyozappiSyuukeiMark))
					{
						// Text from the summary word onward is cut off, so any numbers after it
						// are not read as marks.
						var findIndex = contentText.IndexOf(ConverterConf.ShozappiSummaryWord2);
						if (findIndex >= 0)
						{
							contentText = contentText.Substring(0, findIndex);
						}
						// The regex splits the line at each mark, and each piece is then split on
						// the separator mark; only pieces that parse as integers are kept, so
						// pieces "1" and "3" add marks 1 and 3 and non-numeric text is discarded.
						var splitMatchText = Regex.Split(contentText, ConverterConf.SyozappiSyuukeiMark);
						foreach (var contentMatch in splitMatchText)
						{
							foreach (var contentSplitMatch in contentMatch.Split(ConverterConf.SyozappiSyuukeiSplitMark))
							{
								if (int.TryParse(contentSplitMatch, out int parseInt))
								{
									syozappiSyuukeiMarks.Add(parseInt);
								}
							}
						}
					}
					else
					{
						// Lines without a mark are kept whole as comments.
						summariesInformations.Add(contentText);
					}
				}
			}

			// Both lists come back in the order the summaries were read.
			return (syozappiSyuukeiMarks, summariesInformations);
		}

		/// <summary>
		/// 工事パッケージ用の明細情報の作成.
		/// </summary>
		/// <param name="originalPath"></param>
		/// <param name="conditions"></param>
		/// <param name="gridContents"></param>
		/// <returns></returns>
		private GridContentsEntity CreateGridContentsConstructionPackagesEntity(
			string originalPath,
			IEnumerable<PDFConditionEntity> conditions,
			IEnumerable<LorrimexKendoKigyotyoGridContentsConstructionPackageEntity> gridContents)
		{
			// Package rows go through the same correction logic, but their prices and name come
			// from different columns.
			List<GridContentsCoreConstructionPackageEntity> bucketGridContentsEntity = new List<GridContentsCoreConstructionPackageEntity>();

			// Package tables exclude the standard-unit-price row instead of the total row.
			foreach (var content in gridContents.Where(x => !string.IsNullOrEmpty(x.Name) && !string.IsNullOrWhiteSpace(x.Name) && x.Name.ReplacePrivizoFormatStringEx() != ConverterConf.GridContentsStandardUnitPriceWord))
			{
				//名称.
				var contentName = content.Name.ReplacePrivizoFormatStringEx();
				var contentSummariesJoin = string.Join(string.Empty, content.Summaries).ReplacePrivizoFormatStringEx();

				var attachConfirmHoseiInformation = new AttachConfirmHoseiInformation();
				// The configuration-rate column is where the night word is checked and stripped,
				// and its value becomes the correction unit price.
				var standardUnitHoseiPriceString = content.ConstitutionRate.ReplacePrivizoFormatStringEx();
				//夜間補正の場合.
				if (contentSummariesJoin.Contains(ConverterConf.YakanHoseiWord) || standardUnitHoseiPriceString.Contains(ConverterConf.YakanHoseiWord))
				{
					// As with detail rows, the night correction is detected in either the
					// summaries or the rate cell.
					attachConfirmHoseiInformation.HoseiInformations.Add(new HoseiInformation(ConverterConf.YakanHoseiWord, false));
					standardUnitHoseiPriceString = standardUnitHoseiPriceString.Replace(ConverterConf.YakanHoseiWord, string.Empty);
				}
				//制約補正の場合.
				if (contentSummariesJoin.Contains(ConverterConf.SeiyakuHoseiWord))
				{
					// The constraint number is extracted the same way as in
					// CreateGridContentsEntity.
					var seiyakuMatch = ConverterUtility.GetNumberAfterSpecificWord(contentSummariesJoin, ConverterConf.SeiyakuHoseiWord);
					var seiyakuMatchString = seiyakuMatch.HasValue ? seiyakuMatch.ToString() : string.Empty;
					var detailStandardUnitPriceHoseiInformations = new List<DetailHoseiInformation>()
					{
						new DetailHoseiInformation(
							string.Empty,
							seiyakuMatchString)
					};
					attachConfirmHoseiInformation.HoseiInformations.Add(
						new HoseiInformation(ConverterConf.SeiyakuHoseiWord, detailStandardUnitPriceHoseiInformations, false));
				}

				// The name comes from the first summary line, normalized, or an empty string when
				// there are no summaries.
				string goenSplitName = content.Summaries.FirstOrDefault() != null ? content.Summaries.First().ReplacePrivizoFormatStringEx() : string.Empty;

				// The same three-way parse applies: blank sets IsBlank, a number is stored, and
				// other text becomes 0.
				ApproximateDoubleElemnt standardUnitHoseiPriceElemnt = new ApproximateDoubleElemnt();
				if (!string.IsNullOrEmpty(standardUnitHoseiPriceString))
				{
					if (double.TryParse(standardUnitHoseiPriceString.VBReplaceNarrow(), out double tryUnitPrice))
					{
						standardUnitHoseiPriceElemnt.Value = tryUnitPrice;
					}
					else
					{
						standardUnitHoseiPriceElemnt.Value = 0;
					}
				}
				else
				{
					standardUnitHoseiPriceElemnt.IsBlank = true;
				}

				// The standard unit price is parsed from the raw cell.
				ApproximateDoubleElemnt standardUnitPriceElemnt = new ApproximateDoubleElemnt();
				if (!string.IsNullOrEmpty(content.StandardUnitPrice))
				{
					if (double.TryParse(content.StandardUnitPrice.VBReplaceNarrow(), out double trySysanUnitPriceEntity))
					{
						standardUnitPriceElemnt.Value = trySysanUnitPriceEntity;
					}
					else
					{
						standardUnitPriceElemnt.Value = 0;
					}
				}
				else
				{
					standardUnitPriceElemnt.IsBlank = true;
				}

				// The estimated area unit price is parsed the same way, independently of the other
				// two values.
				ApproximateDoubleElemnt estimatedUnitPriceElemnt = new ApproximateDoubleElemnt();
				if (!string.IsNullOrEmpty(content.EstimateAreaUnitPrice))
				{
					if (double.TryParse(content.EstimateAreaUnitPrice.VBReplaceNarrow(), out double tryMitsuSysanUnitPriceEntity))
					{
						estimatedUnitPriceElemnt.Value = tryMitsuSysanUnitPriceEntity;
					}
					else
					{
						estimatedUnitPriceElemnt.Value = 0;
					}
				}
				else
				{
					estimatedUnitPriceElemnt.IsBlank = true;
				}

				// Package rows carry no line information, quantity or aggregation marks; their
				// comments are always empty.
				bucketGridContentsEntity.Add(
					new GridContentsCoreConstructionPackageEntity(
						originalPath,
						content.Page,
						content.LineNumber,
						string.Empty,
						attachConfirmHoseiInformation,
						Enumerable.Empty<AttachKanrikuInformationEntity>(),
						standardUnitHoseiPriceElemnt,
						goenSplitName,
						content.Name, //明細文
						content.StandardName,
						string.Empty,
						standardUnitPriceElemnt,
						estimatedUnitPriceElemnt,
						Enumerable.Empty<string>()
					)
				);
			}
			// Package grids use the same container type as detail grids, so both kinds fit the
			// same record shape.
			return new GridContentsEntity(bucketGridContentsEntity, conditions, Enumerable.Empty<BranchNumberEntity>());
		}
	}
}
