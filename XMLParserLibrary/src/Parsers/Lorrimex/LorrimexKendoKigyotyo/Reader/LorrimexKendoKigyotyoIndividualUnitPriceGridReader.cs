/*
 * Reads every table on the individual unit price pages into one flat list of
 * LorrimexKendoKigyotyoIndividualUnitPriceGridEntity, one entity per data row. For each table, the
 * cells sharing the table's t attribute serve as headers, and the left-edge cells below them start
 * the rows. Each row is walked rightward one cell per header, and the header text, matched against
 * conf titles, decides which field the reached cell fills. Some columns are split into groups and
 * spread over two or three fields. Each row gets a per-table index and a running number across
 * all tables.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Privizo.Common.Format;
using XMLParserLibrary.Core;
using XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Entities;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Reader
{
    internal class LorrimexKendoKigyotyoIndividualUnitPriceGridReader
    {
        internal LorrimexKendoKigyotyoIndividualUnitPriceGridReader(IEnumerable<XElement> individualUnitPricePages,
            LorrimexKendoKigyotyoReaderConf conf)
        {
            // 引数が Null または個別単価表の XElement のカウントが 0 の場合処理を抜ける
            if (individualUnitPricePages == null || individualUnitPricePages.Any() == false || conf == null)
                return;

            // ページ内の書類がある座標を探す：表
            IEnumerable<XElement> individualUnitPriceGridXElements = individualUnitPricePages.SelectMany(x => x.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("table")));
            // When no tables are found, the constructor returns here and IndividualUnitPrices
            // stays null rather than empty, so callers must handle both cases.
            if (individualUnitPriceGridXElements == null  || individualUnitPriceGridXElements.Any() == false )
                return;

            List < LorrimexKendoKigyotyoIndividualUnitPriceGridEntity > individualUnitPricesA = new List < LorrimexKendoKigyotyoIndividualUnitPriceGridEntity >();

            // Every table on every page is read the same way, and its rows are appended to one
            // shared list in table order.
            foreach (var individualUnitPriceGridXElement in individualUnitPriceGridXElements)
            {
                // ======================================================================================
                // セルとして認識した全ての XElement を取る（表の最上段の XElement の取得）
                IEnumerable<XElement> allCellXElements = individualUnitPriceGridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell"))
                        .Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value == individualUnitPriceGridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value);

                // 書類がある座標から起点の座標を探す
                IEnumerable<XElement> leftOutsidXElements = individualUnitPriceGridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell"))
                    .Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == individualUnitPriceGridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value &&
                                n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value != individualUnitPriceGridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value);
                // ======================================================================================

                int count = 0;
                int page = AHPDFXMLReaderCore.GetXElementPage(individualUnitPriceGridXElement);
                foreach (XElement leftOutsidXElement in leftOutsidXElements)
                {
                    XElement tourXElement = leftOutsidXElement;

                    // タイトルと値の初期化
                    string runValuePstr = string.Empty;

                    // All fields are reset for each row, so a column a table lacks leaves an empty
                    // string rather than a value carried over from the row above.
                    string 番号Value = string.Empty;
                    string 工種名ｺｰﾄﾞValue = string.Empty;
                    string 工種_Value = string.Empty;
                    string 種別Value = string.Empty;
                    string 細別Value = string.Empty;
                    string 細別_その他Value = string.Empty;
                    string 単価Value = string.Empty;
                    string 単位_単位Value = string.Empty;
                    string 単位_係数Value = string.Empty;
                    string 単位_その他Value = string.Empty;
                    string 資源材料名Value = string.Empty;
                    string 管理費区分名Value = string.Empty;
                    IEnumerable<string> 備考取りValues = Enumerable.Empty < string >();

                    // count restarts for each table, so after this increment it is the 1-based row
                    // index within the current table; totalCellNumber keeps that value.
                    count++;
                    // The running row index counts the rows of all tables in order, starting at 1.
                    int totalCount = individualUnitPricesA.Count + 1;

                    int totalCellNumber = count;

                    // 見出し部分情報（AHPDFXMLReaderGridCore.GetRowOrCellRun メソッド参照）を取得し、対応する値を取る
                    foreach (XElement cellXElement in allCellXElements)
                    {
                        runValuePstr = AHPDFXMLReaderGridCore.GetRowOrCellRun(cellXElement).ReplacePrivizoFormatStringEx();
                        // An empty header still moves the row cursor right before continue.
                        // Without that move, every later header would read the cell one column to
                        // its left.
                        if (string.IsNullOrEmpty(runValuePstr))
                        {
                            tourXElement = AHPDFXMLReaderGridCore.RightCellMove(tourXElement, individualUnitPriceGridXElement);
                            continue;
                        }

                        // Headers are tested in a fixed else-if order and the first match wins.
                        // Conf titles go through the same ReplacePrivizoFormatStringEx as the header
                        // text, so both sides are compared in the same form.
                        if (runValuePstr.Contains(conf.IndividualUnitPriceGridTitle_Number.ReplacePrivizoFormatStringEx()))
                        {
                            番号Value = AHPDFXMLReaderGridCore.GetRowOrCellRun(tourXElement).ReplacePrivizoFormatStringEx() ?? string.Empty;
                        }
                        else if (runValuePstr.Contains(conf.IndividualUnitPriceGridTitle_Code.ReplacePrivizoFormatStringEx()))
                        {
                            // GetCellXElement_AreaTGroup splits the cell into element groups. Each
                            // group's element values are joined with no separator to form one
                            // field.
                            var tourXElements = AHPDFXMLReaderGridCore.GetCellXElement_AreaTGroup(tourXElement).ToArray();
                            // Exactly three groups fill the code, 工種_ and 種別 fields in that order.
                            // Any other count keeps only the first group as the code and clears
                            // the other two, and zero groups leave all three empty.
                            if (tourXElements.Count() == 3)
                            {
                                工種名ｺｰﾄﾞValue =
                                    string.Join("",
                                        tourXElements[0].Select(x => x.Value)).ReplacePrivizoFormatStringEx() ?? string.Empty;
                                工種_Value =
                                    string.Join("",
                                        tourXElements[1].Select(x => x.Value)).ReplacePrivizoFormatStringEx() ?? string.Empty;
                                種別Value =
                                    string.Join("",
                                        tourXElements[2].Select(x => x.Value)).ReplacePrivizoFormatStringEx() ?? string.Empty;
                            }
                            else
                            {
                                工種名ｺｰﾄﾞValue =
                                    tourXElements.Count() > 0
                                        ? string.Join("",
                                            tourXElements.First().Select(x => x.Value)).ReplacePrivizoFormatStringEx()
                                        : string.Empty;
                                工種_Value = string.Empty;
                                種別Value = string.Empty;
                            }
                        }
                        else if (runValuePstr.Contains(conf.IndividualUnitPriceGridTitle_InnerName.ReplacePrivizoFormatStringEx()))
                        {
                            var tourXElements = AHPDFXMLReaderGridCore.GetCellXElement_AreaTGroup(tourXElement).ToArray();
                            // With two or more groups, the first becomes 細別Value and every later
                            // group is appended to 細別_その他Value, which starts empty for this row;
                            // groups A, B and C give A and BC. This branch uses
                            // ReplacePrivizoFormatString, not the Ex variant.
                            if (tourXElements.Count() > 1)
                            {
                                for (int i = 0; i < tourXElements.Count(); i++)
                                {
                                    var tourXElementsTour = tourXElements[i];

                                    if (i == 0)
                                    {
                                        細別Value = string.Join("",
                                            tourXElementsTour.Select(x => x.Value)).ReplacePrivizoFormatString();
                                    }
                                    else
                                    {
                                        細別_その他Value += string.Join("",
                                            tourXElementsTour.Select(x => x.Value)).ReplacePrivizoFormatString();
                                    }
                                }
                            }
                            else
                            {
                                // With one group or none, the whole cell text is read instead and
                                // the remainder field is cleared.
                                細別Value = AHPDFXMLReaderGridCore.GetRowOrCellRun(tourXElement).ReplacePrivizoFormatStringEx();
                                細別_その他Value = string.Empty;
                            }
                        }
                        else if (runValuePstr == conf.IndividualUnitPriceGridTitle_UnitPrice.ReplacePrivizoFormatStringEx())
                        {
                            // Unlike the other headers, which use Contains, the unit-price header
                            // is compared with ==, so only an exactly equal header lands here.
                            // Because it is tested before the unit title, a header equal to it
                            // never reaches the unit branch.
                            単価Value = AHPDFXMLReaderGridCore.GetRowOrCellRun(tourXElement).ReplacePrivizoFormatStringEx()??string.Empty;
                        }
                        else if (runValuePstr.Contains(conf.IndividualUnitPriceGridTitle_Unit.ReplacePrivizoFormatStringEx()))
                        {
                            var tourXElements = AHPDFXMLReaderGridCore.GetCellXElement_AreaTGroup(tourXElement).ToArray();
                            // Two or more groups fill the unit, then the coefficient, then the
                            // remainder. Groups from index 2 onward each overwrite 単位_その他Value, so
                            // with four groups only the fourth is kept.
                            if (tourXElements.Count() > 1)
                            {
                                for (int i = 0; i < tourXElements.Count(); i++)
                                {
                                    var tourXElementsTour = tourXElements[i];
                                    if (i == 0)
                                    {
                                        単位_単位Value = string.Join("",
                                            tourXElementsTour.Select(x => x.Value)).ReplacePrivizoFormatString();
                                    }
                                    else if (i == 1)
                                    {
                                        単位_係数Value = string.Join("",
                                            tourXElementsTour.Select(x => x.Value)).ReplacePrivizoFormatString();
                                    }
                                    else
                                    {
                                        単位_その他Value = string.Join("",
                                            tourXElementsTour.Select(x => x.Value)).ReplacePrivizoFormatString();
                                    }
                                }
                            }
                            else
                            {
                                // A single group or none clears all three unit fields, so a
                                // one-group unit cell yields no unit text at all.
                                単位_単位Value = string.Empty;
                                単位_係数Value = string.Empty;
                                単位_その他Value = string.Empty;
                            }
                        }
                        else if (runValuePstr.Contains(conf.IndividualUnitPriceGridTitle_ResourceCategory.ReplacePrivizoFormatStringEx()))
                        {
                            資源材料名Value = AHPDFXMLReaderGridCore.GetRowOrCellRun(tourXElement).ReplacePrivizoFormatStringEx() ?? string.Empty;
                        }
                        else if (runValuePstr.Contains(conf.IndividualUnitPriceGridTitle_ManagementCostCategory.ReplacePrivizoFormatStringEx()))
                        {
                            管理費区分名Value = AHPDFXMLReaderGridCore.GetRowOrCellRun(tourXElement).ReplacePrivizoFormatStringEx() ?? string.Empty;
                        }
                        else if (runValuePstr.Contains(conf.IndividualUnitPriceGridTitle_Smmaries.ReplacePrivizoFormatStringEx()))
                        {
                            // Remarks stay as the sequence returned by GetCellRun_AreaSplit with
                            // argument 1 and are not joined into one string.
                            備考取りValues = AHPDFXMLReaderGridCore.GetCellRun_AreaSplit(tourXElement, 1);
                        }

                        // 右側の座標に移動してループを継続する
                        tourXElement = AHPDFXMLReaderGridCore.RightCellMove(tourXElement, individualUnitPriceGridXElement);
                    }

                    // One entity is added per row even if no header matched, carrying the page,
                    // both counters and every field collected above.
                    individualUnitPricesA.Add(new LorrimexKendoKigyotyoIndividualUnitPriceGridEntity(
                        page,
                        totalCount,
                        totalCellNumber,
                        番号Value,
                        工種名ｺｰﾄﾞValue,
                        工種_Value,
                        種別Value,
                        細別Value,
                        細別_その他Value, 
                        単価Value, 
                        単位_単位Value, 
                        単位_係数Value, 
                        単位_その他Value, 
                        資源材料名Value, 
                        管理費区分名Value, 
                        備考取りValues));
                }
            }

            // The list is published only after every table is read, so the property is either null
            // from an early return or the full, possibly empty, result.
            IndividualUnitPrices = individualUnitPricesA;
        }
        internal IEnumerable<LorrimexKendoKigyotyoIndividualUnitPriceGridEntity> IndividualUnitPrices { get; private set; }
    }
}
