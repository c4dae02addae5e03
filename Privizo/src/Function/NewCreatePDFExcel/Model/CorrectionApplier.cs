/*
 * Turns confirmed adjustment information into extraction records and pushes them into a stack and
 * every stack below it. GetCorrectionExtractions matches each imported information string against
 * the master adjustment list by name substring or regex. It keeps only origin adjustments and
 * builds one extraction per code, carrying that code's master default value. ApplyStacks then
 * walks the tree depth-first, applying matching extractions to each stack's own adjustments. When
 * a decimal coefficient was imported, it also tries to make the single selected selection-type
 * adjustment reproduce that coefficient. If no choice fits, the old rule swaps the selected
 * adjustments for a unique alternative adjustment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Correction;
using Privizo.Core.Entities.Master.Corrections;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.Managers;
using Privizo.Core.Inheritences;
using Privizo.Types;
using XMLParserLibrary.Entities;

namespace Privizo.Function.NewCreatePDFExcel.Model
{
    /// <summary>
    /// Holds no state of its own; every call reads master data and the stack tree through the
    /// StackManager passed in.
    /// </summary>
    public static class CorrectionApplier
    {
        /// <summary>
        /// 補正の反映
        /// </summary>
        public static void Apply(IStack stack, AttachConfirmHoseiInformation attachConfirmHoseiInformation, StackManager stackManager)
        {
            // A null stack or manager throws, while a null attachConfirmHoseiInformation is
            // allowed and simply yields no extractions.
            if (stack == null) throw new ArgumentNullException();
            if (stackManager == null) throw new ArgumentNullException();

            // The extractions are built once, and the same objects are handed to every stack
            // visited in the tree.
            var correctionExtractions = GetCorrectionExtractions(attachConfirmHoseiInformation, stackManager).ToArray();

            // Returning here also skips the coefficient step in ApplyStacks, so an imported
            // coefficient is only used when at least one adjustment name matched.
            if (!correctionExtractions.Any()) return;

            // The root is passed with isFixedByParent false; every descendant reached by the
            // recursion gets true.
            ApplyStacks(correctionExtractions, stack, false, attachConfirmHoseiInformation, stackManager);
        }

        /// <summary>
        /// 自動補正抽出情報を取得
        /// </summary>
        private static IEnumerable<CorrectionExtraction> GetCorrectionExtractions(AttachConfirmHoseiInformation attachConfirmHoseiInformation, StackManager stackManager)
        {
            //確認補正情報が無い場合は処理を抜ける
            //存在していない場合、エラーは出さずに処理を抜ける
            if (attachConfirmHoseiInformation == null || attachConfirmHoseiInformation == null || !attachConfirmHoseiInformation.IsExist) return Enumerable.Empty<CorrectionExtraction>();

            // Pairs of code and invalid flag collected over all information entries; the same code
            // can appear here several times.
            var correctionCodes = new List<(string CorrectionCode, bool IsInvalidCorrection)>();

            // A missing master list is a hard failure, unlike missing confirmation information,
            // which just returns an empty result.
            var corrections = stackManager.Construction.DynamicMasterData.CorrectionMasterData.Corrections
                              ?? throw new Exception("補正マスタデータが存在しない");

            foreach (var info in attachConfirmHoseiInformation.HoseiInformations)
            {
                //補正一覧の補正名の一部が条件にヒットしたものやパターンにヒットしたものを収集
                var correctionCodeList =
                    corrections.Where(x => x.CorrectionName.Value.Contains(info.Information)).Select(x => x.CorrectionCode.Value).ToList();
                // Empty regexes are skipped because an empty pattern would match every string. A
                // code whose name contains the text and whose regex also matches is added twice,
                // and the Distinct below removes that duplicate.
                correctionCodeList.AddRange(corrections.Where(x => !string.IsNullOrEmpty(x.CorrectionNameRegex.Value) && Regex.IsMatch(info.Information, x.CorrectionNameRegex.Value)).Select(x => x.CorrectionCode.Value));

                // Every code found for an entry inherits that entry's invalid flag.
                foreach (var correctionCode in correctionCodeList)
                    correctionCodes.Add((correctionCode, info.IsInvalidCorrection));
            }

            var correctionExtractions = new List<CorrectionExtraction>();

            //重複は取り除いておく
            foreach (var sourceCorrectionCode in correctionCodes.Distinct().ToArray())
            {
                // Distinct compares whole tuples, so a code found with both flag values yields two
                // extractions, applied in list order. First cannot miss, because every code was
                // taken from this same master list.
                var sourceCorrection =
                    corrections.First(x => x.CorrectionCode.Value == sourceCorrectionCode.CorrectionCode);

                // Correlated adjustments (any origin other than Origin) never become extractions.
                if (sourceCorrection.CorrectionOrigin.Value != CorrectionOriginType.Normal) continue;

                // Each type takes its default from its own master table. A null table throws the
                // message exception, while a code with no row makes First throw instead.
                switch (sourceCorrection.CorrectionType.Value)
                {
                    case CorrectionType.Constant:
                        {
                            var value = stackManager.Construction.DynamicMasterData.CorrectionMasterData.CorrectionConstantValues?
                                            .First(x => x.CorrectionCode.Value == sourceCorrectionCode.CorrectionCode)
                                        ?? throw new Exception("補正定数値マスタが存在しない");
                            // The second argument is the negation of the invalid flag, which is
                            // also passed separately as isInvalid.
                            correctionExtractions.Add(new CorrectionExtraction(sourceCorrectionCode.CorrectionCode, !sourceCorrectionCode.IsInvalidCorrection, correctionValue: value.ConstantValue.Value, isInvalid: sourceCorrectionCode.IsInvalidCorrection));
                            break;
                        }
                    case CorrectionType.Input:
                        {
                            var value = stackManager.Construction.DynamicMasterData.CorrectionMasterData.CorrectionInputValues?
                                            .First(x => x.CorrectionCode.Value == sourceCorrectionCode.CorrectionCode)
                                        ?? throw new Exception("補正入力値マスタが存在しない");
                            correctionExtractions.Add(new CorrectionExtraction(sourceCorrectionCode.CorrectionCode, !sourceCorrectionCode.IsInvalidCorrection, correctionValue: value.DefaultInputValue.Value, isInvalid: sourceCorrectionCode.IsInvalidCorrection));
                            break;
                        }
                    // Select and InputSelect both default to the choice with sequence 1, and that
                    // sequence is stored with the value.
                    case CorrectionType.Select:
                    case CorrectionType.InputSelect:
                        {
                            var value = stackManager.Construction.DynamicMasterData.CorrectionMasterData.CorrectionSelectionValues?
                                            .First(x => x.CorrectionCode.Value == sourceCorrectionCode.CorrectionCode && x.SelectionSequence.Value == 1)
                                        ?? throw new Exception("補正選択値マスタが存在しない");
                            correctionExtractions.Add(new CorrectionExtraction(sourceCorrectionCode.CorrectionCode, !sourceCorrectionCode.IsInvalidCorrection, correctionValue: value.SelectionValue.Value, selectionSequence: value.SelectionSequence.Value, isInvalid: sourceCorrectionCode.IsInvalidCorrection));
                            break;
                        }
                    case CorrectionType.TableSelect:
                        {
                            // Only rows of cell type Cell count, and the first one supplies both
                            // the value and the cell position.
                            var value = stackManager.Construction.DynamicMasterData.CorrectionMasterData.CorrectionTableSelectionValues?
                                .First(x => x.CorrectionCode.Value == sourceCorrectionCode.CorrectionCode && x.CellType.Value == CellType.EnumCellType.Cell)
                                        ?? throw new Exception("補正表選択値マスタが存在しない");
                            correctionExtractions.Add(new CorrectionExtraction(sourceCorrectionCode.CorrectionCode, !sourceCorrectionCode.IsInvalidCorrection, correctionValue: value.CellValue.Value, cell: value.Cell.Value, isInvalid: sourceCorrectionCode.IsInvalidCorrection));
                            break;
                        }
                    // Any other adjustment type aborts the whole import.
                    default: throw new NotSupportedException();
                }
            }

            return correctionExtractions.ToArray();
        }

        /// <summary>
        /// スタック一覧に対して補正を反映させる
        /// </summary>
        private static void ApplyStacks(IEnumerable<CorrectionExtraction> correctionExtractions, IBaseStack baseStack, bool isFixedByParent, AttachConfirmHoseiInformation attachConfirmHoseiInformation, StackManager stackManager)
        {
            //補正設定
            if (baseStack is IStack stack && stack.Corrections != null)
            {
                //ここで親子間の補正コード比較逐次反映
                foreach (var correctionExtraction in correctionExtractions)
                {
                    // Only adjustments the stack already owns are updated; extractions for codes
                    // it lacks are ignored here but are still passed down to the children.
                    if (stack.Corrections.FirstOrDefault(x => x.CorrectionCode.Value == correctionExtraction.CorrectionCode) is { } correction)
                    {
                        //補正を反映させる
                        correctionExtraction.AffectToCorrection(correction, isFixedByParent, false);
                    }
                }

                //仕様の取込
                if (!string.IsNullOrEmpty(attachConfirmHoseiInformation?.ConfirmHoseiInformationCoefficient)
                    && decimal.TryParse(attachConfirmHoseiInformation.ConfirmHoseiInformationCoefficient, out decimal decimalConfirmHoseiInformationCoefficient))
                {
                    //選択補正が存在する場合のみ反映する
                    if (stack.Corrections.Any(x => x.CorrectionType.Value == CorrectionType.Select || x.CorrectionType.Value == CorrectionType.TableSelect))
                    {
                        // Runs after the extractions above were applied, so the comparison sees
                        // the updated values. An empty or non-numeric coefficient skips this step
                        // for every stack.
                        ApplyCorrectionFromSelection(stack, decimalConfirmHoseiInformationCoefficient, stackManager);
                    }
                }
            }

            // Children are visited for every node, including nodes that are not IStack or that
            // have no adjustments, so the whole subtree is always reached.
            foreach (var childStack in stackManager.Construction.StackNodes.GetChildStacks(baseStack.StackId))
            {
                ApplyStacks(correctionExtractions, childStack, true, attachConfirmHoseiInformation, stackManager);
            }
        }

        /// <summary>
        /// 自動取込による選択補正の反映
        /// </summary>
        private static void ApplyCorrectionFromSelection(IStack targetStack, decimal decimalConfirmHoseiInformationCoefficient, StackManager stackManager)
        {
            //補正値の合計が取込値と異なる場合のみ反映する
            if (targetStack.GetCorrectionsTotalCorrectionValue() != decimalConfirmHoseiInformationCoefficient)
            {
                // Nothing changes when GetCorrectionsTotalCorrectionValue already equals the
                // coefficient, so running the same import again on an unchanged stack has no
                // effect.
                var masterCorrections = stackManager.Construction.DynamicMasterData.CorrectionMasterData.Corrections
                                        ?? throw new Exception("補正マスタデータが存在しない");

                // The query stays lazy, so each Count() and First() below re-runs the filter. The
                // later writes touch only value, sequence and cell, so First() keeps returning the
                // same adjustment.
                var corrections = targetStack.Corrections.Where(
                        x =>
                            (x.CorrectionType.Value == CorrectionType.Select || x.CorrectionType.Value == CorrectionType.TableSelect) &&
                            //相関する補正は除く
                            x.CorrectionOrigin.Value == CorrectionOriginType.Normal &&
                            //選択されていないものは除く
                            x.IsSelected.Value &&
                            //無効なものは除く
                            !x.IsInvalid.Value
                    );

                //対象の選択補正が２つ以上ある場合はどれが適正か分からないので古いルールに従う
                if (corrections.Count() != 1)
                {
                    // With several candidates there is no way to tell which one should absorb the
                    // coefficient, and with none there is nothing to select, so the old rule
                    // decides instead.
                    ApplyCorrectionFromOldRule(targetStack, decimalConfirmHoseiInformationCoefficient, stackManager);
                }
                //対象の選択補正が１つの場合
                else
                {
                    //選択補正以外の選択中の補正値を掛け合わせて倍率を取得
                    decimal multi = 1;
                    // Product of the other selected origin adjustments: values 1.1 and 0.9 give a
                    // multiplier of 0.99, and with none the multiplier stays 1.
                    var correctionsInformationList = targetStack.Corrections.Where(
                        x =>
                            //相関する補正は除く
                            x.CorrectionOrigin.Value == CorrectionOriginType.Normal &&
                            //選択されている補正を対象にする
                            x.IsSelected.Value &&
                            //無効なものは除く
                            !x.IsInvalid.Value &&
                            //選択補正は除く
                            x.CorrectionType.Value != CorrectionType.Select &&
                            x.CorrectionType.Value != CorrectionType.TableSelect
                    ).Select(x => x.CorrectionValue.Value);

                    // The count checks keep Aggregate off an empty sequence, where it would throw.
                    if (correctionsInformationList.Count() > 1)
                    {
                        multi = correctionsInformationList.Aggregate((now, next) => now * next);
                    }
                    else if (correctionsInformationList.Count() == 1)
                    {
                        multi = correctionsInformationList.First();
                    }

                    // This branch works on the single remaining candidate, and its master entry
                    // decides whether the choices come from selection values or table-selection
                    // values.
                    var targetSelectionCorrectionCode = corrections.First().CorrectionCode.Value;

                    var correction = masterCorrections
                        .First(x => x.CorrectionCode.Value == targetSelectionCorrectionCode);

                    //選択肢の候補一覧
                    var correctionExtractions = new List<CorrectionExtraction>();

                    switch (correction.CorrectionType.Value)
                    {
                        case CorrectionType.Select:

                            // Every choice for this code becomes a candidate, in master order.
                            var correctionSelectionValues = stackManager.Construction.DynamicMasterData
                                                                .CorrectionMasterData.CorrectionSelectionValues
                                                            ?? throw new Exception("補正選択値マスタが存在しない");

                            //すべての選択肢値を探索
                            foreach (var correctionSelectionValue in correctionSelectionValues.Where(x =>
                                         x.CorrectionCode.Value == targetSelectionCorrectionCode))
                            {
                                correctionExtractions.Add(new CorrectionExtraction(
                                    targetSelectionCorrectionCode
                                    , true
                                    , correctionValue: correctionSelectionValue.SelectionValue.Value
                                    , selectionSequence: correctionSelectionValue.SelectionSequence.Value));
                            }

                            break;
                        case CorrectionType.TableSelect:

                            // As with the default extraction, only Cell-type rows are choices
                            // here.
                            var correctionTableSelectionValues = stackManager.Construction.DynamicMasterData
                                                                     .CorrectionMasterData.CorrectionTableSelectionValues
                                                                 ?? throw new Exception("補正表選択値マスタが存在しない");

                            //すべての選択肢値を探索
                            foreach (var correctionTableSelectionValue in correctionTableSelectionValues.Where(
                                         x => x.CorrectionCode.Value == targetSelectionCorrectionCode &&
                                              x.CellType.Value == CellType.EnumCellType.Cell))
                            {
                                correctionExtractions.Add(new CorrectionExtraction(
                                    targetSelectionCorrectionCode
                                    , true
                                    , correctionValue: correctionTableSelectionValue.CellValue.Value
                                    , cell: correctionTableSelectionValue.Cell.Value));
                            }

                            break;
                        default: throw new NotSupportedException();
                    }


                    var collision = false;

                    // The first choice whose value times the multiplier exactly equals the
                    // coefficient wins. With multiplier 0.99, a choice of 1.2 matches an imported
                    // 1.188, but 1.19 does not.
                    foreach (var correctionExtraction in correctionExtractions)
                    {
                        //文字列化しているため型を元に戻す
                        var correctionValue = decimal.Parse(correctionExtraction.CorrectionValue);

                        //選択肢の値に倍率を乗算して取り込んだ自動補正値と一致する値が無いか？
                        if (correctionValue * multi == decimalConfirmHoseiInformationCoefficient)
                        {
                            //一致する場合は補正値と選択シーケンスをマスタの値に上書きする
                            corrections.First().CorrectionValue.Value = correctionValue;

                            // The entity's runtime type decides what is written: the sequence for
                            // plain selections, the cell for table selections. A candidate lacking
                            // that field throws.
                            if (corrections.First() is CorrectionSelectionEntity correctionSelectionEntity)
                            {
                                correctionSelectionEntity.SelectionSequence.Value =
                                    correctionExtraction.SelectionSequence ?? throw new Exception();
                            }

                            if (corrections.First() is CorrectionTableSelectionEntity correctionTableSelectionEntity)
                            {
                                correctionTableSelectionEntity.Cell.Value = correctionExtraction.Cell ??
                                                                            throw new Exception();
                            }

                            // Only one choice is ever written; the loop stops at the first match.
                            collision = true;
                            break;
                        }
                    }

                    //もし無かった場合は古いルールに従う
                    if (!collision)
                    {
                        // Also reached when the stack has no matching choices at all, because the
                        // loop then never sets collision.
                        ApplyCorrectionFromOldRule(targetStack, decimalConfirmHoseiInformationCoefficient, stackManager);
                    }
                }
            }
        }

        //古いルール
        //選択補正から自動取込が行われなかった場合に実行する処理
        private static void ApplyCorrectionFromOldRule(IStack targetStack, decimal decimalConfirmHoseiInformationCoefficient, StackManager stackManager)
        {
            // Collects codes of alternative adjustments that share a base unit price type with any
            // adjustment selected before this call.
            var alternativeCorrectionList = new List<string>();

            //選択中の補正を非選択にして代替補正の候補を集める
            foreach (var correction in targetStack.Corrections.Where(x =>
                         //相関する補正は除く
                         x.CorrectionOrigin.Value == CorrectionOriginType.Normal &&
                         //選択されていないものは除く
                         x.IsSelected.Value
                    ).ToArray())
            {
                // The ToArray snapshot keeps this deselection from changing the loop's own filter.
                // Every selected origin adjustment is cleared, whatever its type, before any
                // replacement is known, and a selected code with no base unit price type row makes
                // First throw.
                correction.IsSelected.Value = false;

                //対象の補正の基本単価種別を取得
                var targetBasicUnitPriceType = stackManager.Construction.DynamicMasterData.CorrectionMasterData
                    .CorrectionTargetBasicUnitPriceTypeValues.First(x => x.CorrectionCode.Value == correction.CorrectionCode.Value)
                    .TargetBasicUnitPriceType.Value;

                //基本単価種別が同じ補正を探索
                var correctionTargetBasicUnitPriceTypeValues = stackManager.Construction.DynamicMasterData.CorrectionMasterData.CorrectionTargetBasicUnitPriceTypeValues
                        .Where(x => x.TargetBasicUnitPriceType.Value == targetBasicUnitPriceType);

                //そのスタックの補正のうち代替補正であるもの
                var alternativeCorrection = targetStack.Corrections.Where(x =>
                        //相関する補正は除く
                        x.CorrectionOrigin.Value == CorrectionOriginType.Normal
                        //代替補正である
                        && x.IsAlternativeCorrection.Value
                        //基本単価種別が同じである
                        && correctionTargetBasicUnitPriceTypeValues.Any(y => y.CorrectionCode.Value == x.CorrectionCode.Value)
                    )
                    .Select(x => x.CorrectionCode.Value);

                // Alternatives are taken regardless of their current selection, so one just
                // deselected above can be collected again.
                alternativeCorrectionList.AddRange(alternativeCorrection);
            }

            // Several selected adjustments pointing to the same alternative count only once.
            alternativeCorrectionList = alternativeCorrectionList.Distinct().ToList();

            //代替補正が一意に特定できた場合はそれで補正を更新して終了
            if (alternativeCorrectionList.Count() == 1)
            {
                // With exactly one alternative, it is selected and given the imported coefficient
                // directly, e.g. an import of 1.15 sets its value to 1.15. With zero or several
                // alternatives, the method returns and the earlier selections stay cleared.
                var target = targetStack.Corrections.First(x =>
                    x.CorrectionCode.Value == alternativeCorrectionList.First());
                target.IsSelected.Value = true;
                target.CorrectionValue.Value = decimalConfirmHoseiInformationCoefficient;

                return;
            }
        }

    }
}
