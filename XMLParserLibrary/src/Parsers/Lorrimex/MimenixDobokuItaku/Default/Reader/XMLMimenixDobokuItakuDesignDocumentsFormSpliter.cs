/*
 * Walks every page element of a design-document XML once and sorts pages into per-kind lists by
 * testing text signatures from MimenixDobokuItakuReaderConf. Only pages whose aspect ratio
 * matches the configured size are classified, and each page goes to the first kind whose test it
 * passes. The document is accepted only if some page contains a configured necessary word.
 * Otherwise, or when the first ten pages all have the expected shape but match nothing, every list
 * is cleared. The lists are instance fields that are never reset, so each instance serves one
 * FormSplit call.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using XMLParserLibrary.Core;
using XMLParserLibrary.Interfaces;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Default.Entities;
using XMLParserLibrary.Parsers.Common;
using Privizo.Common.Format;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Default;

namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Default.Reader
{
    /// <summary>
    /// Holds classification state across the page loop; a list stays null until its first page is
    /// added, and null is what FormSplit hands back for a kind never found.
    /// </summary>
    internal class XMLMimenixDobokuItakuDesignDocumentsFormSpliter
    {
 
        //List型変数宣言
        //概要
        private List<XElement> overViewPages = null;
        //工事請負
        private List<XElement> designMoneyPages = null;
        //諸経費情報
        private List<XElement> expenseInformationPages = null;
        //委託費内訳
        private List<XElement> itakuhiGridPages = null;
        //工事費内訳
        private List<XElement> chokusetuGridPages = null;
        //諸経費内訳
        private List<XElement> shokeihiGridPages = null;
        //単価表
        private List<XElement> priceTablePages = null;
        //個別単価表
        private List<XElement> individualUnitPriceGridPages = null;
        //諸経費明細
        private List<XElement> expensesStatementPages = null;
        //費用分類
        private List<XElement> administrativeExpensesClassificationPages = null;

        /// <summary>
        /// 雛形となる設計書ドキュメントを選別する
        /// </summary>
        /// <param name="xElement"></param>
        /// <param name="xElementStyle"></param>
        /// <param name="conf"></param>
        internal MimenixDobokuItakuXMLDesignDocumentsFormEntity FormSplit(XElement xElement, XElement xElementStyle, MimenixDobokuItakuReaderConf conf)
        {            
            //ページを取る
            IEnumerable<XElement> allPages = xElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("page"));
            
            //ページ数を数える
            int pageCount = 0;
            // Counts pages that had the expected aspect ratio but matched no kind; pages of
            // another shape and condition list pages never add to it.
            int elseCount = 0;

            // Set by the first page whose normalized text contains any normalized necessary word
            // and never reset; the test runs on every page, even one of an unexpected shape, and
            // is skipped once true.
            bool isDesignSheetPage = false;
            //各ページ単位でループする
            foreach (var page in allPages)
            {
                // Incremented for every page, including those later skipped for their shape, so it
                // is the 1-based position of the current page.
                pageCount++;

                //まとめる文字を扱いやすいようにしておきます
                string formattedPageText = PrivizoFormating.ReplacePrivizoFormatStringEx(page.Value);

                //必要言語を見る
                if (!isDesignSheetPage && conf.NecessaryWords.Any(x => formattedPageText.Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(x))))
                {
                    isDesignSheetPage = true;
                }

                //ページの比率を見る
                if (PageStyleDiscriminateUtility.IsMatchAspectRatio(page, conf.ExpectedHeight, conf.ExpectedWidth))
                {
                    //ページの pageから座標を取る
                    //第１段階
                    string targetPageRunForItakuhiRun = AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXML(page, null, conf.ItakuhiSignLine_t, null, conf.ItakuhiSignLine_b);
                    //探したい座標とSculdFormating.FormatStringと比較すれば探索完了
                    //第２段階
                    if (PrivizoFormating.ReplacePrivizoFormatStringEx(targetPageRunForItakuhiRun).Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(conf.ItakuhiSignRun)))
                    {
                        // Lists are created lazily here and in every branch below, so a kind with
                        // no matching page reaches the result entity as null rather than as an
                        // empty list.
                        if (itakuhiGridPages == null)
                        {
                            itakuhiGridPages = new List<XElement>();
                        }

                        itakuhiGridPages.Add(page);
                        // Skipping the rest of the loop body makes the tests first-match-wins: a
                        // page carrying both this signature and a later one counts only here, so
                        // reordering the blocks changes where such pages land.
                        continue;

                    }

                    //ページの pageから座標を取る
                    //第１段階
                    string targetPageRunForChokusetuRun = AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXML(page, null, conf.ChokusetuSignLine_t, null, conf.ChokusetuSignLine_b);
                    //探したい座標とSculdFormating.FormatStringと比較すれば探索完了
                    //第２段階
                    if (PrivizoFormating.ReplacePrivizoFormatStringEx(targetPageRunForChokusetuRun).Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(conf.ChokusetuSignRun)))
                    {
                        // Same two-step band test as above with the chokusetu positions and
                        // signature, tried only on pages the itakuhi test rejected.
                        if (chokusetuGridPages == null)
                        {
                            chokusetuGridPages = new List<XElement>();
                        }

                        chokusetuGridPages.Add(page);
                        continue;
                    }

                    //ページの pageから座標を取る
                    //第１段階
                    string targetPageRunForShokeihiRun = AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXML(page, null, conf.ShokeihiSignLine_t, null, conf.ShokeihiSignLine_b);
                    //探したい座標とSculdFormating.FormatStringと比較すれば探索完了
                    //第２段階
                    if (PrivizoFormating.ReplacePrivizoFormatStringEx(targetPageRunForShokeihiRun).Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(conf.ShokeihiSignRun)))
                    {
                        // Reached only by pages that failed both earlier band tests.
                        if (shokeihiGridPages == null)
                        {
                            shokeihiGridPages = new List<XElement>();
                        }

                        shokeihiGridPages.Add(page);
                        continue;
                    }

                    //表が複数入るページなので一つ一つ該当するかを探す必要がある
                    if (AHPDFXMLReaderGridCore.IsExistTableColumns(page, conf.PriceTablePagesSignRuns.Select(x=>PrivizoFormating.ReplacePrivizoFormatStringEx(x)).ToArray()))
                    {
                        // The signature column names were normalized before the call, matching how
                        // the band tests normalize both sides of Contains.
                        if (priceTablePages == null)
                        {
                            priceTablePages = new List<XElement>();
                        }

                        priceTablePages.Add(page);
                        continue;

                    }

                    //ページの pageから座標を取る
                    //第１段階
                    string targetPageRunForIndividualUnitPriceGridPage = AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXML(page, null, conf.IndividualUnitPriceGridPageSignLine_t, null, conf.IndividualUnitPriceGridPageSignLine_b);
                    //探したい座標とSculdFormating.FormatStringと比較すれば探索完了
                    //第２段階
                    if (PrivizoFormating.ReplacePrivizoFormatStringEx(targetPageRunForIndividualUnitPriceGridPage).Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(conf.IndividualUnitPriceGridPageSignRun)))
                    {
                        // Tested after the price table check, so a page that also carries the
                        // price table columns is filed as a price table page.
                        if (individualUnitPriceGridPages == null)
                        {
                            individualUnitPriceGridPages = new List<XElement>();
                        }

                        individualUnitPriceGridPages.Add(page);
                        continue;
                    }

                    //ページの pageから座標を取る
                    //第１段階
                    string targetPageRunForConditionListPage = AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXML(page, null, conf.ConditionListPageSignLine_t, null, conf.ConditionListPageSignLine_b);
                    //探したい座標とSculdFormating.FormatStringと比較すれば探索完了
                    //第２段階
                    if (PrivizoFormating.ReplacePrivizoFormatStringEx(targetPageRunForConditionListPage).Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(conf.ConditionListPageSignRun)))
                    {
                        // Condition list pages are recognized only to be dropped: they join no
                        // list, and because of this continue they do not add to elseCount either.
                        continue;
                    }
                    
                    //ページの pageから座標を取る
                    //第１段階
                    string targetPageRunForOverViewPages = AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXML(page, null, conf.OverViewPagesSignLine_t, null, conf.OverViewPagesSignLine_b);
                    //探したい座標とSculdFormating.FormatStringと比較すれば探索完了
                    //第２段階
                    if (PrivizoFormating.ReplacePrivizoFormatStringEx(targetPageRunForOverViewPages).Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(conf.OverViewPagesSignRun)))
                    {
                        // Overview and design money pages are tried only after all grid and
                        // condition list tests fail, so a grid page whose overview band also
                        // matches stays a grid page.
                        if (overViewPages == null)
                        {
                            overViewPages = new List<XElement>();
                        }

                        overViewPages.Add(page);
                        continue;
                    }

                    //ページの pageから座標を取る
                    //第１段階
                    string targetPageRunForDesignMoneyPages = AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXML(page, null, conf.DesignMoneyPagesSignLine_t, null, conf.DesignMoneyPagesSignLine_b);
                    //探したい座標とSculdFormating.FormatStringと比較すれば探索完了
                    //第２段階
                    if (PrivizoFormating.ReplacePrivizoFormatStringEx(targetPageRunForDesignMoneyPages).Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(conf.DesignMoneyPagesSignRun)))
                    {
                        if (designMoneyPages == null)
                        {
                            designMoneyPages = new List<XElement>();
                        }

                        designMoneyPages.Add(page);
                        continue;
                    }

                    //表の左側の行見出しで判定する
                    bool targetPageRunForExpenseInformationPages = AHPDFXMLReaderGridCore.IsExistTableLeftRows(page, conf.ExpenseInformationPagesSignRuns.Select(x => PrivizoFormating.ReplacePrivizoFormatStringEx(x)).ToArray());
                    // Unlike the band tests, this check uses row headings found anywhere on the
                    // left of a table, with each configured heading normalized first.
                    if (targetPageRunForExpenseInformationPages)
                    {
                        if (expenseInformationPages == null)
                        {
                            expenseInformationPages = new List<XElement>();
                        }

                        expenseInformationPages.Add(page);
                        continue;
                    }

                    //表題で判定する
                    bool targetPageRunForExpensesStatementPages = AHPDFXMLReaderGridCore.IsExistTableTitle(page, PrivizoFormating.ReplacePrivizoFormatStringEx(conf.ExpensesStatementPagesSignRun));
                    // Both title tests pass the configured title through the same normalization
                    // that the page text receives elsewhere.
                    if (targetPageRunForExpensesStatementPages)
                    {
                        if (expensesStatementPages == null)
                        {
                            expensesStatementPages = new List<XElement>();
                        }

                        expensesStatementPages.Add(page);
                        continue;
                    }

                    //表題で判定する
                    bool targetPageRunForAdministrativeExpensesClassificationPages = AHPDFXMLReaderGridCore.IsExistTableTitle(page, PrivizoFormating.ReplacePrivizoFormatStringEx(conf.AdministrativeExpensesClassificationPagesSignRun));
                    if (targetPageRunForAdministrativeExpensesClassificationPages)
                    {
                        if (administrativeExpensesClassificationPages == null)
                        {
                            administrativeExpensesClassificationPages = new List<XElement>();
                        }

                        administrativeExpensesClassificationPages.Add(page);
                        continue;
                    }
                    else
                    {
                        // Reached only when the page had the expected shape and the last test, the
                        // administrative expenses classification title, also failed.
                        elseCount++;
                        // Fires only on the tenth page, and only if all ten had the expected shape
                        // and matched nothing; for example, if page 3 was an overview page,
                        // elseCount is at most 9 when pageCount is 10, and since pageCount keeps
                        // rising the check can never fire later.
                        if (pageCount == 10 && elseCount == 10)
                        {
                            // Clearing every list and leaving the loop makes the whole document
                            // yield no pages, even when isDesignSheetPage is already true.
                            overViewPages = null;
                            designMoneyPages = null;
                            expenseInformationPages = null;
                            itakuhiGridPages = null;
                            chokusetuGridPages = null;
                            shokeihiGridPages = null;
                            priceTablePages = null;
                            individualUnitPriceGridPages = null;
                            expensesStatementPages = null;
                            administrativeExpensesClassificationPages = null;
                            break;
                        }
                    }
                    
                }
            }

            //設計書でなければ
            if (!isDesignSheetPage) 
            {
                // Runs after the loop, so pages matched anywhere in the document are discarded
                // when no page contained a necessary word.
                overViewPages = null;
                designMoneyPages = null;
                expenseInformationPages = null;
                itakuhiGridPages = null;
                chokusetuGridPages = null;
                shokeihiGridPages = null;
                priceTablePages = null;
                individualUnitPriceGridPages = null;
                expensesStatementPages = null;
                administrativeExpensesClassificationPages = null;
            }

            //概要書
            return new MimenixDobokuItakuXMLDesignDocumentsFormEntity(this.overViewPages,
                //工事請負
                this.designMoneyPages,
                //諸経費情報
                this.expenseInformationPages,
                //委託費内訳
                this.itakuhiGridPages,
                //工事費内訳
                this.chokusetuGridPages,
                //諸経費内訳
                this.shokeihiGridPages,
                //単価表
                this.priceTablePages,
                //個別単価表
                this.individualUnitPriceGridPages,
                //諸経費明細
                this.expensesStatementPages,
                //費用分類
                this.administrativeExpensesClassificationPages);
        }

    }
}
