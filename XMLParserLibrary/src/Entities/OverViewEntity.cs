/*
 * Holds everything read from a summary sheet: file path, required page count, flags for per-site
 * and combined documents, construction code and era-year date fields, and the person in charge. It
 * also holds the construction outline text, the design and contract amounts with tax, and the
 * delivery, contract, site-explanation and payment choices. Text and numbers are wrapped in
 * PDFStringElement and PDFNullableIntElement. Yes/no choices are nullable booleans, so any choice
 * may also be null. The single constructor takes every value and changes only one of them: line
 * breaks are removed from the construction name.
 */
using System;
using System.Linq;
using XMLParserLibrary.Elements;
using Newtonsoft.Json;

namespace XMLParserLibrary.Entities
{
    /// <summary>
    /// 総括表の各情報
    /// </summary>
    public class OverViewEntity
    {
        /// <summary>
        /// ファイルパス
        /// </summary>
        public string FilePath { get; } = string.Empty;
        /// <summary>
        /// 作成必須頁数
        /// </summary>
        public int TotalPageCount { get; }
        /// <summary>
        /// 施工箇所別
        /// </summary>
        public bool IsSekoukasyobetu { get; }
        /// <summary>
        /// 合併
        /// </summary>
        public bool IsGappei { get; }
        /// <summary>
        /// 工事番号
        /// </summary>
        public PDFStringElement ConstructionCode { get; } = new PDFStringElement();
        /// <summary>
        /// 元号
        /// </summary>
        public PDFStringElement YearJapaneseCalendar { get; } = new PDFStringElement();
        /// <summary>
        /// 年表記
        /// </summary>
        public PDFNullableIntElement Year { get; } = new PDFNullableIntElement();
        /// <summary>
        /// 提出日
        /// </summary>
        public PDFStringElement FilingDate { get; } = new PDFStringElement();
        /// <summary>
        /// 担当部署
        /// </summary>
        public PDFStringElement SectionName { get; private set; } = new PDFStringElement();
        /// <summary>
        /// 担当者
        /// </summary>
        public PDFStringElement ContactName { get; private set; } = new PDFStringElement();
        /// <summary>
        /// 所属
        /// </summary>
        public PDFStringElement Staffs { get; private set; } = new PDFStringElement();
        /// <summary>
        /// 電話番号
        /// </summary>
        public PDFStringElement TelephoneNumber { get; private set; } = new PDFStringElement();
        /// <summary>
        /// 工事名
        /// </summary>
        public PDFStringElement ConstructionName { get; } = new PDFStringElement();
        /// <summary>
        /// 工事場所
        /// </summary>
        public PDFStringElement ConstructionPlace { get; } = new PDFStringElement();
        /// <summary>
        /// 工事場所内容
        /// </summary>
        public PDFStringElement ConstructionPlaceDetail { get; } = new PDFStringElement();
        /// <summary>
        /// 工事説明
        /// </summary>
        public PDFStringElement ConstructionDescription { get; } = new PDFStringElement();
        /// <summary>
        /// 変更理由
        /// </summary>
        public PDFStringElement ConstructionReason { get; } = new PDFStringElement();
        /// <summary>
        /// 設計金額
        /// </summary>
        public PDFNullableIntElement TotalDesignMoney { get; } = new PDFNullableIntElement();
        /// <summary>
        /// 請負金額
        /// </summary>
        public PDFNullableIntElement TotalConstructionPrice { get; } = new PDFNullableIntElement();
        /// <summary>
        /// うち消費税相当額
        /// </summary>
        public PDFNullableIntElement TotalConsumptionTax { get; } = new PDFNullableIntElement();
        /// <summary>
        /// 設計納期
        /// 　1.履行期間
        /// 　2.納期限期
        /// </summary>
        public bool? IsPerformancePeriod { get; private set; } 
        /// <summary>
        /// 2.納期限期
        /// </summary>
        public bool? IsDeadline { get; private set; } 
        /// <summary>
        /// 履行期間
        /// 納期限期
        /// </summary>
        public PDFStringElement PerformancePeriodOrDeadlineContents { get; private set; } = new PDFStringElement();
        /// <summary>
        /// 約款の名称 契約書の名称
        /// 1.工事請負契約書
        /// 2.長期継続契約書
        /// </summary>
        public bool? IsApproximateContract { get; private set; } 
        /// <summary>
        /// 特約事項
        /// </summary>
        public PDFStringElement OtherSpecialProvisions { get; private set; } = new PDFStringElement();
        /// <summary>
        /// 現場説明書
        /// 　1.該当現場説明書
        /// 　2.非該当現場説明書
        /// </summary>
        public bool? IsSiteExplanation { get; private set; } 
        /// <summary>
        /// メモ
        /// 現場説明書
        /// </summary>
        public PDFStringElement SiteExplanationContract { get; private set; } = new PDFStringElement();
        /// <summary>
        /// 前金払を請求・受領する
        /// </summary>
        public bool? IsPrepaid { get; private set; } 
        /// <summary>
        /// 部分払を請求・受領する
        /// </summary>
        public bool? IsPartialPayment { get; private set; }
        /// <summary>
        /// 支払の内容
        /// </summary>
        public PDFStringElement PartialPaymentDetails { get; private set; } = new PDFStringElement();
        /// <summary>
        /// 支払の時期
        /// </summary>
        public PDFStringElement PartialPaymentCriteria { get; private set; } = new PDFStringElement();
        /// <summary>
        /// 事業内容
        /// </summary>
        public PDFStringElement BusinessContent { get; private set; } = new PDFStringElement();

