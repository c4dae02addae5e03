/*
 * Turns the parsed tree rows of an estimate into a list of UchiwakeEntity breakdown rows, which
 * UchiwakeElementDatas exposes once the constructor finishes. The constructor first finds which
 * rows fall inside the expense range. Within only those rows, it then finds which belong to a
 * common temporary cost group and which are disposal rows; all three results are lists of
 * TotalLineNumber values used as membership lookups. It then walks every row once in input order:
 * rows outside the expense range go through AddClassification, expense rows in either group go
 * through AddCommonTemporaryCost, and all other expense rows produce nothing. Both add methods
 * read the full row array again from the reader and append to one shared output list, whose
 * current size sets each new row's 1-based line number.
 */
using Privizo.Common.Format;
using System;
using System.Collections.Generic;
using System.Linq;
using XMLParserLibrary.Elements;
using XMLParserLibrary.Entities;
using XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Entities;
using XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Reader;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Converter
{
    /// <summary>
    /// 神奈川県 健判専用 内訳内容コンバータークラス
    /// </summary>
    class LorrimexKendoDefaultUchiwakeConverter
    {
        /// <summary>
        /// 変換成功件数を取得
        /// </summary>
        public int SuccessConvertPoint { get; private set; }

        /// <summary>
        /// 内訳情報リストを取得
        /// </summary>
        public IEnumerable<UchiwakeEntity> UchiwakeElementDatas { get; private set; }

        /// <summary>
        /// LorrimexKendoの変換設定を取得
        /// </summary>
        private LorrimexKendoConverterConf ConverterConf { get; } = new LorrimexKendoConverterConf();

        /// <summary>
        /// 変換基本クラス(AHコンバーター参考)
        /// </summary>
        internal LorrimexKendoDefaultUchiwakeConverter(string originalPath, AHPDFXMLLorrimexKendoReader beforeData)
        {
            // With no rows the constructor returns at once, so UchiwakeElementDatas stays null
            // rather than becoming an empty list.
            if (beforeData.TreeDocumentElements == null)
            {
                return;
            }

            List<UchiwakeEntity> uchiwakeElementList = new List<UchiwakeEntity>();

            LorrimexKendoTreeDocumentEntity[] treeDocumentElements = beforeData.TreeDocumentElements;
            //経費・共通仮設費積上対象のHashList（経費範囲の合計行番号一覧）
            IEnumerable<int> expenseAreaTotalLineNumbers = GetExpenseAreaTotalLineNumbers(treeDocumentElements);
            //経費・共通仮設費積上グループのList（経費範囲の共通行番号一覧）
            IEnumerable<int> commonTemporaryCostLineNumbers =
                GetKyoutsukasetsuhiKeiGroupLineNumbers(treeDocumentElements.Where(x => expenseAreaTotalLineNumbers.Any(y => y == x.TotalLineNumber)));
            //処分費範囲のList（経費範囲の処分費範囲一覧）
            IEnumerable<int> disposalCostLineNumbers = GetScrapGroupLineNumbers(treeDocumentElements.Where(x => expenseAreaTotalLineNumbers.Any(y => y == x.TotalLineNumber)));
            //内訳件数用のカウントアップ
            int lineCount = 0;

            // Output rows keep input order, because every row is visited exactly once in array
            // order and appended as it is met.
            foreach (LorrimexKendoTreeDocumentEntity treeDocument in treeDocumentElements)
            {
                // Membership is tested by TotalLineNumber, so row numbers act as unique keys
                // across the document; two rows sharing a number would be classified together.
                if (expenseAreaTotalLineNumbers.Any(x => x == treeDocument.TotalLineNumber))
                {
                    // The group and disposal checks form an else-if chain, so a row found in both
                    // lists is still added only once.
                    if (commonTemporaryCostLineNumbers.Any(n => n == treeDocument.TotalLineNumber))
                    {
                        //経費・共通仮設費積上グループの場合
                        AddCommonTemporaryCost(treeDocument, originalPath, beforeData, uchiwakeElementList, ref lineCount);
                    }
                    else if (disposalCostLineNumbers.Any(n => n == treeDocument.TotalLineNumber))
                    {
                        //処分費の場合
                        AddCommonTemporaryCost(treeDocument, originalPath, beforeData, uchiwakeElementList, ref lineCount);
                    }
                    //その他範囲は除外
                }
                else
                {
                    //分類行追加処理
                    AddClassification(treeDocument, originalPath, beforeData, uchiwakeElementList, ref lineCount);
                }
            }

            //プロパティに格納
            UchiwakeElementDatas = uchiwakeElementList;
        }

        /// <summary>
        /// 内訳リスト分類行追加
        /// </summary>
        /// <param name="treeDocument"></param>
        /// <param name="uchiwakeElementList"></param>
        private void AddClassification(LorrimexKendoTreeDocumentEntity treeDocument, string originalPath, AHPDFXMLLorrimexKendoReader beforeData, List<UchiwakeEntity> uchiwakeElements, ref int lineCount)
        {
            // Needs the whole row array, not just the current row, because the note looks at the
            // following row and the summary list looks back for a level-0 row.
            LorrimexKendoTreeDocumentEntity[] readTreeDocumentElements = beforeData.TreeDocumentElements;
            //分類行だと規定してしまう

            //行カウント
            lineCount += 1;
            //元ファイルパス
            string originalPath_tmp = originalPath;
            //ページ番号
            int page = treeDocument.Page;
            //DBアップロード用途の行
            int line = uchiwakeElements.Count + 1;
            // PDFパース時用の行
            int pageline = treeDocument.PageLineNumber;
            //行情報タイプ
            LineInformationEntity lineInformationType = new LineInformationEntity(LineInformationType.Default);
            //補正レベル
            int hoseiLevel = treeDocument.Level;
            //内訳チェック
            int chkHoseiLevel = -1;
            //名称
            string hoseiName = treeDocument.Name;
            //摘要
            string hoseiSummary = "";
            //数量単位
            string hoseiQuantityUnit = Privizo.Common.Format.PrivizoFormating.ReplacePrivizoFormatStringEx(treeDocument.QuantityUnit);
            //数量
            ApproximateDoubleElemnt hoseiQuantity = new ApproximateDoubleElemnt();
            // Quantity has three outcomes. Null or empty text marks the element blank and leaves
            // Value unset. Unparsable text sets Value to 0 without marking it blank. Parsable text
            // stores the parsed number. The text passes through VBReplaceNarrow first, and
            // Double.TryParse then uses the current culture with thousands separators allowed, so
            // "1,234.5" gives 1234.5 under a culture with comma grouping and a dot decimal point.
            if (!String.IsNullOrEmpty(treeDocument.Quantity))
            {
                if (Double.TryParse(PrivizoFormating.VBReplaceNarrow(treeDocument.Quantity), out double temDecimalQuantity))
                {
                    hoseiQuantity.Value = temDecimalQuantity;

                }
                else
                {
                    hoseiQuantity.Value = 0;
                }
            }
            else
            {
                hoseiQuantity.IsBlank = true;
            }
            //単価
            ApproximateDoubleElemnt hoseiUnitPrice = new ApproximateDoubleElemnt();
            // Unit price follows the same blank, zero-on-failure or parsed rule as quantity.
            if (!String.IsNullOrEmpty(treeDocument.UnitPrice))
            {
                if (Double.TryParse(PrivizoFormating.VBReplaceNarrow(treeDocument.UnitPrice), out double temDecimalUnitPrice))
                {
                    hoseiUnitPrice.Value = temDecimalUnitPrice;

                }
                else
                {
                    hoseiUnitPrice.Value = 0;
                }
            }
            else
            {
                hoseiUnitPrice.IsBlank = true;
            }
            //金額
            ApproximateDoubleElemnt hoseiPrice = new ApproximateDoubleElemnt();
            // Amount follows the same rule, so a Value of 0 can mean either a real zero or text
            // that failed to parse; only IsBlank marks an empty cell.
            if (!String.IsNullOrEmpty(treeDocument.Price))
            {
                if (Double.TryParse(PrivizoFormating.VBReplaceNarrow(treeDocument.Price), out double temDecimalHoseiPrice))
                {
                    hoseiPrice.Value = temDecimalHoseiPrice;
                }
                else
                {
                    hoseiPrice.Value = 0;
                }
            }
            else
            {
                hoseiPrice.IsBlank = true;
            }

            //備考
            string note = !readTreeDocumentElements.Any(x =>
                    x.TotalLineNumber == treeDocument.TotalLineNumber + 1 && x.Level > treeDocument.Level)
                ? PrivizoFormating.ReplacePrivizoFormatStringEx(treeDocument.Summary) : string.Empty;

            List<string> summary_list = new List<string>();
            // A level-0 row is its own top entry: the summary list gets its own formatted name
            // and, when present, its own formatted summary.
            if (treeDocument.Level == 0)
            {
                //レベル０のh、親情報は無い。
                summary_list.Add(PrivizoFormating.ReplacePrivizoFormatStringEx(treeDocument.Name));
                if (!string.IsNullOrEmpty(treeDocument.Summary))
                {
                    summary_list.Add(PrivizoFormating.ReplacePrivizoFormatStringEx(treeDocument.Summary));
                }
            }
            else
            {
                //レベル０以外なら
                IEnumerable<LorrimexKendoTreeDocumentEntity> candidates =
                   readTreeDocumentElements.Where(x => x.Level == 0 && x.TotalLineNumber < treeDocument.TotalLineNumber);

                LorrimexKendoTreeDocumentEntity parent =
                    candidates.FirstOrDefault(x =>
                        x.TotalLineNumber == candidates.Max(g => g.TotalLineNumber));

                if (parent != null)
                {
                    summary_list.Add(PrivizoFormating.ReplacePrivizoFormatStringEx(parent.Name));
                }
                if (parent != null && !string.IsNullOrEmpty(parent.Summary))
                {
                    summary_list.Add(PrivizoFormating.ReplacePrivizoFormatStringEx(parent.Summary));
                }
            }

            uchiwakeElements.Add(new UchiwakeEntity(originalPath_tmp, page, line, pageline, lineInformationType, hoseiLevel, chkHoseiLevel, new AttachConfirmHoseiInformation(),
                Enumerable.Empty<AttachKanrikuInformationEntity>(), hoseiName, hoseiSummary, surveyUnitPrice: null, surveyQuantity: null, totalPrice: null, quantityUnit: hoseiQuantityUnit, quantity: hoseiQuantity,
                unitPrice: hoseiUnitPrice, price: hoseiPrice, summary: note, expenseAreaInformations: summary_list));

        }

        /// <summary>
        /// 内訳リスト経費行追加
        /// </summary>
        /// <param name="treeDocument"></param>
        /// <param name="uchiwakeElementList"></param>
        private void AddCommonTemporaryCost(LorrimexKendoTreeDocumentEntity treeDocument, string originalPath, AHPDFXMLLorrimexKendoReader beforeData, List<UchiwakeEntity> uchiwakeElements, ref int lineCount)
        {
            // Builds the row with the same steps as AddClassification, except that the level is
            // lowered by one and the name may be replaced. For example, a level-2 cost row is
            // emitted at level 1.
            LorrimexKendoTreeDocumentEntity[] readTreeDocumentElements = beforeData.TreeDocumentElements;
            //行カウント
            lineCount += 1;
            //元ファイルパス
            string originalPath_tmp = originalPath;
            //ページ番号
            int page = treeDocument.Page;
            //DBアップロード用途の行
            int line = uchiwakeElements.Count + 1;
            // PDFパース時用の行
            int pageline = treeDocument.PageLineNumber;
            //行情報タイプ
            LineInformationEntity lineInformationType = new LineInformationEntity(LineInformationType.Default);
            //補正レベル
            int hoseiLevel = treeDocument.Level - 1;
            //内訳チェック
            int chkHoseiLevel = -1;
            //名称
            string hoseiName = treeDocument.Name;
            //共通仮設費積上への置き換えに対応
            if (hoseiName.Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(ConverterConf.KyoutsukasetsuhiKei)))
            {
                // Any name that contains the formatted KyoutsukasetsuhiKei keyword is replaced in
                // full by this fixed label, so group heading rows with differing wording all come
                // out under one name.
                hoseiName = "共通仮設費積上";
            }

            //摘要
            string hoseiSummary = "";
            //数量単位
            string hoseiQuantityUnit = Privizo.Common.Format.PrivizoFormating.ReplacePrivizoFormatStringEx(treeDocument.QuantityUnit);
            //数量
            ApproximateDoubleElemnt hoseiQuantity = new ApproximateDoubleElemnt();
            // Quantity, unit price and amount use the same blank, zero-on-failure or parsed rule
            // as in AddClassification.
            if (!String.IsNullOrEmpty(treeDocument.Quantity))
            {
                if (Double.TryParse(PrivizoFormating.VBReplaceNarrow(treeDocument.Quantity), out double temDecimalQuantity))
                {
                    hoseiQuantity.Value = temDecimalQuantity;

                }
                else
                {
                    hoseiQuantity.Value = 0;
                }
            }
            else
            {
                hoseiQuantity.IsBlank = true;
            }
            //単価
            ApproximateDoubleElemnt hoseiUnitPrice = new ApproximateDoubleElemnt();
            if (!String.IsNullOrEmpty(treeDocument.UnitPrice))
            {
                if (Double.TryParse(PrivizoFormating.VBReplaceNarrow(treeDocument.UnitPrice), out double temDecimalUnitPrice))
                {
                    hoseiUnitPrice.Value = temDecimalUnitPrice;

                }
                else
                {
                    hoseiUnitPrice.Value = 0;
                }
            }
            else
            {
                hoseiUnitPrice.IsBlank = true;
            }
            //金額
            ApproximateDoubleElemnt hoseiPrice = new ApproximateDoubleElemnt();
            if (!String.IsNullOrEmpty(treeDocument.Price))
            {
                if (Double.TryParse(PrivizoFormating.VBReplaceNarrow(treeDocument.Price), out double temDecimalHoseiPrice))
                {
                    hoseiPrice.Value = temDecimalHoseiPrice;
                }
                else
                {
                    hoseiPrice.Value = 0;
                }
            }
            else
            {
                hoseiPrice.IsBlank = true;
            }

            //備考
            string note = !readTreeDocumentElements.Any(x =>
                    x.TotalLineNumber == treeDocument.TotalLineNumber + 1 && x.Level > treeDocument.Level)
                ? PrivizoFormating.ReplacePrivizoFormatStringEx(treeDocument.Summary) : string.Empty;

            List<string> summary_list = new List<string>();
            if (treeDocument.Level == 0)
            {
                //レベル０のh、親情報は無い。
                summary_list.Add(PrivizoFormating.ReplacePrivizoFormatStringEx(treeDocument.Name));
                if (!string.IsNullOrEmpty(treeDocument.Summary))
                {
                    summary_list.Add(PrivizoFormating.ReplacePrivizoFormatStringEx(treeDocument.Summary));
                }
            }
            else
            {
                //レベル０以外なら
                IEnumerable<LorrimexKendoTreeDocumentEntity> candidates =
                   readTreeDocumentElements.Where(x => x.Level == 0 && x.TotalLineNumber < treeDocument.TotalLineNumber);

                // The parent is again the nearest preceding level-0 row. Because the search runs
                // over the full row array, that parent may lie outside the expense range.
                LorrimexKendoTreeDocumentEntity parent =
                    candidates.FirstOrDefault(x =>
                        x.TotalLineNumber == candidates.Max(g => g.TotalLineNumber));

                if (parent != null)
                {
                    summary_list.Add(PrivizoFormating.ReplacePrivizoFormatStringEx(parent.Name));
                }
                if (parent != null && !string.IsNullOrEmpty(parent.Summary))
                {
                    summary_list.Add(PrivizoFormating.ReplacePrivizoFormatStringEx(parent.Summary));
                }
            }

            // The note and line number follow the rules of AddClassification; only the level and
            // possibly the name differ in the emitted entity.
            uchiwakeElements.Add(new UchiwakeEntity(originalPath_tmp, page, line, pageline, lineInformationType, hoseiLevel, chkHoseiLevel, new AttachConfirmHoseiInformation(),
                Enumerable.Empty<AttachKanrikuInformationEntity>(), hoseiName, hoseiSummary, surveyUnitPrice: null, surveyQuantity: null, totalPrice: null, quantityUnit: hoseiQuantityUnit, quantity: hoseiQuantity,
                unitPrice: hoseiUnitPrice, price: hoseiPrice, summary: note, expenseAreaInformations: summary_list));
        }

        /// <summary>
        /// 経費範囲の合計行番号一覧を取得
        /// </summary>
        /// <param name="readTreeDocumentElements"></param>
        /// <returns></returns>
        private IEnumerable<int> GetExpenseAreaTotalLineNumbers(IEnumerable<LorrimexKendoTreeDocumentEntity> readTreeDocumentElements)
        {
            // Collects the TotalLineNumber of every row inside any expense range, in the order
            // found and without duplicates.
            List<int> resultList = new List<int>();

            //経費範囲のキーワードを含む行から、同じ階層の次の行の直前までを経費範囲の行番号とする
            foreach (LorrimexKendoTreeDocumentEntity inKeihiZonwWordLine in readTreeDocumentElements.Where(x => !string.IsNullOrEmpty(x.Name) && ConverterConf.ExpenseAreaWords.Any(y => x.Name.Contains(y))))
            {
                //キーワード行より後ろの同じ階層の行
                IEnumerable<LorrimexKendoTreeDocumentEntity> nextLevel0ReadTreeDocuments = readTreeDocumentElements
                    .Where(x => x.TotalLineNumber > inKeihiZonwWordLine.TotalLineNumber && x.Level == inKeihiZonwWordLine.Level);

                // A keyword row is any row whose non-empty Name contains one of ExpenseAreaWords,
                // compared as given without formatting. When no later row shares its level, only
                // the keyword row itself is taken, not the rows after it.
                if (nextLevel0ReadTreeDocuments == null || !nextLevel0ReadTreeDocuments.Any())
                {
                    //同じ階層の次の行が無い場合はキーワード行のみ
                    if (!resultList.Any(x => x == inKeihiZonwWordLine.TotalLineNumber))
                    {
                        resultList.Add(inKeihiZonwWordLine.TotalLineNumber);
                    }
                }
                else
                {
                    LorrimexKendoTreeDocumentEntity nextLevel0ReadTreeDocument = nextLevel0ReadTreeDocuments
                        .Where(x => x.TotalLineNumber == nextLevel0ReadTreeDocuments.Min(y => y.TotalLineNumber))
                        .First();

                    //キーワード行から、次の同じ階層の行の直前までを、経費範囲に分類する
                    resultList.AddRange(readTreeDocumentElements.Where(x => x.TotalLineNumber >= inKeihiZonwWordLine.TotalLineNumber && x.TotalLineNumber < nextLevel0ReadTreeDocument.TotalLineNumber
                                                                            && !resultList.Any(y => y == x.TotalLineNumber))
                                                                   .Select(x => x.TotalLineNumber));
                }
            }

            return resultList;
        }

        /// <summary>
        /// 経費・共通仮設費積上Group行番号一覧取得
        /// </summary>
        /// <param name="treeDocumentElements"></param>
        /// <returns></returns>
        private IEnumerable<int> GetKyoutsukasetsuhiKeiGroupLineNumbers(IEnumerable<LorrimexKendoTreeDocumentEntity> treeDocumentElements)
        {
            //経費群から経費・共通仮設費積上を特定し、そこから「次の経費がある行番号まで」の配下行を
            //経費対象群として候補に上げる

            List<int> result = new List<int>();
            //経費群存在時
            if (treeDocumentElements.Any(n => n.Name.Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(ConverterConf.KyoutsukasetsuhiKei))))
            {
                //経費群を格納する
                IEnumerable<LorrimexKendoTreeDocumentEntity> kyoutsukasetsuhiKeiLines = treeDocumentElements.Where(n => n.Name.Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(ConverterConf.KyoutsukasetsuhiKei)));
                // Only expense-range rows arrive here, so keyword rows and their targets all lie
                // inside the expense range. Matching calls Contains on Name, so a row with a null
                // Name throws.
                foreach (LorrimexKendoTreeDocumentEntity KyoutsukasetsuhiKeiLine in kyoutsukasetsuhiKeiLines)
                {
                    //指定された経費群行から、後ろ側に経費群があるかを探し、その中で一番小さい行番号を求める
                    //指定された行から、後ろ側に経費群があった場合
                    IEnumerable<LorrimexKendoTreeDocumentEntity> scanKyoutsukasetsuhiKeiLines =
                        kyoutsukasetsuhiKeiLines.Where(x => x.TotalLineNumber > KyoutsukasetsuhiKeiLine.TotalLineNumber);

                    //ターゲットになりうる経費配下の帰属行
                    IEnumerable<LorrimexKendoTreeDocumentEntity> kyoutsukasetsuhiKeiTarget;

                    // The group of a keyword row runs up to the next keyword row, or to the end of
                    // the rows when it is the last keyword row.
                    if (scanKyoutsukasetsuhiKeiLines != null && scanKyoutsukasetsuhiKeiLines.Any())
                    {
                        int nextKyoutsukasetsuhiTotalLineNumber =
                            scanKyoutsukasetsuhiKeiLines.Min(x => x.TotalLineNumber);
                        kyoutsukasetsuhiKeiTarget = treeDocumentElements
                            .Where(n => n.Level > KyoutsukasetsuhiKeiLine.Level
                                        && n.TotalLineNumber > KyoutsukasetsuhiKeiLine.TotalLineNumber
                                        && n.TotalLineNumber < nextKyoutsukasetsuhiTotalLineNumber);
                    }
                    else
                    {
                        //後ろ側に経費群がない場合
                        kyoutsukasetsuhiKeiTarget = treeDocumentElements
                           .Where(n => n.Level > KyoutsukasetsuhiKeiLine.Level
                                       && n.TotalLineNumber > KyoutsukasetsuhiKeiLine.TotalLineNumber);
                    }

                    //「スキップする」キーワードを「含むものを除外」した行を取得
                    IEnumerable<LorrimexKendoTreeDocumentEntity> limitedKyoutsukasetsuhiKeiTarget = kyoutsukasetsuhiKeiTarget?.Where(x => !ConverterConf.SkipWords.Select(m => PrivizoFormating.ReplacePrivizoFormatStringEx(m)).Any(n => x.Name.Contains(n)));

                    //スキップ対象以外の帰属行がある場合は、キーワード行と帰属行を対象とする
                    if (limitedKyoutsukasetsuhiKeiTarget != null && limitedKyoutsukasetsuhiKeiTarget.Any())
                    {
                        //対象行を追加
                        result.Add(KyoutsukasetsuhiKeiLine.TotalLineNumber);
                        // A keyword row is kept only together with at least one target whose Name
                        // contains none of the formatted SkipWords. If every target is skipped,
                        // the keyword row and all its targets are left out, and the constructor
                        // drops them as other expense rows. For example, a target at 31 plus a
                        // target at 32 containing a skip word gives the result 30 and 31.
                        result.AddRange(limitedKyoutsukasetsuhiKeiTarget.Select(n => n.TotalLineNumber));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// 処分費グループ行番号一覧取得
        /// </summary>
        /// <param name="treeDocumentElements"></param>
        /// <returns></returns>
        private IEnumerable<int> GetScrapGroupLineNumbers(IEnumerable<LorrimexKendoTreeDocumentEntity> treeDocumentElements)
        {
            List<int> result = new List<int>();
            //処分費存在時
            if (treeDocumentElements.Any(n => n.Name.Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(ConverterConf.Scrap))))
            {
                // Disposal rows are the expense-range rows whose Name contains the formatted Scrap
                // keyword. Only those rows are returned, not their children, so child rows are
                // dropped unless a common temporary cost group claims them.
                IEnumerable<LorrimexKendoTreeDocumentEntity> scrapLines =
                    treeDocumentElements.Where(n => n.Name.Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(ConverterConf.Scrap)));

                // With no matching row the list stays empty, and the constructor then keeps no
                // expense rows on disposal grounds.
                result.AddRange(scrapLines.Select(n => n.TotalLineNumber));
            }

            return result;
        }

    }
}
