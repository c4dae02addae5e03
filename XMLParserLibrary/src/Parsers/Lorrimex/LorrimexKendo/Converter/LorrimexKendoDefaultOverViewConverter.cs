/*
 * Turns the title-page data held by an AHPDFXMLLorrimexKendoReader into one OverViewEntity and a
 * list of ExpenseValueEntity records. All work runs in the constructor, so the object is read-only
 * once built. ConvertOverView runs first and copies title fields (era, document number, office,
 * names, site, reasons) into elements that carry the source path and page, leaving most form
 * fields empty. ConvertExpense then parses the construction start date, the unit-price date, the
 * main work type and the estimate-condition rows. Both methods read TitleDocument independently,
 * and each one adds to SuccessConvertPoint, so a finished instance reports 2.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using XMLParserLibrary.Core;
using XMLParserLibrary.Elements;
using XMLParserLibrary.Entities;
using XMLParserLibrary.Interfaces;
using XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Reader;
using Entitiy = XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Entities;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Converter
{
    /// <summary>
    /// 神奈川県の実装
    /// 基本情報を変換
    /// </summary>
    internal class LorrimexKendoDefaultOverViewConverter : IDefaultDataConverter
    {
        #region private static property

        /// <summary>
        /// カルチャー
        /// </summary>
        private static readonly CultureInfo DefaultCulture = CreateDefaultCulture();

        /// <summary>
        /// 和暦カレンダーを使うカルチャーを作成
        /// </summary>
        private static CultureInfo CreateDefaultCulture()
        {
            var culture = new CultureInfo("ja-JP", true);
            culture.DateTimeFormat.Calendar = new JapaneseCalendar();
            return culture;
        }
        #endregion

        #region property
        /// <summary>
        /// 変換成功数データ得る
        /// </summary>
        public int SuccessConvertPoint { get; private set; }

        /// <summary>
        /// 概要データ得る
        /// </summary>
        public OverViewEntity OverViewData { get; private set; }

        /// <summary>
        /// 経費データ得る
        /// </summary>
        public IEnumerable<ExpenseValueEntity> Expenses { get; private set; }

        /// <summary>
        /// 初期設定
        /// </summary>
        private LorrimexKendoConverterConf converterConf { get; } = new LorrimexKendoConverterConf();
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="originalPath"></param>
        /// <param name="beforeData"></param>
        public LorrimexKendoDefaultOverViewConverter(string originalPath,AHPDFXMLLorrimexKendoReader beforeData)
        {
            //概要データ変換
            this.ConvertOverView(originalPath, beforeData);
            //経費データ変換
            this.ConvertExpense(originalPath, beforeData);
        }

        #region private method

        /// <summary>
        /// 概要データ変換メソッド
        /// </summary>
        /// <param name="originalPath"></param>
        /// <param name="beforeData"></param>
        private void ConvertOverView(string originalPath, AHPDFXMLLorrimexKendoReader beforeData)
        {
            //調書に記載されている情報
            var titleInf = beforeData.TitleDocument;

            // The path is tagged onto every filled element so that each value can be traced back
            // to its source document together with the page number held in Item1 of the matching
            // title tuple.
            var sourcePath = originalPath;

            // The page total is the sum of the page collections in XMLAssortmentPageData, computed
            // by GetTotalPageCount; it becomes 0 when that data is absent.
            var totalPageCount = this.GetTotalPageCount(beforeData);

            //セクションに記載されているか確認
            var isIncludeSekoukasyobetu = this.GetIsSekoukasyobetu(beforeData);

            //工事の単独か判定
            var isGappei = this.GetIsGappei(beforeData);

            //元号    
            var eraName = new PDFStringElement { Value = this.converterConf.EraNameWords.FirstOrDefault(x => titleInf.ConstructionPeriod.Item2.Contains(x)), PDFSourcePath = originalPath, Page = titleInf.ConstructionPeriod.Item1 };

            //調書NO
            var designDocumentNumberStr = new PDFNullableIntElement { Value = Core.Utility.TakeOutInt(titleInf.DesignDocumentNumber.Item2, 2), PDFSourcePath = originalPath, Page = titleInf.DesignDocumentNumber.Item1 };

            //入力補助
            var inputSupport = new PDFStringElement();

            //事務所名
            var officeName = new PDFStringElement() { PDFSourcePath = originalPath, Value = titleInf.OfficeName.Item2, Page = titleInf.OfficeName.Item1 };

            //発注部(発注者以外の入力)
            var orderDepartment = new PDFStringElement();

            //秘密情報開示
            var secretInformation = new PDFStringElement();

            //施工地域
            var constructionAddress = new PDFStringElement();

            //工事名
            var constructionName = new PDFStringElement() { PDFSourcePath = originalPath, Value = titleInf.ConstructionName.Item2, Page = titleInf.ConstructionName.Item1 };

            //工事場所
            var constructionAddress2 = new PDFStringElement() { PDFSourcePath = originalPath, Value = titleInf.ConstructionSite.Item2, Page = titleInf.ConstructionSite.Item1 };
            
            //工事地理
            var constructionAddressArea = new PDFStringElement() { PDFSourcePath = originalPath, Value = titleInf.AreaName.Item2, Page = titleInf.AreaName.Item1 };

            //選定理由
            var reason = new PDFStringElement { Value = titleInf.DesignOutline.Item2, PDFSourcePath = originalPath, Page = titleInf.DesignOutline.Item1 };

            //変更理由
            var editReason = new PDFStringElement() { Value = titleInf.Reason.Item2, PDFSourcePath = originalPath, Page = titleInf.Reason.Item1 };

            //当初工期開始年月日
            PDFNullableIntElement initStartYear = new PDFNullableIntElement();
            // Along with the year above, the initial start month and day stay empty in the
            // overview. The start date parsed from the construction period is written only into
            // the expense record built by ConvertExpense.
            PDFNullableIntElement initStartMonth = new PDFNullableIntElement();
            PDFNullableIntElement initStartDay = new PDFNullableIntElement();

            //施工地域内ラジオボタン
            bool isConstructionAddressInLorrimex = false;

            //その他工事区分：建築工事
            bool isOtherConstructionClassificationArchitecture = false;
            // The other-work-type flags are always false and their text elements carry no value,
            // path or page; the entity receives them only to fill its constructor slots.
            var otherConstructionClassificationArchitecture = new PDFStringElement();

            //その他工事区分：土木工事
            bool isOtherConstructionClassificationCivilEngineering = false;
            var otherConstructionClassificationCivilEngineering = new PDFStringElement();

            //その他工事区分：設備工事
            bool isOtherConstructionClassificationEquipment = false;
            var otherConstructionClassificationEquipment = new PDFStringElement();

            //その他工事区分：植栽等工事
            bool isOtherConstructionClassificationVegetation = false;

            //工事条件（工事カテゴリ：建設工事のみ）
            bool isBuriedCulturalProperty = false;
            // The construction-condition elements are likewise left unfilled, and
            // isBuriedCulturalProperty above stays false.
            var buriedCulturalProperty = new PDFStringElement();
            var jointenterpeise = new PDFStringElement();
            var other = new PDFStringElement();


            // The arguments are positional, so their order must match the OverViewEntity
            // constructor. The fifth argument is a fresh empty element, and
            // isIncludeSekoukasyobetu and isGappei are both always false because their getters
            // return constants.
            this.OverViewData = new OverViewEntity
            (
                sourcePath,
                totalPageCount,
                isIncludeSekoukasyobetu,
                isGappei,
                new PDFStringElement(),
                eraName,
                designDocumentNumberStr,
                inputSupport,
                officeName,
                orderDepartment,
                secretInformation,
                constructionAddress,
                constructionName,
                constructionAddress2,
                constructionAddressArea,
                reason,
                editReason,
                initStartYear,
                initStartMonth,
                initStartDay,
                isConstructionAddressInLorrimex,
                isOtherConstructionClassificationArchitecture,
                otherConstructionClassificationArchitecture,
                isOtherConstructionClassificationCivilEngineering,
                otherConstructionClassificationCivilEngineering,
                isOtherConstructionClassificationEquipment,
                otherConstructionClassificationEquipment,
                isOtherConstructionClassificationVegetation,
                isBuriedCulturalProperty,
                buriedCulturalProperty,
                jointenterpeise,
                other
            );

            //変換成功数をプラス
            this.SuccessConvertPoint++;
        }

        /// <summary>
        /// 経費データ変換メソッド
        /// </summary>
        /// <param name="originalPath"></param>
        /// <param name="beforeData"></param>
        private void ConvertExpense(string originalPath, AHPDFXMLLorrimexKendoReader beforeData)
        {
            //調書に記載されている情報
            var titleInformation = beforeData.TitleDocument;

            // The list is assigned to Expenses at the end even when nothing is added, so Expenses
            // is never null after construction.
            var expenseList = new List<ExpenseValueEntity>();

            //セクションに記載されているか確認
            var isFindSekoukasyobetu = this.GetIsSekoukasyobetu(beforeData);

            // GetIsSekoukasyobetu always returns false, so this branch always runs and exactly one
            // standalone expense record is produced.
            if (!isFindSekoukasyobetu)
            {
                // Every record built here uses this fixed category, and titleName stays empty.
                var category = "単独工事";

                //予算書の金種
                var titleName = string.Empty;


                //週休補正割合
                PDFBoolElement weeklyOffCorrectRate = new PDFBoolElement();
                //週休補正割合パーセント
                var weeklyOffCorrectPercent = new PDFNullableDoubleElement();

                // Matches rows whose name (Item2) equals the weekly-rest correction label exactly.
                // Item3 holds the value and Item1 holds the page.
                var overHeadValues = titleInformation.ExpenseInformations.Where(x => x.Item2.Equals("週休割増補正区分"));
                // Correction is on only when exactly one such row exists and its value is
                // non-empty and not "補正しない". Zero matches, two or more matches, an empty value or
                // "補正しない" all go to the else branch. Count() re-enumerates the Where query on each
                // call.
                if (overHeadValues.Count() == 1
                    && !string.IsNullOrEmpty(overHeadValues.First().Item2)
                    && !string.IsNullOrEmpty(overHeadValues.First().Item3)
                    && !overHeadValues.First().Item3.Equals("補正しない"))
                {
                    // With correction on, the flag becomes true and the percentage is set to 100,
                    // both tagged with the page of that single row.
                    weeklyOffCorrectRate.Value = true;
                    weeklyOffCorrectRate.PDFSourcePath = originalPath;
                    weeklyOffCorrectRate.Page = overHeadValues.First().Item1;

                    weeklyOffCorrectPercent.Value = 100;
                    weeklyOffCorrectPercent.PDFSourcePath = originalPath;
                    weeklyOffCorrectPercent.Page = overHeadValues.First().Item1;
                }
                else
                {
                    // With correction off, the flag is false and the percentage is 0.
                    weeklyOffCorrectRate.Value = false;
                    weeklyOffCorrectRate.PDFSourcePath = originalPath;

                    weeklyOffCorrectPercent.Value = 0;
                    weeklyOffCorrectPercent.PDFSourcePath = originalPath;

                    // With no matching row, no page is set. With several matching rows, the page
                    // of the first row is kept while the value still stays false/0.
                    if (overHeadValues.Count() > 1)
                    {
                        weeklyOffCorrectRate.Page = overHeadValues.First().Item1;
                        weeklyOffCorrectPercent.Page = overHeadValues.First().Item1;
                    }
                }

                // The period days, area and estimate date fields are created empty and are never
                // filled in this method.
                var constructionPeriodDays = new PDFNullableIntElement();

                var constructionArea = new PDFStringElement();

                var estimateYear = new PDFNullableIntElement();

                var estimateMonth = new PDFNullableIntElement();

                var estimateDay = new PDFNullableIntElement();

                //施工内容
                var constructionContent = new PDFStringElement();

                //年
                var constructionStartYear = new PDFNullableIntElement();

                //工期開始月
                var constructionStartMonth = new PDFNullableIntElement();

                //工期開始日
                var constructionStartDay = new PDFNullableIntElement();

                // The start date is parsed only when the period text contains "契約日から". Any other
                // wording leaves the year, month and day elements empty, with no path or page.
                if (!string.IsNullOrEmpty(titleInformation.ConstructionPeriod.Item2) && titleInformation.ConstructionPeriod.Item2.Contains("契約日から"))
                {
                    //元号の検索
                    var wareki = this.converterConf.EraNameWords.FirstOrDefault(x => titleInformation.ConstructionPeriod.Item2.Contains(x));

                    // wareki is the first entry of EraNameWords found anywhere in the period text.
                    // Without a match, nothing is parsed. The slice below starts at the last
                    // occurrence of that word, so any earlier text in the period is ignored.
                    if (!string.IsNullOrEmpty(wareki))
                    {
                        //期間に年月日を含む場合のみ

                        //年を切り取る
                        var yearText = titleInformation.ConstructionPeriod.Item2.Substring(titleInformation.ConstructionPeriod.Item2.LastIndexOf(wareki));

                        //年の切り取る
                        var y = Core.Utility.TakeOutSpecificWordCharactersAgoWord(yearText, "年", 4).Trim();
                        // When the year text contains 元 (the first-year form), the year becomes 1;
                        // otherwise TakeOutInt reads the digits. The year therefore stays
                        // era-relative and is not converted to a Western year.
                        if (y.Contains("元"))
                        {
                            //1年表記の際はリプレイス
                            constructionStartYear.Value = 1;
                        }
                        else
                        {
                            //変更日年を切り取る
                            constructionStartYear.Value = Core.Utility.TakeOutInt(y);
                        }

                        //紐づけと紐づいたソースパス
                        constructionStartYear.PDFSourcePath = originalPath;
                        // The year is tagged with the period's page even when TakeOutInt yields no
                        // number.
                        constructionStartYear.Page = titleInformation.ConstructionPeriod.Item1;

                        //月を切り取る
                        var M = Core.Utility.TakeOutSpecificWordCharactersAgoWord(yearText, "月", 4).Trim();
                        //初期工期変更月切り取る
                        constructionStartMonth.Value = Core.Utility.TakeOutInt(M);
                        //紐づけと紐づいたソースパス
                        constructionStartMonth.PDFSourcePath = originalPath;
                        // The month is cut from the same era-based slice, bounded by 月, and tagged
                        // with the same page.
                        constructionStartMonth.Page = titleInformation.ConstructionPeriod.Item1;

                        //日を切り取る
                        var D = Core.Utility.TakeOutSpecificWordCharactersAgoWord(yearText, "日", 4).Trim();
                        //初期工期変更日切り取る
                        constructionStartDay.Value = Core.Utility.TakeOutInt(D);
                        //紐づけと紐づいたソースパス
                        constructionStartDay.PDFSourcePath = originalPath;
                        // The day follows the same pattern, bounded by 日. All three parts share
                        // one page because they come from the single period string.
                        constructionStartDay.Page = titleInformation.ConstructionPeriod.Item1;
                    }
                }

                //発注者名
                var ordererName = new PDFStringElement() { Value = titleInformation.OrdererName.Item2, PDFSourcePath = originalPath, Page = titleInformation.OrdererName.Item1 };

                //事務所名
                var officeName = new PDFStringElement() { Value = titleInformation.OfficeName.Item2, PDFSourcePath = originalPath, Page = titleInformation.OfficeName.Item1 };

                //課業日数
                IEnumerable<string> taskTypes = new List<string>();

                //課業日数開始年
                var taskTypeStartYear = new PDFNullableIntElement();

                //課業日数開始月
                var taskTypeStartMonth = new PDFNullableIntElement();

                //課業日数開始日
                var taskTypeStartDay = new PDFNullableIntElement();



                //単価
                var unitCostDay = new PDFDateTimeElement();
                // The unit-price date comes from the first row whose name contains the
                // civil-engineering materials price table label. When no such row exists,
                // unitCostDay stays empty.
                if (titleInformation.ExpenseInformations.Any(x => x.Item2.Contains("土木工事資材等単価表")))
                {
                    //土木工事資材等単価表適用年月日を日時型のparse
                    var civilEngineeringPriceDate = titleInformation.ExpenseInformations.First(x => x.Item2.Contains("土木工事資材等単価表"));

                    // An empty value leaves unitCostDay empty without setting a path or page.
                    if (!string.IsNullOrEmpty(civilEngineeringPriceDate.Item3))
                    {
                        // The word 基準 is removed so that text such as the era date followed by 基準
                        // can match the exact format below. Only this local tuple is changed
                        // before the parse.
                        civilEngineeringPriceDate.Item3 = civilEngineeringPriceDate.Item3.Replace("基準", "");
                        // The parse uses the ja-JP culture with an era-year pattern and allows
                        // white space. Any other layout fails the exact match.
                        if (DateTime.TryParseExact(civilEngineeringPriceDate.Item3, "ggyy年M月d日", DefaultCulture, DateTimeStyles.AllowWhiteSpaces, out DateTime cedate))
                        {
                            // On success the parsed date is stored with the row's page.
                            unitCostDay.Value = cedate;
                            unitCostDay.PDFSourcePath = originalPath;
                            unitCostDay.Page = civilEngineeringPriceDate.Item1;
                        }
                        else
                        {
                            // On failure the value is explicitly null, but path and page are still
                            // set, so the element shows where the unreadable date was found.
                            unitCostDay.Value = null;
                            unitCostDay.PDFSourcePath = originalPath;
                            unitCostDay.Page = civilEngineeringPriceDate.Item1;
                        }
                    }
                }

                //金種
                var priceType = new PDFStringElement();

                //構成品
                var composedProduct = new PDFStringElement();
                // The main work type is taken from the first row whose name contains 主たる工種. Its
                // value is stored as the composed-product element.
                if (titleInformation.ExpenseInformations.Any(x => x.Item2.Contains("主たる工種")))
                {
                    var mainConstructionClass = titleInformation.ExpenseInformations.First(x => x.Item2.Contains("主たる工種"));
                    composedProduct.Value = mainConstructionClass.Item3;
                    composedProduct.PDFSourcePath = originalPath;
                    composedProduct.Page = mainConstructionClass.Item1;
                }

                //積算条件
                var calculateConditionValues = new List<ExpenseKindConditionValueEntity>();

                // Every expense-information row becomes an estimate condition except those skipped
                // below. The rows already used for the weekly-rest, unit-price and main-work-type
                // fields are therefore also listed here as conditions.
                if (titleInformation.ExpenseInformations != null && titleInformation.ExpenseInformations.Any())
                {
                    foreach (var cond in titleInformation.ExpenseInformations)
                    {
                        var name = cond.Item2;
                        var value = cond.Item3;

                        // Rows about the applicable year edition or the indirect-cost rate
                        // correction are left out of the condition list entirely.
                        if (name.Contains("適用年版") || name.Contains("間接工事費率補正")) continue;

                        // This check runs after the skip above, so the indirect-cost rate
                        // correction row never reaches it. Only the other rate-correction rows are
                        // normalised.
                        if (name.Contains("率補正"))
                        {
                            // The full-width percent sign is removed, and "0.00" is reduced to
                            // "0". For example, "1.50％" becomes "1.50" and "0.00％" becomes "0",
                            // while other values keep their decimals.
                            value = value.Replace("％", "");
                            value = value.Equals("0.00") ? "0" : value;
                        }

                        // Each condition keeps its source page and carries its value as a
                        // single-element array.
                        calculateConditionValues.Add(new ExpenseKindConditionValueEntity(originalPath, cond.Item1, name, new string[] { value }));
                    }
                }

                //直接工事費変動係数
                if (!string.IsNullOrEmpty(titleInformation.DirectConstructionCostVariationCoefficient.Item2))
                {
                    // The two coefficients are appended after all row-based conditions, each only
                    // when its text is non-empty, and they are given fixed condition names.
                    calculateConditionValues.Add(new ExpenseKindConditionValueEntity(originalPath, titleInformation.DirectConstructionCostVariationCoefficient.Item1, "直接工事費変動係数", new string[] { titleInformation.DirectConstructionCostVariationCoefficient.Item2 }));
                }

                if (!string.IsNullOrEmpty(titleInformation.SiteManagementCostCorrectionCoefficient.Item2))
                {
                    // The site-management coefficient uses its own fixed label and the page taken
                    // from Item1 of its tuple.
                    calculateConditionValues.Add(new ExpenseKindConditionValueEntity(originalPath, titleInformation.SiteManagementCostCorrectionCoefficient.Item1, "現場管理費費補正係数β", new string[] { titleInformation.SiteManagementCostCorrectionCoefficient.Item2 }));
                }


                // The arguments are positional and must follow the ExpenseValueEntity constructor
                // order. taskTypes is an empty list, and the task-day start fields, priceType and
                // the other placeholders stay empty.
                expenseList.Add(new ExpenseValueEntity(
                    false,
                    category,
                    titleName,
                    weeklyOffCorrectRate,
                    weeklyOffCorrectPercent,
                    constructionPeriodDays,
                    constructionArea,
                    estimateYear,
                    estimateMonth,
                    estimateDay,
                    constructionContent,
                    constructionStartYear,
                    constructionStartMonth,
                    constructionStartDay,
                    ordererName,
                    officeName,
                    taskTypes,
                    taskTypeStartYear,
                    taskTypeStartMonth,
                    taskTypeStartDay,
                    unitCostDay,
                    priceType,
                    composedProduct,
                    calculateConditionValues
                    ));


                //変換成功数をプラス
                this.SuccessConvertPoint++;
            }


            // Expenses ends up holding one record, because the standalone branch above always
            // runs.
            this.Expenses = expenseList;
        }

        /// <summary>
        /// 総ページ数取得メソッド
        /// </summary>
        /// <param name="beforeData"></param>
        private int GetTotalPageCount(AHPDFXMLLorrimexKendoReader beforeData)
        {
            //入札概要ページ
            var bidSummaryPageCount =
                beforeData.XMLAssortmentPageData == null
                ? 0
                : beforeData.XMLAssortmentPageData.BidPages.Count();

            //表題（ページ）
            var titlePageCount =
                beforeData.XMLAssortmentPageData == null
                ? 0
                : beforeData.XMLAssortmentPageData.TitlePages.Count();


            //作成システム入力情報
            var systemInputPageCount =
                beforeData.XMLAssortmentPageData == null
                ? 0
                : beforeData.XMLAssortmentPageData.TreePages.Count();

            //金抜調書（ページ）
            var extractionReportPageCount =
                beforeData.XMLAssortmentPageData == null
                ? 0
                : beforeData.XMLAssortmentPageData.PriceTablePages.Count();

            //各単価ページ
            var unitPricePageCount =
                beforeData.XMLAssortmentPageData == null
                ? 0
                : beforeData.XMLAssortmentPageData.IndividualUnitPriceGridPages.Count();


            //内訳集計値調書（ページ)
            var totalSummaryReportPageCount =
                beforeData.XMLAssortmentPageData == null
                ? 0
                : beforeData.XMLAssortmentPageData.TotalAmountSummaryTablePages.Count();


            //加工詳細＋支給品詳細＋工事用材料（ページ）
            var constructionMaterialPageCount =
                beforeData.XMLAssortmentPageData == null
                ? 0
                : beforeData.XMLAssortmentPageData.TotalAmountConstructionPackageMaterialPages.Count();



            // The seven counts are added with equal weight. For example, 1 bid, 2 title, 0 tree, 5
            // price-table and no other pages give 8. Each count falls back to 0 when
            // XMLAssortmentPageData is null.
            return
                bidSummaryPageCount +
                titlePageCount +
                systemInputPageCount +
                extractionReportPageCount +
                unitPricePageCount +
                totalSummaryReportPageCount +
                constructionMaterialPageCount;
        }


        /// <summary>
        /// 内訳書がセクションに記載されているかを取得
        /// </summary>
        /// <param name="beforeData"></param>
        /// <returns></returns>
        private bool GetIsSekoukasyobetu(AHPDFXMLLorrimexKendoReader beforeData)
        {
            //神奈川のセクション設定判定は現状行えない
            var findSekou = false;

            // The result is always false, so the overview reports that the breakdown is not split
            // by section and ConvertExpense always takes its standalone branch.
            return findSekou;
        }


        /// <summary>
        /// 単独かどうかを判断するメソッド
        /// </summary>
        /// <param name="beforeData"></param>
        /// <returns></returns>
        private bool GetIsGappei(AHPDFXMLLorrimexKendoReader beforeData)
        {
            // The result is always false regardless of beforeData, so the overview's combined-work
            // flag is never set.
            return false;
        }
        #endregion
    }
}
