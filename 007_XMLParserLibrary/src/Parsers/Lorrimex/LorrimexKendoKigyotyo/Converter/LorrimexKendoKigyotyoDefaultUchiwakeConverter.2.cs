/*
 * Turns the tree entries from the reader into UchiwakeEntity rows, all inside the constructor, and
 * exposes them through UchiwakeDatas, with a running count in SuccessConvertPoint. When no title
 * page is flagged IsTenzai, entries are grouped by expense area number. Within a group, entries
 * above its first marker row are kept if they have a deeper next line, a quantity or a unit, and
 * entries from the marker onward are kept only when their summary holds the stack word. When a
 * title page is flagged, every non-summary entry is considered, and price tables matched by
 * JudgeCoincide and the local area lambda are added as level-1 rows.
 */
using Privizo.Common;
using Privizo.Common.Format;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using XMLParserLibrary.Elements;
using XMLParserLibrary.Entities;
using XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Entities;
using XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Reader;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Converter
{
    /// <summary>
    /// 統合業務出力形式（AHPDF）神奈川県県土整備局 変換クラス
    /// </summary>
    internal class LorrimexKendoKigyotyoDefaultUchiwakeConverter
    {
        /// <summary>
        /// 設定クラスのインスタンス
        /// </summary>
        private LorrimexKendoKigyotyoConverterConf ConverterConf { get; } = new LorrimexKendoKigyotyoConverterConf();

        /// <summary>
        /// 成功したカウント数
        /// </summary>
        public int SuccessConvertPoint { get; private set; }

        /// <summary>
        /// 成功した内訳データ
        /// </summary>
        public IEnumerable<UchiwakeEntity> UchiwakeDatas { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="originalPath">パース時のオリジナルのパス</param>
        /// <param name="beforeData">統合業務出力形式（AHPDF）神奈川県県土整備局リーダから取得したデータ</param>
        internal LorrimexKendoKigyotyoDefaultUchiwakeConverter(string originalPath, AHPDFXMLLorrimexKendoKigyotyoReader beforeData)
        {
            // ツリー情報は必ず存在（中項目は補てんで設定するため）
            if (beforeData.TreeDocuments == null || beforeData.TreeDocuments.Any() == false) return;

            // Rows collect here and are assigned to UchiwakeDatas only at the end. If the reader
            // has no tree entries, the constructor has already returned, leaving UchiwakeDatas
            // null and SuccessConvertPoint at zero. readTreeDocumentElements below is a deferred
            // query, so each Where, First or Max over it filters the whole tree again.
            var uchiwakeDatas = new List<UchiwakeEntity>();

            // ツリー情報で名称がNullまたは空のものはデータが正規でないため除外。
            var readTreeDocumentElements = beforeData.TreeDocuments.Where(n => !String.IsNullOrEmpty(n.Name));

            // ローカル関数
            // 経費範囲タブの出力判定
            Func<int, int, bool> IsExpenseInformationTooltipOutput = (page, keihitaisyouryouiki) =>
            {
                // 経費範囲名称情報の取得判定と取得
                if (beforeData?.TitleDocuments != null)
                {
                    // 存在チェック
                    if (beforeData.TitleDocuments.Any(x => x.IsTenzai))
                    {
                        // 引数のページの要素よりも前にある直近のタイトルページ情報を取得
                        var targetTitleDocument = beforeData.TitleDocuments
                                                     .First(x => x.Page == beforeData.TitleDocuments
                                                                              .Where(y => y.Page < page)
                                                                              .Max(z => z.Page));

                        // 工事名で紐付く経費範囲名称情報を取得
                        var expenseInformationByConstructionSiteItem = beforeData.ExpenseInformationByConstructionSites.ExpensesInformationByConstructionSiteItems.FirstOrDefault(
                            x => !String.IsNullOrEmpty(x.ConstructionName) && !String.IsNullOrWhiteSpace(x.ConstructionName) &&
                            PrivizoFormating.ReplacePrivizoFormatStringEx(targetTitleDocument.TitlePageConstructionName).Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(x.ConstructionName)));

                        // 経費範囲名称情報が存在する
                        if (expenseInformationByConstructionSiteItem != null)
                        {
                            // 経費範囲名称情報のタイトルの設計書名「１．xxxx」（「xxxx」部分は常に先頭から数字で始まるとは限らないがそこは気にしない。
                            // 治山事業とかは「第１１号様式」のように「第」という文字が入ることがある。）
                            // の数字部分を取得し、経費範囲数量情報に項目名と、単価情報に紐づく。
                            return (expenseInformationByConstructionSiteItem.DesignTitle.FromTheBeginningNumbers() ?? -1) == keihitaisyouryouiki;
                        }
                    }
                }
                // Reached when there are no title documents, none is flagged IsTenzai, or no
                // expense item's construction name is contained in the chosen title page's
                // construction name. Otherwise the lambda takes the title page with the largest
                // page number strictly below the given page: title pages 1, 5 and 9 with a price
                // table on page 7 select page 5. It then returns true only when
                // FromTheBeginningNumbers on the matched item's DesignTitle (-1 when null) equals
                // the given area number. A page on or before the first title page leaves no
                // earlier page, and Max throws on that empty set.
                return false;
            };


            // 統合業務のタイトルページで「転載」（代替指示書を除く）が無い場合
            if (beforeData.TitleDocuments == null || beforeData.TitleDocuments.Any(x => x.IsTenzai == true) == false)
            {
                // 経費範囲番号毎に工程を判定する。
                foreach (var expenseAreaItems in readTreeDocumentElements.GroupBy(x => x.KeihitaisyouryouikiNumber))
                {
                    // 経費範囲毎のツリー文書情報の名称開始地点を取得（階層判定用）
                    var expenseAreaUchiwakeKeikakuStartLineNumber = GetFirstExpenseAreaTotalLineNumber(expenseAreaItems);
                    foreach (var treeDocument in expenseAreaItems)
                    {
                        // 経費範囲番号
                        var keihitaisyouryouiki = treeDocument.KeihitaisyouryouikiNumber;

                        // 中項目
                        var uchiwakeKeikaku = new List<string>();

                        // 最上位階層の場合
                        if (treeDocument.Level == 0)
                        {
                            // A top-level entry is its own middle-level heading, so the list holds
                            // its own normalized name.
                            uchiwakeKeikaku.Add(treeDocument.Name.ReplacePrivizoFormatStringEx());
                        }
                        // 最上位階層でない場合
                        else
                        {
                            // 中項目を取得するため、自身より先頭行にある最上位階層を直近のツリー文書情報から取得する
                            var upperCandidates = readTreeDocumentElements.Where(x => x.Level == 0 && x.TotalLineNumber < treeDocument.TotalLineNumber);
                            var upperTreeDocument = upperCandidates.First(x => x.TotalLineNumber == upperCandidates.Max(g => g.TotalLineNumber));
                            uchiwakeKeikaku.Add(upperTreeDocument.Name.ReplacePrivizoFormatStringEx());
                        }

                        // 経費範囲開始より前にある工程の場合
                        if (treeDocument.TotalLineNumber < expenseAreaUchiwakeKeikakuStartLineNumber)
                        {
                            // 次の行のツリー情報
                            var nextTreeDocument = readTreeDocumentElements.FirstOrDefault(x => x.TotalLineNumber == treeDocument.TotalLineNumber + 1);

                            // 下位階層を持つもの、または数量か単位が存在するものを出力
                            if (nextTreeDocument != null && nextTreeDocument.Level > treeDocument.Level || !String.IsNullOrEmpty(treeDocument.Quantity) || !String.IsNullOrEmpty(treeDocument.QuantityUnit))
                            {
                                // In the condition that admitted this entry, && binds tighter than
                                // ||, so an entry is kept when the next line exists and is deeper,
                                // or when it has a quantity, or when it has a unit. Quantity falls
                                // back to 1 both when the text is empty and when Double.TryParse
                                // fails on the VBReplaceNarrow result.
                                var dt = new ApproximateDoubleElemnt();
                                var d = 0d;
                                if (!String.IsNullOrEmpty(treeDocument.Quantity))
                                {
                                    if (Double.TryParse(PrivizoFormating.VBReplaceNarrow(treeDocument.Quantity), out d))
                                        dt.Value = d;
                                    else
                                        dt.Value = 1;
                                }
                                else
                                    dt.Value = 1;

                                // Unit price is handled differently from quantity. Empty text
                                // marks the element IsBlank with no value, while unparsable text
                                // sets 0, so a blank cell and a bad number yield different
                                // elements.
                                var kdt = new ApproximateDoubleElemnt();
                                var kd = 0d;
                                if (!String.IsNullOrEmpty(treeDocument.UnitPrice))
                                {
                                    if (Double.TryParse(PrivizoFormating.VBReplaceNarrow(treeDocument.UnitPrice), out kd))
                                        kdt.Value = kd;
                                    else
                                        kdt.Value = 0;
                                }
                                else
                                    kdt.IsBlank = true;

                                // Amount follows the unit price rule: IsBlank when empty, 0 when
                                // unparsable, otherwise the parsed value.
                                var kkdt = new ApproximateDoubleElemnt();
                                var kkd = 0d;
                                if (!String.IsNullOrEmpty(treeDocument.Price))
                                {
                                    if (Double.TryParse(PrivizoFormating.VBReplaceNarrow(treeDocument.Price), out kkd))
                                        kkdt.Value = kkd;
                                    else
                                        kkdt.Value = 0;
                                }
                                else
                                    kkdt.IsBlank = true;

                                // Detail rows keep the tree entry's own level and line numbers,
                                // and the unit falls back to "式" when none is given. Name and
                                // standard name pass through ReplacePrivizoFormatString, while the
                                // summary and the heading use the Ex variant.
                                uchiwakeDatas.Add(new UchiwakeEntity(originalPath,
                                                                    treeDocument.Page,
                                                                    treeDocument.TotalLineNumber,
                                                                    treeDocument.PageLineNumber,
                                                                    new LineInformationEntity(LineInformationType.None),
                                                                    treeDocument.Level,
                                                                    keihitaisyouryouiki,
                                                                    treeDocument.Name.ReplacePrivizoFormatString(),
                                                                    treeDocument.StandardName.ReplacePrivizoFormatString(),
                                                                    null,
                                                                    null,
                                                                    null,
                                                                    !String.IsNullOrEmpty(treeDocument.QuantityUnit) ? treeDocument.QuantityUnit.ReplacePrivizoFormatString() : "式",
                                                                    dt,
                                                                    kdt,
                                                                    kkdt,
                                                                    String.Join(string.Empty, treeDocument.Summaries).ReplacePrivizoFormatStringEx(),
                                                                    uchiwakeKeikaku));
                                // Counted once for each row actually added in this branch.
                                SuccessConvertPoint++;
                            }
                        }
                        // 経費範囲開始以降にある工程の場合
                        else
                        {
                            // Summary fragments are joined with no separator and normalized once;
                            // the result is used both for the stack-word test and as the row's
                            // summary.
                            var summaryText = String.Join(string.Empty, treeDocument.Summaries).ReplacePrivizoFormatStringEx();

                            // 積み上げを表すサマリ行のみ出力
                            if (!String.IsNullOrEmpty(summaryText) && !String.IsNullOrWhiteSpace(summaryText) && summaryText.Contains(ConverterConf.ExpenseAreaSummariesStackWord))
                            {
                                // Same parsing as the detail branch: quantity falls back to 1, and
                                // unit price and amount become IsBlank when empty or 0 when
                                // unparsable.
                                var dt = new ApproximateDoubleElemnt();
                                var d = 0d;
                                if (!String.IsNullOrEmpty(treeDocument.Quantity))
                                {
                                    if (Double.TryParse(PrivizoFormating.VBReplaceNarrow(treeDocument.Quantity), out d))
                                        dt.Value = d;
                                    else
                                        dt.Value = 1;
                                }
                                else
                                    dt.Value = 1;

                                var kdt = new ApproximateDoubleElemnt();
                                var kd = 0d;
                                if (!String.IsNullOrEmpty(treeDocument.UnitPrice))
                                {
                                    if (Double.TryParse(PrivizoFormating.VBReplaceNarrow(treeDocument.UnitPrice), out kd))
                                        kdt.Value = kd;
                                    else
                                        kdt.Value = 0;
                                }
                                else
                                    kdt.IsBlank = true;

                                var kkdt = new ApproximateDoubleElemnt();
                                var kkd = 0d;
                                if (!String.IsNullOrEmpty(treeDocument.Price))
                                {
                                    if (Double.TryParse(PrivizoFormating.VBReplaceNarrow(treeDocument.Price), out kkd))
                                        kkdt.Value = kkd;
                                    else
                                        kkdt.Value = 0;
                                }
                                else
                                    kkdt.IsBlank = true;

                                // Stack summary rows are always written at level 0, whatever their
                                // tree level, but they still take the heading of the nearest
                                // top-level entry above them.
                                uchiwakeDatas.Add(new UchiwakeEntity(originalPath,
                                                                    treeDocument.Page,
                                                                    treeDocument.TotalLineNumber,
                                                                    treeDocument.PageLineNumber,
                                                                    new LineInformationEntity(LineInformationType.None),
                                                                    0,
                                                                    keihitaisyouryouiki,
                                                                    treeDocument.Name.ReplacePrivizoFormatString(),
                                                                    treeDocument.StandardName.ReplacePrivizoFormatString(),
                                                                    null,
                                                                    null,
                                                                    null,
                                                                    !String.IsNullOrEmpty(treeDocument.QuantityUnit) ? treeDocument.QuantityUnit.ReplacePrivizoFormatString() : "式",
                                                                    dt,
                                                                    kdt,
                                                                    kkdt,
                                                                    summaryText,
                                                                    uchiwakeKeikaku));
                                // Marker and summary entries without ExpenseAreaSummariesStackWord
                                // are skipped and not counted.
                                SuccessConvertPoint++;
                            }
                        }
                    }
                }
            }
            // 転載が存在する工程という統合業務のタイトルページより下にある工程
            else
            {
                // In this branch rows are numbered by this counter rather than by the tree's
                // TotalLineNumber. Each emitted row, including added price-table rows, takes the
                // next value from 0 upward in the order rows are added.
                var dummyLineCount = 0;

                // 全工程が取得対象
                foreach (var treeDocument in readTreeDocumentElements)
                {
                    // 中項目
                    var uchiwakeKeikaku = new List<string>();

                    // 最上位階層の場合
                    if (treeDocument.Level == 0)
                    {
                        // 中項目は常に同じ情報になるが階層が下がるに連れ、内包情報が増えるのでこの処理は必要
                        uchiwakeKeikaku.Add(treeDocument.Name.ReplacePrivizoFormatStringEx());
                    }
                    // 最上位階層でない場合
                    else
                    {
                        // 中項目を取得するため、自身より先頭行にある最上位階層を直近のツリー文書情報から取得する
                        var upperCandidates = readTreeDocumentElements.Where(x => x.Level == 0 && x.TotalLineNumber < treeDocument.TotalLineNumber);
                        // Same nearest-heading lookup as the other path, over the whole tree. A
                        // non-top-level entry with no earlier level-0 entry makes First throw.
                        var upperTreeDocument = upperCandidates.First(x => x.TotalLineNumber == upperCandidates.Max(g => g.TotalLineNumber));
                        uchiwakeKeikaku.Add(upperTreeDocument.Name.ReplacePrivizoFormatStringEx());
                    }


                    // サマリ行らしきものかを判定し、サマリ行は除外する
                    var summaryText = String.Join(string.Empty, treeDocument.Summaries).ReplacePrivizoFormatStringEx();
                    // An entry passes when its joined summary is empty or contains none of the
                    // ExpenseAreaSummariesWords. Summary-like entries produce no row and are not
                    // counted.
                    if (String.IsNullOrEmpty(summaryText) || !ConverterConf.ExpenseAreaSummariesWords.Any(y => summaryText.Contains(y)))
                    {
                        // 経費範囲番号
                        var keihitaisyouryouiki = -1;

                        // タイトル情報が複数ある場合は経費範囲タブの設計書名を参照して判定
                        if (beforeData.TitleDocuments != null && beforeData.TitleDocuments.Count() > 1)
                        {
                            // 経費範囲名称情報
                            var expenseInformationByConstructionSiteItem = beforeData.ExpenseInformationByConstructionSites.ExpensesInformationByConstructionSiteItems.FirstOrDefault(
                                                x => {
                                                    // With more than one title document, the area number
                                                    // comes from the first expense item that has a
                                                    // construction name and whose normalized DesignTitle
                                                    // is contained in the normalized entry name. Without
                                                    // such a match, or with a single title document, it
                                                    // stays -1. This test matches DesignTitle against
                                                    // the entry name, while
                                                    // IsExpenseInformationTooltipOutput matches
                                                    // ConstructionName against a title page.
                                                    return !String.IsNullOrEmpty(x.ConstructionName) &&
                                                           !String.IsNullOrWhiteSpace(x.ConstructionName) &&
                                                           PrivizoFormating.ReplacePrivizoFormatStringEx(treeDocument.Name).Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(x.DesignTitle));
                                                });

                            // 経費範囲名称情報が存在する
                            if (expenseInformationByConstructionSiteItem != null)
                            {
                                // 経費範囲名称情報のタイトルの設計書名「１．xxxx」（「xxxx」部分は常に先頭から数字で始まるとは限らないがそこは気にしない。
                                // 治山事業とかは「第１１号様式」のように「第」という文字が入ることがある。）
                                // の数字部分を取得し、経費範囲数量情報に項目名と、単価情報に紐づく。
                                keihitaisyouryouiki = expenseInformationByConstructionSiteItem.DesignTitle.FromTheBeginningNumbers() ?? -1;
                            }
                        }

                        // Quantity, unit price and amount are parsed before the reprint checks,
                        // with the same defaults as the other path. Whichever row this entry
                        // itself produces reuses them.
                        var dt = new ApproximateDoubleElemnt();
                        var d = 0d;
                        if (!String.IsNullOrEmpty(treeDocument.Quantity))
                        {
                            if (Double.TryParse(PrivizoFormating.VBReplaceNarrow(treeDocument.Quantity), out d))
                                dt.Value = d;
                            else
                                dt.Value = 1;
                        }
                        else
                            dt.Value = 1;

                        var kdt = new ApproximateDoubleElemnt();
                        var kd = 0d;
                        if (!String.IsNullOrEmpty(treeDocument.UnitPrice))
                        {
                            if (Double.TryParse(PrivizoFormating.VBReplaceNarrow(treeDocument.UnitPrice), out kd))
                                kdt.Value = kd;
                            else
                                kdt.Value = 0;
                        }
                        else
                            kdt.IsBlank = true;

                        var kkdt = new ApproximateDoubleElemnt();
                        var kkd = 0d;
                        if (!String.IsNullOrEmpty(treeDocument.Price))
                        {
                            if (Double.TryParse(PrivizoFormating.VBReplaceNarrow(treeDocument.Price), out kkd))
                                kkdt.Value = kkd;
                            else
                                kkdt.Value = 0;
                        }
                        else
                            kkdt.IsBlank = true;


                        // 経費範囲タブで定義されている工事名に一致するタイトル名称情報が含まれる工程（転載対象）のみを取得
                        if (beforeData.PriceTables != null && beforeData.PriceTables.Any() &&
                            beforeData.ExpenseInformationByConstructionSites != null && beforeData.ExpenseInformationByConstructionSites.ExpensesInformationByConstructionSiteItems.Any() &&
                            PrivizoFormating.ReplacePrivizoFormatStringEx(treeDocument.Name).Contains(ConverterConf.DirectProductionCostsWord) == false)
                        {
                            // Reached only when price tables and expense items exist and the
                            // normalized name lacks DirectProductionCostsWord. The loop below
                            // removes every DesignTitle from the name, so a name made of a design
                            // title plus the direct construction price word reduces to that word
                            // alone.
                            var treeDocumentNameEx = PrivizoFormating.ReplacePrivizoFormatStringEx(treeDocument.Name);

                            // Only items with a construction name take part. Replace removes every
                            // occurrence of each design title, applied in item order to the
                            // accumulated string.
                            foreach (var convetargetDesignName in beforeData.ExpenseInformationByConstructionSites.ExpensesInformationByConstructionSiteItems.Where(x => !String.IsNullOrEmpty(x.ConstructionName)))
                            {
                                treeDocumentNameEx = treeDocumentNameEx.Replace(convetargetDesignName.DesignTitle, String.Empty);
                            }

                            // An exact match marks the area's direct construction price line: it
                            // becomes a level-0 row followed by the candidate price tables the
                            // tree does not match. Any other name takes the else path, which
                            // reprints only the tables matching this entry itself.
                            if (treeDocumentNameEx == ConverterConf.DirectConstructionPriceWord)
                            {
                                // The entry is added before its tables, so the reprinted rows that
                                // follow receive higher dummy line numbers.
                                uchiwakeDatas.Add(new UchiwakeEntity(originalPath, treeDocument.Page, dummyLineCount++, treeDocument.PageLineNumber, new LineInformationEntity(LineInformationType.None), 0,
                                                                     keihitaisyouryouiki,
                                                                     treeDocument.Name.ReplacePrivizoFormatString(),
                                                                     treeDocument.StandardName.ReplacePrivizoFormatString(),
                                                                     null,
                                                                     null,
                                                                     null,
                                                                     !String.IsNullOrEmpty(treeDocument.QuantityUnit) ? treeDocument.QuantityUnit.ReplacePrivizoFormatString() : "式",
                                                                     dt,
                                                                     kdt,
                                                                     kkdt,
                                                                     String.Join(string.Empty, treeDocument.Summaries).ReplacePrivizoFormatStringEx(),
                                                                     uchiwakeKeikaku));

                                // 価格情報テーブルから統合業務のタイトルページ情報に該当するものを取り出す
                                var addCandidatePriceTables = beforeData.PriceTables.Where(x => PrivizoFormating.ReplacePrivizoFormatStringEx(x.Title.TitleStackKindText).Contains(ConverterConf.TitleStackKindWord1) &&
                                                                                   !String.IsNullOrEmpty(x.Title.TitleName) &&
                                                                                   IsExpenseInformationTooltipOutput(x.Title.Page, keihitaisyouryouiki));

                                // Candidate tables need a TitleStackKindText containing
                                // TitleStackKindWord1, a non-empty TitleName, and a passing
                                // IsExpenseInformationTooltipOutput for this area number. The
                                // comparison set leaves out the current entry and any entry whose
                                // raw name contains an ExpenseAreaNameWords entry or whose
                                // normalized summaries contain an ExpenseAreaSummariesWords entry.
                                // Both queries are deferred and run again on each enumeration.
                                var searchTredDocumentsExceptMeAndSummaryAndNlev0 = readTreeDocumentElements.Where(x =>
                                                                                 x != treeDocument &&                  // 自身を除く
                                                                                 !(ConverterConf.ExpenseAreaNameWords.Any(y => x.Name.Contains(y)) ||
                                                                                    ConverterConf.ExpenseAreaSummariesWords.Any(y => PrivizoFormating.ReplacePrivizoFormatStringEx(String.Join(String.Empty, x.Summaries)).Contains(y))));  // サマリを除く

                                // 除外対象を選定した結果
                                var exceptPriceTables = new List<LorrimexKendoKigyotyoPriceTableEntity>();

                                // 追加候補を１つづつ存在確認する
                                foreach (var addCandidatePriceTable in addCandidatePriceTables)
                                {
                                    // 存在判定
                                    var isExistance = false;

                                    // 工事名を除外
                                    foreach (var treeDocument1 in searchTredDocumentsExceptMeAndSummaryAndNlev0)
                                    {
                                        // The other entry's name gets the same normalization and
                                        // design-title removal as the current entry before it is
                                        // compared.
                                        var treeDocumentName = PrivizoFormating.ReplacePrivizoFormatStringEx(treeDocument1.Name);
                                        // Items without a construction name are skipped here too,
                                        // the same filter used when the current entry's name was
                                        // stripped.
                                        foreach (var convetargetDesignName in beforeData.ExpenseInformationByConstructionSites.ExpensesInformationByConstructionSiteItems.Where(x => !String.IsNullOrEmpty(x.ConstructionName)))
                                        {
                                            treeDocumentName = treeDocumentName.Replace(convetargetDesignName.DesignTitle, String.Empty);
                                        }

                                        isExistance = JudgeCoincide(treeDocumentName, addCandidatePriceTable.Title.TitleName);
                                    }

                                    // ツリー情報に見つからない価格情報テーブルを転載対象とする
                                    if (isExistance == false &&
                                        searchTredDocumentsExceptMeAndSummaryAndNlev0.Any(x => JudgeCoincide(PrivizoFormating.ReplacePrivizoFormatStringEx(x.Name), addCandidatePriceTable.Title.TitleName)) == false)
                                        exceptPriceTables.Add(addCandidatePriceTable);
                                }
                                // Tables that JudgeCoincide fails to match against the other
                                // entries' names are reprinted in candidate order, each under the
                                // current entry.
                                foreach (var item in exceptPriceTables)
                                {
                                    // ツリー情報に見つからなかった価格情報テーブルのタイトルを転載する
                                    var addTitleNumberCode = item.Title.TitleNumberCode.FromTheBeginningNumbers() ?? 0;
                                    // FromTheBeginningNumbers on TitleNumberCode, or 0 when it
                                    // yields null, is zero-padded to four digits: 12 gives "0012"
                                    // and null gives "0000". The padded text is appended to
                                    // TreeDocumentSummaryPrefixWord to form the row's summary, and
                                    // numbers above 9999 keep all their digits.
                                    var addNumberStr = addTitleNumberCode.ToString("0000");

                                    // Reprinted rows are level 1 and take the current entry's
                                    // page, page line and heading list. They have an empty
                                    // standard name, unit "式", quantity 1, and explicit zero unit
                                    // price and amount rather than blank elements.
                                    uchiwakeDatas.Add(new UchiwakeEntity(originalPath, treeDocument.Page, dummyLineCount++, treeDocument.PageLineNumber, new LineInformationEntity(LineInformationType.None), 1,
                                                                         keihitaisyouryouiki,
                                                                         item.Title.TitleName.ReplacePrivizoFormatString(),
                                                                         string.Empty,
                                                                         null,
                                                                         null,
                                                                         null,
                                                                         "式",
                                                                         new ApproximateDoubleElemnt(1),
                                                                         new ApproximateDoubleElemnt(0),
                                                                         new ApproximateDoubleElemnt(0),
                                                                         (ConverterConf.TreeDocumentSummaryPrefixWord + addNumberStr).ReplacePrivizoFormatStringEx(), uchiwakeKeikaku
                                                                         ));
                                }
                            }
                            // 該当しない場合は自身の工程は例外処理として転載する
                            else
                            {
                                // A table qualifies under the same three conditions as the
                                // candidates above, plus JudgeCoincide against this entry's
                                // stripped name, so only tables matching this entry are reprinted.
                                var exceptionPriceTables = beforeData.PriceTables.Where(x => PrivizoFormating.ReplacePrivizoFormatStringEx(x.Title.TitleStackKindText).Contains(ConverterConf.TitleStackKindWord1) &&
                                                                                              !String.IsNullOrEmpty(x.Title.TitleName) &&
                                                                                              IsExpenseInformationTooltipOutput(x.Title.Page, keihitaisyouryouiki) &&
                                                                                              JudgeCoincide(treeDocumentNameEx, x.Title.TitleName));
                                // The entry gets a row only when at least one table matches;
                                // otherwise it produces no row but is still counted below.
                                if (exceptionPriceTables.Any())
                                {
                                    uchiwakeDatas.Add(new UchiwakeEntity(originalPath, treeDocument.Page, dummyLineCount++, treeDocument.PageLineNumber, new LineInformationEntity(LineInformationType.None), 0,
                                                                         keihitaisyouryouiki,
                                                                         treeDocument.Name.ReplacePrivizoFormatString(),
                                                                         treeDocument.StandardName.ReplacePrivizoFormatString(),
                                                                         null,
                                                                         null,
                                                                         null,
                                                                         !String.IsNullOrEmpty(treeDocument.QuantityUnit) ? treeDocument.QuantityUnit.ReplacePrivizoFormatString() : "式",
                                                                         dt,
                                                                         kdt,
                                                                         kkdt,
                                                                         String.Join(string.Empty, treeDocument.Summaries).ReplacePrivizoFormatStringEx(), uchiwakeKeikaku));
                                }

                                // Each matching table follows the entry as a level-1 row with the
                                // same four-digit number summary as in the direct construction
                                // price case.
                                foreach (var item in exceptionPriceTables)
                                {
                                    var addTitleNumberCode = item.Title.TitleNumberCode.FromTheBeginningNumbers() ?? 0;
                                    var addNumberStr = addTitleNumberCode.ToString("0000");

                                    uchiwakeDatas.Add(new UchiwakeEntity(originalPath, treeDocument.Page, dummyLineCount++, treeDocument.PageLineNumber, new LineInformationEntity(LineInformationType.None), 1,
                                                                         keihitaisyouryouiki,
                                                                         item.Title.TitleName.ReplacePrivizoFormatString(),
                                                                         string.Empty,
                                                                         null,
                                                                         null,
                                                                         null,
                                                                         "式",
                                                                         new ApproximateDoubleElemnt(1),
                                                                         new ApproximateDoubleElemnt(0),
                                                                         new ApproximateDoubleElemnt(0),
                                                                         (ConverterConf.TreeDocumentSummaryPrefixWord + addNumberStr).ReplacePrivizoFormatStringEx(), uchiwakeKeikaku
                                                                         ));
                                }
                            }
                        }
                        // The count rises once for each non-summary entry in this branch, however
                        // many rows it produced. An entry that fails the price-table and
                        // expense-item check adds no row but is still counted.
                        SuccessConvertPoint++;
                    }
                }
            }

            // Rows are published in the order they were added; nothing here sorts them by page or
            // line.
            UchiwakeDatas = uchiwakeDatas;
        }

        /// <summary>
        /// 経費範囲毎の最初のツリー情報総合計行番号を取得
        /// </summary>
        /// <param name="readTreeDocumentElements">ツリー文書情報</param>
        /// <returns>総合計行番号の最小値</returns>
        private int GetFirstExpenseAreaTotalLineNumber(IEnumerable<LorrimexKendoKigyotyoTreeDocumentEntity> readTreeDocumentElements)
        {
            // 名称が「経費範囲開始」から始まるもの、またはサマリらしき名称が含まれるものから総合計行番号の最小値を取得（=経費範囲開始より後はどの経費範囲の明細も含まない）
            return readTreeDocumentElements.Where(x => (!String.IsNullOrEmpty(x.Name) && ConverterConf.ExpenseAreaNameWords.Any(y => x.Name.Contains(y))) ||
                                                       (!String.IsNullOrEmpty(String.Join(String.Empty, x.Summaries)) && ConverterConf.ExpenseAreaSummariesWords.Any(y => PrivizoFormating.ReplacePrivizoFormatStringEx(String.Join(String.Empty, x.Summaries)).Contains(y))))
                                           .Min(x => x.TotalLineNumber);
        }

        /// <summary>
        /// 統合業務のタイトルページ情報と価格情報テーブルのタイトル情報の名称が一致するかどうかを判定する。
        /// </summary>
        /// <param name="treeDocumentName">ツリー文書情報のタイトル名称情報</param>
        /// <param name="titleName">価格情報テーブルのタイトル情報の名称</param>
        /// <returns>一致する場合はtrue</returns>
        internal static bool JudgeCoincide(string treeDocumentName, string titleName)
        {
            // 転載対象とする情報の名称が品番等の記載によって異なる可能性があるため、名称に一致する数字のみを伏せて判定するための対応
            // 伏せる条件を厳密に作ると難しくなってくるため、「名称を数字で伏せて判定に使う」という部分で徹した実装を行う
            if (treeDocumentName.Contains(titleName.ReplacePrivizoFormatStringEx().RemoveOnlyTheNumbers()))
                return true;

            // 価格タイトルに不要文字を除いたとしても反映したくない文字列があるためこのケースは対応
            if (titleName.ReplacePrivizoFormatStringEx().Contains(treeDocumentName))
                return true;

            // ガードレールの種類でかっこ書きで記載されることがある。
            if (!String.IsNullOrEmpty(titleName.ReplacePrivizoFormatStringEx().GetContentsInKakko()) &&
                        treeDocumentName.Contains(titleName.ReplacePrivizoFormatStringEx().GetContentsInKakko()))
                return true;

            // None of the three tests matched. The first checks whether the tree name contains the
            // normalized title after RemoveOnlyTheNumbers. The second checks whether the
            // normalized title contains the tree name. The third checks whether the tree name
            // contains the non-empty GetContentsInKakko result of the normalized title.
            return false;
        }
    }
}
