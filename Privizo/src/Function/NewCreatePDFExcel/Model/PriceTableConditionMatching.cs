/*
 * Applies the condition rows read from a PDF estimate to a freshly created copy of a standard
 * price table, then registers that copy and attaches PDF sources to its child stacks. A
 * constructor picks where the PDF condition rows come from and loads the regex details for the
 * stack's kind. AddMatchingStack runs MatchingStack, which calls TryConditionMatching and
 * StartConditionMatching, and only afterwards RegistToDocument. StartConditionMatching walks the
 * level-0 conditions in order and tries display-code matching, recursive name matching through
 * Matching, or registered basic unit prices. The recursion shares the CurrentPDFConditionOrder
 * cursor and the retry flag across all level-0 conditions, and it may rewrite the stored PDF
 * condition list when it merges two rows.
 */
using Privizo.Common.Calculator;
using Privizo.Common.Format;
using Privizo.Core.Elements;
using Privizo.Core.Entities.PDFSource;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.Managers;
using Privizo.Entities;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.Conditions;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.MaterialSelections;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using Privizo.Function.DaikaHyouSentaku.Model.Managers.Conditions;
using Privizo.Function.DaikaHyouSentaku.Model.Types;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using XMLParserLibrary.Entities;
using XMLParserLibrary.Interfaces;

namespace Privizo.Function.NewCreatePDFExcel.Model
{
    public class PriceTableConditionMatching
    {
        /// <summary>
        /// Parent under which RegistToDocument registers the matched table. The first constructor
        /// uses a new StackIdElement; the second takes the caller's.
        /// </summary>
        private readonly StackIdElement parentStackId;

        /// <summary>
        /// Source price table that MatchingStack copies. Its concrete interface decides which DB
        /// library and which PDF condition details are loaded, and which stack-type regex matcher
        /// Matching uses.
        /// </summary>
        private readonly IPriceTableStack priceTableStack;

        /// <summary>
        /// PDF grid row for this table. Its NameSpaceConditions supply the conditions when
        /// daikahyouEntity has none, and its NameSpaceSerialNumber selects the sub-code prices. It
        /// also becomes part of the registered PDF source.
        /// </summary>
        private readonly IGridContentsCoreEntity gridContentsCoreFromParent;

        /// <summary>
        /// Optional PDF price table entity. When its GridContentsEntity has any condition entities,
        /// those take precedence over the grid row's conditions. Its title number code is copied
        /// into the registered stack's Memo.
        /// </summary>
        private readonly DaikahyouEntity daikahyouEntity;

        /// <summary>
        /// Other PDF price tables, searched when child price tables are linked in
        /// SubRegistToDocument. Only the second constructor sets it; the first leaves it null.
        /// </summary>
        private readonly IEnumerable<DaikahyouEntity> daikahyouNotTopDatas;

        /// <summary>
        /// Gives access to the construction's stack nodes and registered basic unit prices, which
        /// the lookups below query.
        /// </summary>
        private readonly StackManager stackManager;

        /// <summary>
        /// Regex rows for yardstick conditions. Each constructor loads only the list that matches
        /// the stack's kind, so at most one of these three lists is non-null. The matching
        /// StackMatching method returns null when its list is null.
        /// </summary>
        private IEnumerable<YardstickPDFConditionDetailDBEntity> YardstickPDFConditionDetails { get; }

        private IEnumerable<MachineOperationPDFConditionDetailDBEntity> MachineOperationPDFConditionDetails { get; }

        private IEnumerable<ConstructionPackagePDFConditionDetailDBEntity> ConstructionPackagePDFConditionDetails { get; }

        /// <summary> 現在のPDF条件をマッチング中か </summary>
        private bool IsCurrentPDFConditionOrderTryMatching { get; set; }

        /// <summary>
        /// Import switches. IsPriceTableConditionMatching gates TryConditionMatching, and the whole
        /// option is handed to GridContentsToStack at the end of registration. The first
        /// constructor passes true for all seven constructor arguments.
        /// </summary>
        private PDFImportingOption ImportingOption { get; }

        /// <summary>
        /// Registered basic unit prices whose DisplaySubCode equals the parent row's
        /// NameSpaceSerialNumber; blank sub codes never qualify. The query is deferred, so every
        /// Any() or enumeration rereads the construction's current registered prices. It stays
        /// empty unless the second constructor ran.
        /// </summary>
        private IEnumerable<BasicUnitPriceStackEntity> SubCodeMatchingRegistrationBasicUnitPrices { get; } = Enumerable.Empty<BasicUnitPriceStackEntity>();

        /// <summary>
        /// Registered basic unit prices whose DisplayCode and DisplaySubCode pair equals the
        /// NameSpaceCode and NameSpaceSerialNumber of some grid row in daikahyouEntity. This query
        /// is also deferred and stays empty unless the second constructor ran.
        /// RegistrationBasicUnitPriceSelectedMaterialEntity searches it after the sub-code list.
        /// </summary>
        private IEnumerable<BasicUnitPriceStackEntity> DaikahyouEntityUesedRegistrationBasicUnitPrices { get; } = Enumerable.Empty<BasicUnitPriceStackEntity>();

