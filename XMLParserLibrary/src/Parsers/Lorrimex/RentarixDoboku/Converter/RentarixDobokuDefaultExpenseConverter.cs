/*
 * Turns an already-parsed reader into one expense entry per cost area. All the work happens in the
 * constructor, so callers read CombineType, Expenses and SuccessConvertPoint only after
 * construction. CombineType is chosen from the tree documents alone. When data lists exist, each
 * area group in them yields an entry whose conditions and two-day closure values come from its own
 * rows, and tree-document areas absent from the data lists get entries built from the title page
 * only. Without data lists, every tree-document area gets such a title-only entry. Title-page and
 * design-money fields are read again for every area, so all entries share the same period,
 * ordering office, commissioned flag and application date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.Types;
using XMLParserLibrary.Parsers.Lorrimex.RentarixDoboku.Reader;
using XMLParserLibrary.Entities;
using XMLParserLibrary.Parsers.Lorrimex.RentarixDoboku.Entities;
using XMLParserLibrary.Elements;
using System.Globalization;
using XMLParserLibrary.Core;
using Privizo.Common.Format;

namespace XMLParserLibrary.Parsers.Lorrimex.RentarixDoboku.Converter
{
    /// <summary>
    /// Built once per reader and holds no state beyond its three results. The same ConverterConf
    /// instance supplies every keyword compared below.
    /// </summary>
    internal class RentarixDobokuDefaultExpenseConverter
    {
        /// <summary>
        /// Single configuration instance that supplies the match words: the period days and end-day
        /// words, the commissioned word, the condition titles and the four two-day achievement
        /// values. Every branch reads from it.
        /// </summary>
        private RentarixDobokuConverterConf ConverterConf { get; } = new RentarixDobokuConverterConf();

        /// <summary>
        /// Starts at zero and grows only from construction-period fields, once per area group. For
        /// example, three areas with a period text long enough for an era and a parsed end date
        /// score 6: one era point and one end-date point for each area. No other field adds to it.
        /// </summary>
        public int SuccessConvertPoint { get; private set; }
        /// <summary>
        /// Set before any expense is built and derived only from TreeDocuments. It does not depend
        /// on DataLists.
        /// </summary>
        public CombineType CombineType { get; private set; }

        /// <summary>
        /// Left null when DataLists is empty and TreeDocuments is null. Otherwise it holds the list
        /// built below, with areas in the order their words first appear, since LINQ GroupBy keeps
        /// first-appearance order.
        /// </summary>
        public IEnumerable<XMLParserLibrary.Entities.ExpenseValueEntity> Expenses { get; private set; }

        /// <summary>
        /// originalPath is stamped as PDFSourcePath on every element that gets a value. beforeData
        /// must already have its title, design-money, tree and data-list documents populated.
        /// </summary>
        internal RentarixDobokuDefaultExpenseConverter(string originalPath, AHPDFXMLRentarixDobokuReader beforeData)
        {
            // Any tree document flagged IsSekoukasyobetu makes the result Vertical, even when
            // several area words exist.
            if (beforeData.TreeDocuments != null && beforeData.TreeDocuments.Any(x => x.IsSekoukasyobetu))
            {
                this.CombineType = CombineType.Vertical;
            }
            else
            {
                #region CombineType.None or CombineType.Horizontal

                // Counts the distinct area words among tree documents. For example, words X, X, Y
                // give two groups and Horizontal, while X, X give one group and None. Null
                // TreeDocuments also give None.
                if (beforeData.TreeDocuments != null && beforeData.TreeDocuments.GroupBy(x => x.KeihitaisyouryouikiWord).Count() > 1)
                {
                    this.CombineType = CombineType.Horizontal;
                }
                else
                {
                    this.CombineType = CombineType.None;
                }

                #endregion
            }

            // Shared by every path below; each area appends exactly one entry.
            var resultExpenseValue = new List<XMLParserLibrary.Entities.ExpenseValueEntity>();

            // A non-empty data list selects the path where conditions come from detail rows. An
            // empty or null one falls to the else branch, which builds entries from tree documents
            // only.
            if (beforeData.DataLists != null && beforeData.DataLists.Any())
            {
                // A deferred grouping, reused below to exclude tree-document areas already covered
                // here. Each use re-groups DataLists.
                var keihitaisyouryouikiWordGroups = beforeData.DataLists.GroupBy(x => x.KeihitaisyouryouikiWord);
                // g.Key, the area word, becomes the area of the entry, and only g's rows are
                // searched for conditions.
                foreach (var g in keihitaisyouryouikiWordGroups)
                {

                    // These elements start empty and stay so when no matching text is found, so an
                    // entry carries every slot even if nothing was parsed.
                    var areaConstructionDays = new PDFNullableIntElement();
                    var areaConstructionPeriodEndEra = new PDFStringElement();
                    var areaConstructionPeriodEndYear = new PDFNullableIntElement();
                    var areaConstructionPeriodEndMonth = new PDFNullableIntElement();
                    var areaConstructionPeriodEndDay = new PDFNullableIntElement();

                    // A period containing the days word is read as a day count, and the end-date
                    // parse is skipped. The two forms are mutually exclusive, and the days word is
                    // checked first.
                    if (beforeData.TitleDocument != null && beforeData.TitleDocument.PerformancePeriod.Contains(this.ConverterConf.ConstructionPeriodDaysWord))
                    {
                        //明細_工期_日数
                        areaConstructionDays.Value = beforeData.TitleDocument.PerformancePeriod.FromTheBeginningNumbers();
                        areaConstructionDays.PDFSourcePath = originalPath;
                        areaConstructionDays.Page = beforeData.TitleDocument.Page;
                        //変換成功項目の加算
                        SuccessConvertPoint++;
                    }
                    else if (beforeData.TitleDocument != null && beforeData.TitleDocument.PerformancePeriod.Contains(this.ConverterConf.ConstructionPeriodEndDayWord))
                    {
                        // The era is the first two characters of the period text, taken only when
                        // the text is longer than two characters. A shorter text still goes on to
                        // the year, month and day parse but earns no era point.
                        if (beforeData.TitleDocument.PerformancePeriod.Count() > 2)
                        {
                            //明細_工期_終了元号
                            areaConstructionPeriodEndEra.Value
                                = beforeData.TitleDocument.PerformancePeriod.Substring(0, 2);
                            areaConstructionPeriodEndEra.PDFSourcePath = originalPath;
                            areaConstructionPeriodEndEra.Page = beforeData.TitleDocument.Page;
                            //変換成功項目の加算
                            SuccessConvertPoint++;
                        }

                        // The helper is asked for two characters before 年. A 元 among them marks
                        // the first year of an era, which has no digit, so the year is set to 1
                        // directly instead of being parsed.
                        string sutEndYears
                            = Utility.TakeOutSpecificWordCharactersAgoWord(beforeData.TitleDocument.PerformancePeriod, "年", 2);
                        if (sutEndYears.Contains("元"))
                        {
                            //明細_工期_終了年
                            areaConstructionPeriodEndYear.Value = 1;
                        }
                        else
                        {
                            // Any other year text is handed to TakeOutInt unchanged.
                            areaConstructionPeriodEndYear.Value = Utility.TakeOutInt(sutEndYears);
                        }
                        // Year, month and day are stamped with path and page in this branch
                        // whatever TakeOutInt returns, so a stamped element does not by itself
                        // show that a number was read.
                        areaConstructionPeriodEndYear.PDFSourcePath = originalPath;
                        areaConstructionPeriodEndYear.Page = beforeData.TitleDocument.Page;

                        // Month and day repeat the year's lookup with 月 and 日 but have no 元 case,
                        // so each relies on TakeOutInt alone.
                        string sutEndMonths
                            = Utility.TakeOutSpecificWordCharactersAgoWord(beforeData.TitleDocument.PerformancePeriod, "月", 2);
                        //明細_工期_終了月
                        areaConstructionPeriodEndMonth.Value = Utility.TakeOutInt(sutEndMonths);
                        areaConstructionPeriodEndMonth.PDFSourcePath = originalPath;
                        areaConstructionPeriodEndMonth.Page = beforeData.TitleDocument.Page;

                        string sutEndDays
                            = Utility.TakeOutSpecificWordCharactersAgoWord(beforeData.TitleDocument.PerformancePeriod, "日", 2);
                        //明細_工期_終了日
                        areaConstructionPeriodEndDay.Value = Utility.TakeOutInt(sutEndDays);
                        areaConstructionPeriodEndDay.PDFSourcePath = originalPath;
                        areaConstructionPeriodEndDay.Page = beforeData.TitleDocument.Page;

                        //変換成功項目の加算
                        SuccessConvertPoint++;
                    }

                    // The ordering office text (Hatyumoto) is split on single spaces into at most
                    // two expenditure levels.
                    var areaExpenditureItemLevel01 = new PDFStringElement();
                    var araExpenditureItemLevel02 = new PDFStringElement();
                    // When Hatyumoto is null or empty, this step is skipped and both levels stay
                    // empty.
                    if (beforeData.TitleDocument != null && !string.IsNullOrEmpty(beforeData.TitleDocument.Hatyumoto))
                    {
                        var nareExpenditureItemLevels
                            = beforeData.TitleDocument.Hatyumoto.Split(' ');
                        // Worked cases: "A B" fills level 1 with "A" and level 2 with "B", and "A"
                        // fills level 1 only. "A B C", or "A  B" with two spaces (which yields an
                        // empty middle part), splits into three and leaves both levels empty.
                        if (nareExpenditureItemLevels.Count() == 2)
                        {
                            areaExpenditureItemLevel01.Value = nareExpenditureItemLevels[0];
                            areaExpenditureItemLevel01.PDFSourcePath = originalPath;
                            areaExpenditureItemLevel01.Page = beforeData.TitleDocument.Page;

                            araExpenditureItemLevel02.Value = nareExpenditureItemLevels[1];
                            araExpenditureItemLevel02.PDFSourcePath = originalPath;
                            araExpenditureItemLevel02.Page = beforeData.TitleDocument.Page;
                        }
                        else if (nareExpenditureItemLevels.Count() == 1)
                        {
                            areaExpenditureItemLevel01.Value = nareExpenditureItemLevels[0];
                            areaExpenditureItemLevel01.PDFSourcePath = originalPath;
                            areaExpenditureItemLevel01.Page = beforeData.TitleDocument.Page;
                        }
                    }

                    // Level 3 is a list that holds at most the commissioned word. The word is
                    // added when the title's level-4 text contains it; otherwise the list stays
                    // empty.
                    var araExpenditureItemLevel03 = new List<string>();
                    if (beforeData.TitleDocument != null && !string.IsNullOrEmpty(beforeData.TitleDocument.ExpenditureItemLevel04) && beforeData.TitleDocument.ExpenditureItemLevel04.Contains(this.ConverterConf.ItakuWord))
                    {
                        araExpenditureItemLevel03.Add(this.ConverterConf.ItakuWord);
                    }

                    // These level-4 elements are not filled from this document and are passed
                    // empty. The constructor call takes Kosyu before Yoryo.
                    var araExpenditureItemLevel04YetMemberYoryo = new PDFNullableIntElement();
                    var araExpenditureItemLevel04YetMemberKosyu = new PDFNullableIntElement();
                    var araExpenditureItemLevel04Row = new PDFNullableIntElement();

                    //yyyy/MM/dd
                    var araApplicationDate = new PDFDateTimeElement();
                    // The application date is parsed with the ja-JP date format. DateTime.Parse
                    // throws FormatException on text it cannot read, which ends the whole
                    // conversion.
                    if (beforeData.DesignMoneyDocument != null && !string.IsNullOrEmpty(beforeData.DesignMoneyDocument.YardstickApplicationDate))
                    {
                        araApplicationDate.Value = DateTime.Parse(beforeData.DesignMoneyDocument.YardstickApplicationDate, new CultureInfo("ja-JP", true).DateTimeFormat);
                        araApplicationDate.PDFSourcePath = originalPath;
                        araApplicationDate.Page = beforeData.DesignMoneyDocument.Page;
                    }

                    // Collects this area's conditions from qualifying rows. After the loop it also
                    // feeds the application type lookup.
                    List<ExpenseKindConditionValueEntity> resultExpenseCondition = new List<ExpenseKindConditionValueEntity>();

                    // Stays true until the first qualifying row has been examined, so only that
                    // row can set the two-day closure values.
                    var fagFetchTwoDaysAWeek = true;
                    var fareTwoDaysAWeekCorrection = new PDFBoolElement();
                    var fareTwoDaysAWeekRatio = new PDFNullableDoubleElement();

                    // Rows before this line number are ignored, so conditions listed above the
                    // first expense area total are not picked up for the area.
                    int firstExpenseAreaTotalLineNumber = RentarixDobokuConverterUtility.GetFirstExpenseAreaTotalLineNumber(g, this.ConverterConf);

                    // A qualifying row has at least one condition and no summary text, meaning no
                    // summaries or only blank ones. Its conditions are added as title/value pairs
                    // with the row's page. Any title already collected from an earlier row is
                    // skipped, so the first value seen for a title wins.
                    foreach (var dataListsItem in g.Where(
                        x => x.TotalLineNumber >= firstExpenseAreaTotalLineNumber && x.Conditions.Any() && (!x.Summaries.Any() || x.Summaries.All(y => string.IsNullOrEmpty(y) || string.IsNullOrWhiteSpace(y)))))
                    {
                        //大枠の条件設定を取得する
                        resultExpenseCondition.AddRange(
                            dataListsItem.Conditions
                            .Where(x => !resultExpenseCondition.Any(y => y.RootText == x.Item1))
                            .Select(x => new ExpenseKindConditionValueEntity(originalPath, dataListsItem.Page, x.Item1, new string[] { x.Item2 })));

                        #region 施工条件_週休2日区分・週休2日補正係数

                        if (fagFetchTwoDaysAWeek)
                        {
                            // Looks for the first condition whose title is the two-day correction
                            // title. Both elements stay empty unless its value equals one of the
                            // four configured achievement values.
                            var firstCondition =
                                dataListsItem.Conditions.FirstOrDefault(x => x.Item1 == this.ConverterConf.TwoDaysAWeekCorrectionTitleWord);
                            // The four configured values map to a closure flag and a ratio: value
                            // 1 gives true and 100, value 2 gives true and 75, value 3 gives true
                            // and 50, and value 4 gives false and 0.
                            if (firstCondition.Item2 == this.ConverterConf.AchievementRateOfTwoDaysAWeek1)
                            {
                                //状況（週２日現場閉所やっていました）
                                //現場閉所
                                fareTwoDaysAWeekCorrection.Value = true;
                                fareTwoDaysAWeekCorrection.PDFSourcePath = originalPath;
                                fareTwoDaysAWeekCorrection.Page = dataListsItem.Page;

                                //4週8休以上
                                fareTwoDaysAWeekRatio.Value = 100;
                                fareTwoDaysAWeekRatio.PDFSourcePath = originalPath;
                                fareTwoDaysAWeekRatio.Page = dataListsItem.Page;
                            }
                            else if (firstCondition.Item2 == this.ConverterConf.AchievementRateOfTwoDaysAWeek2)
                            {
                                //現場閉所
                                fareTwoDaysAWeekCorrection.Value = true;
                                fareTwoDaysAWeekCorrection.PDFSourcePath = originalPath;
                                fareTwoDaysAWeekCorrection.Page = dataListsItem.Page;

                                //4週7休以上
                                fareTwoDaysAWeekRatio.Value = 75;
                                fareTwoDaysAWeekRatio.PDFSourcePath = originalPath;
                                fareTwoDaysAWeekRatio.Page = dataListsItem.Page;
                            }
                            else if (firstCondition.Item2 == this.ConverterConf.AchievementRateOfTwoDaysAWeek3)
                            {
                                //現場閉所
                                fareTwoDaysAWeekCorrection.Value = true;
                                fareTwoDaysAWeekCorrection.PDFSourcePath = originalPath;
                                fareTwoDaysAWeekCorrection.Page = dataListsItem.Page;
                                //4週6休以上
                                fareTwoDaysAWeekRatio.Value = 50;
                                fareTwoDaysAWeekRatio.PDFSourcePath = originalPath;
                                fareTwoDaysAWeekRatio.Page = dataListsItem.Page;
                            }
                            else if (firstCondition.Item2 == this.ConverterConf.AchievementRateOfTwoDaysAWeek4)
                            {
                                //現場閉所
                                fareTwoDaysAWeekCorrection.Value = false;
                                fareTwoDaysAWeekCorrection.PDFSourcePath = originalPath;
                                fareTwoDaysAWeekCorrection.Page = dataListsItem.Page;
                                // Value 4 records an explicit false and 0, unlike an unmatched
                                // value, which leaves the flag and the nullable ratio unset.
                                fareTwoDaysAWeekRatio.Value = 0;
                                fareTwoDaysAWeekRatio.PDFSourcePath = originalPath;
                                fareTwoDaysAWeekRatio.Page = dataListsItem.Page;
                            }
                            // Cleared whether or not a value matched, so a first qualifying row
                            // without the two-day title ends the search for this area.
                            fagFetchTwoDaysAWeek = false;
                        }

                        #endregion
                    }

                    #region 申請区分

                    var areaApplicationType = new PDFStringElement();
                    // Picks the collected condition titled with the application type word. Because
                    // repeated titles were skipped, this is the value from the earliest row that
                    // carried it.
                    var applicationType
                        = resultExpenseCondition.FirstOrDefault(x => x.RootText == this.ConverterConf.ApplicationTypeTitleWord);
                    if (applicationType != null)
                    {
                        // A condition entry with no values yields an empty string rather than
                        // null.
                        areaApplicationType.Value = applicationType.Conditions.FirstOrDefault() ?? string.Empty;
                        areaApplicationType.PDFSourcePath = originalPath;
                        areaApplicationType.Page = applicationType.Page;
                    }

                    #endregion

                    // The first three arguments are fixed: false, the area word, and an empty
                    // string. Slots with no source in this document get fresh empty elements.
                    resultExpenseValue.Add
                        (
                            new XMLParserLibrary.Entities.ExpenseValueEntity(
                                false,
                                g.Key,
                                string.Empty,
                                fareTwoDaysAWeekCorrection,
                                fareTwoDaysAWeekRatio,
                                areaConstructionDays,
                                new PDFStringElement(),
                                new PDFNullableIntElement(),
                                new PDFNullableIntElement(), new PDFNullableIntElement(),
                                areaConstructionPeriodEndEra,
                                areaConstructionPeriodEndYear, areaConstructionPeriodEndMonth, areaConstructionPeriodEndDay,
                                areaExpenditureItemLevel01, araExpenditureItemLevel02, araExpenditureItemLevel03,
                                araExpenditureItemLevel04YetMemberKosyu, araExpenditureItemLevel04YetMemberYoryo, araExpenditureItemLevel04Row,
                                araApplicationDate,
                                new PDFStringElement(), areaApplicationType, resultExpenseCondition
                                )
                        );

                }

                //特別経費等内訳明細書に沿ったものだった場合
                if (beforeData.TreeDocuments != null && beforeData.DataLists.Any())
                {
                    // Adds title-only entries for tree-document areas whose word never appeared in
                    // DataLists, so every area in either source gets exactly one entry.
                    foreach (var g in beforeData.TreeDocuments.GroupBy(x => x.KeihitaisyouryouikiWord).Where(x => !keihitaisyouryouikiWordGroups.Any(y => y.Key == x.Key)))
                    {

                        // Repeats the title-page parse for each such area, so each one adds its
                        // own construction-period points.
                        var areaConstructionDays = new PDFNullableIntElement();
                        var areaConstructionPeriodEndEra = new PDFStringElement();
                        var areaConstructionPeriodEndYear = new PDFNullableIntElement();
                        var areaConstructionPeriodEndMonth = new PDFNullableIntElement();
                        var areaConstructionPeriodEndDay = new PDFNullableIntElement();

                        // The days word again takes priority over the end-day word.
                        if (beforeData.TitleDocument != null && beforeData.TitleDocument.PerformancePeriod.Contains(this.ConverterConf.ConstructionPeriodDaysWord))
                        {
                            //明細_工期_日数
                            areaConstructionDays.Value = beforeData.TitleDocument.PerformancePeriod.FromTheBeginningNumbers();
                            areaConstructionDays.PDFSourcePath = originalPath;
                            areaConstructionDays.Page = beforeData.TitleDocument.Page;
                            //変換成功項目の加算
                            SuccessConvertPoint++;
                        }
                        else if (beforeData.TitleDocument != null && beforeData.TitleDocument.PerformancePeriod.Contains(this.ConverterConf.ConstructionPeriodEndDayWord))
                        {
                            // Same era rule as above: the first two characters, taken only when
                            // the text is longer than two.
                            if (beforeData.TitleDocument.PerformancePeriod.Count() > 2)
                            {
                                //明細_工期_終了元号
                                areaConstructionPeriodEndEra.Value
                                    = beforeData.TitleDocument.PerformancePeriod.Substring(0, 2);
                                areaConstructionPeriodEndEra.PDFSourcePath = originalPath;
                                areaConstructionPeriodEndEra.Page = beforeData.TitleDocument.Page;
                                //変換成功項目の加算
                                SuccessConvertPoint++;
                            }

                            // Same 元 rule: the first year of an era becomes 1.
                            string sutEndYears
                                = Utility.TakeOutSpecificWordCharactersAgoWord(beforeData.TitleDocument.PerformancePeriod, "年", 2);
                            if (sutEndYears.Contains("元"))
                            {
                                //明細_工期_終了年
                                areaConstructionPeriodEndYear.Value = 1;
                            }
                            else
                            {
                                areaConstructionPeriodEndYear.Value = Utility.TakeOutInt(sutEndYears);
                            }
                            areaConstructionPeriodEndYear.PDFSourcePath = originalPath;
                            areaConstructionPeriodEndYear.Page = beforeData.TitleDocument.Page;

                            string sutEndMonths
                                = Utility.TakeOutSpecificWordCharactersAgoWord(beforeData.TitleDocument.PerformancePeriod, "月", 2);
                            //明細_工期_終了月
                            areaConstructionPeriodEndMonth.Value = Utility.TakeOutInt(sutEndMonths);
                            areaConstructionPeriodEndMonth.PDFSourcePath = originalPath;
                            areaConstructionPeriodEndMonth.Page = beforeData.TitleDocument.Page;

                            string sutEndDays
                                = Utility.TakeOutSpecificWordCharactersAgoWord(beforeData.TitleDocument.PerformancePeriod, "日", 2);
                            //明細_工期_終了日
                            areaConstructionPeriodEndDay.Value = Utility.TakeOutInt(sutEndDays);
                            areaConstructionPeriodEndDay.PDFSourcePath = originalPath;
                            areaConstructionPeriodEndDay.Page = beforeData.TitleDocument.Page;

                            //変換成功項目の加算
                            SuccessConvertPoint++;
                        }

                        var areaExpenditureItemLevel01 = new PDFStringElement();
                        var areaExpenditureItemLevel02 = new PDFStringElement();
                        // Same ordering-office split: exactly one or two space-separated parts
                        // fill the levels, and any other count fills none.
                        if (beforeData.TitleDocument != null && !string.IsNullOrEmpty(beforeData.TitleDocument.Hatyumoto))
                        {
                            var nareExpenditureItemLevels
                                = beforeData.TitleDocument.Hatyumoto.Split(' ');
                            if (nareExpenditureItemLevels.Count() == 2)
                            {
                                areaExpenditureItemLevel01.Value = nareExpenditureItemLevels[0];
                                areaExpenditureItemLevel01.PDFSourcePath = originalPath;
                                areaExpenditureItemLevel01.Page = beforeData.TitleDocument.Page;

                                areaExpenditureItemLevel02.Value = nareExpenditureItemLevels[1];
                                areaExpenditureItemLevel02.PDFSourcePath = originalPath;
                                areaExpenditureItemLevel02.Page = beforeData.TitleDocument.Page;
                            }
                            else if (nareExpenditureItemLevels.Count() == 1)
                            {
                                areaExpenditureItemLevel01.Value = nareExpenditureItemLevels[0];
                                areaExpenditureItemLevel01.PDFSourcePath = originalPath;
                                areaExpenditureItemLevel01.Page = beforeData.TitleDocument.Page;
                            }
                        }

                        // The commissioned word is added only when the title's level-4 text
                        // contains it.
                        var araExpenditureItemLevel03 = new List<string>();
                        if (beforeData.TitleDocument != null && !string.IsNullOrEmpty(beforeData.TitleDocument.ExpenditureItemLevel04) && beforeData.TitleDocument.ExpenditureItemLevel04.Contains(this.ConverterConf.ItakuWord))
                        {
                            araExpenditureItemLevel03.Add(this.ConverterConf.ItakuWord);
                        }

                        var araExpenditureItemLevel04YetMemberYoryo = new PDFNullableIntElement();
                        var araExpenditureItemLevel04YetMemberKosyu = new PDFNullableIntElement();
                        var araExpenditureItemLevel04Row = new PDFNullableIntElement();

                        //yyyy/MM/dd
                        var araApplicationDate = new PDFDateTimeElement();
                        // Same ja-JP parse; unreadable text throws and stops the conversion.
                        if (beforeData.DesignMoneyDocument != null && !string.IsNullOrEmpty(beforeData.DesignMoneyDocument.YardstickApplicationDate))
                        {
                            araApplicationDate.Value = DateTime.Parse(beforeData.DesignMoneyDocument.YardstickApplicationDate, new CultureInfo("ja-JP", true).DateTimeFormat);
                            araApplicationDate.PDFSourcePath = originalPath;
                            araApplicationDate.Page = beforeData.DesignMoneyDocument.Page;
                        }

                        // Nothing is added to this list, so these areas carry no conditions and no
                        // application type.
                        List<XMLParserLibrary.Entities.ExpenseKindConditionValueEntity> resultExpenseCondition = new List<XMLParserLibrary.Entities.ExpenseKindConditionValueEntity>();

                        // No rows are read for these areas, so the two-day closure values stay
                        // unset rather than false and 0.
                        var fareTwoDaysAWeekCorrection = new PDFBoolElement();
                        var fareTwoDaysAWeekRatio = new PDFNullableDoubleElement();

                        #region 申請区分

                        var areaApplicationType = new PDFStringElement();
                        var applicationType
                            = resultExpenseCondition.FirstOrDefault(x => x.RootText == this.ConverterConf.ApplicationTypeTitleWord);
                        if (applicationType != null)
                        {
                            areaApplicationType.Value = applicationType.Conditions.FirstOrDefault() ?? string.Empty;
                            areaApplicationType.PDFSourcePath = originalPath;
                            areaApplicationType.Page = applicationType.Page;
                        }

                        #endregion

                        // Uses the same argument layout as the data-list entries, so consumers
                        // treat both kinds alike.
                        resultExpenseValue.Add
                            (
                                new XMLParserLibrary.Entities.ExpenseValueEntity(
                                    false,
                                    g.Key,
                                    string.Empty,
                                    fareTwoDaysAWeekCorrection,
                                    fareTwoDaysAWeekRatio,
                                    areaConstructionDays,
                                    new PDFStringElement(),
                                    new PDFNullableIntElement(),
                                    new PDFNullableIntElement(), new PDFNullableIntElement(),
                                    areaConstructionPeriodEndEra,
                                    areaConstructionPeriodEndYear, areaConstructionPeriodEndMonth, areaConstructionPeriodEndDay,
                                    areaExpenditureItemLevel01, areaExpenditureItemLevel02, araExpenditureItemLevel03,
                                    araExpenditureItemLevel04YetMemberKosyu, araExpenditureItemLevel04YetMemberYoryo, araExpenditureItemLevel04Row,
                                    araApplicationDate,
                                    new PDFStringElement(), areaApplicationType, resultExpenseCondition
                                    )
                            );

                    }
                }
                // Assigned only after areas from both sources have been added.
                this.Expenses = resultExpenseValue;
                return;
            }

            #region 明細の外の条件だった場合

            else
            {
                // With no data lists, TreeDocuments is the only source of areas. If it is null
                // too, Expenses stays null and SuccessConvertPoint stays 0.
                if (beforeData.TreeDocuments != null)
                {
                    // Every tree-document area gets one title-only entry, in order of first
                    // appearance.
                    foreach (var g in beforeData.TreeDocuments.GroupBy(x => x.KeihitaisyouryouikiWord))
                    {
                        var areaConstructionDays = new PDFNullableIntElement();
                        var areaConstructionPeriodEndEra = new PDFStringElement();
                        var areaConstructionPeriodEndYear = new PDFNullableIntElement();
                        var areaConstructionPeriodEndMonth = new PDFNullableIntElement();
                        var areaConstructionPeriodEndDay = new PDFNullableIntElement();

                        // Same title-page parse as the data-list path, scored once per area.
                        if (beforeData.TitleDocument != null && beforeData.TitleDocument.PerformancePeriod.Contains(this.ConverterConf.ConstructionPeriodDaysWord))
                        {
                            //明細_工期_日数
                            areaConstructionDays.Value = beforeData.TitleDocument.PerformancePeriod.FromTheBeginningNumbers();
                            areaConstructionDays.PDFSourcePath = originalPath;
                            areaConstructionDays.Page = beforeData.TitleDocument.Page;
                            //変換成功項目の加算
                            SuccessConvertPoint++;
                        }
                        else if (beforeData.TitleDocument != null && beforeData.TitleDocument.PerformancePeriod.Contains(this.ConverterConf.ConstructionPeriodEndDayWord))
                        {
                            // The era is taken from the first two characters, only when the text
                            // is longer than two.
                            if (beforeData.TitleDocument.PerformancePeriod.Count() > 2)
                            {
                                //明細_工期_終了元号
                                areaConstructionPeriodEndEra.Value
                                    = beforeData.TitleDocument.PerformancePeriod.Substring(0, 2);
                                areaConstructionPeriodEndEra.PDFSourcePath = originalPath;
                                areaConstructionPeriodEndEra.Page = beforeData.TitleDocument.Page;
                                //変換成功項目の加算
                                SuccessConvertPoint++;
                            }

                            // The year uses the same two-character lookup before 年, with 元 read as
                            // 1.
                            string sutEndYears
                                = Utility.TakeOutSpecificWordCharactersAgoWord(beforeData.TitleDocument.PerformancePeriod, "年", 2);
                            if (sutEndYears.Contains("元"))
                            {
                                //明細_工期_終了年
                                areaConstructionPeriodEndYear.Value = 1;
                            }
                            else
                            {
                                areaConstructionPeriodEndYear.Value = Utility.TakeOutInt(sutEndYears);
                            }
                            areaConstructionPeriodEndYear.PDFSourcePath = originalPath;
                            areaConstructionPeriodEndYear.Page = beforeData.TitleDocument.Page;

                            string sutEndMonths
                                = Utility.TakeOutSpecificWordCharactersAgoWord(beforeData.TitleDocument.PerformancePeriod, "月", 2);
                            //明細_工期_終了月
                            areaConstructionPeriodEndMonth.Value = Utility.TakeOutInt(sutEndMonths);
                            areaConstructionPeriodEndMonth.PDFSourcePath = originalPath;
                            areaConstructionPeriodEndMonth.Page = beforeData.TitleDocument.Page;

                            string sutEndDays
                                = Utility.TakeOutSpecificWordCharactersAgoWord(beforeData.TitleDocument.PerformancePeriod, "日", 2);
                            //明細_工期_終了日
                            areaConstructionPeriodEndDay.Value = Utility.TakeOutInt(sutEndDays);
                            areaConstructionPeriodEndDay.PDFSourcePath = originalPath;
                            areaConstructionPeriodEndDay.Page = beforeData.TitleDocument.Page;

                            //変換成功項目の加算
                            SuccessConvertPoint++;
                        }

                        var areaExpenditureItemLevel01 = new PDFStringElement();
                        var areaExpenditureItemLevel02 = new PDFStringElement();
                        // Hatyumoto is split on single spaces; only one or two parts fill levels.
                        if (beforeData.TitleDocument != null && !string.IsNullOrEmpty(beforeData.TitleDocument.Hatyumoto))
                        {
                            var nareExpenditureItemLevels
                                = beforeData.TitleDocument.Hatyumoto.Split(' ');
                            if (nareExpenditureItemLevels.Count() == 2)
                            {
                                areaExpenditureItemLevel01.Value = nareExpenditureItemLevels[0];
                                areaExpenditureItemLevel01.PDFSourcePath = originalPath;
                                areaExpenditureItemLevel01.Page = beforeData.TitleDocument.Page;

                                areaExpenditureItemLevel02.Value = nareExpenditureItemLevels[1];
                                areaExpenditureItemLevel02.PDFSourcePath = originalPath;
                                areaExpenditureItemLevel02.Page = beforeData.TitleDocument.Page;
                            }
                            else if (nareExpenditureItemLevels.Count() == 1)
                            {
                                areaExpenditureItemLevel01.Value = nareExpenditureItemLevels[0];
                                areaExpenditureItemLevel01.PDFSourcePath = originalPath;
                                areaExpenditureItemLevel01.Page = beforeData.TitleDocument.Page;
                            }
                        }


                        // Holds the commissioned word only when the title's level-4 text contains
                        // it.
                        var areaExpenditureItemLevel03 = new List<string>();

                        if (beforeData.TitleDocument != null && !string.IsNullOrEmpty(beforeData.TitleDocument.ExpenditureItemLevel04) && beforeData.TitleDocument.ExpenditureItemLevel04.Contains(this.ConverterConf.ItakuWord))
                        {
                            areaExpenditureItemLevel03.Add(this.ConverterConf.ItakuWord);
                        }

                        // Passed empty, in Kosyu, Yoryo, Row order in the call below.
                        var areaExpenditureItemLevel04YetMemberYoryo = new PDFNullableIntElement();
                        var areaExpenditureItemLevel04YetMemberKosyu = new PDFNullableIntElement();
                        var areaExpenditureItemLevel04Row = new PDFNullableIntElement();


                        //yyyy/MM/dd
                        var araApplicationDate = new PDFDateTimeElement();
                        // Parsed with the ja-JP format; a FormatException here ends the
                        // conversion.
                        if (beforeData.DesignMoneyDocument != null && !string.IsNullOrEmpty(beforeData.DesignMoneyDocument.YardstickApplicationDate))
                        {
                            araApplicationDate.Value = DateTime.Parse(beforeData.DesignMoneyDocument.YardstickApplicationDate, new CultureInfo("ja-JP", true).DateTimeFormat);
                            araApplicationDate.PDFSourcePath = originalPath;
                            araApplicationDate.Page = beforeData.DesignMoneyDocument.Page;
                        }

                        // Stays empty on this path, so the application type lookup below returns
                        // nothing.
                        List<ExpenseKindConditionValueEntity> resultExpenseCondition = new List<ExpenseKindConditionValueEntity>();

                        // No condition rows exist on this path, so both two-day elements stay
                        // unset.
                        var fareTwoDaysAWeekCorrection = new PDFBoolElement();
                        var fareTwoDaysAWeekRatio = new PDFNullableDoubleElement();

                        #region 申請区分

                        var areaApplicationType = new PDFStringElement();
                        var applicationType
                            = resultExpenseCondition.FirstOrDefault(x => x.RootText == this.ConverterConf.ApplicationTypeTitleWord);
                        if (applicationType != null)
                        {
                            areaApplicationType.Value = applicationType.Conditions.FirstOrDefault() ?? string.Empty;
                            areaApplicationType.PDFSourcePath = originalPath;
                            areaApplicationType.Page = applicationType.Page;
                        }

                        #endregion

                        // Same entry layout as the other two paths: false, the area word and an
                        // empty string first.
                        resultExpenseValue.Add
                            (
                                new XMLParserLibrary.Entities.ExpenseValueEntity(
                                    false,
                                    g.Key,
                                    string.Empty,
                                    fareTwoDaysAWeekCorrection,
                                    fareTwoDaysAWeekRatio,
                                    areaConstructionDays,
                                    new PDFStringElement(),
                                    new PDFNullableIntElement(),
                                    new PDFNullableIntElement(), new PDFNullableIntElement(),
                                    areaConstructionPeriodEndEra,
                                    areaConstructionPeriodEndYear, areaConstructionPeriodEndMonth, areaConstructionPeriodEndDay,
                                    areaExpenditureItemLevel01, areaExpenditureItemLevel02, areaExpenditureItemLevel03,
                                    areaExpenditureItemLevel04YetMemberKosyu, areaExpenditureItemLevel04YetMemberYoryo, areaExpenditureItemLevel04Row,
                                    araApplicationDate,
                                    new PDFStringElement(), areaApplicationType, resultExpenseCondition
                                    )
                            );

                    }
                    // Assigned only inside the null check, which is why Expenses can remain null.
                    this.Expenses = resultExpenseValue;
                }
            }
            #endregion
        }
    }
}
