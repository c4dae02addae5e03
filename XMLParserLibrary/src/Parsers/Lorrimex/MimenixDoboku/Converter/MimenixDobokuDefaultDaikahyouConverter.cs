/*
 * Builds the list of DaikahyouEntity results entirely inside the constructor, so DaikahyouDatas
 * and SuccessConvertPoint are final once construction returns. Each input element either opens a
 * new title, whose rows are converted by CreateGridContentsCoreEntity, or carries rows only, which
 * are appended to the title on the nearest earlier page. A second pass folds titles with the same
 * code, number code, name and branch number into the first one seen. CreateGridContentsCoreEntity
 * sorts each grid row into a total row, a unit-price row, a memo row or an item row. The first two
 * only fill the title's total and unit price, through a shared object and a ref argument. Every
 * converted piece adds to SuccessConvertPoint, which both methods share.
 */
using Privizo.Common.Format;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using XMLParserLibrary.Elements;
using XMLParserLibrary.Entities;
using XMLParserLibrary.Interfaces;
using XMLParserLibrary.Parsers.Common;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Entities;

namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Converter
{
    /// <summary>
    /// 横浜市土木標準編成コンバーター
    /// </summary>
    internal class MimenixDobokuDefaultDaikahyouConverter :IDefaultDataConverter
    {
        /// <summary>
        /// 横浜市土木コンバーター設定
        /// </summary>
        private MimenixDobokuConverterConf ConverterConf { get; } = new MimenixDobokuConverterConf();
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="originalPath">取込元の場所</param>
        /// <param name="priceTableDocumentElements">横浜市土木標準編成タイトル要素</param>
        internal MimenixDobokuDefaultDaikahyouConverter(string originalPath, MimenixDobokuPriceTableDocumentEntity[] priceTableDocumentElements)
        {
            // Final result after titles with the same key are merged. It stays empty when the
            // input array or the configuration is null, so DaikahyouDatas is never null.
            List<DaikahyouEntity> datas = new List<DaikahyouEntity>();
            if (priceTableDocumentElements != null && ConverterConf != null)
            {
                // Titles in input order, before merging. Rows-only elements append to entries
                // already in this list, so it must be complete before the merge loop below reads
                // it.
                List<DaikahyouEntity> daikahyouDatas = new List<DaikahyouEntity>();
                int lineNumber = 0;
                // Page of the previous title; it starts at 0. The first title gets part 1 either
                // way, because the part counter also starts at 0.
                int preampleTitlePage = 0;
                // 1-based ordinal of a title among consecutive titles on the same page.
                int titlePartOfPage = 0;
                // Input order matters: a rows-only element can attach only to a title that
                // appeared earlier in the array, because only those are in daikahyouDatas yet.
                foreach (var priceTableDocumentElement in priceTableDocumentElements)
                {
                    lineNumber++;
                    // An element with a title starts a new entry; an element without one carries
                    // rows that continue an earlier title.
                    if (priceTableDocumentElement.PriceTableTitleElement != null)
                    {
                        //ページ上のパートを設定する
                        if (priceTableDocumentElement.PriceTableTitleElement.TitlePage != preampleTitlePage)
                        {
                            // Only a change from the previous title's page resets the count.
                            // Example: titles on pages 4, 4, 5 get parts 1, 2, 1, while pages 4,
                            // 5, 4 get 1, 1, 1.
                            preampleTitlePage = priceTableDocumentElement.PriceTableTitleElement.TitlePage;
                            titlePartOfPage = 1;
                        }
                        else
                        {
                            titlePartOfPage++;
                        }
                        // Defaults used when the header does not qualify: a kanriku entry with the
                        // flag off and empty text.
                        AttachKanrikuInformationEntity attachKanrikuInformation = new AttachKanrikuInformationEntity(false, string.Empty);
                        // Created empty and handed to CreateGridContentsCoreEntity, which writes
                        // the total row's amount into this same object before it goes into the
                        // title entity. titleTanka receives the unit-price row's value through ref
                        // in the same way.
                        ApproximateDoubleElemnt titleGoukeikingaku = new ApproximateDoubleElemnt();
                        double? titleTanka = null;

                        //表題費目がある場合は該当するように県単価管理情報を取得する
                        string expenseCategoryHeader = priceTableDocumentElement.PriceTableTitleElement.TitleHeaderExpenseKindOrDayAndNightDivision.ReplacePrivizoFormatStringEx();
                        // The header is normalized by ReplacePrivizoFormatStringEx before the test.
                        // Only a non-empty header matching
                        // TitleHeaderExpenseKindAggregateRegexPattern sets the flag, keeps the
                        // header text and earns an extra conversion point.
                        if (!string.IsNullOrEmpty(expenseCategoryHeader) &&
                            Regex.IsMatch(expenseCategoryHeader, ConverterConf.TitleHeaderExpenseKindAggregateRegexPattern))
                        {
                            attachKanrikuInformation = new AttachKanrikuInformationEntity(true, expenseCategoryHeader);
                            SuccessConvertPoint++;
                        }

                        //表題の補助的な情報を元に項目情報を取得する
                        string codeSlashName = string.Empty;
                        string orgCode = string.Empty;
                        // A title code matching TitleNumberCodeRegexPattern goes to codeSlashName,
                        // and orgCode stays empty. Any other non-empty code goes to orgCode
                        // instead. An empty code leaves both empty.
                        if (!string.IsNullOrEmpty(priceTableDocumentElement.PriceTableTitleElement.TitleCode))
                        {
                            if (Regex.IsMatch(priceTableDocumentElement.PriceTableTitleElement.TitleCode,
                                ConverterConf.TitleNumberCodeRegexPattern))
                            {
                                //01-00-00
                                codeSlashName = priceTableDocumentElement.PriceTableTitleElement.TitleCode;
                            }
                            else
                            {
                                //（１）
                                orgCode = priceTableDocumentElement.PriceTableTitleElement.TitleCode;
                            }
                        }
                        //数量
                        double titleSantei = double.TryParse(priceTableDocumentElement.PriceTableTitleElement.TitleSanteisu, out double tempSantei) ? tempSantei : default;

                        //表題配下の情報を格納
                        GridContentsEntity gridContentsCoreEntity = CreateGridContentsCoreEntity(originalPath, priceTableDocumentElement.GridContentsElement, titleGoukeikingaku, ref titleTanka);

                        //PDF見出しの段数区分を判別する
                        PDFTitleStackKind pDFTitleStackKind = !string.IsNullOrEmpty(orgCode) && orgCode.Contains(ConverterConf.IsLowerClassificationWord) ?
                            PDFTitleStackKind.ChildTitle : PDFTitleStackKind.ParentTitle;
                        // Always false for titles built here.
                        bool isPrintWagonReport = false;

                        //表示配下の情報で現場管理費区分情報が取り込めるか判定する
                        int genbakanrihiKubun = -1;
                        // genbakanrihiKubun stays -1 when the name is empty or does not match.
                        // Otherwise the matched text of TitleNameExpenseAreaNameAliasWord in the
                        // normalized name is parsed, so int.Parse needs that match to be an
                        // integer string.
                        if (!string.IsNullOrEmpty(priceTableDocumentElement.PriceTableTitleElement.TitleName) && Regex.IsMatch(priceTableDocumentElement.PriceTableTitleElement.TitleName.ReplacePrivizoFormatStringEx(), ConverterConf.TitleNameExpenseAreaNameAliasWord))
                        {
                            // The same normalization is applied for the test and for the match, so
                            // the parsed text comes from the string that was tested.
                            genbakanrihiKubun = int.Parse(Regex.Match(priceTableDocumentElement.PriceTableTitleElement.TitleName.ReplacePrivizoFormatStringEx(), ConverterConf.TitleNameExpenseAreaNameAliasWord).Value);
                        }

                        //代価表のタイトル要素を作成し代価表型郡に情報を追加する
                        PriceTableTitleEntity priceTableTitleData = new PriceTableTitleEntity(
                            originalPath, priceTableDocumentElement.PriceTableTitleElement.TitlePage, lineNumber, titlePartOfPage,
                            codeSlashName, orgCode, priceTableDocumentElement.PriceTableTitleElement.TitleName, string.Empty,
                            titleSantei, priceTableDocumentElement.PriceTableTitleElement.TitleQuantityUnit, priceTableDocumentElement.PriceTableTitleElement.TitleBranchNumber,
                            new AttachConfirmHoseiInformation(), attachKanrikuInformation, priceTableDocumentElement.PriceTableTitleElement.TitleApplicableYearVersion,
                            titleGoukeikingaku, titleTanka, pDFTitleStackKind, isPrintWagonReport, genbakanrihiKubun);
                        // Entries are appended in input order. The grid entity holds only memo and
                        // item rows, because total and unit-price rows went into
                        // titleGoukeikingaku and titleTanka instead.
                        daikahyouDatas.Add(new DaikahyouEntity(priceTableTitleData, gridContentsCoreEntity));
                    }
                    //要素がない場合、過去要素を検索し要素の情報を格納する
                    else if (priceTableDocumentElement.PriceTableTitleElement == null && daikahyouDatas.Any())
                    {
                        //ページ番号が最も近いタイトル情報を取得する
                        var mostRecentExistTitleDocumentPage = daikahyouDatas.Select(x => x.PriceTableTitleEntity.Page)
                            .Where(x => priceTableDocumentElement.GridContentsElement.GridContentsCoreElements.First().Page - x > 0).Max();
                        // The nearest title is the highest title page strictly below the page of
                        // the element's first grid row. This needs at least one grid row and a
                        // title on an earlier page. When several titles share that page, Last
                        // picks the latest: with titles A and B on page 3 and a continuation on
                        // page 4, the rows go to B.
                        var targetDaikahyouData = daikahyouDatas.Last(x => x.PriceTableTitleEntity.Page == mostRecentExistTitleDocumentPage);

                        //表題配下の情報を格納
                        ApproximateDoubleElemnt titleGoukeikingaku = new ApproximateDoubleElemnt();
                        double? titleTanka = null;
                        // Continuation rows go through the same row conversion, with their own
                        // fresh total and unit-price holders.
                        GridContentsEntity gridContentsCoreEntity = CreateGridContentsCoreEntity(originalPath, priceTableDocumentElement.GridContentsElement, titleGoukeikingaku, ref titleTanka);
                        // Rows, conditions and branch numbers are each copied to a new list,
                        // extended and assigned back. The target keeps its earlier entries,
                        // followed by the continuation's.
                        List<IGridContentsCoreEntity> targetGridContentsCoreEntities = targetDaikahyouData.GridContentsEntity.GridContentsCoreEntities.ToList();
                        targetGridContentsCoreEntities.AddRange(gridContentsCoreEntity.GridContentsCoreEntities);
                        targetDaikahyouData.GridContentsEntity.GridContentsCoreEntities = targetGridContentsCoreEntities;

                        List<PDFConditionEntity> targetPdfConditionEntity = targetDaikahyouData.GridContentsEntity.ConditionEntities.ToList();
                        targetPdfConditionEntity.AddRange(gridContentsCoreEntity.ConditionEntities);
                        targetDaikahyouData.GridContentsEntity.ConditionEntities = targetPdfConditionEntity;

                        List<BranchNumberEntity> branchNumberData = targetDaikahyouData.GridContentsEntity.BranchNumbersEntities.ToList();
                        branchNumberData.AddRange(gridContentsCoreEntity.BranchNumbersEntities);
                        targetDaikahyouData.GridContentsEntity.BranchNumbersEntities = branchNumberData;

                        // The title's total and unit price are always replaced by what this
                        // continuation's rows yielded. The values kept are therefore those from
                        // the last element merged into the title.
                        targetDaikahyouData.PriceTableTitleEntity.TitleGoukeikingaku = titleGoukeikingaku;
                        targetDaikahyouData.PriceTableTitleEntity.TitleTanka = titleTanka;
                    }
                    // One point per input element, whether it opened a title, was merged, or
                    // matched neither branch because no title had been seen yet. Example: a title
                    // whose header matches, with 3 item rows, a total row and 2 conditions, scores
                    // 1 + 1 + 3 + 1 + 2 = 8.
                    SuccessConvertPoint++;
                }

                //重複する要素を除いた情報を格納する
                foreach (var daikahyouData in daikahyouDatas)
                {
                    // Two titles count as the same when TitleCode, TitleNumberCode, TitleName and
                    // TitleBranchNumber are all equal by string equality, where two nulls match.
                    // The first matching entry already in datas is the one kept.
                    DaikahyouEntity forExistsDaikahyouData = datas.Where(n => n.PriceTableTitleEntity.TitleCode == daikahyouData.PriceTableTitleEntity.TitleCode &&
                        n.PriceTableTitleEntity.TitleNumberCode == daikahyouData.PriceTableTitleEntity.TitleNumberCode &&
                        n.PriceTableTitleEntity.TitleName == daikahyouData.PriceTableTitleEntity.TitleName &&
                        n.PriceTableTitleEntity.TitleBranchNumber == daikahyouData.PriceTableTitleEntity.TitleBranchNumber)
                        .FirstOrDefault();

                    // A new key keeps the whole entity, including its page, line number, part,
                    // quantity, total and unit price.
                    if (forExistsDaikahyouData == null)
                    {
                        datas.Add(daikahyouData);
                    }
                    else
                    {
                        // For a repeated key, only rows, conditions and branch numbers move over,
                        // through the Add methods of the kept entity's GridContentsEntity. The
                        // later title's own page, quantity, total and unit price are not carried
                        // over.
                        foreach (var gridContentsCoreEntity in daikahyouData.GridContentsEntity.GridContentsCoreEntities)
                        {
                            forExistsDaikahyouData.GridContentsEntity.AddGridContentsCoreElements(gridContentsCoreEntity);
                        }
                        foreach (var conditionEntity in daikahyouData.GridContentsEntity.ConditionEntities)
                        {
                            forExistsDaikahyouData.GridContentsEntity.AddConditionElements(conditionEntity);
                        }
                        foreach (var branchNumberEntity in daikahyouData.GridContentsEntity.BranchNumbersEntities)
                        {
                            forExistsDaikahyouData.GridContentsEntity.AddBranchNumbersElements(branchNumberEntity);
                        }

                    }
                }
            }
            // Assigned after both passes so the property holds the merged list;
            // SuccessConvertPoint is complete at this point too.
            DaikahyouDatas = datas;
        }

        /// <summary>
        /// グリッドコンテンツ型を作成するメソッド
        /// </summary>
        /// <param name="originalPath">取込元の場所</param>
        /// <param name="gridContentsElement">代価表のグリッド要素</param>
        /// <param name="titleGoukeikingaku">表題合計金額</param>
        /// <param name="titleTanka">表題単価</param>
        /// <returns>グリッドコンテンツ型</returns>
        private GridContentsEntity CreateGridContentsCoreEntity(string originalPath, MimenixDobokuGridContentsEntity gridContentsElement, ApproximateDoubleElemnt titleGoukeikingaku, ref double? titleTanka)
        {
            // Converts one grid's rows, conditions and branch numbers. Each row is tested in a
            // fixed order: a name equal to the total word, then a UnitPrice column equal to the
            // unit-price word, then a memo-style name with no quantity unit, and otherwise an item
            // row. Total and unit-price rows yield no entity and write into the caller's
            // titleGoukeikingaku object and titleTanka ref, so when several appear the last one
            // wins.
            List<GridContentsCoreEntity> gridContentsCoreEntities = new List<GridContentsCoreEntity>();

            //項目情報を格納する
            foreach (var gridContentsCoreElement in gridContentsElement.GridContentsCoreElements)
            {
                //項目名からスペースを取り除いておく
                string name = gridContentsCoreElement.Name.ReplaceSpace();

                //合計金額
                if (name == ConverterConf.TitleGoukeikingakuInMeisaiWord.ReplacePrivizoFormatStringEx())
                {
                    // Three outcomes, repeated for quantity, manki and amount below. A string that
                    // parses after VBReplaceNarrow sets Value; a non-numeric one such as "abc"
                    // sets Value to 0; an empty one leaves Value alone and sets IsBlank.
                    double GoukeiTmp = default;
                    if (!string.IsNullOrEmpty(gridContentsCoreElement.Price))
                    {
                        if (double.TryParse(gridContentsCoreElement.Price.VBReplaceNarrow(), out GoukeiTmp))
                        {//数値変換できる場合
                            titleGoukeikingaku.Value = GoukeiTmp;
                        }
                        else
                        {//数値変換できない場合
                            titleGoukeikingaku.Value = 0;
                        }
                    }
                    else
                    {
                        // A total row earns a point in all three cases, the blank one included.
                        titleGoukeikingaku.IsBlank = true;
                    }
                    //変換ポイント+1
                    SuccessConvertPoint++;
                }
                //単価
                else if (gridContentsCoreElement.UnitPrice.ReplaceSpace() == ConverterConf.TitleTankaInMeisaiWord.ReplacePrivizoFormatStringEx())
                {
                    // The unit-price row is recognised by the text in its UnitPrice column, not by
                    // its name. With an empty Price nothing is written and no point is earned.
                    if (!string.IsNullOrEmpty(gridContentsCoreElement.Price))
                    {
                        //数量、単価、単位金額は全部含んだ単価となる想定のため単価をそのまま格納する
                        //数値変換できない場合は0とする
                        titleTanka = double.TryParse(gridContentsCoreElement.Price.VBReplaceNarrow(), out double tankaTmp) ? tankaTmp : 0;
                        //変換ポイント+1
                        SuccessConvertPoint++;
                    }
                }
                //見積書メモ行
                else if (!string.IsNullOrEmpty(name) && Regex.IsMatch(name, ConverterConf.MemogyoWord)
                    && string.IsNullOrEmpty(gridContentsCoreElement.QuantityUnit))
                {
                    //条件リスト変換
                    List<PDFConditionEntity> mCond = new List<PDFConditionEntity>();
                    // Memo detection tests the space-stripped name, but a row with a quantity unit
                    // is treated as an item even when its name matches. Each condition string
                    // becomes a PDFConditionEntity with empty code, name and input value.
                    foreach (var memo in gridContentsCoreElement.NameSpaceConditions)
                    {
                        string memogyoName = memo;
                        bool mIsRep = false;
                        // A condition matching IsRealNumberInputWord is cut down to its matched
                        // text and flagged. The skip flag is set only when the resulting text is
                        // exactly "@".
                        if (!string.IsNullOrEmpty(memo) && Regex.IsMatch(memo, ConverterConf.IsRealNumberInputWord))
                        {
                            memogyoName = Regex.Match(memo, ConverterConf.IsRealNumberInputWord).Value;
                            mIsRep = true;
                        }

                        // The memo row itself stores the raw Name rather than the space-stripped
                        // one, and no serial, summaries, line references or import rule.
                        mCond.Add
                            (new PDFConditionEntity(string.Empty, string.Empty, string.Empty, memogyoName, memogyoName == "@", mIsRep)
                            );
                    }

                    //見積書メモ行を格納する
                    gridContentsCoreEntities.Add(
                        new GridContentsCoreEntity(
                            originalPath,//取込元URLまたはパス
                            gridContentsCoreElement.Page,//ページ
                            gridContentsCoreElement.LineNumber,//行番号
                            new LineInformationEntity(LineInformationType.Memogyo),//LineInformationEntity(見積書メモ行)
                            string.Empty,//連番
                            new AttachConfirmHoseiInformation(),//AttachConfirmHoseiInformation
                            new List<AttachKanrikuInformationEntity>(),//県単価管理情報
                            gridContentsCoreElement.NameSpaceCode,//項目コード
                            gridContentsCoreElement.Name,//項目名
                            string.Empty,//規格
                            mCond,//条件
                            gridContentsCoreElement.QuantityUnit,//数量単位
                            new ApproximateDoubleElemnt(0, false, true),//数量
                            new ApproximateDoubleElemnt(0, false, true),//満貴
                            new ApproximateDoubleElemnt(0, false, true),//金額
                            new List<string>(),//摘要
                            new List<int>(),//積上げ条件(行番号)
                            string.Empty,//取込単価条件
                            new AttachTankaHoseiInformationEntity(),//単価補正
                            new List<UsedTourokutankaInformationEntity>()//登録単価
                            )
                        );

                    //変換ポイント+1
                    SuccessConvertPoint++;
                }
                //項目情報
                else
                {
                    // These start unset, and each is filled by the three-outcome parse below.
                    ApproximateDoubleElemnt quantity = new ApproximateDoubleElemnt();//数量
                    ApproximateDoubleElemnt manki = new ApproximateDoubleElemnt();//満貴
                    ApproximateDoubleElemnt goukeikingaku = new ApproximateDoubleElemnt();//合計金額

                    //出力歩掛区分情報
                    LineInformationEntity pDFOutLineKbn = new LineInformationEntity(LineInformationType.Default);
                    //補正情報
                    AttachConfirmHoseiInformation attachConfirmHosei = new AttachConfirmHoseiInformation();
                    //県単価管理情報
                    List<AttachKanrikuInformationEntity> attachKanrikuInformations = new List<AttachKanrikuInformationEntity>();


                    //積上げ条件(行番号)
                    List<int> summaryKeisanyoSyuukeiPatterns = new List<int>();

                    //摘要情報を取得する
                    List<string> labelSummaries = gridContentsCoreElement.Summaries.ToList();//リストで割り当て参照の問題が発生しない作りにする
                    // Taken from NameSpaceCode when present; otherwise it is filled later from the
                    // import-price rule found in the summaries.
                    string naibuKoteiNo = string.Empty;//見積項目内部工程No取得に使う変数

                    //小連番の情報取得
                    string serial = gridContentsCoreElement.NameSpaceSerialNumber;
                    //項目情報(見出し文、区分)
                    string daikahyouMidashiMei = name;

                    //歩掛区分の取得(項目名)
                    if (!string.IsNullOrEmpty(daikahyouMidashiMei) && daikahyouMidashiMei.Contains(ConverterConf.SyozappiMarumeWord.ReplacePrivizoFormatStringEx()))
                    {
                        // Rounding row: GetKeisanyoSyozappiSyuukeiMark_Name returns the point
                        // found in the name together with the name minus its marks. The name
                        // checks run rounding, then rate, then rate-or-rounding, so a name
                        // containing several of these words takes the first kind matched.
                        int? marumePoint = null;//丸め小数点位置数値
                        (marumePoint, daikahyouMidashiMei) = ConverterUtility.GetKeisanyoSyozappiSyuukeiMark_Name(daikahyouMidashiMei, ConverterConf.SyozappiGyouKakuteiMark, ConverterConf.SyozappiRituMark);
                        //摘要欄から歩掛区分情報を取得する
                        if (labelSummaries.Any())
                        {
                            (int? marumePointSummary, List<string> summaries) = ConverterUtility.GetKeisanyoSyozappiSyuukeiMark_Summaries(labelSummaries, ConverterConf.SyozappiGyouKakuteiMark, ConverterConf.SyozappiRituMark);
                            labelSummaries = summaries;
                            // ?? keeps the name's value only when the summaries gave none. For
                            // example, name point 2 and summary point 3 give 3, while name point 2
                            // and a null summary point give 2. The returned summaries also replace
                            // labelSummaries.
                            marumePoint = marumePointSummary ?? marumePoint;
                        }

                        pDFOutLineKbn = new LineInformationEntity(LineInformationType.Marume, marumePoint);//LineInformationEntity（出力行区分TYPE：丸め）
                    }
                    else if (!string.IsNullOrEmpty(daikahyouMidashiMei) && daikahyouMidashiMei.Contains(ConverterConf.SyozappiRituWord.ReplacePrivizoFormatStringEx()))
                    {
                        // Rate row: the point and the rate are each read from the name first and
                        // then from the summaries, and non-null summary values win.
                        // GetSyozappiRitu_Name works on the name already stripped by the first
                        // call.
                        int? syuusuuPoint = null;//集数数値
                        double? syozappiRituData = null;//集め値
                        (syuusuuPoint, daikahyouMidashiMei) = ConverterUtility.GetKeisanyoSyozappiSyuukeiMark_Name(daikahyouMidashiMei, ConverterConf.SyozappiGyouKakuteiMark, ConverterConf.SyozappiRituMark);
                        //摘要欄から歩掛区分情報を取得する
                        if (labelSummaries.Any())
                        {
                            (int? syuusuuPointSummary, List<string> summaries) = ConverterUtility.GetKeisanyoSyozappiSyuukeiMark_Summaries(labelSummaries, ConverterConf.SyozappiGyouKakuteiMark, ConverterConf.SyozappiRituMark);
                            labelSummaries = summaries;
                            syuusuuPoint = syuusuuPointSummary ?? syuusuuPoint;
                        }
                        //名称情報から率を取得する
                        (syozappiRituData, daikahyouMidashiMei) = ConverterUtility.GetSyozappiRitu_Name(daikahyouMidashiMei, ConverterConf.SyozappiRituMark, ConverterConf.SyozappiRituUnitMark);
                        //摘要欄から率を取得する
                        if (labelSummaries.Any())
                        {
                            (double? syozappiRituDataSummary, List<string> summaries) = ConverterUtility.GetSyozappiRitu_Summaries(labelSummaries, ConverterConf.SyozappiRituMark, ConverterConf.SyozappiRituUnitMark);
                            labelSummaries = summaries;
                            syozappiRituData = syozappiRituDataSummary ?? syozappiRituData;
                        }
                        // Either value stays null when neither source had it; the row is still
                        // typed Ritu.
                        pDFOutLineKbn = new LineInformationEntity(LineInformationType.Ritu, syuusuuPoint, syozappiRituData);//LineInformationEntity（出力行区分TYPE：率）
                    }
                    else if (!string.IsNullOrEmpty(daikahyouMidashiMei) && daikahyouMidashiMei.Contains(ConverterConf.SyozappiRituMarumeWord.ReplacePrivizoFormatStringEx())
                        || gridContentsCoreElement.Summaries.Any(x => x.Contains(ConverterConf.SyozappiGyouKakuteiMark)))
                    {
                        // Because && binds tighter than ||, this branch is also taken when any raw
                        // summary contains SyozappiGyouKakuteiMark, even with an empty name. It
                        // reads the point and the rate exactly as the rate branch does, but
                        // records RituOrRituMarume.
                        int? syuusuuPoint = null;//集数数値
                        double? syozappiRituData = null;//集め値
                        (syuusuuPoint, daikahyouMidashiMei) = ConverterUtility.GetKeisanyoSyozappiSyuukeiMark_Name(daikahyouMidashiMei, ConverterConf.SyozappiGyouKakuteiMark, ConverterConf.SyozappiRituMark);
                        //摘要欄から歩掛区分情報を取得する
                        if (labelSummaries.Any())
                        {
                            (int? syuusuuPointSummary, List<string> summaries) = ConverterUtility.GetKeisanyoSyozappiSyuukeiMark_Summaries(labelSummaries, ConverterConf.SyozappiGyouKakuteiMark, ConverterConf.SyozappiRituMark);
                            labelSummaries = summaries;
                            syuusuuPoint = syuusuuPointSummary ?? syuusuuPoint;
                        }
                        //名称情報から率を取得する
                        (syozappiRituData, daikahyouMidashiMei) = ConverterUtility.GetSyozappiRitu_Name(daikahyouMidashiMei, ConverterConf.SyozappiRituMark, ConverterConf.SyozappiRituUnitMark);
                        //摘要欄から率を取得する
                        if (labelSummaries.Any())
                        {
                            (double? syozappiRituDataSummary, List<string> summaries) = ConverterUtility.GetSyozappiRitu_Summaries(labelSummaries, ConverterConf.SyozappiRituMark, ConverterConf.SyozappiRituUnitMark);
                            labelSummaries = summaries;
                            syozappiRituData = syozappiRituDataSummary ?? syozappiRituData;

                        }
                        pDFOutLineKbn = new LineInformationEntity(LineInformationType.RituOrRituMarume, syuusuuPoint, syozappiRituData);//LineInformationEntity（出力行区分TYPE：率 or 丸め）
                    }

                    //内部工程情報の格納
                    if (!string.IsNullOrEmpty(gridContentsCoreElement.NameSpaceCode))
                    {
                        naibuKoteiNo = gridContentsCoreElement.NameSpaceCode;
                    }

                    //数量文字列の情報が有れば取得する
                    if (!string.IsNullOrEmpty(gridContentsCoreElement.Quantity))
                    {
                        // Quantity, manki and amount use the same three-outcome parse as the total
                        // row, each on its own column.
                        if (double.TryParse(gridContentsCoreElement.Quantity.VBReplaceNarrow(), out double quantityTmp))
                        {
                            quantity.Value = quantityTmp;
                        }
                        else
                        {
                            quantity.Value = 0;
                        }
                    }
                    else
                    {
                        quantity.IsBlank = true;
                    }

                    //満貴文字列の情報が有れば取得する
                    if (!string.IsNullOrEmpty(gridContentsCoreElement.UnitPrice))
                    {
                        if (double.TryParse(gridContentsCoreElement.UnitPrice.VBReplaceNarrow(), out double mankiTmp))
                        {
                            manki.Value = mankiTmp;
                        }
                        else
                        {
                            manki.Value = 0;
                        }
                    }
                    else
                    {
                        manki.IsBlank = true;
                    }

                    //金額文字列の情報が有れば取得する
                    if (!string.IsNullOrEmpty(gridContentsCoreElement.Price))
                    {
                        if (double.TryParse(gridContentsCoreElement.Price.VBReplaceNarrow(), out double goukeikingakuTmp))
                        {
                            goukeikingaku.Value = goukeikingakuTmp;
                        }
                        else
                        {
                            goukeikingaku.Value = 0;
                        }
                    }
                    else
                    {
                        goukeikingaku.IsBlank = true;
                    }

                    //補正情報の格納
                    //小連番データの中に補正情報がある場合は格納する
                    string SerialMojiretsuTmp = ConverterConf.MeisaiHoseiWordInSerialNumber.ReplacePrivizoFormatStringEx();
                    // The serial column may carry correction text after
                    // MeisaiHoseiWordInSerialNumber (normalized). Without that marker, the whole
                    // column is the serial.
                    if (!string.IsNullOrEmpty(gridContentsCoreElement.NameSpaceSerialNumber) && gridContentsCoreElement.NameSpaceSerialNumber.Contains(SerialMojiretsuTmp))
                    {
                        //補正要素とその他の情報を分ける
                        int hoseiWordIndex = gridContentsCoreElement.NameSpaceSerialNumber.IndexOf(SerialMojiretsuTmp);
                        // Splits at the first occurrence of the marker: text before it becomes the
                        // serial, and text from one character past its start becomes the
                        // correction. With a one-character marker m, "12mA" gives serial "12" and
                        // correction "A".
                        serial = gridContentsCoreElement.NameSpaceSerialNumber.Substring(0, hoseiWordIndex);
                        string tmpHoseiOnly = gridContentsCoreElement.NameSpaceSerialNumber.Substring(hoseiWordIndex + 1);

                        // The full correction text is kept unchanged before it is broken up.
                        attachConfirmHosei.ConfirmHoseiInformation = tmpHoseiOnly;

                        //ここから先は補正情報分解が行われる箇所
                        if (Regex.IsMatch(tmpHoseiOnly, ConverterConf.HoseiSplitWord))
                        {
                            // When HoseiSplitWord matches, the coefficient text comes from
                            // GetContentsInKakko and the correction is split on that pattern. Each
                            // piece, empty ones included, becomes its own HoseiInformation.
                            attachConfirmHosei.ConfirmHoseiInformationCoefficient = tmpHoseiOnly.GetContentsInKakko();

                            //この区切りの間までを補正記号として切り出してリストに格納する
                            string[] splitHoseiPattern = Regex.Split(tmpHoseiOnly, ConverterConf.HoseiSplitWord);

                            //補正情報が複数になる場合の制御情報を用意しておく
                            List<DetailHoseiInformation> lastOutHoseis = new List<DetailHoseiInformation>();
                            //係数の場合は項目名から係数情報を取得する
                            if (attachConfirmHosei.ConfirmHoseiInformationCoefficient == ConverterConf.CoefficientLinkWord)
                            {
                                // Details are read only when the coefficient equals
                                // CoefficientLinkWord, the name contains that word and all three
                                // LaborCostAdjustmentFactorWord patterns match. Otherwise
                                // lastOutHoseis stays empty and the pieces carry no details.
                                int coefficientIndex = daikahyouMidashiMei.IndexOf(ConverterConf.CoefficientLinkWord);
                                if (coefficientIndex >= 0 && Regex.IsMatch(daikahyouMidashiMei, ConverterConf.LaborCostAdjustmentFactorWord1) &&
                                    Regex.IsMatch(daikahyouMidashiMei, ConverterConf.LaborCostAdjustmentFactorWord2) && Regex.IsMatch(daikahyouMidashiMei, ConverterConf.LaborCostAdjustmentFactorWord3))
                                {
                                    // Each detail holds the first match of its pattern in the full
                                    // name, labelled "係数", "h1" and "h2" in that order.
                                    string rod = Regex.Match(daikahyouMidashiMei, ConverterConf.LaborCostAdjustmentFactorWord1).Value;
                                    lastOutHoseis.Add(new DetailHoseiInformation("係数", rod));
                                    string h1 = Regex.Match(daikahyouMidashiMei, ConverterConf.LaborCostAdjustmentFactorWord2).Value;
                                    lastOutHoseis.Add(new DetailHoseiInformation("h1", h1));
                                    string h2 = Regex.Match(daikahyouMidashiMei, ConverterConf.LaborCostAdjustmentFactorWord3).Value;
                                    // After the three reads, the name is cut just before the link
                                    // word, so the factor text no longer appears in the stored
                                    // item name.
                                    lastOutHoseis.Add(new DetailHoseiInformation("h2", h2));

                                    //情報を分解して削除する
                                    daikahyouMidashiMei = daikahyouMidashiMei.Substring(0, coefficientIndex);
                                }
                            }

                            // When details were read, every piece is given the same detail list.
                            foreach (string hoseiInf in splitHoseiPattern)
                            {
                                if (lastOutHoseis.Any())
                                {
                                    attachConfirmHosei.HoseiInformations.Add(new HoseiInformation(hoseiInf, lastOutHoseis));
                                }
                                else
                                {
                                    attachConfirmHosei.HoseiInformations.Add(new HoseiInformation(hoseiInf));
                                }
                            }
                        }
                        else
                        {
                            // Without a split-pattern match, the whole correction text becomes one
                            // entry and no coefficient text is set.
                            attachConfirmHosei.HoseiInformations.Add(new HoseiInformation(tmpHoseiOnly));
                        }
                        // ------------ここまで補正情報分解が行われる箇所
                        var distinctHoseiInformations = attachConfirmHosei.HoseiInformations.Distinct().ToList();
                        attachConfirmHosei.HoseiInformations.Clear();
                        attachConfirmHosei.HoseiInformations.AddRange(distinctHoseiInformations);
                    }
                    else
                    {
                        // No correction marker: the serial is the raw column, unchanged.
                        serial = gridContentsCoreElement.NameSpaceSerialNumber;
                    }

                    //摘要欄から各情報を取得する
                    List<int> summaryKeisanyoSyuukeiPattern;
                    List<AttachKanrikuInformationEntity> summaryKanrikuInformation;
                    List<HoseiInformation> hoseis;
                    string fImportPriceOrgRule;
                    List<string> remainSummaries;
                    // GetSummaryInformations reads the raw Summaries, not labelSummaries. It
                    // returns six values: summary line references, kanriku entries, correction
                    // entries, an import-price rule, the leftover summaries and the unit-price
                    // correction.
                    AttachTankaHoseiInformationEntity attachTankaInfo;
                    (summaryKeisanyoSyuukeiPattern, summaryKanrikuInformation, hoseis, fImportPriceOrgRule, remainSummaries, attachTankaInfo) =
                        MimenixDobokuConverterUtility.GetSummaryInformations(
                            gridContentsCoreElement.Summaries,
                            ConverterConf.SyozappiSyuukeiMark,//集計文字
                            ConverterConf.SyozappiSyuukeiSplitMark,//小数点以下の範囲
                            ConverterConf.SummaryKanrikuRegexPattern,//県単価管理コード取得のパターン
                            ConverterConf.SummaryCodeWordRegexPattern,//取込単価数量が取得できるコード文を取得するパターン
                            ConverterConf.JapaneseRegexPattern,//グループ補正数を取得する
                            ConverterConf.SummaryTankaHosei,//単価補正文言
                            ConverterConf.SyozappiRituMark,//集め値文字
                            ConverterConf.SyozappiRituUnitMark,//集め値の単位
                            ConverterConf.TankaHoseiDivisionMark//単価補正の補正数(必須/任意)の区切り文字
                            );
                    // Each result is merged differently. Line references replace the empty
                    // default; kanriku and correction entries are appended, so corrections from
                    // the serial come first; the rule fills naibuKoteiNo only when NameSpaceCode
                    // was empty.
                    if (summaryKeisanyoSyuukeiPattern.Any())
                    {
                        summaryKeisanyoSyuukeiPatterns = summaryKeisanyoSyuukeiPattern;
                    }
                    if (summaryKanrikuInformation.Any())
                    {
                        attachKanrikuInformations.AddRange(summaryKanrikuInformation);
                        attachKanrikuInformations = attachKanrikuInformations.Distinct().ToList();
                    }
                    if (hoseis.Any())
                    {
                        attachConfirmHosei.HoseiInformations.AddRange(hoseis);
                        var distinctHoseiInformations = attachConfirmHosei.HoseiInformations.Distinct().ToList();
                        attachConfirmHosei.HoseiInformations.Clear();
                        attachConfirmHosei.HoseiInformations.AddRange(distinctHoseiInformations);
                    }
                    if (string.IsNullOrEmpty(naibuKoteiNo) && !string.IsNullOrEmpty(fImportPriceOrgRule))
                    {
                        naibuKoteiNo = fImportPriceOrgRule;
                    }
                    // The leftover summaries replace labelSummaries, so any list produced by the
                    // rounding or rate steps above gives way to what GetSummaryInformations left
                    // of the raw summaries.
                    labelSummaries = remainSummaries;

                    //条件リスト変換
                    List<PDFConditionEntity> memogyo = new List<PDFConditionEntity>();
                    // Same condition handling as for memo rows: a match of IsRealNumberInputWord
                    // replaces the text and sets the flag, and "@" alone sets the skip flag.
                    foreach (var itemCond in gridContentsCoreElement.NameSpaceConditions)
                    {
                        string cond = itemCond;
                        bool isRep = false;
                        if (!string.IsNullOrEmpty(itemCond) && Regex.IsMatch(itemCond, ConverterConf.IsRealNumberInputWord))
                        {
                            cond = Regex.Match(itemCond, ConverterConf.IsRealNumberInputWord).Value;
                            isRep = true;
                        }

                        memogyo.Add
                            (new PDFConditionEntity(string.Empty, string.Empty, string.Empty, cond, cond == "@", isRep)
                            );
                    }

                    //項目情報を格納する
                    gridContentsCoreEntities.Add(new GridContentsCoreEntity(
                        originalPath,//取込元URLまたはパス
                        gridContentsCoreElement.Page,//ページ
                        gridContentsCoreElement.LineNumber,//行番号
                        pDFOutLineKbn,//LineInformationEntity
                        serial,//連番
                        attachConfirmHosei,//AttachConfirmHoseiInformation
                        attachKanrikuInformations,//県単価要素
                        gridContentsCoreElement.NameSpaceCode,//項目コード
                        daikahyouMidashiMei,//項目名
                        string.Empty,//規格
                        memogyo,//条件
                        gridContentsCoreElement.QuantityUnit,//数量単位
                        quantity,//数量
                        manki,//満貴
                        goukeikingaku,//金額
                        labelSummaries,//摘要
                        summaryKeisanyoSyuukeiPatterns,//積上げ条件(行番号)
                        naibuKoteiNo,//取込単価条件
                        attachTankaInfo,//単価補正
                        new List<UsedTourokutankaInformationEntity>())//登録単価
                        );
                    //変換ポイント+1
                    SuccessConvertPoint++;
                }
            }

            //積上条件(GridContentsEntity)
            List<PDFConditionEntity> pdfCondition = new List<PDFConditionEntity>();
            // Grid-level conditions keep their code, name and input value, and the value is cut to
            // its IsRealNumberInputWord match when there is one. The skip flag compares with
            // ConverterConf.IsSkipWord, not the literal "@" used for row conditions. Each
            // condition earns a point.
            if (gridContentsElement.ConditionElements.Any())
            {
                foreach (var conditionElement in gridContentsElement.ConditionElements)
                {
                    string cond = conditionElement.ConditionValue;
                    bool isRep = false;
                    if (!string.IsNullOrEmpty(cond) && Regex.IsMatch(cond, ConverterConf.IsRealNumberInputWord))
                    {
                        cond = Regex.Match(cond, ConverterConf.IsRealNumberInputWord).Value;
                        isRep = true;
                    }
                    pdfCondition.Add(
                        new PDFConditionEntity(
                            conditionElement.ConditionCode,
                            conditionElement.ConditionName,
                            conditionElement.ConditionInputValue,
                            cond,
                            cond == ConverterConf.IsSkipWord,
                            isRep)
                        );
                    //変換ポイント+1
                    SuccessConvertPoint++;
                }
            }
            //支店番号(GridContentsEntity)
            List<BranchNumberEntity> branchNumbers = new List<BranchNumberEntity>();
            // Each branch number element becomes a BranchNumberEntity and earns a point; an empty
            // list gives an empty result.
            if (gridContentsElement.BranchNumbersElements.Any())
            {
                foreach (var branchNumberElement in gridContentsElement.BranchNumbersElements)
                {
                    branchNumbers.Add(
                        new BranchNumberEntity(branchNumberElement.BranchNumber)
                        );
                    //変換ポイント+1
                    SuccessConvertPoint++;
                }
            }
            // Memo and item rows, grid conditions and branch numbers go back to the caller. The
            // total and unit price travel only through titleGoukeikingaku and titleTanka.
            return new GridContentsEntity(gridContentsCoreEntities, pdfCondition, branchNumbers);
        }

        /// <summary>
        /// 情報取得成功ポイント
        /// </summary>
        public int SuccessConvertPoint { get; private set; }

        /// <summary>
        /// ダイカ表情報
        /// </summary>
        public IEnumerable<DaikahyouEntity> DaikahyouDatas { get; private set; }
    }
}
