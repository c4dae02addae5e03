/*
 * Builds an OverViewEntity and, when an overview document was read, a one-item expense list from
 * data that an AHPDFXMLMimenixDobokuItakuSuidoReader has already pulled from the XML. The
 * constructor does all the work. It sums the reader's page-group counts into a total page count
 * and copies overview fields into PDF elements that also record the source path and page. It then
 * turns tick marks into nullable contract flags and reads partial payment, work items and amounts
 * from the design-cost document. SuccessConvertPoint rises once for each of the two documents
 * present, so it ends at 0, 1 or 2.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using XMLParserLibrary.Core;
using XMLParserLibrary.Elements;
using XMLParserLibrary.Entities;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Entities;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Default.Entities;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Suidokyoku.Reader;

namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Suidokyoku.Converter
{
	/// <summary>
	/// Callers read the three public properties after construction, because nothing is recomputed
	/// later.
	/// </summary>
	class MimenixDobokuItakuSuidoDefaultOverViewConverter
	{
		private MimenixDobokuItakuSuidoConverterConf ConverterConf { get; } = new MimenixDobokuItakuSuidoConverterConf();

		public int SuccessConvertPoint { get; private set; }

		public OverViewEntity OverViewData { get; private set; }

		/// <summary>
		/// Stays null when the reader has no overview document, since it is assigned only inside
		/// that branch.
		/// </summary>
		public IEnumerable<ExpenseValueEntity> Expenses { get; private set; }

		internal MimenixDobokuItakuSuidoDefaultOverViewConverter(string originalPath, AHPDFXMLMimenixDobokuItakuSuidoReader beforeData)
		{
			// Every value starts empty or null and only the branches below that find data fill it
			// in. Duty, the rate and rounding values, the contract amounts, deadline and password
			// fields are passed on unchanged.
			int pdfPageCount = 0;
			PDFStringElement year = new PDFStringElement();
			PDFNullableIntElement wareki = new PDFNullableIntElement();
			PDFStringElement sectionName = new PDFStringElement();
			PDFStringElement duty = new PDFStringElement();
			PDFStringElement staffs = new PDFStringElement();
			PDFStringElement telephoneNumber = new PDFStringElement();
			PDFStringElement constructionName = new PDFStringElement();
			PDFStringElement constructionSite = new PDFStringElement();
			PDFStringElement constructionSummary = new PDFStringElement();
			// Nullable so that a form with neither box ticked gives null, which stays distinct
			// from an explicit false.
			bool? keiyakuHouhouKakutei = null;
			bool? keiyakuHouhouGaisan = null;
			PDFStringElement keiyakuHouhouFreeWord = new PDFStringElement();
			bool? isClemency = null;
			PDFStringElement clemencyFreeWord = new PDFStringElement();
			bool? isWorkSiteSearch = null;
			PDFStringElement workSiteSearchFreeWord = new PDFStringElement();
			bool? isClemencyRange = null;
			bool? isPartialPayment = null;
			PDFStringElement partialPaymentTarget = new PDFStringElement();
			PDFStringElement partialPaymentFreeWord = new PDFStringElement();
			PDFStringElement gyoumuNaiyou = new PDFStringElement();
			PDFBoolElement useUnitFractionTakagumi = new PDFBoolElement();
			PDFNullableDoubleElement useRate = new PDFNullableDoubleElement();
			PDFNullableIntElement useRateStartRoundingPoint = new PDFNullableIntElement();
			PDFStringElement nukiKeiyakukin = new PDFStringElement();
			PDFNullableIntElement sekisanJouGenSyogaku = new PDFNullableIntElement();
			PDFNullableIntElement tuujyouSeigyouKin = new PDFNullableIntElement();
			PDFNullableIntElement kyouSyuukeiKin = new PDFNullableIntElement();
			PDFStringElement houseikisyaCodeRote = new PDFStringElement();
			PDFNullableIntElement houseimotoKeiyakukin = new PDFNullableIntElement();
			PDFNullableIntElement maisuu = new PDFNullableIntElement();
			PDFNullableIntElement houseigoKeiyakukin = new PDFNullableIntElement();
			PDFStringElement memo = new PDFStringElement();
			PDFStringElement designMoneySourcePath = new PDFStringElement();
			PDFNullableIntElement designMoney = new PDFNullableIntElement();
			PDFNullableIntElement workMoney = new PDFNullableIntElement();
			PDFNullableIntElement costOfConsumptionTax = new PDFNullableIntElement();
			PDFDateTimeElement deadline = new PDFDateTimeElement();
			PDFStringElement password = new PDFStringElement();
			PDFStringElement passwordAssist = new PDFStringElement();

			List<ExpenseKindConditionValueEntity> kaizenhi = new List<ExpenseKindConditionValueEntity>();

			// Each count falls back to 0 when the assorted page data is missing. For example, 2
			// overview pages plus 1 design-cost page and nothing else gives a pdfPageCount of 3.
			int stdPageCount = beforeData.XMLAssortmentPageData != null ? beforeData.XMLAssortmentPageData.OverViewPages.Count() : 0;
			int designMoneyPageCount = beforeData.XMLAssortmentPageData != null ? beforeData.XMLAssortmentPageData.DesignMoneyPages.Count() : 0;
			int honitakuhiGridPageCount = beforeData.XMLAssortmentPageData != null ? beforeData.XMLAssortmentPageData.HonitakuhiGridPages.Count() : 0;
			int priceTablePageCount = beforeData.XMLAssortmentPageData != null ? beforeData.XMLAssortmentPageData.PriceTablePages.Count() : 0;
			int individualUnitPriceGridPageCount = beforeData.XMLAssortmentPageData != null ? beforeData.XMLAssortmentPageData.IndividualUnitPriceGridPages.Count() : 0;
			int expensesStatementPageCount = beforeData.XMLAssortmentPageData != null ? beforeData.XMLAssortmentPageData.ExpensesStatementPages.Count() : 0;
			int administrativeExpensesClassificationPageCount = beforeData.XMLAssortmentPageData != null ? beforeData.XMLAssortmentPageData.AdministrativeExpensesClassificationPages.Count() : 0;
			pdfPageCount = stdPageCount + designMoneyPageCount + honitakuhiGridPageCount + priceTablePageCount + individualUnitPriceGridPageCount + expensesStatementPageCount + administrativeExpensesClassificationPageCount;

			//This document's Convert.
			if (beforeData.OverViewDocument != null)
			{
				// Count() here counts characters, so only a year text longer than two characters
				// is used and only its first two characters are kept. Shorter text leaves year
				// empty.
				if (!string.IsNullOrEmpty(beforeData.OverViewDocument.Year) && beforeData.OverViewDocument.Year.Count() > 2)
				{
					year.Value = beforeData.OverViewDocument.Year.Substring(0, 2);
					year.PDFSourcePath = originalPath;
					year.Page = beforeData.OverViewDocument.Page;
				}

				//和暦を算出。
				//「令和１年度」「１年」等余分な単語が入ることあり、本来はここで取得すべきか怪しいが
				//元年が指定できなかった為ここで算出し数値を飛ばしている。
				if (beforeData.OverViewDocument.Year.Contains("元"))
				{
					wareki.Value = 1;
					wareki.PDFSourcePath = originalPath;
					wareki.Page = beforeData.OverViewDocument.Page;
				}
				else
				{
					// Any year text without 元 takes its era-year number from TakeOutInt on the
					// same text.
					wareki.Value = beforeData.OverViewDocument.Year.TakeOutInt();
					wareki.PDFSourcePath = originalPath;
					wareki.Page = beforeData.OverViewDocument.Page;
				}
				sectionName.Value = beforeData.OverViewDocument.SectionName;
				sectionName.PDFSourcePath = originalPath;
				sectionName.Page = beforeData.OverViewDocument.Page;
				staffs.Value = beforeData.OverViewDocument.Staffs;
				staffs.PDFSourcePath = originalPath;
				staffs.Page = beforeData.OverViewDocument.Page;

				telephoneNumber.Value = beforeData.OverViewDocument.TelephoneNumber;
				telephoneNumber.PDFSourcePath = originalPath;
				telephoneNumber.Page = beforeData.OverViewDocument.Page;

				constructionName.Value = beforeData.OverViewDocument.ConstructionName;
				constructionName.PDFSourcePath = originalPath;
				constructionName.Page = beforeData.OverViewDocument.Page;

				constructionSite.Value = beforeData.OverViewDocument.ConstructionSite;
				constructionSite.PDFSourcePath = originalPath;
				constructionSite.Page = beforeData.OverViewDocument.Page;

				constructionSummary.Value = beforeData.OverViewDocument.ConstructionSummary;
				constructionSummary.PDFSourcePath = originalPath;
				constructionSummary.Page = beforeData.OverViewDocument.Page;

				// The memo element is filled from the Hatyumoto field.
				memo.Value = beforeData.OverViewDocument.Hatyumoto;
				memo.PDFSourcePath = originalPath;
				memo.Page = beforeData.OverViewDocument.Page;

				// PerformancePeriodContents is checked first, and DeadlineContents is tried only
				// when it has no tick, so at most one of the two flags becomes true and the other
				// stays null. The free text is the ticked field with every check mark removed.
				if (ConverterConf.CheckWords.Any(x => beforeData.OverViewDocument.PerformancePeriodContents.Contains(x)))
				{
					keiyakuHouhouKakutei = true;
					keiyakuHouhouFreeWord.Value = beforeData.OverViewDocument.PerformancePeriodContents;
					foreach (var item in ConverterConf.CheckWords)
					{
						keiyakuHouhouFreeWord.Value = keiyakuHouhouFreeWord.Value.Replace(item, "");
					}
					keiyakuHouhouFreeWord.PDFSourcePath = originalPath;
					keiyakuHouhouFreeWord.Page = beforeData.OverViewDocument.Page;
				}
				else if (ConverterConf.CheckWords.Any(x => beforeData.OverViewDocument.DeadlineContents.Contains(x)))
				{
					keiyakuHouhouGaisan = true;
					keiyakuHouhouFreeWord.Value = beforeData.OverViewDocument.DeadlineContents;
					foreach (var item in ConverterConf.CheckWords)
					{
						keiyakuHouhouFreeWord.Value = keiyakuHouhouFreeWord.Value.Replace(item, "");
					}
					keiyakuHouhouFreeWord.PDFSourcePath = originalPath;
					keiyakuHouhouFreeWord.Page = beforeData.OverViewDocument.Page;
				}

				// A tick in FixedContract takes priority over ApproximateContract, giving false,
				// then true, or null when neither box is ticked.
				if (ConverterConf.CheckWords.Any(x => beforeData.OverViewDocument.FixedContract.Contains(x)))
				{
					isClemency = false;
				}
				else if (ConverterConf.CheckWords.Any(x => beforeData.OverViewDocument.ApproximateContract.Contains(x)))
				{
					isClemency = true;
				}

				// Set whatever the ticks say, so the special-provision text is always carried
				// along.
				clemencyFreeWord.Value = beforeData.OverViewDocument.OtherSpecialProvisions;
				clemencyFreeWord.PDFSourcePath = originalPath;
				clemencyFreeWord.Page = beforeData.OverViewDocument.Page;

				// Free text is recorded only for the site-explanation case, and it reuses
				// ConstructionSummary as its value.
				if (ConverterConf.CheckWords.Any(x => beforeData.OverViewDocument.UnnecessarySiteExplanation.Contains(x)))
				{
					isWorkSiteSearch = false;
				}
				else if (ConverterConf.CheckWords.Any(x => beforeData.OverViewDocument.SiteExplanationContract.Contains(x)))
				{
					isWorkSiteSearch = true;
					workSiteSearchFreeWord.Value = beforeData.OverViewDocument.ConstructionSummary;
					workSiteSearchFreeWord.PDFSourcePath = originalPath;
					workSiteSearchFreeWord.Page = beforeData.OverViewDocument.Page;
				}

				SuccessConvertPoint++;
			}

			//DesignMoney Document.
			if (beforeData.DesignMoneyDocument != null)
			{
				// The しない test comes before the する test, and text that holds neither word leaves
				// the flag null. When the flag is true, the target is the text with する removed,
				// while partialPaymentFreeWord gets only a path and page and no value.
				if (!string.IsNullOrEmpty(beforeData.DesignMoneyDocument.PartialPayment))
				{
					if (beforeData.DesignMoneyDocument.PartialPayment.Contains(ConverterConf.NotPartialPaymentWord))
					{
						isPartialPayment = false;
					}
					else if (beforeData.DesignMoneyDocument.PartialPayment.Contains(ConverterConf.PartialPaymentWord))
					{
						isPartialPayment = true;
						partialPaymentTarget.Value = beforeData.DesignMoneyDocument.PartialPayment.Replace(ConverterConf.PartialPaymentWord, "");
						partialPaymentTarget.PDFSourcePath = originalPath;
						partialPaymentTarget.Page = beforeData.DesignMoneyDocument.Page;
						partialPaymentFreeWord.PDFSourcePath = originalPath;
						partialPaymentFreeWord.Page = beforeData.DesignMoneyDocument.Page;
					}
				}

				StringBuilder stb = new StringBuilder();
				if (beforeData.DesignMoneyDocument.GyoumunaiyouDocuments != null && beforeData.DesignMoneyDocument.GyoumunaiyouDocuments.Any())
				{
					// Rows with an empty Gyoumunaiyou are skipped. Each kept row becomes one line
					// of its non-empty fields in a fixed order, each followed by a space. For
					// example, a name, quantity 10 and unit m give "name 10 m " and then a
					// newline.
					foreach (GyoumunaiyouDocumentEntity item in beforeData.DesignMoneyDocument.GyoumunaiyouDocuments.Where(x => !string.IsNullOrEmpty(x.Gyoumunaiyou)))
					{
						stb.Append(item.Gyoumunaiyou + " ");
						if (!string.IsNullOrEmpty(item.Rikouyoteitsuki))
						{
							stb.Append(item.Rikouyoteitsuki + " ");
						}
						if (!string.IsNullOrEmpty(item.Quantity))
						{
							stb.Append(item.Quantity + " ");
						}
						if (!string.IsNullOrEmpty(item.Unit))
						{
							stb.Append(item.Unit + " ");
						}
						if (!string.IsNullOrEmpty(item.UnitPrice))
						{
							stb.Append(item.UnitPrice + " ");
						}
						if (!string.IsNullOrEmpty(item.Price))
						{
							stb.Append(item.Price + " ");
						}
						stb.Append(Environment.NewLine);
					}
					// Assigned whenever the list has any rows, so if every row is filtered out the
					// value is an empty string.
					gyoumuNaiyou.Value = stb.ToString();
					gyoumuNaiyou.PDFSourcePath = originalPath;
					gyoumuNaiyou.Page = beforeData.DesignMoneyDocument.Page;
				}

				// Each amount is the number that TakeOutInt draws from the design-cost text.
				designMoney.Value = beforeData.DesignMoneyDocument.DesignMoney.TakeOutInt();
				designMoney.PDFSourcePath = originalPath;
				designMoney.Page = beforeData.DesignMoneyDocument.Page;

				workMoney.Value = beforeData.DesignMoneyDocument.ConstructionPrice.TakeOutInt();
				workMoney.PDFSourcePath = originalPath;
				workMoney.Page = beforeData.DesignMoneyDocument.Page;

				costOfConsumptionTax.Value = beforeData.DesignMoneyDocument.ConsumptionTax.TakeOutInt();
				costOfConsumptionTax.PDFSourcePath = originalPath;
				costOfConsumptionTax.Page = beforeData.DesignMoneyDocument.Page;

				SuccessConvertPoint++;
			}

			// Built whether or not either document was found. New empty PDFStringElement instances
			// fill the slots this converter never reads, and the two false flags are passed as
			// they stand.
			OverViewData = new OverViewEntity(
					//基底エンティティー
					originalPath, pdfPageCount,
					false, false,
					new PDFStringElement(),
					//年度及び件名番号
					year, wareki, new PDFStringElement(),
					//課所名他
					sectionName, duty, staffs, telephoneNumber, constructionName, constructionSite, new PDFStringElement(), constructionSummary, new PDFStringElement(),
					//設計金額他
					designMoney, workMoney, costOfConsumptionTax,
					//工期指定の有無他
					keiyakuHouhouKakutei, keiyakuHouhouGaisan, keiyakuHouhouFreeWord, isClemency, clemencyFreeWord,
					isWorkSiteSearch, workSiteSearchFreeWord, isClemencyRange, isPartialPayment, partialPaymentTarget, partialPaymentFreeWord, gyoumuNaiyou);

			//単諸口判別要素及び表紙部分の内容。+経費資料が存在。
			if (beforeData.OverViewDocument != null)
			{
				// The type is always the single-work label, and the detail code list holds only
				// the construction name.
				string type = "単独工事";
				List<string> detailCode = new List<string>();
				detailCode.Add(beforeData.OverViewDocument.ConstructionName);

				//改善費はHonitakuhi内に記載。
				if (beforeData.HonitakuhiGridPages != null)
				{
					// kaizenhi is still empty at this point, so this check always passes and
					// exactly one record is added whenever HonitakuhiGridPages is present.
					if (!kaizenhi.Any(x => Regex.IsMatch(x.RootText, ConverterConf.KaizenhiWord)))
					{
						if (beforeData.HonitakuhiGridPages.Where(x => !string.IsNullOrEmpty(x.Name)).Any(x => Regex.IsMatch(x.Name, ConverterConf.KaizenhiWord)))
						{
							// The page comes from the first named row that matches KaizenhiWord.
							// With no match, the record is added with page 0 and the not-booked
							// wording.
							kaizenhi.Add(new ExpenseKindConditionValueEntity(originalPath, beforeData.HonitakuhiGridPages.Where(x => !string.IsNullOrEmpty(x.Name))
												.Where(x => Regex.IsMatch(x.Name, ConverterConf.KaizenhiWord)).First().Page, "改善費", "計上"));
						}
						else
						{
							kaizenhi.Add(new ExpenseKindConditionValueEntity(originalPath, 0, "改善費", "計上しない"));
						}
					}
				}

				//Output element.
				List<ExpenseValueEntity> exp = new List<ExpenseValueEntity>();
				// Always exactly one entry. Most of its values are the untouched placeholders from
				// above, and kaizenhi holds one record, or none when HonitakuhiGridPages is null.
				exp.Add(new ExpenseValueEntity(
						false, type, string.Empty, useUnitFractionTakagumi, useRate, useRateStartRoundingPoint,
						nukiKeiyakukin, sekisanJouGenSyogaku, tuujyouSeigyouKin, kyouSyuukeiKin,
						houseikisyaCodeRote, houseimotoKeiyakukin, maisuu, houseigoKeiyakukin, memo, designMoneySourcePath, detailCode,
						new PDFNullableIntElement(), new PDFNullableIntElement(), new PDFNullableIntElement(),
						deadline, password, passwordAssist, kaizenhi));

				Expenses = exp;
			}
		}
	}
}
