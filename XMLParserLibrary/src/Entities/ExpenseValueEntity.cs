/*
 * Holds the header values read for one expense area of an estimate: whether it is the main area,
 * its names, the construction period, the Hattyumoto fields, three money amounts, the applicable
 * year version, the adjustment and application types, and the condition entities under it. Most
 * values are PDF element wrappers rather than plain types. Everything is set once through the
 * constructor, and Newtonsoft.Json uses the same constructor when reading saved data.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using XMLParserLibrary.Elements;

namespace XMLParserLibrary.Entities
{
    public class ExpenseValueEntity
    {
        /// <summary>
        /// Newtonsoft.Json fills these parameters by matching JSON property names, so a renamed
        /// parameter that no longer matches a property receives its default value.
        /// </summary>
        [JsonConstructor]
        public ExpenseValueEntity(bool isMainExpenseArea, string expenseAreaName, string expenseAreaNameAlias, PDFBoolElement isTwoDaysAWeekCorrection, PDFNullableDoubleElement achievementRateOfTwoDaysAWeek, PDFNullableIntElement constructionPeriodDays, PDFStringElement constructionPeriodStartJapaneseCalendar, PDFNullableIntElement constructionPeriodStartYear, PDFNullableIntElement constructionPeriodStartMonth, PDFNullableIntElement constructionPeriodStartDay, PDFStringElement constructionPeriodEndJapaneseCalendar, PDFNullableIntElement constructionPeriodEndYear, PDFNullableIntElement constructionPeriodEndMonth, PDFNullableIntElement constructionPeriodEndDay, PDFStringElement hattyumoto1, PDFStringElement hattyumoto2, IEnumerable<string> hattyumotoAccompanyingInformations, PDFNullableIntElement designMoney, PDFNullableIntElement constructionPrice, PDFNullableIntElement consumptionTax, PDFDateTimeElement applicableYearVersion, PDFStringElement adjustmentType, PDFStringElement applicationType, IEnumerable<ExpenseKindConditionValueEntity> expenseKindRootConditions)
        {
            this.IsMainExpenseArea = isMainExpenseArea;
            this.ExpenseAreaName = expenseAreaName;
            this.ExpenseAreaNameAlias = expenseAreaNameAlias;
            this.IsTwoDaysAWeekCorrection = isTwoDaysAWeekCorrection;
            this.AchievementRateOfTwoDaysAWeek = achievementRateOfTwoDaysAWeek;
            this.ConstructionPeriodDays = constructionPeriodDays;
            this.ConstructionPeriodStartJapaneseCalendar = constructionPeriodStartJapaneseCalendar;
            this.ConstructionPeriodStartYear = constructionPeriodStartYear;
            this.ConstructionPeriodStartMonth = constructionPeriodStartMonth;
            this.ConstructionPeriodStartDay = constructionPeriodStartDay;
            this.ConstructionPeriodEndJapaneseCalendar = constructionPeriodEndJapaneseCalendar;
            this.ConstructionPeriodEndYear = constructionPeriodEndYear;
            this.ConstructionPeriodEndMonth = constructionPeriodEndMonth;
            this.ConstructionPeriodEndDay = constructionPeriodEndDay;
            this.Hattyumoto1 = hattyumoto1;
            this.Hattyumoto2 = hattyumoto2;
            // ToList copies the sequence into a new list here, so later changes to the caller's
            // source do not show through. A null argument throws.
            this.HattyumotoAccompanyingInformations = hattyumotoAccompanyingInformations.ToList();
            this.DesignMoney = designMoney;
            this.ConstructionPrice = constructionPrice;
            this.ConsumptionTax = consumptionTax;
            this.ApplicableYearVersion = applicableYearVersion;
            this.AdjustmentType = adjustmentType;
            this.ApplicationType = applicationType;
            // Unlike the accompanying information, the conditions keep the caller's reference, so
            // a deferred query runs again on every enumeration.
            this.ExpenseKindRootConditions = expenseKindRootConditions;
        }

        /// <summary>
        /// A plain bool, unlike the PDF element values that follow.
        /// </summary>
        public bool IsMainExpenseArea { get; private set; }

        public string ExpenseAreaName { get; private set; }

        public string ExpenseAreaNameAlias { get; private set; }

        public PDFBoolElement IsTwoDaysAWeekCorrection { get; private set; }

        public PDFNullableDoubleElement AchievementRateOfTwoDaysAWeek { get; private set; }

        public PDFNullableIntElement ConstructionPeriodDays { get; private set; }

        /// <summary>
        /// The start date is split into calendar text plus separate year, month and day values, so
        /// each part is stored on its own.
        /// </summary>
        public PDFStringElement ConstructionPeriodStartJapaneseCalendar { get; private set; }

        public PDFNullableIntElement ConstructionPeriodStartYear { get; private set; }

        public PDFNullableIntElement ConstructionPeriodStartMonth { get; private set; }

        public PDFNullableIntElement ConstructionPeriodStartDay { get; private set; }

        /// <summary>
        /// The end date uses the same split as the start date.
        /// </summary>
        public PDFStringElement ConstructionPeriodEndJapaneseCalendar { get; private set; }

        public PDFNullableIntElement ConstructionPeriodEndYear { get; private set; }

        public PDFNullableIntElement ConstructionPeriodEndMonth { get; private set; }

        public PDFNullableIntElement ConstructionPeriodEndDay { get; private set; }

        public PDFStringElement Hattyumoto1 { get; private set; }

        public PDFStringElement Hattyumoto2 { get; private set; }

        public IEnumerable<string> HattyumotoAccompanyingInformations { get; private set; }

        public PDFNullableIntElement DesignMoney { get; private set; }

        public PDFNullableIntElement ConstructionPrice { get; private set; }

        public PDFNullableIntElement ConsumptionTax { get; private set; }

        public PDFDateTimeElement ApplicableYearVersion { get; private set; }

        public PDFStringElement AdjustmentType { get; private set; }

        public PDFStringElement ApplicationType { get; private set; }

        public IEnumerable<ExpenseKindConditionValueEntity> ExpenseKindRootConditions { get; private set; }

        /// <summary>
        /// Shows the area name, which is null when null was passed in.
        /// </summary>
        public override string ToString()
        {
            return this.ExpenseAreaName;
        }
    }
}
