/*
 * Works out, for classification stacks, which stacks need a new number and which numbers their
 * summaries already use, then picks the next free number. It also reads a classification's heading
 * text from the parsed document of its parent. GetClassificationSummaryForStack handles a flat,
 * ordered list. The recursive variant walks the stack tree downward from a parent id through
 * Construction.StackNodes. Both return the same pair: stacks to renumber and number strings to
 * skip, which GetClassificationAdjustCurrentNumber then checks in formatted form. When renumbering
 * is forced, clearing an existing summary is registered with the undo history so it can be
 * reverted.
 */
using Privizo.Core.Elements;
using Privizo.Core.Entities;
using Privizo.Core.Entities.ClassificationSummary;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.PDFSource;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.PDFSource;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.UndoRedo;
using Privizo.Core.Util;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using XMLParserLibrary.Interfaces;
using static Privizo.Core.UndoRedo.UndoRedoHistoryAction;

namespace Privizo.Core.Managers
{
    /// <summary>
    /// 比較表作成プロセス上のスタックに関するマネージャクラス
    /// </summary>
    public sealed partial class StackManager : BaseManager
    {
        #region イベント

        /// <summary>
        /// 計算完了イベント
        /// </summary>
        public class CalculatedEventArgs : EventArgs
        {
            /// <summary>
            /// 計算完了イベント引数を作成する
            /// </summary>
            /// <param name="stackType">スタック種別</param>
            public CalculatedEventArgs(StackType stackType)
            {
                StackType = stackType;
            }

            /// <summary>
            /// スタック種別
            /// </summary>
            public StackType StackType { get; }
        }
        #endregion

        #region メソッド
        /// <summary>
        /// Returns the stacks to renumber and the digit runs already in use. When
        /// ClassificationCheckBoxIsChecked, every stack is renumbered whatever its summary, and no
        /// skip numbers are collected. Otherwise only stacks with an empty summary are renumbered,
        /// and the rest contribute their numbers.
        /// </summary>
        internal static (List<ClassificationStackEntity> skipClassificationProcesses, List<string> resultSkipNumbers) GetClassificationSummaryForStack(IEnumerable<ClassificationStackEntity> orderdClassifications, ClassificationSummaryConditionsEntity conditions)
        {
            var skipClassificationProcesses = new List<ClassificationStackEntity>();
            List<string> resultSkipNumbers = new List<string>();
            foreach (var stack in orderdClassifications)
            {
                // The old summary is captured before any change so that the second undo action can
                // restore it exactly.
                string beforeSummary = string.Copy(stack.Summary.Value);

                #region 番号でOrderし、Summaryが存在しなかった場合項番で補番する
                if (conditions.ClassificationCheckBoxIsChecked)
                {
                    skipClassificationProcesses.Add(stack);
                    if (!string.IsNullOrEmpty(stack.Summary.Value))
                    {
                        // The first action empties the summary and the second puts beforeSummary
                        // back. Stacks whose summary is already empty register no history entry.
                        UndoRedo.UndoRedo.AddUndo(
                              () =>
                              {
                                  stack.Summary.Value = string.Empty;
                              },
                              () =>
                              {
                                  stack.Summary.Value = beforeSummary;
                              }, AddUndoStackReasonType.SynchronizeClassification);
                    }
                }
                #endregion

                #region summaryに設定されている番号を除外番号として登録する
                else
                {
                    //Summaryが存在しなかった場合項番で補番する
                    if (string.IsNullOrEmpty(stack.Summary.Value))
                    {
                        skipClassificationProcesses.Add(stack);
                    }
                    else
                    {
                        // Splitting on every non-digit character leaves the digit runs plus empty
                        // strings, so "12-3a" gives "12", "3" and "". The empties are dropped
                        // below. Runs stay as strings, so a leading zero in "05" is kept and must
                        // match the format used when checking.
                        var numbers = Regex.Split(stack.Summary.Value, @"[^0-9]").ToList();
                        numbers?.ForEach(number =>
                        {
                            if (!string.IsNullOrEmpty(number))
                            {
                                resultSkipNumbers.Add(number);
                            }
                        });
                    }
                }
                #endregion
            }

            return (skipClassificationProcesses, resultSkipNumbers);
        }

