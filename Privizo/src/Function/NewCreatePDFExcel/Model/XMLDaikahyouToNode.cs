/*
 * Builds cost-estimate stacks from the parsed price breakdown tables (DaikahyouEntity) of a
 * MergedXMLPurseData, and does all of its work inside the constructor. Tables that IsTopPriceTable
 * matches to an uchiwake leaf are attached under the existing classification stacks that carry
 * that leaf. Every other table becomes a new classification under the PDF-floated root. AddStack
 * then walks each table's lines, follows link codes into the remaining tables recursively, and
 * turns lines into candidate-matched unit prices, nested classifications, special yardsticks,
 * sundry expenses, rate details, memos or unknown stacks. CandidateItems, SystemBasicUnitItems,
 * Classifications and the connection pool are filled once at the start and read by every helper,
 * while usedLowerClassificationDatas carries state from the recursion to the constructor's last
 * pass. The pool is disposed before sundry expense numbers are resolved and condition links are
 * set, so all stack creation has to finish before then.
 */
using Privizo.Common;
using Privizo.Common.Format;
using Privizo.Core.Elements;
using Privizo.Core.Entities.ClassificationSummary;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.PDFSource;
using Privizo.Core.Entities.RoundSetting;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.PDFSource;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.Managers;
using Privizo.Core.StackData;
using Privizo.Core.Util.XML;
using Privizo.Function.ConditionLink.Model.Manager;
using Privizo.Model.Corrections.Utilities;
using Privizo.Model.DocumentRegistration;
using Privizo.Model.Location.Utilities;
using Privizo.Model.SundryExpense;
using Privizo.Pages.Start.ViewModel;
using Privizo.Types;
using Reactive.Bindings;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using XMLParserLibrary.Entities;
using XMLParserLibrary.Interfaces;
using Privizo.Common.Utility;
namespace Privizo.Function.NewCreatePDFExcel.Model
{
    /// <summary>
    /// XMLの代価分解表をノードに変換
    /// </summary>
    public class XMLDaikahyouToNode
    {
        /// <summary>
        /// 構成管理
        /// </summary>
        private readonly ConstructionManager constructionManager;
        /// <summary>
        /// 単価呼び出しリスト
        /// </summary>
        private List<IPDFCandidate> CandidateItems { get; } = new List<IPDFCandidate>();
        /// <summary>
        /// システム単価呼び出しリスト
        /// </summary>
        private List<BasicUnitPriceInformationEntity> SystemBasicUnitItems { get; } = new List<BasicUnitPriceInformationEntity>();
        /// <summary>
        /// 要素
        /// </summary>
        private PDFImportingOption ImportingOption { get; }
        /// <summary>
        /// 梅分類集合取得
        /// </summary>
        private IEnumerable<ClassificationStackEntity> Classifications { get; }
        /// <summary>
        /// 基礎単価DB接続プール
        /// </summary>
        private BasicUnitPriceDBConnectionPool BasicUnitPriceDBConnectionPool { get; }
        /// <summary>
        /// ノードを作成
        /// </summary>
        /// <param name="xmlParse">                 調書の内容</param>
        /// <param name="constructionManager">      モデル</param>
        /// <param name="importingOption">          PDF取り込みオプション</param>
        /// <param name="rpProgressViewModel">      Progress::ViewModel</param>
        /// <param name="rpDetailMessage">          詳細メッセージ</param>
        public XMLDaikahyouToNode(
            MergedXMLPurseData xmlParse,
            ConstructionManager constructionManager,
            PDFImportingOption importingOption,
            ReactiveProperty<ProgressViewModel> rpProgressViewModel,
            ReactiveProperty<string> rpDetailMessage,
            CancellationToken token)
        {
            // The class has no public member but this constructor, so the instance only serves to
            // share these members among the private helpers while the import runs.
            this.constructionManager = constructionManager;

            // A null option throws ArgumentNullException. Every helper that builds stacks reads
            // the option, for price table searching, memo conversion and aggregate matching.
            this.ImportingOption = importingOption ?? throw new ArgumentNullException();
            // Classifications is taken once with ToArray, so it holds only the classification
            // stacks that exist before this import. Classifications added later by
            // AddClassificationStack are never found by GetContactUchiwakeLeafStacks.
            this.Classifications = constructionManager.Construction.StackNodes.Select(x => x.Stack).OfType<ClassificationStackEntity>().ToArray();

            // The pool is created before the early return below, which disposes it, and is
            // otherwise disposed in the finally block further down. Every CreateStackByPDFCandidate call that receives it
            // runs inside that try.
            this.BasicUnitPriceDBConnectionPool = new BasicUnitPriceDBConnectionPool(constructionManager.Construction.UnitPriceKind.BasicUnitPrices);
            var daikahyouDatas = xmlParse.DaikahyouDatas;
            // With no price tables the constructor stops here. No stacks are added, sundry expense
            // numbers are not resolved and no condition links are set.
            if (daikahyouDatas.Count() < 1)
            {
                this.BasicUnitPriceDBConnectionPool.Dispose();
                return;
            }

            // 単価データを取得
            if (ImportingOption.IsPriceTableSearching)
            {
                // CandidateItems stays empty when price table searching is off. Every candidate
                // lookup then finds nothing, and lines fall through to memo, unknown, special
                // yardstick or newly built sundry stacks.
                CandidateItems.AddRange(this.constructionManager.Construction.GetPDFCandidate());
            }
            // システム単価データを取得
            this.SystemBasicUnitItems = constructionManager.Construction.BasicUnitPriceAccessor.BasicUnitPrices.Where(x =>
                x.BasicUnitPriceType == BasicUnitPriceType.SundryExpenseRate ||
                x.BasicUnitPriceType == BasicUnitPriceType.SundryExpenseRateRound ||
                x.BasicUnitPriceType == BasicUnitPriceType.SundryExpenseRound ||
                x.BasicUnitPriceType == BasicUnitPriceType.Memo ||
                x.BasicUnitPriceType == BasicUnitPriceType.BusinessLossPrevention ||
                x.BasicUnitPriceType == BasicUnitPriceType.TemporaryCost).ToList();

            // SystemBasicUnitItems, set just above, keeps only the six system price kinds that
            // SetSystemBasicUnitInfo can look up for sundry expense, rate detail and memo stacks.
            var uchiwakeLeafDatas = UtilityToNode.RecursionGetLeafNode(xmlParse.UchiwakeDatas.ToList());
            // Tables that IsTopPriceTable matches with at least one uchiwake leaf go into the
            // first result of Separate, and the rest go into the second. The second list is also
            // where AddStack looks up linked child tables. With no leaves the predicate never
            // holds, so every table lands in the second list.
            var (topDaikahyouDatas, notTopDaikahyouDatas) = daikahyouDatas.Separate(
                x => uchiwakeLeafDatas.Any(y => IsTopPriceTable(x, y)));
            // ThrowIfCancellationRequested leaves the loops with an OperationCanceledException.
            // The finally block still disposes the pool, but the two finishing steps after it do
            // not run.
            try
            {
                // 内訳明細のみで構成する場合
                if (uchiwakeLeafDatas.Any())
                {
                    // Only matched top tables are walked here. The others are reached through link
                    // codes in AddStack or, for unused lower classifications, in the last pass
                    // below.
                    foreach (var topDaikahyou in topDaikahyouDatas)
                    {
                        //キャンセルしようとしていたら例外を発生させる
                        token.ThrowIfCancellationRequested();

                        // The progress value grows by one for each table handled in this loop or
                        // the next one. The page and title message shows which table is being
                        // converted.
                        rpProgressViewModel.Value.RpValue.Value++;
                        rpDetailMessage.Value = $"{topDaikahyou.PriceTableTitleEntity.Page}ページ : {topDaikahyou.PriceTableTitleEntity.TitleName}";

                        // 内訳明細リストを取得
                        var contactUchiwakeLeafStack = this.GetContactUchiwakeLeafStacks(topDaikahyou);
                        // A table can match several existing classifications, and each of them
                        // gets its own set of stacks built from the table's lines. With no match
                        // the table is still imported, but as a new classification under the
                        // floated root.
                        if (contactUchiwakeLeafStack.Any())
                        {
                            // The cast assumes every classification returned carries a
                            // ClassificationPDFSourceEntity, the same cast that
                            // GetContactUchiwakeLeafStacks makes. Storing the table there ties the
                            // existing classification to its breakdown.
                            foreach (var item in contactUchiwakeLeafStack)
                            {
                                ((ClassificationPDFSourceEntity)item.PDFSource!).DaikahyouEntity = topDaikahyou;

                                var parentStackId = item.StackId;
                                // isFloatStack is false here, so the lines go through
                                // StackManager.Add directly under the existing classification
                                // instead of into the floated node list.
                                this.AddStack(PDFTitleStackKind.Classificasion, parentStackId, topDaikahyou, notTopDaikahyouDatas, false);

                                // Passing false leaves the PDF source as it was set just above.
                                // Only the title's totals, survey quantity and unit price are
                                // copied onto the classification.
                                this.ApplyBranchStackValue(item, topDaikahyou, false);
                                if (this.ImportingOption.IsExpenseAggregateCorrectionMatching)
                                {
                                    // Aggregate matching is optional and runs only after this
                                    // classification's lines have been added.
                                    ExpenseKindAggregateApplier.Apply(item, topDaikahyou.PriceTableTitleEntity.TitleHeaderKanrikuInfo, this.constructionManager.StackManager);
                                }
                            }
                        }
                        else
                        {
                            // アドオォンする親をアドオン対象を最上部にする
                            var parentStackId = this.constructionManager.StackManager.Construction.PDFFloatedStackNodes.RootNode.Stack.StackId;

                            // 基本数量などが判明しないからLeafNodeの中からいずれかを使用する。
                            var clsEntityAddOn = AddClassificationStack(parentStackId, topDaikahyou);
                            // The new classification gets quantity 1 because no parent line
                            // exists. Its lines are floated under it with isFloatStack true.
                            this.AddStack(PDFTitleStackKind.Classificasion, clsEntityAddOn.StackId, topDaikahyou, notTopDaikahyouDatas, true);
                        }
                    }
                }
                else
                {
                    // Without uchiwake leaves every table, including lower classifications and
                    // price tables, becomes a floated top classification, since no existing
                    // classification can receive it.
                    foreach (var topDaikahyou in daikahyouDatas)
                    {
                        //キャンセルしようとしていたら例外を発生させる
                        token.ThrowIfCancellationRequested();

                        rpProgressViewModel.Value.RpValue.Value++;
                        rpDetailMessage.Value = $"{topDaikahyou.PriceTableTitleEntity.Page}ページ : {topDaikahyou.PriceTableTitleEntity.TitleName}";

                        // アドオォンする親をアドオン対象を最上部にする
                        var parentStackId = this.constructionManager.StackManager.Construction.PDFFloatedStackNodes.RootNode.Stack.StackId;

                        // 基本数量などが判明しないからLeafNodeの中からいずれかを使用する。
                        var clsEntityAddOn = AddClassificationStack(parentStackId, topDaikahyou);
                        // In this branch daikahyouNotTopDatas holds all tables. A link inside one
                        // table can therefore resolve to another table that this loop also visits
                        // as a top table of its own.
                        this.AddStack(PDFTitleStackKind.Classificasion, clsEntityAddOn.StackId, topDaikahyou, notTopDaikahyouDatas, true);
                    }
                }

                // 再帰でアドオン分類を探索
                {
                    // アドオォンする親をアドオン対象を最上部にする
                    var parentStackId = this.constructionManager.StackManager.Construction.PDFFloatedStackNodes.RootNode.Stack.StackId;

                    // This pass runs last because usedLowerClassificationDatas is only complete
                    // after all the recursion above. When uchiwake leaves exist, lower classification
                    // tables that no link reached get their own floated classification here, and
                    // ToArray fixes the list before any stacks are added.
                    foreach (var childDaikahyouTopData in notTopDaikahyouDatas
                                                            .Where(x =>
                                                                uchiwakeLeafDatas.Any() &&
                                                                x.PriceTableTitleEntity.TitleStackKind == PDFTitleStackKind.LowerClassificasion &&
                                                                !usedLowerClassificationDatas.Contains(x))
                                                            .ToArray())
                    {
                        // 基本数量などが判明しないからLeafNodeの中からいずれかを使用する。
                        var clsEntityAddOn = AddClassificationStack(parentStackId, childDaikahyouTopData);
                        // Passing LowerClassificasion as the parent kind makes AddStack accept
                        // only PriceTable, Classificasion and Undetermined tables as link targets
                        // for these lines.
                        this.AddStack(PDFTitleStackKind.LowerClassificasion, clsEntityAddOn.StackId, childDaikahyouTopData, notTopDaikahyouDatas, true);
                    }
                }
            }
            finally
            {
                // The pool is disposed here whether the loops finish, throw or are cancelled.
                // Nothing after this point receives it.
                this.BasicUnitPriceDBConnectionPool.Dispose();
            }

            // Sundry expense stacks get numbers as they are created, either from the line's mark
            // or from GetUsableSundryExpenseNumber. They are resolved once here, after every stack
            // is in place.
            this.constructionManager.StackManager.ResolveSundryExpenseNumbers();

            var conditionLinkManger = new ConditionLinkManager(this.constructionManager.StackManager);
            // Condition links are set last, over the whole stack tree, with
            // IsSameConditionSetConditionLink passed as the flag.
            conditionLinkManger.AutoConditionLinkSetting(this.ImportingOption.IsSameConditionSetConditionLink);
        }

