/*
 * Turns the sections read by AHPDFXMLMimenixDobokuItakuReader into one OverViewEntity and a
 * one-item list of ExpenseValueEntity, and does all of this inside the constructor. Each value is
 * wrapped in a PDF element that carries the original path and the page it came from. The overview,
 * design-money and expense-information sections are each handled only when present, and each one
 * handled adds one to SuccessConvertPoint, so the count ends between 0 and 3. Conditions from the
 * design-money section, the expense-information section and the small-expense grid rows collect in
 * one shared list, which ends up in the single expense record. The overview entity is always
 * built, while Expenses is set only when an overview section exists.
 */
namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Default.Converter
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using XMLParserLibrary.Core;
    using XMLParserLibrary.Elements;
    using XMLParserLibrary.Entities;
    using XMLParserLibrary.Interfaces;
    using XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Default.Reader;

    /// <summary>
    /// Mimenix doboku itaku default overview converter.
    /// </summary>
    internal class MimenixDobokuItakuDefaultOverViewConverter : IDefaultDataConverter
    {
        /// <summary>
        /// Gets the converter conf.
        /// </summary>
        private MimenixDobokuItakuConverterConf ConverterConf { get; } = new MimenixDobokuItakuConverterConf();

        /// <summary>
        /// Initializes a new instance of the <see cref="MimenixDobokuItakuDefaultOverViewConverter"/> class.
        /// </summary>
        /// <param name="originalPath">Original path.</param>
        /// <param name="beforeData">Before data.</param>
        public MimenixDobokuItakuDefaultOverViewConverter(string originalPath, AHPDFXMLMimenixDobokuItakuReader beforeData)
        {
            // Every element starts out empty and every tri-state flag starts as null. A section
            // missing from the input therefore reaches the entity constructors as empty elements
            // or null flags, never as null references. A flag that stays null means neither of its
            // matching words was found.
            int totalPages = 0;
            PDFStringElement gyoumunaiyouValueNameEntity = new PDFStringElement();
            PDFNullableIntElement gyoumunaiyouValueItemEntity = new PDFNullableIntElement();
            PDFStringElement jigyoumeinaiyouEntity = new PDFStringElement();
            PDFStringElement nyuusatsutantousyaEntity = new PDFStringElement();
            PDFStringElement tantousyagyoumuEntity = new PDFStringElement();
            PDFStringElement telEntity = new PDFStringElement();
            PDFStringElement koujimeinaiyouEntity = new PDFStringElement();
            PDFStringElement koujibashoEntity = new PDFStringElement();
            PDFStringElement koujiseturimeinaiyouEntity = new PDFStringElement();
            bool? isPerformancePeriod = null;
            bool? isDeadline = null;
            PDFStringElement expenses_WorkPeriodName = new PDFStringElement();
            bool? gyoumuItemIsAppropriate_LittleTextBox = null;
            PDFStringElement expenses_Remark = new PDFStringElement();
            bool? gyoumuItemIsAppropriate_IsUnique = null;
            PDFStringElement gyoumuItemIsAppropriate_Reason = new PDFStringElement();
            bool? isPrepaid = null;
            bool? gyoumuItemIsAppropriate_UnscheduledLaborCosts = null;
            PDFStringElement gyoumuItemIsAppropriate_SinceUnscheduledLaborCosts = new PDFStringElement();
            PDFStringElement gyoumuItemIsAppropriate_SinceUnscheduledLaborCostsReason = new PDFStringElement();
            PDFStringElement expenses_Teiyoukeitai = new PDFStringElement();
            PDFBoolElement expenses_Jikanai = new PDFBoolElement();
            PDFNullableDoubleElement expenses_Teiyoukeitaiper = new PDFNullableDoubleElement();
            PDFNullableIntElement expenses_TeiyoukeitaipersonInWeek = new PDFNullableIntElement();
            PDFStringElement expenses_JikanPer = new PDFStringElement();
            PDFNullableIntElement expenses_TargetExpenseAmount = new PDFNullableIntElement();
            PDFNullableIntElement expenses_VarianceAmount = new PDFNullableIntElement();
            PDFNullableIntElement expenses_NotIncludedTaxExpenseAmount = new PDFNullableIntElement();
            PDFStringElement expenses_Shiyou = new PDFStringElement();
            PDFNullableIntElement expenses_Kaisu = new PDFNullableIntElement();
            PDFNullableIntElement expenses_PaymentAmount = new PDFNullableIntElement();
            PDFNullableIntElement expenses_AccumulateCompletePayment = new PDFNullableIntElement();
            PDFStringElement hatyumoto1Entity = new PDFStringElement();
            PDFStringElement hatyumoto2Entity = new PDFStringElement();
            PDFNullableIntElement designMoneyEntity = new PDFNullableIntElement();
            PDFNullableIntElement constructionPriceEntity = new PDFNullableIntElement();
            PDFNullableIntElement consumptionTaxEntity = new PDFNullableIntElement();
            PDFDateTimeElement applyableDate = new PDFDateTimeElement();
            PDFStringElement adjustmentType = new PDFStringElement();
            PDFStringElement applicationType = new PDFStringElement();
            // Shared accumulator for condition entries. The design-money section (not prepaid),
            // the expense-information section (conditions) and the small-expense grid check
            // (improvement cost) all add to it. It is passed by reference into the final
            // ExpenseValueEntity, so the order of those sections decides the order of its entries.
            List<ExpenseKindConditionValueEntity> expenseKindConditionValueEntities = new List<ExpenseKindConditionValueEntity>();

            // Each page category counts as zero when XMLAssortmentPageData is null, so the total
            // below never throws on missing assortment data. For example, 2 overview pages, 1
            // design-money page and 3 price-table pages give a totalPages of 6.
            int gyoumunaiyouPage = beforeData.XMLAssortmentPageData is null ? 0 : beforeData.XMLAssortmentPageData.OverViewPages.Count();
            int setkeinaiyouPage = beforeData.XMLAssortmentPageData is null ? 0 : beforeData.XMLAssortmentPageData.DesignMoneyPages.Count();
            int gyoumuitemIsAppropriatePage = beforeData.XMLAssortmentPageData is null ? 0 : beforeData.XMLAssortmentPageData.ExpenseInformationPages.Count();
            int itakuhiGridPage = beforeData.XMLAssortmentPageData is null ? 0 : beforeData.XMLAssortmentPageData.ItakuhiGridPages.Count();
            int chokusetuGridPage = beforeData.XMLAssortmentPageData is null ? 0 : beforeData.XMLAssortmentPageData.ChokusetuGridPages.Count();
            int shokeihiGridPage = beforeData.XMLAssortmentPageData is null ? 0 : beforeData.XMLAssortmentPageData.ShokeihiGridPages.Count();
            int priceTablePages = beforeData.XMLAssortmentPageData is null ? 0 : beforeData.XMLAssortmentPageData.PriceTablePages.Count();
            int individualUnitPriceGridPages = beforeData.XMLAssortmentPageData is null ? 0 : beforeData.XMLAssortmentPageData.IndividualUnitPriceGridPages.Count();
            int expensesStatementPages = beforeData.XMLAssortmentPageData is null ? 0 : beforeData.XMLAssortmentPageData.ExpensesStatementPages.Count();
            int administrativeExpensesClassificationPage = beforeData.XMLAssortmentPageData is null ? 0 : beforeData.XMLAssortmentPageData.AdministrativeExpensesClassificationPages.Count();

            // The sum covers all ten page categories, not just the sections converted here, so it
            // reflects the whole document's sorted page count.
            totalPages = gyoumunaiyouPage +
                setkeinaiyouPage +
                gyoumuitemIsAppropriatePage +
                itakuhiGridPage +
                chokusetuGridPage +
                shokeihiGridPage +
                priceTablePages +
                individualUnitPriceGridPages +
                expensesStatementPages +
                administrativeExpensesClassificationPage;

            // Everything in this block takes its page from OverViewDocument.Page, because the
            // overview holds the tables called 表１ and 表２.
            if (beforeData.OverViewDocument is not null)
            {
                #region 表１データ

                // The first two characters of Year are kept as the name part only when Year has
                // more than two characters. A year string of two characters or fewer leaves the
                // name element empty. For example, a Year of "令和5年" has four characters, so the
                // name becomes "令和".
                if (!string.IsNullOrEmpty(beforeData.OverViewDocument.Year) && beforeData.OverViewDocument.Year.Count() > 2)
                {
                    gyoumunaiyouValueNameEntity.Value = beforeData.OverViewDocument.Year.Substring(0, 2);
                    gyoumunaiyouValueNameEntity.PDFSourcePath = originalPath;
                    gyoumunaiyouValueNameEntity.Page = beforeData.OverViewDocument.Page;
                }

                // A year written with 元, the Japanese era's first year, has no digit, so it is set
                // to 1 directly. Any other year string is passed to Utility.TakeOutInt for its
                // number.
                if (beforeData.OverViewDocument.Year.Contains("元"))
                {
                    gyoumunaiyouValueItemEntity.Value = 1;
                    gyoumunaiyouValueItemEntity.PDFSourcePath = originalPath;
                    gyoumunaiyouValueItemEntity.Page = beforeData.OverViewDocument.Page;
                }
                else
                {
                    gyoumunaiyouValueItemEntity.Value = Utility.TakeOutInt(beforeData.OverViewDocument.Year);
                    gyoumunaiyouValueItemEntity.PDFSourcePath = originalPath;
                    gyoumunaiyouValueItemEntity.Page = beforeData.OverViewDocument.Page;
                }

                // The section, contact, staff, telephone, construction and ordering-party fields
                // below are copied through unchanged. Each is tagged with the same source path and
                // overview page.
                jigyoumeinaiyouEntity.Value = beforeData.OverViewDocument.SectionName;
                jigyoumeinaiyouEntity.PDFSourcePath = originalPath;
                jigyoumeinaiyouEntity.Page = beforeData.OverViewDocument.Page;

                nyuusatsutantousyaEntity.Value = beforeData.OverViewDocument.ContactName;
                nyuusatsutantousyaEntity.PDFSourcePath = originalPath;
                nyuusatsutantousyaEntity.Page = beforeData.OverViewDocument.Page;

                tantousyagyoumuEntity.Value = beforeData.OverViewDocument.Staffs;
                tantousyagyoumuEntity.PDFSourcePath = originalPath;
                tantousyagyoumuEntity.Page = beforeData.OverViewDocument.Page;

                telEntity.Value = beforeData.OverViewDocument.TelephoneNumber;
                telEntity.PDFSourcePath = originalPath;
                telEntity.Page = beforeData.OverViewDocument.Page;

                koujimeinaiyouEntity.Value = beforeData.OverViewDocument.ConstructionName;
                koujimeinaiyouEntity.PDFSourcePath = originalPath;
                koujimeinaiyouEntity.Page = beforeData.OverViewDocument.Page;

                koujibashoEntity.Value = beforeData.OverViewDocument.ConstructionSite;
                koujibashoEntity.PDFSourcePath = originalPath;
                koujibashoEntity.Page = beforeData.OverViewDocument.Page;

                koujiseturimeinaiyouEntity.Value = beforeData.OverViewDocument.ConstructionSummary;
                koujiseturimeinaiyouEntity.PDFSourcePath = originalPath;
                koujiseturimeinaiyouEntity.Page = beforeData.OverViewDocument.Page;

                hatyumoto1Entity.Value = beforeData.OverViewDocument.Hatyumoto1;
                hatyumoto1Entity.PDFSourcePath = originalPath;
                hatyumoto1Entity.Page = beforeData.OverViewDocument.Page;

                hatyumoto2Entity.Value = beforeData.OverViewDocument.Hatyumoto2;
                hatyumoto2Entity.PDFSourcePath = originalPath;
                hatyumoto2Entity.Page = beforeData.OverViewDocument.Page;


                #endregion
                #region 表２データ

                // The performance-period text takes precedence. The deadline text is examined only
                // when no check word appears in the performance period, so at most one of
                // isPerformancePeriod and isDeadline becomes true. If neither text contains a
                // check word, both stay null and the work-period name stays empty.
                if (this.ConverterConf.CheckWords.Any(x => beforeData.OverViewDocument.PerformancePeriodContents.Contains(x)))
                {
                    isPerformancePeriod = true;
                    expenses_WorkPeriodName.Value = beforeData.OverViewDocument.PerformancePeriodContents;

                    // Every configured check word is removed from the copied text in turn, so only
                    // the period wording itself remains as the work-period name.
                    foreach (string remove in this.ConverterConf.CheckWords)
                    {
                        expenses_WorkPeriodName.Value = expenses_WorkPeriodName.Value.Replace(remove, string.Empty);
                    }

                    expenses_WorkPeriodName.PDFSourcePath = originalPath;
                    expenses_WorkPeriodName.Page = beforeData.OverViewDocument.Page;
                }
                else if (this.ConverterConf.CheckWords.Any(x => beforeData.OverViewDocument.DeadlineContents.Contains(x)))
                {
                    isDeadline = true;
                    expenses_WorkPeriodName.Value = beforeData.OverViewDocument.DeadlineContents;

                    foreach (string remove in this.ConverterConf.CheckWords)
                    {
                        expenses_WorkPeriodName.Value = expenses_WorkPeriodName.Value.Replace(remove, string.Empty);
                    }

                    expenses_WorkPeriodName.PDFSourcePath = originalPath;
                    expenses_WorkPeriodName.Page = beforeData.OverViewDocument.Page;
                }

                // Fixed-contract wording wins over approximate-contract wording. A check word in
                // the fixed-contract text sets the flag to false, one found only in the
                // approximate-contract text sets it to true, and neither leaves it null.
                if (this.ConverterConf.CheckWords.Any(x => beforeData.OverViewDocument.FixedContract.Contains(x)))
                {
                    gyoumuItemIsAppropriate_LittleTextBox = false;
                }
                else if (this.ConverterConf.CheckWords.Any(x => beforeData.OverViewDocument.ApproximateContract.Contains(x)))
                {
                    gyoumuItemIsAppropriate_LittleTextBox = true;
                }

                expenses_Remark.Value = beforeData.OverViewDocument.OtherSpecialProvisions;
                expenses_Remark.PDFSourcePath = originalPath;
                expenses_Remark.Page = beforeData.OverViewDocument.Page;

                // A check word in the site-explanation-not-needed text sets the flag to false,
                // which takes precedence. Only the other branch, where the site-explanation text
                // matches, sets true and fills the reason. The reason is taken from
                // ConstructionSummary, not from the site-explanation text itself.
                if (this.ConverterConf.CheckWords.Any(x => beforeData.OverViewDocument.UnnecessarySiteExplanation.Contains(x)))
                {
                    gyoumuItemIsAppropriate_IsUnique = false;
                }
                else if (this.ConverterConf.CheckWords.Any(x => beforeData.OverViewDocument.SiteExplanationContract.Contains(x)))
                {
                    gyoumuItemIsAppropriate_IsUnique = true;

                    gyoumuItemIsAppropriate_Reason.Value = beforeData.OverViewDocument.ConstructionSummary;
                    gyoumuItemIsAppropriate_Reason.PDFSourcePath = originalPath;
                    gyoumuItemIsAppropriate_Reason.Page = beforeData.OverViewDocument.Page;
                }

                // Counts the overview section as converted. This happens whenever OverViewDocument
                // exists, whether or not any check words were found.
                ++this.SuccessConvertPoint;

                #endregion
            }

            if (beforeData.DesignMoneyDocument is not null)
            {
                #region 表３データ
                // All of the 表３ values take their page from DesignMoneyDocument.Page. The
                // not-prepaid word is tested first, as a plain substring. Only when it is absent
                // is PrepaidWord applied, and that test uses a regular-expression pattern, so the
                // config value must be a valid regex. A not-prepaid match also records a 前払い
                // condition entry holding that word, while a prepaid match records no entry.
                if (!string.IsNullOrEmpty(beforeData.DesignMoneyDocument.Prepaid))
                {
                    if (beforeData.DesignMoneyDocument.Prepaid.Contains(this.ConverterConf.NotPrepaidWord))
                    {
                        isPrepaid = false;
                        expenseKindConditionValueEntities.Add(new ExpenseKindConditionValueEntity(
                            originalPath,
                            beforeData.DesignMoneyDocument.Page,
                            "前払い",
                            new[] { this.ConverterConf.NotPrepaidWord }));
                    }
                    else if (!string.IsNullOrEmpty(beforeData.DesignMoneyDocument.Prepaid))
                    {
                        if (Regex.IsMatch(beforeData.DesignMoneyDocument.Prepaid, this.ConverterConf.PrepaidWord))
                        {
                            isPrepaid = true;
                        }
                    }
                }

                // The not-partial-payment word takes priority over the partial-payment word, and
                // both are plain substring tests. On a partial-payment match, the stored text is
                // the original text with every occurrence of PartialPaymentWord removed, and the
                // reason comes from PartialPaymentCriteria.
                if (!string.IsNullOrEmpty(beforeData.DesignMoneyDocument.PartialPayment))
                {
                    if (beforeData.DesignMoneyDocument.PartialPayment.Contains(this.ConverterConf.NotPartialPaymentWord))
                    {
                        gyoumuItemIsAppropriate_UnscheduledLaborCosts = false;
                    }
                    else if (beforeData.DesignMoneyDocument.PartialPayment.Contains(this.ConverterConf.PartialPaymentWord))
                    {
                        gyoumuItemIsAppropriate_UnscheduledLaborCosts = true;
                        gyoumuItemIsAppropriate_SinceUnscheduledLaborCosts.Value = beforeData.DesignMoneyDocument.PartialPayment.Replace(this.ConverterConf.PartialPaymentWord, string.Empty);
                        gyoumuItemIsAppropriate_SinceUnscheduledLaborCosts.PDFSourcePath = originalPath;
                        gyoumuItemIsAppropriate_SinceUnscheduledLaborCosts.Page = beforeData.DesignMoneyDocument.Page;

                        gyoumuItemIsAppropriate_SinceUnscheduledLaborCostsReason.Value = beforeData.DesignMoneyDocument.PartialPaymentCriteria;
                        gyoumuItemIsAppropriate_SinceUnscheduledLaborCostsReason.PDFSourcePath = originalPath;
                        gyoumuItemIsAppropriate_SinceUnscheduledLaborCostsReason.Page = beforeData.DesignMoneyDocument.Page;
                    }
                }

                // Builds one text line per work item that has a non-empty Gyoumunaiyou. The
                // non-empty fields are appended in a fixed order, each followed by a space, and
                // empty fields are skipped, so columns do not line up between items. For example,
                // an item "測量" with quantity "1", unit "式" and nothing else gives "測量 1 式 "
                // followed by a newline.
                StringBuilder sbGyoumunaiyou = new StringBuilder();

                if (beforeData.DesignMoneyDocument.GyoumunaiyouDocuments is not null && beforeData.DesignMoneyDocument.GyoumunaiyouDocuments.Any())
                {
                    foreach (var content in beforeData.DesignMoneyDocument.GyoumunaiyouDocuments.Where(x => !string.IsNullOrEmpty(x.Gyoumunaiyou)))
                    {
                        sbGyoumunaiyou.Append(content.Gyoumunaiyou + " ");

                        if (!string.IsNullOrEmpty(content.Rikouyoteitsuki))
                        {
                            sbGyoumunaiyou.Append(content.Rikouyoteitsuki + " ");
                        }

                        if (!string.IsNullOrEmpty(content.Quantity))
                        {
                            sbGyoumunaiyou.Append(content.Quantity + " ");
                        }

                        if (!string.IsNullOrEmpty(content.Unit))
                        {
                            sbGyoumunaiyou.Append(content.Unit + " ");
                        }

                        if (!string.IsNullOrEmpty(content.UnitPrice))
                        {
                            sbGyoumunaiyou.Append(content.UnitPrice + " ");
                        }

                        if (!string.IsNullOrEmpty(content.Price))
                        {
                            sbGyoumunaiyou.Append(content.Price + " ");
                        }

                        sbGyoumunaiyou.Append(Environment.NewLine);
                    }

                    // This is set whenever the item list is non-empty. If every item lacks
                    // Gyoumunaiyou, the value is an empty string but the path and page are still
                    // filled.
                    expenses_Teiyoukeitai.Value = sbGyoumunaiyou.ToString();
                    expenses_Teiyoukeitai.PDFSourcePath = originalPath;
                    expenses_Teiyoukeitai.Page = beforeData.DesignMoneyDocument.Page;
                }

                // The design money, construction price and consumption tax strings are each
                // reduced to integers by Utility.TakeOutInt and tagged with the design-money page.
                designMoneyEntity.Value = Utility.TakeOutInt(beforeData.DesignMoneyDocument.DesignMoney);
                designMoneyEntity.PDFSourcePath = originalPath;
                designMoneyEntity.Page = beforeData.DesignMoneyDocument.Page;

                constructionPriceEntity.Value = Utility.TakeOutInt(beforeData.DesignMoneyDocument.ConstructionPrice);
                constructionPriceEntity.PDFSourcePath = originalPath;
                constructionPriceEntity.Page = beforeData.DesignMoneyDocument.Page;

                consumptionTaxEntity.Value = Utility.TakeOutInt(beforeData.DesignMoneyDocument.ConsumptionTax);
                consumptionTaxEntity.PDFSourcePath = originalPath;
                consumptionTaxEntity.Page = beforeData.DesignMoneyDocument.Page;

                // Counts the design-money section as converted, whatever values were found in it.
                ++this.SuccessConvertPoint;

                #endregion
            }

            // The arguments are positional and must follow the OverViewEntity constructor's
            // parameter order exactly. The fresh PDFStringElement instances and the two false
            // flags fill slots that this converter does not populate. The entity is built even
            // when both source sections were absent.
            this.OverViewData = new OverViewEntity(
                originalPath,
                totalPages,
                false,
                false,
                new PDFStringElement(),
                gyoumunaiyouValueNameEntity,
                gyoumunaiyouValueItemEntity,
                new PDFStringElement(),
                jigyoumeinaiyouEntity,
                nyuusatsutantousyaEntity,
                tantousyagyoumuEntity,
                telEntity,
                koujimeinaiyouEntity,
                koujibashoEntity,
                new PDFStringElement(),
                koujiseturimeinaiyouEntity,
                new PDFStringElement(),
                designMoneyEntity,
                constructionPriceEntity,
                consumptionTaxEntity,
                isPerformancePeriod,
                isDeadline,
                expenses_WorkPeriodName,
                gyoumuItemIsAppropriate_LittleTextBox,
                expenses_Remark,
                gyoumuItemIsAppropriate_IsUnique,
                gyoumuItemIsAppropriate_Reason,
                isPrepaid,
                gyoumuItemIsAppropriate_UnscheduledLaborCosts,
                gyoumuItemIsAppropriate_SinceUnscheduledLaborCosts,
                gyoumuItemIsAppropriate_SinceUnscheduledLaborCostsReason,
                expenses_Teiyoukeitai);


            #region 表5データ(検算の条件等)

            // Each grid condition is routed by exact equality of its title against the configured
            // words. A later row with the same title overwrites the earlier one. Pages come from
            // DesignMoneyDocument and fall back to 0 when it is absent, even though the rows come
            // from the expense-information document.
            if (beforeData.ExpenseInformationDocument is not null)
            {

                foreach (var reader in beforeData.ExpenseInformationDocument.ExpenseGridConditions)
                {
                    // 基準 is stripped before parsing. The text is parsed with the era pattern
                    // ggyy年M月d日 under DefaultCulture, allowing surrounding whitespace. On failure
                    // the date stays null, but the path and page are still recorded, so the
                    // element still points at where the text was found.
                    if (reader.ConditionTitle == this.ConverterConf.ApplicableYearVersionWord && !string.IsNullOrEmpty(reader.ConditionValue))
                    {
                        if (!DateTime.TryParseExact(reader.ConditionValue.Replace("基準", string.Empty), "ggyy年M月d日", DefaultCulture, DateTimeStyles.AllowWhiteSpaces, out DateTime resultdate))
                        {
                            applyableDate.Value = null;
                            applyableDate.PDFSourcePath = originalPath;
                            applyableDate.Page = beforeData.DesignMoneyDocument is null ? 0 : beforeData.DesignMoneyDocument.Page;
                        }
                        else
                        {
                            applyableDate.Value = resultdate;
                            applyableDate.PDFSourcePath = originalPath;
                            applyableDate.Page = beforeData.DesignMoneyDocument is null ? 0 : beforeData.DesignMoneyDocument.Page;
                        }
                    }
                    else if (reader.ConditionTitle == this.ConverterConf.AdjustmentType && !string.IsNullOrEmpty(reader.ConditionValue))
                    {
                        adjustmentType.Value = reader.ConditionValue;
                        adjustmentType.PDFSourcePath = originalPath;
                        adjustmentType.Page = beforeData.DesignMoneyDocument is null ? 0 : beforeData.DesignMoneyDocument.Page;
                    }
                    else if (reader.ConditionTitle == this.ConverterConf.IsTwoDaysAWeekCorrection && !string.IsNullOrEmpty(reader.ConditionValue))
                    {
                        if (reader.ConditionValue.Contains("あり"))
                        {
                            expenses_Jikanai.Value = true;
                            expenses_Jikanai.PDFSourcePath = originalPath;
                            expenses_Jikanai.Page = beforeData.DesignMoneyDocument is null ? 0 : beforeData.DesignMoneyDocument.Page;

                            expenses_Teiyoukeitaiper.Value = 100.00;
                            expenses_Teiyoukeitaiper.PDFSourcePath = originalPath;
                            expenses_Teiyoukeitaiper.Page = beforeData.DesignMoneyDocument is null ? 0 : beforeData.DesignMoneyDocument.Page;
                        }
                        else
                        {
                            expenses_Jikanai.Value = false;
                            expenses_Jikanai.PDFSourcePath = originalPath;
                            expenses_Jikanai.Page = beforeData.DesignMoneyDocument is null ? 0 : beforeData.DesignMoneyDocument.Page;

                            expenses_Teiyoukeitaiper.Value = 0.00;
                            expenses_Teiyoukeitaiper.PDFSourcePath = originalPath;
                            expenses_Teiyoukeitaiper.Page = beforeData.DesignMoneyDocument is null ? 0 : beforeData.DesignMoneyDocument.Page;

                        }
                        expenseKindConditionValueEntities.Add(new ExpenseKindConditionValueEntity(
                            originalPath,
                            beforeData.DesignMoneyDocument is null ? 0 : beforeData.DesignMoneyDocument.Page,
                            reader.ConditionTitle,
                            new[] { reader.ConditionValue }));
                    }
                    else if (reader.ConditionTitle == this.ConverterConf.ApplicationType && !string.IsNullOrEmpty(reader.ConditionValue))
                    {
                        applicationType.Value = reader.ConditionValue;
                        applicationType.PDFSourcePath = originalPath;
                        applicationType.Page = beforeData.DesignMoneyDocument is null ? 0 : beforeData.DesignMoneyDocument.Page;

                        expenseKindConditionValueEntities.Add(new ExpenseKindConditionValueEntity(
                            originalPath,
                            beforeData.DesignMoneyDocument is null ? 0 : beforeData.DesignMoneyDocument.Page,
                            reader.ConditionTitle,
                            new[] { reader.ConditionValue }));
                    }
                    else if (!string.IsNullOrEmpty(reader.ConditionTitle) && !string.IsNullOrEmpty(reader.ConditionValue))
                    {
                        expenseKindConditionValueEntities.Add(new ExpenseKindConditionValueEntity(
                            originalPath,
                            beforeData.DesignMoneyDocument is null ? 0 : beforeData.DesignMoneyDocument.Page,
                            reader.ConditionTitle,
                            new[] { reader.ConditionValue }));
                    }
                }

                // Counts the expense-information section as converted. This happens even when the
                // condition grid is empty.
                ++this.SuccessConvertPoint;
            }
            #endregion

            // Expenses is assigned only inside this block. Without an overview section it keeps
            // its default of null, even if conditions were collected above.
            if (beforeData.OverViewDocument is not null)
            {
                // The record is labelled 単独工事, and its construction list holds exactly one entry,
                // the overview's construction name.
                string gyoumumei = "単独工事";
                List<string> sinceContruction = new List<string>();
                sinceContruction.Add(beforeData.OverViewDocument.ConstructionName);

                // No improvement-cost entry is added at all when ShokeihiGridPages is null.
                // Otherwise exactly one 改善費 entry is appended. It is 計上, with the page of the
                // first matching grid row, when no existing condition's RootText matches
                // KaizenhiWord and some named grid row does. In every other case, including when a
                // condition already matches, it is 計上しない with page 0.
                if (beforeData.ShokeihiGridPages is not null)
                {
                    if (!expenseKindConditionValueEntities.Any(x => Regex.IsMatch(x.RootText, this.ConverterConf.KaizenhiWord))
                        && beforeData.ShokeihiGridPages.Where(x => !string.IsNullOrEmpty(x.Name)).Any(x => Regex.IsMatch(x.Name, this.ConverterConf.KaizenhiWord)))
                    {
                        // First() cannot throw here, because the Any check in the condition above
                        // already found a named row matching the same pattern.
                        expenseKindConditionValueEntities.Add(new ExpenseKindConditionValueEntity(
                            originalPath,
                            beforeData.ShokeihiGridPages.Where(x => !string.IsNullOrEmpty(x.Name)).Where(x => Regex.IsMatch(x.Name, this.ConverterConf.KaizenhiWord)).First().Page,
                            "改善費",
                            new[] { "計上" }));
                    }
                    else
                    {
                        expenseKindConditionValueEntities.Add(new ExpenseKindConditionValueEntity(
                            originalPath,
                            0,
                            "改善費",
                            new[] { "計上しない" }));
                    }
                }

                // A single expense record is built, and the arguments are again positional. The
                // elements created at the top but never filled, such as the per-week count, target
                // amount and payment amounts, are passed in their empty state. The three fresh
                // PDFNullableIntElement arguments likewise stay empty.
                List<ExpenseValueEntity> expenseValueEntities = new List<ExpenseValueEntity>();
                expenseValueEntities.Add(new ExpenseValueEntity(
                    false,
                    gyoumumei,
                    string.Empty,
                    expenses_Jikanai,
                    expenses_Teiyoukeitaiper,
                    expenses_TeiyoukeitaipersonInWeek,
                    expenses_JikanPer,
                    expenses_TargetExpenseAmount,
                    expenses_VarianceAmount,
                    expenses_NotIncludedTaxExpenseAmount,
                    expenses_Shiyou,
                    expenses_Kaisu,
                    expenses_PaymentAmount,
                    expenses_AccumulateCompletePayment,
                    hatyumoto1Entity,
                    hatyumoto2Entity,
                    sinceContruction,
                    new PDFNullableIntElement(),
                    new PDFNullableIntElement(),
                    new PDFNullableIntElement(),
                    applyableDate,
                    adjustmentType,
                    applicationType,
                    expenseKindConditionValueEntities));

                this.Expenses = expenseValueEntities;
            }
        }

        /// <summary>
        /// Gets convert success count.
        /// </summary>
        public int SuccessConvertPoint { get; private set; }

        /// <summary>
        /// Gets itaku.
        /// </summary>
        public OverViewEntity OverViewData { get; private set; }

        /// <summary>
        /// Gets expense.
        /// </summary>
        public IEnumerable<ExpenseValueEntity> Expenses { get; private set; }

        /// <summary>
        /// Japanese culture, with user overrides allowed, that is used by the date parse above. As
        /// a static readonly field it is initialised before any instance is constructed, so the
        /// constructor can use it even though it is declared below.
        /// </summary>
        private static readonly CultureInfo DefaultCulture = CreateDefaultCulture();

        /// <summary>
        /// Creates the Japanese culture with the Japanese era calendar.
        /// </summary>
        /// <returns>Culture.</returns>
        private static CultureInfo CreateDefaultCulture()
        {
            CultureInfo culture = new ("ja-JP", true);
            culture.DateTimeFormat.Calendar = new JapaneseCalendar();
            return culture;
        }
    }
}
