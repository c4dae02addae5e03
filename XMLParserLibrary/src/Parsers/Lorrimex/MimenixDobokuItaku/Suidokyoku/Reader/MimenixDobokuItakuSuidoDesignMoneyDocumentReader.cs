/*
 * Extracts business-content rows from the cost-breakdown pages into a design-money entity. Each
 * table on a page is scanned row by row. A row holding the first business-content sign starts
 * extraction, and its right-hand cells must match the configured sign texts by position. Each
 * following row is then split into six fields, until a row holding the design-money word ends that
 * table. Rows from all tables of a page are gathered into one list, and an entity is built per
 * page, so the value returned is the one built for the last page.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using XMLParserLibrary.Core;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Default.Entities;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Suidokyoku.Entities;
using XMLParserLibrary;
using XMLParserLibrary.Parsers.Common;
using Privizo.Common.Format;

namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Suidokyoku.Reader
{
    internal class MimenixDobokuItakuSuidoDesignMoneyDocumentReader
    {
        /// <summary>
        /// 設計金額内訳書ドキュメントエンティティ
        /// </summary>
        private MimenixDobokuItakuSuidoDesignMoneyDocumentEntity MimenixDobokuItakuDesignMoneyDocument { get; set; }
        

        internal MimenixDobokuItakuSuidoDesignMoneyDocumentEntity GetDesignMoneyDocuments(IEnumerable<XElement> designMoneyPageXElements, MimenixDobokuItakuSuidoReaderConf conf)
        {
            // A null or empty sequence returns null, which the caller leaves as the document
            // property.
            if (designMoneyPageXElements == null || designMoneyPageXElements.Count() < 1) return null;


            foreach (var page in designMoneyPageXElements)
            {
                // The page number read from the element is stored in the entity built for this
                // page.
                int Page = AHPDFXMLReaderCore.GetXElementPage(page);

                //　工事名
                string 工事名 = string.Empty;
                string 工事NO = string.Empty;
                string 工事場所 = string.Empty;
                string fileName = string.Empty;




                // Every table on the page is scanned, and the items found in all of them go into
                // one list for the page.
                var designMoneyTables = page.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("table"));
                var dmEnt = new List<GyoumunaiyouDocumentEntity>();

                foreach (var dmt in designMoneyTables)
                {
                    // Rows whose joined text is empty are dropped before scanning, so they neither
                    // start, stop nor add an item.
                    var designMoneyRows = dmt.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("row")).Where(x => !string.IsNullOrEmpty(AHPDFXMLReaderGridCore.GetRowOrCellRun(x)));


                    // 業務内容書類射影フラグ
                    bool 業務内容書類射影フラグ = false;
                    // The flag is declared per table, so each table must show its own header row
                    // before rows are taken from it.
                    foreach (var row in designMoneyRows)
                    {
                        string _ToStr = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(row));
                        // The header is detected by the first configured sign text appearing
                        // anywhere in the normalised row text.
                        if (_ToStr.Contains(conf.GyoumunaiyouDocumentsSignRuns[0]))
                        {
                            業務内容書類射影フラグ = true;
                            // The first cell is the one whose left and top equal the row's own; if
                            // no cell matches, the scan of this table ends.
                            var 工事NOCell = row.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == row.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value && n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value == row.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value).FirstOrDefault();
                            if (工事NOCell == null) break;

                            // The non-empty texts to the right of the first cell are compared by
                            // position with the sign texts, so the i-th text must contain the i-th
                            // sign.
                            var subSentenses = AHPDFXMLReaderGridUtility.GetRowRightCellsRun(工事NOCell, dmt, 0).Where(x => !string.IsNullOrEmpty(x)).ToArray();
                            bool isMatchSignRuns = true;
                            for (int i = 0; i < subSentenses.Count(); i++)
                            {
                                var subSentense = PrivizoFormating.ReplacePrivizoFormatStringEx(subSentenses[i]);
                                if (string.IsNullOrEmpty(subSentense)) continue;

                                if (!subSentense.Contains(conf.GyoumunaiyouDocumentsSignRuns[i]))
                                {
                                    isMatchSignRuns = false;
                                }

                            }
                            // When every heading matches, the header row itself is skipped and the
                            // flag stays on; a mismatch ends the scan of this table.
                            if (isMatchSignRuns) continue;
                            break;
                        }
                        // A row holding the design-money word ends the table, and because it is
                        // checked before the flag, it never becomes an item.
                        if (_ToStr.Contains(conf.DesignMoneyWord)) break;
                        if (業務内容書類射影フラグ)
                        {
                            var 項目Cell = row.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == row.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value && n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value == row.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value).FirstOrDefault();
                            if (項目Cell == null) break;
                            // The right-hand texts map by position to six fields; for example,
                            // texts A, B and C fill タスク番号, 管理番号 and 工事番号 and leave the other three
                            // empty.
                            var subSentenses = AHPDFXMLReaderGridUtility.GetRowRightCellsRun(項目Cell, dmt, 0).Where(x => !string.IsNullOrEmpty(x)).ToArray();
                            string タスク番号 = string.Empty,
                                管理番号 = string.Empty,
                                工事番号 = string.Empty,
                                経理番号 = string.Empty,
                                管理対象規模 = string.Empty,
                                工事実施箇所 = string.Empty;
                            for (int i = 0; i < subSentenses.Count(); i++)
                            {
                                var subSentense = PrivizoFormating.ReplacePrivizoFormatStringEx(subSentenses[i]);
                                // A text that normalises to empty keeps its position, so its field
                                // stays empty and later texts do not shift.
                                if (string.IsNullOrEmpty(subSentense)) continue;
                                switch (i)
                                {
                                    case 0: タスク番号 = subSentense; break;
                                    case 1: 管理番号 = subSentense; break;
                                    case 2: 工事番号 = subSentense; break;
                                    case 3: 経理番号 = subSentense; break;
                                    case 4: 管理対象規模 = subSentense; break;
                                    case 5: 工事実施箇所 = subSentense; break;
                                    // Texts beyond the sixth are ignored.
                                    default: continue;
                                };
                            }

                            // Every row after the header becomes an item, even when all six fields
                            // end up empty.
                            dmEnt.Add(new GyoumunaiyouDocumentEntity(タスク番号, 管理番号, 工事番号, 経理番号, 管理対象規模, 工事実施箇所));
                        }

                    }
                }

                // Built once per page from that page's items; a later page replaces it.
                MimenixDobokuItakuDesignMoneyDocument = new MimenixDobokuItakuSuidoDesignMoneyDocumentEntity(Page, 工事NO, dmEnt, fileName, 工事名, 工事場所);

            }

            return MimenixDobokuItakuDesignMoneyDocument;
        }
    }
}
