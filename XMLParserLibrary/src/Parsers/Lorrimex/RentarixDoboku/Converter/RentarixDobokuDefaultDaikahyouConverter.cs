/*
 * Builds breakdown price table entities from a reader's parsed data: the constructor does all the
 * work and leaves its results in DaikahyouDatas and SuccessConvertPoint. First, each linked data
 * list, grouped by its area word, is expanded depth-first through its children; every node that
 * has children becomes one entity whose rows are those children. Then each unit price table
 * becomes an entity, but only for areas that produced no data-list entity, and tables with the
 * same area and title are merged into one. The label counter and the success count are shared by
 * the whole run, so results depend on the order of the input.
 */
using Privizo.Common.Format;
using Privizo.Types;
using System.Collections.Generic;
using System.Linq;
using XMLParserLibrary.Elements;
using XMLParserLibrary.Entities;
using XMLParserLibrary.Parsers.Common;
using XMLParserLibrary.Parsers.Lorrimex.RentarixDoboku.Entities;
using XMLParserLibrary.Parsers.Lorrimex.RentarixDoboku.Reader;

namespace XMLParserLibrary.Parsers.Lorrimex.RentarixDoboku.Converter
{
    /// <summary>
    /// Single-use converter: build a new instance per document, because OwnCodeNumber and
    /// SuccessConvertPoint keep counting from earlier conversions on the same instance.
    /// </summary>
    internal class RentarixDobokuDefaultDaikahyouConverter
    {
        /// <summary>
        /// Running number for the generated special price table labels. It starts at 1 and goes up
        /// by one for each option-input row in any group or depth, so labels are numbered 1, 2, 3
        /// in visit order.
        /// </summary>
        private int OwnCodeNumber { get; set; } = 1;

        /// <summary>
        /// Holds the keywords that the summary, name and condition texts are matched against. It is
        /// created here, so every converter uses the same settings.
        /// </summary>
        private RentarixDobokuConverterConf ConverterConf { get; } = new RentarixDobokuConverterConf();

