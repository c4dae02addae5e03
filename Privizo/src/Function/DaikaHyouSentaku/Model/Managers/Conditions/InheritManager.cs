/*
 * Copies the selected conditions of a parent price table onto the matching level-0 conditions of a
 * child table. InheritConditions finds the parent through the child's selection manager and pairs
 * its selected, visible rows with inheritance definitions into PriceTableConditionSource objects.
 * For each matching child condition it clears the selection and, if needed, copies the custom
 * material into the child table's code. It then hands the pairs to the recursive selector along
 * with GetNext and GetMaterialForInheritation. GetNext either pairs rows directly by item code, or
 * turns values into the child's input kind by running the child's convert formulas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.Common.Calculator.Entities;
using Privizo.Entities;
using Privizo.Function.DaikaHyouSentaku.Model.Calculator.CalculationResults;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.Conditions;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.Inheritences;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.MaterialSelections;
using Privizo.Function.DaikaHyouSentaku.Model.Types;
using Privizo.Model.OriginalMaterial;
using Privizo.SQLite.DBEntities;
using Privizo.Types;
using static Privizo.Function.DaikaHyouSentaku.Model.Conditions.ConditionUtility;

namespace Privizo.Function.DaikaHyouSentaku.Model.Managers.Conditions
{
    /// <summary>
    /// Holds the parent (source) and child (target) condition managers for one inheritance pass;
    /// the source is only known after InheritConditions runs.
    /// </summary>
    public class InheritManager : IDisposable
    {
        public ConditionManager TargetConditionManager { get; }

        /// <summary>
        /// Assigned on each InheritConditions call, possibly to null, and cleared again by Dispose.
        /// </summary>
        public ConditionManager SourceConditionManager { get; private set; }


        public InheritManager(ConditionManager targetConditionManager)
        {
            // A child manager is required; every later step reads its price table and conditions.
            TargetConditionManager = targetConditionManager ?? throw new ArgumentNullException();
        }

        /// <summary>
        /// 条件継承管理を介して条件継承を行う。
        /// </summary>
        public void InheritConditions()
        {
            // A child with no conditions has nothing to receive, so the parent is not even looked
            // up.
            if (!TargetConditionManager.HasAnyConditions)
            {
                return;
            }

            // The parent is found through the child's stack id; when there is no parent header,
            // the null-conditional leaves the source null and the next check ends the pass.
            SourceConditionManager = TargetConditionManager.PriceTable.PriceTableSelectionManager.GetParentPriceTableAsHeader(TargetConditionManager.PriceTable.StackId)?.ConditionManager;

            if (SourceConditionManager == null || !SourceConditionManager.HasAnyConditions)
            {
                return;
            }

            // The parent's table code is taken from its first condition; it is used later to read
            // custom materials stored under the parent.
            var inheritancePriceTableCode = SourceConditionManager.Conditions.First().PriceTableCode.Value;

            // Keeps only the parent's inheritance definitions aimed at this child: the same child
            // table code and a matching stack type.
            var inheritConditions = SourceConditionManager.InheritedConditions
                .Where(x => x.InheritedPriceTableCode == TargetConditionManager.PriceTableCode.Value &&
                                    x.InheritedPriceTableType.IsEqualType(TargetConditionManager.PriceTable.StackType.Value)).ToArray();

            // First match, at item level: selected, visible parent rows are joined on (condition
            // code, item code). Other rows get the key (null, null), which a struct tuple does not
            // let Join skip.
            var priceTableConditionSources = SourceConditionManager.Conditions
                .Join(inheritConditions,
                    c => c.IsSelected.Value && c.IsVisible.Value ? (c.ConditionCode.Value, c.ConditionItemCode.Value) : (null, null),
                    i => (i.ConditionCode, i.ConditionItemCode),
                    (c, i) => new PriceTableConditionSource(c, i))
                .ToList();

            // Second match, at condition level: definitions with no item code are joined on the
            // condition code alone, so every selected, visible row of that code matches. Join
            // ignores null string keys, so rows that are not selected and definitions that have an
            // item code never pair here.
            priceTableConditionSources.AddRange(SourceConditionManager.Conditions
                .Join(inheritConditions,
                    c => c.IsSelected.Value && c.IsVisible.Value ? c.ConditionCode.Value : null,
                    i => string.IsNullOrEmpty(i.ConditionItemCode) ? i.ConditionCode : null,
                    (c, i) => new PriceTableConditionSource(c, i))
                .ToList());

            if (!priceTableConditionSources.Any())
            {
                return;
            }

            // Only level-0 child conditions are visited; deeper levels are reached by the
            // recursive selector.
            foreach (var targetLevel0Item in TargetConditionManager.GetLevel0Conditions())
            {
                var matchSources = priceTableConditionSources.Where(x => x.ConditionCode == targetLevel0Item.ConditionCode.Value).ToArray();

                if (!matchSources.Any())
                {
                    continue;
                }

                // The child's current choice is cleared before the inherited choice is applied, so
                // the earlier selection does not survive next to it.
                TargetConditionManager.DeselectCondition(targetLevel0Item);

                // SingleOrDefault throws if more than one matched source for this condition
                // carries a custom material.
                var priceTableConditionSource = matchSources.SingleOrDefault(x => x.IsOriginalMaterial);

                if (priceTableConditionSource != null)
                {
                    // The child checks for the material under its own codes. If it is missing, the
                    // parent's copy is read under the origin condition and item codes; First
                    // throws when the parent has none.
                    if (!OriginalMaterialDBManager.Select(targetLevel0Item.PriceTableCode.Value, priceTableConditionSource.ConditionCode, priceTableConditionSource.ConditionItemCode, priceTableConditionSource.MaterialCode).Any())
                    {
                        var originalMaterialDBEntity = OriginalMaterialDBManager.Select(inheritancePriceTableCode, priceTableConditionSource.InheritanceOriginConditionCode, priceTableConditionSource.InheritanceOriginConditionItemCode, priceTableConditionSource.MaterialCode).First();

                        var newOriginalMaterialDBEntity = new OriginalMaterialDBEntity();

                        // The copy keeps all of the parent's material data but is stored under the
                        // child's table, condition and item codes, with a fresh display order.
                        newOriginalMaterialDBEntity.SetOriginalMaterialDBEntityProperties(targetLevel0Item.PriceTableCode.Value, priceTableConditionSource.ConditionCode, priceTableConditionSource.ConditionItemCode, originalMaterialDBEntity.BasicUnitPriceCode, originalMaterialDBEntity.BasicUnitPriceDisplayCode, originalMaterialDBEntity.BasicUnitPriceDisplaySubCode, originalMaterialDBEntity.BasicUnitPriceName, originalMaterialDBEntity.BasicUnitPriceStandardName, originalMaterialDBEntity.Unit, originalMaterialDBEntity.UnitPrice, originalMaterialDBEntity.BasicUnitPriceAggregateCategoryCode, originalMaterialDBEntity.BasicUnitPriceType, originalMaterialDBEntity.UpdateDate, originalMaterialDBEntity.Remarks, OriginalMaterialDBManager.GetNewDisplayOrder());

                        OriginalMaterialDBManager.Regist(new List<OriginalMaterialDBEntity> { newOriginalMaterialDBEntity });
                    }
                }

                // GetNext chooses the source/target pair at each level, and
                // GetMaterialForInheritation resolves the material for a chosen pair.
                RecursiveSelectConditionsForInheritManager(matchSources, targetLevel0Item, SourceConditionManager, TargetConditionManager, GetNext, GetMaterialForInheritation);
            }

        }

        /// <summary>
        /// 継承元、継承先の情報からそれぞれの選択肢をセレクト対象とした
        /// </summary>
        /// <param name="sources"></param>
        /// <param name="targets"></param>
        /// <param name="sourceConditionManager"></param>
        /// <param name="targetConditionManager"></param>
        private static (PriceTableConditionSource next, PriceTableConditionEntity conditionEntity) GetNext(IEnumerable<PriceTableConditionSource> sources, IEnumerable<PriceTableConditionEntity> targets, ConditionManager sourceConditionManager, ConditionManager targetConditionManager)
        {
            // When any source came from an item-level definition, the pairing is done directly by
            // item code and no conversion is attempted.
            var isExistInheritanceConditionItemCode = sources.Any(s => !string.IsNullOrEmpty(s.InheritanceOriginConditionItemCode));
            var isSameInputType = false;

            if (isExistInheritanceConditionItemCode)
            {
                return InheritSelectAndTextInput(sources, targets, sourceConditionManager);
            }

            // First throws on empty sequences, so callers must pass at least one source and one
            // target.
            var sourcesFirstInputType= sources.First().InputType;
            var targetsFirstInputType = targets.First().InputType;

            // Counts as the same kind only when both first rows agree and every source and every
            // target shares that kind.
            isSameInputType = sourcesFirstInputType == targetsFirstInputType &&
                  sources.All(s => s.InputType == sourcesFirstInputType) &&
                  targets.All(s => s.InputType == targetsFirstInputType);

            if (isSameInputType)
            {
                // Two rows of kind None have no value to carry over, so no pair is returned.
                if (sourcesFirstInputType == ConditionInputType.None &&
                    targetsFirstInputType == ConditionInputType.None)
                {
                    return (null, null);
                }
            }

            if (isSameInputType)
            {
                return InheritSelectAndTextInput(sources, targets, sourceConditionManager);
            }

            // 継承先Tableの条件コンバート情報のリストを取得する。
            new DisableManager(targetConditionManager);
            // Condition changes are resolved before the disable results are read, so the formulas
            // below see current disable state.
            targetConditionManager?.ForceResolveConditionChange();
            var targetDisableCaluculationResults = targetConditionManager?.GetDisableConditionCalculationResults();
            var grossFormulas = new List<FormulaEntity>();

            // Builds the child's convert formulas; a disabled child condition stops the
            // conversion.
            InheritConditionFormulas(targets, grossFormulas, targetDisableCaluculationResults, out bool isDisableConditions);

            if (isDisableConditions)
            {
                return (null, null);
            }

            // 引き継ぎ元条件のVariableEntityリストを取得する
            var conditionVariables = sourceConditionManager?.GetConditionVariables();
            // Builds the formula inputs. A None source adds its numeric convert data under
            // [conditionCode]; an Input source adds its entered value as [X].
            var convertVariables = sources.SelectMany(source => {
                var matchVariable = string.Empty;

                switch (source.InputType)
                {
                    case ConditionInputType.None:
                        // A convert value that is empty or not a number gives an empty string
                        // here, so that source adds no variable.
                        if (string.IsNullOrEmpty(conditionConvertDataToDouble(source.ConditionConvertData)))
                        {
                            return new List<VariableEntity>();
                        }
                        return new List<VariableEntity>()
                    {
                        new VariableEntity($"[{source.ConditionCode}]", conditionConvertDataToDouble(source.ConditionConvertData))
                    };

                    case ConditionInputType.Input:
                        // Names the parent's entered-value variable; origin "A01" and item "3"
                        // give "[J.A01.3.2]".
                        matchVariable = string.Join(".", "[J", source.InheritanceOriginConditionCode, source.ConditionItemCode, "2]");
                        return new List<VariableEntity>()
                    {
                        new VariableEntity("[X]",conditionVariables.Where(v=> v.Variable.Value == matchVariable).First().VariableValue.Value)
                    };

                    default:
                        return new List<VariableEntity>();
                }
            });

            // With no formulas, results stay null; otherwise they are computed against the
            // parent's table, using the parent's variables plus the converted ones.
            var results = grossFormulas.Count <= 0 ?
                null :
                sourceConditionManager?.PriceTable?.PriceTableSelectionManager?.CalculationManager.CalculateComposite(grossFormulas, sourceConditionManager.PriceTable, conditionVariables.Concat(convertVariables), false);

            switch (targets.First().InputType)
            {
                case ConditionInputType.None:
                    return (null, null);

                case ConditionInputType.Input:

                    // An Input child accepts no result or exactly one; several results give no
                    // pair.
                    if (results != null && results.Count() != 1)
                    {
                        return (null, null);
                    }

                    return InheritSelectAndTextInput(sources, targets.Where(t => t.IsVisible.Value), sourceConditionManager);

                case ConditionInputType.Selection:
                    // Each formula's id is its child item code, so the first formula evaluating to
                    // "1" names the row to select; formula id 2 giving "1" selects child item "2".
                    var result = results?.FirstOrDefault(r => r.CalculationResult.Value == "1");

                    if (result == null)
                    {
                        return (null, null);
                    }

                    // targetの中でconditionConvertと等しい場合はその値がベース
                    return InheritSelectAndTextInput(sources, targets.Where(t => t.ConditionItemCode.Value == result.RowNumber.Value.ToString()), sourceConditionManager);

                case ConditionInputType.Reference:
                    return (null, null);

                default:
                    return (null, null);
            }

            (PriceTableConditionSource next, PriceTableConditionEntity conditionEntity) InheritSelectAndTextInput(IEnumerable<PriceTableConditionSource> selectSources, IEnumerable<PriceTableConditionEntity> selectTargets, ConditionManager conditionManager)
            {
                IEnumerable<(PriceTableConditionSource source, PriceTableConditionEntity target)> pairs;

                // Same kind or item-level definitions: pairs rows by equal item code.
                if (isExistInheritanceConditionItemCode | isSameInputType)
                {
                    pairs = selectSources.Join(selectTargets, s => s.ConditionItemCode, t => t.ConditionItemCode.Value, (s, t) => (source: s, target: t)).ToArray();
                }
                else if (selectSources.Any(s => s.InputType == ConditionInputType.Input))
                {
                    // Mixed kinds with an Input source: the first Input source is paired with the
                    // first remaining target.
                    pairs = new[] { (source: selectSources.Where(s => s.InputType == ConditionInputType.Input).First(), target: selectTargets.First()) };
                }
                else
                {
                    if (conditionManager == null)
                    {
                        return (null, null);
                    }

                    // Otherwise only sources whose origin condition is selected in the parent are
                    // kept; First below throws if none are.
                    var selectedSources = selectSources.Where(s => conditionManager.Conditions.Any(c => c.ConditionCode.Value == s.InheritanceOriginConditionCode && c.IsSelected.Value));

                    pairs = new[] { (source: selectedSources.First(), target: selectTargets.First()) };
                }

                // More than one pair under the same parent node cannot be resolved, so the message
                // lists every pair with its child parent node.
                if (pairs.Count() > 1)
                {
                    var header = "同一ParentNode配下に条件継承先が複数存在しています。" + Environment.NewLine;
                    var targetPriceTableCode = "継承先代価表コード " + pairs.First().target.PriceTableCode.Value + Environment.NewLine;
                    var details = pairs.Select(x => string.Format("継承元[{0}.{1}] 継承先[{2}.{3}] 継承先ParentNode{4}", x.source.ConditionCode, x.source.ConditionItemCode, x.target.ConditionCode.Value, x.target.ConditionItemCode.Value, x.target.ParentNode.Value)).ToArray();

                    throw new InvalidOperationException(header + targetPriceTableCode + string.Join(Environment.NewLine, details));
                }

                if (pairs.Count() == 1)
                {
                    var nextSource = pairs.Single().source;
                    var nextTarget = pairs.Single().target;

                    // A None source going into an Input child is first given a text input value.
                    if (nextSource.InputType == ConditionInputType.None && nextTarget.InputType == ConditionInputType.Input)
                    {
                        nextSource.SetTextInputValue();
                    }

                    return (nextSource, nextTarget);
                }

                return (null, null);
            }
        }

        /// <summary>
        /// Adds a formula for each child row whose convert data is non-numeric text, using the item
        /// code as its id and turning every X into [X]. If the child condition appears in the
        /// disable results, only None-type entries count and none sets the disabled flag. One entry
        /// with no item code matches every row of the condition; otherwise rows match by item code.
        /// </summary>
        private static void InheritConditionFormulas(IEnumerable<PriceTableConditionEntity> targets, List<FormulaEntity> grossFormulas, IEnumerable<DisableConditionCalculationResultEntity> targetDisableCaluculationResults, out bool isDisableConditions)
        {
            isDisableConditions = false;

            if (targetDisableCaluculationResults != null)
            {
                if (targetDisableCaluculationResults.Select(t => t.DisableConditionCode).Contains(targets.First().ConditionCode.Value))
                {
                    var disableResults = targetDisableCaluculationResults.Where(dr => dr.DisableConditionCode == targets.First().ConditionCode.Value && dr.DisableCondtionType == DisableConditionType.Types.None);
                    if (!disableResults.Any())
                    {
                        isDisableConditions = true;

                        return;
                    }

                    var isConditionCodeArea = disableResults.Count() == 1 && string.IsNullOrEmpty(disableResults.First().DisableConditionItemCode);

                    grossFormulas.AddRange(targets.Join(disableResults, t => isConditionCodeArea ? t.ConditionCode.Value : t.ConditionItemCode.Value, r => isConditionCodeArea ? r.DisableConditionCode : r.DisableConditionItemCode, (t, r) => new { t, r }).Where(te => isConditionConvertDataToDouble(te.t.ConditionConvertData)).Select(te => new FormulaEntity(int.Parse(te.t.ConditionItemCode.Value), te.t.ConditionConvertData.Replace("X", "[X]"), "{0}")));

                    return;
                }
            }

            grossFormulas.AddRange(targets.Where(x => isConditionConvertDataToDouble(x.ConditionConvertData)).Select(x => new FormulaEntity(int.Parse(x.ConditionItemCode.Value), x.ConditionConvertData.Replace("X", "[X]"), "{0}")));
        }

        /// <summary>
        /// 継承代価情報引継の引継
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        /// <param name="conditionManager"></param>
        private static SelectedMaterialEntity GetMaterialForInheritation(PriceTableConditionSource source, PriceTableConditionEntity target, ConditionManager conditionManager)
        {
            // A material code is required to look up the child's selections; its absence raises a
            // bare exception.
            if (string.IsNullOrEmpty(source.MaterialCode))
            {
                throw new Exception();
            }

            var targetMaterialSelections = new List<PriceTableConditionMaterialSelectionExtensionEntity>();

            // Standard and custom material selections are searched together, so either kind can
            // match.
            targetMaterialSelections.AddRange(conditionManager.GetConditionMaterialSelections(target));
            targetMaterialSelections.AddRange(conditionManager.GetConditionOriginalMaterialSelections(target));

            var targetMaterials = targetMaterialSelections.Where(x => x.BasicUnitPriceCode == source.MaterialCode);

            // Exactly one match builds the entity from the source's values, taking the
            // estimated-price and custom-material flags from the child's row. No match or several
            // matches give null.
            if (targetMaterials.Count() == 1)
            {
                var targetMaterial = targetMaterials.First();

                return new SelectedMaterialEntity(source.MaterialCode, source.MaterialDisplayCode, string.Empty, source.MaterialName, source.MaterialStandardName, source.MaterialQuantity, source.MaterialUnit, source.MaterialUnitPrice, targetMaterial.UnitPriceType == Privizo.Types.UnitPriceType.EstimatedUnitPrice, targetMaterial.IsOriginalMaterial);
            }

            return null;
        }

        /// <summary>
        /// Only drops the reference to the parent manager; nothing else is released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                SourceConditionManager = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Normalizes numeric text: an integer like "3" stays "3", otherwise it is read as a double
        /// ("2.50" gives "2.5" when the culture's decimal separator is "."), and non-numbers give
        /// an empty string.
        /// </summary>
        internal static string conditionConvertDataToDouble(string conditionConvertData)
        {
            if (int.TryParse(conditionConvertData, out int result))
            {
                return result.ToString();
            }
            else if (double.TryParse(conditionConvertData, out double doubleResult))
            {
                return doubleResult.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// True for non-empty text that does not read as a number, which is how formulas like "X*2"
        /// are told apart from constants like "5".
        /// </summary>
        internal static bool isConditionConvertDataToDouble(string conditionConvertData)
        {
            return !string.IsNullOrEmpty(conditionConvertData) && !double.TryParse(conditionConvertData, out double doubleResult);
        }
    }
}