        /// <summary>
        /// 大分類スタックの追加
        /// </summary>
        /// <param name="parentStackId">  親のStackId</param>
        /// <param name="xmlData">     XMLデータ</param>
        /// <returns>追加した大分類のスタック</returns>
        private IStack AddClassificationStack(StackIdElement parentStackId, DaikahyouEntity xmlData, GridContentsCoreEntity? gridContentsCoreFromParent = null)
        {
            // Builds a classification for a table and places it. With no parent line it is a top
            // classification added to the floated node list. With a parent line from
            // FirstOneProcess it is a nested lower classification added through StackManager.Add,
            // regardless of the caller's isFloatStack.
            var classificationStack = new ClassificationStackEntity(
                        this.constructionManager.Construction.RoundSetting.Classification,
                        this.constructionManager.StackManager.GetAllExpenseKindAggregates(),
                        false);

            // 基本的に大分類は最上段階層に移動するため不要な処理だが展開した場合を想定して、切り替え時に分類リストから外す処理を行う。
            classificationStack.IsLowerClassification.Value = xmlData.PriceTableTitleEntity.TitleStackKind == PDFTitleStackKind.LowerClassificasion;

            // The two branches decide the PDF source type, and whether the summary, notation code
            // and lower flag come from the parent line.
            if (gridContentsCoreFromParent is null)
            {
                // A top classification's source holds only the table, and its summary starts
                // empty.
                classificationStack.PDFSource = new ClassificationPDFSourceEntity(xmlData);
                classificationStack.Summary.Value = string.Empty;
            }
            else if (gridContentsCoreFromParent is not null)
            {
                // A nested classification keeps both the linking line and the child table in its
                // source. It is always marked lower, which overrides the value set from
                // TitleStackKind above.
                classificationStack.PDFSource = new PriceTablePDFSourceEntity(gridContentsCoreFromParent, xmlData);
                classificationStack.NotationCode.Value = xmlData.PriceTableTitleEntity.TitleCode;
                classificationStack.Summary.Value = string.Join(Environment.NewLine, gridContentsCoreFromParent.Summaries);
                classificationStack.IsLowerClassification.Value = true;
            }

            classificationStack.Name.Value = xmlData.PriceTableTitleEntity.TitleName;
            classificationStack.StandardName.Value = string.Empty;
            // The parent line's quantity wins when it has one; otherwise 1 is used. For example, a
            // linking line with quantity 2.5 gives "2.5", while a top classification always gets
            // "1".
            classificationStack.Quantity.Value = (gridContentsCoreFromParent is not null && !gridContentsCoreFromParent.Quantity.IsBlank) ? gridContentsCoreFromParent.Quantity.Value.ToString() : "1";
            classificationStack.Unit.Value = xmlData.PriceTableTitleEntity.TitleQuantityUnit;
            // SurveyQuantity keeps the table's own TitleSanteisu, even when Quantity came from the
            // parent line.
            classificationStack.SurveyQuantity.Value = xmlData.PriceTableTitleEntity.TitleSanteisu.ToString();
            // A missing TitleGoukeikingaku becomes "0". SourcePrice then copies whatever Price
            // holds, so the two start out equal.
            if (xmlData.PriceTableTitleEntity.TitleGoukeikingaku == null)
            {
                classificationStack.Price.Value = 0.ToString();
            }
            else
            {
                classificationStack.Price.Value = xmlData.PriceTableTitleEntity.TitleGoukeikingaku.Value.ToString();
            }
            classificationStack.SourcePrice.Value = classificationStack.Price.Value;
            // Unit price follows the same rule as price: it takes TitleTanka, or "0" when
            // TitleTanka has no value, and the result is copied into SourceUnitPrice.
            if (xmlData.PriceTableTitleEntity.TitleTanka.HasValue == false)
            {
                classificationStack.UnitPrice.Value = 0.ToString();
            }
            else
            {
                classificationStack.UnitPrice.Value = xmlData.PriceTableTitleEntity.TitleTanka.ToString();
            }
            classificationStack.SourceUnitPrice.Value = classificationStack.UnitPrice.Value;
            // Corrections here come from the construction as a whole, while the other stacks in
            // this class take them from DynamicMasterData.CorrectionMasterData.
            classificationStack.Corrections.AddRange(CorrectionCreationUtility.GetAllCorrections(constructionManager.Construction));

            // スタックを作成
            var stackNodeEntity = StackNodeEntity.Create(parentStackId, classificationStack);
            // 階層エリアを探す
            (var stackArea1, var stackArea2) = UtilityToNode.FindStackArea(this.constructionManager.StackManager, parentStackId, classificationStack.Name.Value, gridContentsCoreFromParent is null);

            // The stack areas are looked up from the parent, the name and the top-level flag. They
            // are copied into the stack before it is added, so it carries them from the moment it
            // joins the tree.
            classificationStack.StackArea1.CopyFrom(stackArea1);
            classificationStack.StackArea2.CopyFrom(stackArea2);

            // スタックを追加
            if (gridContentsCoreFromParent is null)
            {
                // Only the top-level case uses the StackNodeEntity created above; the nested case
                // adds the bare stack.
                this.constructionManager.StackManager.Construction.PDFFloatedStackNodes.Add(stackNodeEntity);
            }
            else
            {
                this.constructionManager.StackManager.Add(parentStackId, stackNodeEntity.Stack, null);
            }

            // The caller uses the returned stack's StackId as the parent for this table's lines.
            return classificationStack;
        }

