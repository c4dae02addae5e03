/*
 * Sorts the page elements of a converted design document into seven categories. Each page is
 * tested, in a fixed order, for sign text inside horizontal bands or in table headings that the
 * reader configuration defines. Pages of an unexpected size are skipped, and pages carrying the
 * condition-list sign are left unsorted without counting as errors. The category lists are
 * instance fields, created only when their first page arrives, so an empty category is returned as
 * null. The whole result is cleared when no configured necessary word appears on any page, or when
 * the first ten pages all fail to sort.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using XMLParserLibrary.Core;
using XMLParserLibrary.Parsers.Common;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Suidokyoku.Entities;
using Privizo.Common.Format;

namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Suidokyoku.Reader
{
    /// <summary>
    /// 横浜市水道局 設計書群の仕分け
    /// </summary>
    internal class XMLMimenixDobokuItakuSuidoDesignDocumentsFormSpliter
    {
        /// <summary>
        /// 概要書書類ページ
        /// </summary>
        List<XElement> overViewPages;
        /// <summary>
        /// 設計金額内訳書類ページ
        /// </summary>
        List<XElement> designMoneyPages;
        /// <summary>
        /// 本体費のグリッド書類ページ
        /// </summary>
        List<XElement> honItakuhiGridPages;
        /// <summary>
        /// 見積（明細）書類ページ
        /// </summary>
        List<XElement> priceTablePages;
        /// <summary>
        /// 単価グリッド類書ページ
        /// </summary>
        List<XElement> individualUnitPriceGridPages;
        /// <summary>
        /// 歩掛かり書ページ
        /// </summary>
        List<XElement> expensesStatementPages;
        /// <summary>
        /// 条件設定書書類ページ
        /// </summary>
        List<XElement> administrativeExpensesClassificationPages;

        /// <summary>
        /// 管理項目の仕分け
        /// </summary>
        /// <param name="xElement"></param>
        /// <param name="xElementStyle"></param>
        /// <returns></returns>
        internal MimenixDobokuItakuSuidoXMLDesignDocumentsFormEntity FormSplit(XElement xElement, XElement xElementStyle, MimenixDobokuItakuSuidoReaderConf conf)
        {
            // Every page element in the namespace is visited in document order.
            var xElementRoots = xElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("page"));

            // sumPage counts every visited page, errorPage counts only pages of the expected size
            // that matched nothing, and isValid records whether any page held a necessary word.
            int sumPage = 0;
            int errorPage = 0;
            bool isValid = false;

            foreach (var page in xElementRoots)
            {
                sumPage++;

                // Pages of an unexpected shape are ignored for sorting, errors and the validity
                // check, but they still count in sumPage.
                if (!PageStyleDiscriminateUtility.IsMatchAspectRatio(page, conf.ExpectedHeight, conf.ExpectedWidth)) { continue; }

                // Once a necessary word has been seen, later pages skip this test; both the page
                // text and the word go through the same normalising call, so they compare in one
                // form.
                if (!isValid && conf.NecessaryWords.Any(x => PrivizoFormating.ReplacePrivizoFormatStringEx(page.Value).Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(x))))
                {
                    isValid = true;
                }

                //ツリー書類判定
                if (conf.HoniItakuhiSignRuns.Any( x => PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXML(page: page, t: conf.ItakuhiSignLine_t, b: conf.ItakuhiSignLine_b)).Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(x)))){
                    //本体仕分け済み

                    honItakuhiGridPages ??= new();
                    // The main-cost tree test comes first, so a page whose sign band matches lands
                    // here even if it also has price-table columns.
                    honItakuhiGridPages.Add(page);
                    
                }
                else if (AHPDFXMLReaderGridCore.IsExistTableColumns(page, conf.PriceTablePagesSignRuns.Select(x => PrivizoFormating.ReplacePrivizoFormatStringEx(x)).ToArray())){
                    // 平米単価表明細書センテンスがあるページを指定する

                    priceTablePages ??= new();
                    // A page reaches this test only when the tree band did not match, and it is
                    // sorted by the presence of all the configured column headings.
                    priceTablePages.Add(page);
                }
                else if (PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXML(page: page, t: conf.IndividualUnitPriceGridPageSignLine_t, b: conf.IndividualUnitPriceGridPageSignLine_b)).Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(conf.IndividualUnitPriceGridPageSignRun)))
                {
                    // Unit-price grid pages are recognised by a single sign text inside their own
                    // band.
                    individualUnitPriceGridPages ??= new();
                    individualUnitPriceGridPages.Add(page);
                }
                else if (!PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXML(page: page, t: conf.ConditionListPageSignLine_t, b: conf.ConditionListPageSignLine_b)).Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(conf.ConditionListPageSignRun)))
                {
                    //条件表意外の判定
                    if (PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXML(page: page, t: conf.OverViewPagesSignLine_t, b: conf.OverViewPagesSignLine_b)).Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(conf.OverViewPagesSignRun)))
                    {

                        // Condition-list pages never reach this point: when their band holds the
                        // sign, the whole branch is skipped, so they are neither sorted nor
                        // counted as errors.
                        overViewPages ??= new();
                        overViewPages.Add(page);

                    }else if(PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXML(page: page, t: conf.DesignMoneyPagesSignLine_t, b: conf.DesignMoneyPagesSignLine_b)).Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(conf.DesignMoneyPagesSignRun)))
                    {

                        designMoneyPages ??= new();
                        designMoneyPages.Add(page);

                    }else if (AHPDFXMLReaderGridCore.IsExistTableTitle(page, PrivizoFormating.ReplacePrivizoFormatStringEx(conf.ExpensesStatementPagesSignRun))){

                        // Expense-statement and classification pages are recognised by a table
                        // title rather than a band, and they are tested last.
                        expensesStatementPages ??= new();
                        expensesStatementPages.Add(page);

                    }else if (AHPDFXMLReaderGridCore.IsExistTableTitle(page, PrivizoFormating.ReplacePrivizoFormatStringEx(conf.AdministrativeExpensesClassificationPagesSignRun)))
                    {
                        administrativeExpensesClassificationPages ??= new();
                        administrativeExpensesClassificationPages.Add(page);
                    }
                    else
                    {

                        // Reached only by pages of the expected size that matched no category.
                        errorPage++;



                        //上記で当てはまるものが無い場合 仕分けしてないページなのでエラー
                        //全てのページが当てはまらなかった場合、ストリームを終了する
                        if (sumPage == 10 && errorPage == 10)
                        {
                            // The test runs only when exactly the tenth page is reached, and it
                            // holds only if each of the first ten pages had the expected size and
                            // matched nothing. For example, nine failures plus one overview page
                            // keep the sort going, and failures after page ten never stop it.
                            overViewPages = null;
                            designMoneyPages = null;
                            honItakuhiGridPages = null;
                            priceTablePages = null;
                            individualUnitPriceGridPages = null;
                            expensesStatementPages = null;
                            administrativeExpensesClassificationPages = null;
                            // Breaking here leaves the remaining pages unread, and the null lists
                            // go into the returned entity.
                            break;
                        }
                    }
                }
            }

            // If no necessary word appeared on any page, every category is cleared, whatever was
            // sorted.
            if(!isValid){
                overViewPages = null;
                designMoneyPages = null;
                honItakuhiGridPages = null;
                priceTablePages = null;
                individualUnitPriceGridPages = null;
                expensesStatementPages = null;
                administrativeExpensesClassificationPages = null;
            }

            // Categories that received no page are passed as null.
            return new MimenixDobokuItakuSuidoXMLDesignDocumentsFormEntity(overViewPages, designMoneyPages, honItakuhiGridPages, priceTablePages, individualUnitPriceGridPages, expensesStatementPages, administrativeExpensesClassificationPages);
        }

       
        
    }
}
