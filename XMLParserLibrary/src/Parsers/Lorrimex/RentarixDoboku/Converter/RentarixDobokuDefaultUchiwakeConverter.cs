/*
 * Builds breakdown rows (UchiwakeEntity) from the data lists and tree documents held by an
 * AHPDFXMLRentarixDobokuReader, doing all of its work inside the constructor and exposing the
 * rows, a success count and the data lists flagged as links. Rows are grouped by
 * KeihitaisyouryouikiWord. Within each group, the total line number of the first row matching the
 * configured expense-area words splits the rows into two parts: a leading detail part that keeps
 * each row's own level, and a later total part that is shifted up one level and filtered by link
 * checks. Data-list groups are converted first and their keys recorded, and the tree-document pass
 * then skips any group whose key was already used. Numeric cells are parsed the same way in every
 * branch, while summaries supply link words, hosei information and survey quantities.
 */
using Privizo.Common.Format;
using System;
using System.Collections.Generic;
using System.Linq;
using XMLParserLibrary.Elements;
using XMLParserLibrary.Entities;
using XMLParserLibrary.Parsers.Lorrimex.RentarixDoboku.Entities;
using XMLParserLibrary.Parsers.Lorrimex.RentarixDoboku.Reader;
using static XMLParserLibrary.Parsers.Lorrimex.RentarixDoboku.Converter.RentarixDobokuConverterUtility;

namespace XMLParserLibrary.Parsers.Lorrimex.RentarixDoboku.Converter
{
    /// <summary>
    /// 川崎市土木(既定)内訳形式変換クラス
    /// </summary>
    #region Lorrimex.RentarixDoboku.Converter.RentarixDobokuDefaultUchiwakeConverter
    internal class RentarixDobokuDefaultUchiwakeConverter
    {
        #region プロパティ

        /// <summary>
        /// 変換設定
        /// </summary>
        private RentarixDobokuConverterConf ConverterConf { get; }
            = new RentarixDobokuConverterConf();

        /// <summary>
        /// 変換の成功件数
        /// </summary>
        public int SuccessConvertPoint { get; private set; }

        /// <summary>
        /// 内訳データリスト
        /// </summary>
        public IEnumerable<UchiwakeEntity> UchiwakeDatas { get; private set; }

        /// <summary>
        /// リンクしたデータリスト
        /// </summary>
        public IEnumerable<RentarixDobokuDataList> LinkDataLists { get; private set; }
            = Enumerable.Empty<RentarixDobokuDataList>();