        /// <summary>
        /// スタックを再帰的に追加
        /// </summary>
        /// <param name="parentStackKind">    親がどのスタック種類なのか</param>
        /// <param name="parentStackId">    親のStackId</param>
        /// <param name="daikahyouTopData"> 代価表の最上位データ</param>
        /// <param name="daikahyouNotTopDatas">最上位以外の代価表リスト</param>
        /// <param name="isFloatStack">     Floatスタックかどうか</param>
        private void AddStack(PDFTitleStackKind parentStackKind, StackIdElement parentStackId, XMLParserLibrary.Entities.DaikahyouEntity daikahyouTopData, IEnumerable<DaikahyouEntity> daikahyouNotTopDatas, bool isFloatStack)
        {
            // Walks the table's lines in order and creates one stack per handled line under
            // parentStackId, recursing into linked child tables. Entries that are not
            // GridContentsCoreEntity, and lines of a type not listed below, produce no stack.
            foreach (var gridContentsCoreEntity in daikahyouTopData.GridContentsEntity.GridContentsCoreEntities.OfType<GridContentsCoreEntity>())
            {
                // Kumiawase lines are the only ones that can refer to another table through
                // LinkInformation. All other handled types become system stacks directly.
                if (gridContentsCoreEntity.LineInformation.LineInformationType == XMLParserLibrary.Entities.LineInformationType.Kumiawase)
                {
                    if (string.IsNullOrEmpty(gridContentsCoreEntity.LinkInformation) == true)
                    {
                        // A Kumiawase line without a link is matched against unit price
                        // candidates.
                        this.AddCandidateItemsStackEntity(parentStackId, gridContentsCoreEntity, daikahyouNotTopDatas, isFloatStack);
                    }
                    else
                    {
                        // A candidate child table must share the current table's
                        // Keihitaisyouryouiki or have -1 there, and must contain the link in
                        // TitleNumberCode or TitleCode. Contains is a substring test, so at this
                        // stage a link of 12 matches both 12 and 123. The later steps narrow this
                        // down.
                        var candidateChildDaikahyouTopDatas = daikahyouNotTopDatas
                            .Where(x =>
                                (x.PriceTableTitleEntity.Keihitaisyouryouiki == -1 || x.PriceTableTitleEntity.Keihitaisyouryouiki == daikahyouTopData.PriceTableTitleEntity.Keihitaisyouryouiki) &&
                                        (x.PriceTableTitleEntity.TitleNumberCode.Contains(gridContentsCoreEntity.LinkInformation) || x.PriceTableTitleEntity.TitleCode.Contains(gridContentsCoreEntity.LinkInformation)));

                        // 詳細項目の場合に下位分類の紐達けを考慮しない。
                        switch (parentStackKind)
                        {
                            // Under a lower classification, links may reach price tables,
                            // classifications and undetermined tables, but not another lower
                            // classification. goto then joins the shared resolution below.
                            case PDFTitleStackKind.LowerClassificasion:
                                candidateChildDaikahyouTopDatas = candidateChildDaikahyouTopDatas
                                    .Where(x =>
                                        x.PriceTableTitleEntity.TitleStackKind == PDFTitleStackKind.PriceTable ||
                                        x.PriceTableTitleEntity.TitleStackKind == PDFTitleStackKind.Classificasion || x.PriceTableTitleEntity.TitleStackKind == PDFTitleStackKind.Undetermined);
                                goto case PDFTitleStackKind.Undetermined;

                            // Under a price table only price tables and classifications remain;
                            // undetermined and lower classification tables are dropped.
                            case PDFTitleStackKind.PriceTable:
                                candidateChildDaikahyouTopDatas = candidateChildDaikahyouTopDatas
                                    .Where(x =>
                                        x.PriceTableTitleEntity.TitleStackKind == PDFTitleStackKind.PriceTable ||
                                        x.PriceTableTitleEntity.TitleStackKind == PDFTitleStackKind.Classificasion);
                                goto case PDFTitleStackKind.Undetermined;

                            // Resolution narrows in up to three steps until exactly one table is
                            // left: the substring match, then equality after
                            // ExtractOnlyTheNumbersOrAlphabet, then exact equality of both codes.
                            // If the first step finds no table, the line falls back to candidate
                            // matching. If no table or several tables remain at the end, the line
                            // becomes an unknown stack.
                            case PDFTitleStackKind.Undetermined:
                            case PDFTitleStackKind.Classificasion:
                                // The query is deferred, so each Any, Count and First here runs
                                // the filters over daikahyouNotTopDatas again.
                                if (!candidateChildDaikahyouTopDatas.Any() || candidateChildDaikahyouTopDatas.Count() == 0)
                                {
                                    this.AddCandidateItemsStackEntity(parentStackId, gridContentsCoreEntity, daikahyouNotTopDatas, isFloatStack);
                                    continue;
                                }
                                else if (candidateChildDaikahyouTopDatas.Any() && candidateChildDaikahyouTopDatas.Count() == 1)
                                {
                                    // FirstOneProcess consumes a single candidate table, and the
                                    // line needs no further handling.
                                    FirstOneProcess(candidateChildDaikahyouTopDatas.First(), gridContentsCoreEntity);
                                    continue;
                                }

                                // Both sides go through
                                // PrivizoFormating.ExtractOnlyTheNumbersOrAlphabet and are compared
                                // with ==. Substring hits from the first step that differ after
                                // that extraction drop out here.
                                candidateChildDaikahyouTopDatas = candidateChildDaikahyouTopDatas.Where(x => PrivizoFormating.ExtractOnlyTheNumbersOrAlphabet(x.PriceTableTitleEntity.TitleNumberCode) == PrivizoFormating.ExtractOnlyTheNumbersOrAlphabet(gridContentsCoreEntity.LinkInformation) ||
                                                                                                        PrivizoFormating.ExtractOnlyTheNumbersOrAlphabet(x.PriceTableTitleEntity.TitleCode) == PrivizoFormating.ExtractOnlyTheNumbersOrAlphabet(gridContentsCoreEntity.LinkInformation));

                                // If exactly one table is left after the extraction, the line is
                                // linked to it.
                                if (candidateChildDaikahyouTopDatas.Count() == 1)
                                {
                                    FirstOneProcess(candidateChildDaikahyouTopDatas.First(), gridContentsCoreEntity);
                                    continue;
                                }

                                // The last step requires TitleNumberCode to equal the link exactly
                                // and TitleCode to equal the line's NameSpaceCode.
                                if (candidateChildDaikahyouTopDatas.Count() > 1)
                                {
                                    candidateChildDaikahyouTopDatas = candidateChildDaikahyouTopDatas.Where(x => x.PriceTableTitleEntity.TitleNumberCode == gridContentsCoreEntity.LinkInformation &&
                                                                                                                 x.PriceTableTitleEntity.TitleCode == gridContentsCoreEntity.NameSpaceCode);

                                    if (candidateChildDaikahyouTopDatas.Count() == 1)
                                    {
                                        FirstOneProcess(candidateChildDaikahyouTopDatas.First(), gridContentsCoreEntity);
                                        continue;
                                    }

                                    // 繋げないので、本明細情報は外部参照の役割がなくなるためUnknownStackで対応する。
                                    var unknown = new UnknownStackEntity();
                                    // When several tables or none remain after the exact test, the
                                    // line cannot be linked. It becomes an UnknownStackEntity
                                    // whose source holds only the line, with no candidate stacks.
                                    unknown.PDFSource = new PriceTablePDFSourceEntity(gridContentsCoreEntity);
                                    unknown.ExpenseKindAggregates = constructionManager.StackManager.GetAllExpenseKindAggregates().ToArray();
                                    unknown.Corrections.AddRange(CorrectionCreationUtility.GetAllCorrections(constructionManager.Construction.DynamicMasterData.CorrectionMasterData));
                                    unknown.Summary.Value = string.Join(System.Environment.NewLine, gridContentsCoreEntity.Summaries);

                                    // 明細情報を作成
                                    UtilityGridContentsToStackEntityInformation.GridContentsToStack(unknown, gridContentsCoreEntity, this.constructionManager.StackManager, this.ImportingOption);

                                    // The local AddStack places the stack, either floated or
                                    // directly, according to isFloatStack.
                                    AddStack(unknown);
                                    continue;
                                }

                                // This point is reached when the extraction step removed every
                                // candidate table. The result is the same unlinked unknown stack
                                // as above.
                                var unknownStack = new UnknownStackEntity();
                                unknownStack.PDFSource = new PriceTablePDFSourceEntity(gridContentsCoreEntity);
                                unknownStack.ExpenseKindAggregates = constructionManager.StackManager.GetAllExpenseKindAggregates().ToArray();
                                unknownStack.Corrections.AddRange(CorrectionCreationUtility.GetAllCorrections(constructionManager.Construction.DynamicMasterData.CorrectionMasterData));
                                unknownStack.Summary.Value = string.Join(System.Environment.NewLine, gridContentsCoreEntity.Summaries);

                                // 明細情報を作成
                                UtilityGridContentsToStackEntityInformation.GridContentsToStack(unknownStack, gridContentsCoreEntity, this.constructionManager.StackManager, this.ImportingOption);

                                AddStack(unknownStack);
                                continue;

                            // Only the four kinds above are expected as parent kinds. Any other
                            // value throws NotSupportedException, which propagates out of the
                            // constructor.
                            default:
                                throw new NotSupportedException();
                        }
                    }
                }
                else if (gridContentsCoreEntity.LineInformation.LineInformationType == LineInformationType.Marume || gridContentsCoreEntity.LineInformation.LineInformationType == LineInformationType.Ritu || gridContentsCoreEntity.LineInformation.LineInformationType == LineInformationType.RituOrRituMarume || gridContentsCoreEntity.LineInformation.LineInformationType == LineInformationType.RituMarume || gridContentsCoreEntity.LineInformation.LineInformationType == LineInformationType.RituSentaku)
                {
                    // The five rate and rounding line types become sundry expense stacks.
                    // CreateSundryExpenseStackEntity may reuse a matched candidate or build a new
                    // one.
                    AddStack(this.CreateSundryExpenseStackEntity(parentStackId, gridContentsCoreEntity));
                }
                else if (gridContentsCoreEntity.LineInformation.LineInformationType == LineInformationType.Jigyosonsitu || gridContentsCoreEntity.LineInformation.LineInformationType == LineInformationType.Kasetuhi)
                {
                    // Jigyosonsitu and Kasetuhi lines become rate detail stacks, and memo lines
                    // below become memo stacks. These creators return the stack and leave
                    // placement to the local AddStack.
                    AddStack(this.CreateRateDetailStackEntity(gridContentsCoreEntity));
                }
                else if (gridContentsCoreEntity.LineInformation.LineInformationType == LineInformationType.Memogyo)
                {
                    AddStack(this.CreateMemoStackEntity(gridContentsCoreEntity));
                }
            }

            // Places a finished stack under this call's parentStackId. A floated call wraps it in
            // a StackNodeEntity for the floated list; a direct call hands it to StackManager.Add
            // with null as the third argument.
            void AddStack(StackEntity stack)
            {
                if (isFloatStack)
                {
                    var stackNodeEntity = StackNodeEntity.Create(parentStackId, stack);
                    this.constructionManager.StackManager.Construction.PDFFloatedStackNodes.Add(stackNodeEntity);
                }
                else
                {
                    this.constructionManager.StackManager.Add(parentStackId, stack, null);
                }
            }

            // Handles a line whose link resolved to exactly one table, choosing by the child
            // table's kind and special flag. A non-special lower classification becomes a nested
            // classification. A non-special price table is first tried against unit price
            // candidates. Everything else becomes a special yardstick built from the child table.
            void FirstOneProcess(DaikahyouEntity childDaikahyouTopData, GridContentsCoreEntity gridContentsCoreEntity)
            {
                if (childDaikahyouTopData.PriceTableTitleEntity.TitleStackKind == PDFTitleStackKind.LowerClassificasion && childDaikahyouTopData.PriceTableTitleEntity.TitleIsSpecial == false)
                {
                    _ = daikahyouNotTopDatas.Any(n => n.PriceTableTitleEntity.TitleNumberCode.Contains(gridContentsCoreEntity.LinkInformation) ||
                                                      n.PriceTableTitleEntity.TitleCode.Contains(gridContentsCoreEntity.LinkInformation));

                    // The nested classification is added first, so its StackId exists before the
                    // child table's lines are added beneath it.
                    var clsEntityAddOn = this.AddClassificationStack(parentStackId, childDaikahyouTopData, gridContentsCoreEntity);
                    // Recording the table keeps the constructor's last pass from adding it again
                    // as a floated classification.
                    usedLowerClassificationDatas.Add(childDaikahyouTopData);

                    // The recursion passes the current table's kind as the parent kind, not the
                    // child's. Link filtering for the child's lines therefore follows the table
                    // that holds the link line.
                    this.AddStack(daikahyouTopData.PriceTableTitleEntity.TitleStackKind, clsEntityAddOn.StackId, childDaikahyouTopData, daikahyouNotTopDatas, isFloatStack);
                    // Passing true makes ApplyBranchStackValue also fill a missing title entity on
                    // the classification's PDF source.
                    this.ApplyBranchStackValue((ClassificationStackEntity)clsEntityAddOn, childDaikahyouTopData, true);
                }
                else if (childDaikahyouTopData.PriceTableTitleEntity.TitleStackKind == PDFTitleStackKind.PriceTable && childDaikahyouTopData.PriceTableTitleEntity.TitleIsSpecial == false)
                {

                    // This mirrors AddCandidateItemsStackEntity, with two differences: a match
                    // passes the child table on to AddCandidateStackEntity, and the last fallback
                    // is a special yardstick instead of an unknown stack.
                    var (isMatching, targetCandidates) = CandidateItemUtility.GetTargetCandidateItems(gridContentsCoreEntity, CandidateItems);
                    if (isMatching)
                    {
                        this.AddCandidateStackEntity(parentStackId, targetCandidates.First(), gridContentsCoreEntity, daikahyouNotTopDatas, isFloatStack, childDaikahyouTopData);
                    }
                    else if (!isMatching && this.ImportingOption.IsUnitEmptyToMemo && string.IsNullOrEmpty(gridContentsCoreEntity.QuantityUnit))
                    {
                        // 明細情報を作成
                        var memoStackEntity = new MemoStackEntity();
                        memoStackEntity.PDFSource = new PriceTablePDFSourceEntity(gridContentsCoreEntity);
                        memoStackEntity.ExpenseKindAggregates = constructionManager.StackManager.GetAllExpenseKindAggregates().ToArray();
                        memoStackEntity.Corrections.AddRange(CorrectionCreationUtility.GetAllCorrections(constructionManager.Construction.DynamicMasterData.CorrectionMasterData));
                        memoStackEntity.Summary.Value = string.Join(System.Environment.NewLine, gridContentsCoreEntity.Summaries);

                        // 明細情報を作成
                        UtilityGridContentsToStackEntityInformation.GridContentsToStack(memoStackEntity, gridContentsCoreEntity, this.constructionManager.StackManager, this.ImportingOption);

                        // The memo is created only when nothing matched, IsUnitEmptyToMemo is set
                        // and the line has no unit.
                        AddStack(memoStackEntity);
                    }
                    else if (targetCandidates.Count() > 0)
                    {
                        // Candidates found without a match are offered as CandidateStacks on the
                        // unknown stack, and its source also keeps the child table.
                        var unknownStack = new UnknownStackEntity();
                        unknownStack.CandidateStacks = targetCandidates.GetCandidateItemsStackEntityAtUnknownCandidate(this.constructionManager.StackManager, BasicUnitPriceDBConnectionPool, (pdfCandidate, stackManager, pool) => pdfCandidate.CreateStackByPDFCandidate(stackManager, pool));
                        unknownStack.PDFSource = new PriceTablePDFSourceEntity(gridContentsCoreEntity, childDaikahyouTopData);
                        unknownStack.ExpenseKindAggregates = constructionManager.StackManager.GetAllExpenseKindAggregates().ToArray();
                        unknownStack.Corrections.AddRange(CorrectionCreationUtility.GetAllCorrections(constructionManager.Construction.DynamicMasterData.CorrectionMasterData));
                        unknownStack.Summary.Value = string.Join(System.Environment.NewLine, gridContentsCoreEntity.Summaries);

                        // 明細情報を作成
                        UtilityGridContentsToStackEntityInformation.GridContentsToStack(unknownStack, gridContentsCoreEntity, this.constructionManager.StackManager, this.ImportingOption);

                        AddStack(unknownStack);
                    }
                    else
                    {
                        // With no candidates at all, the child table itself becomes a special
                        // yardstick, filled the same way as in the last branch below.
                        var specialYardstick = this.CreateMiddleSpecialYardstickStackEntity(gridContentsCoreEntity, childDaikahyouTopData);
                        AddStack(specialYardstick);

                        // This recursion also passes the enclosing table's kind as the parent
                        // kind, with the yardstick as parent.
                        this.AddStack(daikahyouTopData.PriceTableTitleEntity.TitleStackKind, specialYardstick.StackId, childDaikahyouTopData, daikahyouNotTopDatas, isFloatStack);
                        this.ApplyBranchStackValue(specialYardstick, childDaikahyouTopData, false);

                        // 明細情報を作成
                        UtilityGridContentsToStackEntityInformation.GridContentsToStack(specialYardstick, gridContentsCoreEntity, this.constructionManager.StackManager, this.ImportingOption);
                    }
                }
                else
                {
                    // The special yardstick is placed first so that its StackId can be the parent
                    // of the child table's lines. Branch values from the child's title are applied
                    // after the recursion.
                    var specialYardstick = this.CreateMiddleSpecialYardstickStackEntity(gridContentsCoreEntity, childDaikahyouTopData);
                    AddStack(specialYardstick);

                    this.AddStack(daikahyouTopData.PriceTableTitleEntity.TitleStackKind, specialYardstick.StackId, childDaikahyouTopData, daikahyouNotTopDatas, isFloatStack);
                    // This runs before GridContentsToStack, so any field both of them write ends
                    // up with the value taken from the line.
                    this.ApplyBranchStackValue(specialYardstick, childDaikahyouTopData, false);

                    // 明細情報を作成
                    UtilityGridContentsToStackEntityInformation.GridContentsToStack(specialYardstick, gridContentsCoreEntity, this.constructionManager.StackManager, this.ImportingOption);
                }
            }
        }
        /// <summary>
        /// Holds the lower classification tables already attached as nested classifications through
        /// a link. It is filled during the AddStack recursion and read by the constructor's last
        /// pass to skip those tables. List.Contains compares with Equals, so the same table object
        /// is recognised.
        /// </summary>
        private List<XMLParserLibrary.Entities.DaikahyouEntity> usedLowerClassificationDatas = new List<XMLParserLibrary.Entities.DaikahyouEntity>();

