/*
 * Turns the page groups, tree elements, overview page and design-money page held by an
 * AHPDFXMLMimenixDobokuReader into one OverViewEntity and a list of ExpenseValueEntity. All of
 * the work happens inside the constructor, so the results are ready as soon as it returns. Each
 * extracted value is wrapped in a PDF element that carries originalPath and the page it came from,
 * and SuccessConvertPoint counts which source sections were found. Overview text fields are read
 * first, then the design-money grid feeds a base list of condition entities. Expenses are built by
 * one of three routes: one entry per construction-site detail, one per level-0 tree heading, or a
 * single "単独工事" entry, and each entry gets the base conditions plus an improvement-cost condition.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using XMLParserLibrary.Core;
using XMLParserLibrary.Elements;
using XMLParserLibrary.Entities;
using XMLParserLibrary.Interfaces;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Entities;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Reader;

namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Converter
{
    /// <summary>
    /// 横浜土木XML物理構造パーサーの標準変換クラス
    /// </summary>
    internal class MimenixDobokuDefaultOverViewConverter : IDefaultDataConverter
    {

        /// <summary>
        /// コンバータ設定
        /// </summary>
        MimenixDobokuConverterConf converterConf { get; } = new MimenixDobokuConverterConf();

        /// <summary>
        /// 標準カルチャー
        /// </summary>
        static readonly CultureInfo DefaultCulture = CreateDefaultCulture();

        private static CultureInfo CreateDefaultCulture()
        {
            var culture = new CultureInfo("ja-JP", true);
            culture.DateTimeFormat.Calendar = new JapaneseCalendar();
            return culture;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="originalPath">物理構造解析XMLファイルのパス</param>
        /// <param name="beforeData">物理構造解析XMLリーダークラス</param>
        public MimenixDobokuDefaultOverViewConverter(string originalPath, AHPDFXMLMimenixDobokuReader beforeData)
        {
            //施工集計頁数
            var constructionAggregationPage = (beforeData.XMLAssortmentPageData != null ? beforeData.XMLAssortmentPageData.BidPages.Count() : 0) +
                                              (beforeData.XMLAssortmentPageData != null ? beforeData.XMLAssortmentPageData.OverViewPages.Count() : 0) +
                                              (beforeData.XMLAssortmentPageData != null ? beforeData.XMLAssortmentPageData.DesignMoneyPages.Count() : 0) +
                                              (beforeData.XMLAssortmentPageData != null ? beforeData.XMLAssortmentPageData.TreeGridPages.Count() : 0) +
                                              (beforeData.XMLAssortmentPageData != null ? beforeData.XMLAssortmentPageData.PriceTablePages.Count() : 0) +
                                              (beforeData.XMLAssortmentPageData != null ? beforeData.XMLAssortmentPageData.IndividualUnitPriceGridPages.Count() : 0) +
                                              (beforeData.XMLAssortmentPageData != null ? beforeData.XMLAssortmentPageData.MachineBrazingMaterialSummaryGridPages.Count() : 0) +
                                              (beforeData.XMLAssortmentPageData != null ? beforeData.XMLAssortmentPageData.ExpensesStatementPages.Count() : 0) +
                                              (beforeData.XMLAssortmentPageData != null ? beforeData.XMLAssortmentPageData.AdministrativeExpensesClassificationPages.Count() : 0);

            //施行者別
            bool IsSeikoukasyobetu = false;

            // When the reader has no tree elements, this flag and IsGappei below both stay false
            // and SuccessConvertPoint is not raised for either.
            if (beforeData.TreeDocumentElements != null)
            {
                // A single element with IsSekoukasyobetu set marks the whole document and adds one
                // success point; the else branch only restates the default false.
                if (beforeData.TreeDocumentElements.Any(n => n.IsSekoukasyobetu))
                {
                    IsSeikoukasyobetu = true;
                    // Points are counted per feature found; the aggregate page count above never
                    // adds points.
                    SuccessConvertPoint++;
                }
                else
                {
                    IsSeikoukasyobetu = false;
                }
            }

            //合併
            bool IsGappei = false;

            if (beforeData.TreeDocumentElements != null)
            {
                // Same rule as the flag above: one element with IsGappei set raises the flag and
                // adds its own point, so the two tree flags together can add up to two points.
                if (beforeData.TreeDocumentElements.Any(n => n.IsGappei))
                {
                    IsGappei = true;
                    SuccessConvertPoint++;
                }
                else
                {
                    IsGappei = false;
                }
            }


            //補助項目
            PDFStringElement year = new PDFStringElement();
            // Holds the era-year number, kept apart from the two-character era text in year; it
            // stays as created when OverViewDocument is null.
            PDFNullableIntElement gengou = new PDFNullableIntElement();
            PDFStringElement fillingDate = new PDFStringElement();
            PDFStringElement construction = new PDFStringElement();
            PDFStringElement constructionPlace = new PDFStringElement();
            PDFStringElement summary = new PDFStringElement();
            PDFStringElement reason = new PDFStringElement();
            // These plain strings are reused by every expense route below. Each route overwrites
            // expenseName before it builds an entry, while expenseNameAlias is written only by the
            // site-detail route.
            string expenseName = string.Empty;
            string expenseNameAlias = string.Empty;
            // isTwoDaysAWeekCorrection and consumptionTaxRate are set together from one
            // design-money row, so they are either both filled or both left as created.
            PDFBoolElement isTwoDaysAWeekCorrection = new PDFBoolElement();
            PDFNullableDoubleElement consumptionTaxRate = new PDFNullableDoubleElement();
            PDFNullableIntElement constructionPeriodDays = new PDFNullableIntElement();
            // The four construction-start fields are never assigned in this constructor; they
            // reach every expense exactly as created.
            PDFStringElement constructionStartYearFrontText = new PDFStringElement();
            PDFNullableIntElement constructionStartYear = new PDFNullableIntElement();
            PDFNullableIntElement constructionStartMonth = new PDFNullableIntElement();
            PDFNullableIntElement constructionStartDay = new PDFNullableIntElement();
            // These are filled from ConstructionPeriod only when that text is a date rather than a
            // count of days; constructionPeriodDays holds the other form.
            PDFStringElement constructionPeriodYearFrontText = new PDFStringElement();
            PDFNullableIntElement constructionPeriodYear = new PDFNullableIntElement();
            PDFNullableIntElement constructionPeriodMonth = new PDFNullableIntElement();
            PDFNullableIntElement constructionPeriodDay = new PDFNullableIntElement();
            PDFStringElement hatyumoto1 = new PDFStringElement();
            PDFStringElement hatyumoto2 = new PDFStringElement();
            // Three amounts read from the design-money page; each is Utility.TakeOutInt of the
            // page text, called with int.MaxValue as the second argument.
            PDFNullableIntElement relatedKeihiSum = new PDFNullableIntElement();
            PDFNullableIntElement relatedConstructionExpensesSum = new PDFNullableIntElement();
            PDFNullableIntElement relatedConsumptionTax = new PDFNullableIntElement();
            // The three applicable-* elements come from the condition grid on the design-money
            // page and are shared by every expense built later.
            PDFDateTimeElement isApplicableDate = new PDFDateTimeElement();
            PDFStringElement isApplicableAccidentFrontRear = new PDFStringElement();
            PDFStringElement isApplicableType = new PDFStringElement();
            // Base condition list collected from the design-money grid. Routes that build several
            // entries copy it per entry, while the single-entry routes append to it directly.
            List<ExpenseKindConditionValueEntity> expenseGridConditions = new List<ExpenseKindConditionValueEntity>();

            //国土交通省の別紙様式の基づいてそれぞれの入力
            if (beforeData.OverViewDocument != null)
            {
                // Only texts longer than two characters give an era prefix, which keeps
                // Substring(0, 2) in range; a text of exactly two characters leaves year empty.
                if (!string.IsNullOrEmpty(beforeData.OverViewDocument.Year) && beforeData.OverViewDocument.Year.Count() > 2)
                {
                    // The prefix, path and page are set together, so a year element that has a
                    // value always also records where it came from.
                    year.Value = beforeData.OverViewDocument.Year.Substring(0, 2);
                    year.PDFSourcePath = originalPath;
                    year.Page = beforeData.OverViewDocument.Page;
                }
                // The first year of an era is written as 元 rather than a digit, so it maps
                // straight to 1 instead of going through TakeOutInt.
                if (beforeData.OverViewDocument.Year.Contains("元"))
                {
                    gengou.Value = 1;
                    gengou.PDFSourcePath = originalPath;
                    gengou.Page = beforeData.OverViewDocument.Page;
                }
                else
                {
                    // Any other text goes to Utility.TakeOutInt with int.MaxValue as its second
                    // argument, and the result is stored as returned.
                    gengou.Value = Utility.TakeOutInt(beforeData.OverViewDocument.Year, int.MaxValue);
                    gengou.PDFSourcePath = originalPath;
                    gengou.Page = beforeData.OverViewDocument.Page;
                }
                // Unlike the fields around it, fillingDate receives only its value, with no source
                // path or page.
                fillingDate.Value = beforeData.OverViewDocument.FilingDate;
                construction.PDFSourcePath = originalPath;
                construction.Page = beforeData.OverViewDocument.Page;
                construction.Value = beforeData.OverViewDocument.ConstructionName;
                constructionPlace.PDFSourcePath = originalPath;
                constructionPlace.Page = beforeData.OverViewDocument.Page;
                constructionPlace.Value = beforeData.OverViewDocument.ConstructionSite;
                summary.PDFSourcePath = originalPath;
                summary.Page = beforeData.OverViewDocument.Page;
                summary.Value = beforeData.OverViewDocument.ConstructionSummary;
                reason.PDFSourcePath = originalPath;
                reason.Page = beforeData.OverViewDocument.Page;
                reason.Value = beforeData.OverViewDocument.ReasonForConstruction;

                // Both hatyumoto values are stored as read and are later passed unchanged to every
                // expense entry.
                hatyumoto1.Value = beforeData.OverViewDocument.Hatyumoto1;
                hatyumoto1.PDFSourcePath = originalPath;
                hatyumoto1.Page = beforeData.OverViewDocument.Page;
                hatyumoto2.Value = beforeData.OverViewDocument.Hatyumoto2;
                hatyumoto2.PDFSourcePath = originalPath;
                hatyumoto2.Page = beforeData.OverViewDocument.Page;

                //Add.変換の成功回数加算
                SuccessConvertPoint++;

                // An empty period leaves every period field as created.
                if (!string.IsNullOrEmpty(beforeData.OverViewDocument.ConstructionPeriod))
                {
                    // A period containing 日間 is a duration, so only the number of days is pulled
                    // out. Any other text is read as an end date and split into year, month and
                    // day.
                    if (beforeData.OverViewDocument.ConstructionPeriod.Contains("日間"))
                    {
                        // Only the day count is taken here; the period year, month and day fields
                        // stay as created in this case.
                        constructionPeriodDays.Value = Utility.TakeOutInt(beforeData.OverViewDocument.ConstructionPeriod, int.MaxValue);
                        constructionPeriodDays.PDFSourcePath = originalPath;
                        constructionPeriodDays.Page = beforeData.OverViewDocument.Page;
                    }
                    else
                    {
                        // Same length guard as for Year: the first two characters are kept as the
                        // era prefix only when the text is longer than two.
                        if (beforeData.OverViewDocument.ConstructionPeriod.Count() > 2)
                        {
                            constructionPeriodYearFrontText.Value = beforeData.OverViewDocument.ConstructionPeriod.Substring(0, 2);
                            constructionPeriodYearFrontText.PDFSourcePath = originalPath;
                            constructionPeriodYearFrontText.Page = beforeData.OverViewDocument.Page;
                        }
                        // Each date part is the text Utility.TakeOutSpecificWordCharactersAgoWord
                        // returns for the marker and the count 2, which is then turned into a
                        // number; 元 again stands for year 1.
                        var getYear = Utility.TakeOutSpecificWordCharactersAgoWord(beforeData.OverViewDocument.ConstructionPeriod, "年", 2);
                        if (getYear.Contains("元"))
                        {
                            constructionPeriodYear.Value = 1;
                        }
                        else
                        {
                            constructionPeriodYear.Value = Utility.TakeOutInt(getYear, int.MaxValue);
                        }
                        constructionPeriodYear.PDFSourcePath = originalPath;
                        constructionPeriodYear.Page = beforeData.OverViewDocument.Page;

                        // Month and day use the same call with 月 and 日. They are reached only when
                        // the text has no 日間, so the 日 marker here belongs to the date.
                        var getMonth = Utility.TakeOutSpecificWordCharactersAgoWord(beforeData.OverViewDocument.ConstructionPeriod, "月", 2);
                        constructionPeriodMonth.Value = Utility.TakeOutInt(getMonth, int.MaxValue);
                        constructionPeriodMonth.PDFSourcePath = originalPath;
                        constructionPeriodMonth.Page = beforeData.OverViewDocument.Page;

                        var getDay = Utility.TakeOutSpecificWordCharactersAgoWord(beforeData.OverViewDocument.ConstructionPeriod, "日", 2);
                        constructionPeriodDay.Value = Utility.TakeOutInt(getDay, int.MaxValue);
                        constructionPeriodDay.PDFSourcePath = originalPath;
                        constructionPeriodDay.Page = beforeData.OverViewDocument.Page;
                    }
                }
            }
            // Without a design-money page the amounts and applicable conditions stay empty and no
            // expense entry is built, which leaves Expenses null.
            if (beforeData.DesignMoneyDocument != null)
            {
                relatedKeihiSum.Value = Utility.TakeOutInt(beforeData.DesignMoneyDocument.DesignMoney, int.MaxValue);
                relatedKeihiSum.PDFSourcePath = originalPath;
                relatedKeihiSum.Page = beforeData.DesignMoneyDocument.Page;
                // ConstructionPrice and ConsumptionTax are handled the same way as DesignMoney,
                // each tagged with the design-money page.
                relatedConstructionExpensesSum.Value = Utility.TakeOutInt(beforeData.DesignMoneyDocument.ConstructionPrice, int.MaxValue);
                relatedConstructionExpensesSum.PDFSourcePath = originalPath;
                relatedConstructionExpensesSum.Page = beforeData.DesignMoneyDocument.Page;
                relatedConsumptionTax.Value = Utility.TakeOutInt(beforeData.DesignMoneyDocument.ConsumptionTax, int.MaxValue);
                relatedConsumptionTax.PDFSourcePath = originalPath;
                relatedConsumptionTax.Page = beforeData.DesignMoneyDocument.Page;

                // Each grid row is matched against the configured titles in order; a row whose
                // title matches one branch is never checked against the later branches.
                foreach (var expenseGridCondition in beforeData.DesignMoneyDocument.ExpenseGridConditions)
                {
                    //適用年度版
                    if (expenseGridCondition.ConditionTitle == converterConf.ApplicableYearVersionWord)
                    {
                        // The word 基準 is removed before the exact parse with the ja-JP culture. On
                        // failure the value is null, but the path and page are still set, so the
                        // element still records where the row was found.
                        if (!DateTime.TryParseExact(expenseGridCondition.ConditionValue.Replace("基準", ""), "ggyy年M月d日", DefaultCulture, DateTimeStyles.AllowWhiteSpaces, out DateTime isApplicableDateParse))
                        {
                            isApplicableDate.Value = null;
                            isApplicableDate.PDFSourcePath = originalPath;
                            isApplicableDate.Page = beforeData.DesignMoneyDocument.Page;
                        }
                        else
                        {
                            isApplicableDate.Value = isApplicableDateParse;
                            isApplicableDate.PDFSourcePath = originalPath;
                            isApplicableDate.Page = beforeData.DesignMoneyDocument.Page;
                        }
                    }
                    //設計造成調整者
                    else if (expenseGridCondition.ConditionTitle == converterConf.AdjustmentType)
                    {
                        // The adjustment text is kept whole; later it decides, through
                        // GassanJudgmentWord, whether expenses are split into several entries.
                        isApplicableAccidentFrontRear.Value = expenseGridCondition.ConditionValue;
                        isApplicableAccidentFrontRear.PDFSourcePath = originalPath;
                        isApplicableAccidentFrontRear.Page = beforeData.DesignMoneyDocument.Page;
                    }
                    //工期半日単位の率計上
                    else if (expenseGridCondition.ConditionTitle == converterConf.IsTwoDaysAWeekCorrection)
                    {
                        //""(空のとき)は許容しませんプログラムが動きません
                        if (expenseGridCondition.ConditionValue.Contains("あり"))
                        {
                            isTwoDaysAWeekCorrection.Value = true;
                            isTwoDaysAWeekCorrection.PDFSourcePath = originalPath;
                            isTwoDaysAWeekCorrection.Page = beforeData.DesignMoneyDocument.Page;

                            // consumptionTaxRate is not read from the grid; its value of 100.0 or
                            // 0 follows only from whether the correction row contains あり.
                            consumptionTaxRate.Value = 100.0;
                            consumptionTaxRate.PDFSourcePath = originalPath;
                            consumptionTaxRate.Page = beforeData.DesignMoneyDocument.Page;
                        }
                        else
                        {
                            // Any value without あり, including one that names some other wording,
                            // gives false and a rate of 0.
                            isTwoDaysAWeekCorrection.Value = false;
                            isTwoDaysAWeekCorrection.PDFSourcePath = originalPath;
                            isTwoDaysAWeekCorrection.Page = beforeData.DesignMoneyDocument.Page;

                            consumptionTaxRate.Value = 0;
                            consumptionTaxRate.PDFSourcePath = originalPath;
                            consumptionTaxRate.Page = beforeData.DesignMoneyDocument.Page;
                        }
                        //Act.2023、横浜市特有処理
                        expenseGridConditions.Add(new ExpenseKindConditionValueEntity(originalPath, beforeData.DesignMoneyDocument.Page, expenseGridCondition.ConditionTitle, expenseGridCondition.ConditionValue));
                    }
                    //適用区分
                    else if (expenseGridCondition.ConditionTitle == converterConf.ApplicationType)
                    {
                        // Besides filling isApplicableType, this row is added to the base
                        // condition list, as the correction row is; the applicable-year and
                        // adjustment rows are never added.
                        isApplicableType.Value = expenseGridCondition.ConditionValue;
                        isApplicableType.PDFSourcePath = originalPath;
                        isApplicableType.Page = beforeData.DesignMoneyDocument.Page;

                        //Act.2023、横浜市特有処理
                        expenseGridConditions.Add(new ExpenseKindConditionValueEntity(originalPath, beforeData.DesignMoneyDocument.Page, expenseGridCondition.ConditionTitle, expenseGridCondition.ConditionValue));
                    }
                    //それ以外(※TitleとValueが空白でないとき)
                    else
                    {
                        // Rows that match no configured title are kept only when both title and
                        // value are non-empty, so blank grid lines never become conditions.
                        if (!string.IsNullOrEmpty(expenseGridCondition.ConditionTitle) && !string.IsNullOrEmpty(expenseGridCondition.ConditionValue))
                        {
                            //Act.2023、横浜市特有処理
                            expenseGridConditions.Add(new ExpenseKindConditionValueEntity(originalPath, beforeData.DesignMoneyDocument.Page, expenseGridCondition.ConditionTitle, expenseGridCondition.ConditionValue));
                        }
                    }
                }

                //Add.変換の成功回数加算
                SuccessConvertPoint++;
            }

            // OverViewData is built even when the overview or design-money page is missing, in
            // which case the extracted elements reach it as created. The bare new elements and
            // nulls fill positions this converter does not read.
            OverViewData = new OverViewEntity(originalPath, constructionAggregationPage, IsSeikoukasyobetu, IsGappei, new PDFStringElement() { },
                                              year, gengou, fillingDate, new PDFStringElement() { }, new PDFStringElement() { },
                                              new PDFStringElement() { }, new PDFStringElement() { }, construction,
                                              constructionPlace, new PDFStringElement() { }, summary, reason, relatedKeihiSum, relatedConstructionExpensesSum,
                                              relatedConsumptionTax, null, null, new PDFStringElement() { }, null, new PDFStringElement() { },
                                              null, new PDFStringElement() { }, null, null, new PDFStringElement() { }, new PDFStringElement() { },
                                              new PDFStringElement() { });
            // This second check on the design-money page means Expenses is assigned only when that
            // page exists.
            if (beforeData.DesignMoneyDocument != null)
            {
                // && binds tighter than ||, so the split route runs in two cases: the adjustment
                // text contains GassanJudgmentWord and a named level-0 tree element exists, or
                // site expense information is present at all. For example, site information with
                // an empty adjustment text still takes this route.
                if (!string.IsNullOrEmpty(isApplicableAccidentFrontRear.Value) &&
                    isApplicableAccidentFrontRear.Value.Contains(converterConf.GassanJudgmentWord) &&
                    beforeData.TreeDocumentElements.Any(n => !string.IsNullOrEmpty(n.Name) && n.Level == 0) ||
                    beforeData.ExpenseInformationByConstructionSite != null)
                {

                    //経費算出
                    List<ExpenseValueEntity> outputExpenses = new List<ExpenseValueEntity>();

                    //2018以降
                    if (beforeData.ExpenseInformationByConstructionSite != null &&
                        beforeData.ExpenseInformationByConstructionSite.ExpenseInformationByConstructionSiteDetails != null &&
                        beforeData.ExpenseInformationByConstructionSite.ExpenseInformationByConstructionSiteDetails.Any())
                    {


                        // Details with an empty name are skipped and never produce an entry.
                        foreach (var expenseInformationByConstructionSiteDetail in beforeData.ExpenseInformationByConstructionSite.ExpenseInformationByConstructionSiteDetails.Where(x => !string.IsNullOrEmpty(x.ExpenseInformationName)))
                        {

                            // At most one entry is the main expense area: the first detail whose
                            // IsParent contains IsParentWord gets true, and later parent details
                            // get false because an entry already holds the flag.
                            bool IsMainExpenseArea = false;

                            List<ExpenseKindConditionValueEntity> copyExpenseGridConditions = new List<ExpenseKindConditionValueEntity>();

                            // A fresh copy per detail keeps the site and improvement-cost
                            // conditions added below from leaking into other entries.
                            copyExpenseGridConditions.AddRange(expenseGridConditions);

                            //親経費の場合
                            if (!string.IsNullOrEmpty(expenseInformationByConstructionSiteDetail.IsParent) && expenseInformationByConstructionSiteDetail.IsParent.Contains(converterConf.IsParentWord))
                            {
                                // outputExpenses is checked rather than a local flag, so the
                                // one-main-area rule holds across iterations of this loop.
                                if (!outputExpenses.Any(n => n.IsMainExpenseArea == true))
                                {
                                    IsMainExpenseArea = true;
                                }
                            }

                            //expenseName
                            expenseName = expenseInformationByConstructionSiteDetail.ExpenseInformationName;
                            // The alias is the first match of ExpenseAreaNameAliasWord in the
                            // name. A detail with no match gets an empty alias.
                            expenseNameAlias = string.Empty;
                            if (Regex.IsMatch(expenseInformationByConstructionSiteDetail.ExpenseInformationName, converterConf.ExpenseAreaNameAliasWord))
                            {
                                expenseNameAlias = Regex.Match(expenseInformationByConstructionSiteDetail.ExpenseInformationName, converterConf.ExpenseAreaNameAliasWord).Value;
                            }
                            //ConstructionSite
                            if (!string.IsNullOrEmpty(expenseInformationByConstructionSiteDetail.ConstructionSite))
                            {
                                // Site and improvement-cost values are appended as extra
                                // conditions under the configured titles, using the design-money
                                // page number.
                                copyExpenseGridConditions.Add(new ExpenseKindConditionValueEntity(originalPath, beforeData.DesignMoneyDocument.Page, converterConf.ConstructionSiteTitleWord, expenseInformationByConstructionSiteDetail.ConstructionSite));
                            }
                            //OnSiteEnvironmentImprovementCosts
                            if (!string.IsNullOrEmpty(expenseInformationByConstructionSiteDetail.OnSiteEnvironmentImprovementCosts))
                            {
                                // Both are appended before the item-range step, so the
                                // KaizenhiWord check below also tests these added conditions.
                                copyExpenseGridConditions.Add(new ExpenseKindConditionValueEntity(originalPath, beforeData.DesignMoneyDocument.Page, converterConf.OnSiteEnvironmentImprovementCostsTitleWord, expenseInformationByConstructionSiteDetail.OnSiteEnvironmentImprovementCosts));
                            }

                            //TreeDocumentElementsから対象を抜き出す
                            var targetTreeDocumentElements = beforeData.TreeDocumentElements.Where(n => !string.IsNullOrEmpty(n.Name) && n.Level == 0 && n.Name.Contains(expenseInformationByConstructionSiteDetail.ExpenseInformationName));

                            //Act.TreeElementIdを使って科目に繋げる方法は扱わない


                            //科目範囲
                            List<string> keiyakuKeihiValuesNotWorksPaymentRatio = new List<string>();
                            //２０１８より後の書き方
                            if (targetTreeDocumentElements != null && targetTreeDocumentElements.Count() == 1)
                            {
                                // The item list for this entry is built this way only when exactly
                                // one named level-0 element contains the detail name; that
                                // element's name opens the list.
                                keiyakuKeihiValuesNotWorksPaymentRatio.Add(targetTreeDocumentElements.First().Name);

                                var childTreeDocuments = beforeData.TreeDocumentElements.Where(n =>
                                                                  (n.Level == 1 || n.Level == 2) && n.TotalLineNumber > targetTreeDocumentElements.First().TotalLineNumber
                                                                  && n.TotalLineNumber < beforeData.TreeDocumentElements.Where(x => x.Level == 0 && x.TotalLineNumber > targetTreeDocumentElements.First().TotalLineNumber).Select(y => y.TotalLineNumber).DefaultIfEmpty(int.MaxValue).Min());
                                // Names of the selected level 1 or 2 rows follow the level-0 name
                                // in the item list.
                                keiyakuKeihiValuesNotWorksPaymentRatio.AddRange(childTreeDocuments.Select(n => n.Name));

                                // When the detail already gave an improvement-cost value, that
                                // value was added above, so the 改善費 condition is derived here only
                                // when it is empty.
                                if (string.IsNullOrEmpty(expenseInformationByConstructionSiteDetail.OnSiteEnvironmentImprovementCosts))
                                {
                                    // 計上 is added when no condition's RootText matches
                                    // KaizenhiWord yet and the target name does. Otherwise 計上しない
                                    // is added with page 0, and that also happens when a matching
                                    // condition already exists.
                                    if (!copyExpenseGridConditions.Any(x => Regex.IsMatch(x.RootText, converterConf.KaizenhiWord)) &&
                                        targetTreeDocumentElements.Where(x => !string.IsNullOrEmpty(x.Name)).Any(x => Regex.IsMatch(x.Name, converterConf.KaizenhiWord)))
                                    {
                                        // The page comes from the first target element whose name
                                        // matches KaizenhiWord, which is the same element the test
                                        // just found.
                                        copyExpenseGridConditions.Add(new ExpenseKindConditionValueEntity(originalPath,
                                                                                                         targetTreeDocumentElements.Where(x => !string.IsNullOrEmpty(x.Name)).Where(x => Regex.IsMatch(x.Name, converterConf.KaizenhiWord)).First().Page,
                                                                                                         "改善費",
                                                                                                         "計上"));
                                    }
                                    else
                                    {
                                        //※改善費がない場合は、空白を入力するなしも書く
                                        copyExpenseGridConditions.Add(new ExpenseKindConditionValueEntity(originalPath,
                                                                                                         0,
                                                                                                         "改善費",
                                                                                                         "計上しない"));
                                    }
                                }
                            }
                            else
                            {
                                //２０１８より前の書き方
                                keiyakuKeihiValuesNotWorksPaymentRatio = beforeData.TreeDocumentElements.Where(n => n.Level == 0 || n.Level == 1).Select(n => n.Name).ToList();

                                // When zero or several level-0 elements match, every level 0 and 1
                                // name in the tree becomes the item list, and the improvement-cost
                                // check scans the whole tree instead of one target.
                                if (string.IsNullOrEmpty(expenseInformationByConstructionSiteDetail.OnSiteEnvironmentImprovementCosts))
                                {
                                    if (!copyExpenseGridConditions.Any(x => Regex.IsMatch(x.RootText, converterConf.KaizenhiWord)) &&
                                        beforeData.TreeDocumentElements.Where(x => !string.IsNullOrEmpty(x.Name)).Any(x => Regex.IsMatch(x.Name, converterConf.KaizenhiWord)))
                                    {
                                        // Same rule as the branch above, except that the page is
                                        // taken from the first matching name anywhere in the tree.
                                        copyExpenseGridConditions.Add(new ExpenseKindConditionValueEntity(originalPath,
                                                                                                         beforeData.TreeDocumentElements.Where(x => !string.IsNullOrEmpty(x.Name)).Where(x => Regex.IsMatch(x.Name, converterConf.KaizenhiWord)).First().Page,
                                                                                                         "改善費",
                                                                                                         "計上"));
                                    }
                                    else
                                    {
                                        //※改善費がない場合は、空白を入力するなしも書く
                                        copyExpenseGridConditions.Add(new ExpenseKindConditionValueEntity(originalPath,
                                                                                                         0,
                                                                                                         "改善費",
                                                                                                         "計上しない"));
                                    }
                                }
                            }

                            // Every entry receives the same element objects for the correction
                            // flag, period, ordering parties and applicable conditions. Only the
                            // main flag, name, alias, item list and condition copy differ between
                            // entries. The three new int elements fill positions not read here.
                            outputExpenses.Add(new ExpenseValueEntity(IsMainExpenseArea,
                                                                      expenseName,
                                                                      expenseNameAlias,
                                                                      isTwoDaysAWeekCorrection,
                                                                      consumptionTaxRate,
                                                                      constructionPeriodDays,
                                                                      constructionStartYearFrontText,
                                                                      constructionStartYear,
                                                                      constructionStartMonth,
                                                                      constructionStartDay,
                                                                      constructionPeriodYearFrontText,
                                                                      constructionPeriodYear,
                                                                      constructionPeriodMonth,
                                                                      constructionPeriodDay,
                                                                      hatyumoto1,
                                                                      hatyumoto2,
                                                                      keiyakuKeihiValuesNotWorksPaymentRatio,
                                                                      new PDFNullableIntElement() { },
                                                                      new PDFNullableIntElement() { },
                                                                      new PDFNullableIntElement() { },
                                                                      isApplicableDate,
                                                                      isApplicableAccidentFrontRear,
                                                                      isApplicableType,
                                                                      copyExpenseGridConditions));
                        }
                    }
                    //2017以前
                    else
                    {
                        //ExpenseInformationByConstructionSiteがないと、改善費の情報を取り込むことができない。
                        IEnumerable<MimenixDobokuTreeDocumentEntity> readTreeDocumentElements = beforeData.TreeDocumentElements.Where(n => !string.IsNullOrEmpty(n.Name) && n.Level == 0);

                        //除外する科目があった場合の流れ
                        IEnumerable<int> keihiZoneTotalLineNumbers = MimenixDobokuConverterUtility.GetKeihiZoneTotalLineNumbers(readTreeDocumentElements, converterConf.KeihiZoneWords);

                        // Only named level-0 tree elements are candidates; each accepted one
                        // becomes an entry with IsMainExpenseArea false, and the alias is left as
                        // it was.
                        foreach (var treeDocument in readTreeDocumentElements)
                        {
                            // Each heading gets its own copy so that its 改善費 condition stays with
                            // it; the copy is made even for headings that are then skipped.
                            List<ExpenseKindConditionValueEntity> copyExpenseGridConditions = new List<ExpenseKindConditionValueEntity>();

                            copyExpenseGridConditions.AddRange(expenseGridConditions);

                            // A heading is skipped when any NotKeihiryouikiRuns entry contains its
                            // name, or when its TotalLineNumber is among those that
                            // GetKeihiZoneTotalLineNumbers returned for KeihiZoneWords.
                            if (!converterConf.NotKeihiryouikiRuns.Any(n => n.Contains(treeDocument.Name)) &&
                                !keihiZoneTotalLineNumbers.Any(x => x == treeDocument.TotalLineNumber))
                            {
                                //expenseName
                                expenseName = treeDocument.Name;

                                List<string> Extraction()
                                {
                                    List<string> keiyakuKeihiValuesNotWorksPaymentRatio = new List<string>();
                                    // The heading's own name comes first in the list, ahead of its
                                    // level-1 rows.
                                    keiyakuKeihiValuesNotWorksPaymentRatio.Add(treeDocument.Name);
                                    var childTreeDocuments = beforeData.TreeDocumentElements.Where(n => n.Level == 1 && n.TotalLineNumber > treeDocument.TotalLineNumber
                                                                      && n.TotalLineNumber < readTreeDocumentElements.Where(x => x.TotalLineNumber > treeDocument.TotalLineNumber).Select(y => y.TotalLineNumber).DefaultIfEmpty(int.MaxValue).Min());
                                    keiyakuKeihiValuesNotWorksPaymentRatio.AddRange(childTreeDocuments.Select(n => n.Name));

                                    return keiyakuKeihiValuesNotWorksPaymentRatio;
                                }

                                // Extraction is a local function, so it reads the treeDocument and
                                // readTreeDocumentElements of the current iteration.
                                var keiyakuKeihiValues = Extraction();

                                // The improvement-cost search here scans all level-0 headings
                                // rather than only this one. Every entry therefore gets 計上 when
                                // any heading matches KaizenhiWord and no base condition already
                                // does.
                                if (!copyExpenseGridConditions.Any(x => Regex.IsMatch(x.RootText, converterConf.KaizenhiWord)) &&
                                    readTreeDocumentElements.Where(x => !string.IsNullOrEmpty(x.Name)).Any(x => Regex.IsMatch(x.Name, converterConf.KaizenhiWord)))
                                {
                                    copyExpenseGridConditions.Add(new ExpenseKindConditionValueEntity(originalPath,
                                                                                                     readTreeDocumentElements.Where(x => !string.IsNullOrEmpty(x.Name)).Where(x => Regex.IsMatch(x.Name, converterConf.KaizenhiWord)).First().Page,
                                                                                                     "改善費",
                                                                                                     "計上"));
                                }
                                else
                                {
                                    //※改善費がない場合は、空白を入力するなしも書く
                                    copyExpenseGridConditions.Add(new ExpenseKindConditionValueEntity(originalPath,
                                                                                                     0,
                                                                                                     "改善費",
                                                                                                     "計上しない"));
                                }

                                //Act.TreeElementIdを使って科目に繋げる方法は扱わない

                                outputExpenses.Add(new ExpenseValueEntity(false,
                                                                      expenseName,
                                                                      expenseNameAlias,
                                                                      isTwoDaysAWeekCorrection,
                                                                      consumptionTaxRate,
                                                                      constructionPeriodDays,
                                                                      constructionStartYearFrontText,
                                                                      constructionStartYear,
                                                                      constructionStartMonth,
                                                                      constructionStartDay,
                                                                      constructionPeriodYearFrontText,
                                                                      constructionPeriodYear,
                                                                      constructionPeriodMonth,
                                                                      constructionPeriodDay,
                                                                      hatyumoto1,
                                                                      hatyumoto2,
                                                                      keiyakuKeihiValues,
                                                                      new PDFNullableIntElement() { },
                                                                      new PDFNullableIntElement() { },
                                                                      new PDFNullableIntElement() { },
                                                                      isApplicableDate,
                                                                      isApplicableAccidentFrontRear,
                                                                      isApplicableType,
                                                                      copyExpenseGridConditions));
                            }
                        }

                    }

                    //経費が一件も作成できなかった場合は単独工事として扱う
                    if (outputExpenses.Count() < 1)
                    {
                        // Reached when neither loop produced an entry. The single entry takes the
                        // fixed name 単独工事 and every level 0 and 1 name as its items.
                        expenseName = "単独工事";
                        IEnumerable<string> keiyakuKeihiValuesNotWorksPaymentRatio = beforeData.TreeDocumentElements.Where(n => n.Level == 0 || n.Level == 1).Select(n => n.Name);

                        // Here the base list itself receives the 改善費 condition instead of a copy,
                        // since no other entry uses it afterwards.
                        if (!expenseGridConditions.Any(x => Regex.IsMatch(x.RootText, converterConf.KaizenhiWord)) &&
                            beforeData.TreeDocumentElements.Where(x => !string.IsNullOrEmpty(x.Name)).Any(x => Regex.IsMatch(x.Name, converterConf.KaizenhiWord)))
                        {
                            // The page is that of the first named tree element matching
                            // KaizenhiWord; in the other branch the condition gets page 0, since
                            // no row backs it.
                            expenseGridConditions.Add(new ExpenseKindConditionValueEntity(originalPath,
                                                                                             beforeData.TreeDocumentElements.Where(x => !string.IsNullOrEmpty(x.Name)).Where(x => Regex.IsMatch(x.Name, converterConf.KaizenhiWord)).First().Page,
                                                                                             "改善費",
                                                                                             "計上"));
                        }
                        else
                        {
                            //※改善費がない場合は、空白を入力するなしも書く
                            expenseGridConditions.Add(new ExpenseKindConditionValueEntity(originalPath,
                                                                                             0,
                                                                                             "改善費",
                                                                                             "計上しない"));
                        }

                        // A new list replaces the empty one before the single entry is added.
                        outputExpenses = new List<ExpenseValueEntity>();
                        // IsMainExpenseArea is passed as false, so no entry on this path is marked
                        // as the main area.
                        outputExpenses.Add(new ExpenseValueEntity(false,
                                                                  expenseName,
                                                                  expenseNameAlias,
                                                                  isTwoDaysAWeekCorrection,
                                                                  consumptionTaxRate,
                                                                  constructionPeriodDays,
                                                                  constructionStartYearFrontText,
                                                                  constructionStartYear,
                                                                  constructionStartMonth,
                                                                  constructionStartDay,
                                                                  constructionPeriodYearFrontText,
                                                                  constructionPeriodYear,
                                                                  constructionPeriodMonth,
                                                                  constructionPeriodDay,
                                                                  hatyumoto1,
                                                                  hatyumoto2,
                                                                  keiyakuKeihiValuesNotWorksPaymentRatio,
                                                                  new PDFNullableIntElement() { },
                                                                  new PDFNullableIntElement() { },
                                                                  new PDFNullableIntElement() { },
                                                                  isApplicableDate,
                                                                  isApplicableAccidentFrontRear,
                                                                  isApplicableType,
                                                                  expenseGridConditions));
                    }

                    // Expenses holds whichever list this route produced, and at this point it
                    // always contains at least one entry.
                    Expenses = outputExpenses;
                }
                else
                {
                    //それ以外のものの場合はこっちに来て項目名を入れていく処理
                    //expenseName
                    expenseName = "単独工事";
                    // Same single-entry build as the fallback above, reached when the split-route
                    // condition is false. The names are a deferred LINQ query, evaluated each time
                    // it is enumerated rather than here.
                    IEnumerable<string> keiyakuKeihiValuesNotWorksPaymentRatio = beforeData.TreeDocumentElements.Where(n => n.Level == 0 || n.Level == 1).Select(n => n.Name);

                    // 計上 applies when some name anywhere in the tree matches KaizenhiWord and no
                    // base condition does; otherwise 計上しない is added with page 0.
                    if (!expenseGridConditions.Any(x => Regex.IsMatch(x.RootText, converterConf.KaizenhiWord)) &&
                        beforeData.TreeDocumentElements.Where(x => !string.IsNullOrEmpty(x.Name)).Any(x => Regex.IsMatch(x.Name, converterConf.KaizenhiWord)))
                    {
                        expenseGridConditions.Add(new ExpenseKindConditionValueEntity(originalPath,
                                                                                         beforeData.TreeDocumentElements.Where(x => !string.IsNullOrEmpty(x.Name)).Where(x => Regex.IsMatch(x.Name, converterConf.KaizenhiWord)).First().Page,
                                                                                         "改善費",
                                                                                         "計上"));
                    }
                    else
                    {
                        //※改善費がない場合は、空白を入力するなしも書く
                        expenseGridConditions.Add(new ExpenseKindConditionValueEntity(originalPath,
                                                                                         0,
                                                                                         "改善費",
                                                                                         "計上しない"));
                    }

                    // Unlike the split route, this list is always created with exactly one entry.
                    List<ExpenseValueEntity> outputExpenses = new List<ExpenseValueEntity>();
                    outputExpenses.Add(new ExpenseValueEntity(false,
                                                              expenseName,
                                                              expenseNameAlias,
                                                              isTwoDaysAWeekCorrection,
                                                              consumptionTaxRate,
                                                              constructionPeriodDays,
                                                              constructionStartYearFrontText,
                                                              constructionStartYear,
                                                              constructionStartMonth,
                                                              constructionStartDay,
                                                              constructionPeriodYearFrontText,
                                                              constructionPeriodYear,
                                                              constructionPeriodMonth,
                                                              constructionPeriodDay,
                                                              hatyumoto1,
                                                              hatyumoto2,
                                                              keiyakuKeihiValuesNotWorksPaymentRatio,
                                                              new PDFNullableIntElement() { },
                                                              new PDFNullableIntElement() { },
                                                              new PDFNullableIntElement() { },
                                                              isApplicableDate,
                                                              isApplicableAccidentFrontRear,
                                                              isApplicableType,
                                                              expenseGridConditions));
                    // Expenses is assigned only on this path and on the split path above, both
                    // inside the design-money check.
                    Expenses = outputExpenses;
                }
            }
        }

        /// <summary>
        /// 変換に成功した回数
        /// </summary>
        public int SuccessConvertPoint { get; private set; }

        /// <summary>
        /// 概要
        /// </summary>
        public OverViewEntity OverViewData { get; private set; }

        /// <summary>
        /// 経費
        /// </summary>
        public IEnumerable<ExpenseValueEntity> Expenses { get; private set; }
    }
}
