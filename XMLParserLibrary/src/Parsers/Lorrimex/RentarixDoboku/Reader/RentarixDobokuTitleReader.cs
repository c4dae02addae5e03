/*
 * Splits two converted cover pages by page number and fills two entities from them. The page with
 * the lowest page number is cut into fixed rectangles taken from RentarixDobokuReaderConf, each
 * band's top being the previous band's bottom, and becomes TitleDocument. Every other page is
 * handled row by row. Runs in the label column are grouped into lines, and each line's joined text
 * is matched against the conf label words. The matched line's t and b then fix the rectangles from
 * which label text and value are read, and the strings become DesignMoneyDocument. All work
 * happens in the constructor, so both properties are final once it returns.
 */
using Privizo.Common.Format;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using XMLParserLibrary.Core;
using XMLParserLibrary.Parsers.Lorrimex.RentarixDoboku.Entities;

namespace XMLParserLibrary.Parsers.Lorrimex.RentarixDoboku.Reader
{
    internal class RentarixDobokuTitleReader
    {
        #region Property

        /// <summary>
        /// マトリクス
        /// 申請書のFormatにより余程の事がない限り大丈夫かと
        /// </summary>
        internal RentarixDobokuTitleDocumentEntity TitleDocument { get; private set; }

        /// <summary>
        /// Set only by the branch for pages above the minimum page number. It stays null when
        /// validation fails or when both elements report the same page.
        /// </summary>
        internal RentarixDobokuDesignMoneyDocumentEntity DesignMoneyDocument { get; private set; }

        #endregion

        #region Public

