using System;
using System.Collections.Generic;
using System.Linq;
using XMLParserLibrary.Entities;
using XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Entities;
using Privizo.Common.Format;
using XMLParserLibrary.Elements;
using System.Text.RegularExpressions;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Converter
{
    /// <summary>
    /// デフォルト登録単価変換メソッド
    /// </summary>
    class LorrimexKendoDefaultTourokutankaConverter
    {
        /// <summary>
        /// 変換処理に成功した回数
        /// </summary>
        public int SuccessConvertPoint { get; private set; }

        /// <summary>
        /// 登録単価入力データ
        /// </summary>
        public IEnumerable<TourokutankaEntity> TourokutankaDatas { get; private set; }

        /// <summary>
        /// コンバータ設定
        /// </summary>
        private LorrimexKendoConverterConf ConverterConf { get; } = new LorrimexKendoConverterConf();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        internal LorrimexKendoDefaultTourokutankaConverter(string originalPath, LorrimexKendoIndividualUnitPriceGridDocumentEntity[] individualUnitPriceGridDocuments)
        {
            //登録単価変換リスト
            List<TourokutankaEntity> convertList = new List<TourokutankaEntity>();

            //個別単価表がNULLでなければ
            if (individualUnitPriceGridDocuments != null)
            {
                //取得した個別単価表を分割してループ処理
                foreach (var individualUnitPriceGridDocument in individualUnitPriceGridDocuments.Where(x => string.IsNullOrEmpty(x.Name) == false))
                {
                    //単価
                    ApproximateDoubleElemnt price = new ApproximateDoubleElemnt();

                    //単価がNULL出なければ
                    if (string.IsNullOrEmpty(individualUnitPriceGridDocument.UnitPrice) == false)
                    {
                        //単価をDouble型で変換できれば
                        if (double.TryParse(individualUnitPriceGridDocument.UnitPrice.VBReplaceNarrow(), out double price_parsed))
                        {
                            //単価を設定
                            price.Value = price_parsed;
                        }
                        else
                        {
                            //単価を「0」で設定
                            price.Value = 0;
                        }
                    }
                    else
                    {
                        //白紙部分をTRUEに設定
                        price.IsBlank = true;
                    }

                    //拾得単価区分の文字列置換
                    string unitcode = individualUnitPriceGridDocument.UnitPriceCode.Replace(ConverterConf.RemoveCodeWord1, "").Replace(ConverterConf.RemoveCodeWord2, "");

                    // Searches for the link separator in the code after the remove words have been
                    // stripped. When nothing matches, Regex.Match returns a failed match whose
                    // Index is 0, so the test below treats "no separator" the same as a separator
                    // found at the very first character.
                    Match m = Regex.Match(unitcode, ConverterConf.LinkCodeWordRegexPattern);
                    // Input class: the part of the cleaned code before the separator, or the whole
                    // cleaned code when it is not split.
                    string InKBN;
                    // Remainder of the cleaned code after the separator. It stays empty when the
                    // code is not split, so the entity always receives both parts.
                    string unitcode_Input;
                    // Only a separator found after at least one character splits the code, so a
                    // split never yields an empty input class. A separator at index 0, or no
                    // separator at all, leaves the whole code as the input class with no
                    // remainder.
                    if (m.Index > 0)
                    {
                        // Takes everything before the match. For example, a match at index 2 in a
                        // six-character code gives the first two characters as the input class.
                        InKBN = unitcode.Substring(0, m.Index);
                        // Skips exactly one character at the match position. In the same
                        // six-character code with a match at index 2, the remainder is the last
                        // three characters; if the pattern matched more than one character, the
                        // extra characters stay at the front of the remainder.
                        unitcode_Input = unitcode.Substring(m.Index + 1);
                    }
                    else
                    {
                        // No usable separator, so the whole cleaned code becomes the input class
                        // unchanged.
                        InKBN = unitcode;
                        // Empty rather than null, so the entity's second code part is always a
                        // string, even for unsplit codes.
                        unitcode_Input = string.Empty;
                    }

                    //管理費対象情報リスト
                    List<AttachKanrikuInformationEntity> attachWarikomiTaishoInformationEntities = GetKanrikuInformation(individualUnitPriceGridDocument);

                    //取得した資源区分情報が支給品なら
                    if (individualUnitPriceGridDocument.ResourceCategory == ConverterConf.ResourceCategoryWord6)
                    {
                        //管理区：K3要素追加
                        attachWarikomiTaishoInformationEntities.Add(new AttachKanrikuInformationEntity(true, "管理区:K3（支給品）"));
                    }

                    //コメント文字列
                    List<string> comments = new List<string>();
                    // Copies the summaries one by one into a new list, so the entity holds its own
                    // list and later additions to it do not go into the row's Summaries
                    // collection. Because Summaries is enumerated here and joined again below,
                    // every named row must carry a non-null Summaries.
                    foreach (var comment in individualUnitPriceGridDocument.Summaries)
                    {
                        // Keeps one entry per summary line in source order, including empty or
                        // whitespace-only lines; only the memo check below merges them into a
                        // single string.
                        comments.Add(comment);
                    }

                    //登録単価区分代入
                    string registerUnitPriceCode = string.Empty;

                    //登録単価区分が「市場単価」なら
                    if (individualUnitPriceGridDocument.ResourceCategory.Contains(ConverterConf.ResourceCategoryWord1))
                    {
                        //登録単価区分に「市場単価」を設定
                        registerUnitPriceCode = "市場単価";
                    }
                    //登録単価区分が「材料費」なら
                    else if (individualUnitPriceGridDocument.ResourceCategory.Contains(ConverterConf.ResourceCategoryWord2))
                    {
                        //登録単価区分に「材料」を設定
                        registerUnitPriceCode = "材料";
                    }

                    else if (individualUnitPriceGridDocument.ResourceCategory.Contains(ConverterConf.ResourceCategoryWord3))
                    {
                        //登録単価区分に「材料」を設定
                        registerUnitPriceCode = "材料";
                    }
                    //登録単価区分が「損料」なら
                    else if (individualUnitPriceGridDocument.ResourceCategory.Contains(ConverterConf.ResourceCategoryWord4))
                    {
                        //登録単価区分に「損料」を設定
                        registerUnitPriceCode = "損料";
                    }
                    //登録単価区分が「運賃」なら
                    else if (individualUnitPriceGridDocument.ResourceCategory.Contains(ConverterConf.ResourceCategoryWord5))
                    {
                        //登録単価区分に「材料」を設定
                        registerUnitPriceCode = "材料";
                    }
                    //取得した資源区分情報が支給品なら
                    else if (individualUnitPriceGridDocument.ResourceCategory.Contains(ConverterConf.ResourceCategoryWord6))
                    {
                        //登録単価区分に「材料」を設定
                        registerUnitPriceCode = "材料";
                    }
                    //登録単価区分が「労務費」なら
                    else if (individualUnitPriceGridDocument.ResourceCategory.Contains(ConverterConf.ResourceCategoryWord7))
                    {
                        //登録単価区分に「労務」を設定
                        registerUnitPriceCode = "労務";
                    }

                    //自分自身の単価区分が除外対象のWordに含まれていたら
                    if (individualUnitPriceGridDocument.UnitPriceCode.Contains(ConverterConf.RemoveCodeWord1))
                    {
                        //登録単価区分に「賃料（機械）」を設定
                        registerUnitPriceCode = "賃料（機械）";
                    }

                    //自分自身の単価区分が除外対象のWordに含まれていたら
                    if (individualUnitPriceGridDocument.UnitPriceCode.Contains(ConverterConf.RemoveCodeWord2))
                    {
                        //登録単価区分に「労務」を設定
                        registerUnitPriceCode = "労務";
                    }

                    //メモ精査
                    bool isMemoCheckTarget = false;
                    // Joins the summaries with no separator, so the lines "AB" and "CD" become
                    // "ABCD". The pattern can therefore match text that spans the boundary between
                    // two summary lines. A memo that is empty or whitespace only never sets the
                    // check flag, whatever the pattern is.
                    string memo = string.Join("", individualUnitPriceGridDocument.Summaries);

                    //メモがNULLでなければ 且つ メモがNULL・空白でなければ 且つ メモの文字列に単価取得できない文言が含まれていたら
                    if (string.IsNullOrEmpty(memo) == false && string.IsNullOrWhiteSpace(memo) == false && Regex.IsMatch(memo, ConverterConf.IsNotSiteClosingCorrectionTargetRegexPattern))
                    {
                        //メモチェック対象フラグをTRUEに設定
                        isMemoCheckTarget = true;
                    }

                    //登録単価加工情報
                    AttachTankaHoseiInformationEntity attachTankaHoseiInformationEntity = new AttachTankaHoseiInformationEntity();

                    //登録単価式
                    TourokutankaEntity tourokutanka = new TourokutankaEntity
                       (
                           originalPath,
                           individualUnitPriceGridDocument.Page,
                           individualUnitPriceGridDocument.TotalLineNumber,
                           individualUnitPriceGridDocument.PageLineNumber,
                           InKBN,
                           unitcode_Input,
                           individualUnitPriceGridDocument.Name,
                           individualUnitPriceGridDocument.Standard,
                           individualUnitPriceGridDocument.Unit,
                           price,
                           registerUnitPriceCode,
                           attachWarikomiTaishoInformationEntities,
                           comments,
                           attachTankaHoseiInformationEntity,
                           isMemoCheckTarget
                       );

                    //登録単価変換リストに変換後の結果を追加
                    convertList.Add(tourokutanka);

                    //変換処理に成功した回数をインクリメント
                    SuccessConvertPoint++;
                }
            }

            //代入
            TourokutankaDatas = convertList;
        }

        /// <summary>
        /// 管理費対象情報要素取得メソッド
        /// </summary>
        /// <param name="individualUnitPriceGridDocument"></param>
        /// <returns></returns>
        private List<AttachKanrikuInformationEntity> GetKanrikuInformation(LorrimexKendoIndividualUnitPriceGridDocumentEntity individualUnitPriceGridDocument)
        {
            //管理費対象情報リスト
            List<AttachKanrikuInformationEntity> kanrikuInformations = new List<AttachKanrikuInformationEntity>();

            //管理区指定C1が部分一致するものが含まれていたら
            if (ConverterConf.ManagementCostCategory_1.Any(x => Regex.IsMatch(individualUnitPriceGridDocument.ManagementCostCategory, x)))
            {
                //管理費対象情報に管理区：1要素追加
                kanrikuInformations.Add(new AttachKanrikuInformationEntity(true, "管理区:1"));
            }
            //管理区指定C2が部分一致するものが含まれていたら
            else if (ConverterConf.ManagementCostCategory_2.Any(x => Regex.IsMatch(individualUnitPriceGridDocument.ManagementCostCategory, x)))
            {
                //管理費対象情報に管理区：2要素追加
                kanrikuInformations.Add(new AttachKanrikuInformationEntity(true, "管理区:2"));
            }
            //管理区指定C5が部分一致するものが含まれていたら
            else if (ConverterConf.ManagementCostCategory_5.Any(x => Regex.IsMatch(individualUnitPriceGridDocument.ManagementCostCategory, x)))
            {
                //管理費対象情報に管理区：5要素追加
                kanrikuInformations.Add(new AttachKanrikuInformationEntity(true, "管理区:5"));
            }
            //管理区指定C7が部分一致するものが含まれていたら
            else if (ConverterConf.ManagementCostCategory_7.Any(x => Regex.IsMatch(individualUnitPriceGridDocument.ManagementCostCategory, x)))
            {
                //管理費対象情報に管理区：7要素追加
                kanrikuInformations.Add(new AttachKanrikuInformationEntity(true, "管理区:7"));
            }
            //管理区指定C8が部分一致するものが含まれていたら
            else if (ConverterConf.ManagementCostCategory_8.Any(x => Regex.IsMatch(individualUnitPriceGridDocument.ManagementCostCategory, x)))
            {
                //管理費対象情報に管理区：8要素追加
                kanrikuInformations.Add(new AttachKanrikuInformationEntity(true, "管理区:8"));
            }
            //管理区指定C9が部分一致するものが含まれていたら
            else if (ConverterConf.ManagementCostCategory_9.Any(x => Regex.IsMatch(individualUnitPriceGridDocument.ManagementCostCategory, x)))
            {
                //管理費対象情報に管理区：9要素追加
                kanrikuInformations.Add(new AttachKanrikuInformationEntity(true, "管理区:9"));
            }
            //管理区指定CTが部分一致するものが含まれていたら
            else if (ConverterConf.ManagementCostCategory_T.Any(x => Regex.IsMatch(individualUnitPriceGridDocument.ManagementCostCategory, x)))
            {
                //管理費対象情報に管理区：T要素追加
                kanrikuInformations.Add(new AttachKanrikuInformationEntity(true, "管理区:T"));
            }
            //管理区指定CK1が部分一致するものが含まれていたら
            else if (ConverterConf.ManagementCostCategory_K1.Any(x => Regex.IsMatch(individualUnitPriceGridDocument.ManagementCostCategory, x)))
            {
                //管理費対象情報に管理区：K1要素追加
                kanrikuInformations.Add(new AttachKanrikuInformationEntity(true, "管理区:K1"));
            }
            //管理区指定CK2が部分一致するものが含まれていたら
            else if (ConverterConf.ManagementCostCategory_K2.Any(x => Regex.IsMatch(individualUnitPriceGridDocument.ManagementCostCategory, x)))
            {
                //管理費対象情報に管理区：K2要素追加
                kanrikuInformations.Add(new AttachKanrikuInformationEntity(true, "管理区:K2"));
            }
            //管理区指定CK3が部分一致するものが含まれていたら
            else if (ConverterConf.ManagementCostCategory_K3.Any(x => Regex.IsMatch(individualUnitPriceGridDocument.ManagementCostCategory, x)))
            {
                //管理費対象情報に管理区：K3要素追加
                kanrikuInformations.Add(new AttachKanrikuInformationEntity(true, "管理区:K3"));
            }
            //管理区指定CK4が部分一致するものが含まれていたら
            else if (ConverterConf.ManagementCostCategory_K4.Any(x => Regex.IsMatch(individualUnitPriceGridDocument.ManagementCostCategory, x)))
            {
                //管理費対象情報に管理区：K4要素追加
                kanrikuInformations.Add(new AttachKanrikuInformationEntity(true, "管理区:K4"));
            }
            //管理区指定CUが部分一致するものが含まれていたら
            else if (ConverterConf.ManagementCostCategory_U.Any(x => Regex.IsMatch(individualUnitPriceGridDocument.ManagementCostCategory, x)))
            {
                //管理費対象情報に管理区：U要素追加
                kanrikuInformations.Add(new AttachKanrikuInformationEntity(true, "管理区:U"));
            }
            //管理区指定CHが部分一致するものが含まれていたら
            else if (ConverterConf.ManagementCostCategory_H.Any(x => Regex.IsMatch(individualUnitPriceGridDocument.ManagementCostCategory, x)))
            {
                //管理費対象情報に管理区：H要素追加
                kanrikuInformations.Add(new AttachKanrikuInformationEntity(true, "管理区:H"));
            }

            //管理費対象情報の結果を戻す
            return kanrikuInformations;
        }
    }
}