        /// <summary>
        /// ブランチスタックに値を入れる
        /// </summary>
        /// <param name="branchStack">   ブランチスタック</param>
        /// <param name="daikahyouTopData">     メインの調書データ</param>
        /// <param name="skipSetPDFSource">true:調書参照箇所を補完する</param>
        private void ApplyBranchStackValue(BranchStackEntity branchStack, XMLParserLibrary.Entities.DaikahyouEntity daikahyouTopData, bool skipSetPDFSource)
        {

            // Copies the table title's figures into a branch stack. A null TitleGoukeikingaku
            // leaves TotalPrice as it was, and an empty TitleTanka leaves SurveyUnitPrice as it
            // was. SurveyQuantity is always overwritten.
            if (daikahyouTopData.PriceTableTitleEntity.TitleGoukeikingaku != null)
            {
                branchStack.TotalPrice.Value = daikahyouTopData.PriceTableTitleEntity.TitleGoukeikingaku.ToString();
            }
            branchStack.SurveyQuantity.Value = daikahyouTopData.PriceTableTitleEntity.TitleSanteisu.ToString();
            if (daikahyouTopData.PriceTableTitleEntity.TitleTanka.HasValue == true)
            {
                branchStack.SurveyUnitPrice.Value = daikahyouTopData.PriceTableTitleEntity.TitleTanka.ToString();
            }

            // [代価表][特別代価表][機械運転][施工パッケージ]の場合は、代価表番号をセットする。
            if (branchStack.StackType.Value == StackType.Yardstick || branchStack.StackType.Value == StackType.SpecialYardstick || branchStack.StackType.Value == StackType.MachineOperation || branchStack.StackType.Value == StackType.ConstructionPackage)
            {
                // For yardstick, special yardstick, machine operation and construction package
                // stacks, the table number is kept in Memo. It is written only when not empty, so
                // an existing memo is never cleared.
                if (!string.IsNullOrEmpty(daikahyouTopData.PriceTableTitleEntity.TitleNumberCode))
                {
                    branchStack.Memo.Value = daikahyouTopData.PriceTableTitleEntity.TitleNumberCode;
                }
            }

            // このルートは[調書取込の結果から]代価分解表の場合を前提とする。
            if (skipSetPDFSource)
            {
                // With skipSetPDFSource true, a classification or special yardstick whose PDF
                // source has the expected type but lacks a title entity gets the one from
                // daikahyouTopData. Other stack and source types are left untouched.
                if (branchStack is ClassificationStackEntity classificationStackEntity)
                {
                    if (classificationStackEntity.PDFSource is not null)
                    {
                        if (classificationStackEntity.PDFSource is ClassificationPDFSourceEntity pDFSource)
                        {
                            if (pDFSource.DaikahyouEntity == null || pDFSource.DaikahyouEntity.PriceTableTitleEntity == null)
                            {
                                pDFSource.DaikahyouEntity.PriceTableTitleEntity = daikahyouTopData.PriceTableTitleEntity;
                            }
                        }
                    }
                }
                else if (branchStack is SpecialYardstickStackEntity specialYardstickStackEntity)
                {
                    if (specialYardstickStackEntity.PDFSource is not null)
                    {
                        if (specialYardstickStackEntity.PDFSource is PriceTablePDFSourceEntity pDFSource)
                        {
                            if (pDFSource.DaikahyouEntity == null || pDFSource.DaikahyouEntity.PriceTableTitleEntity == null)
                            {
                                pDFSource.DaikahyouEntity.PriceTableTitleEntity = daikahyouTopData.PriceTableTitleEntity;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 特別代価スタックを作成
        /// </summary>
        /// <param name="gridContentsCoreEntity">GridContentsCoreEntity</param>
        /// <param name="childDaikahyouTopData"></param>
        /// <returns>特別代価スタック</returns>
        private SpecialYardstickStackEntity CreateMiddleSpecialYardstickStackEntity(GridContentsCoreEntity gridContentsCoreEntity, XMLParserLibrary.Entities.DaikahyouEntity childDaikahyouTopData)
        {
            // Builds an unplaced special yardstick for a line linked to a child table, using the
            // default yardstick rounding. It is always flagged IsPDFSpecialPriceTable, and its
            // memo receives the child's table number when there is one. The caller adds it and
            // fills its lines.
            var yardstickRoundSetting = this.constructionManager.Construction.RoundSetting.GetYardstickRoundSetting(PriceTableType.Default);
            var expenseKindAggregate = constructionManager.StackManager.GetAllExpenseKindAggregates();
            var specialYardstickEntity = new SpecialYardstickStackEntity(yardstickRoundSetting, expenseKindAggregate);
            specialYardstickEntity.PDFSource = new PriceTablePDFSourceEntity(gridContentsCoreEntity, childDaikahyouTopData);
            specialYardstickEntity.Corrections.AddRange(CorrectionCreationUtility.GetAllCorrections(constructionManager.Construction.DynamicMasterData.CorrectionMasterData));

            specialYardstickEntity.IsPDFSpecialPriceTable.Value = true;
            specialYardstickEntity.Summary.Value = string.Join(System.Environment.NewLine, gridContentsCoreEntity.Summaries);

            if (!string.IsNullOrEmpty(childDaikahyouTopData.PriceTableTitleEntity.TitleNumberCode))
            {
                specialYardstickEntity.Memo.Value = childDaikahyouTopData.PriceTableTitleEntity.TitleNumberCode;
            }

            return specialYardstickEntity;
        }

        /// <summary>
        /// 単価呼び出しスタックを追加
        /// </summary>
        /// <param name="parentStackId">親のStackId</param>
        /// <param name="gridContentsCoreEntity">行情報</param>
        /// <param name="daikahyouNotTopDatas">最上位以外の調書情報</param>
        private void AddCandidateItemsStackEntity(StackIdElement parentStackId, GridContentsCoreEntity gridContentsCoreEntity, IEnumerable<DaikahyouEntity> daikahyouNotTopDatas, bool isFloatStack)
        {
            // Matches an unlinked line against CandidateItems through
            // CandidateItemUtility.GetTargetCandidateItems. A match places the first target
            // through AddCandidateStackEntity. An unmatched line without a unit becomes a memo
            // when IsUnitEmptyToMemo is set. Anything else becomes an unknown stack.
            var (isMatching, targetCandidates) = CandidateItemUtility.GetTargetCandidateItems(gridContentsCoreEntity, CandidateItems);
            if (isMatching)
            {
                this.AddCandidateStackEntity(parentStackId, targetCandidates.First(), gridContentsCoreEntity, daikahyouNotTopDatas, isFloatStack);
            }
            else if (!isMatching && this.ImportingOption.IsUnitEmptyToMemo && string.IsNullOrEmpty(gridContentsCoreEntity.QuantityUnit))
            {
                // 明細情報を作成
                var memoStackEntity = new MemoStackEntity();
                memoStackEntity.PDFSource = new PriceTablePDFSourceEntity(gridContentsCoreEntity);
                memoStackEntity.ExpenseKindAggregates = constructionManager.StackManager.GetAllExpenseKindAggregates().ToArray();
                memoStackEntity.Corrections.AddRange(CorrectionCreationUtility.GetAllCorrections(constructionManager.Construction.DynamicMasterData.CorrectionMasterData));
                memoStackEntity.Summary.Value = string.Join(System.Environment.NewLine, gridContentsCoreEntity.Summaries);

                // 明細情報を作成
                UtilityGridContentsToStackEntityInformation.GridContentsToStack(memoStackEntity, gridContentsCoreEntity, this.constructionManager.StackManager, this.ImportingOption);

                // Floated stacks here go through StackManager.AddPDFFloatedStackNodes. AddStack's
                // local helper instead adds a StackNodeEntity to the floated list itself.
                if (isFloatStack)
                {
                    this.constructionManager.StackManager.AddPDFFloatedStackNodes(parentStackId, memoStackEntity);
                }
                else
                {
                    this.constructionManager.StackManager.Add(parentStackId, memoStackEntity, null);
                }
            }
            else
            {
                var unknownStack = new UnknownStackEntity();
                // When no candidate exists at all, CandidateStacks is left unset and the unknown
                // stack carries only the line's data.
                if (targetCandidates.Count() > 0)
                {
                    unknownStack.CandidateStacks = targetCandidates.GetCandidateItemsStackEntityAtUnknownCandidate(this.constructionManager.StackManager, BasicUnitPriceDBConnectionPool, (pdfCandidate, stackManager, pool) => pdfCandidate.CreateStackByPDFCandidate(stackManager, pool));
                }
                unknownStack.PDFSource = new PriceTablePDFSourceEntity(gridContentsCoreEntity);
                unknownStack.ExpenseKindAggregates = constructionManager.StackManager.GetAllExpenseKindAggregates().ToArray();
                unknownStack.Corrections.AddRange(CorrectionCreationUtility.GetAllCorrections(constructionManager.Construction.DynamicMasterData.CorrectionMasterData));
                unknownStack.Summary.Value = string.Join(System.Environment.NewLine, gridContentsCoreEntity.Summaries);

                // 明細情報を作成
                UtilityGridContentsToStackEntityInformation.GridContentsToStack(unknownStack, gridContentsCoreEntity, this.constructionManager.StackManager, this.ImportingOption);

                if (isFloatStack)
                {
                    this.constructionManager.StackManager.AddPDFFloatedStackNodes(parentStackId, unknownStack);
                }
                else
                {
                    this.constructionManager.StackManager.Add(parentStackId, unknownStack, null);
                }
            }
        }

        /// <summary>
        /// 候補スタックを追加
        /// </summary>
        /// <param name="parentStackId">親のStackId</param>
        /// <param name="candidate">候補単価</param>
        /// <param name="gridContentsCoreFromParent">行情報</param>
        /// <param name="daikahyouNotTopDatas">最上位以外の調書情報</param>
        /// <param name="daikahyouEntity">調書情報</param>
        private void AddCandidateStackEntity(StackIdElement parentStackId, IPDFCandidate candidate, GridContentsCoreEntity gridContentsCoreFromParent, IEnumerable<DaikahyouEntity> daikahyouNotTopDatas, bool isFloatStack, DaikahyouEntity? daikahyouEntity = null)
        {
            // 単価詳細を作成
            var candidateOrTourokutankaData = candidate.CreateStackByPDFCandidate(this.constructionManager.StackManager, this.BasicUnitPriceDBConnectionPool);
            // The candidate creates its own stack using the pool, and this switch on its type
            // decides which PDF source it gets and what places it. In every case the line's
            // summaries replace the candidate's summary only when there are some, so an empty
            // summary list keeps the candidate's summary.
            switch (candidateOrTourokutankaData.StackType.Value)
            {
                case StackType.BasicUnitPrice:
                    {
                        var basicUnitPriceStackEntity = (BasicUnitPriceStackEntity)candidateOrTourokutankaData;
                        // Basic unit prices get a UnitPricePDFSourceEntity from the line.
                        // GridContentsToStackAdd both fills and places the stack, following
                        // isFloatStack.
                        basicUnitPriceStackEntity.PDFSource = new UnitPricePDFSourceEntity(gridContentsCoreFromParent);
                        if (gridContentsCoreFromParent.Summaries.Any())
                        {
                            basicUnitPriceStackEntity.Summary.Value = string.Join(System.Environment.NewLine, gridContentsCoreFromParent.Summaries);
                        }

                        // 明細情報を作成
                        UtilityGridContentsToStackEntityInformation.GridContentsToStackAdd(parentStackId, basicUnitPriceStackEntity, gridContentsCoreFromParent, this.constructionManager.StackManager, this.ImportingOption, isFloatStack);
                        break;
                    }

                case StackType.RegistrationBasicUnitPrice:
                    {
                        //登録単価スタックを作成
                        var tourokutankaBasicUnitPriceStackEntity = (BasicUnitPriceStackEntity)candidateOrTourokutankaData;
                        //PDF登録単価を作成
                        var tourokutanka = new RegistrationUnitPricePDFSourceEntity(((RegistrationUnitPricePDFSourceEntity)tourokutankaBasicUnitPriceStackEntity.PDFSource!).TourokutankaEntity);
                        // The cast requires the candidate's stack to carry a
                        // RegistrationUnitPricePDFSourceEntity. A new source is built from its
                        // TourokutankaEntity, and the line is attached to that new source.
                        tourokutanka.GridContentsCoreFromParent = gridContentsCoreFromParent;
                        tourokutankaBasicUnitPriceStackEntity.PDFSource = tourokutanka;
                        if (gridContentsCoreFromParent.Summaries.Any())
                        {
                            tourokutankaBasicUnitPriceStackEntity.Summary.Value = string.Join(System.Environment.NewLine, gridContentsCoreFromParent.Summaries);
                        }

                        // 明細情報を作成
                        UtilityGridContentsToStackEntityInformation.GridContentsToStackAdd(parentStackId, tourokutankaBasicUnitPriceStackEntity, gridContentsCoreFromParent, this.constructionManager.StackManager, this.ImportingOption, isFloatStack);
                        break;
                    }

                case StackType.Yardstick:
                    {
                        // Yardstick, machine operation and construction package stacks keep the
                        // candidate's PDF source. PriceTableConditionMatching receives the
                        // remaining tables and the child table, which is null when the call comes
                        // from AddCandidateItemsStackEntity, and does the placing itself through
                        // AddMatchingStack.
                        var yardstickStackEntity = (YardstickStackEntity)candidateOrTourokutankaData;
                        if (gridContentsCoreFromParent.Summaries.Any())
                        {
                            yardstickStackEntity.Summary.Value = string.Join(System.Environment.NewLine, gridContentsCoreFromParent.Summaries);
                        }

                        // 明細情報を作成 ※スキップor未発見なら詳細データ化
                        var priceTableConditionMatching = new PriceTableConditionMatching(parentStackId, yardstickStackEntity, gridContentsCoreFromParent, daikahyouNotTopDatas, this.constructionManager.StackManager, this.ImportingOption, daikahyouEntity);
                        priceTableConditionMatching.AddMatchingStack(isFloatStack);
                        break;
                    }

                case StackType.MachineOperation:
                    {
                        var machineOperationStackEntity = (MachineOperationStackEntity)candidateOrTourokutankaData;
                        if (gridContentsCoreFromParent.Summaries.Any())
                        {
                            machineOperationStackEntity.Summary.Value = string.Join(System.Environment.NewLine, gridContentsCoreFromParent.Summaries);
                        }

                        // 明細情報を作成 ※スキップor未発見なら詳細データ化
                        var priceTableConditionMatching = new PriceTableConditionMatching(parentStackId, machineOperationStackEntity, gridContentsCoreFromParent, daikahyouNotTopDatas, this.constructionManager.StackManager, this.ImportingOption, daikahyouEntity);
                        priceTableConditionMatching.AddMatchingStack(isFloatStack);
                        break;
                    }

                case StackType.ConstructionPackage:
                    {
                        var constructionPackageStackEntity = (ConstructionPackageStackEntity)candidateOrTourokutankaData;
                        if (gridContentsCoreFromParent.Summaries.Any())
                        {
                            constructionPackageStackEntity.Summary.Value = string.Join(System.Environment.NewLine, gridContentsCoreFromParent.Summaries);
                        }

                        // 明細情報を作成 ※スキップor未発見なら詳細データ化
                        var priceTableConditionMatching = new PriceTableConditionMatching(parentStackId, constructionPackageStackEntity, gridContentsCoreFromParent, daikahyouNotTopDatas, this.constructionManager.StackManager, this.ImportingOption, daikahyouEntity);
                        priceTableConditionMatching.AddMatchingStack(isFloatStack);
                        break;
                    }

                case StackType.SundryExpense:
                    {
                        //雑費スタックを作成
                        var sundryExpenseStackEntity = (SundryExpenseStackEntity)candidateOrTourokutankaData;
                        // Sundry expense, rate detail and memo candidates get a
                        // PriceTablePDFSourceEntity from the line and are placed by
                        // GridContentsToStackAdd.
                        sundryExpenseStackEntity.PDFSource = new PriceTablePDFSourceEntity(gridContentsCoreFromParent);
                        if (gridContentsCoreFromParent.Summaries.Any())
                        {
                            sundryExpenseStackEntity.Summary.Value = string.Join(System.Environment.NewLine, gridContentsCoreFromParent.Summaries);
                        }

                        // 明細情報を作成
                        UtilityGridContentsToStackEntityInformation.GridContentsToStackAdd(parentStackId, sundryExpenseStackEntity, gridContentsCoreFromParent, this.constructionManager.StackManager, this.ImportingOption, isFloatStack);
                        break;
                    }

                case StackType.RateDetail:
                    {
                        //歩掛詳細スタックを作成
                        var rateDetailStackEntity = (RateDetailStackEntity)candidateOrTourokutankaData;
                        rateDetailStackEntity.PDFSource = new PriceTablePDFSourceEntity(gridContentsCoreFromParent);
                        if (gridContentsCoreFromParent.Summaries.Any())
                        {
                            rateDetailStackEntity.Summary.Value = string.Join(System.Environment.NewLine, gridContentsCoreFromParent.Summaries);
                        }

                        // 明細情報を作成
                        UtilityGridContentsToStackEntityInformation.GridContentsToStackAdd(parentStackId, rateDetailStackEntity, gridContentsCoreFromParent, this.constructionManager.StackManager, this.ImportingOption, isFloatStack);
                        break;
                    }

                case StackType.Memo:
                    {
                        //メモスタックを作成
                        var memoStackEntity = (MemoStackEntity)candidateOrTourokutankaData;
                        memoStackEntity.PDFSource = new PriceTablePDFSourceEntity(gridContentsCoreFromParent);
                        if (gridContentsCoreFromParent.Summaries.Any())
                        {
                            memoStackEntity.Summary.Value = string.Join(System.Environment.NewLine, gridContentsCoreFromParent.Summaries);
                        }

                        // 明細情報を作成
                        UtilityGridContentsToStackEntityInformation.GridContentsToStackAdd(parentStackId, memoStackEntity, gridContentsCoreFromParent, this.constructionManager.StackManager, this.ImportingOption, isFloatStack);
                        break;
                    }

                // Any other stack type from a candidate throws NotSupportedException.
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// 雑費スタックを作成
        /// </summary>
        /// <param name="parentStackIdEntity">親のStackId</param>
        /// <param name="gridContentsCoreEntity">明細データ</param>
        /// <returns>雑費スタック</returns>
        private SundryExpenseStackEntity CreateSundryExpenseStackEntity(StackIdElement parentStackIdEntity, GridContentsCoreEntity gridContentsCoreEntity)
        {
            // Looks for a single matching candidate. It first tries an exact DisplayCode match
            // against the line's NameSpaceCode, then a name search for a candidate whose name
            // contains the line's name. For example, two candidates sharing the code send the
            // lookup to the name search, and two names containing the line's name leave no
            // candidate.
            var displayCode = gridContentsCoreEntity.NameSpaceCode ?? string.Empty;

            IStack? candidate = null;
            // This flag becomes true only when the candidate is a sundry expense whose process
            // type fits the line type. Only then is the candidate reused.
            var syozappiMaruSyoriInformationNullable = false;
            if (!string.IsNullOrEmpty(displayCode) && this.CandidateItems.Where(x => x.DisplayCode == displayCode).Count() == 1)
            {
                // The stack is created before its type is known, so a non-sundry candidate found
                // here is built and then dropped.
                candidate = this.CandidateItems.Where(x => x.DisplayCode == displayCode).First().CreateStackByPDFCandidate(this.constructionManager.StackManager, this.BasicUnitPriceDBConnectionPool);
            }
            else if (!string.IsNullOrEmpty(gridContentsCoreEntity.Name))
            {
                var sameNameCandidates = this.CandidateItems.Where(x => x.Name.Contains(gridContentsCoreEntity.Name!));
                if (sameNameCandidates.Count() == 1)
                {
                    candidate = sameNameCandidates.First().CreateStackByPDFCandidate(this.constructionManager.StackManager, this.BasicUnitPriceDBConnectionPool);
                }
            }

            // Candidates of the other listed types are ignored and a new sundry stack is built. An
            // unlisted type throws NotSupportedException.
            if (candidate is not null)
            {
                switch (candidate.StackType.Value)
                {
                    case StackType.BasicUnitPrice:
                    case StackType.RegistrationBasicUnitPrice:
                    case StackType.Yardstick:
                    case StackType.MachineOperation:
                    case StackType.ConstructionPackage:
                    case StackType.RateDetail:
                    case StackType.Memo:
                        break;

                    case StackType.SundryExpense:
                        // 丸め処理の種類が一致しているかチェック
                        // 子裏等の属性マークは度返し。
                        {
                            var basicUnitSundryExpenseStackEntity = (SundryExpenseStackEntity)candidate;
                            // The fitting pairs are: Marume with Round, Ritu and RituSentaku with
                            // Rate, RituMarume with RateRound, and RituOrRituMarume with either
                            // Rate or RateRound.
                            switch (gridContentsCoreEntity.LineInformation.LineInformationType)
                            {
                                case XMLParserLibrary.Entities.LineInformationType.Marume:
                                    if (basicUnitSundryExpenseStackEntity.SundryExpenseProcessType.Value == SundryExpenseProcessType.Round)
                                    {
                                        syozappiMaruSyoriInformationNullable = true;
                                    }
                                    break;
                                case XMLParserLibrary.Entities.LineInformationType.Ritu:
                                    if (basicUnitSundryExpenseStackEntity.SundryExpenseProcessType.Value == SundryExpenseProcessType.Rate)
                                    {
                                        syozappiMaruSyoriInformationNullable = true;
                                    }
                                    break;
                                case XMLParserLibrary.Entities.LineInformationType.RituOrRituMarume:
                                    if (basicUnitSundryExpenseStackEntity.SundryExpenseProcessType.Value == SundryExpenseProcessType.Rate || basicUnitSundryExpenseStackEntity.SundryExpenseProcessType.Value == SundryExpenseProcessType.RateRound)
                                    {
                                        syozappiMaruSyoriInformationNullable = true;
                                    }
                                    break;
                                case XMLParserLibrary.Entities.LineInformationType.RituMarume:
                                    if (basicUnitSundryExpenseStackEntity.SundryExpenseProcessType.Value == SundryExpenseProcessType.RateRound)
                                    {
                                        syozappiMaruSyoriInformationNullable = true;
                                    }
                                    break;
                                case XMLParserLibrary.Entities.LineInformationType.RituSentaku:
                                    if (basicUnitSundryExpenseStackEntity.SundryExpenseProcessType.Value == SundryExpenseProcessType.Rate)
                                    {
                                        syozappiMaruSyoriInformationNullable = true;
                                    }
                                    break;
                            }
                            break;
                        }

                    default:
                        throw new NotSupportedException();
                }
            }

            // NumberCode順は最終手段で対応だが、実装側は一択になっている。
            var sundryExpenseNumber = gridContentsCoreEntity.LineInformation.SyozappiMarkinformation ?? this.constructionManager.StackManager.GetUsableSundryExpenseNumber(parentStackIdEntity);

            // The number computed above comes from the line's SyozappiMarkinformation when
            // present. Otherwise GetUsableSundryExpenseNumber is called for the parent. Both kinds
            // of number are later passed through the constructor's ResolveSundryExpenseNumbers.
            if (syozappiMaruSyoriInformationNullable == true)
            {
                // A reused candidate keeps its own rate when the line has none, and
                // SetSystemBasicUnitInfo is not called for it.
                var sundryExpenseStackEntity = (SundryExpenseStackEntity)candidate!;
                sundryExpenseStackEntity.PDFSource = new PriceTablePDFSourceEntity(gridContentsCoreEntity);
                sundryExpenseStackEntity.DisplaySubCode.Value = gridContentsCoreEntity.NameSpaceSerialNumber;
                if (gridContentsCoreEntity.LineInformation.SyozappiRituinformation.HasValue)
                {
                    sundryExpenseStackEntity.Rate.Value = gridContentsCoreEntity.LineInformation.SyozappiRituinformation.ToString();
                }
                sundryExpenseStackEntity.SundryExpenseNumber.Value = sundryExpenseNumber;
                sundryExpenseStackEntity.Summary.Value = string.Join(System.Environment.NewLine, gridContentsCoreEntity.Summaries);

                // 明細情報を作成 ※スキップor未発見なら定型文
                UtilityGridContentsToStackEntityInformation.GridContentsToStack(sundryExpenseStackEntity, gridContentsCoreEntity, this.constructionManager.StackManager, this.ImportingOption);
                return sundryExpenseStackEntity;
            }
            else
            {
                var sundryExpenseStackEntity = new SundryExpenseStackEntity();
                sundryExpenseStackEntity.PDFSource = new PriceTablePDFSourceEntity(gridContentsCoreEntity);
                sundryExpenseStackEntity.DisplaySubCode.Value = gridContentsCoreEntity.NameSpaceSerialNumber;
                // A new stack takes the line's rate, or "1" when the line has none.
                sundryExpenseStackEntity.Rate.Value = gridContentsCoreEntity.LineInformation.SyozappiRituinformation.HasValue ? gridContentsCoreEntity.LineInformation.SyozappiRituinformation.ToString()! : "1";
                sundryExpenseStackEntity.SundryExpenseNumber.Value = sundryExpenseNumber;
                // AddStack calls this method only for the five rate and rounding types, so the
                // fallback arm is never reached from there. The process type is then derived from
                // the chosen price type, and SetSystemBasicUnitInfo later keys on that type.
                sundryExpenseStackEntity.BasicUnitPriceType.Value = gridContentsCoreEntity.LineInformation.LineInformationType switch
                {
                    LineInformationType.Marume => BasicUnitPriceType.SundryExpenseRound,
                    LineInformationType.Ritu => BasicUnitPriceType.SundryExpenseRate,
                    LineInformationType.RituOrRituMarume => BasicUnitPriceType.SundryExpenseRate,
                    LineInformationType.RituMarume => BasicUnitPriceType.SundryExpenseRateRound,
                    LineInformationType.RituSentaku => BasicUnitPriceType.SundryExpenseRate,
                    _ => BasicUnitPriceType.SundryExpenseRound,
                };
                sundryExpenseStackEntity.SundryExpenseProcessType.Value = SundryExpenseUtility.GetSundryExpenseProcessType(sundryExpenseStackEntity.BasicUnitPriceType.Value);
                sundryExpenseStackEntity.Summary.Value = string.Join(System.Environment.NewLine, gridContentsCoreEntity.Summaries);

                // 明細情報を作成
                UtilityGridContentsToStackEntityInformation.GridContentsToStack(sundryExpenseStackEntity, gridContentsCoreEntity, this.constructionManager.StackManager, this.ImportingOption);

                // 定型文を作成
                this.SetSystemBasicUnitInfo(sundryExpenseStackEntity);

                return sundryExpenseStackEntity;
            }
        }

        /// <summary>
        /// 歩掛詳細スタックを作成
        /// </summary>
        /// <param name="gridContentsCoreEntity">明細データ</param>
        /// <returns>歩掛詳細スタック</returns>
        private RateDetailStackEntity CreateRateDetailStackEntity(GridContentsCoreEntity gridContentsCoreEntity)
        {
            // Builds an unplaced rate detail stack straight from the line, without any candidate
            // lookup. The price type comes from the line type, and any type other than
            // Jigyosonsitu or Kasetuhi throws NotSupportedException.
            var rateDetailStackEntity = new RateDetailStackEntity();
            rateDetailStackEntity.PDFSource = new PriceTablePDFSourceEntity(gridContentsCoreEntity);
            rateDetailStackEntity.DisplaySubCode.Value = gridContentsCoreEntity.NameSpaceSerialNumber;
            rateDetailStackEntity.BasicUnitPriceType.Value = gridContentsCoreEntity.LineInformation.LineInformationType switch
            {
                LineInformationType.Jigyosonsitu => BasicUnitPriceType.BusinessLossPrevention,
                LineInformationType.Kasetuhi => BasicUnitPriceType.TemporaryCost,
                _ => throw new NotSupportedException(),
            };
            // RateDetailType is derived from the price type, so it has to be set after that type.
            // SetSystemBasicUnitInfo at the end also keys on the price type.
            rateDetailStackEntity.RateDetailType.Value = SundryExpenseUtility.GetRateDetailType(rateDetailStackEntity.BasicUnitPriceType.Value);
            rateDetailStackEntity.Summary.Value = string.Join(System.Environment.NewLine, gridContentsCoreEntity.Summaries);

            // 明細情報を作成
            UtilityGridContentsToStackEntityInformation.GridContentsToStack(rateDetailStackEntity, gridContentsCoreEntity, this.constructionManager.StackManager, this.ImportingOption);

            // 定型文を作成
            this.SetSystemBasicUnitInfo(rateDetailStackEntity);

            return rateDetailStackEntity;
        }

        /// <summary>
        /// メモスタックを作成
        /// </summary>
        /// <param name="gridContentsCoreEntity">明細データ</param>
        /// <returns>メモスタック</returns>
        private MemoStackEntity CreateMemoStackEntity(GridContentsCoreEntity gridContentsCoreEntity)
        {
            // Builds an unplaced memo stack from the line with the Memo price type, then looks up
            // the system memo entry for it.
            var memoStackEntity = new MemoStackEntity();
            memoStackEntity.PDFSource = new PriceTablePDFSourceEntity(gridContentsCoreEntity);
            memoStackEntity.DisplaySubCode.Value = gridContentsCoreEntity.NameSpaceSerialNumber;
            memoStackEntity.BasicUnitPriceType.Value = BasicUnitPriceType.Memo;
            memoStackEntity.Summary.Value = string.Join(System.Environment.NewLine, gridContentsCoreEntity.Summaries);

            // 明細情報を作成
            UtilityGridContentsToStackEntityInformation.GridContentsToStack(memoStackEntity, gridContentsCoreEntity, this.constructionManager.StackManager, this.ImportingOption);

            // 定型文を作成
            this.SetSystemBasicUnitInfo(memoStackEntity);

            return memoStackEntity;
        }

        /// <summary>
        /// システム単価情報をセットする
        /// </summary>
        /// <param name="stack">スタック</param>
        private void SetSystemBasicUnitInfo(SystemUnitPriceStackEntity stack)
        {
            // Takes the first system price with the same BasicUnitPriceType, so the stack's type
            // must be set before this call. With no match the stack is left unchanged. For a memo
            // stack, the first Memo entry in SystemBasicUnitItems supplies year, month, revision,
            // category code, code and locations.
            var item = this.SystemBasicUnitItems.FirstOrDefault(x => x.BasicUnitPriceType == stack.BasicUnitPriceType.Value);

            if (item is not null)
            {
                stack.BasicUnitPriceYear.Value = item.BasicUnitPriceYear;
                stack.BasicUnitPriceMonth.Value = item.BasicUnitPriceMonth;
                stack.BasicUnitPriceRevision.Value = item.BasicUnitPriceRevision;
                stack.BasicUnitPriceCategoryCode.Value = item.BasicUnitPriceCategoryCode;
                stack.BasicUnitPriceCode.Value = item.BasicUnitPriceCode;

                // Locations are computed after the codes are copied, from the construction and the
                // updated stack.
                stack.Locations = LocationUtility.GetBasicUnitPriceLocation(constructionManager.Construction, stack);
            }
        }

        /// <summary>
        /// 内訳明細リストの取得
        /// </summary>
        /// <param name="daikahyouTopData">最上位の代価調書</param>
        /// <returns>該当する内訳明細</returns>
        private IEnumerable<ClassificationStackEntity> GetContactUchiwakeLeafStacks(XMLParserLibrary.Entities.DaikahyouEntity daikahyouTopData)
        {
            // Returns the pre-import classifications whose uchiwake source IsTopPriceTable matches
            // this table. A top table with neither TitleNumberCode nor TitleCode never matches
            // here, so it always ends up as a new floated classification. Each classification's
            // PDFSource must be a ClassificationPDFSourceEntity, or the cast throws. The result is
            // lazy and is evaluated again on each enumeration.
            return Classifications
                .Where(x => (!string.IsNullOrEmpty(daikahyouTopData.PriceTableTitleEntity.TitleNumberCode) || !string.IsNullOrEmpty(daikahyouTopData.PriceTableTitleEntity.TitleCode)) &&
                        IsTopPriceTable(daikahyouTopData, ((ClassificationPDFSourceEntity)x.PDFSource!).UchiwakeEntity));
        }

        /// <summary>
        /// 最上位の代価表かどうか
        /// </summary>
        /// <param name="entity">代価表情報</param>
        /// <param name="uchiwakeEntity">内訳内容</param>
        /// <returns>true:最上位</returns>
        private bool IsTopPriceTable(XMLParserLibrary.Entities.DaikahyouEntity entity, XMLParserLibrary.Entities.UchiwakeEntity uchiwakeEntity)
        {
            //下位分類と単価確定は頭にこない。
            if (entity.PriceTableTitleEntity.TitleStackKind == PDFTitleStackKind.LowerClassificasion || entity.PriceTableTitleEntity.TitleStackKind == PDFTitleStackKind.PriceTable)
            {
                // Decides whether a table belongs to an uchiwake leaf. Lower classification and
                // price table kinds are never top tables, whatever their names and codes.
                return false;
            }

            // 項目細目、名称、摘要に意味のある情報が記載されていない場合に判定を虚偽にする。
            if (string.IsNullOrEmpty(entity.PriceTableTitleEntity.TitleNumberCode) && string.IsNullOrEmpty(entity.PriceTableTitleEntity.TitleCode) &&
                !PrivizoFormating.ReplacePrivizoFormatStringEx(uchiwakeEntity.Name).Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(entity.PriceTableTitleEntity.TitleName)) ||
                (((!string.IsNullOrEmpty(entity.PriceTableTitleEntity.TitleNumberCode) && uchiwakeEntity.Summary.Contains(entity.PriceTableTitleEntity.TitleNumberCode)) || (!string.IsNullOrEmpty(entity.PriceTableTitleEntity.TitleCode) && uchiwakeEntity.Summary.Contains(entity.PriceTableTitleEntity.TitleCode))) && (!string.IsNullOrEmpty(entity.PriceTableTitleEntity.TitleName) && PrivizoFormating.ReplacePrivizoFormatStringEx(uchiwakeEntity.Name).Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(entity.PriceTableTitleEntity.TitleName)))))
            {
                // By C# precedence the condition above holds in one of two cases. Either the table
                // has no codes and the normalised leaf name does not contain the normalised title
                // name. Or one of the table's codes appears in the leaf summary and the non-empty
                // title name is contained in the leaf name. Both cases also need equal
                // Keihitaisyouryouiki; unequal values fall through to the later tests.
                if (uchiwakeEntity.Keihitaisyouryouiki == entity.PriceTableTitleEntity.Keihitaisyouryouiki)
                {
                    return true;
                }
            }

            // 経費対象範囲情報を運用してるが、名称が一致する事が必須。 ※経費対象範囲情報だけだと、単語一致の可能性が否めない。
            if (uchiwakeEntity.ExpenseAreaInformations.Any())
            {
                // 名称が一致しているか
                if (PrivizoFormating.ReplacePrivizoFormatStringEx(entity.PriceTableTitleEntity.TitleName).Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(uchiwakeEntity.Name)))
                {
                    // With expense area information, the title must contain the leaf name, the
                    // reverse of the earlier test. The table then matches when it has no codes or
                    // a code is in the leaf summary, and its Keihitaisyouryouiki is -1, a listed
                    // area appears in its title, or both Keihitaisyouryouiki are equal. That last
                    // clause ignores the area itself, so any non-empty list accepts equal values.
                    return ((string.IsNullOrEmpty(entity.PriceTableTitleEntity.TitleNumberCode) && string.IsNullOrEmpty(entity.PriceTableTitleEntity.TitleCode)) ||
                            ((!string.IsNullOrEmpty(entity.PriceTableTitleEntity.TitleNumberCode) && uchiwakeEntity.Summary.Contains(entity.PriceTableTitleEntity.TitleNumberCode)) ||
                            (!string.IsNullOrEmpty(entity.PriceTableTitleEntity.TitleCode) && uchiwakeEntity.Summary.Contains(entity.PriceTableTitleEntity.TitleCode)))) &&
                            (entity.PriceTableTitleEntity.Keihitaisyouryouiki == -1 || uchiwakeEntity.ExpenseAreaInformations.Any(x => PrivizoFormating.ReplacePrivizoFormatStringEx(entity.PriceTableTitleEntity.TitleName).Contains(x) || uchiwakeEntity.Keihitaisyouryouiki == entity.PriceTableTitleEntity.Keihitaisyouryouiki));
                }
                else
                {
                    return false;
                }
            }

            // Without area information only the name and the codes count, and Keihitaisyouryouiki
            // is not compared. For example, take a leaf named Earthwork whose Summary contains
            // No.3, and a table titled Earthwork with TitleNumberCode No.3 but a different
            // Keihitaisyouryouiki. It fails the first test but returns true here.
            if (PrivizoFormating.ReplacePrivizoFormatStringEx(entity.PriceTableTitleEntity.TitleName).Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(uchiwakeEntity.Name)))
            {
                if (string.IsNullOrEmpty(entity.PriceTableTitleEntity.TitleNumberCode) && string.IsNullOrEmpty(entity.PriceTableTitleEntity.TitleCode))
                {
                    return true;
                }
                if (!string.IsNullOrEmpty(entity.PriceTableTitleEntity.TitleNumberCode) && uchiwakeEntity.Summary.Contains(entity.PriceTableTitleEntity.TitleNumberCode))
                {
                    return true;
                }
                if (!string.IsNullOrEmpty(entity.PriceTableTitleEntity.TitleCode) && uchiwakeEntity.Summary.Contains(entity.PriceTableTitleEntity.TitleCode))
                {
                    return true;
                }

                // A title that contains the leaf name but whose codes appear nowhere in the
                // summary is rejected.
                return false;
            }

            return false;
        }
    }
}