        /// <summary>
        /// コンストラクタ(表紙要素)
        /// </summary>
        /// <param name="titleDocumentXElements">表紙要素</param>
        /// <param name="conf">コンフィグ</param>
        internal RentarixDobokuTitleReader(IEnumerable<XElement> titleDocumentXElements, RentarixDobokuReaderConf conf)
        {
            #region Validation

            // Null or empty input, a count other than two, or a null conf ends construction
            // without an exception and leaves both properties null, so callers must check them.
            // The Any test adds nothing beyond the count test, since an empty sequence also has a
            // count other than two.
            if (titleDocumentXElements is null ||
                !titleDocumentXElements.Any() ||
                titleDocumentXElements.Count() != 2 ||
                conf is null)
            {

                return;
            }

            #endregion

            //ページ毎のエンティティ
            var rentarixDobokuTitleDocumentEntities = new List<RentarixDobokuTitleDocumentEntity>();

            // The smallest page number, not sequence order, picks the title page. With pages 3 and
            // 4 in either order, page 3 fills TitleDocument and page 4 fills DesignMoneyDocument.
            // If both report 3, both take the first branch, the later one overwrites
            // TitleDocument, and DesignMoneyDocument stays null.
            var min = titleDocumentXElements.Min(x => x.GetXElementPage());

            // Rectangles below are passed as left, top, right, bottom. For example, the business
            // year gets l 150, t 200, b 230, and the design date gets l 150, t 230, b 270. The
            // level-2 column gets l 306 (ExpenditureItemLevel01_r plus one), t 335, r 460, b 370.
            // Where default is passed, that edge is left to GetAbsoluteCoordinatesRun_targetXML.
            foreach (XElement xElementPage in titleDocumentXElements)
            {
                //ページ数
                var page = xElementPage.GetXElementPage();

                //ページ数の少ないドキュメント抽出
                if (page == min)
                {
                    //実質、ページ数が2つの表紙

                    //業務年度を抽出
                    var businessYear = xElementPage
                        .GetAbsoluteCoordinatesRun_targetXML(conf.ExpenditureItemLevel01_l, conf.BusinessYear_t, default, conf.BusinessYear_b)
                        .ReplacePrivizoFormatStringEx();

                    //当初設計日を抽出
                    var designDate = xElementPage
                        .GetAbsoluteCoordinatesRun_targetXML(conf.ExpenditureItemLevel01_l, conf.BusinessYear_b, default, conf.DesignDate_b)
                        .ReplacePrivizoFormatStringEx();

                    //業種分類を抽出
                    var businessType = xElementPage
                        .GetAbsoluteCoordinatesRun_targetXML(conf.ExpenditureItemLevel01_l, conf.DesignDate_b, default, conf.BusinessType_b)
                        .ReplacePrivizoFormatStringEx();

                    //工種レベル１を抽出
                    var expenditureItemLevel01 = xElementPage
                        .GetAbsoluteCoordinatesRun_targetXML(conf.ExpenditureItemLevel01_l, conf.ExpenditureItemLevel01_t, conf.ExpenditureItemLevel01_r, conf.ConstructionPlace_t)
                        .ReplacePrivizoFormatStringEx();

                    //工種レベル２を抽出
                    var expenditureItemLevel02 = xElementPage
                        .GetAbsoluteCoordinatesRun_targetXML(conf.ExpenditureItemLevel01_r + 1, conf.ExpenditureItemLevel01_t, conf.ExpenditureItemLevel02_r, conf.ConstructionPlace_t)
                        .ReplacePrivizoFormatStringEx();

                    //工種レベル３を抽出
                    var expenditureItemLevel03 = xElementPage
                        .GetAbsoluteCoordinatesRun_targetXML(conf.ExpenditureItemLevel02_r + 1, conf.ExpenditureItemLevel01_t, conf.ExpenditureItemLevel03_r, conf.ConstructionPlace_t)
                        .ReplacePrivizoFormatStringEx();

                    //工種レベル４を抽出
                    var expenditureItemLevel04 = xElementPage
                        .GetAbsoluteCoordinatesRun_targetXML(conf.ExpenditureItemLevel03_r + 1, conf.ExpenditureItemLevel01_t, default, conf.ConstructionPlace_t)
                        .ReplacePrivizoFormatStringEx();

                    //工事場所を抽出
                    var constructionPlace = xElementPage
                        .GetAbsoluteCoordinatesRun_targetXML(conf.ExpenditureItemLevel01_l, conf.ConstructionPlace_t, default, conf.ConstructionPlace_b)
                        .ReplacePrivizoFormatStringEx();

                    //工事場所詳細を抽出
                    var constructionPlaceDetail = xElementPage
                        .GetAbsoluteCoordinatesRun_targetXML(conf.ExpenditureItemLevel01_l, conf.ConstructionPlace_b, default, conf.ConstructionPlaceDetail_b)
                        .ReplacePrivizoFormatStringEx();

                    //表紙工事名を抽出
                    var titlePageConstructionName = xElementPage
                        .GetAbsoluteCoordinatesRun_targetXML(conf.ExpenditureItemLevel01_l, conf.ConstructionPlaceDetail_b, default, conf.TitlePageConstructionName_b)
                        .ReplacePrivizoFormatStringEx();

                    //実施期間を抽出
                    var performancePeriod = xElementPage
                        .GetAbsoluteCoordinatesRun_targetXML(conf.ExpenditureItemLevel01_l, conf.TitlePageConstructionName_b, default, conf.PerformancePeriod_b)
                        .ReplacePrivizoFormatStringEx();

                    //発注元を抽出
                    var hatyumoto = xElementPage
                        .GetAbsoluteCoordinatesRun_targetXML(default, conf.PerformancePeriod_b, default, conf.Hatyumoto_b)
                        .ReplacePrivizoFormatString();

                    // Hatyumoto is the one field read with default as its left edge instead of
                    // 150. It also goes through ReplacePrivizoFormatString rather than the Ex
                    // variant. All twelve strings reach the entity together with this page's
                    // number.
                    TitleDocument = new RentarixDobokuTitleDocumentEntity(
                        page,
                        businessYear,
                        designDate,
                        businessType,
                        expenditureItemLevel01,
                        expenditureItemLevel02,
                        expenditureItemLevel03,
                        expenditureItemLevel04,
                        constructionPlace,
                        constructionPlaceDetail,
                        titlePageConstructionName,
                        performancePeriod,
                        hatyumoto);
                }
                else
                {
                    //ページ数の多いドキュメント抽出
                    //内訳表・代当初・代増減・代変更・代積算の
                    //ページ
                    var elementTitleHeights = xElementPage.GetAbsoluteCoordinates(
                        AHPDFXMLReaderCore.AHPDFXMLNamespace("run"),
                        conf.DesignMoneyTitleColumn_l,
                        default,
                        conf.DesignMoneyTitleColumn_r,
                        default)
                        .Where(x => !string.IsNullOrEmpty(x.Value));

                    // elementTitleHeights is a deferred query over the runs with text between x 35
                    // and 110. TGrouping and LineSort each enumerate it again against the same
                    // page.
                    var xElementsGrouping = new List<IEnumerable<XElement>>();
                    // The line height used for grouping comes from the first run with text
                    // anywhere on the page, not from the label column.
                    var newlineStandardVerticalSize = xElementPage
                        .DescendantsAndSelf(AHPDFXMLReaderCore.AHPDFXMLNamespace("run"))
                        .FirstOrDefault(x => !string.IsNullOrEmpty(x.Value))
                        .GetNewLineStandardVerticalSize();

                    //指定領域内のＴ・Ｂ指定で
                    //XElementの行ごとにグループ化
                    AHPDFXMLReaderCore.TGrouping(ref xElementsGrouping, elementTitleHeights, newlineStandardVerticalSize);

                    //行ごとのソート
                    //行の最初文字でのソート不可
                    var siXELementTitleHeights = elementTitleHeights.LineSort().ToArray();

                    //各行ごとの処理

                    string
                            designMoneyTitleHeight = string.Empty,
                            constructionDescriptionTitleHeight = string.Empty,
                            constructionReasonTitleHeight = string.Empty,
                            sectionNameTitleHeight = string.Empty,
                            constructionCodeTitleHeight = string.Empty,
                            numberOfChangesIdTitleHeight = string.Empty,
                            applicationTypeTitleHeight = string.Empty,
                            initialGovernmentEstimatedAmountTitleHeight = string.Empty,
                            initialContractAmountTitleHeight = string.Empty,
                            sectionName = string.Empty,
                            constructionCode = string.Empty,
                            numberOfChanges = string.Empty,
                            applicationType = string.Empty,
                            prepaidTitleHeight = string.Empty,
                            prepaid = string.Empty;

                    // Groups are visited in the order TGrouping added them to the list. Variables
                    // ending in TitleHeight hold extracted text, not numbers. Any label that no
                    // row matches reaches the entity as string.Empty.
                    for (int i = 0; i < xElementsGrouping.Count(); i++)
                    {
                        var xElementsGroup = xElementsGrouping[i];
                        // All runs of one row are joined with no separator before matching. A
                        // label split over several runs is therefore matched as one word.
                        var value = string.Join(string.Empty, xElementsGroup.Select(x => x.Value)).ReplacePrivizoFormatStringEx();

                        // The matches form an else-if chain, so a row counts only for the first
                        // label it contains in this order. For 設計額, the first run's t and b are
                        // widened by 5 each way and l is 110 with no right edge passed. A row with
                        // t 100 and b 112 gives the rectangle l 110, t 95, b 117.
                        if (value.Contains(conf.DesignMoneyWord))
                        {
                            //設計額への処理
                            var startline = double.Parse(xElementsGroup.First().Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value);
                            // double.Parse uses the current culture. Reading Value throws
                            // NullReferenceException if the first run lacks a t or b attribute.
                            var endline = double.Parse(xElementsGroup.First().Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value);
                            // Only the first run of the row bounds the band. A taller run later in
                            // the same row does not widen it.
                            designMoneyTitleHeight = xElementPage
                                .GetAbsoluteCoordinatesRun_targetXML(l: conf.DesignMoneyTitleColumn_r, t: startline - 5, b: endline + 5)
                                .ReplacePrivizoFormatStringEx();
                        }
                        else if (value.Contains(conf.ConstructionDescriptionWord))
                        {
                            // 工事概要 and 設計説明 need a following row, because the label row's top and
                            // the next row's bottom bound a two-line block. Indexing i+1 throws
                            // ArgumentOutOfRangeException when the label is on the last row.
                            var nextxElementsGroup = xElementsGrouping[i+1];

                            //工事概要への処理
                            var startline = double.Parse(xElementsGroup.First().Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value);
                            // The bottom is the next row's b minus 5, not plus 5. A label row with
                            // t 200 and a next row with b 240 gives t 195 and b 235, so the lower
                            // edge of the second line is trimmed.
                            var endline = double.Parse(nextxElementsGroup.First().Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value);
                            constructionDescriptionTitleHeight = xElementPage
                                .GetAbsoluteCoordinatesRun_targetXML(l: conf.DesignMoneyTitleColumn_r, t: startline - 5, b: endline - 5)
                                .ReplacePrivizoFormatStringEx();
                        }
                        else if (value.Contains(conf.ConstructionReasonWord))
                        {
                            var nextxElementsGroup = xElementsGrouping[i+1];

                            //設計説明への処理
                            var startline = double.Parse(xElementsGroup.First().Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value);
                            var endline = double.Parse(nextxElementsGroup.First().Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value);
                            constructionReasonTitleHeight = xElementPage
                                .GetAbsoluteCoordinatesRun_targetXML(l: conf.DesignMoneyTitleColumn_r, t: startline - 5, b: endline - 5)
                                .ReplacePrivizoFormatStringEx();
                        }
                        else if (value.Contains(conf.SectionNameWord))
                        {
                            //事務所名への処理
                            var startline = double.Parse(xElementsGroup.First().Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value);
                            // Split rows read two rectangles on the same band widened by 5. The
                            // label text is read from x 110 to 430 and the value from 550 with no
                            // right edge. With t 300 and b 312, both rectangles span 295 to 317.
                            var endline = double.Parse(xElementsGroup.First().Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value);
                            // This label text, like Hatyumoto, goes through
                            // ReplacePrivizoFormatString. The matching value below goes through the
                            // Ex variant.
                            sectionNameTitleHeight = xElementPage
                                .GetAbsoluteCoordinatesRun_targetXML(l: conf.DesignMoneyTitleColumn_r, t: startline - 5, r: conf.DesignMoneyTitleSecondColumn_l, b: endline + 5)
                                .ReplacePrivizoFormatString();

                            // sectionName is written only when this label matched. A page without
                            // 事務所名 leaves it empty even if other rows carry a value at x 550.
                            sectionName = xElementPage
                                .GetAbsoluteCoordinatesRun_targetXML(l: conf.DesignMoneyTitleSecondColumn_r, t: startline - 5, b: endline + 5)
                                .ReplacePrivizoFormatStringEx();
                        }
                        else if (value.Contains(conf.ConstructionCodeWord))
                        {
                            //工事番号への処理
                            var startline = double.Parse(xElementsGroup.First().Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value);
                            var endline = double.Parse(xElementsGroup.First().Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value);
                            constructionCodeTitleHeight = xElementPage
                                .GetAbsoluteCoordinatesRun_targetXML(l: conf.DesignMoneyTitleColumn_r, t: startline - 5, r: conf.DesignMoneyTitleSecondColumn_l, b: endline + 5)
                                .ReplacePrivizoFormatStringEx();

                            constructionCode = xElementPage
                                .GetAbsoluteCoordinatesRun_targetXML(l: conf.DesignMoneyTitleSecondColumn_r, t: startline - 5, b: endline + 5)
                                .ReplacePrivizoFormatStringEx();

                        }
                        else if (value.Contains(conf.NumberOfChangesWord))
                        {
                            //変更回数への処理
                            var startline = double.Parse(xElementsGroup.First().Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value);
                            var endline = double.Parse(xElementsGroup.First().Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value);
                            // The calls switch to positional arguments here, but the rectangle has
                            // the same shape. The order is l, t, r, b, with default given as the
                            // value's right edge where the named form left it unset.
                            numberOfChangesIdTitleHeight = xElementPage
                                .GetAbsoluteCoordinatesRun_targetXML(conf.DesignMoneyTitleColumn_r, startline - 5, conf.DesignMoneyTitleSecondColumn_l, endline + 5)
                                .ReplacePrivizoFormatStringEx();

                            numberOfChanges = xElementPage
                                .GetAbsoluteCoordinatesRun_targetXML(conf.DesignMoneyTitleSecondColumn_r, startline - 5, default, endline + 5)
                                .ReplacePrivizoFormatStringEx();
                        }
                        else if (value.Contains(conf.ApplicationTypeWord))
                        {
                            //適用工種への処理
                            var startline = double.Parse(xElementsGroup.First().Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value);
                            var endline = double.Parse(xElementsGroup.First().Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value);
                            applicationTypeTitleHeight = xElementPage
                                .GetAbsoluteCoordinatesRun_targetXML(conf.DesignMoneyTitleColumn_r, startline - 5, conf.DesignMoneyTitleSecondColumn_l, endline + 5)
                                .ReplacePrivizoFormatStringEx();

                            applicationType = xElementPage
                                .GetAbsoluteCoordinatesRun_targetXML(conf.DesignMoneyTitleSecondColumn_r, startline - 5, default, endline + 5)
                                .ReplacePrivizoFormatStringEx();
                        }
                        else if (value.Contains(conf.PrepaidWord))
                        {
                            //前払金支出への処理
                            var startline = double.Parse(xElementsGroup.First().Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value);
                            var endline = double.Parse(xElementsGroup.First().Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value);
                            prepaidTitleHeight = xElementPage
                                .GetAbsoluteCoordinatesRun_targetXML(conf.DesignMoneyTitleColumn_r, startline - 5, conf.DesignMoneyTitleSecondColumn_l, endline + 5)
                                .ReplacePrivizoFormatStringEx();

                            // The prepaid value uses the same 550-rightward rectangle as section
                            // name, job number, change count and main type.
                            prepaid = xElementPage
                                .GetAbsoluteCoordinatesRun_targetXML(conf.DesignMoneyTitleSecondColumn_r, startline - 5, default, endline + 5)
                                .ReplacePrivizoFormatStringEx();
                        }
                        else if (value.Contains(conf.InitialGovernmentEstimatedAmountWord))
                        {
                            //当初官積算額への処理
                            var startline = double.Parse(xElementsGroup.First().Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value);
                            var endline = double.Parse(xElementsGroup.First().Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value);
                            // For both initial amounts only the 110 to 430 band is read. The
                            // entity receives their label-band text and no separate value string.
                            initialGovernmentEstimatedAmountTitleHeight = xElementPage
                                .GetAbsoluteCoordinatesRun_targetXML(conf.DesignMoneyTitleColumn_r, startline - 5, conf.DesignMoneyTitleSecondColumn_l, endline + 5)
                                .ReplacePrivizoFormatStringEx();
                        }
                        else if (value.Contains(conf.InitialContractAmountWord))
                        {
                            //当初請負額への処理
                            var startline = double.Parse(xElementsGroup.First().Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value);
                            var endline = double.Parse(xElementsGroup.First().Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value);
                            initialContractAmountTitleHeight = xElementPage
                                .GetAbsoluteCoordinatesRun_targetXML(conf.DesignMoneyTitleColumn_r, startline - 5, conf.DesignMoneyTitleSecondColumn_l, endline + 5)
                                .ReplacePrivizoFormatStringEx();
                        }
                    }

                    // This is built once per page above the minimum page, so with the two-element
                    // precondition it runs at most once. Argument order differs from declaration
                    // order: prepaidTitleHeight comes before the two initial-amount strings, and
                    // the five value strings follow all the label strings.
                    DesignMoneyDocument = new RentarixDobokuDesignMoneyDocumentEntity(
                        page,
                        designMoneyTitleHeight,
                        constructionDescriptionTitleHeight,
                        constructionReasonTitleHeight,
                        sectionNameTitleHeight,
                        constructionCodeTitleHeight,
                        numberOfChangesIdTitleHeight,
                        applicationTypeTitleHeight,
                        prepaidTitleHeight,
                        initialGovernmentEstimatedAmountTitleHeight,
                        initialContractAmountTitleHeight,
                        sectionName,
                        constructionCode,
                        numberOfChanges,
                        applicationType,
                        prepaid);
                }
            }
        }

        #endregion
    }
}