        #endregion //プロパティ

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="originalPath"></param>
        /// <param name="beforeData"></param>
        /// <param name="keihitaisyouryouikiList"></param>
        internal RentarixDobokuDefaultUchiwakeConverter(string originalPath,
            AHPDFXMLRentarixDobokuReader beforeData,
            Dictionary<string, int> keihitaisyouryouikiList)
        {
            // These accumulators are filled by both passes and assigned to the public properties
            // only at the very end, so UchiwakeDatas stays at its default until both passes have
            // finished.
            var uchiwakeDatas = new List<UchiwakeEntity>();
            var linkDataLists = new List<RentarixDobokuDataList>();
            // Every KeihitaisyouryouikiWord converted from data lists is recorded here. The
            // tree-document pass filters its groups against this list, so a key present in both
            // sources is taken from the data lists only.
            var dataListKeihitaisyouryouikiWords = new List<string>();

            #region データリスト

            // A null or empty DataLists skips this whole pass and leaves
            // dataListKeihitaisyouryouikiWords empty, so every tree-document group stays eligible.
            // Before grouping, rows are dropped if their Name is null, empty or whitespace-only,
            // or if IsDataListUchiwake returns false for them. IsNullOrWhiteSpace alone already
            // covers the empty case.
            if (beforeData.DataLists != null && beforeData.DataLists.Any())
            {
                //費目対象量域ごとに
                foreach (var keihitaisyouryouiki in beforeData.DataLists
                    .Where(x => !string.IsNullOrEmpty(x.Name) && !string.IsNullOrWhiteSpace(x.Name)
                    && IsDataListUchiwake(beforeData.DataLists, x, ConverterConf))
                    .GroupBy(x => x.KeihitaisyouryouikiWord))
                {
                    // Looks up the group's number in the caller's dictionary. A key missing from
                    // it yields -1, and that -1 is still passed to every entity of the group
                    // instead of skipping the group.
                    var keihitaisyouryouikiNo
                        = keihitaisyouryouikiList.ContainsKey(keihitaisyouryouiki.Key) ?
                        keihitaisyouryouikiList[keihitaisyouryouiki.Key] : -1;
                    // The key is recorded before any row is examined, so the tree-document pass
                    // skips this key even if every row of the group is filtered out below.
                    dataListKeihitaisyouryouikiWords.Add(keihitaisyouryouiki.Key);
                    // This is the boundary between the detail rows and the total section of the
                    // group, computed by the static utility with this converter's settings. Rows
                    // strictly before it go to the first branch, and the row at the boundary
                    // itself goes to the else branch.
                    var firstLineNumber = RentarixDobokuConverterUtility.GetFirstExpenseAreaTotalLineNumber(keihitaisyouryouiki, ConverterConf);
                    // Rows are walked in TotalLineNumber order, so entities of a group are added
                    // top to bottom. Because OrderBy is stable, that order survives inside each
                    // page after the final sort by Page.
                    foreach (var datalist in keihitaisyouryouiki.OrderBy(x => x.TotalLineNumber))
                    {
                        if (datalist.TotalLineNumber < firstLineNumber)
                        {
                            #region 明細の場合

                            //親階層が存在しないもので、子階層が存在しないものは対象外
                            if (datalist.Level != 0
                                || GetChildrenDataList(keihitaisyouryouiki, datalist).Any())
                            {
                                // Reached only for rows with a nonzero Level or with children
                                // found by GetChildrenDataList, so a level-0 row without children
                                // produces no entity and is not counted. A blank or unparsable
                                // quantity becomes 0 rather than blank, unlike unit price and
                                // price below.
                                var quantity = new ApproximateDoubleElemnt();
                                if (!string.IsNullOrEmpty(datalist.Quantity))
                                {
                                    // double.TryParse runs on the VBReplaceNarrow result using the
                                    // current culture and its default Float and AllowThousands
                                    // styles. For example, text such as 1,250.5 yields 1250.5
                                    // under a culture that uses comma grouping.
                                    if (double.TryParse(PrivizoFormating.VBReplaceNarrow(datalist.Quantity), out var parsedQuantity))
                                    {
                                        quantity.Value = parsedQuantity;
                                    }
                                    else
                                    {
                                        // An unparsable quantity is stored as 0, and the row is
                                        // still converted and counted like any other.
                                        quantity.Value = 0;
                                    }
                                }
                                else
                                {
                                    quantity.Value = 0;
                                }
                                // Unit price has three outcomes: the parsed value, 0 for
                                // unparsable text, and IsBlank for an empty cell, in which case
                                // Value is never assigned here.
                                var unitprice = new ApproximateDoubleElemnt();
                                if (!string.IsNullOrEmpty(datalist.UnitPrice))
                                {
                                    if (double.TryParse(PrivizoFormating.VBReplaceNarrow(datalist.UnitPrice), out var parsedUnitprice))
                                    {
                                        unitprice.Value = parsedUnitprice;
                                    }
                                    else
                                    {
                                        unitprice.Value = 0;
                                    }
                                }
                                else
                                {
                                    unitprice.IsBlank = true;
                                }

                                // Price follows the same three-way rule as unit price: parsed
                                // value, 0 on parse failure, IsBlank when empty.
                                var price = new ApproximateDoubleElemnt();
                                if (!string.IsNullOrEmpty(datalist.Price))
                                {
                                    if (double.TryParse(PrivizoFormating.VBReplaceNarrow(datalist.Price), out var parsedPrice))
                                    {
                                        price.Value = parsedPrice;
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

                                //見積番号とリンクワードと数量割増
                                var linkWord = string.Empty;
                                // These are the defaults kept when no summary matches: an empty
                                // link word, a fresh hosei object and a null survey quantity.
                                var confirmHoseiInformation = new AttachConfirmHoseiInformation();
                                double? quantityWariman = null;
                                // Each summary is normalized by ReplacePrivizoFormatStringEx, then
                                // tested against the estimate-number words, the survey word and
                                // the hosei word in that order. Because the tests are chained with
                                // else-if, one summary feeds at most one field, and a later
                                // matching summary overwrites the value set by an earlier one.
                                foreach (var summary in datalist.Summaries)
                                {
                                    var replaceSummary = PrivizoFormating.ReplacePrivizoFormatStringEx(summary);
                                    //見積番号
                                    if (replaceSummary.Contains(ConverterConf.TitleNumberCodeWord1)
                                        || replaceSummary.Contains(ConverterConf.TitleNumberCodeWord2))
                                    {
                                        // The whole normalized summary, not just the matched word,
                                        // becomes the link word.
                                        linkWord = replaceSummary;
                                    }
                                    else if (replaceSummary.Contains(ConverterConf.SurveyQuantityWord))
                                    {
                                        // The survey word is removed from the summary and
                                        // FromTheBeginningDoubleNumbers is applied to the
                                        // remainder. Its result is stored directly as this row's
                                        // survey quantity.
                                        quantityWariman = PrivizoFormating.FromTheBeginningDoubleNumbers(replaceSummary
                                            .Replace(ConverterConf.SurveyQuantityWord, ""));
                                    }
                                    else if (replaceSummary.Contains(ConverterConf.HoseiWord))
                                    {
                                        //設計書パーサーによって「補　(37)」を「補 (37)」にしている
                                        confirmHoseiInformation = GetDataListAttachConfirmHoseiInformation(
                                            replaceSummary.Replace(ConverterConf.HoseiWord, ""));
                                    }
                                }

                                // An empty kanriku list is passed for every entity; nothing in
                                // this converter ever adds to it.
                                var attachKanrikuInformations = new List<AttachKanrikuInformationEntity>();

                                // Each entity is tagged with only its own group key as its list of
                                // linked KeihitaisyouryouikiWord values.
                                var linkDataListKeihitaisyouryouikiWords = new List<string>() { keihitaisyouryouiki.Key };

                                // The entity keeps the row's own Level here, whereas the
                                // total-section branch passes Level - 1. The local quantityWariman
                                // goes to the surveyQuantity parameter, while the quantityWariman
                                // parameter itself receives null. Names use
                                // ReplacePrivizoFormatString, not the Ex variant applied to
                                // summaries.
                                uchiwakeDatas.Add(
                                    new UchiwakeEntity(
                                        originalPath,
                                        datalist.Page,
                                        datalist.TotalLineNumber,
                                        datalist.PageLineNumber,
                                        new LineInformationEntity(LineInformationType.Default),
                                        datalist.Level,
                                        keihitaisyouryouikiNo,
                                        confirmHoseiInformation,
                                        attachKanrikuInformations,
                                        PrivizoFormating.ReplacePrivizoFormatString(datalist.Name),
                                        PrivizoFormating.ReplacePrivizoFormatString(datalist.StandardName),
                                        surveyUnitPrice: null,
                                        surveyQuantity: quantityWariman,
                                        null,
                                        datalist.QuantityUnit,
                                        quantity,
                                        unitprice,
                                        price,
                                        linkWord,
                                        linkDataListKeihitaisyouryouikiWords
                                        )
                                    );

                                //業務委託料補正を含む場合はリンクデータリストとしても扱う
                                if (datalist.Summaries.Any(x =>
                                x.Contains(ConverterConf.YakanWord)))
                                {
                                    // The YakanWord test runs on the raw summaries, not on the
                                    // normalized ones used in the loop above. The row is added to
                                    // linkDataLists in addition to producing its entity, not
                                    // instead of it.
                                    linkDataLists.Add(datalist);
                                }

                                // The count rises once per entity added; additions to
                                // linkDataLists do not change it.
                                ++SuccessConvertPoint;
                            }

                            #endregion //明細の場合
                        }
                        else
                        {
                            //特別基礎免部分
                            var replaceName = PrivizoFormating.ReplacePrivizoFormatStringEx(datalist.Name);
                            //明細として扱わない項目なら処理しない
                            if (replaceName.Contains(ConverterConf.GyoumuitakuryoWord) ||
                                replaceName.Contains(ConverterConf.Scrapsyobunhi))
                            {
                                // Rows in the total section whose normalized name contains
                                // GyoumuitakuryoWord or Scrapsyobunhi skip both the link check and
                                // the level check. They always become TokubetuKisotanka lines with
                                // no hosei, link word, survey quantity or link keys. Their
                                // quantity follows the same blank-or-unparsable-is-0 rule as the
                                // detail rows.
                                var quantity = new ApproximateDoubleElemnt();
                                if (!string.IsNullOrEmpty(datalist.Quantity))
                                {
                                    if (double.TryParse(PrivizoFormating.VBReplaceNarrow(datalist.Quantity), out var parsedQuantity))
                                    {
                                        quantity.Value = parsedQuantity;
                                    }
                                    else
                                    {
                                        quantity.Value = 0;
                                    }
                                }
                                else
                                {
                                    quantity.Value = 0;
                                }
                                // This branch never reads the UnitPrice column. The parsed Price
                                // is written to both unit price and price, so a price of 12000
                                // gives 12000 for each, an unparsable price gives 0 for both, and
                                // an empty Price marks both blank.
                                var unitprice = new ApproximateDoubleElemnt();
                                var price = new ApproximateDoubleElemnt();
                                if (!string.IsNullOrEmpty(datalist.Price))
                                {
                                    if (double.TryParse(PrivizoFormating.VBReplaceNarrow(datalist.Price), out var parsedPrice))
                                    {
                                        unitprice.Value = parsedPrice;
                                        price.Value = parsedPrice;
                                    }
                                    else
                                    {
                                        unitprice.Value = 0;
                                        price.Value = 0;
                                    }
                                }
                                else
                                {
                                    unitprice.IsBlank = true;
                                    price.IsBlank = true;
                                }

                                // The row's own Level is discarded here: kaisou is always 0, while
                                // the group number is still the looked-up keihitaisyouryouikiNo.
                                uchiwakeDatas.Add(
                                    new UchiwakeEntity(
                                        originalPath,
                                        datalist.Page,
                                        datalist.TotalLineNumber,
                                        datalist.PageLineNumber,
                                        new LineInformationEntity(LineInformationType.TokubetuKisotanka),
                                        level: 0,
                                        keihitaisyouryouikiNo,
                                        new AttachConfirmHoseiInformation(),
                                        new List<AttachKanrikuInformationEntity>(),
                                        PrivizoFormating.ReplacePrivizoFormatString(datalist.Name),
                                        PrivizoFormating.ReplacePrivizoFormatString(datalist.StandardName),
                                        surveyUnitPrice: null,
                                        surveyQuantity: null,
                                        null,
                                        datalist.QuantityUnit,
                                        quantity,
                                        unitprice,
                                        price,
                                        string.Empty,
                                        new List<string>()
                                        )
                                    );

                                // Counted once per entity, even though these rows are never added
                                // to linkDataLists.
                                ++SuccessConvertPoint;
                            }
                            //合計 明細項目情報(要素情報)
                            //リンクしてデータリストが見つからないものだけ扱う
                            else if (IsSelfOrDescendantsLinkDataList(keihitaisyouryouiki, datalist, ConverterConf))
                            {
                                //親階層が存在しないもので、子階層が存在しないものは対象外
                                if (datalist.Level != 0
                                    || GetChildrenDataList(keihitaisyouryouiki, datalist).Any())
                                {
                                    // Reached only when IsSelfOrDescendantsLinkDataList returns
                                    // true for the row and the row has a nonzero Level or at least
                                    // one child. Quantity, unit price and price from here on
                                    // follow exactly the same rules as the detail branch.
                                    var quantity = new ApproximateDoubleElemnt();
                                    if (!string.IsNullOrEmpty(datalist.Quantity))
                                    {
                                        if (double.TryParse(PrivizoFormating.VBReplaceNarrow(datalist.Quantity), out var parsedQuantity))
                                        {
                                            quantity.Value = parsedQuantity;
                                        }
                                        else
                                        {
                                            quantity.Value = 0;
                                        }
                                    }
                                    else
                                    {
                                        quantity.Value = 0;
                                    }
                                    var unitprice = new ApproximateDoubleElemnt();
                                    if (!string.IsNullOrEmpty(datalist.UnitPrice))
                                    {
                                        if (double.TryParse(PrivizoFormating.VBReplaceNarrow(datalist.UnitPrice), out var parsedUnitprice))
                                        {
                                            unitprice.Value = parsedUnitprice;
                                        }
                                        else
                                        {
                                            unitprice.Value = 0;
                                        }
                                    }
                                    else
                                    {
                                        unitprice.IsBlank = true;
                                    }

                                    var price = new ApproximateDoubleElemnt();
                                    if (!string.IsNullOrEmpty(datalist.Price))
                                    {
                                        if (double.TryParse(PrivizoFormating.VBReplaceNarrow(datalist.Price), out var parsedPrice))
                                        {
                                            price.Value = parsedPrice;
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

                                    //見積番号とリンクワードと数量割増
                                    var linkWord = string.Empty;
                                    // The summary handling repeats the detail branch line for
                                    // line, so a change to one copy needs the same change in the
                                    // other to keep both sections consistent.
                                    var confirmHoseiInformation = new AttachConfirmHoseiInformation();
                                    double? quantityWariman = null;
                                    foreach (var summary in datalist.Summaries)
                                    {
                                        var replaceSummary = PrivizoFormating.ReplacePrivizoFormatStringEx(summary);
                                        //見積番号
                                        if (replaceSummary.Contains(ConverterConf.TitleNumberCodeWord1)
                                            || replaceSummary.Contains(ConverterConf.TitleNumberCodeWord2))
                                        {
                                            linkWord = replaceSummary;
                                        }
                                        else if (replaceSummary.Contains(ConverterConf.SurveyQuantityWord))
                                        {
                                            quantityWariman = PrivizoFormating.FromTheBeginningDoubleNumbers(replaceSummary
                                                .Replace(ConverterConf.SurveyQuantityWord, ""));
                                        }
                                        else if (replaceSummary.Contains(ConverterConf.HoseiWord))
                                        {
                                            //設計書パーサーによって「補　(37)」を「補 (37)」にしている
                                            confirmHoseiInformation = GetDataListAttachConfirmHoseiInformation(
                                                    replaceSummary.Replace(ConverterConf.HoseiWord, ""));
                                        }
                                    }

                                    var attachKanrikuInformations = new List<AttachKanrikuInformationEntity>();

                                    var linkDataListKeihitaisyouryouikiWords = new List<string>() { keihitaisyouryouiki.Key };

                                    // Unlike the detail branch, kaisou is Level - 1. For example,
                                    // a level-2 row in the total section is stored at level 1, and
                                    // a level-0 row that passed the children check is stored at
                                    // -1.
                                    uchiwakeDatas.Add(
                                        new UchiwakeEntity(
                                            originalPath,
                                            datalist.Page,
                                            datalist.TotalLineNumber,
                                            datalist.PageLineNumber,
                                            new LineInformationEntity(LineInformationType.Default),
                                            level: datalist.Level - 1,
                                            keihitaisyouryouikiNo,
                                            confirmHoseiInformation,
                                            attachKanrikuInformations,
                                            PrivizoFormating.ReplacePrivizoFormatString(datalist.Name),
                                            PrivizoFormating.ReplacePrivizoFormatString(datalist.StandardName),
                                            surveyUnitPrice: null,
                                            surveyQuantity: quantityWariman,
                                            null,
                                            datalist.QuantityUnit,
                                            quantity,
                                            unitprice,
                                            price,
                                            linkWord,
                                            linkDataListKeihitaisyouryouikiWords
                                            )
                                        );

                                    //業務委託料補正を含む場合はリンクデータリストとしても扱う
                                    if (datalist.Summaries.Any(x =>
                                    x.Contains(ConverterConf.YakanWord)))
                                    {
                                        // This is the same raw-summary YakanWord test as in the
                                        // detail branch, again in addition to the entity already
                                        // added.
                                        linkDataLists.Add(datalist);
                                    }

                                    // Counted once per entity added from the total section.
                                    ++SuccessConvertPoint;
                                }
                            }
                        }
                    }
                }
            }

            #endregion //データリスト

            #region ツリードキュメント

            // Tree documents are read only for groups whose key no data-list group used. Rows with
            // a null or empty Name are dropped, but whitespace-only names pass this filter, unlike
            // in the data-list pass.
            if (beforeData.TreeDocuments != null && beforeData.TreeDocuments.Any())
            {
                //費目対象量域ごとに
                foreach (var keihitaisyouryouiki in beforeData.TreeDocuments
                    .Where(x => !string.IsNullOrEmpty(x.Name))
                    .GroupBy(x => x.KeihitaisyouryouikiWord)
                    .Where(x => !dataListKeihitaisyouryouikiWords.Any(y => y == x.Key)))
                {
                    // Same lookup as in the data-list pass: a key missing from the caller's
                    // dictionary gives -1 for the whole group.
                    var keihitaisyouryouikiNo
                        = keihitaisyouryouikiList.ContainsKey(keihitaisyouryouiki.Key) ?
                        keihitaisyouryouikiList[keihitaisyouryouiki.Key] : -1;
                    // Calls this class's own overload, which returns the smallest TotalLineNumber
                    // among rows whose Name contains any ExpenseAreaNameWords entry. A group with
                    // no such row yields int.MaxValue, so all of its rows are treated as detail
                    // rows.
                    var firstLineNumber = GetFirstExpenseAreaTotalLineNumber(keihitaisyouryouiki);
                    // Rows are visited in the order the grouping yields them, which is their order
                    // in TreeDocuments. There is no sort by TotalLineNumber here, unlike the
                    // data-list pass.
                    foreach (var treeDocument in keihitaisyouryouiki)
                    {
                        // Same split as in the data-list pass: rows before the boundary keep their
                        // Level, and the boundary row and everything after it are candidates for
                        // the total section.
                        if (treeDocument.TotalLineNumber < firstLineNumber)
                        {
                            #region 明細の場合

                            //親階層が存在しないもので、子階層が存在しないものは対象外
                            if (treeDocument.Level != 0
                                || GetChildrenTreeDocuments(keihitaisyouryouiki, treeDocument).Any())
                            {
                                // A level-0 row is converted only when GetChildrenTreeDocuments
                                // finds at least one row exactly one level deeper under it.
                                // Quantity, unit price and price then follow the same blank, zero
                                // and parse rules as the data-list rows.
                                var quantity = new ApproximateDoubleElemnt();
                                if (!string.IsNullOrEmpty(treeDocument.Quantity))
                                {
                                    if (double.TryParse(PrivizoFormating.VBReplaceNarrow(treeDocument.Quantity), out var parsedQuantity))
                                    {
                                        quantity.Value = parsedQuantity;
                                    }
                                    else
                                    {
                                        quantity.Value = 0;
                                    }
                                }
                                else
                                {
                                    quantity.Value = 0;
                                }
                                var unitprice = new ApproximateDoubleElemnt();
                                if (!string.IsNullOrEmpty(treeDocument.UnitPrice))
                                {
                                    if (double.TryParse(PrivizoFormating.VBReplaceNarrow(treeDocument.UnitPrice), out var parsedUnitprice))
                                    {
                                        unitprice.Value = parsedUnitprice;
                                    }
                                    else
                                    {
                                        unitprice.Value = 0;
                                    }
                                }
                                else
                                {
                                    unitprice.IsBlank = true;
                                }

                                var price = new ApproximateDoubleElemnt();
                                if (!string.IsNullOrEmpty(treeDocument.Price))
                                {
                                    if (double.TryParse(PrivizoFormating.VBReplaceNarrow(treeDocument.Price), out var parsedPrice))
                                    {
                                        price.Value = parsedPrice;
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

                                //リンクワードと補正
                                var linkWord = string.Empty;
                                // Tree-document summaries never yield a survey quantity. They are
                                // checked only for LinkWord, which sets the link word from the
                                // whole normalized summary, and for YakanWord, which appends a
                                // hosei entry.
                                var confirmHoseiInformation = new AttachConfirmHoseiInformation();
                                foreach (var summary in treeDocument.Summaries)
                                {
                                    var replaceSummary = PrivizoFormating.ReplacePrivizoFormatStringEx(summary);
                                    if (replaceSummary.Contains(ConverterConf.LinkWord))
                                    {
                                        linkWord = replaceSummary;
                                    }
                                    else if (replaceSummary.Contains(ConverterConf.YakanWord))
                                    {
                                        // An entry is appended for each matching summary, so two
                                        // summaries containing YakanWord give two entries. A
                                        // summary that also contains LinkWord is taken as the link
                                        // word instead and adds no entry.
                                        confirmHoseiInformation.HoseiInformations.Add(
                                            new HoseiInformation(ConverterConf.YakanWord, false)
                                            );
                                    }
                                }

                                var attachKanrikuInformations = new List<AttachKanrikuInformationEntity>();

                                var linkDataListKeihitaisyouryouikiWords = new List<string>() { keihitaisyouryouiki.Key };

                                // Both quantityWariman and surveyQuantity are null for
                                // tree-document rows, and the row keeps its own Level as in the
                                // data-list detail branch.
                                uchiwakeDatas.Add(
                                    new UchiwakeEntity(
                                        originalPath,
                                        treeDocument.Page,
                                        treeDocument.TotalLineNumber,
                                        treeDocument.PageLineNumber,
                                        new LineInformationEntity(LineInformationType.Default),
                                        treeDocument.Level,
                                        keihitaisyouryouikiNo,
                                        confirmHoseiInformation,
                                        attachKanrikuInformations,
                                        PrivizoFormating.ReplacePrivizoFormatString(treeDocument.Name),
                                        PrivizoFormating.ReplacePrivizoFormatString(treeDocument.StandardName),
                                        null,
                                        null,
                                        null,
                                        treeDocument.QuantityUnit,
                                        quantity,
                                        unitprice,
                                        price,
                                        linkWord,
                                        linkDataListKeihitaisyouryouikiWords
                                        )
                                    );
                                // Counted once per entity added from the detail part of a
                                // tree-document group.
                                ++SuccessConvertPoint;
                            }

                            #endregion //明細の場合
                        }
                        else
                        {
                            //合計 明細項目情報(要素情報)
                            var isLinkTreeDocument = IsSelfOrDescendantsLinkTreeDocument(keihitaisyouryouiki, treeDocument);
                            //リンクしてデータリストが見つからないものだけ扱う
                            if (isLinkTreeDocument)
                            {
                                //親階層が存在しないもので、子階層が存在しないものは対象外
                                if (treeDocument.Level != 0)
                                {
                                    // In the total section only Level is checked, not children.
                                    // Any nonzero-level row whose own or descendant summaries
                                    // carry LinkWord is converted, and every level-0 row is
                                    // skipped whether or not it has children.
                                    var quantity = new ApproximateDoubleElemnt();
                                    if (!string.IsNullOrEmpty(treeDocument.Quantity))
                                    {
                                        if (double.TryParse(PrivizoFormating.VBReplaceNarrow(treeDocument.Quantity), out var parsedQuantity))
                                        {
                                            quantity.Value = parsedQuantity;
                                        }
                                        else
                                        {
                                            quantity.Value = 0;
                                        }
                                    }
                                    else
                                    {
                                        quantity.Value = 0;
                                    }
                                    var unitprice = new ApproximateDoubleElemnt();
                                    if (!string.IsNullOrEmpty(treeDocument.UnitPrice))
                                    {
                                        if (double.TryParse(PrivizoFormating.VBReplaceNarrow(treeDocument.UnitPrice), out var parsedUnitprice))
                                        {
                                            unitprice.Value = parsedUnitprice;
                                        }
                                        else
                                        {
                                            unitprice.Value = 0;
                                        }
                                    }
                                    else
                                    {
                                        unitprice.IsBlank = true;
                                    }

                                    var price = new ApproximateDoubleElemnt();
                                    if (!string.IsNullOrEmpty(treeDocument.Price))
                                    {
                                        if (double.TryParse(PrivizoFormating.VBReplaceNarrow(treeDocument.Price), out var parsedPrice))
                                        {
                                            price.Value = parsedPrice;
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

                                    //リンクワードと補正
                                    var linkWord = string.Empty;
                                    // The link-word and YakanWord handling is identical to the
                                    // tree-document detail branch above.
                                    var confirmHoseiInformation = new AttachConfirmHoseiInformation();
                                    foreach (var summary in treeDocument.Summaries)
                                    {
                                        var replaceSummary = PrivizoFormating.ReplacePrivizoFormatStringEx(summary);
                                        if (replaceSummary.Contains(ConverterConf.LinkWord))
                                        {
                                            linkWord = replaceSummary;
                                        }
                                        else if (replaceSummary.Contains(ConverterConf.YakanWord))
                                        {
                                            confirmHoseiInformation.HoseiInformations.Add(
                                                new HoseiInformation(ConverterConf.YakanWord, false)
                                                );
                                        }
                                    }

                                    var attachKanrikuInformations = new List<AttachKanrikuInformationEntity>();

                                    var linkDataListKeihitaisyouryouikiWords = new List<string>() { keihitaisyouryouiki.Key };

                                    // The row is stored one level up as Level - 1, matching the
                                    // data-list total section, so a level-1 row here becomes level
                                    // 0.
                                    uchiwakeDatas.Add(
                                        new UchiwakeEntity(
                                            originalPath,
                                            treeDocument.Page,
                                            treeDocument.TotalLineNumber,
                                            treeDocument.PageLineNumber,
                                            new LineInformationEntity(LineInformationType.Default),
                                            level: treeDocument.Level - 1,
                                            keihitaisyouryouikiNo,
                                            confirmHoseiInformation,
                                            attachKanrikuInformations,
                                            PrivizoFormating.ReplacePrivizoFormatString(treeDocument.Name),
                                            PrivizoFormating.ReplacePrivizoFormatString(treeDocument.StandardName),
                                            null,
                                            null,
                                            null,
                                            treeDocument.QuantityUnit,
                                            quantity,
                                            unitprice,
                                            price,
                                            linkWord,
                                            linkDataListKeihitaisyouryouikiWords
                                            )
                                        );
                                    // Counted once per entity added from the tree-document total
                                    // section.
                                    ++SuccessConvertPoint;
                                }
                            }
                        }
                    }
                }
            }

            #endregion //ツリードキュメント

            //ページ、順番で並び変え
            UchiwakeDatas = uchiwakeDatas.OrderBy(x => x.Page);
            // UchiwakeDatas above is a deferred OrderBy over the local list, sorted by Page only.
            // Because OrderBy is stable, rows of one page keep their insertion order: data-list
            // rows come before tree-document rows, and each follows its loop's order.
            // LinkDataLists is replaced here even when empty.
            LinkDataLists = linkDataLists;
        }

        #endregion //コンストラクタ

        #region 内部メソッド

        /// <summary>
        /// 指定要素情報が、リンクデータリストに含まれる、もしくは子孫要素情報が含まれるか
        /// </summary>
        /// <param name="readTreeDocumentElements"></param>
        /// <param name="targetTreeDocument"></param>
        /// <returns></returns>
        private bool IsSelfOrDescendantsLinkTreeDocument(
            IEnumerable<RentarixDobokuTreeDocumentEntity> readTreeDocumentElements,
            RentarixDobokuTreeDocumentEntity targetTreeDocument)
        {
            // Recursive and depth-first: a row with children counts as linked when any child does,
            // and only a row with no children is judged by its own summaries. Example: if parent P
            // has children C1 and C2 and only C2 carries LinkWord, the result is true. If neither
            // child carries it, the result is false even when P's own summaries carry it.
            var childrenTreeDocuments = GetChildrenTreeDocuments(readTreeDocumentElements, targetTreeDocument);
            if (childrenTreeDocuments.Any())
            {
                //子孫要素情報もチェック
                return childrenTreeDocuments.Any(x =>
                    IsSelfOrDescendantsLinkTreeDocument(readTreeDocumentElements, x));
            }
            else
            {
                // Leaf case: true when any raw summary contains ConverterConf.LinkWord, and false
                // for an empty Summaries. Unlike the constructor's summary loop, the summaries are
                // not normalized by ReplacePrivizoFormatStringEx first.
                return targetTreeDocument.Summaries.Any(x =>
                    x.Contains(ConverterConf.LinkWord));
            }
        }

        /// <summary>
        /// 変換済みリストの最初の名称に(A)を含む要素情報の合計行番号を取得
        /// </summary>
        /// <param name="readTreeDocumentElements"></param>
        /// <returns></returns>
        private int GetFirstExpenseAreaTotalLineNumber(
            IEnumerable<RentarixDobokuTreeDocumentEntity> readTreeDocumentElements)
        {
            // Rows with a null, empty or whitespace-only Name are ignored. An empty match set
            // returns int.MaxValue, which places every row of the group before the boundary.
            return readTreeDocumentElements.Where(x =>
                    !string.IsNullOrEmpty(x.Name)
                    && !string.IsNullOrWhiteSpace(x.Name)
                    && ConverterConf.ExpenseAreaNameWords.Any(y =>
                    x.Name.Contains(y))).Select(x => x.TotalLineNumber).DefaultIfEmpty(int.MaxValue).Min();
        }

        /// <summary>
        /// 該当要素情報より階層が深く、該当要素情報の次の同じ階層の要素情報の前に出現する要素情報を返す
        /// </summary>
        /// <param name="readTreeDocumentElements"></param>
        /// <param name="targetTreeDocument"></param>
        /// <returns></returns>
        private IEnumerable<RentarixDobokuTreeDocumentEntity> GetChildrenTreeDocuments(
            IEnumerable<RentarixDobokuTreeDocumentEntity> readTreeDocumentElements,
            RentarixDobokuTreeDocumentEntity targetTreeDocument)
        {
            //該当要素情報より後にある同じ階層の要素を取得
            var nextTreeDocuments = readTreeDocumentElements.Where(x =>
            x.Level == targetTreeDocument.Level
            && x.TotalLineNumber > targetTreeDocument.TotalLineNumber);
            if (nextTreeDocuments.Any())
            {
                // Min always has at least one element here, because Any was checked on the same
                // query first.
                var nextSameLevelTotalLineNumber = nextTreeDocuments.Min(x => x.TotalLineNumber);
                // Both returned queries are deferred, so they re-enumerate
                // readTreeDocumentElements each time they are consumed. The recursive link check
                // and the Any calls in the constructor therefore walk the whole group again on
                // every call.
                return readTreeDocumentElements.Where(x =>
                x.TotalLineNumber > targetTreeDocument.TotalLineNumber
                && x.TotalLineNumber < nextSameLevelTotalLineNumber
                && x.Level == targetTreeDocument.Level + 1
                );
            }
            else
            {
                //次の同じ階層の要素が無い場合は以降の全ての子要素情報を返す
                return readTreeDocumentElements.Where(x =>
                x.TotalLineNumber > targetTreeDocument.TotalLineNumber
                && x.Level == targetTreeDocument.Level + 1
                );
            }
        }

        #endregion //内部メソッド
    }
    #endregion //Lorrimex.RentarixDoboku.Converter.RentarixDobokuDefaultUchiwakeConverter
}