        /// <summary>
        /// Looks only at direct children of stackId at each level. OfType drops children that are
        /// not ClassificationStackEntity, so their subtrees are never visited. Results from deeper
        /// levels are appended after those of the current child.
        /// </summary>
        private (List<ClassificationStackEntity> skipClassificationProcesses, List<string> resultSkipNumbers) GetClassificationSummaryForStackRecursively(StackIdElement stackId, ClassificationSummaryConditionsEntity conditions)
        {
            var skipClassificationProcesses = new List<ClassificationStackEntity>();
            List<string> resultSkipNumbers = new List<string>();
            var stacks = Construction.StackNodes.Where(x => x.ParentStackId.Value == stackId.Value).Select(x => x.Stack).OfType<ClassificationStackEntity>();
            foreach (var stack in stacks)
            {
                // A lower classification is judged itself, by LowerClassificationCheckBoxIsChecked
                // and its summary, and then its children are searched as well.
                if (stack.IsLowerClassification.Value)
                {
                    #region 自分が下位分類だった場合、番号で検索、その後子供を番号で検索しなければならない
                    //自身を番号検索
                    if (conditions.LowerClassificationCheckBoxIsChecked)
                    {
                        skipClassificationProcesses.Add(stack);
                    }
                    else
                    {
                        //Summaryが存在しなかった場合項番で補番する
                        if (string.IsNullOrEmpty(stack.Summary.Value))
                        {
                            skipClassificationProcesses.Add(stack);
                        }
                        else
                        {
                            var numbers = Regex.Split(stack.Summary.Value, @"[^0-9]").ToList();
                            numbers?.ForEach(number =>
                            {
                                if (!string.IsNullOrEmpty(number))
                                {
                                    resultSkipNumbers.Add(number);
                                }
                            });
                        }
                    }

                    //子供を番号検索
                    var lowerClassificationResults = GetClassificationSummaryForStackRecursively(stack.StackId, conditions);
                    skipClassificationProcesses.AddRange(lowerClassificationResults.skipClassificationProcesses);
                    resultSkipNumbers.AddRange(lowerClassificationResults.resultSkipNumbers);
                    #endregion
                }
                else
                {
                    // A classification that is not a lower one is never added to either list; only
                    // its descendants are searched.
                    var lowerClassificationResults = GetClassificationSummaryForStackRecursively(stack.StackId, conditions);
                    skipClassificationProcesses.AddRange(lowerClassificationResults.skipClassificationProcesses);
                    resultSkipNumbers.AddRange(lowerClassificationResults.resultSkipNumbers);
                }
            }

            return (skipClassificationProcesses, resultSkipNumbers);
        }

        /// <summary>
        /// 指定番号以降で、除外番号に含まれない最初の番号を取得する
        /// </summary>
        /// <param name="skipNumbers">除外番号</param>
        /// <param name="stringFormat">桁指定</param>
        /// <param name="currentIndex">検索を開始する番号</param>
        /// <returns>除外番号に含まれない番号</returns>
        internal static int GetClassificationAdjustCurrentNumber(List<string> skipNumbers, string stringFormat, int currentIndex)
        {
            // Compares the formatted number as a string against the skip list. For example, with
            // skip {"01","02"}, format "00" and start 1, the loop tries "01" and "02", both
            // skipped, and returns 3 for "03". A skip entry "1" would not block "01", because the
            // comparison is exact text. skipNumbers must not be null.
            do
            {
                var wk = currentIndex.ToString(stringFormat);
                if (skipNumbers.Contains(wk))
                {
                    currentIndex++;
                }
                else
                {
                    break;
                }
            } while (true);
            return currentIndex;
        }


        /// <summary>
        /// スタックから、上位分類を求める
        /// </summary>
        /// <param name="stack"></param>
        /// <returns></returns>
        internal static string GetUpperClassification(ClassificationStackEntity stack)
        {
            // Stays null when the stack has no source document, when its parent is not a
            // classification, when the parent's source is of another type, or when no grid entry
            // matches.
            string result = null;

            IPDFSource _OriginalPDF = Util.PDFSourceUtility.GetPDFSourceFromStack(stack);
            if (_OriginalPDF == null)
            {
                return result;
            }

            // The LinkInformation of the stack's own head grid entry is the key looked up in the
            // parent's grid below. The cast on the next line assumes that concrete parser type.
            IGridContentsCoreEntity headGridPos = Util.PDFSourceUtility.GetGridContentsCoreFromParent(_OriginalPDF);

            string stackLinkInformation = ((XMLParserLibrary.Entities.GridContentsCoreEntity)headGridPos).LinkInformation;
            // Reads the tree through the static CoreContext.Construction, since this method has no
            // instance.
            var parentNode = CoreContext.Construction.StackNodes.GetParentStack(stack.StackId);
            IEnumerable<XMLParserLibrary.Entities.GridContentsCoreEntity> gridContensCores = null;
            if (parentNode is ClassificationStackEntity classification)
            {
                // Both source kinds hold the parsed grid under DaikahyouEntity. Any other source
                // type leaves gridContensCores null.
                switch (classification.PDFSource)
                {
                    case ClassificationPDFSourceEntity classificationPDFSource:
                        gridContensCores = classificationPDFSource.DaikahyouEntity.GridContentsEntity.GridContentsCoreEntities.OfType<XMLParserLibrary.Entities.GridContentsCoreEntity>();
                        break;
                    case PriceTablePDFSourceEntity priceTablePDFSource:
                        gridContensCores = priceTablePDFSource.DaikahyouEntity.GridContentsEntity.GridContentsCoreEntities.OfType<XMLParserLibrary.Entities.GridContentsCoreEntity>();
                        break;
                }
            }
            if (gridContensCores != null)
            {
                // Takes the first parent grid entry with an equal LinkInformation. Its Summaries
                // lines are joined with Environment.NewLine, so "A" and "B" become "A", a line
                // break, then "B".
                var targetEntity = gridContensCores.FirstOrDefault(entity => entity.LinkInformation == stackLinkInformation);
                if (targetEntity != null)
                {
                    result = string.Join(Environment.NewLine, targetEntity.Summaries); ;
                }
            }

            

        return result;
        }
        #endregion
    }
}