        /// <summary>
        /// originalPath is copied into every title and row. keihitaisyouryouikiList maps area words
        /// to area numbers. linkDataLists are the roots to expand, while beforeData.DataLists is
        /// the pool searched for their children.
        /// </summary>
        internal RentarixDobokuDefaultDaikahyouConverter(string originalPath, AHPDFXMLRentarixDobokuReader beforeData, Dictionary<string, int> keihitaisyouryouikiList, IEnumerable<RentarixDobokuDataList> linkDataLists)
        {
            // Collects only data-list entities until the end, so the area check in the price table
            // loop sees data-list results and not price table results.
            var resultDaikahyouDatas = new List<DaikahyouEntity>();

            // The roots come from linkDataLists, but they are expanded only when the pool they
            // look up children in is non-empty.
            if (beforeData.DataLists != null && beforeData.DataLists.Any())
            {
                // 工事毎のデータリストで繰り返し
                foreach (var group in linkDataLists.GroupBy(x => x.KeihitaisyouryouikiWord))
                {
                    // An area word missing from the map gets -1, so all unknown words fall into
                    // one shared -1 area.
                    var index = keihitaisyouryouikiList.ContainsKey(group.Key) ? keihitaisyouryouikiList[group.Key] : -1;
                    foreach (var data in group)
                    {
                        // Adds the entities for this root and its descendants, appending
                        // descendants before their parents.
                        AddDataListToDaikahyouEntity(resultDaikahyouDatas, originalPath, beforeData.DataLists, data, index);
                    }
                }
            }

            // 単価表
            if (beforeData.PriceTables != null && beforeData.PriceTables.Any())
            {
                // Kept apart from resultDaikahyouDatas so that merging searches only price table
                // entities. It is appended once after the loop.
                var priceTableToDaikahyou = new List<DaikahyouEntity>();
                foreach (var priceTable in beforeData.PriceTables)
                {
                    // The area is resolved in this order: the table's own word, else the word of
                    // the first tree document with a summary equal to the title code, else -1. A
                    // non-empty word missing from the map gives -1 and skips the tree lookup.
                    var keihitaisyouryouiki = -1;
                    if (!string.IsNullOrEmpty(priceTable.KeihitaisyouryouikiWord))
                    {
                        keihitaisyouryouiki = keihitaisyouryouikiList.ContainsKey(priceTable.KeihitaisyouryouikiWord) ? keihitaisyouryouikiList[priceTable.KeihitaisyouryouikiWord] : -1;
                    }
                    else if (beforeData.TreeDocuments != null && beforeData.TreeDocuments.Any())
                    {
                        // Each summary is normalized before it is compared with the title number
                        // code, so equal codes written in different forms still match.
                        var treeDocument = beforeData.TreeDocuments.FirstOrDefault(x => x.Summaries.Any(y => y.ReplacePrivizoFormatStringEx() == priceTable.Title.TitleNumberCode));
                        if (treeDocument != null)
                        {
                            keihitaisyouryouiki = keihitaisyouryouikiList.ContainsKey(treeDocument.KeihitaisyouryouikiWord) ? keihitaisyouryouikiList[treeDocument.KeihitaisyouryouikiWord] : -1;
                        }
                    }

                    // まずは通常のデータを工事毎に登録
                    if (!resultDaikahyouDatas.Any(x => x.PriceTableTitleEntity.Keihitaisyouryouiki == keihitaisyouryouiki))
                    {
                        // 単価表形式で固定
                        var daikahyouEntity = GetPriceTableToDaikahyouEntity(originalPath, priceTable, keihitaisyouryouiki);
                        // 登録済のタイトルか確認
                        var registedDaikahyou = priceTableToDaikahyou.FirstOrDefault(x => x.PriceTableTitleEntity.Keihitaisyouryouiki == daikahyouEntity.PriceTableTitleEntity.Keihitaisyouryouiki
                                                                                        && x.PriceTableTitleEntity.TitleNumberCode == daikahyouEntity.PriceTableTitleEntity.TitleNumberCode
                                                                                        && x.PriceTableTitleEntity.TitleName == daikahyouEntity.PriceTableTitleEntity.TitleName
                                                                                        && x.PriceTableTitleEntity.TitleStandardName == daikahyouEntity.PriceTableTitleEntity.TitleStandardName
                                                                                        && x.PriceTableTitleEntity.TitleBranchNumber == daikahyouEntity.PriceTableTitleEntity.TitleBranchNumber
                                                                                        );

                        // The first table with a given area, number code, name, standard name and
                        // branch number becomes the entity. Later tables that match all five
                        // fields only add their rows to it, and their own title details are
                        // discarded.
                        if (registedDaikahyou == null)
                        {
                            priceTableToDaikahyou.Add(daikahyouEntity);
                        }
                        else
                        {
                            // 内訳を登録する
                            foreach (var add in daikahyouEntity.GridContentsEntity.GridContentsCoreEntities)
                            {
                                // Rows are appended in table order, so a merged entity lists the
                                // first table's rows and then each later match's rows.
                                registedDaikahyou.GridContentsEntity.AddGridContentsCoreElements(add);
                            }
                        }
                    }
                }

                // Price table entities always come after every data-list entity in the final
                // sequence.
                resultDaikahyouDatas.AddRange(priceTableToDaikahyou);
            }

            // The result is an empty list when neither data lists nor price tables are present,
            // never null.
            DaikahyouDatas = resultDaikahyouDatas;
        }

