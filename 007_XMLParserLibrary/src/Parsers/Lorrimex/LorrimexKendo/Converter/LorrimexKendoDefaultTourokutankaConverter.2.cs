/*
 * Converts each named unit-price grid row into a TourokutankaEntity, all inside the constructor,
 * so a converter is single-use and its results are ready once it is built. For each row it parses
 * the price, splits the cleaned code into a link code and a unit-price code, collects
 * management-category entries from GetKanrikuInformation, picks a cost-kind name, and sets a
 * correction flag from the summary text. All patterns and keywords come from one
 * LorrimexKendoConverterConf instance. Afterwards, TourokutankaDatas and SuccessConvertPoint
 * describe the same set of records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XMLParserLibrary.Entities;
using XMLParserLibrary.Elements;
using XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Entities;
using System.Text.RegularExpressions;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Converter
{
    #region ユーティリティークラス
    /// <summary>
    /// 神奈川県：県・仕様書施工単価データコンバーター（標準単価データへの変換）
    /// </summary>
    internal class LorrimexKendoDefaultTourokutankaConverter
    {
        /// <summary>
        /// 単価のコンバート成功件数
        /// </summary>
        public int SuccessConvertPoint
        {
            // Only the constructor increments this, once per record added, so it always equals the
            // number of entries in TourokutankaDatas.
            get;
            private set;
        }

        /// <summary>
        /// 変換された標準単価データ
        /// </summary>
        public IEnumerable<TourokutankaEntity> TourokutankaDatas
        {
            // Always assigned by the constructor, even when the input array is null, so this is
            // never null after construction.
            get;
            private set;
        }

        /// <summary>
        /// Supplies every keyword, regex pattern and category pattern list used below; each
        /// converter creates its own instance.
        /// </summary>
        private LorrimexKendoConverterConf ConverterConf { get; } = new LorrimexKendoConverterConf();

        /// <summary>
        /// インスタンスの初期化子
        /// <para>
        ///     indexは0から始まります
        /// </para>
        /// </summary>
        /// <param name="originalPath"></param>
        /// <param name="individualUnitPriceGridDocuments"></param>
        internal LorrimexKendoDefaultTourokutankaConverter(string originalPath, LorrimexKendoIndividualUnitPriceGridDocumentEntity[] individualUnitPriceGridDocuments)
        {
            // Records are added in input order, skipping unnamed rows, so the output order follows
            // the source rows.
            List<TourokutankaEntity> originCoversionDataList = new List<TourokutankaEntity>();
            // A null array gives an empty result and a count of zero instead of throwing.
            if (individualUnitPriceGridDocuments != null)
            {
                // Rows with a null or empty Name are dropped entirely: they produce no record and
                // are not counted.
                foreach (var individualUnitPriceGridDocument in individualUnitPriceGridDocuments.Where(x => !string.IsNullOrEmpty(x.Name)))
                {
                    // 価格（金額）
                    ApproximateDoubleElemnt UntiPriceValue = new ApproximateDoubleElemnt();
                    // A row with non-empty price text that fails to parse gets a price of 0 but is
                    // not marked blank. Only missing or empty text sets IsBlank, so "unreadable"
                    // and "absent" stay distinguishable.
                    double _unitPrice = 0;
                    if (!string.IsNullOrEmpty(individualUnitPriceGridDocument.UnitPrice))
                    {
                        // 変な文字列が入っているのでVBのReplaceNarrowを移植して除外
                        if (double.TryParse(Privizo.Common.Format.PrivizoFormating.VBReplaceNarrow(individualUnitPriceGridDocument.UnitPrice), out _unitPrice))
                        {
                            // The text is normalised by VBReplaceNarrow before parsing; the parse
                            // uses the current culture's number format.
                            UntiPriceValue.Value = _unitPrice;
                        }
                        else
                        {
                            // Whitespace-only price text also reaches this branch, because the
                            // emptiness check above does not trim it.
                            UntiPriceValue.Value = 0;
                        }
                    }
                    else
                    {
                        // 完全にnullだった場合は未知の値
                        UntiPriceValue.IsBlank = true;
                    }

                    /// 単価CD
                    string TankaCD = individualUnitPriceGridDocument.UnitPriceCode.Replace(ConverterConf.RemoveCodeWord1, "").Replace(ConverterConf.RemoveCodeWord2, "");

                    // リンクコードのパターン
                    Match linkStrMatch = Regex.Match(TankaCD, ConverterConf.LinkCodeWordRegexPattern);

                    // リンクコードと単価CD
                    string joinUpCD = string.Empty;
                    // Stays empty when the code has no separator match, or when the match is at
                    // index 0. For example, if the pattern matches at index 4 of an
                    // eight-character code, joinUpCD gets characters 0–3 and upperTnk gets 5–7.
                    // Exactly one character, the one at index 4, is dropped, whatever the match
                    // length.
                    string upperTnk = string.Empty;
                    
                    // 区切りがついているかどうか
                    if (linkStrMatch.Index > 0)
                    {
                        // 区切りより前の文字列とともに連結単価コードとして別変数に格納
                        joinUpCD = TankaCD.Substring(0, linkStrMatch.Index);
                        // 次に区切りの後ろの部分を別変数に格納する
                        upperTnk = TankaCD.Substring(linkStrMatch.Index + 1);
                    }
                    else
                    {
                        // 区切りがない場合はそのまま連結単価コードに格納する
                        joinUpCD = TankaCD;
                    }


                    /// 管理区（スーパークラス Entityの使用）
                    List<AttachKanrikuInformationEntity> kanrikuInfo = GetKanrikuInformation(individualUnitPriceGridDocument);
                    // Uses exact equality, unlike the Contains checks below. When it matches, this
                    // entry is added after whatever GetKanrikuInformation returned, so the list
                    // can hold two entries.
                    if (individualUnitPriceGridDocument.ResourceCategory == ConverterConf.ResourceCategoryWord6)
                    {
                        kanrikuInfo.Add(new AttachKanrikuInformationEntity(true, "管理区:K3（支給品）"));
                    }

                    /// 摘要行（スーパークラス Entityの使用）
                    List<string> asList = new List<string>();
                    // Summaries must be non-null; it is read here and again for the join below.
                    // The copy gives the record its own list.
                    foreach (string summary in individualUnitPriceGridDocument.Summaries)
                    {
                        asList.Add(summary);
                    }

                    /// 科目（スーパークラス Entityの使用）
                    string SubjectNm = string.Empty;

                    /// 単価の種別名が含まれている場合
                    if (individualUnitPriceGridDocument.ResourceCategory.Contains(ConverterConf.ResourceCategoryWord1))
                    {
                        // The chain is first-match in configuration order, so a category
                        // containing several keywords takes the earliest one. If none match,
                        // SubjectNm stays empty. ResourceCategory must be non-null, because
                        // Contains is called on it.
                        SubjectNm = "市場単価";
                    }

                    else if (individualUnitPriceGridDocument.ResourceCategory.Contains(ConverterConf.ResourceCategoryWord2))
                    {
                        SubjectNm = "材料";
                    }

                    else if (individualUnitPriceGridDocument.ResourceCategory.Contains(ConverterConf.ResourceCategoryWord3))
                    {
                        SubjectNm = "材料";
                    }

                    else if (individualUnitPriceGridDocument.ResourceCategory.Contains(ConverterConf.ResourceCategoryWord4))
                    {
                        // Only the fourth keyword maps to a rental-loss kind; the second, third,
                        // fifth and sixth keywords all map to material.
                        SubjectNm = "損料";
                    }
                    else if (individualUnitPriceGridDocument.ResourceCategory.Contains(ConverterConf.ResourceCategoryWord5))
                    {
                        SubjectNm = "材料";
                    }
                    else if (individualUnitPriceGridDocument.ResourceCategory.Contains(ConverterConf.ResourceCategoryWord6)) // 支給品
                    {
                        SubjectNm = "材料";
                    }
                    else if (individualUnitPriceGridDocument.ResourceCategory.Contains(ConverterConf.ResourceCategoryWord7))
                    {
                        // The two code checks below run after this chain and override its result.
                        SubjectNm = "労務";
                    }

                    // The test uses the raw UnitPriceCode, because TankaCD has already had both
                    // words removed.
                    if (individualUnitPriceGridDocument.UnitPriceCode.Contains(ConverterConf.RemoveCodeWord1)) // 賃料に
                    {
                        // A code containing the first removal word is reclassified as machine
                        // rental, regardless of its resource category.
                        SubjectNm = "賃料（機械）";
                    }

                    // Runs last, so a code containing both removal words ends up as labour.
                    if (individualUnitPriceGridDocument.UnitPriceCode.Contains(ConverterConf.RemoveCodeWord2)) // 労務に
                    {
                        SubjectNm = "労務";
                    }


                    /// 現場経費・工事完了高補正
                    bool IsSiteClosingCorrectionTarget = false;

                    /// 摘要行の文字列の結合
                    string joinUpLine = string.Join("", individualUnitPriceGridDocument.Summaries);

                    // 自由記述覧チェック（調達単価）
                    if (!string.IsNullOrEmpty(joinUpLine) && !string.IsNullOrWhiteSpace(joinUpLine) && Regex.IsMatch(joinUpLine, ConverterConf.IsNotSiteClosingCorrectionTargetRegexPattern))
                    {
                        // Set only when the concatenated summary lines, joined without separators,
                        // match the configured pattern. The flag is passed to the record as
                        // hasContractCorrectionTarget. Because the lines are joined, a pattern can
                        // match text that spans two summary lines.
                        IsSiteClosingCorrectionTarget = true;
                    }

                    /// 単価」補正情報（常に空）
                    AttachTankaHoseiInformationEntity attachTankaHosei = new AttachTankaHoseiInformationEntity();



                    // Page, the running line number and the page line number are copied from the
                    // source row so each record can be traced back to its position in the original
                    // file.
                    originCoversionDataList.Add(
                        new TourokutankaEntity(
                          originalPath: originalPath,
                          page: individualUnitPriceGridDocument.Page,
                          originIndex: individualUnitPriceGridDocument.TotalLineNumber,
                          pageLineNumber: individualUnitPriceGridDocument.PageLineNumber,
                          linkCode: joinUpCD,
                          unitPriceCode: upperTnk,
                          unitName: individualUnitPriceGridDocument.Name,
                          unitStandardText: individualUnitPriceGridDocument.Standard,
                          unitUnitText: individualUnitPriceGridDocument.Unit,
                          unitPriceValue: UntiPriceValue,
                          unitPriceKindsName: SubjectNm,
                          attachKanrikuInformation: kanrikuInfo,
                          abstractLines: asList,
                          attachTankaHosei: attachTankaHosei,
                          hasContractCorrectionTarget: IsSiteClosingCorrectionTarget));




                    //標準単価の編成件数を記憶
                    SuccessConvertPoint += 1;
                }
            }
            // The list is exposed as IEnumerable, so callers read it but the property gives them
            // no way to add rows through this type.
            this.TourokutankaDatas = originCoversionDataList;
        }

        /// <summary>
        /// 管理区情報を所得
        /// </summary>
        /// <param name="individualUnitPriceGridDocument"></param>
        /// <returns></returns>
        private List<AttachKanrikuInformationEntity> GetKanrikuInformation(LorrimexKendoIndividualUnitPriceGridDocumentEntity individualUnitPriceGridDocument)
        {
            // Returns at most one entry: the first category, in this fixed order, whose pattern
            // list has any regex matching the row's ManagementCostCategory.
            List<AttachKanrikuInformationEntity> kanrikuInformation = new List<AttachKanrikuInformationEntity>();

            // Regex.IsMatch throws on a null input, so ManagementCostCategory must be non-null for
            // every named row. Patterns are unanchored unless the configuration anchors them, so a
            // partial match is enough.
            if (ConverterConf.ManagementCostCategory_1.Any(x => Regex.IsMatch(individualUnitPriceGridDocument.ManagementCostCategory, x)))
            {
                // 1
                kanrikuInformation.Add(new AttachKanrikuInformationEntity(true, "管理区:1"));
            }
            else if (ConverterConf.ManagementCostCategory_2.Any(x => Regex.IsMatch(individualUnitPriceGridDocument.ManagementCostCategory, x)))
            {
                // 2
                kanrikuInformation.Add(new AttachKanrikuInformationEntity(true, "管理区:2"));
            }
            else if (ConverterConf.ManagementCostCategory_5.Any(x => Regex.IsMatch(individualUnitPriceGridDocument.ManagementCostCategory, x)))
            {
                // 5
                kanrikuInformation.Add(new AttachKanrikuInformationEntity(true, "管理区:5"));
            }
            else if (ConverterConf.ManagementCostCategory_7.Any(x => Regex.IsMatch(individualUnitPriceGridDocument.ManagementCostCategory, x)))
            {
                // 7
                kanrikuInformation.Add(new AttachKanrikuInformationEntity(true, "管理区:7"));
            }
            else if (ConverterConf.ManagementCostCategory_8.Any(x => Regex.IsMatch(individualUnitPriceGridDocument.ManagementCostCategory, x)))
            {
                // 8
                kanrikuInformation.Add(new AttachKanrikuInformationEntity(true, "管理区:8"));
            }
            else if (ConverterConf.ManagementCostCategory_9.Any(x => Regex.IsMatch(individualUnitPriceGridDocument.ManagementCostCategory, x)))
            {
                // 9
                kanrikuInformation.Add(new AttachKanrikuInformationEntity(true, "管理区:9"));
            }
            else if (ConverterConf.ManagementCostCategory_T.Any(x => Regex.IsMatch(individualUnitPriceGridDocument.ManagementCostCategory, x)))
            {
                // T
                kanrikuInformation.Add(new AttachKanrikuInformationEntity(true, "管理区:T"));
            }
            else if (ConverterConf.ManagementCostCategory_K1.Any(x => Regex.IsMatch(individualUnitPriceGridDocument.ManagementCostCategory, x)))
            {
                // K1
                kanrikuInformation.Add(new AttachKanrikuInformationEntity(true, "管理区:K1"));
            }
            else if (ConverterConf.ManagementCostCategory_K2.Any(x => Regex.IsMatch(individualUnitPriceGridDocument.ManagementCostCategory, x)))
            {
                // K2
                kanrikuInformation.Add(new AttachKanrikuInformationEntity(true, "管理区:K2"));
            }
            else if (ConverterConf.ManagementCostCategory_K3.Any(x => Regex.IsMatch(individualUnitPriceGridDocument.ManagementCostCategory, x)))
            {
                // K3
                kanrikuInformation.Add(new AttachKanrikuInformationEntity(true, "管理区:K3"));
            }
            else if (ConverterConf.ManagementCostCategory_K4.Any(x => Regex.IsMatch(individualUnitPriceGridDocument.ManagementCostCategory, x)))
            {
                // K4
                kanrikuInformation.Add(new AttachKanrikuInformationEntity(true, "管理区:K4"));
            }
            else if (ConverterConf.ManagementCostCategory_U.Any(x => Regex.IsMatch(individualUnitPriceGridDocument.ManagementCostCategory, x)))
            {
                // H
                kanrikuInformation.Add(new AttachKanrikuInformationEntity(true, "管理区:H"));
            }
            else if (ConverterConf.ManagementCostCategory_H.Any(x => Regex.IsMatch(individualUnitPriceGridDocument.ManagementCostCategory, x)))
            {
                // U
                kanrikuInformation.Add(new AttachKanrikuInformationEntity(true, "管理区:U"));
            }
            // When no category pattern matches, this list is empty; the constructor may still add
            // the supplied-goods entry to it.
            return kanrikuInformation;
        }
    }
    #endregion
}
