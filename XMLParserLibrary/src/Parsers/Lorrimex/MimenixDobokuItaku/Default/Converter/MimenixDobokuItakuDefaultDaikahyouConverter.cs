/*
 * Turns an array of parsed price-table documents into DaikahyouEntity items. All the work happens
 * inside the constructor, so DaikahyouDatas and SuccessConvertPoint are complete once it returns.
 * Each document yields one title entity and one grid-contents entity: the title entity is built
 * from the title element plus a total amount and preset unit price picked out of special grid
 * rows, and the grid-contents entity holds the converted rows, condition settings and branch
 * numbers. Patterns and words from MimenixDobokuItakuConverterConf decide how each row is
 * classified and parsed. After conversion, documents with matching title keys are merged into the
 * first one seen, keeping first-seen order.
 */
using Privizo.Common.Format;
using Privizo.Elements;
using Privizo.Types;
using System;
using System.Linq;
using System.Collections.Generic;
using XMLParserLibrary.Elements;
using XMLParserLibrary.Entities;
using XMLParserLibrary.Interfaces;
using XMLParserLibrary.Parsers.Common;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Entities;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Converter;
using System.Text.RegularExpressions;

namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Default.Converter
{
    /// <summary>
    /// 横浜市ドボク工事___取り込みExcelの大項目情報データを
    /// 取り込みExcel大項目情報データに変換するクラス
    /// </summary>
    internal class MimenixDobokuItakuDefaultDaikahyouConverter : IDefaultDataConverter
    {
        /// <summary>
        /// Json設定情報を取得
        /// </summary>
        private MimenixDobokuItakuConverterConf ConverterConf { get; } = new MimenixDobokuItakuConverterConf();

        /// <summary>
        /// 変換成功箇所
        /// </summary>
        public int SuccessConvertPoint { get; private set; }

        /// <summary>
        /// 大項目情報データ
        /// </summary>
        public IEnumerable<DaikahyouEntity> DaikahyouDatas { get; private set; }

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="originalPath">取り込みファイルパス</param>
        /// <param name="priceTableDocumentElements">横浜市品確単価表PDF大項目書 データ</param>
        internal MimenixDobokuItakuDefaultDaikahyouConverter(
            string originalPath,
            MimenixDobokuPriceTableDocumentEntity[] priceTableDocumentElements
            )
        {
            // Collects the final merged result. It is assigned to DaikahyouDatas both on the early
            // exit and at the end, so a finished constructor always leaves a list there rather
            // than null.
            var daikahyouEntities = new List<DaikahyouEntity>();

            /* =========================
             * 取り込みデータなしチェック
             * ========================= */
            if ((priceTableDocumentElements == null) ||
                (ConverterConf == null))
            {
                // With no input the result is an empty list and SuccessConvertPoint stays 0. An
                // empty but non-null array reaches the same result through the loops below,
                // without this exit.
                DaikahyouDatas = daikahyouEntities;
                return;
            }

            // 変換データ
            var convertDaikahyouDatas = new List<DaikahyouEntity>();

            // 表題からページごとの現行TBの大項目No
            int count = 0;
            // count numbers every document from 1 across the whole array. titlePage and titleCount
            // number documents within a run of the same TitlePage. The first document always gets
            // titleCount 1: either its page differs from 0 and the counter resets, or it equals 0
            // and the counter rises from 0 to 1.
            int titlePage = 0;
            int titleCount = 0;

            foreach (var daikahyouElement in priceTableDocumentElements)
            {
                // 表題からページごと現行TBの大項目No
                count++;

                // The page is compared only with the previous document's page. Pages 3, 3, 4 give
                // titleCount 1, 2, 1, while pages 3, 4, 3 give 1, 1, 1, because returning to page
                // 3 starts a new run.
                if (daikahyouElement.PriceTableTitleElement.TitlePage != titlePage)
                {
                    // Remembering the new page here is what lets the next document with the same
                    // page continue the run instead of restarting it.
                    titlePage = daikahyouElement.PriceTableTitleElement.TitlePage;
                    titleCount = 1;
                }
                else
                {
                    // Same page as the previous document, so this document takes the next position
                    // in the run.
                    titleCount++;
                }

                /* ====================
                 * 経費・日当夜間割増率
                 * ==================== */
                var attachKanrikuInformationeEntity
                    = new AttachKanrikuInformationEntity(false, string.Empty);

                // These are title-level values filled from special grid rows below: doubleElemnt
                // takes the total-amount row and presetTankaValue takes the unit-price row. Both
                // keep their defaults when the document has no such row. They are created per
                // document so nothing carries over from the previous one.
                var doubleElemnt = new ApproximateDoubleElemnt();
                double? presetTankaValue = null;

                // タイトル欄 経費区分・昼夜間区分
                var titleHeaderExpenseKindOrDayAndNightRate = PrivizoFormating.ReplacePrivizoFormatStringEx(daikahyouElement.PriceTableTitleElement.TitleHeaderExpenseKindOrDayAndNightDivision);

                // Only a non-empty header matching the aggregate pattern replaces the default
                // (false, empty) management info. Otherwise the title keeps the default and no
                // point is counted for the header.
                if (
                    !string.IsNullOrEmpty(titleHeaderExpenseKindOrDayAndNightRate) &&
                    Regex.IsMatch(titleHeaderExpenseKindOrDayAndNightRate, ConverterConf.TitleHeaderExpenseKindAggregateRegexPattern)
                   )
                {
                    // The stored text is the formatted header, not the raw
                    // TitleHeaderExpenseKindOrDayAndNightDivision value.
                    attachKanrikuInformationeEntity
                        = new AttachKanrikuInformationEntity(
                                          true,
                                          titleHeaderExpenseKindOrDayAndNightRate
                                 );

                    // SuccessConvertPoint counts each converted piece: this header, the grid rows
                    // handled below (the unit-price row only when it has a price), each condition,
                    // each branch number and finally the document itself.
                    SuccessConvertPoint++;
                }
                //gridcontentsCore
                #region コア_Contents

                var gridcontentsCoreEntities
                    = new List<GridContentsCoreEntity>();

                // Each row is classified by the first test it passes, in this order: total-amount
                // row, unit-price row, memo row, otherwise a regular row. Only memo and regular
                // rows become GridContentsCoreEntity items; the first two only set the title-level
                // values prepared above.
                foreach (var gridContentsElement in daikahyouElement.GridContentsElement.GridContentsCoreElements)
                {
                    /* ==================
                     * 工事費内訳書_金額
                     * ================== */
                    var titleGoukeikingakuInMeisai = PrivizoFormating.ReplaceSpace(gridContentsElement.Name);
                    // The total-amount row is found by exact equality between the row name after
                    // ReplaceSpace and the configured word after ReplacePrivizoFormatStringEx. If
                    // several rows match, each one writes into the same doubleElemnt, so the last
                    // row's value is the one kept.
                    if (titleGoukeikingakuInMeisai == PrivizoFormating.ReplacePrivizoFormatStringEx(ConverterConf.TitleGoukeikingakuInMeisaiWord))
                    {
                        double value_out = 0;
                        // 外数
                        if (!string.IsNullOrEmpty(gridContentsElement.Price))
                        {
                            // A price matching GaisanWord is marked approximate, and only the
                            // matched part of the text is parsed, not the whole column.
                            if (Regex.IsMatch(gridContentsElement.Price, ConverterConf.GaisanWord))
                            {
                                // The regex is run a second time to get the matched text; the
                                // number comes from that text after VBReplaceNarrow.
                                if (double.TryParse(
                                        PrivizoFormating.VBReplaceNarrow(
                                            Regex.Match(gridContentsElement.Price, ConverterConf.GaisanWord).Value),
                                            out value_out)
                                )
                                {
                                    // Both the flag and the parsed value come from the same
                                    // matched text, so an approximate price of, say, matched text
                                    // "150" stores Value 150 with IsApproximate true.
                                    doubleElemnt.IsApproximate = true;
                                    doubleElemnt.Value = value_out;
                                }
                                else
                                {
                                    // If the matched part does not parse, the value becomes 0 but
                                    // the approximate flag is still set, so the row still reads as
                                    // approximate.
                                    doubleElemnt.IsApproximate = true;
                                    doubleElemnt.Value = 0;
                                }
                            }
                            else if (double.TryParse(
                                      PrivizoFormating.VBReplaceNarrow(gridContentsElement.Price),
                                      out value_out))
                            {
                                // A plain price with no GaisanWord match is parsed whole and keeps
                                // IsApproximate at its default.
                                doubleElemnt.Value = value_out;
                            }
                            else
                            {
                                // Unreadable plain text becomes 0 without being marked blank or
                                // approximate, so it cannot be told apart from a real zero after
                                // this point.
                                doubleElemnt.Value = 0;
                            }
                        }
                        else
                        {
                            // Only an empty or null price is marked blank. That keeps an empty
                            // column distinct from one whose text parsed to 0.
                            doubleElemnt.IsBlank = true;
                        }
                        // Counted whether the price parsed, fell back to 0 or was blank.
                        SuccessConvertPoint++;
                    }
                    /* ===============
                     * 工事費内訳書_単価
                     * =============== */
                    else if (PrivizoFormating.ReplaceSpace(gridContentsElement.UnitPrice) == PrivizoFormating.ReplacePrivizoFormatStringEx(ConverterConf.TitleTankaInMeisaiWord))
                    {
                        // This branch tests the UnitPrice column, not the name, against the
                        // configured word, and reads the amount from the Price column. An empty
                        // price leaves presetTankaValue null and counts no point.
                        if (!string.IsNullOrEmpty(gridContentsElement.Price))
                        {
                            // Text that does not parse becomes 0, as in the other columns. A
                            // later matching row in the same document overwrites the value.
                            presetTankaValue = new double?(double.TryParse(PrivizoFormating.VBReplaceNarrow(gridContentsElement.Price), out double tankaOut) ? tankaOut : 0);
                            SuccessConvertPoint++;
                        }
                    }
                    //メモ行//加減単価
                    else if (!string.IsNullOrEmpty(titleGoukeikingakuInMeisai) &&
                              Regex.IsMatch(titleGoukeikingakuInMeisai, ConverterConf.MemogyoWord) &&
                                            string.IsNullOrEmpty(gridContentsElement.QuantityUnit) &&
                                            string.IsNullOrEmpty(gridContentsElement.Quantity) &&
                                            string.IsNullOrEmpty(gridContentsElement.UnitPrice)
                            )
                    {
                        //条件
                        var conditionnameList = new List<PDFConditionEntity>();
                        // Memo rows need a name matching MemogyoWord and empty unit, quantity and
                        // unit-price columns. Their conditions are still converted, one
                        // PDFConditionEntity per entry in NameSpaceConditions, keeping the
                        // entries' order.
                        foreach (var nsc in gridContentsElement.NameSpaceConditions)
                        {
                            string condition = nsc;
                            bool enableNumberInput = false;
                            // An entry matching IsRealNumberInputWord is cut down to the matched
                            // part and flagged as accepting numeric input. Other entries,
                            // including null or empty ones, are kept as they are with the flag
                            // off.
                            if (
                                !string.IsNullOrEmpty(nsc) &&
                                Regex.IsMatch(nsc, ConverterConf.IsRealNumberInputWord)
                            )
                            {
                                // Only the first match is kept, so any text around the
                                // numeric-input part is dropped from the stored condition.
                                condition = Regex.Match(nsc, ConverterConf.IsRealNumberInputWord).Value;
                                enableNumberInput = true;
                            }

                            // Row conditions leave code, name and input value empty. The fifth
                            // argument is true only when the condition text, after any cut above,
                            // is exactly "@".
                            conditionnameList.Add(new PDFConditionEntity(
                                                        string.Empty,
                                                        string.Empty,
                                                        string.Empty,
                                                        condition,
                                                        condition == "@",
                                                        enableNumberInput
                                                        )
                                                  );
                        }


                        // Memo rows carry no numbers: quantity, unit price and price are fresh
                        // ApproximateDoubleElemnt(0, false, true) values and the line type is
                        // Memogyo. The stored name is the raw Name, not the space-stripped text
                        // used for matching. Reference number, serial number, summaries and
                        // correction info are all empty.
                        gridcontentsCoreEntities.Add(

                            new GridContentsCoreEntity(
                           /* ===============
                            * ファイル情報
                            * =============== */
                             originalPath,
                             gridContentsElement.Page,
                             gridContentsElement.LineNumber,

                            /* ===============
                             * 行情報
                             * =============== */
                            new LineInformationEntity(
                                LineInformationType.Memogyo,
                                 null,
                                 null
                                ),

                            /* ===============
                             * 整理番号
                             * =============== */
                            string.Empty,

                            /* ===============
                             * 整理番号補正情報
                             * =============== */
                            new AttachConfirmHoseiInformation(),

                            /* ===============
                             * 歩掛管理情報
                             * =============== */
                            new List<AttachKanrikuInformationEntity>(),

                            /* ===============
                             * 工事費内訳書_名称
                             * =============== */
                            gridContentsElement.NameSpaceCode,

                            gridContentsElement.Name,

                            /* ===============
                             * 工事費内訳書_名称任意摘要名称
                             * =============== */
                            string.Empty,

                            /* ===============
                             * 工事費内訳書_名称任意摘要の条件設定名称
                             * =============== */
                            conditionnameList,

                            /* ===============
                             * 工事費内訳書_数量単位
                             * =============== */
                            gridContentsElement.QuantityUnit,

                            /* ===============
                             * 工事費内訳書_数量
                             * =============== */
                            new ApproximateDoubleElemnt(0, false, true),

                            /* ===============
                             * 工事費内訳書_単価
                             * =============== */
                            new ApproximateDoubleElemnt(0, false, true),

                            /* ===============
                             * 工事費内訳書_価格
                             * =============== */
                            new ApproximateDoubleElemnt(0, false, true),

                            /* ===============
                             * 工事費内訳書_摘要行
                             * =============== */
                            new List<string>(),

                            /* ===============
                             * 工事費内訳書_削除行表示摘
                             * =============== */
                            new List<int>(),

                            /* ===============
                             * 工事費内訳書_シリアルNo
                             * =============== */
                            string.Empty,

                            /* ===============
                             * 工事費内訳書_単価補正情報
                             * =============== */
                            new AttachTankaHoseiInformationEntity(),

                            /* ===============
                             * 工事費内訳書_登録単価情報
                             * =============== */
                             new List<UsedTourokutankaInformationEntity>()
                            )
                        );

                        // One point per memo row, regardless of how many conditions it had.
                        SuccessConvertPoint++;
                    }

                    /* ===================
                     * 工事費内訳書//それ以外
                     * =================== */
                    else
                    {
                        // Regular rows start with fresh values for every field so nothing carries
                        // over between rows. The line type stays Default unless a syozappi word or
                        // mark is found below.
                        var quantity = new ApproximateDoubleElemnt();
                        var unitPrice = new ApproximateDoubleElemnt();
                        var price = new ApproximateDoubleElemnt();

                        var nameSpaceCode = string.Empty;

                        var lineInformationEntity = new LineInformationEntity(
                                                        LineInformationType.Default,
                                                        null,
                                                        null
                                                            );

                        var attachConfirmHoseiInformation = new AttachConfirmHoseiInformation();

                        var attachKanrikuInformationEntities = new List<AttachKanrikuInformationEntity>();
                        var deletedSummaryLines = new List<int>();
                        // summaryLines is a copy of the row's summaries that the syozappi helpers
                        // may replace with adjusted lists.
                        var summaryLines = gridContentsElement.Summaries.ToList();

                        var outName = string.Empty;

                        #region  1行目＆2行目
                        // contentsNameLine1 starts as the space-stripped name. The syozappi
                        // helpers and the adjustment-factor step may replace it, and whatever it
                        // holds at the end is stored as the row name.
                        string contentsNameLine1 = titleGoukeikingakuInMeisai; // 1行目

                        //諸雑費（丸め・率）
                        if (!string.IsNullOrEmpty(contentsNameLine1) && contentsNameLine1.Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(ConverterConf.SyozappiMarumeWord)))
                        {
                            //丸め
                            int? syozappiGyou = null;
                            (int? syozappiGyou, string contentsName) ret
                                = ConverterUtility.GetKeisanyoSyozappiSyuukeiMark_Name(
                                                    contentsNameLine1,
                                                    ConverterConf.SyozappiGyouKakuteiMark,
                                                    ConverterConf.SyozappiRituMark);

                            // The three syozappi branches are tried in order, so a name containing
                            // the marume word is handled here even if it also contains another
                            // syozappi word. The name helper returns the gyou and the name to keep
                            // using.
                            syozappiGyou = ret.syozappiGyou;
                            contentsNameLine1 = ret.contentsName;
                            // The summary helper runs only when there are summaries; otherwise
                            // summaryLines and syozappiGyou keep the state derived from the name.
                            if (summaryLines.Any())
                            {
                                var result = ConverterUtility.GetKeisanyoSyozappiSyuukeiMark_Summaries(
                                                            summaryLines,
                                                            ConverterConf.SyozappiGyouKakuteiMark,
                                                            ConverterConf.SyozappiRituMark);

                                // The helper's summaries replace the working list, which is later
                                // replaced again by the summary utility further down.
                                summaryLines = result.summaries;
                                if (result.syozappiGyou.HasValue)
                                {
                                    // A gyou found in the summaries overrides the one from the
                                    // name; a missing one leaves the name's value in place.
                                    syozappiGyou = result.syozappiGyou;
                                }
                            }

                            // Marume rows record only the gyou; the rate slot is null.
                            lineInformationEntity = new LineInformationEntity(
                                                        LineInformationType.Marume,
                                                        syozappiGyou, null);
                        }
                        else if (!string.IsNullOrEmpty(contentsNameLine1) && contentsNameLine1.Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(ConverterConf.SyozappiRituWord)))
                        {
                            //率
                            int? syozappiGyou = null;
                            // Ritu rows first run the same gyou extraction, then read the rate
                            // from the name that step returned.
                            double? syozappiRitu = null;
                            (int? syozappiGyou, string contentsName) ret
                                = ConverterUtility.GetKeisanyoSyozappiSyuukeiMark_Name(
                                                    contentsNameLine1,
                                                    ConverterConf.SyozappiGyouKakuteiMark,
                                                    ConverterConf.SyozappiRituMark);

                            syozappiGyou = ret.syozappiGyou;
                            contentsNameLine1 = ret.contentsName;
                            if (summaryLines.Any())
                            {
                                var result = ConverterUtility.GetKeisanyoSyozappiSyuukeiMark_Summaries(
                                                            summaryLines,
                                                            ConverterConf.SyozappiGyouKakuteiMark,
                                                            ConverterConf.SyozappiRituMark);

                                summaryLines = result.summaries;
                                if (result.syozappiGyou.HasValue)
                                {
                                    syozappiGyou = result.syozappiGyou;
                                }
                            }

                            (double? syozappiRitu, string contentsName) ret_2
                                = ConverterUtility.GetSyozappiRitu_Name(
                                                    contentsNameLine1,
                                                    ConverterConf.SyozappiRituMark,
                                                    ConverterConf.SyozappiRituUnitMark);

                            // Reading the rate after the gyou step means GetSyozappiRitu_Name
                            // receives the name as already returned by
                            // GetKeisanyoSyozappiSyuukeiMark_Name, not the original text.
                            contentsNameLine1 = ret_2.contentsName;
                            syozappiRitu = ret_2.syozappiRitu;
                            if (summaryLines.Any())
                            {
                                var result = ConverterUtility.GetSyozappiRitu_Summaries(
                                                 summaryLines,
                                                 ConverterConf.SyozappiRituMark,
                                                 ConverterConf.SyozappiRituUnitMark);

                                // As with the gyou, a rate found in the summaries replaces the one
                                // read from the name, and no rate there leaves the name's rate.
                                summaryLines = result.summaries;
                                if (result.syozappiRitu.HasValue)
                                {
                                    syozappiRitu = result.syozappiRitu;
                                }
                            }

                            // Ritu rows record both gyou and rate, and either can be null when
                            // neither name nor summaries supply it.
                            lineInformationEntity = new LineInformationEntity(
                                                            LineInformationType.Ritu,
                                                            syozappiGyou, syozappiRitu);
                        }
                        else if ((!string.IsNullOrEmpty(contentsNameLine1) &&
                                contentsNameLine1.Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(ConverterConf.SyozappiRituMarumeWord)))
                                || summaryLines.Any(x => x.Contains(ConverterConf.SyozappiGyouKakuteiMark)))
                        {
                            //率・率丸め
                            int? syozappiGyou = null;
                            // This branch is also entered when the name lacks every syozappi word,
                            // or is null or empty, but some summary line contains
                            // SyozappiGyouKakuteiMark. So the name helpers here may receive an
                            // empty or null contentsNameLine1.
                            double? syozappiRitu = null;
                            (int? syozappiGyou, string contentsName) ret
                                = ConverterUtility.GetKeisanyoSyozappiSyuukeiMark_Name(
                                                    contentsNameLine1,
                                                    ConverterConf.SyozappiGyouKakuteiMark,
                                                    ConverterConf.SyozappiRituMark);

                            syozappiGyou = ret.syozappiGyou;
                            contentsNameLine1 = ret.contentsName;
                            if (summaryLines.Any())
                            {
                                var result = ConverterUtility.GetKeisanyoSyozappiSyuukeiMark_Summaries(
                                                            summaryLines,
                                                            ConverterConf.SyozappiGyouKakuteiMark,
                                                            ConverterConf.SyozappiRituMark);
                                summaryLines = result.summaries;
                                if (result.syozappiGyou.HasValue)
                                {
                                    syozappiGyou = result.syozappiGyou;
                                }
                            }

                            (double? syozappiRitu, string contentsName) ret_2
                                = ConverterUtility.GetSyozappiRitu_Name(
                                                 contentsNameLine1,
                                                 ConverterConf.SyozappiRituMark,
                                                 ConverterConf.SyozappiRituUnitMark);


                            // The order is the same as in the ritu branch: gyou first, then rate,
                            // with each summary result overriding the name result.
                            contentsNameLine1 = ret_2.contentsName;
                            syozappiRitu = ret_2.syozappiRitu;

                            if (summaryLines.Any())
                            {
                                var result = ConverterUtility.GetSyozappiRitu_Summaries(
                                                             summaryLines,
                                                             ConverterConf.SyozappiRituMark,
                                                             ConverterConf.SyozappiRituUnitMark);

                                summaryLines = result.summaries;
                                if (result.syozappiRitu.HasValue)
                                {
                                    syozappiRitu = result.syozappiRitu;
                                }
                            }

                            // Only the line type differs from the ritu branch; gyou and rate are
                            // gathered the same way.
                            lineInformationEntity = new LineInformationEntity(
                                                            LineInformationType.RituOrRituMarume,
                                                            syozappiGyou,
                                                            syozappiRitu
                                                        );
                        }

                        // 1行目オフセット①
                        if (!string.IsNullOrEmpty(gridContentsElement.NameSpaceCode))
                        {
                            // A non-empty NameSpaceCode on the row takes priority. The code parsed
                            // from the summaries is used later only when this stays empty.
                            nameSpaceCode = gridContentsElement.NameSpaceCode;
                        }

                        // 1行目オフセット②
                        if (!string.IsNullOrEmpty(gridContentsElement.Quantity))
                        {
                            // Quantity, unit price and price follow the same rules as the
                            // total-amount row. A GaisanWord match is approximate and only the
                            // matched part is parsed, unreadable text becomes 0, and an empty
                            // column is marked blank.
                            if (Regex.IsMatch(gridContentsElement.Quantity, ConverterConf.GaisanWord))
                            {
                                if (double.TryParse(
                                        PrivizoFormating.VBReplaceNarrow(
                                            Regex.Match(gridContentsElement.Quantity, ConverterConf.GaisanWord).Value
                                            ),
                                        out double value_out)
                                )
                                {
                                    // For example, a quantity whose GaisanWord match parses keeps
                                    // that number and is flagged approximate. A match that does
                                    // not parse gives Value 0, still flagged approximate.
                                    quantity.IsApproximate = true;
                                    quantity.Value = value_out;
                                }
                                else
                                {
                                    quantity.IsApproximate = true;
                                    quantity.Value = 0;
                                }
                            }
                            else
                            {
                                if (double.TryParse(
                                        PrivizoFormating.VBReplaceNarrow(gridContentsElement.Quantity),
                                        out double value_out))
                                {
                                    // A plain quantity is parsed whole after VBReplaceNarrow.
                                    quantity.Value = value_out;
                                }
                                else
                                {
                                    quantity.Value = 0;
                                }
                            }
                        }
                        else
                        {
                            // Blank marks an empty quantity column, distinct from text that parsed
                            // to 0.
                            quantity.IsBlank = true;
                        }

                        // 1行目オフセット③
                        if (!string.IsNullOrEmpty(gridContentsElement.UnitPrice))
                        {
                            // Unit price uses the same three-way rule as quantity: approximate
                            // match, plain number or blank.
                            if (Regex.IsMatch(gridContentsElement.UnitPrice, ConverterConf.GaisanWord))
                            {
                                if (double.TryParse(
                                        PrivizoFormating.VBReplaceNarrow(
                                            Regex.Match(gridContentsElement.UnitPrice, ConverterConf.GaisanWord).Value), out double value_out))
                                {
                                    // The approximate flag is set whether or not the matched text
                                    // parses.
                                    unitPrice.IsApproximate = true;
                                    unitPrice.Value = value_out;
                                }
                                else
                                {
                                    unitPrice.IsApproximate = true;
                                    unitPrice.Value = 0;
                                }
                            }
                            else if (double.TryParse(
                                        PrivizoFormating.VBReplaceNarrow(gridContentsElement.UnitPrice),
                                        out double value_out))
                            {
                                unitPrice.Value = value_out;
                            }
                            else
                            {
                                unitPrice.Value = 0;
                            }
                        }
                        else
                        {
                            unitPrice.IsBlank = true;
                        }

                        // 1行目オフセット④
                        if (!string.IsNullOrEmpty(gridContentsElement.Price))
                        {
                            // Price uses the same rule again, independently of quantity and unit
                            // price, so each column can be approximate or blank on its own.
                            if (Regex.IsMatch(gridContentsElement.Price, ConverterConf.GaisanWord))
                            {
                                if (double.TryParse(
                                        PrivizoFormating.VBReplaceNarrow(
                                            Regex.Match(gridContentsElement.Price, ConverterConf.GaisanWord).Value),
                                        out double value_out))
                                {
                                    // As above, only the matched part of the price text is parsed.
                                    price.IsApproximate = true;
                                    price.Value = value_out;
                                }
                                else
                                {
                                    price.IsApproximate = true;
                                    price.Value = 0;
                                }
                            }
                            else if (double.TryParse(
                                        PrivizoFormating.VBReplaceNarrow(gridContentsElement.Price),
                                        out double value_out))
                            {
                                price.Value = value_out;
                            }
                            else
                            {
                                price.Value = 0;
                            }
                        }
                        else
                        {
                            price.IsBlank = true;
                        }
                        #endregion

                        #region 2行目
                        // The configured correction word is formatted the same way as the other
                        // configured words before the serial-number column is searched.
                        string checkString = PrivizoFormating.ReplacePrivizoFormatStringEx(ConverterConf.MeisaiHoseiWordInSerialNumber);

                        // 工事費内訳書 シリアルNo
                        if (
                            !string.IsNullOrEmpty(gridContentsElement.NameSpaceSerialNumber) &&
                            gridContentsElement.NameSpaceSerialNumber.Contains(checkString)
                        )
                        {
                            // Only the first occurrence of the word is used.
                            int checkStringIndex = gridContentsElement.NameSpaceSerialNumber.IndexOf(checkString);

                            //2行目前
                            outName = gridContentsElement.NameSpaceSerialNumber.Substring(0, checkStringIndex);
                            // outName takes the text before the word. correctionText takes
                            // everything from one character after the word's start, so exactly one
                            // character is skipped. For a serial number "12X3" with checkString
                            // "X", outName is "12" and correctionText is "3".
                            string correctionText = gridContentsElement.NameSpaceSerialNumber.Substring(checkStringIndex + 1);

                            //2行目後
                            attachConfirmHoseiInformation.ConfirmHoseiInformation = correctionText;

                            //係数部分追加（カッコ付き係数を抜きだす）
                            if (Regex.IsMatch(correctionText, ConverterConf.HoseiSplitWord))
                            {
                                // When correctionText matches HoseiSplitWord, the coefficient text
                                // from GetContentsInKakko is stored separately. correctionText is
                                // then split on the same pattern, and each piece becomes its own
                                // HoseiInformation.
                                attachConfirmHoseiInformation.ConfirmHoseiInformationCoefficient
                                    = PrivizoFormating.GetContentsInKakko(correctionText);

                                // Regex.Split can return empty pieces where the pattern matches at
                                // the start or end, and each piece, empty or not, is added below.
                                var targetWords = Regex.Split(correctionText, ConverterConf.HoseiSplitWord);

                                var detailInformation = new List<DetailHoseiInformation>();
                                //エスカレ情報
                                if (attachConfirmHoseiInformation.ConfirmHoseiInformationCoefficient == ConverterConf.CoefficientLinkWord)
                                {
                                    // The adjustment-factor details are taken only when all of
                                    // these hold: the coefficient equals CoefficientLinkWord, the
                                    // name contains that word, and all three labor-cost patterns
                                    // match the name.
                                    var adjustmentFactorIndex = contentsNameLine1.IndexOf(ConverterConf.CoefficientLinkWord);

                                    if (adjustmentFactorIndex >= 0 &&
                                        Regex.IsMatch(contentsNameLine1, ConverterConf.LaborCostAdjustmentFactorWord1) &&
                                        Regex.IsMatch(contentsNameLine1, ConverterConf.LaborCostAdjustmentFactorWord2) &&
                                        Regex.IsMatch(contentsNameLine1, ConverterConf.LaborCostAdjustmentFactorWord3))
                                    {

                                        // Each detail is the first match of its pattern in the
                                        // name, stored under the fixed labels "係数", "h1" and "h2"
                                        // in that order.
                                        var adjustmentFactor = Regex.Match(contentsNameLine1, ConverterConf.LaborCostAdjustmentFactorWord1).Value;
                                        detailInformation.Add(new DetailHoseiInformation("係数", adjustmentFactor));

                                        var adjustmentFactorKoB = Regex.Match(contentsNameLine1, ConverterConf.LaborCostAdjustmentFactorWord2).Value;
                                        detailInformation.Add(new DetailHoseiInformation("h1", adjustmentFactorKoB));

                                        var adjustmentFactorSa = Regex.Match(contentsNameLine1, ConverterConf.LaborCostAdjustmentFactorWord3).Value;
                                        detailInformation.Add(new DetailHoseiInformation("h2", adjustmentFactorSa));

                                        // Cutting the name at the link word drops the word and
                                        // everything after it. The stored row name then no longer
                                        // shows the factors that were moved into
                                        // detailInformation.
                                        contentsNameLine1 = contentsNameLine1.Substring(0, adjustmentFactorIndex);
                                    }
                                }
                                // Each split piece gets a HoseiInformation. When details were
                                // found, the same detailInformation list instance is attached to
                                // every piece; otherwise the pieces carry no details.
                                foreach (var targetWord in targetWords)
                                {
                                    if (detailInformation.Any())
                                    {
                                        attachConfirmHoseiInformation.HoseiInformations.Add(new HoseiInformation(
                                                                                              targetWord,
                                                                                              detailInformation,
                                                                                              false
                                                                                          ));
                                    }
                                    else
                                    {
                                        attachConfirmHoseiInformation.HoseiInformations.Add(new HoseiInformation(targetWord, false));
                                    }
                                }
                            }
                            else
                            {
                                // Without a split match, the whole correctionText becomes a single
                                // HoseiInformation, and the coefficient stays unset.
                                attachConfirmHoseiInformation.HoseiInformations.Add(new HoseiInformation(correctionText, false));
                            }

                            attachConfirmHoseiInformation.HoseiInformations = attachConfirmHoseiInformation.HoseiInformations.Distinct().ToList();
                        }
                        else
                        {
                            // Without the correction word, the whole serial-number text, which may
                            // be null or empty, becomes the row's reference number and no
                            // correction info is added here.
                            outName = gridContentsElement.NameSpaceSerialNumber;
                        }
                        #endregion

                        #region 管理・補正・条件（横浜用追加）・条件設定は外す・間接工事費・摘要欄除外行設定(見えなくした行）
                        //横浜用追加情報取得（摘要情報を渡して、パース)
                        var summaryInformations
                            = MimenixDobokuConverterUtility.GetSummaryInformations(
                                                        gridContentsElement.Summaries,
                                                        ConverterConf.SyozappiSyuukeiMark,
                                                        ConverterConf.SyozappiSyuukeiSplitMark,
                                                        ConverterConf.SummaryKanrikuRegexPattern,
                                                        ConverterConf.SummaryCodeWordRegexPattern,
                                                        ConverterConf.JapaneseRegexPattern,
                                                        ConverterConf.SummaryTankaHosei,
                                                        ConverterConf.SyozappiRituMark,
                                                        ConverterConf.SyozappiRituUnitMark,
                                                        ConverterConf.TankaHoseiDivisionMark
                                                   );

                        //管理
                        if (summaryInformations.kanrikuInformations.Any())
                        {
                            // GetSummaryInformations parses the row's original Summaries, not the
                            // adjusted summaryLines. It returns management info, correction info,
                            // a code, summary lines, the ints for hidden lines and unit-price
                            // correction info. Management entries are added to a list that starts
                            // empty for each regular row.
                            attachKanrikuInformationEntities.AddRange(summaryInformations.kanrikuInformations);
                            attachKanrikuInformationEntities = attachKanrikuInformationEntities.Distinct().ToList();
                        }

                        //補正
                        if (summaryInformations.confirmHoseiInformations.Any())
                        {
                            // Correction info from the summaries is added after any taken from the
                            // serial number, so both sources end up in one HoseiInformations list,
                            // serial-number entries first.
                            attachConfirmHoseiInformation.HoseiInformations.AddRange(summaryInformations.confirmHoseiInformations);
                            attachConfirmHoseiInformation.HoseiInformations = attachConfirmHoseiInformation.HoseiInformations.Distinct().ToList();
                        }

                        //条件
                        if (string.IsNullOrEmpty(nameSpaceCode) && !string.IsNullOrEmpty(summaryInformations.nameSpaceCode))
                        {
                            // The summary code fills nameSpaceCode only when the row's own
                            // NameSpaceCode was empty and the summary code is non-empty.
                            nameSpaceCode = summaryInformations.nameSpaceCode;
                        }

                        //条件設定
                        summaryLines = summaryInformations.summaryLines;

                        //見えなくした行
                        if (summaryInformations.deletedSummaryLines.Any())
                        {
                            // summaryLines was just replaced by the utility's lines, built from
                            // the original Summaries. So the list adjusted by the syozappi helpers
                            // is not what gets stored, and only the gyou and rate values survive
                            // from that step. The hidden-line list replaces the empty default only
                            // when the utility found some.
                            deletedSummaryLines = summaryInformations.deletedSummaryLines;
                        }

                        //条件
                        var conditionnameList = new List<PDFConditionEntity>();
                        // Conditions are converted exactly as for memo rows: a numeric-input match
                        // is cut and flagged, and "@" sets the fifth argument.
                        foreach (var nsc in gridContentsElement.NameSpaceConditions)
                        {
                            string condition = nsc;
                            bool enableNumberInput = false;
                            if (
                                !string.IsNullOrEmpty(nsc) &&
                                Regex.IsMatch(nsc, ConverterConf.IsRealNumberInputWord)
                            )
                            {
                                condition = Regex.Match(nsc, ConverterConf.IsRealNumberInputWord).Value;
                                enableNumberInput = true;
                            }

                            conditionnameList.Add(new PDFConditionEntity(
                                                        string.Empty,
                                                        string.Empty,
                                                        string.Empty,
                                                        condition,
                                                        condition == "@",
                                                        enableNumberInput
                                                        )
                                                  );
                        }
                        #endregion

                        // The raw NameSpaceCode goes to the name slot. nameSpaceCode, possibly
                        // filled from the summaries, goes to the slot labelled serial number. The
                        // unit-price correction info comes straight from the summary utility, and
                        // the name is contentsNameLine1 as adjusted above.
                        gridcontentsCoreEntities.Add(
                                new GridContentsCoreEntity(
                                    /* ===============
                                     * ファイル情報
                                     * =============== */
                                    originalPath,
                                    gridContentsElement.Page,
                                    gridContentsElement.LineNumber,

                                    /* ===============
                                     * 行情報
                                     * =============== */
                                    lineInformationEntity,

                                    /* ===============
                                     * 整理番号
                                     * =============== */
                                    outName,

                                    /* ===============
                                     * 整理番号補正情報
                                     * =============== */
                                    attachConfirmHoseiInformation,

                                    /* ===============
                                     * 歩掛管理情報
                                     * =============== */
                                    attachKanrikuInformationEntities,
                                    /* ===============
                                     * 工事費内訳書_名称
                                     * =============== */
                                    gridContentsElement.NameSpaceCode,
                                    contentsNameLine1,

                                    /* ===============
                                     * 工事費内訳書_名称任意摘要名称
                                     * =============== */
                                    string.Empty,

                                    /* ===============
                                     * 工事費内訳書_名称任意摘要の条件設定名称
                                     * =============== */
                                    conditionnameList,
                                    /* ===============
                                     * 工事費内訳書_数量単位 
                                     * =============== */
                                    gridContentsElement.QuantityUnit,

                                    /* ===============
                                     * 工事費内訳書_数量
                                     * =============== */
                                    quantity,

                                    /* ===============
                                     * 工事費内訳書_単価
                                     * =============== */
                                    unitPrice,

                                    /* ===============
                                     * 工事費内訳書_価格
                                     * =============== */
                                    price,

                                    /* ===============
                                     * 工事費内訳書_摘要行
                                     * =============== */
                                    summaryLines,

                                    /* ===============
                                     * 工事費内訳書_削除行表示摘
                                     * =============== */
                                    deletedSummaryLines,

                                    /* ===============
                                     * 工事費内訳書_シリアルNo
                                     * =============== */
                                    nameSpaceCode,

                                    /* ===============
                                     * 工事費内訳書_単価補正情報
                                     * =============== */
                                    summaryInformations.attachTankaHoseiInformationEntity,

                                    /* ===============
                                     * 工事費内訳書_登録単価情報
                                     * =============== */
                                    new List<UsedTourokutankaInformationEntity>()
                                )
                        );

                        // One point per regular row, no matter how many of its fields were blank
                        // or unparseable.
                        SuccessConvertPoint++;
                    }
                }
                #endregion

                /* =================
                 * 条件設定コア_Contents
                 * ================= */
                var pdfConditionEntities
                    = new List<PDFConditionEntity>();

                // Document-level conditions keep their code, name and input value. The same
                // numeric-input cut applies, but the skip flag compares with IsSkipWord instead of
                // "@".
                if (daikahyouElement.GridContentsElement.ConditionElements.Any())
                {
                    foreach (var conditionElement in daikahyouElement.GridContentsElement.ConditionElements)
                    {
                        string condition = conditionElement.ConditionValue;
                        bool enableNumberInput = false;
                        if (
                            !string.IsNullOrEmpty(condition) &&
                            Regex.IsMatch(condition, ConverterConf.IsRealNumberInputWord)
                        )
                        {
                            // Only the matched numeric-input text is stored as the condition, and
                            // the skip comparison below sees this cut text.
                            condition = Regex.Match(condition, ConverterConf.IsRealNumberInputWord).Value;
                            enableNumberInput = true;
                        }

                        pdfConditionEntities.Add(new PDFConditionEntity(
                                                    conditionElement.ConditionCode,
                                                    conditionElement.ConditionName,
                                                    conditionElement.ConditionInputValue,
                                                    condition,
                                                    condition == ConverterConf.IsSkipWord,
                                                    enableNumberInput)
                                                 );
                        // Each document-level condition counts one point.
                        SuccessConvertPoint++;
                    }
                }

                /* =================
                 * 枝番報コア_Contents
                 * ================= */
                var branchNumberEntities
                    = new List<BranchNumberEntity>();

                // Each branch number is copied as is and counted; an empty list adds nothing.
                if (daikahyouElement.GridContentsElement.BranchNumbersElements.Any())
                {
                    foreach (var branchNumberElement in daikahyouElement.GridContentsElement.BranchNumbersElements)
                    {
                        branchNumberEntities.Add(
                                 new BranchNumberEntity(branchNumberElement.BranchNumber)
                              );

                        SuccessConvertPoint++;
                    }
                }

                /* ===========================
                * 整理番号、整理番号欄名称取り出し
                * =========================== */
                var titleNumberCode = string.Empty;
                var gridTitleNameColumn = string.Empty;

                // A non-empty TitleCode goes to exactly one of two places: titleNumberCode when it
                // matches TitleNumberCodeRegexPattern, otherwise gridTitleNameColumn. An empty or
                // null code leaves both empty.
                if (
                    !string.IsNullOrEmpty(daikahyouElement.PriceTableTitleElement.TitleCode)
                )
                {
                    // 整理番号
                    if (
                        Regex.IsMatch(daikahyouElement.PriceTableTitleElement.TitleCode, ConverterConf.TitleNumberCodeRegexPattern)
                    )
                    {
                        titleNumberCode = daikahyouElement.PriceTableTitleElement.TitleCode;
                    }
                    // 整理番号欄名称
                    else
                    {
                        // A code that fails the pattern is kept whole as the column name, which
                        // also decides the stack kind computed next.
                        gridTitleNameColumn = daikahyouElement.PriceTableTitleElement.TitleCode;
                    }
                }

                // 下位区分
                var pdfTitleStackKind
                    = !string.IsNullOrEmpty(gridTitleNameColumn) &&
                        gridTitleNameColumn.Contains(ConverterConf.IsLowerClassificationWord) ?
                        PDFTitleStackKind.Number : PDFTitleStackKind.Default;

                // The stack kind is Number only when the column name contains
                // IsLowerClassificationWord, so a document whose code went to titleNumberCode
                // always gets Default.
                var isSekouhindanmat = false; // Mimenixの情報にないため、固定値
                // TitleSanteisu is parsed with double.TryParse under the current culture; null,
                // empty or unreadable text gives 0.
                double titleSantesisu = double.TryParse(daikahyouElement.PriceTableTitleElement.TitleSanteisu, out double outValue) ? outValue : 0;

                // count is the global index and titleCount the index within the page run. The
                // title-level total amount, preset unit price and header management info gathered
                // above are attached here, with a fresh empty correction info and -1 as the last
                // argument.
                var priceTableTitleEntity
                    = new PriceTableTitleEntity(
                            originalPath,
                            daikahyouElement.PriceTableTitleElement.TitlePage,
                            count,
                            titleCount,
                            titleNumberCode,
                            gridTitleNameColumn,
                            daikahyouElement.PriceTableTitleElement.TitleName,
                            string.Empty,
                            titleSantesisu,
                            daikahyouElement.PriceTableTitleElement.TitleQuantityUnit,
                            daikahyouElement.PriceTableTitleElement.TitleBranchNumber,
                            new AttachConfirmHoseiInformation(),
                            attachKanrikuInformationeEntity,
                            daikahyouElement.PriceTableTitleElement.TitleApplicableYearVersion,
                            doubleElemnt,
                            presetTankaValue,
                            pdfTitleStackKind,
                            isSekouhindanmat,
                            -1
                       );

                // The grid entity bundles this document's core rows, conditions and branch
                // numbers, each in the order they were read.
                var gridContentsEntity
                    = new GridContentsEntity(
                            gridcontentsCoreEntities,
                            pdfConditionEntities,
                            branchNumberEntities
                    );

                /* =================
                 * 大項目データ
                 * ================= */
                convertDaikahyouDatas.Add(new DaikahyouEntity(priceTableTitleEntity, gridContentsEntity));

                // One more point per document, so a document with no rows, conditions or branch
                // numbers still adds 1.
                SuccessConvertPoint++;
            }

            /* =================
             * 大項目データ整形
             * ================= */
            foreach (var daikahyouData in convertDaikahyouDatas)
            {
                // Documents match when title code, number code, name and branch number are all
                // equal. The search is a linear scan of the merged list, so the cost grows with
                // the number of distinct titles times the number of documents.
                var checkEntity
                    = daikahyouEntities
                            .Where(n => n.PriceTableTitleEntity.TitleCode == daikahyouData.PriceTableTitleEntity.TitleCode &&
                                        n.PriceTableTitleEntity.TitleNumberCode == daikahyouData.PriceTableTitleEntity.TitleNumberCode &&
                                        n.PriceTableTitleEntity.TitleName == daikahyouData.PriceTableTitleEntity.TitleName &&
                                        n.PriceTableTitleEntity.TitleBranchNumber == daikahyouData.PriceTableTitleEntity.TitleBranchNumber
                            )
                            .FirstOrDefault();

                if (checkEntity == null)
                {
                    // The first document with a given key is kept whole, including its title
                    // entity, and holds its place in first-seen order.
                    daikahyouEntities.Add(daikahyouData);
                    continue;
                }

                /* =================
                 * コアEntityチェック
                 * ================= */
                foreach (var checkCoreEntity in daikahyouData.GridContentsEntity.GridContentsCoreEntities)
                {
                    // Later matches contribute only their rows, conditions and branch numbers,
                    // handed in their original order to AddGridContentsCoreElements and its
                    // siblings on the first entity. Their own title entity, with its page, counts,
                    // total amount and preset unit price, is dropped. Documents A, B, A' give two
                    // items: A receiving A' contents, then B.
                    checkEntity.GridContentsEntity.AddGridContentsCoreElements(checkCoreEntity);
                }

                /* =================
                * 条件設定Entityチェック
                * ================= */
                foreach (var checkConditionEntity in daikahyouData.GridContentsEntity.ConditionEntities)
                {
                    // Conditions from the later document are passed to the kept entity after all
                    // of its rows have been passed.
                    checkEntity.GridContentsEntity.AddConditionElements(checkConditionEntity);
                }

                /* =================
                * 枝番報Entityチェック
                * ================= */
                foreach (var checkBranchNumberEntity in daikahyouData.GridContentsEntity.BranchNumbersEntities)
                {
                    // Branch numbers follow last, again one call per entry.
                    checkEntity.GridContentsEntity.AddBranchNumbersElements(checkBranchNumberEntity);
                }
            }
            // Merging changes neither SuccessConvertPoint nor the count and titleCount values
            // already stored in the kept title entities, so the points still reflect every
            // document before merging.
            DaikahyouDatas = daikahyouEntities;
        }
        #endregion
    }
}