        /// <summary>
        /// Json.NET matches these parameters to JSON property names, ignoring case, so renaming a
        /// parameter changes which saved value it receives. Every property initializer above is
        /// overwritten here, so a null argument leaves its property null rather than holding an
        /// empty element.
        /// </summary>
        [JsonConstructor]
        public OverViewEntity(
            //必須
             string filePath
            , int totalPageCount
            , bool isSekoukasyobetu
            , bool isGappei
            , PDFStringElement constructionCode
            , PDFStringElement yearJapaneseCalendar
            , PDFNullableIntElement year
            , PDFStringElement filingDate

            //担当者
            , PDFStringElement sectionName
            , PDFStringElement contactName
            , PDFStringElement staffs
            , PDFStringElement telephoneNumber

            //工事概要
            , PDFStringElement constructionName
            , PDFStringElement constructionPlace
            , PDFStringElement constructionPlaceDetail
            , PDFStringElement constructionDescription
            , PDFStringElement constructionReason

            , PDFNullableIntElement totalDesignMoney
            , PDFNullableIntElement totalConstructionPrice
            , PDFNullableIntElement totalConsumptionTax
            , bool? isPerformancePeriod
            , bool? isDeadline
            , PDFStringElement performancePeriodOrDeadlineContents
            , bool? isApproximateContract
            , PDFStringElement otherSpecialProvisions
            , bool? isSiteExplanation
            , PDFStringElement siteExplanationContract
            , bool? isPrepaid
            , bool? isPartialPayment
            , PDFStringElement partialPaymentDetails
            , PDFStringElement partialPaymentCriteria
            , PDFStringElement businessContent
            )
        {
            // The required header fields are stored as given. FilePath and the other getter-only
            // properties can be set only here.
            FilePath = filePath;
            TotalPageCount = totalPageCount;
            IsSekoukasyobetu = isSekoukasyobetu;
            IsGappei = isGappei;
            ConstructionCode = constructionCode;
            YearJapaneseCalendar = yearJapaneseCalendar;
            Year = year;
            FilingDate = filingDate;

            // The contact block has private setters, but nothing in this class changes them after
            // construction.
            SectionName = sectionName;
            ContactName = contactName;
            Staffs = staffs;
            TelephoneNumber = telephoneNumber;

            // constructionName and its Value must both be non-null, or this line throws
            // NullReferenceException. Environment.NewLine is \r\n on Windows, so a name read
            // across two lines, such as Road\r\nRepair, becomes RoadRepair with no separator,
            // while a lone \n stays in place. The element's Value is rewritten before the element
            // is stored.
            if (constructionName.Value.Contains(Environment.NewLine))
            {
                //改行コードが含まれている場合は置換する。
                constructionName.Value = constructionName.Value.Replace(Environment.NewLine, string.Empty);
            }

            // Only the name is normalized. Place, place detail, description and reason keep any
            // line breaks they were read with.
            ConstructionName = constructionName;
            ConstructionPlace = constructionPlace;
            ConstructionPlaceDetail = constructionPlaceDetail;
            ConstructionDescription = constructionDescription;
            ConstructionReason = constructionReason;

            // Amounts are stored without any cross-check. The class does not verify that the
            // consumption tax is part of, or smaller than, the contract price.
            TotalDesignMoney = totalDesignMoney;
            TotalConstructionPrice = totalConstructionPrice;
            TotalConsumptionTax = totalConsumptionTax;
            // IsPerformancePeriod and IsDeadline are separate flags for the two delivery choices
            // and are not made exclusive, so both, either or neither may be true. The period or
            // deadline text is shared between them.
            IsPerformancePeriod = isPerformancePeriod;
            IsDeadline = isDeadline;
            PerformancePeriodOrDeadlineContents = performancePeriodOrDeadlineContents;
            // IsApproximateContract chooses between the two contract forms listed in its summary;
            // like the other choices, it may be null.
            IsApproximateContract = isApproximateContract;
            OtherSpecialProvisions = otherSpecialProvisions;
            // Site explanation is a flag plus a memo element, and the two are kept independent of
            // each other.
            IsSiteExplanation = isSiteExplanation;
            SiteExplanationContract = siteExplanationContract;
            // Prepayment and partial payment are independent flags. The partial-payment details
            // and timing are stored even when IsPartialPayment is false or null.
            IsPrepaid = isPrepaid;
            IsPartialPayment = isPartialPayment;
            PartialPaymentDetails = partialPaymentDetails;
            PartialPaymentCriteria = partialPaymentCriteria;

            // Business content is the last value assigned. The constructor keeps no other state,
            // so the object is complete once it returns.
            BusinessContent = businessContent;


        }
    }
}