        /// <summary>
        /// Recursive: it emits one entity for targetDataList only when the pool holds children for
        /// it. Leaf nodes appear only as rows in their parent's entity. A non-empty ownCode
        /// replaces the title name, which ties the entity to the label the parent row carries.
        /// </summary>
        private void AddDataListToDaikahyouEntity(List<DaikahyouEntity> resultDaikahyouDatas, string originalPath, IEnumerable<RentarixDobokuDataList> dataLists, RentarixDobokuDataList targetDataList, int keihitaisyouryouiki, string ownCode = null)
        {
            // A node with no children yields no entity and does not bump SuccessConvertPoint, so a
            // childless node ends the recursion.
            var childrenDataList = RentarixDobokuConverterUtility.GetChildrenDataList(dataLists, targetDataList);
            if (!childrenDataList.Any())
            {
                return;
            }

            var titleNumberCode = string.Empty;
            var titleName = string.Empty;
            double? surveyQuantity = null;
            var titleUnitPriceUsedDate = string.Empty;
            var titleHoseiInformation = new AttachConfirmHoseiInformation();
            // Each normalized summary goes to the first matching kind, in this order: title code,
            // text without Japanese as the name, survey quantity, applicable year, adjustment. If
            // two summaries are of the same kind, the later one wins. Summaries matching no kind
            // are ignored.
            foreach (var summaryOrigin in targetDataList.Summaries)
            {
                var summary = summaryOrigin.ReplacePrivizoFormatStringEx();

                if (summary.Contains(ConverterConf.TitleNumberCodeWord1) || summary.Contains(ConverterConf.TitleNumberCodeWord2))
                {
                    titleNumberCode = summary;
                }
                else if (summary.IsNotIncludeJapanese())
                {
                    titleName = summary;
                }
                else if (summary.Contains(ConverterConf.SurveyQuantityWord))
                {
                    // The keyword is removed and the leading number is read. If no number is
                    // found, surveyQuantity stays null and the title falls back to 1.
                    surveyQuantity = (summary.Replace(ConverterConf.SurveyQuantityWord, string.Empty)).FromTheBeginningDoubleNumbers();
                }
                else if (summary.Contains(ConverterConf.ApplicableYearWord))
                {
                    titleUnitPriceUsedDate = summary;
                }
                else if (summary.Contains(ConverterConf.HoseiWord))
                {
                    // Only the text after the adjustment keyword is parsed into the title's
                    // adjustment information.
                    titleHoseiInformation = RentarixDobokuConverterUtility.GetDataListAttachConfirmHoseiInformation(summary.Replace(ConverterConf.HoseiWord, string.Empty));
                }
            }

            // ワード以外に工種名が入っている可能性があるので、コードをセット
            if (!string.IsNullOrEmpty(ownCode))
            {
                // Passed down by the parent for option-input rows. It makes this entity's title
                // name equal to the parent row's generated label, so the two can be matched.
                titleName = ownCode;
            }

            // The second name slot is left empty and the management information is unset. The
            // quantity defaults to 1 when no survey quantity was found, for example when there is
            // no matching summary at all.
            var titleEntity = new PriceTableTitleEntity(originalPath
                                                        , targetDataList.Page
                                                        , targetDataList.TotalLineNumber
                                                        , targetDataList.PageLineNumber
                                                        , titleNumberCode
                                                        , titleName
                                                        , targetDataList.Name
                                                        , string.Empty
                                                        , surveyQuantity.GetValueOrDefault(1)
                                                        , targetDataList.QuantityUnit
                                                        , targetDataList.SubCode
                                                        , titleHoseiInformation
                                                        , new AttachKanrikuInformationEntity(false, string.Empty)
                                                        , titleUnitPriceUsedDate
                                                        , keihitaisyouryouiki: keihitaisyouryouiki
                                                        );

            // 共通
            var listGridContentsCoreEntity = new List<GridContentsCoreEntity>();
            // Each child becomes one row, and its own subtree is converted right after that row is
            // built. This is why child entities are added to the result before this entity is
            // added at the end.
            foreach (var add in childrenDataList)
            {
                // 各行情報
                var addLineInformationEntity = new LineInformationEntity(LineInformationType.Default);
                // The line kind is chosen by the first keyword found in the normalized name:
                // rounding, then rate, then rate with rounding. Otherwise it stays Default.
                if (add.Name.ReplacePrivizoFormatStringEx().Contains(ConverterConf.SyozappiMarumeWord))
                {
                    addLineInformationEntity = new LineInformationEntity(LineInformationType.Marume);
                }
                else if (add.Name.ReplacePrivizoFormatStringEx().Contains(ConverterConf.SyozappiRituWord))
                {
                    // For rate lines, the rate comes from the leading number of the sundry expense
                    // text, and the rate name from the text between the configured start and end
                    // words.
                    var differenceRitu = add.SundryExpenseNumberAndCoefficient.FromTheBeginningNumbers();

                    var name_ritu = ConverterUtility.GetSyozappiRitu_Name(add.SundryExpenseNumberAndCoefficient, ConverterConf.SyozappiRituStartWord, ConverterConf.SyozappiRituEndWord);
                    addLineInformationEntity = new LineInformationEntity(LineInformationType.Ritu, differenceRitu, name_ritu.Item1);
                }
                else if (add.Name.ReplacePrivizoFormatStringEx().Contains(ConverterConf.SyozappiRituMarumeWord))
                {
                    var differenceRitu = add.SundryExpenseNumberAndCoefficient.FromTheBeginningNumbers();
                    var name_ritu = ConverterUtility.GetSyozappiRitu_Name(add.SundryExpenseNumberAndCoefficient, ConverterConf.SyozappiRituStartWord, ConverterConf.SyozappiRituEndWord);
                    addLineInformationEntity = new LineInformationEntity(LineInformationType.RituMarume, differenceRitu, name_ritu.Item1);
                }

                // 各内訳情報
                var quantity = new ApproximateDoubleElemnt();
                // An empty or unparsable quantity becomes 0 and is never marked blank, unlike unit
                // price and price below.
                if (!string.IsNullOrEmpty(add.Quantity))
                {
                    if (double.TryParse(add.Quantity.VBReplaceNarrow(), out var doubleTemp))
                    {
                        quantity.Value = doubleTemp;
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

                var unitPrice = new ApproximateDoubleElemnt();
                // Unit price separates a missing value, which is marked blank, from unparsable
                // text, which becomes 0. Parsing is done on the text after VBReplaceNarrow, with
                // double.TryParse in the current culture.
                if (!string.IsNullOrEmpty(add.UnitPrice))
                {
                    if (double.TryParse(add.UnitPrice.VBReplaceNarrow(), out var doubleTemp))
                    {
                        unitPrice.Value = doubleTemp;
                    }
                    else
                    {
                        unitPrice.Value = 0;
                    }
                }
                else
                {
                    // 項目のドロップ
                    unitPrice.IsBlank = true;
                }

                var price = new ApproximateDoubleElemnt();
                // Price is handled the same way: empty means blank and unparsable means 0.
                if (!string.IsNullOrEmpty(add.Price))
                {
                    if (double.TryParse(add.Price.VBReplaceNarrow(), out var doubleTemp))
                    {
                        price.Value = doubleTemp;
                    }
                    else
                    {
                        price.Value = 0;
                    }
                }
                else
                {
                    // 項目のドロップ
                    price.IsBlank = true;
                }

                var remarks = new List<string>();
                var name = string.Empty;
                var hoseiInformation = new AttachConfirmHoseiInformation();
                var tankaHosei = new AttachTankaHoseiInformationEntity();
                var priceTableType = string.Empty;
                // A row counts as an option-input row when some normalized summary has the option
                // keyword and none has a title code or lacks Japanese. In that case the name below
                // always stays empty.
                var isPriceTable = add.Summaries.Select(x => x.ReplacePrivizoFormatStringEx()).Any(x => x.Contains(ConverterConf.OptionInputWord))
                                    && !add.Summaries.Select(x => x.ReplacePrivizoFormatStringEx())
                                        .Any(x => x.Contains(ConverterConf.TitleNumberCodeWord1)
                                        || x.Contains(ConverterConf.TitleNumberCodeWord2)
                                        || x.IsNotIncludeJapanese());

                // Summaries are read only for Default lines. Rounding and rate lines keep an empty
                // name, no remarks and default adjustments, though isPriceTable is still computed
                // for them.
                if (addLineInformationEntity.LineInformationType == LineInformationType.Default)
                {
                    foreach (var summary in add.Summaries)
                    {
                        var summaryReplace = summary.ReplacePrivizoFormatStringEx();

                        // Option keyword summaries are skipped. A title code or text without
                        // Japanese becomes the row name, and the last such summary wins.
                        if (summaryReplace.Contains(ConverterConf.OptionInputWord))
                        {
                            continue;
                        }
                        // 項目名以外の情報
                        else if (summaryReplace.Contains(ConverterConf.TitleNumberCodeWord1)
                            || summaryReplace.Contains(ConverterConf.TitleNumberCodeWord2)
                            || summaryReplace.IsNotIncludeJapanese())
                        {
                            name = summaryReplace;
                        }
                        // 補正のみ変更
                        else if (summaryReplace.Contains(ConverterConf.HoseiWord))
                        {
                            hoseiInformation = RentarixDobokuConverterUtility.GetDataListAttachConfirmHoseiInformation(summaryReplace.Replace(ConverterConf.HoseiWord, string.Empty));
                        }
                        // 単価に乗する区
                        else if (summaryReplace.Contains(ConverterConf.UnitPriceCorrectionWord))
                        {
                            // The leading number is read from the summary after the unit price
                            // correction keyword text is removed. When no number is found, tankaHosei stays
                            // unselected and no rounding is set.
                            var confirmTankaHosei = (summaryReplace.Replace(ConverterConf.UnitPriceCorrectionWord, string.Empty)).FromTheBeginningDoubleNumbers();

                            // 小数点以下の情報を取得
                            if (confirmTankaHosei != null)
                            {
                                tankaHosei.IsSelected = true;
                                tankaHosei.ConfirmTankaHoseiInformation = confirmTankaHosei;
                                RentarixDobokuConverterUtility.SetTankaHoseiRoundSetting(tankaHosei, ConverterConf, summaryReplace);
                            }
                        }
                        else
                        {
                            // Unmatched summaries are kept as remarks in their original,
                            // unnormalized text.
                            remarks.Add(summary);
                        }
                    }
                }

                // タイトルを利用する
                if (!isPriceTable)
                {
                    // Ordinary rows use their own name as the table reference. This is empty when
                    // no summary supplied a name.
                    priceTableType = name;
                }
                // 表紙として登録する
                else
                {
                    var stringOwnCodeNumber = "第";
                    // The label embeds the current counter, and the post-increment moves it on.
                    // For example, the first option-input row gets number 1 and leaves the counter
                    // at 2. The number is used up even when the child turns out to have no
                    // children and so gets no entity.
                    stringOwnCodeNumber += OwnCodeNumber++.ToString() + "号　特別単価表";
                    priceTableType = stringOwnCodeNumber;
                }

                // 項目区分を取得
                var optionItems = new List<int>();
                // Each element extracted from the sundry expense target text is parsed on its own
                // through its string form, so int.Parse throws if any element is not an integer.
                var originOptionNumbers = add.SundryExpenseTargetInformation.ExtractOnlyTheNumbers();
                for (int i = 0; i < originOptionNumbers.Length; i++)
                {
                    var number = originOptionNumbers[i];
                    optionItems.Add(int.Parse(number.ToString()));
                }

                // 適用条件
                var conditionEntities = new List<PDFConditionEntity>();
                // Each condition tuple maps straight to a condition entity with the third field
                // left empty.
                foreach (var (condition, code, keihitaisyouryouikiWord) in add.Conditions)
                {
                    conditionEntities.Add(new PDFConditionEntity(condition, code, string.Empty, keihitaisyouryouikiWord));
                }

                // 管理敬意
                var kanrikuInformations = new List<AttachKanrikuInformationEntity>();

                // 単価未登録区分
                var usedUnRegistededitionUnitPriceInformations = new List<UsedTourokutankaInformationEntity>();
                // Each individual unit price tuple becomes a registered-price entry with an empty
                // second field.
                foreach (var (priceTableCode, durabilityAddedNumber, used_UnRegisteredEditionUnitPrice, type) in add.IndividualUnitPrices)
                {
                    usedUnRegistededitionUnitPriceInformations.Add(new UsedTourokutankaInformationEntity(priceTableCode, string.Empty, durabilityAddedNumber, used_UnRegisteredEditionUnitPrice, type));
                }

                // Rows use the page line number. Management information stays empty for data-list
                // rows.
                listGridContentsCoreEntity.Add(new GridContentsCoreEntity(originalPath
                                                                            , add.Page
                                                                            , add.PageLineNumber
                                                                            , addLineInformationEntity
                                                                            , add.SubCode
                                                                            , hoseiInformation
                                                                            , kanrikuInformations
                                                                            , name
                                                                            , add.Name
                                                                            , add.StandardName
                                                                            , conditionEntities
                                                                            , add.QuantityUnit
                                                                            , quantity
                                                                            , unitPrice
                                                                            , price
                                                                            , remarks
                                                                            , optionItems
                                                                            , priceTableType
                                                                            , tankaHosei
                                                                            , usedUnRegistededitionUnitPriceInformations
                                                                            ));

                // 子要素の登録
                AddDataListToDaikahyouEntity(resultDaikahyouDatas, originalPath, dataLists, add, keihitaisyouryouiki, isPriceTable ? priceTableType : string.Empty);
            }

            // 代価表を登録する
            var gridContentsEntity = new GridContentsEntity(listGridContentsCoreEntity, new List<PDFConditionEntity>(), new List<BranchNumberEntity>());
            // Added after all descendants, and each added entity counts as one success.
            resultDaikahyouDatas.Add(new DaikahyouEntity(titleEntity, gridContentsEntity));
            SuccessConvertPoint++;
        }

        // 単価表を変換
        private DaikahyouEntity GetPriceTableToDaikahyouEntity(string originalPath, RentarixDobokuPriceTableEntity priceTable, int keihitaisyouryouiki)
        {
            // Price table titles use a fixed quantity of 1 and a fixed unit string, an empty first
            // name slot and an empty sub code, and are marked as large headings. Their adjustment
            // information comes from the table's labor adjustment coefficient.
            var priceTableTitle = new PriceTableTitleEntity(originalPath
                                                            , priceTable.Title.Page
                                                            , priceTable.Title.TotalLineNumber
                                                            , priceTable.Title.PageLineNumber
                                                            , priceTable.Title.TitleNumberCode
                                                            , string.Empty
                                                            , priceTable.Title.TitleName
                                                            , priceTable.Title.TitleStandardName
                                                            , 1
                                                            , "式"
                                                            , string.Empty
                                                            , RentarixDobokuConverterUtility.GetPriceTableAttachConfirmHoseiInformation(priceTable.Title.TitleLaborAdjustmentCoefficient)
                                                            , new AttachKanrikuInformationEntity(false, string.Empty)
                                                            , priceTable.Title.TitleUnitPriceUsedDate
                                                            , titleStackKind: PDFTitleStackKind.LargeHeading
                                                            , keihitaisyouryouiki: keihitaisyouryouiki
                                                            );

            // 共通
            var listGridContentsCoreEntity = new List<GridContentsCoreEntity>();
            // Blank-named rows and rows whose normalized name contains the total keyword are left
            // out, so totals are not turned into rows.
            foreach (var add in priceTable.GridContents.Where(x => !string.IsNullOrEmpty(x.Name)
                                                                    && !string.IsNullOrWhiteSpace(x.Name)
                                                                    && !x.Name.ReplacePrivizoFormatStringEx().Contains(ConverterConf.GoukeiWord)))
            {
                // 各行情報
                var addLineInformationEntity = new LineInformationEntity(LineInformationType.Default);

                var remarks = new List<string>();
                var hoseiInformation = new AttachConfirmHoseiInformation();
                var kanrikuInformations = new List<AttachKanrikuInformationEntity>();
                var tankaHosei = new AttachTankaHoseiInformationEntity();
                // A summary with the night keyword adds an adjustment entry flagged false. All
                // other summaries become remarks, so one row can gain several night entries.
                foreach (var summary in add.Summaries)
                {
                    if (summary.ReplacePrivizoFormatStringEx().Contains(ConverterConf.YakanWord))
                    {
                        hoseiInformation.HoseiInformations.Add(new HoseiInformation(ConverterConf.YakanWord, false));
                    }
                    else
                    {
                        remarks.Add(summary);
                    }
                }

                // The summaries are joined before searching, so the keyword is found even when it
                // spans two summaries. For example, "AB" and "CD" are searched as "ABCD".
                if (string.Join(string.Empty, add.Summaries).ReplacePrivizoFormatStringEx().Contains(ConverterConf.KyoutukasetuhiNoTaisyoutosinaiWord))
                {
                    // When the keyword is found, one management entry flagged true is recorded
                    // with the keyword as its text.
                    kanrikuInformations.Add(new AttachKanrikuInformationEntity(true, ConverterConf.KyoutukasetuhiNoTaisyoutosinaiWord));
                }

                // The conditions text is split on each character of the normalized split key, and
                // every piece becomes one condition holding only its fourth field. An empty
                // conditions string still yields one empty condition.
                var conditionEntities = add.Conditions.Split(ConverterConf.ConditionSplitKey.ReplacePrivizoFormatStringEx().ToCharArray())
                    .Select(x => new PDFConditionEntity(string.Empty, string.Empty, string.Empty, x)).ToList();
                var quantity = new ApproximateDoubleElemnt();
                // The numbers are handled as for data lists: an empty or unparsable quantity
                // becomes 0, an empty unit price or price is marked blank, and unparsable text
                // becomes 0.
                if (!string.IsNullOrEmpty(add.Quantity))
                {
                    if (double.TryParse(add.Quantity.VBReplaceNarrow(), out var doubleTemp))
                    {
                        quantity.Value = doubleTemp;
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

                var unitPrice = new ApproximateDoubleElemnt();
                if (!string.IsNullOrEmpty(add.UnitPrice))
                {
                    if (double.TryParse(add.UnitPrice.VBReplaceNarrow(), out var doubleTemp))
                    {
                        unitPrice.Value = doubleTemp;
                    }
                    else
                    {
                        unitPrice.Value = 0;
                    }
                }
                else
                {
                    // 項目のドロップ
                    unitPrice.IsBlank = true;
                }

                var price = new ApproximateDoubleElemnt();
                if (!string.IsNullOrEmpty(add.Price))
                {
                    if (double.TryParse(add.Price.VBReplaceNarrow(), out var doubleTemp))
                    {
                        price.Value = doubleTemp;
                    }
                    else
                    {
                        price.Value = 0;
                    }
                }
                else
                {
                    // 項目のドロップ
                    price.IsBlank = true;
                }

                // Price table rows use LineNumber rather than a page line number. They carry no
                // sub code, name, option items or table reference.
                listGridContentsCoreEntity.Add(new GridContentsCoreEntity(originalPath
                                                                            , add.Page
                                                                            , add.LineNumber
                                                                            , addLineInformationEntity
                                                                            , string.Empty
                                                                            , hoseiInformation
                                                                            , kanrikuInformations
                                                                            , string.Empty
                                                                            , add.Name
                                                                            , add.StandardName
                                                                            , conditionEntities
                                                                            , add.QuantityUnit
                                                                            , quantity
                                                                            , unitPrice
                                                                            , price
                                                                            , remarks
                                                                            , new List<int>()
                                                                            , string.Empty
                                                                            , tankaHosei
                                                                            , new List<UsedTourokutankaInformationEntity>()
                                                                            ));
            }

            // 代価表を登録する
            var gridContentsEntity = new GridContentsEntity(listGridContentsCoreEntity, new List<PDFConditionEntity>(), new List<BranchNumberEntity>());
            // The entity is returned without being counted: SuccessConvertPoint counts only
            // entities built from data lists.
            return new DaikahyouEntity(priceTableTitle, gridContentsEntity);
        }

        /// <summary>
        /// 処理成功数
        /// </summary>
        public int SuccessConvertPoint { get; private set; }

        /// <summary>
        /// 最終変換情報
        /// </summary>
        public IEnumerable<DaikahyouEntity> DaikahyouDatas { get; private set; }
    }
}