        /// <summary>
        /// Builds a matcher without a parent stack id or other PDF tables. A null stack, grid row
        /// or stack manager throws ArgumentException. A stack that is not a yardstick, machine
        /// operation or construction package throws NotSupportedException once the fields are set.
        /// </summary>
        public PriceTableConditionMatching(IPriceTableStack iPriceTableStack, IGridContentsCoreEntity gridContentsCoreFromParent, StackManager stackManager, DaikahyouEntity daikahyouEntity = null)
        {
            this.parentStackId = new StackIdElement();
            this.priceTableStack = iPriceTableStack ?? throw new ArgumentException();
            this.gridContentsCoreFromParent = gridContentsCoreFromParent ?? throw new ArgumentException();
            this.daikahyouEntity = daikahyouEntity;
            this.stackManager = stackManager ?? throw new ArgumentException();
            ImportingOption = new PDFImportingOption(true, true, true, true, true, true, true);
            if (iPriceTableStack is IYardstickStack yardstickStack)
            {
                // The DB library is keyed by the stack's year, month, revision, orderer category
                // and standard category; the details are then filtered by the stack's own code.
                var dBLibrary = new YardstickCommonDBLibrary(yardstickStack.YardstickYear.Value, yardstickStack.YardstickMonth.Value, yardstickStack.YardstickRevision.Value, yardstickStack.YardstickOrdererCategoryCode.Value, yardstickStack.YardstickStandardCategoryCode.Value);
                YardstickPDFConditionDetails = dBLibrary.SelectPDFConditionDetails(yardstickStack.YardstickCode.Value);
            }
            else if (iPriceTableStack is IMachineOperationStack machineOperationStack)
            {
                var dBLibrary = new MachineOperationCommonDBLibrary(machineOperationStack.MachineOperationYear.Value, machineOperationStack.MachineOperationMonth.Value, machineOperationStack.MachineOperationRevision.Value, machineOperationStack.MachineOperationOrdererCategoryCode.Value, machineOperationStack.MachineOperationStandardCategoryCode.Value);
                MachineOperationPDFConditionDetails = dBLibrary.SelectMachineOperationPDFConditionDetails(machineOperationStack.MachineOperationCode.Value);
            }
            else if (iPriceTableStack is IConstructionPackageStack constructionPackageStack)
            {
                var dBLibrary = new ConstructionPackageCommonDBLibrary(constructionPackageStack.ConstructionPackageYear.Value, constructionPackageStack.ConstructionPackageMonth.Value, constructionPackageStack.ConstructionPackageRevision.Value, constructionPackageStack.ConstructionPackageOrdererCategoryCode.Value, constructionPackageStack.ConstructionPackageStandardCategoryCode.Value);
                ConstructionPackagePDFConditionDetails = dBLibrary.SelectConstructionPackagePDFConditionDetails(constructionPackageStack.ConstructionPackageCode.Value);
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Full constructor for a PDF that holds several price tables. Unlike the first
        /// constructor, it requires the other tables and an import option. It also fills the two
        /// registered-price lists, which let matching fall back on registered unit prices.
        /// </summary>
        public PriceTableConditionMatching(StackIdElement parentStackIdElement, IPriceTableStack iPriceTableStack, GridContentsCoreEntity gridContentsCoreEntity, IEnumerable<DaikahyouEntity> daikahyouNotTopDatas, StackManager stackManager, PDFImportingOption importOption, DaikahyouEntity daikahyouEntity)
        {
            this.parentStackId = parentStackIdElement ?? throw new ArgumentException();
            this.priceTableStack = iPriceTableStack ?? throw new ArgumentException();
            this.gridContentsCoreFromParent = gridContentsCoreEntity ?? throw new ArgumentException();
            this.daikahyouEntity = daikahyouEntity;
            this.daikahyouNotTopDatas = daikahyouNotTopDatas ?? throw new ArgumentException();
            this.stackManager = stackManager ?? throw new ArgumentException();
            ImportingOption = importOption ?? throw new ArgumentNullException();
            // Example: a parent row with NameSpaceSerialNumber 3 keeps only registered prices
            // whose DisplaySubCode is 3. An empty DisplaySubCode is filtered out before the
            // comparison.
            this.SubCodeMatchingRegistrationBasicUnitPrices = stackManager.Construction.RegistrationBasicUnitPrices.Select(x => x.Item1).Where(x => !string.IsNullOrEmpty(x.DisplaySubCode.Value) && x.DisplaySubCode.Value == gridContentsCoreFromParent.NameSpaceSerialNumber);
            // When daikahyouEntity or its grid rows are missing, this stays empty, so the Any
            // inside the query never runs against a null entity.
            this.DaikahyouEntityUesedRegistrationBasicUnitPrices = daikahyouEntity?.GridContentsEntity?.GridContentsCoreEntities != null ? stackManager.Construction.RegistrationBasicUnitPrices.Select(x => x.Item1).Where(x => daikahyouEntity.GridContentsEntity.GridContentsCoreEntities.Any(y => y.NameSpaceCode == x.DisplayCode.Value && y.NameSpaceSerialNumber == x.DisplaySubCode.Value)) : Enumerable.Empty<BasicUnitPriceStackEntity>();
            if (iPriceTableStack is IYardstickStack yardstickStack)
            {
                var dBLibrary = new YardstickCommonDBLibrary(yardstickStack.YardstickYear.Value, yardstickStack.YardstickMonth.Value, yardstickStack.YardstickRevision.Value, yardstickStack.YardstickOrdererCategoryCode.Value, yardstickStack.YardstickStandardCategoryCode.Value);
                YardstickPDFConditionDetails = dBLibrary.SelectPDFConditionDetails(yardstickStack.YardstickCode.Value);
            }
            else if (iPriceTableStack is IMachineOperationStack machineOperationStack)
            {
                var dBLibrary = new MachineOperationCommonDBLibrary(machineOperationStack.MachineOperationYear.Value, machineOperationStack.MachineOperationMonth.Value, machineOperationStack.MachineOperationRevision.Value, machineOperationStack.MachineOperationOrdererCategoryCode.Value, machineOperationStack.MachineOperationStandardCategoryCode.Value);
                MachineOperationPDFConditionDetails = dBLibrary.SelectMachineOperationPDFConditionDetails(machineOperationStack.MachineOperationCode.Value);
            }
            else if (iPriceTableStack is IConstructionPackageStack constructionPackageStack)
            {
                var dBLibrary = new ConstructionPackageCommonDBLibrary(constructionPackageStack.ConstructionPackageYear.Value, constructionPackageStack.ConstructionPackageMonth.Value, constructionPackageStack.ConstructionPackageRevision.Value, constructionPackageStack.ConstructionPackageOrdererCategoryCode.Value, constructionPackageStack.ConstructionPackageStandardCategoryCode.Value);
                ConstructionPackagePDFConditionDetails = dBLibrary.SelectConstructionPackagePDFConditionDetails(constructionPackageStack.ConstructionPackageCode.Value);
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        /// <summary> 条件項目が使われているか </summary>
        private bool IsUseDaikahyouEntityConditions
        {
            // The null-propagated Count is an int?, and comparing null with 0 yields false. A
            // missing entity, missing grid contents or missing list therefore behaves like an
            // empty list.
            get
            {
                var ConditionEntitiesCount = daikahyouEntity?.GridContentsEntity?.ConditionEntities?.Count();
                return ConditionEntitiesCount > 0;
            }
        }

        /// <summary>
        /// 条件項目
        /// </summary>
        private IEnumerable<PDFConditionEntity> Conditions
        {
            // Chooses the PDF condition rows that every matching step reads: the entity's list
            // when it has entries, otherwise the parent row's NameSpaceConditions. In the second
            // case the parent must be a concrete GridContentsCoreEntity, or NotSupportedException
            // is thrown.
            get
            {
                if (!IsUseDaikahyouEntityConditions)
                {
                    var GridContentsCoreEntity = gridContentsCoreFromParent as GridContentsCoreEntity;
                    if (GridContentsCoreEntity == null)
                    {
                        throw new NotSupportedException();
                    }
                    return GridContentsCoreEntity.NameSpaceConditions;
                }
                return daikahyouEntity?.GridContentsEntity?.ConditionEntities;
            }
        }

        /// <summary>
        /// Runs matching and registration in one scope. The using block disposes the selection
        /// manager only after RegistToDocument has used it.
        /// </summary>
        public void AddMatchingStack(bool isFloatStack)
        {
            using (var priceTableSelection = new PriceTableSelectionManager(this.stackManager))
            {
                var _PriceTableSelection = MatchingStack(priceTableSelection);
                RegistToDocument(_PriceTableSelection, isFloatStack);
            }
        }

        /// <summary>
        /// Creates a new price table from the source stack, then matches conditions only when that
        /// table has any. A table with conditions that did not match gets LatestCalculationReason
        /// TemporaryRegist; a table without conditions is left as is. Returns the same manager it
        /// received.
        /// </summary>
        public PriceTableSelectionManager MatchingStack(PriceTableSelectionManager priceTableSelectionManager)
        {
            // 条件マッチングして統合リストを生成する
            priceTableSelectionManager.CreateNewPriceTableBySourcePriceTable(priceTableStack, null, false);
            // GetTopStack returns the table just created. A null result throws a plain Exception,
            // because there would be nothing to match.
            var option = priceTableSelectionManager.GetTopStack() ?? throw new Exception();

            // 条件がマッチングするか
            if (option.ConditionManager.HasAnyConditions)
            {
                if (gridContentsCoreFromParent == null || !TryConditionMatching(priceTableSelectionManager))
                    option.LatestCalculationReason = PriceTableCalculationReasonType.TemporaryRegist;
            }

            return priceTableSelectionManager;
        }

        /// <summary>
        /// 条件マッチングしたらtrue
        /// DB接続が必要の為、RegistToDocumentの前に一度実施しないとエラーが出る可能性がある
        /// </summary>
        public bool TryConditionMatching(PriceTableSelectionManager priceTableSelectionManager, PriceTablePriceTableSelectionEntity targetPriceTable = null)
        {
            // The option check comes before the null check, so with matching switched off even a
            // null manager returns false rather than throwing.
            if (!ImportingOption.IsPriceTableConditionMatching)
            {
                return false;
            }

            if (priceTableSelectionManager == null)
            {
                throw new ArgumentNullException();
            }
            // Without an explicit target, the manager's top stack is matched.
            if(targetPriceTable == null)
            {
                targetPriceTable = priceTableSelectionManager.GetTopStack() ?? throw new ArgumentNullException("マッチング対象代価表がありません");
            }

            // 条件 or マッチング単価があるか
            if (Conditions?.Where(x => !string.IsNullOrEmpty(x.ConditionValue))?.Any() == true
                || SubCodeMatchingRegistrationBasicUnitPrices.Any()
                || DaikahyouEntityUesedRegistrationBasicUnitPrices.Any())
            {
                // Matching runs when any PDF row has a value or when either registered-price list
                // has entries. A true return means matching was attempted, not that it succeeded.
                // Details are generated only when no condition is left in error, and MatchingStack
                // does not mark such a table TemporaryRegist.
                StartConditionMatching(targetPriceTable);

                //条件を入力した状態でエラーがなければ代価表詳細を生成する
                if (!targetPriceTable.ConditionManager.ConditionHasError())
                {
                    priceTableSelectionManager.CreatePriceTableDetails(targetPriceTable, false, true, false);
                }
                return true;
            }
            // There was nothing to match from; MatchingStack treats this like a failed match.
            return false;
        }
        
        public void StartConditionMatching(PriceTablePriceTableSelectionEntity priceTableSelectionItem)
        {
            // Only PDF rows with a value take part. CurrentPDFConditionOrder later indexes into
            // this filtered sequence, not the raw list. The cursor is not reset here, so it starts
            // where earlier matching left it.
            var candidateLevel0Items = Conditions.Where(x => !string.IsNullOrEmpty(x.ConditionValue));

            //require tableにPDFの条件欄の情報をマッチさせる
            priceTableSelectionItem.ConditionManager.DeselectAllConditions();
            // Deselection comes first, so every selection made afterwards stems from the PDF. The
            // level-0 list is read once, after deselection.
            var level0Conditions = priceTableSelectionItem.ConditionManager.GetLevel0Conditions().ToArray();
            // isMatch becomes true once a level-0 condition has fallen back on registered prices.
            // From then on, every later level-0 condition skips the PDF rows and goes straight to
            // RegistrationBasicUnitPricesMatching.
            bool isMatch = false;
            foreach (var level0Condition in level0Conditions)
            {
                // Hidden or disabled level-0 conditions are passed over without moving the cursor.
                if (level0Condition.IsVisible.Value && level0Condition.IsEnabled.Value)
                {
                    // The PDF route is used only while no fallback has happened and some PDF row
                    // has a value; otherwise the else branch below handles the condition.
                    if (!isMatch && candidateLevel0Items.Any())
                    {
                        // Display-code route: a level-0 condition with a
                        // PDFConditionMatchingDisplayCode is matched this way only when some PDF
                        // row carries that code. If no row does, control falls through to the name
                        // route below.
                        if (!string.IsNullOrEmpty(level0Condition.PDFConditionMatchingDisplayCode.Value))
                        {
                            //PDF条件切替え表示フィルターでマッチング
                            if (candidateLevel0Items.Where(x => !string.IsNullOrEmpty(x.ConditionCode)).Any(x => x.ConditionCode == level0Condition.PDFConditionMatchingDisplayCode.Value))
                            {
                                // Success by code ends the work on this condition. On failure, a
                                // condition not flagged IsPDFMatching is given up and the loop
                                // moves on, while a flagged one gets the name route.
                                if (SelectPDFConditionItemDisplayCodeMatching(level0Condition, priceTableSelectionItem.ConditionManager, candidateLevel0Items))
                                {
                                    continue;
                                }
                                if (!level0Condition.IsPDFMatching)
                                {
                                    continue;
                                }
                                //見出し名でマッチング
                                if (RecursionSelectPDFConditionItemNameMatching(level0Condition, level0Condition, priceTableSelectionItem.ConditionManager, candidateLevel0Items))
                                {
                                    continue;
                                }

                                // Name matching failed. With registered prices available the loop
                                // switches to fallback mode; otherwise break ends matching, and no
                                // later level-0 condition is processed.
                                if (SubCodeMatchingRegistrationBasicUnitPrices.Any() || DaikahyouEntityUesedRegistrationBasicUnitPrices.Any())
                                {
                                    isMatch = true;
                                    continue;
                                }
                                break;
                            }
                        }
                        // Name route for conditions without a usable display code. A condition
                        // that is neither code-matched nor IsPDFMatching is skipped silently.
                        if (level0Condition.IsPDFMatching)
                        {
                            //見出し名でマッチング
                            if (RecursionSelectPDFConditionItemNameMatching(level0Condition, level0Condition, priceTableSelectionItem.ConditionManager, candidateLevel0Items))
                            {
                                continue;
                            }

                            if (SubCodeMatchingRegistrationBasicUnitPrices.Any() || DaikahyouEntityUesedRegistrationBasicUnitPrices.Any())
                            {
                                isMatch = true;
                                continue;
                            }
                            break;
                        }
                    }
                    else
                    {
                        // Fallback and no-PDF route. A failure here also stops the loop, so no
                        // later level-0 condition is processed.
                        if (!RegistrationBasicUnitPricesMatching(level0Condition, level0Condition, priceTableSelectionItem.ConditionManager))
                        {
                            break;
                        }
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Display-code matching for one level-0 condition. Its children are the entries with the
        /// same ConditionCode whose ParentNode is the level-0 Node. The PDF row that carries the
        /// level-0 display code supplies a value, and the child whose own display code equals that
        /// value is selected. Example: level-0 display code K1 and PDF row K1 with value 2 select
        /// the child with display code 2.
        /// </summary>
        private bool SelectPDFConditionItemDisplayCodeMatching(PriceTableConditionEntity level0Item, ConditionManager conditionManager, IEnumerable<PDFConditionEntity> conditions)
        {
            //表示対象の条件項目
            var targetPDFConditions = conditionManager.Conditions.Where(x =>
                x.ConditionCode.Value == level0Item.ConditionCode.Value &&
                x.ParentNode.Value == level0Item.Node.Value).ToArray();
            // Visibility is not filtered here; SetPDFConditionItemDisplayCodeMatching rejects
            // hidden or disabled children.
            if (!targetPDFConditions.Any())
            {
                return false;
            }

            // 表示コードが一致するPDFの条件を検索
            var pdfCondition = conditions.Where(x => x.ConditionCode == level0Item.PDFConditionMatchingDisplayCode.Value).First();
            // PDFの条件が入力されていなければ対象外
            if (string.IsNullOrEmpty(pdfCondition.ConditionValue))
            {
                return false;
            }
            // StartConditionMatching calls this only after finding a row with the level-0 code, so
            // the First() above has a row to return. No child with a matching display code counts
            // as no match.
            var currentPDFCondition = targetPDFConditions.FirstOrDefault(x => x.PDFConditionMatchingDisplayCode.Value == pdfCondition.ConditionValue);
            if (currentPDFCondition == null)
            {
                return false;
            }
            else
            {
                return SetPDFConditionItemDisplayCodeMatching(currentPDFCondition, conditionManager, pdfCondition);
            }
        }

        /// <summary>
        /// Reference conditions cannot be filled from a code and are refused. An Input child
        /// receives the PDF row's value as typed, and a Selection child is marked selected.
        /// HasError is read only after ResolveConditionChange has run.
        /// </summary>
        private bool SetPDFConditionItemDisplayCodeMatching(PriceTableConditionEntity current, ConditionManager conditionManager, PDFConditionEntity pdfCondition)
        {
            //コードで一致する項目は、選択して結果を返すだけ
            if (!current.IsVisible.Value || !current.IsEnabled.Value || current.InputType == ConditionInputType.Reference)
            {
                return false;
            }
            conditionManager.SelectCondition(current, false, PriceTableConditionSelectionFactorType.PDFDisplayConditionCode);
            if (current.InputType == ConditionInputType.Selection)
            {
                conditionManager.SetSelectionValue(current);
            }
            if (current.InputType == ConditionInputType.Input)
            {
                conditionManager.SetInputValue(current, pdfCondition.ConditionValue, true);
            }
            conditionManager.ResolveConditionChange(true);
            return !current.HasError;
        }

        /// <summary>
        /// Name matching for one tree level; it calls itself to descend into the child it selected.
        /// Children are the visible, enabled, PDF-matching entries under currentItem with the
        /// level-0 ConditionCode. With no children left the branch is complete and true is
        /// returned. Each matched PDF row advances CurrentPDFConditionOrder, so rows are consumed
        /// in order across the whole table.
        /// </summary>
        private bool RecursionSelectPDFConditionItemNameMatching(PriceTableConditionEntity level0Item, PriceTableConditionEntity currentItem, ConditionManager conditionManager, IEnumerable<PDFConditionEntity> conditions)
        {
            var child = conditionManager.Conditions.Where(x =>
                x.ConditionCode.Value == level0Item.ConditionCode.Value &&
                x.ParentNode.Value == currentItem.Node.Value &&
                x.IsVisible.Value == true &&
                x.IsEnabled.Value == true &&
                x.IsPDFMatching == true
                ).ToArray();
            if (child == null || !child.Any())
            {
                return true;
            }

            // Retry branch: the previous level-0 condition left its current row unmatched and set
            // the flag. Only the first call for the next level-0 condition, where currentItem is
            // still the level-0 item, takes this path.
            if (IsCurrentPDFConditionOrderTryMatching
                    && level0Item == currentItem)
            {
                // First, the left-over row is offered to this condition's children.
                var pDFCondition = conditions.ToArray()[CurrentPDFConditionOrder];
                var result = Matching(level0Item, child.ToArray(), pDFCondition.ConditionValue, pDFCondition.IsSkipMessage, pDFCondition.IsRealNumberInput, conditionManager);
                // A match consumes the row and clears the flag. It then either ends the branch,
                // because a skip-message row returns a null child, or descends into the chosen
                // child.
                if (result.Item1)
                {
                    if (conditions.Count() > CurrentPDFConditionOrder + 1)
                    {
                        CurrentPDFConditionOrder++;
                    }
                    else
                    {
                        return false;
                    }
                    IsCurrentPDFConditionOrderTryMatching = false;
                    if (result.Item2 == null)
                    {
                        return true;
                    }
                    return RecursionSelectPDFConditionItemNameMatching(level0Item, result.Item2, conditionManager, conditions);
                }
                else
                    if (conditions.Count() > CurrentPDFConditionOrder + 1)
                    {
                        if (conditions.Count() > CurrentPDFConditionOrder + 1)
                        {
                            // Still unmatched here, so the left-over row is skipped and the next
                            // row is tried against the same children. With no next row, the whole
                            // name match fails.
                            CurrentPDFConditionOrder++;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                // A match on this next row advances the cursor, clears the flag and descends
                // exactly as above.
                var nextPDFCondition = conditions.ToArray()[CurrentPDFConditionOrder];
                result = Matching(level0Item, child.ToArray(), nextPDFCondition.ConditionValue, nextPDFCondition.IsSkipMessage, nextPDFCondition.IsRealNumberInput, conditionManager);
                if (result.Item1)
                {
                    if (conditions.Count() > CurrentPDFConditionOrder + 1)
                    {
                        CurrentPDFConditionOrder++;
                    }
                    else
                    {
                        return false;
                    }
                    IsCurrentPDFConditionOrderTryMatching = false;
                    if (result.Item2 == null)
                    {
                        return true;
                    }
                    return RecursionSelectPDFConditionItemNameMatching(level0Item, result.Item2, conditionManager, conditions);
                }
                else
                {
                    //500\\\
                    //20\
                    //50
                    //2.00
                    if (conditions.ToArray()[CurrentPDFConditionOrder].ConditionCode == string.Empty
                        && conditions.ToArray()[CurrentPDFConditionOrder].ConditionName == string.Empty
                        && conditions.ToArray()[CurrentPDFConditionOrder].ConditionInputValue == string.Empty
                        && !conditions.ToArray()[CurrentPDFConditionOrder].IsSkipMessage
                                && Regex.IsMatch(conditions.ToArray()[CurrentPDFConditionOrder].ConditionValue, @"[0-9]$"))
                    {
                        // Last attempt: a bare number row (no code, name or input value, not a
                        // skip row, and ending in a digit) is joined with the following row when
                        // that row begins with three digits. In this branch only the following
                        // row's length and leading digits are checked, and the count test comes
                        // first so the next index is in range.
                        if (conditions.Count() > CurrentPDFConditionOrder+1 && conditions.ToArray()[CurrentPDFConditionOrder + 1].ConditionValue.Length > 2 && Regex.IsMatch(conditions.ToArray()[CurrentPDFConditionOrder+1].ConditionValue, @"^[0-9][0-9][0-9]"))
                        {
                            // Example: rows 12 and 345 give the text 12345. That text is matched
                            // against the same children with the skip and real-number flags off.
                            var matchingCheckString = conditions.ToArray()[CurrentPDFConditionOrder].ConditionValue + conditions.ToArray()[CurrentPDFConditionOrder + 1].ConditionValue;
                            var combinedResult = Matching(level0Item, child.ToArray(), matchingCheckString, false, false, conditionManager);
                            if (combinedResult.Item1)
                            {
                                // The merged text replaces the current row and the following row
                                // is left out, so the new list holds one entry fewer than
                                // conditions. The list is built from the filtered sequence, so
                                // rows with an empty value are not carried over.
                                var newPDFConditions = new List<PDFConditionEntity>();
                                for (int i = 0; i < conditions.Count(); i++)
                                {
                                    //現在のインデックスの値を解釈する内容に書き換える
                                    if (i == CurrentPDFConditionOrder)
                                    {
                                        //結合結果をセットする
                                        newPDFConditions.Add(new PDFConditionEntity(string.Empty, string.Empty, string.Empty, matchingCheckString, false, false));
                                        //次の行の値をスキップする
                                        i++;
                                    }
                                    else
                                    {
                                        newPDFConditions.Add(conditions.ToArray()[i]);
                                    }
                                }
                                // UpdateCondition stores the new list where the Conditions getter
                                // reads it, so the merge persists for later reads of Conditions.
                                UpdateCondition(newPDFConditions);

                                // The cursor moves past both original rows. The method fails when
                                // no row follows the pair.
                                if (conditions.Count() > CurrentPDFConditionOrder +2)
                                {
                                    //次の行の値をスキップする
                                    CurrentPDFConditionOrder++;
                                    CurrentPDFConditionOrder++;
                                }
                                else
                                {
                                    return false;
                                }
                                IsCurrentPDFConditionOrderTryMatching = false;
                                if (combinedResult.Item2 == null)
                                {
                                    return true;
                                }
                                return RecursionSelectPDFConditionItemNameMatching(level0Item, combinedResult.Item2, conditionManager, conditions);
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // Failure here leaves the flag set and the cursor on the row after the
                        // skipped one. StartConditionMatching then falls back on registered prices
                        // or stops.
                        return false;
                    }
                }
            }
            else
            {
                // Normal branch: the row at the cursor is matched against this level's children.
                var pDFCondition = conditions.ToArray()[CurrentPDFConditionOrder];
                var result = Matching(level0Item, child.ToArray(), pDFCondition.ConditionValue, pDFCondition.IsSkipMessage, pDFCondition.IsRealNumberInput, conditionManager);
                if (result.Item1)
                {
                    if (conditions.Count() > CurrentPDFConditionOrder + 1)
                    {
                        CurrentPDFConditionOrder++;
                    }
                    else
                    {
                        return false;
                    }
                    IsCurrentPDFConditionOrderTryMatching = false;
                    if (result.Item2 == null)
                    {
                        return true;
                    }
                    return RecursionSelectPDFConditionItemNameMatching(level0Item, result.Item2, conditionManager, conditions);
                }
                else
                {
                    //500\\\
                    //20\
                    //50
                    //2.00
                    if (conditions.ToArray().Length > CurrentPDFConditionOrder + 1
                        && conditions.ToArray()[CurrentPDFConditionOrder].ConditionCode == string.Empty
                        && conditions.ToArray()[CurrentPDFConditionOrder].ConditionName == string.Empty
                        && conditions.ToArray()[CurrentPDFConditionOrder].ConditionInputValue == string.Empty
                        && !conditions.ToArray()[CurrentPDFConditionOrder].IsSkipMessage
                                && Regex.IsMatch(conditions.ToArray()[CurrentPDFConditionOrder].ConditionValue, @"[0-9]$")
                        && conditions.ToArray()[CurrentPDFConditionOrder + 1].ConditionCode == string.Empty
                        && conditions.ToArray()[CurrentPDFConditionOrder + 1].ConditionName == string.Empty
                        && conditions.ToArray()[CurrentPDFConditionOrder + 1].ConditionInputValue == string.Empty
                        && !conditions.ToArray()[CurrentPDFConditionOrder + 1].IsSkipMessage
                        && conditions.Count() > CurrentPDFConditionOrder + 1 && conditions.ToArray()[CurrentPDFConditionOrder + 1].ConditionValue.Length > 2
                        && Regex.IsMatch(conditions.ToArray()[CurrentPDFConditionOrder + 1].ConditionValue, @"^[0-9][0-9][0-9]"))
                    {
                        //以下の様に63+944+518が4+63+944+518に変換されていた場合の対策
                        //改良検索項目	・基本の工種（海岸）	基本単価　枕梁	枕梁	普通鋼	パイプラウ
                        //+	改良検索項目 追加項目 11	草力 4
                        //+	改良検索項目 追加項目 11	草力 6
                        //+	改良検索項目 追加項目 11	草力 3
                        //+	改良検索項目 追加項目 11	3
                        //+	改良検索項目 追加項目 11	46+46+46+46+63+944+518
                        //+	改良検索項目 追加項目 11	7-6
                        //+	改良検索項目 追加項目 11	3-16

                        var matchingCheckString = conditions.ToArray()[CurrentPDFConditionOrder].ConditionValue + conditions.ToArray()[CurrentPDFConditionOrder + 1].ConditionValue;
                        // Same merge as in the retry branch, but here both rows must be bare:
                        // empty code, name and input value, and neither a skip row. The length
                        // check is the first operand, so the accesses to the next row stay in
                        // range.
                        var result2 = Matching(level0Item, child.ToArray(), matchingCheckString, false, false, conditionManager);
                        if (result2.Item1)
                        {
                            // Rebuilds and stores the list as in the retry branch, dropping the
                            // second row of the pair.
                            var newPDFConditions = new List<PDFConditionEntity>();
                            for (int i = 0; i < conditions.Count(); i++)
                            {
                                //現在のインデックスの値を解釈する内容に書き換える
                                if (i == CurrentPDFConditionOrder)
                                {
                                    //結合結果をセットする
                                    newPDFConditions.Add(new PDFConditionEntity(string.Empty, string.Empty, string.Empty, matchingCheckString, false, false));
                                    //次の行の値をスキップする
                                    i++;
                                }
                                else
                                {
                                    newPDFConditions.Add(conditions.ToArray()[i]);
                                }
                            }
                            UpdateCondition(newPDFConditions);

                            if (conditions.Count() > CurrentPDFConditionOrder + 2)
                            {
                                //次の行の値をスキップする
                                CurrentPDFConditionOrder++;
                                CurrentPDFConditionOrder++;
                            }
                            else
                            {
                                return false;
                            }
                            IsCurrentPDFConditionOrderTryMatching = false;
                            // A merge never carries the skip flag, so a successful Matching
                            // returns the child it selected, and that child is descended into.
                            return RecursionSelectPDFConditionItemNameMatching(level0Item, result2.Item2, conditionManager, conditions);
                        }
                        else
                        {
                            //PDFの条件のインデックスはそのまま、解釈できない項目だから次の呼び出しでは次のインデックスの条件を見るようにする
                            IsCurrentPDFConditionOrderTryMatching = true;
                            // True is returned, so the current level-0 condition counts as handled
                            // even though nothing was selected at this level.
                            return true;
                        }
                    }
                    else
                    {
                        //PDFの条件のインデックスはそのまま、解釈できない項目だから次の呼び出しでは次のインデックスの条件を見るようにする
                        IsCurrentPDFConditionOrderTryMatching = true;
                        return true;
                    }
                }
            }
        }

        /// <summary>
        /// Fallback selection from registered basic unit prices. Only the level-0 condition's
        /// direct children are examined, and only the first Reference-type child is filled. A
        /// condition with no such child needs nothing and returns true. A Reference child with no
        /// matching price returns false, which makes StartConditionMatching stop.
        /// </summary>
        private bool RegistrationBasicUnitPricesMatching(PriceTableConditionEntity level0Item, PriceTableConditionEntity currentItem, ConditionManager conditionManager)
        {
            var child = conditionManager.Conditions.Where(x =>
                x.ConditionCode.Value == level0Item.ConditionCode.Value &&
                x.ParentNode.Value == currentItem.Node.Value &&
                x.IsVisible.Value == true &&
                x.IsEnabled.Value == true &&
                x.IsPDFMatching == true
                ).ToArray();
            if (child == null || !child.Any() || !child.Any(x => x.InputType == ConditionInputType.Reference))
            {
                return true;
            }

            PriceTableConditionEntity targetConditionEntity = child.First(x => x.InputType == ConditionInputType.Reference);

            SelectedMaterialEntity selectedMaterialEntity = RegistrationBasicUnitPriceSelectedMaterialEntity(level0Item);
            if (selectedMaterialEntity != null)
            {
                // The selection factor is recorded as PDFSuggestionMaterial before the material is
                // set, and HasError is read after the change is resolved.
                conditionManager.SelectCondition(targetConditionEntity, false, PriceTableConditionSelectionFactorType.PDFSuggestionMaterial);
                conditionManager.SetReferenceValue(targetConditionEntity, selectedMaterialEntity);
                conditionManager.ResolveConditionChange(true);
                return !targetConditionEntity.HasError;
            }
            //マッチングした単価がなかった場合は、条件項目が不明としてマッチング失敗を返す
            return false;
        }

        /// <summary>
        /// Finds one registered price for a level-0 condition by name. The normalized
        /// ConditionTitle is tested first, and the alias only when the title finds nothing.
        /// Example: title Loader 1 contains the price name Loader, a single hit, so that price is
        /// returned. With no hit the containment is reversed, so price name Loader 1 large contains
        /// the title Loader 1. Two or more hits return null.
        /// </summary>
        private SelectedMaterialEntity RegistrationBasicUnitPriceSelectedMaterialEntity(PriceTableConditionEntity targetLevel0Item)
        {
            Func<IEnumerable<BasicUnitPriceStackEntity>, SelectedMaterialEntity>
                GetSelectedMaterialEntity = (targets) =>
                {
                    var matching = targets.Where(x => PrivizoFormating.ReplacePrivizoFormatStringExRemoveComma(targetLevel0Item.ConditionTitle).Contains(x.Name.Value));
                    if (!string.IsNullOrEmpty(targetLevel0Item.ConditionTitleAlias) && matching.Count() == 0)
                    {
                        matching = targets.Where(x => PrivizoFormating.ReplacePrivizoFormatStringExRemoveComma(targetLevel0Item.ConditionTitleAlias).Contains(x.Name.Value));
                    }
                    if (matching.Count() == 1)
                    {
                        var target = matching.First();
                        var unitPrice = target.UnitPrice.Value;
                        bool isEstimated = target.UnitPriceType.Value == UnitPriceType.EstimatedUnitPrice;
                        // The material copies the codes, names, unit and unit price from the
                        // stack. isEstimated is true only for EstimatedUnitPrice.
                        return new SelectedMaterialEntity(target.BasicUnitPriceCode.Value, target.DisplayCode.Value, target.DisplaySubCode.Value, target.Name.Value, target.StandardName.Value, string.Empty, target.Unit.Value, unitPrice, isEstimated, false);
                    }
                    //マッチングした単価がなかった場合は、単価名称側に条件名が含まれるかで再検索する
                    if (matching.Count() == 0)
                    {
                        var matching2 = targets.Where(x => x.Name.Value.Contains(PrivizoFormating.ReplacePrivizoFormatStringExRemoveComma(targetLevel0Item.ConditionTitle)));
                        if (!string.IsNullOrEmpty(targetLevel0Item.ConditionTitleAlias) && matching2.Count() == 0)
                        {
                            matching2 = targets.Where(x => x.Name.Value.Contains(PrivizoFormating.ReplacePrivizoFormatStringExRemoveComma(targetLevel0Item.ConditionTitleAlias)));
                        }
                        if (matching2.Count() == 1)
                        {
                            var target = matching2.First();
                            var unitPrice = target.UnitPrice.Value;
                            bool isEstimated = target.UnitPriceType.Value == UnitPriceType.EstimatedUnitPrice;
                            return new SelectedMaterialEntity(target.BasicUnitPriceCode.Value, target.DisplayCode.Value, target.DisplaySubCode.Value, target.Name.Value, target.StandardName.Value, string.Empty, target.Unit.Value, unitPrice, isEstimated, false);
                        }
                        return null;
                    }
                    return null;
                };

            // Sub-code matches take priority over prices used by the PDF table's grid rows. Each
            // list is tried only when it is non-empty.
            if (SubCodeMatchingRegistrationBasicUnitPrices.Any())
            {
                var _SelectedMaterialEntity = GetSelectedMaterialEntity(SubCodeMatchingRegistrationBasicUnitPrices);
                if (_SelectedMaterialEntity != null)
                {
                    return _SelectedMaterialEntity;
                }
            }
            if (DaikahyouEntityUesedRegistrationBasicUnitPrices.Any())
            {
                var _SelectedMaterialEntity = GetSelectedMaterialEntity(DaikahyouEntityUesedRegistrationBasicUnitPrices);
                if (_SelectedMaterialEntity != null)
                {
                    return _SelectedMaterialEntity;
                }
            }
            return null;
        }

        /// <summary>
        /// Tries to select one child for a single PDF text and returns whether it worked, plus the
        /// child to descend into; a skip-message row succeeds with no child. Real-number rows are
        /// matched numerically only. Other text is tried as an exact Selection title or a
        /// stack-type regex, then as a leading number for an Input child, then as a material name
        /// for a Reference child.
        /// </summary>
        private (bool, PriceTableConditionEntity) Matching(PriceTableConditionEntity level0Item, IEnumerable<PriceTableConditionEntity> childrenItems, string currentPDFCondition, bool currentPDFConditionIsSkipMessage, bool currentPDFConditionIsRealNumberInput, ConditionManager conditionManager)
        {
            //条件を飛ばす設定がされている項目は飛ばし成功
            if (currentPDFConditionIsSkipMessage)
            {
                return (true, null);
            }

            if (currentPDFConditionIsRealNumberInput)
            {
                var replacePrivizoFormulaString = PrivizoFormating.ReplacePrivizoFormatStringEx(currentPDFCondition);
                //「1.0×2.0」→1.0と「×」が分離
                var separatNumbersUnit = PrivizoFormating.SeparateNumbersUnit(replacePrivizoFormulaString);
                // The text is normalized before the number is split off. A number part that does
                // not parse as a decimal returns failure without any title being tried.
                bool isNumber = decimal.TryParse(separatNumbersUnit.Item1, out decimal num);
                if (isNumber)
                {
                    //Input項目がある場合は、Inputに値を展開
                    if (childrenItems.Any(x => x.InputType == ConditionInputType.Input))
                    {
                        // An Input child takes precedence and receives the number string, not the
                        // whole text with its unit.
                        var target = childrenItems.First(x => x.InputType == ConditionInputType.Input);
                        var isSelectPDFConditionItem = SelectPDFConditionItem(level0Item, target, conditionManager, separatNumbersUnit.Item1, PriceTableConditionSelectionFactorType.PDFNumeric);
                        if (!isSelectPDFConditionItem)
                        {
                            target = null;
                        }
                        return (isSelectPDFConditionItem, target);
                    }
                    //display contains numbers
                    var candidateDisplayContainNumbers = childrenItems.Where(x => PrivizoFormating.ReplacePrivizoFormatStringExRemoveComma(x.ConditionTitle).Contains(separatNumbersUnit.Item1) || PrivizoFormating.ReplacePrivizoFormatStringExRemoveComma(x.ConditionTitleAlias).Contains(separatNumbersUnit.Item1));
                    // A child is selected here when it is the only one whose title or alias
                    // contains the number as a substring. Example: number 20 with titles 20t and
                    // 50t picks 20t. With titles 20t and 120t both contain 20, so the steps below
                    // decide.
                    if (candidateDisplayContainNumbers.Count() == 1)
                    {
                        var target = candidateDisplayContainNumbers.First();
                        var isSelectPDFConditionItem = SelectPDFConditionItem(level0Item, target, conditionManager, string.Empty, PriceTableConditionSelectionFactorType.PDFName);
                        if (!isSelectPDFConditionItem)
                        {
                            target = null;
                        }
                        return (isSelectPDFConditionItem, target);
                    }
                    else
                    {
                        //条件変換に情報があった場合
                        if (childrenItems.Any(x => HasConditionConvertFormula(x.ConditionConvertData)))
                        {
                            // Each child with a convert formula is evaluated with [X] bound to the
                            // number. Every capital X in the formula becomes [X], and
                            // ConditionItemCode must parse as an int. A child is accepted only
                            // when the calculation has no errors and its first result is exactly
                            // 1, and the first accepted child that selects without error wins. If
                            // none does, the match fails and the title-prefix step is not tried.
                            foreach (var hasConditionConvertDataitem in childrenItems.Where(x => HasConditionConvertFormula(x.ConditionConvertData)))
                            {
                                //ここでCalculatorを使って計算を行う
                                var executor = new Executor()
                                {
                                    Variables = new List<VariableEntity>() { new VariableEntity("[X]", separatNumbersUnit.Item1) },
                                    Formulas = new List<FormulaEntity>() { new FormulaEntity(int.Parse(hasConditionConvertDataitem.ConditionItemCode.Value), hasConditionConvertDataitem.ConditionConvertData.Replace("X", "[X]"), "{0}") }
                                };
                                executor.Execute(true);

                                if (!executor.HasError() && executor.CalculationResults.FirstOrDefault() != null && executor.CalculationResults.First().CalculationResult.Value == "1")
                                {
                                    var isSelectPDFConditionItemTryCatch = SelectPDFConditionItem(level0Item, hasConditionConvertDataitem, conditionManager, string.Empty, PriceTableConditionSelectionFactorType.PDFName);
                                    if (isSelectPDFConditionItemTryCatch)
                                    {
                                        return (isSelectPDFConditionItemTryCatch, hasConditionConvertDataitem);
                                    }
                                }
                            }
                            return (false, null);
                        }
                        //前方一致数字一致メソッドでマッチングしてた代わりの物
                        else
                        {
                            // Without formulas, the candidates that contain the number are
                            // narrowed to those whose raw title starts with it and whose leading
                            // number, as FromTheBeginningNumbers gives it, prints as the same
                            // text. Only a single survivor is selected. For number 20, title 20t
                            // passes the start test and 120t does not.
                            var tmpCandidates = new List<PriceTableConditionEntity>();
                            foreach(var item in candidateDisplayContainNumbers.Where(x => x.ConditionTitle.StartsWith(separatNumbersUnit.Item1)))
                            {
                                if (PrivizoFormating.FromTheBeginningNumbers(item.ConditionTitle).ToString().Equals(separatNumbersUnit.Item1))
                                {
                                    tmpCandidates.Add(item);
                                }
                            }
                            if(tmpCandidates.Count() == 1)
                            {
                                var target = tmpCandidates.First();
                                var isSelectPDFConditionItem = SelectPDFConditionItem(level0Item, target, conditionManager, string.Empty, PriceTableConditionSelectionFactorType.PDFName);
                                if (!isSelectPDFConditionItem)
                                {
                                    target = null;
                                }
                                return (isSelectPDFConditionItem, target);
                            }
                        }
                        return (false, null);
                    }
                }
                else
                {
                    //項目を展開しない
                    return (false, null);
                }
            }
            //select
            else if (childrenItems.Where(x => x.InputType == ConditionInputType.Selection)
                .Any(x => PrivizoFormating.ReplacePrivizoFormatStringExRemoveComma(x.ConditionTitle) == currentPDFCondition || PrivizoFormating.ReplacePrivizoFormatStringExRemoveComma(x.ConditionTitleAlias) == currentPDFCondition))
            {
                // Non-numeric text: a Selection child whose normalized title or alias equals the
                // text exactly is chosen. If selecting it fails, the regex step is skipped, and
                // the Input and Reference steps below still run.
                var target = childrenItems.Where(x => x.InputType == ConditionInputType.Selection)
                    .First(x => PrivizoFormating.ReplacePrivizoFormatStringExRemoveComma(x.ConditionTitle) == currentPDFCondition || PrivizoFormating.ReplacePrivizoFormatStringExRemoveComma(x.ConditionTitleAlias) == currentPDFCondition);

                var isSelectPDFConditionItem = SelectPDFConditionItem(level0Item, target, conditionManager, string.Empty, PriceTableConditionSelectionFactorType.PDFName);
                //条件展開に成功したらnull以外を返却する
                if (isSelectPDFConditionItem)
                {
                    return (isSelectPDFConditionItem, target);
                }
            }
            //決め打ちの形式でないといけなくなってしまうので、このブロックに入った場合は各条件形式で文字に反応して規定値が決まる様に変更した。
            //暫定で、各条件の規定値を上書きする(決定関数を嚙ませて)ようにプログラムしていたけど以下の形で成立する
            else if (childrenItems.Any(x => x.InputType == ConditionInputType.Selection))
            {
                //年度が入っているのが、指定土工しかないから「土工」で認識する方式にした
                if (priceTableStack is IYardstickStack)
                {
                    // With no exact title, the regex rows loaded for the stack's kind pick a
                    // child. A null result, from no match or from more than one, makes
                    // SelectPDFConditionItem return false, and control moves on to the Input step.
                    var result = YardstickStackMatching(currentPDFCondition, childrenItems.Where(x => x.InputType == ConditionInputType.Selection));
                    var isSelectPDFConditionItem = SelectPDFConditionItem(level0Item, result, conditionManager, string.Empty, PriceTableConditionSelectionFactorType.PDFRegex);

                    //条件展開に成功したらnull以外を返却する
                    if (isSelectPDFConditionItem)
                    {
                        return (isSelectPDFConditionItem, result);
                    }
                }
                else if (priceTableStack is IMachineOperationStack)
                {
                    var result = MachineOperationStackMatching(currentPDFCondition, childrenItems.Where(x => x.InputType == ConditionInputType.Selection));
                    var isSelectPDFConditionItem = SelectPDFConditionItem(level0Item, result, conditionManager, string.Empty, PriceTableConditionSelectionFactorType.PDFRegex);

                    //条件展開に成功したらnull以外を返却する
                    if (isSelectPDFConditionItem)
                    {
                        return (isSelectPDFConditionItem, result);
                    }
                }
                else if (priceTableStack is IConstructionPackageStack)
                {
                    var result = ConstructionPackageStackMatching(currentPDFCondition, childrenItems.Where(x => x.InputType == ConditionInputType.Selection));
                    var isSelectPDFConditionItem = SelectPDFConditionItem(level0Item, result, conditionManager, string.Empty, PriceTableConditionSelectionFactorType.PDFRegex);

                    //条件展開に成功したらnull以外を返却する
                    if (isSelectPDFConditionItem)
                    {
                        return (isSelectPDFConditionItem, result);
                    }
                }
                else
                {
                    throw new NotSupportedException();
                }
            }

            //input
            if (childrenItems.Any(x => x.InputType == ConditionInputType.Input))
            {
                // Input step: the leading number read by FromTheBeginningDoubleNumbers goes into
                // the first Input child. When that method returns null, this step is skipped.
                var num = PrivizoFormating.FromTheBeginningDoubleNumbers(currentPDFCondition);
                if (num != null)
                {
                    var target = childrenItems.First(x => x.InputType == ConditionInputType.Input);
                    var isSelectPDFConditionItem = SelectPDFConditionItem(level0Item, target, conditionManager, num.ToString(), PriceTableConditionSelectionFactorType.PDFNumeric);

                    //条件展開に成功したらnull以外を返却する
                    if (isSelectPDFConditionItem)
                    {
                        return (isSelectPDFConditionItem, target);
                    }
                }
            }
            //reference
            if (childrenItems.Any(x => x.InputType == ConditionInputType.Reference))
            {
                // Reference step: the whole PDF text is passed on to GetMaterial as a material
                // name.
                var target = childrenItems.First(x => x.InputType == ConditionInputType.Reference);
                var isSelectPDFConditionItem = SelectPDFConditionItem(level0Item, target, conditionManager, currentPDFCondition, PriceTableConditionSelectionFactorType.PDFMaterial);

                //条件展開に成功したらnull以外を返却する
                if (isSelectPDFConditionItem)
                {
                    return (isSelectPDFConditionItem, target);
                }
            }
            //本当に項目に存在しない条件がPDFで出てきた時はここにたどり着いた
            return (false, null);
        }

        /// <summary>
        /// Selects one child and fills it according to its input type. A null, hidden or disabled
        /// child is refused, which also covers a regex matcher that returned null. An Input child
        /// with empty text is selected but left without a value, and a Reference child is selected
        /// even when no material is found. Success means the child has no error after
        /// ResolveConditionChange.
        /// </summary>
        private bool SelectPDFConditionItem(PriceTableConditionEntity level0Item, PriceTableConditionEntity current, ConditionManager conditionManager, string textValue, PriceTableConditionSelectionFactorType factorType)
        {
            if (current == null || !current.IsVisible.Value || !current.IsEnabled.Value)
            {
                return false;
            }
            conditionManager.SelectCondition(current, false, factorType);
            if (current.InputType == ConditionInputType.Selection)
            {
                conditionManager.SetSelectionValue(current);
            }
            //textValueがあったら設定する
            else if (current.InputType == ConditionInputType.Input && !string.IsNullOrEmpty(textValue))
            {
                conditionManager.SetInputValue(current, textValue, true);
            }
            else if (current.InputType == ConditionInputType.Reference)
            {
                // GetMaterial may select the child again with a different factor before it returns
                // a registered price.
                var material = GetMaterial(level0Item, textValue, current, conditionManager);
                if (material != null)
                {
                    conditionManager.SetReferenceValue(current, material);
                }
            }
            conditionManager.ResolveConditionChange(true);
            return !current.HasError;
        }

        /// <summary>
        /// Registered prices take priority. If RegistrationBasicUnitPriceSelectedMaterialEntity
        /// finds one for the level-0 condition, it is returned whatever the text says, even when
        /// the text is empty. Otherwise the text must equal the normalized name, alias or kana of
        /// exactly one of the child's material selections. Only the candidate side is normalized;
        /// the PDF text is compared as passed.
        /// </summary>
        private SelectedMaterialEntity GetMaterial(PriceTableConditionEntity level0Item, string textValue, PriceTableConditionEntity target, ConditionManager conditionManager)
        {

            var targetLevel0Item = level0Item;

            //PDFの条件項目「積込機械 1」とマッチングした単価と条件に流用タイプがある場合は、そちらを優先する
            var matchingSubCodeMatchingRegistrationBasicUnitPrices = RegistrationBasicUnitPriceSelectedMaterialEntity(targetLevel0Item);

            // Selecting again records PDFSuggestionMaterial as the factor, in place of the one
            // SelectPDFConditionItem used.
            if (matchingSubCodeMatchingRegistrationBasicUnitPrices != null)
            {
                //選択肢を解除して材料の流用ログちゃんを再度参照するように
                conditionManager.SelectCondition(target, false, PriceTableConditionSelectionFactorType.PDFSuggestionMaterial);
                return matchingSubCodeMatchingRegistrationBasicUnitPrices;
            }
            if (string.IsNullOrEmpty(textValue))
            {
                return null;
            }
            var candidateConditionMaterialSelections = new List<PriceTableConditionMaterialSelectionExtensionEntity>();
            candidateConditionMaterialSelections.AddRange(conditionManager.GetConditionMaterialSelections(target));

            var candidateMatch = candidateConditionMaterialSelections.Where(x => PrivizoFormating.ReplacePrivizoFormatStringExRemoveComma(x.BasicUnitPriceName) == textValue
                || PrivizoFormating.ReplacePrivizoFormatStringExRemoveComma(x.BasicUnitPriceNameAlias) == textValue
                || PrivizoFormating.ReplacePrivizoFormatStringExRemoveComma(x.BasicUnitPriceNameKana) == textValue);
            if (candidateMatch.Count() == 1)
            {
                var candidateConditionMaterialSelection = candidateMatch.First();
                bool isEstimated = candidateConditionMaterialSelection.UnitPriceType == UnitPriceType.EstimatedUnitPrice;
                return new SelectedMaterialEntity(candidateConditionMaterialSelection.BasicUnitPriceCode, candidateConditionMaterialSelection.BasicUnitPriceDisplayCode, candidateConditionMaterialSelection.BasicUnitPriceDisplaySubCode, candidateConditionMaterialSelection.BasicUnitPriceName, candidateConditionMaterialSelection.BasicUnitPriceStandardName, string.Empty, candidateConditionMaterialSelection.Unit, candidateConditionMaterialSelection.UnitPrice, isEstimated, false);
            }
            return null;
        }

        /// <summary>
        /// Regex matching for yardstick tables. For every Selection candidate, the DB rows with the
        /// same ConditionCode and ConditionItemCode are tried, and the first non-empty pattern that
        /// matches the normalized PDF text adds the candidate once. Each pattern is compiled on the
        /// spot, and Regex throws ArgumentException for an invalid one.
        /// </summary>
        private PriceTableConditionEntity YardstickStackMatching(string currentPDFCondition, IEnumerable<PriceTableConditionEntity> candidateConditions)
        {
            if (!candidateConditions.Any() || YardstickPDFConditionDetails == null)
            {
                return null;
            }

            var matchingTitleCandiChildrenItems = new List<PriceTableConditionEntity>();
            foreach (var candidateCondition in candidateConditions)
            {
                if (YardstickPDFConditionDetails.Any(x => x.ConditionCode == candidateCondition.ConditionCode.Value && x.ConditionItemCode == candidateCondition.ConditionItemCode.Value))
                {
                    //マッチングするなら整形した上で文字列を取得して
                    foreach (var dBEntity in YardstickPDFConditionDetails.Where(x => x.ConditionCode == candidateCondition.ConditionCode.Value && x.ConditionItemCode == candidateCondition.ConditionItemCode.Value))
                    {
                        //記述に誤りがあったのでフォーマットを修正してマッチング
                        if(!string.IsNullOrEmpty(dBEntity.ConditionTitleRegex) &&  new Regex(dBEntity.ConditionTitleRegex).IsMatch(PrivizoFormating.ReplacePrivizoFormatStringEx(currentPDFCondition)))
                        {
                            matchingTitleCandiChildrenItems.Add(candidateCondition);
                            break;
                        }
                    }
                }
            }
            // Exactly one candidate is returned. Example: a text that matches the patterns of two
            // different items adds two entries, so null is returned and nothing is selected.
            if (matchingTitleCandiChildrenItems.Count() == 1)
            {
                return matchingTitleCandiChildrenItems.First();
            }
            return null;
        }

        /// <summary>
        /// Same scheme as YardstickStackMatching, using the machine operation rows. Here the PDF
        /// text is matched as passed, without ReplacePrivizoFormatStringEx.
        /// </summary>
        private PriceTableConditionEntity MachineOperationStackMatching(string currentPDFCondition, IEnumerable<PriceTableConditionEntity> candidateConditions)
        {
            if (!candidateConditions.Any() || MachineOperationPDFConditionDetails == null)
            {
                return null;
            }

            var matchingTitleCandiChildrenItems = new List<PriceTableConditionEntity>();
            foreach (var candidateCondition in candidateConditions)
            {
                if (MachineOperationPDFConditionDetails.Any(x => x.ConditionCode == candidateCondition.ConditionCode.Value && x.ConditionItemCode == candidateCondition.ConditionItemCode.Value))
                {
                    foreach (var dBEntity in MachineOperationPDFConditionDetails.Where(x => x.ConditionCode == candidateCondition.ConditionCode.Value && x.ConditionItemCode == candidateCondition.ConditionItemCode.Value))
                    {
                        if (!string.IsNullOrEmpty(dBEntity.ConditionTitleRegex) && new Regex(dBEntity.ConditionTitleRegex).IsMatch(currentPDFCondition))
                        {
                            matchingTitleCandiChildrenItems.Add(candidateCondition);
                            break;
                        }
                    }
                }
            }
            if (matchingTitleCandiChildrenItems.Count() == 1)
            {
                return matchingTitleCandiChildrenItems.First();
            }
            return null;
        }

        /// <summary>
        /// Same scheme again with the construction package rows, also on the unnormalized text.
        /// </summary>
        private PriceTableConditionEntity ConstructionPackageStackMatching(string currentPDFCondition, IEnumerable<PriceTableConditionEntity> candidateConditions)
        {
            if (!candidateConditions.Any() || ConstructionPackagePDFConditionDetails == null)
            {
                return null;
            }

            var matchingTitleCandiChildrenItems = new List<PriceTableConditionEntity>(); 
            foreach (var candidateCondition in candidateConditions)
            {
                if (ConstructionPackagePDFConditionDetails.Any(x => x.ConditionCode == candidateCondition.ConditionCode.Value && x.ConditionItemCode == candidateCondition.ConditionItemCode.Value))
                {
                    foreach (var dBEntity in ConstructionPackagePDFConditionDetails.Where(x => x.ConditionCode == candidateCondition.ConditionCode.Value && x.ConditionItemCode == candidateCondition.ConditionItemCode.Value))
                    {
                        if (!string.IsNullOrEmpty(dBEntity.ConditionTitleRegex) && new Regex(dBEntity.ConditionTitleRegex).IsMatch(currentPDFCondition))
                        {
                            matchingTitleCandiChildrenItems.Add(candidateCondition);
                            break;
                        }
                    }
                }
            }
            if (matchingTitleCandiChildrenItems.Count() == 1)
            {
                return matchingTitleCandiChildrenItems.First();
            }
            return null;
        }

        //RecursionSelectPDFConditionItemNameMatchingメソッドで使用
        private int CurrentPDFConditionOrder { get; set; }

        /// <summary>
        /// Registers the matched table, then decorates the registered stack. The returned id is
        /// looked up in the floated or the normal node collection, the same one it was registered
        /// into. The stack must be a PriceTableStackEntity or the cast throws. A null id means
        /// nothing was registered, and nothing else happens.
        /// </summary>
        private void RegistToDocument(PriceTableSelectionManager priceTableSelectionManager, bool isFloatStack)
        {
            // 条件マッチングした情報から代価表詳細を再生成してドキュメントに登録する
            var _StackIdEntity = priceTableSelectionManager.RegistPDFToDocument(parentStackId, isFloatStack);
            if(_StackIdEntity == null)
            {
                return;
            }
            var registedStack = (PriceTableStackEntity)(isFloatStack ? stackManager.Construction.PDFFloatedStackNodes : stackManager.Construction.StackNodes).GetStack(_StackIdEntity);

            // The summary comes from the source stack. A non-empty title number code of the PDF
            // table overwrites the memo.
            registedStack.Summary.Value = priceTableStack.Summary.Value;
            if (daikahyouEntity != null && !string.IsNullOrEmpty(daikahyouEntity.PriceTableTitleEntity.TitleNumberCode))
            {
                registedStack.Memo.Value = daikahyouEntity.PriceTableTitleEntity.TitleNumberCode;
            }
            //値引き項目用にorinal化の前に適用する
            registedStack.PDFSource = new PriceTablePDFSourceEntity(gridContentsCoreFromParent, daikahyouEntity);
            // Child stacks get their PDF sources after the root has its own and before
            // GridContentsToStack runs.
            SubRegistToDocument(registedStack, daikahyouEntity);
            //必ず最後に実行してね
            UtilityGridContentsToStackEntityInformation.GridContentsToStack(registedStack, gridContentsCoreFromParent, stackManager, ImportingOption);
        }

        /// <summary>
        /// この項目で上書きしましょう
        /// </summary>
        private void UpdateCondition(IEnumerable<PDFConditionEntity> newConditions)
        {
            // Writes to the same source the Conditions getter reads from, chosen by the same test,
            // so later reads of Conditions return the rewritten list. As in the getter, a parent
            // that is not a concrete GridContentsCoreEntity throws NotSupportedException.
            if (IsUseDaikahyouEntityConditions)
            {
                daikahyouEntity.GridContentsEntity.ConditionEntities = newConditions;
            }
            else
            {
                var GridContentsCoreEntity = gridContentsCoreFromParent as GridContentsCoreEntity;
                if (GridContentsCoreEntity != null)
                {
                    GridContentsCoreEntity.NameSpaceConditions = newConditions;
                }
                else
                {
                    throw new NotSupportedException();
                }
            }
        }

        /// <summary>
        /// 条件変換に数値以外の式が設定されているか
        /// </summary>
        internal static bool HasConditionConvertFormula(string conditionConvertData)
        {
            // A convert value counts as a formula only when it is non-empty and does not parse as
            // a double under the current culture. Example: 5 is a plain number and gives false,
            // while X>=5 gives true, so Matching evaluates it.
            return !string.IsNullOrEmpty(conditionConvertData) && !double.TryParse(conditionConvertData, out double _);
        }

        #region ルート代価表の登録の付随処理
        #region 共通処理

        /// <summary>
        /// Attaches PDF sources to the children of a registered price table and walks down into
        /// child price tables. A null PDF table ends the walk for that branch, so children without
        /// a matching PDF table are left alone.
        /// </summary>
        private void SubRegistToDocument(PriceTableStackEntity rootStackEntity, DaikahyouEntity pdfSource)
        {
            if (pdfSource == null)
            {
                return;
            }

            //外部参照先があれば登録する
            var childStackNodes = stackManager.Construction.StackNodes.Where(x => x.ParentStackId == rootStackEntity.StackId);
            // Children are the nodes whose ParentStackId is the root's id. With none, there is
            // nothing to attach.
            if (!childStackNodes.Any())
            {
                return;
            }

            // Collects the ids of stacks that already received a grid row.
            // GetSubPriceTablesByBasicUnitPriceStackElement consults it before matching a stack.
            var usedList = new List<StackIdElement>();
            foreach (var childStackNode in childStackNodes)
            {

                // memo holds the summary text picked from the grid row's Summaries and is reset
                // for every child.
                var memo = string.Empty;
                switch (childStackNode.Stack.StackType.Value)
                {
                    // Basic unit prices get only a unit-price source; no summary or memo is
                    // copied.
                    case StackType.BasicUnitPrice:
                    case StackType.RegistrationBasicUnitPrice:
                        {
                            var targetBasicUnitPriceStack = (BasicUnitPriceStackEntity)childStackNode.Stack;
                            var gridContentsCoreEntity = GetSubPriceTablesByBasicUnitPriceStackElement(pdfSource, targetBasicUnitPriceStack, usedList);
                            if (gridContentsCoreEntity != null)
                            {
                                targetBasicUnitPriceStack.PDFSource = new UnitPricePDFSourceEntity(gridContentsCoreEntity);
                            }
                        }
                        break;
                    // Price-table children get a source that also carries their own PDF table,
                    // found through the grid row's LinkInformation. Summary becomes the first
                    // non-empty summary that contains the row's NameSpaceCode; for example, K-12
                    // picks K-12 excavation over an empty entry. Memo becomes the linked table's
                    // title number code.
                    case StackType.Yardstick:
                        {
                            var targetYardstickStack = (YardstickStackEntity)childStackNode.Stack;
                            var yardstickGridContentsCoreEntity = GetSubPriceTablesByBasicUnitPriceStackElement(pdfSource, targetYardstickStack, usedList);
                            if (yardstickGridContentsCoreEntity != null)
                            {
                                var subPriceTableDaikahyouEntity = GetDaikahyouEntityByGridContentsCoreEntity(yardstickGridContentsCoreEntity);

                                targetYardstickStack.PDFSource = new PriceTablePDFSourceEntity(yardstickGridContentsCoreEntity, subPriceTableDaikahyouEntity);
                                memo = yardstickGridContentsCoreEntity.Summaries.FirstOrDefault(x => !string.IsNullOrEmpty(x) && x.Contains(yardstickGridContentsCoreEntity.NameSpaceCode));
                                if (memo != null)
                                {
                                    targetYardstickStack.Summary.Value = memo;
                                }
                                if (subPriceTableDaikahyouEntity != null && !string.IsNullOrEmpty(subPriceTableDaikahyouEntity.PriceTableTitleEntity.TitleNumberCode))
                                {
                                    targetYardstickStack.Memo.Value = subPriceTableDaikahyouEntity.PriceTableTitleEntity.TitleNumberCode;
                                }
                            }
                        }
                        break;
                    // Handled exactly like the yardstick case.
                    case StackType.MachineOperation:
                        {
                            var targetMachineOperationStack = (MachineOperationStackEntity)childStackNode.Stack;
                            var machineOperationGridContentsCoreEntity = GetSubPriceTablesByBasicUnitPriceStackElement(pdfSource, targetMachineOperationStack, usedList);
                            if (machineOperationGridContentsCoreEntity != null)
                            {
                                var subPriceTableDaikahyouEntity = GetDaikahyouEntityByGridContentsCoreEntity(machineOperationGridContentsCoreEntity);
                                targetMachineOperationStack.PDFSource = new PriceTablePDFSourceEntity(machineOperationGridContentsCoreEntity, subPriceTableDaikahyouEntity);
                                memo = machineOperationGridContentsCoreEntity.Summaries.FirstOrDefault(x => !string.IsNullOrEmpty(x) && x.Contains(machineOperationGridContentsCoreEntity.NameSpaceCode));
                                if (memo != null)
                                {
                                    targetMachineOperationStack.Summary.Value = memo;
                                }
                                if (subPriceTableDaikahyouEntity != null && !string.IsNullOrEmpty(subPriceTableDaikahyouEntity.PriceTableTitleEntity.TitleNumberCode))
                                {
                                    targetMachineOperationStack.Memo.Value = subPriceTableDaikahyouEntity.PriceTableTitleEntity.TitleNumberCode;
                                }
                            }
                        }
                        break;
                    case StackType.ConstructionPackage:
                        {
                            var targetConstructionPackageStack = (ConstructionPackageStackEntity)childStackNode.Stack;
                            var constructionPackageGridContentsCoreEntity = GetSubPriceTablesByBasicUnitPriceStackElement(pdfSource, targetConstructionPackageStack, usedList);
                            if (constructionPackageGridContentsCoreEntity != null)
                            {
                                var subPriceTableDaikahyouEntity = GetDaikahyouEntityByGridContentsCoreEntity(constructionPackageGridContentsCoreEntity);
                                targetConstructionPackageStack.PDFSource = new PriceTablePDFSourceEntity(constructionPackageGridContentsCoreEntity, subPriceTableDaikahyouEntity);
                                memo = constructionPackageGridContentsCoreEntity.Summaries.FirstOrDefault(x => !string.IsNullOrEmpty(x) && x.Contains(constructionPackageGridContentsCoreEntity.NameSpaceCode));
                                if (memo != null)
                                {
                                    targetConstructionPackageStack.Summary.Value = memo;
                                }
                                if (subPriceTableDaikahyouEntity != null && !string.IsNullOrEmpty(subPriceTableDaikahyouEntity.PriceTableTitleEntity.TitleNumberCode))
                                {
                                    targetConstructionPackageStack.Memo.Value = subPriceTableDaikahyouEntity.PriceTableTitleEntity.TitleNumberCode;
                                }
                            }
                        }
                        break;
                    case StackType.SundryExpense:
                        {
                            var targetSundryExpenseStack = (SundryExpenseStackEntity)childStackNode.Stack;
                            var gridContentsCoreEntity = GetSubPriceTablesByBasicUnitPriceStackElement(pdfSource, targetSundryExpenseStack, usedList);
                            if (gridContentsCoreEntity != null)
                            {
                                targetSundryExpenseStack.PDFSource = new UnitPricePDFSourceEntity(gridContentsCoreEntity);
                            }
                        }
                        break;
                    case StackType.ConstructionPackageDetails:
                        {
                            var targetConstructionPackageDetailStack = (ConstructionPackageDetailStackEntity)childStackNode.Stack;
                            var gridContentsCoreEntity = GetSubPriceTablesByBasicUnitPriceStackElement(pdfSource, targetConstructionPackageDetailStack, usedList);
                            if (gridContentsCoreEntity != null)
                            {
                                targetConstructionPackageDetailStack.PDFSource = new UnitPricePDFSourceEntity(gridContentsCoreEntity);

                                // For construction package details the summary goes to the first
                                // child stack of the detail, not to the detail itself. First()
                                // requires such a child to exist.
                                memo = gridContentsCoreEntity.Summaries.FirstOrDefault(x => !string.IsNullOrEmpty(x) && x.Contains(gridContentsCoreEntity.NameSpaceCode));
                                if (memo != null)
                                {
                                    (stackManager.Construction.StackNodes.GetChildStacks(targetConstructionPackageDetailStack.StackId).First() as StackEntity).Summary.Value = memo;
                                }
                            }
                        }
                        break;
                    case StackType.RateDetail:
                        {
                            var targetRateDetailStack = (RateDetailStackEntity)childStackNode.Stack;
                            var gridContentsCoreEntity = GetSubPriceTablesByBasicUnitPriceStackElement(pdfSource, targetRateDetailStack, usedList);
                            if (gridContentsCoreEntity != null)
                            {
                                targetRateDetailStack.PDFSource = new UnitPricePDFSourceEntity(gridContentsCoreEntity);
                            }
                        }
                        break;
                    // Memo stacks also receive a unit-price source when a grid row matches.
                    case StackType.Memo:
                        {
                            var memoStack = (MemoStackEntity)childStackNode.Stack;
                            var gridContentsCoreEntity = GetSubPriceTablesByBasicUnitPriceStackElement(pdfSource, memoStack, usedList);
                            if (gridContentsCoreEntity != null)
                            {
                                memoStack.PDFSource = new UnitPricePDFSourceEntity(gridContentsCoreEntity);
                            }
                        }
                        break;
                    //not
                    case StackType.None:
                    // These kinds receive no PDF source.
                    case StackType.Root:
                    case StackType.Classification:
                    case StackType.AdjustmentPrice:
                    case StackType.ExpenseItem:
                    case StackType.Unknown:
                    case StackType.SpecialConstructionPackageDetails:
                        break;
                }

                // Every child price table is then walked recursively with the non-special PDF
                // table whose TitleCode equals its DisplayCode. When no such table exists, the
                // recursive call returns at once.
                if (childStackNode.Stack is PriceTableStackEntity priceTableStackEntity)
                {
                    //値引きは考えない
                    var matchSubPriceTable = daikahyouNotTopDatas?
                        .FirstOrDefault(x => x.PriceTableTitleEntity.TitleCode == priceTableStackEntity.DisplayCode.Value && !x.PriceTableTitleEntity.TitleIsSpecial);

                    SubRegistToDocument(priceTableStackEntity, matchSubPriceTable);
                }
            }
        }

        /// <summary>
        /// Finds the PDF table a grid row links to: the first non-special table whose TitleCode or
        /// TitleNumberCode contains the row's LinkInformation. Containment is used, not equality,
        /// so with LinkInformation 3 a TitleCode of 13 also matches. Rows that are not a concrete
        /// GridContentsCoreEntity give null.
        /// </summary>
        private DaikahyouEntity GetDaikahyouEntityByGridContentsCoreEntity(IGridContentsCoreEntity gridContentsCoreEntity)
        {
            if (gridContentsCoreEntity is GridContentsCoreEntity gridContentsCore)
            {
                return daikahyouNotTopDatas?.FirstOrDefault(x => ((!string.IsNullOrEmpty(x.PriceTableTitleEntity.TitleCode) && x.PriceTableTitleEntity.TitleCode.Contains(gridContentsCore.LinkInformation))
                || (!string.IsNullOrEmpty(x.PriceTableTitleEntity.TitleNumberCode) && x.PriceTableTitleEntity.TitleNumberCode.Contains(gridContentsCore.LinkInformation)))
                //値引きは考えない
                && !x.PriceTableTitleEntity.TitleIsSpecial);
            }
            return null;
        }

        /// <summary>
        /// Finds the grid row of the PDF table that belongs to a child stack. A stack matches when
        /// its DisplayCode contains the row's NameSpaceCode; for example, A-001-2 contains A-001.
        /// The first such row wins, and a match adds the stack's id to usedList.
        /// </summary>
        private IGridContentsCoreEntity GetSubPriceTablesByBasicUnitPriceStackElement(DaikahyouEntity daikahyouEntity, IBaseStack baseStack, List<StackIdElement> usedList)
        {
            if (baseStack is IStack stack)
            {
                var gridContentsCoreEntity = daikahyouEntity.GridContentsEntity.GridContentsCoreEntities.FirstOrDefault(x => !string.IsNullOrEmpty(stack.DisplayCode.Value) && !string.IsNullOrEmpty(x.NameSpaceCode) && stack.DisplayCode.Value.Contains(x.NameSpaceCode) && !usedList.Any(y => y.Value.Equals(stack.StackId.Value)));
                if (gridContentsCoreEntity != null)
                {
                    usedList.Add(stack.StackId);
                }
                return gridContentsCoreEntity;
            }
            else if (baseStack is ConstructionPackageDetailEstimateAreaUnitPriceStackEntity constructionPackageDetailStack)
            {
                // This branch is reached only for stacks that are not IStack, and such a detail is
                // judged by its first child stack. A row matches by code containment or, failing
                // that, by equal name and standard. First() throws if the detail has no child.
                var targetStack = stackManager.Construction.StackNodes.GetChildStacks(baseStack.StackId).First() as StackEntity;
                var gridContentsCoreEntity = daikahyouEntity.GridContentsEntity.GridContentsCoreEntities.FirstOrDefault(x =>
                !string.IsNullOrEmpty(targetStack.DisplayCode.Value) && !string.IsNullOrEmpty(x.NameSpaceCode) && targetStack.DisplayCode.Value.Contains(x.NameSpaceCode) && !usedList.Any(y => y.Value.Equals(constructionPackageDetailStack.StackId.Value)) ? true :
                (targetStack.Name.Value == x.Name && targetStack.StandardName.Value == x.Standard));
                if (gridContentsCoreEntity != null)
                {
                    usedList.Add(constructionPackageDetailStack.StackId);
                }
                return gridContentsCoreEntity;
            }
            return null;
        }

        #endregion
        #endregion
    }
}
