/*
 * Collects a design-money document from the given pages by reading each page in two passes. The
 * first pass groups text runs into lines by their vertical position and picks out the prepaid,
 * partial-payment, criteria, design-amount, construction-price and tax strings by keywords from
 * conf. The second pass walks each table row by row. It waits for a signature row whose cells
 * match conf.GyoumunaiyouDocumentsSignRuns, then turns every later row into a
 * GyoumunaiyouDocumentEntity. Each page builds a new entity into the same property, so the caller
 * gets the entity built from the last page.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using XMLParserLibrary.Core;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Default.Entities;
using Privizo.Common.Format;

/*
 *業務内容文書リーダ 
 *
 *このクラスでは神奈川県横浜市版AutoCADプラットフォームから出力する横浜市版PDF内の設計書の情報から
 *XMLを読み取って該当情報を取得するための処理を行うクラスです。
 */
namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Default.Reader
{
    /// <summary>
    /// Builds one MimenixDobokuItakuDesignMoneyDocumentEntity from the given pages, keeping it in
    /// a private property between pages.
    /// </summary>
    internal class MimenixDobokuItakuDesignMoneyDocumentReader
    {
        /// <summary>
        /// 業務内容文書・リーダ
        /// </summary>
        private MimenixDobokuItakuDesignMoneyDocumentEntity MimenixDobokuItakuDesignMoneyDocument { get; set; }

        /// <summary>
        /// PDFの設計書データを読み取りデータによりClassの生成処理
        /// </summary>
        internal MimenixDobokuItakuDesignMoneyDocumentEntity GetDesignMoneyDocuments(
            IEnumerable<XElement> designMoneyPageXElements,
            MimenixDobokuItakuReaderConf conf)
        {
            //存在しなかったら処理終了
            if (designMoneyPageXElements == null || designMoneyPageXElements.Count() < 1)
                return null;

            // The null or empty check above guarantees this loop runs at least once, so the
            // property is always assigned before it is returned.
            foreach (XElement page in designMoneyPageXElements)
            {
                // InnerPageIndexの取得
                int PageIndex = AHPDFXMLReaderCore.GetXElementPage(page);

                //テキスト情報を取得
                var assetsTextlines = page.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run"))
                              .GroupBy((x) => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value));

                // 前払金取得
                string PrepaidString = string.Empty;
                // 部分払金取得
                string PartialPaymentString = string.Empty;
                // 部分払金対象経費取得
                string PartialPaymentCriteriaString = string.Empty;
                // 設計金額取得
                string DesignMoneyString = string.Empty;
                //工事価格取得
                string ConstructionPriceString = string.Empty;
                // 消費税取得
                string ConsumptionTaxString = string.Empty;

                //行ごとで１レコードの形とする
                foreach (var line in assetsTextlines)
                {
                    // Runs are grouped by their parsed "t" attribute, so only runs with exactly
                    // the same top value form one line; their texts are joined in document order
                    // and passed through ReplacePrivizoFormatStringEx before keyword matching.
                    string lineString = PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, line.Select((x) => x.Value)));

                    //前払金取得
                    if (lineString.Contains(conf.PrepaidWord))
                        PrepaidString = lineString.Replace(conf.PrepaidWord, string.Empty);
                    // 部分払金取得 ※最初に見つかった行のみ採用
                    else if (lineString.Contains(conf.PartialPaymentWord)
                        && string.IsNullOrEmpty(PartialPaymentString)) 
                        PartialPaymentString = lineString.Replace(conf.PartialPaymentWord, string.Empty);
                    // 部分払金対象経費
                    else if (lineString.Contains(conf.PartialPaymentCriteriaWord) 
                        && string.IsNullOrEmpty(PartialPaymentCriteriaString))
                        PartialPaymentCriteriaString = lineString.Replace(conf.PartialPaymentCriteriaWord, string.Empty);
                    //設計金額取得　金額が右寄せのため指定位置より右の箇所を結合
                    else if (lineString.Contains(conf.DesignMoneyWord))
                        DesignMoneyString = string.Join(
                            string.Empty,
                            line.Where((x) =>
                                double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) > conf.DesignMoneyWord_l)
                            .Select((x) => x.Value));
                    //工事価格取得
                    else if (lineString.Contains(conf.ConstructionPriceWord))
                        ConstructionPriceString = string.Join(
                            string.Empty,
                            line.Where((x) =>
                                double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) > conf.ConstructionPriceWord_l)
                            .Select((x) => x.Value));
                    // 消費税取得
                    else if (lineString.Contains(conf.ConsumptionTaxWord))
                        ConsumptionTaxString = string.Join(
                            string.Empty,
                            line.Where((x) =>
                                double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) > conf.ConstructionPriceWord_l)
                            .Select((x) => x.Value));
                }
                // Because the branches above are an else-if chain, a line containing several
                // keywords only feeds the first matching branch. Partial payment and its criteria
                // keep the first matching line, while prepaid, design money, construction price
                // and tax are overwritten by each later matching line. For the amount branches,
                // only runs whose left coordinate "l" is greater than the configured threshold are
                // joined. For example, with a label at l=50, digits at l=400 and a threshold of
                // 300, only the digits survive.
                var GridTablesXElements = page.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("table"));
                // 業務内容文書Listの作成
                // 業務内容文書グリッドの取得
                var GyoumunaiyouLines = new List<GyoumunaiyouDocumentEntity>();
                //1ページ内にあるグリッドを1件ずつ処理する
                foreach (XElement GridTablesXElement in GridTablesXElements)
                {
                    //1行分のRun文字列群の取得
                    var GridLineRows = GridTablesXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("row"))
                                                        .Where(x => !string.IsNullOrEmpty(AHPDFXMLReaderGridCore.GetRowOrCellRun(x)));
                    //グリッド欄にシグネチャ文字列が確認できたか判定フラグ
                    bool blnSigned = false;
                    // Rows are handled as a small state machine. Rows before the signature row are
                    // skipped, and the signature row itself is only checked. Rows after it become
                    // entries until a row containing the design-money word or a failed check ends
                    // the table.
                    foreach (XElement row in GridLineRows)
                    {
                        //フォーマット済みのRun文字列
                        string formattedLineRun = PrivizoFormating.ReplacePrivizoFormatStringEx
                                (AHPDFXMLReaderGridCore.GetRowOrCellRun(row));
                        //グリッド内シグネチャ文字列＆開始位置
                        if (formattedLineRun.Contains(conf.GyoumunaiyouDocumentsSignRuns[0]))
                        {
                            // The flag is set before the signature cells are checked, so it stays
                            // true even when the check fails; the break below still ends this
                            // table.
                            blnSigned = true;
                            //訂正印欄情報取得
                            var firstCell = row.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell"))
                                .Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == row.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value
                                            && n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value == row.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value)
                                .FirstOrDefault();
                            // The first cell is the one whose "l" and "t" attribute strings equal
                            // the row's own, compared as text, not as numbers.
                            if (firstCell == null)
                                break;
                            //RightCell取得
                            var strSigns = AHPDFXMLReaderGridUtility.GetRowRightCellsRun(firstCell
                                                                , GridTablesXElement
                                                                , 0)
                                                          .Where(x => !string.IsNullOrEmpty(x))
                                                          .ToArray();
                            //シグネチャ検証　trueは正常
                            bool isNormalSign = true;
                            //シグネチャ検証
                            for (int i = 0; i < strSigns.Count(); i++)
                            {
                                // Non-empty right-hand cells are compared by position with
                                // GyoumunaiyouDocumentsSignRuns, so that array must have at least
                                // as many entries as there are such cells, or the indexing throws.
                                string s = PrivizoFormating.ReplacePrivizoFormatStringEx(strSigns[i]);
                                if (!(string.IsNullOrEmpty(s)) && !s.Contains(conf.GyoumunaiyouDocumentsSignRuns[i]))
                                    isNormalSign = false;
                            }

                            // A matching signature row moves on to the data rows; any mismatch
                            // stops reading the rest of this table.
                            if (isNormalSign)
                                continue;
                            break;
                        }

                        // The design-money line marks the end of the work-content rows, and it
                        // does so whether or not a signature row has been seen.
                        if (formattedLineRun.Contains(conf.DesignMoneyWord))
                            break;

                        // Only rows after a signature row reach this block.
                        if (blnSigned)
                        {
                            //セル位置の対応表の作成
                            var firstCell = row.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell"))
                                .Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == row.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value
                                            && n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value == row.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value)
                                .FirstOrDefault();
                            if (firstCell == null)
                                break;

                            //横長配列取得
                            var LongArray = AHPDFXMLReaderGridUtility.GetRowRightCellsRun(firstCell
                                                        , GridTablesXElement
                                                        , 0)
                                                      .Select(x => x ?? string.Empty)
                                                      .ToArray();

                            // Columns are assigned by cell position in the array. Blank cells
                            // keep their place, so a blank code cell leaves
                            // sIndividualUnitPriceCode empty.
                            string sNo = string.Empty,
                                sIndividualUnitPriceCode = string.Empty,
                                sIndividualUnitPriceName = string.Empty,
                                sIndividualUnitPriceUnit = string.Empty,
                                sIndividualUnitPrice = string.Empty,
                                sConstructionType = string.Empty;

                            // Values beyond the sixth cell match no case and are
                            // dropped.
                            for (int i = 0; i < LongArray.Count(); i++)
                            {
                                string s = PrivizoFormating.ReplacePrivizoFormatStringEx(LongArray[i]);
                                if (!string.IsNullOrEmpty(s))
                                {
                                    switch (i)
                                    {
                                        case 0: sNo = s; break;
                                        case 1: sIndividualUnitPriceCode = s; break;
                                        case 2: sIndividualUnitPriceName = s; break;
                                        case 3: sIndividualUnitPriceUnit = s; break;
                                        case 4: sIndividualUnitPrice = s; break;
                                        case 5: sConstructionType = s; break;
                                    }
                                }
                            }

                            // A row is added even when every field stays empty.
                            GyoumunaiyouLines.Add(new GyoumunaiyouDocumentEntity(sNo
                                                    , sIndividualUnitPriceCode
                                                    , sIndividualUnitPriceName
                                                    , sIndividualUnitPriceUnit
                                                    , sIndividualUnitPrice
                                                    , sConstructionType));
                        }
                    }
                }
                // The entity is rebuilt per page, replacing what an earlier page produced.
                MimenixDobokuItakuDesignMoneyDocument = new MimenixDobokuItakuDesignMoneyDocumentEntity(
                    PageIndex,
                    PrepaidString, PartialPaymentString, PartialPaymentCriteriaString,
                    GyoumunaiyouLines, DesignMoneyString, ConstructionPriceString, ConsumptionTaxString);
            }

            return MimenixDobokuItakuDesignMoneyDocument;
        }
    }
}
