/*
 * Converts a reader's parsed title, design-fee and condition records into ExpenseValueEntity
 * entries. All the work happens in the constructor, and the results are exposed through Expenses,
 * CombineType and SuccessConvertPoint. Values that apply to the whole document (two-day-weekend
 * correction, construction period, design fee, consumption tax) are read first into PDF elements
 * tagged with source path and page. The same element instances are then passed to every entry.
 * When any title document is marked IsTenzai, the local helper builds one entry per construction
 * site; otherwise one entry is built per condition group.
 */
using Privizo.Common.Format;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using XMLParserLibrary.Core;
using XMLParserLibrary.Elements;
using XMLParserLibrary.Entities;
using XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Entities;
using XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Reader;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Converter
{
  class LorrimexKendoKigyotyoDefaultExpenseConverter
  {
    /// <summary>
    /// Supplies the keywords and the regex pattern used by every title and condition match below;
    /// it is created before any lookup runs.
    /// </summary>
    LorrimexKendoKigyotyoConverterConf converterConf { get; }

    /// <summary>
    /// Counts values taken from the document. Steps inside loops add once per site or group, so the
    /// total grows with the number of entries, not only with the number of fields.
    /// </summary>
    public int SuccessConvertPoint { get; private set; }

    /// <summary>
    /// Set to EachOneItemInformation in the per-site path, and to IntervalExpensesInformation only
    /// when the per-group path yields more than one entry; otherwise it keeps the enum's default.
    /// </summary>
    public CombineType CombineType { get; private set; }

    /// <summary>
    /// Stays null when the per-site path returns early for lack of any site data; otherwise it
    /// holds the list built by the constructor.
    /// </summary>
    public IEnumerable<ExpenseValueEntity> Expenses { get; private set; }

    /// <summary>
    /// originalPath is only copied into each element's PDFSourcePath, and beforeData supplies all
    /// parsed content. The shared elements must be filled before the entries that reference them
    /// are created.
    /// </summary>
    internal LorrimexKendoKigyotyoDefaultExpenseConverter(string originalPath, AHPDFXMLLorrimexKendoKigyotyoReader beforeData)
    {
      converterConf = new LorrimexKendoKigyotyoConverterConf();

      var isTenzai = false;
      if (beforeData.TitleDocuments != null)
      {
        // A single IsTenzai title document is enough to switch the whole conversion to the
        // per-site path.
        isTenzai = beforeData.TitleDocuments.Any((n) => n.IsTenzai);
      }

      // Flattens the items of every condition group into one sequence. It is null when there is no
      // ConditionsRecord, so later uses go through ?. or a ConditionsRecord check.
      var mergedExpensesInformationItems = beforeData.ConditionsRecord?.ExpensesInformationItemsGroups.SelectMany((x) => x.Item2);

      var isTwoDaysAWeekCorrection = new PDFBoolElement();
      var achievementRateOfTwoDaysAWeek = new PDFNullableDoubleElement();
      // Only the first item whose title contains the correction keyword is used. If none is found,
      // both elements keep no value, path or page.
      var findIsTwoDaysAWeekCorrection = mergedExpensesInformationItems?.FirstOrDefault((x) => !string.IsNullOrEmpty(x.ConditionTitle) && x.ConditionTitle.Contains(converterConf.TwoDaysAWeekCorrectionTitleWord));
      if (findIsTwoDaysAWeekCorrection != null)
      {
        isTwoDaysAWeekCorrection.PDFSourcePath = originalPath;
        isTwoDaysAWeekCorrection.Page = beforeData.ConditionsRecord.Page;
        achievementRateOfTwoDaysAWeek.PDFSourcePath = originalPath;
        achievementRateOfTwoDaysAWeek.Page = beforeData.ConditionsRecord.Page;
        SuccessConvertPoint++;
        // The correction counts as applied when the condition text is non-blank and lacks
        // TwoDaysAWeekCorrectionConditionWord. A blank condition, or one containing that word,
        // gives false with a rate of 0, so the two elements always agree.
        if (!string.IsNullOrEmpty(findIsTwoDaysAWeekCorrection.Condition) && !string.IsNullOrWhiteSpace(findIsTwoDaysAWeekCorrection.Condition) && !findIsTwoDaysAWeekCorrection.Condition.Contains(converterConf.TwoDaysAWeekCorrectionConditionWord))
        {
          isTwoDaysAWeekCorrection.Value = true;
          achievementRateOfTwoDaysAWeek.Value = 100;
        }
        else
        {
          isTwoDaysAWeekCorrection.Value = false;
          achievementRateOfTwoDaysAWeek.Value = 0;
        }  
      }

      // The period is read either as a day count, when the text contains
      // ConstructionPeriodDaysWord, or as an end date, when it contains ConstructionPeriodEndWord.
      // The day-count check wins if both words are present, and null or empty text fills neither
      // form.
      var constructionPeriodDays = new PDFNullableIntElement();
      var constructionPeriodEndJapaneseCalendar = new PDFStringElement();
      var constructionPeriodEndYear = new PDFNullableIntElement();
      var constructionPeriodEndMonth = new PDFNullableIntElement();
      var constructionPeriodEndDay = new PDFNullableIntElement();
      if(!string.IsNullOrEmpty(beforeData.DesignMoneyDocument?.ConstructionPeriod) && beforeData.DesignMoneyDocument.ConstructionPeriod.Contains(converterConf.ConstructionPeriodDaysWord))
      {
        constructionPeriodDays.Value = beforeData.DesignMoneyDocument?.ConstructionPeriod.FromTheBeginningNumbers();
        constructionPeriodDays.PDFSourcePath = originalPath;
        constructionPeriodDays.Page = beforeData.DesignMoneyDocument.Page;
        SuccessConvertPoint++;
      }
      else if(!string.IsNullOrEmpty(beforeData.DesignMoneyDocument?.ConstructionPeriod) && beforeData.DesignMoneyDocument.ConstructionPeriod.Contains(converterConf.ConstructionPeriodEndWord))
      {
        // The first two characters are taken as the era name of the end date. The length check
        // keeps Substring(0, 2) from throwing, and the date parts below are still read when the
        // text is two characters or fewer.
        if (beforeData.DesignMoneyDocument.ConstructionPeriod.Count() > 2)
        {
          constructionPeriodEndJapaneseCalendar.Value = beforeData.DesignMoneyDocument.ConstructionPeriod.Substring(0, 2);
          constructionPeriodEndJapaneseCalendar.PDFSourcePath = originalPath;
          constructionPeriodEndJapaneseCalendar.Page = beforeData.DesignMoneyDocument.Page;
          SuccessConvertPoint++;
        }

        // Each date part is the text TakeOutSpecificWordCharactersAgoWord returns for 年, 月 or 日
        // with argument 2, converted by TakeOutInt. Path and page are set even when no number is
        // found.
        var year = beforeData.DesignMoneyDocument.ConstructionPeriod.TakeOutSpecificWordCharactersAgoWord("年", 2);
        // A year written with 元 is the first year of an era, so it is stored as 1 instead of being
        // parsed.
        if (year.Contains("元"))
        {
          constructionPeriodEndYear.Value = 1;
        }
        else 
        {
          constructionPeriodEndYear.Value = year.TakeOutInt();  
        }

        constructionPeriodEndYear.PDFSourcePath = originalPath;
        constructionPeriodEndYear.Page = beforeData.DesignMoneyDocument.Page;

        var month = beforeData.DesignMoneyDocument.ConstructionPeriod.TakeOutSpecificWordCharactersAgoWord("月", 2);
        constructionPeriodEndMonth.Value = month.TakeOutInt();
        constructionPeriodEndMonth.PDFSourcePath = originalPath;
        constructionPeriodEndMonth.Page = beforeData.DesignMoneyDocument.Page;

        var day = beforeData.DesignMoneyDocument.ConstructionPeriod.TakeOutSpecificWordCharactersAgoWord("日", 2);
        constructionPeriodEndDay.Value = day.TakeOutInt();
        constructionPeriodEndDay.PDFSourcePath = originalPath;
        constructionPeriodEndDay.Page = beforeData.DesignMoneyDocument.Page;
        // The three date parts together add one point, separate from the point for the era name.
        SuccessConvertPoint++;
      }

      var designMoney = new PDFNullableIntElement();
      // The design fee and the consumption tax are each converted with TakeOutInt, and each is
      // recorded only when its text is present.
      if (!string.IsNullOrEmpty(beforeData.DesignMoneyDocument?.DesignMoney))
      {
        designMoney.Value = beforeData.DesignMoneyDocument.DesignMoney.TakeOutInt();
        designMoney.PDFSourcePath = originalPath;
        designMoney.Page = beforeData.DesignMoneyDocument.Page;
        SuccessConvertPoint++;
      }

      var consumptionTax = new PDFNullableIntElement();
      if (!string.IsNullOrEmpty(beforeData.DesignMoneyDocument?.ConsumptionTax))
      {
        consumptionTax.Value = beforeData.DesignMoneyDocument.ConsumptionTax.TakeOutInt();
        consumptionTax.PDFSourcePath = originalPath;
        consumptionTax.Page = beforeData.DesignMoneyDocument.Page;
        SuccessConvertPoint++;
      }

      // Both paths fill this list, including the local helper, which adds to it through closure
      // capture.
      var resultExpensesList = new List<ExpenseValueEntity>();

      if (isTenzai)
      {
        // With neither site source there is nothing to build, so the constructor leaves before
        // Expenses and CombineType are assigned.
        if (beforeData.ExpenseInformationByConstructionSites == null && beforeData.ConditionsRecordByConstructionSite == null)
        {
          return;
        }

        // ExpenseInformationByConstructionSites takes priority; the district-based record serves
        // as the site list only when it is absent. Blank site names are skipped.
        if (beforeData.ExpenseInformationByConstructionSites != null)
        {
          foreach (var infoItem in beforeData.ExpenseInformationByConstructionSites.ExpensesInformationByConstructionSiteItems.Where((x) => !string.IsNullOrEmpty(x.ConstructionName) && !string.IsNullOrWhiteSpace(x.ConstructionName)))
          {
            var expenseKindRootConditionValueEntity = new List<ExpenseKindConditionValueEntity>();

            if (beforeData.ConditionsRecord != null)
            {
              // AddRange re-runs the Select for each site, so every site gets its own condition
              // entities. The attachment-paper replacement in the helper therefore changes only
              // that site's copy.
              expenseKindRootConditionValueEntity.AddRange(mergedExpensesInformationItems?.Select((x) => new ExpenseKindConditionValueEntity(originalPath, beforeData.ConditionsRecord.Page, x.ConditionTitle, new[] { x.Condition })));
              SuccessConvertPoint++;
            }

            // No site condition is passed here, so the helper looks up a matching district in
            // ConditionsRecordByConstructionSite itself.
            expenseKindConditionValueEntityCreateMethod(beforeData.ExpenseInformationByConstructionSites.Page, infoItem.ConstructionName, infoItem.DesignTitle, expenseKindRootConditionValueEntity, null);
          }
        }
        else if (beforeData.ConditionsRecordByConstructionSite != null)
        {
          foreach (var infoItem in beforeData.ConditionsRecordByConstructionSite.ExpensesInformationByConstructionSiteItems.Where((x) => !string.IsNullOrEmpty(x.DistrictName) && !string.IsNullOrWhiteSpace(x.DistrictName)))
          {
            var expenseKindRootConditionValueEntity = new List<ExpenseKindConditionValueEntity>();

            if (beforeData.ConditionsRecord != null)
            {
              expenseKindRootConditionValueEntity.AddRange(mergedExpensesInformationItems?.Select((x) => new ExpenseKindConditionValueEntity(originalPath, beforeData.ConditionsRecord.Page, x.ConditionTitle, new[] { x.Condition })));
              SuccessConvertPoint++;
            }

            // The district's own Condition is passed in and, when not null, replaces the
            // attachment-paper condition directly. A null Condition falls back to the lookup in
            // the helper.
            expenseKindConditionValueEntityCreateMethod(beforeData.ConditionsRecordByConstructionSite.Page, infoItem.DistrictName, infoItem.DesignTitle, expenseKindRootConditionValueEntity, infoItem.Condition);
          }
        }
        else
        {
          throw new Exception();
        }
        CombineType = Privizo.Types.CombineType.EachOneItemInformation;
      }
      else
      {
        // In the per-group path, both Hatyumoto values come from the first title document only and
        // are shared by every entry.
        var mainAreaHatyumoto1 = new PDFStringElement();
        var mainAreaHatyumoto2 = new PDFStringElement();
        if (beforeData.TitleDocuments != null && beforeData.TitleDocuments.Any() && !string.IsNullOrEmpty(beforeData.TitleDocuments.First().Hatyumoto1))
        {
          mainAreaHatyumoto1.Value = beforeData.TitleDocuments.First().Hatyumoto1;
          mainAreaHatyumoto1.PDFSourcePath = originalPath;
          mainAreaHatyumoto1.Page = beforeData.TitleDocuments.First().Page;
          SuccessConvertPoint++;
        }

        if (beforeData.TitleDocuments != null && beforeData.TitleDocuments.Any() && !string.IsNullOrEmpty(beforeData.TitleDocuments.First().Hatyumoto2))
        {
          mainAreaHatyumoto2.Value = beforeData.TitleDocuments.First().Hatyumoto2;
          mainAreaHatyumoto2.PDFSourcePath = originalPath;
          mainAreaHatyumoto2.Page = beforeData.TitleDocuments.First().Page;
          SuccessConvertPoint++;
        }

        if (beforeData.ConditionsRecord != null)
        {
          // Groups without items are skipped, and so is the group whose normalised name contains
          // OtherStandardInformationWord. That group's items are instead appended to every other
          // group's conditions below.
          foreach (var conditionsRecord in beforeData.ConditionsRecord.ExpensesInformationItemsGroups.Where((x) => x.Item2.Any() && !x.Item1.ReplacePrivizoFormatStringEx().Contains(converterConf.OtherStandardInformationWord)))
          {
            // The count includes skipped groups. For groups [A, other-standard], the entry is
            // named A; only a lone group gets the fixed name 単独工事.
            var constructionName = beforeData.ConditionsRecord.ExpensesInformationItemsGroups.Count() != 1 ? conditionsRecord.Item1 : "単独工事";
            var expenseKindRootConditionValueEntity = new List<ExpenseKindConditionValueEntity>();
            expenseKindRootConditionValueEntity.AddRange(conditionsRecord.Item2.Select((x) => new ExpenseKindConditionValueEntity(originalPath, beforeData.ConditionsRecord.Page, x.ConditionTitle, new[] { x.Condition })));
            SuccessConvertPoint++;

            // Only the first matching other-standard group is appended, and its entities are
            // created anew for each group.
            if (beforeData.ConditionsRecord.ExpensesInformationItemsGroups.Any((x) => x.Item1.ReplacePrivizoFormatStringEx().Contains(converterConf.OtherStandardInformationWord)))
            {
              var otherStandardInformation = beforeData.ConditionsRecord.ExpensesInformationItemsGroups.First((x) => x.Item1.ReplacePrivizoFormatStringEx().Contains(converterConf.OtherStandardInformationWord));
              expenseKindRootConditionValueEntity.AddRange(otherStandardInformation.Item2.Select((x) => new ExpenseKindConditionValueEntity(originalPath, beforeData.ConditionsRecord.Page, x.ConditionTitle, new[] { x.Condition })));
              SuccessConvertPoint++;
            }

            // Unlike the per-site path, the application-type condition is searched only inside the
            // current group.
            var isApplicationTypeTitleWordIsNull = conditionsRecord.Item2.FirstOrDefault((x) => !string.IsNullOrEmpty(x.ConditionTitle) && x.ConditionTitle.Contains(converterConf.ApplicationTypeTitleWord));
            var byConstructionSiteCondition = new PDFStringElement();
            if (isApplicationTypeTitleWordIsNull != null)
            {
              byConstructionSiteCondition.Value = isApplicationTypeTitleWordIsNull.Condition;
              byConstructionSiteCondition.PDFSourcePath = originalPath;
              byConstructionSiteCondition.Page = beforeData.ConditionsRecord.Page;
              SuccessConvertPoint++;
            }

            // Entries from this path are never flagged as main area. The empty elements fill
            // positions this document does not supply.
            resultExpensesList.Add(new ExpenseValueEntity(false,
                                                          constructionName,
                                                          conditionsRecord.Item1.ReplacePrivizoFormatStringEx(),
                                                          isTwoDaysAWeekCorrection,
                                                          achievementRateOfTwoDaysAWeek,
                                                          constructionPeriodDays,
                                                          new PDFStringElement(),
                                                          new PDFNullableIntElement(),
                                                          new PDFNullableIntElement(),
                                                          new PDFNullableIntElement(),
                                                          constructionPeriodEndJapaneseCalendar,
                                                          constructionPeriodEndYear,
                                                          constructionPeriodEndMonth,
                                                          constructionPeriodEndDay,
                                                          mainAreaHatyumoto1,
                                                          mainAreaHatyumoto2,
                                                          Enumerable.Empty<string>(),
                                                          designMoney,
                                                          new PDFNullableIntElement(),
                                                          consumptionTax,
                                                          new PDFDateTimeElement(),
                                                          new PDFStringElement(),
                                                          byConstructionSiteCondition,
                                                          expenseKindRootConditionValueEntity));
            }
        }

        if (resultExpensesList.Count() > 1)
        {
          CombineType = Privizo.Types.CombineType.IntervalExpensesInformation;
        }
      }
      // Both paths reach this line; the per-site early return is the only way to skip it.
      this.Expenses = resultExpensesList;

      // Builds one per-site entry from a site name, its alias, the shared conditions and an
      // optional site condition, then appends it to resultExpensesList. It reads beforeData,
      // originalPath and the shared elements from the enclosing constructor and adds to
      // SuccessConvertPoint.
      void expenseKindConditionValueEntityCreateMethod( int page, string expenseAreaName, string expenseAreaNameAlias, IEnumerable<ExpenseKindConditionValueEntity> expenseKindRootConditions, 
                                                        string byConstructionSiteCondition = null)
      {
        var mainAreaHatyumoto1 = new PDFStringElement();
        var mainAreaHatyumoto2 = new PDFStringElement();
        // Hatyumoto values are taken only when exactly one title document's construction name
        // contains the site name or the alias. No match, or several matches, leaves both empty.
        if (beforeData.TitleDocuments.Any())
        {
          var titleInformation = beforeData.TitleDocuments.Where((x) => x.TitlePageConstructionName.Contains(expenseAreaName) || (!string.IsNullOrEmpty(expenseAreaNameAlias) && x.TitlePageConstructionName.Contains(expenseAreaNameAlias)));
          if (titleInformation.Count() == 1)
          {
            if (!string.IsNullOrEmpty(titleInformation.First().Hatyumoto1))
            {
              mainAreaHatyumoto1.Value = titleInformation.First().Hatyumoto1;
              mainAreaHatyumoto1.PDFSourcePath = originalPath;
              mainAreaHatyumoto1.Page = titleInformation.First().Page;
              SuccessConvertPoint++;
            }
            if (beforeData.TitleDocuments.Any() && !string.IsNullOrEmpty(titleInformation.First().Hatyumoto2))
            {
              mainAreaHatyumoto2.Value = titleInformation.First().Hatyumoto2;
              mainAreaHatyumoto2.PDFSourcePath = originalPath;
              mainAreaHatyumoto2.Page = titleInformation.First().Page;
              SuccessConvertPoint++;
            }
          }
        }

        // Only the first entity holding a condition that matches
        // AttachmentPaperWordConditionWordPattern has its whole Conditions list replaced by the
        // site-specific text. A passed-in empty string still replaces it.
        if(expenseKindRootConditions.Any((x)=> x.Conditions.Any( (y) => Regex.IsMatch(y, converterConf.AttachmentPaperWordConditionWordPattern))))
        {
          var attachmentPaperMainCondition = expenseKindRootConditions.First((x) => x.Conditions.Any((y) => Regex.IsMatch(y, converterConf.AttachmentPaperWordConditionWordPattern)));
          if(byConstructionSiteCondition != null)
          {
            attachmentPaperMainCondition.Conditions = new List<string>() { byConstructionSiteCondition };
          }
          else if(beforeData.ConditionsRecordByConstructionSite != null)
          {
            // A district matches when its name appears in the site name or its design title
            // appears in the alias. The replacement happens only for exactly one match with a
            // non-empty condition; otherwise the condition stays as is.
            var targetDistrictInformationItems = beforeData.ConditionsRecordByConstructionSite.ExpensesInformationByConstructionSiteItems.Where((x) => !string.IsNullOrEmpty(x.DistrictName) && !string.IsNullOrEmpty(x.DesignTitle) && (expenseAreaName.Contains(x.DistrictName) || expenseAreaNameAlias.Contains(x.DesignTitle)));
            if (targetDistrictInformationItems.Count() == 1 && !string.IsNullOrEmpty(targetDistrictInformationItems.First().Condition))
            {
              attachmentPaperMainCondition.Conditions = new List<string>() { targetDistrictInformationItems.First().Condition };
            }
          }
        }
      
        // The search covers the conditions of all groups, so every site gets the same
        // application-type value, taken from the first item whose title contains
        // ApplicationTypeTitleWord.
        var conditionRecord = mergedExpensesInformationItems?.FirstOrDefault((x) => !string.IsNullOrEmpty(x.ConditionTitle) && x.ConditionTitle.Contains(converterConf.ApplicationTypeTitleWord));
        var applicationTypeTitleWord = new PDFStringElement();
        if (conditionRecord != null)
        {
          applicationTypeTitleWord.Value = conditionRecord.Condition;
          applicationTypeTitleWord.PDFSourcePath = originalPath;
          applicationTypeTitleWord.Page = beforeData.ConditionsRecord.Page;
          SuccessConvertPoint++;
        }

        // The entry is flagged as main area when the site name contains MainAreaWord.
        resultExpensesList.Add(new ExpenseValueEntity(expenseAreaName.Contains(converterConf.MainAreaWord), expenseAreaName, expenseAreaNameAlias,
                                                            isTwoDaysAWeekCorrection,
                                                            achievementRateOfTwoDaysAWeek,
                                                            constructionPeriodDays,
                                                            new PDFStringElement(),
                                                            new PDFNullableIntElement(),
                                                            new PDFNullableIntElement(),
                                                            new PDFNullableIntElement(),
                                                            constructionPeriodEndJapaneseCalendar,
                                                            constructionPeriodEndYear,
                                                            constructionPeriodEndMonth,
                                                            constructionPeriodEndDay,
                                                            mainAreaHatyumoto1,
                                                            mainAreaHatyumoto2,
                                                            Enumerable.Empty<string>(),
                                                            designMoney,
                                                            new PDFNullableIntElement(),
                                                            consumptionTax,
                                                            new PDFDateTimeElement(),
                                                            new PDFStringElement(),
                                                            applicationTypeTitleWord,
                                                            expenseKindRootConditions));
      }
    }
  }
}
