/*
 * Writes one parsed cost-statement row into a stack item, then places that item either among the
 * construction's floated PDF nodes or under its parent in the main tree. GridContentsToStackAdd
 * fills the stack through GridContentsToStack before inserting it, and GridContentsToStack alone
 * serves items that already exist. It copies codes, names, units and remarks; full grid rows also
 * supply quantities and the six sundry-expense target flags. System unit-price items take the
 * construction's unit-price year, month and revision. Expense aggregation and confirmed
 * corrections run only when the import option for expense matching is on.
 */
using System;
using Privizo.Core.Elements;
using Privizo.Core.Entities.ClassificationSummary;
using Privizo.Core.Entities.PDFSource;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.Managers;
using Privizo.Types;
using Privizo.Function.NewCreatePDFExcel.Model;
using System.Linq;
using System.Collections.Generic;
using XMLParserLibrary.Entities;
using XMLParserLibrary.Interfaces;

namespace Privizo.Function.NewCreatePDFExcel
{
    /// <summary>
    /// PDFの情報を構築情報に登録する
    /// </summary>
    public static class UtilityGridContentsToStackEntityInformation
    {
        /// <summary>
        /// GridContentsの各プロパティの書き込み
        /// </summary>
        /// <param name="parentStackId"></param>
        /// <param name="stack"></param>
        /// <param name="contents"></param>
        /// <param name="manager"></param>
        /// <param name="importingOption"></param>
        /// <param name="isFloatStack"></param>
        public static void GridContentsToStackAdd(StackIdElement parentStackId, IStack stack, GridContentsCoreEntity contents, StackManager manager, PDFImportingOption importingOption, bool isFloatStack)
        {
            // The stack is filled before insertion, so it already carries its codes and values
            // when the manager or the floated node list receives it.
            GridContentsToStack(stack, contents, manager, importingOption);

            // A floated stack is wrapped in a node that records its parent ID and goes into a
            // separate list instead of being added to the tree through the manager.
            if (isFloatStack)
            {
                var stackNodeEntity = StackNodeEntity.Create(parentStackId, stack);
                manager.Construction.PDFFloatedStackNodes.Add(stackNodeEntity);
            }
            else
            {
                manager.Add(parentStackId, stack);
            }
        }

        /// <summary>
        /// Stackの設定値
        /// Stackを登録する時とUpdateする時に使う共通の設定値
        /// </summary>
        /// <param name="stack">スタックエンティティ</param>
        /// <param name="contents">グリッドコンテンツエンティティ</param>
        /// <param name="manager">構築情報</param>
        /// <param name="importingOption">PDF取込オプション</param>
        public static void GridContentsToStack(IStack stack, IGridContentsCoreEntity contents, StackManager manager, PDFImportingOption importingOption)
        {
            // A null code becomes an empty string, so the stack never receives null as its code.
            var nameSpaceCode = !string.IsNullOrEmpty(contents.NameSpaceCode) ? contents.NameSpaceCode : string.Empty;
            var isNotationCode =
                stack.StackType.Value == StackType.SpecialBasicUnitPrice ||
                stack.StackType.Value == StackType.SpecialYardstick ||
                stack.StackType.Value == StackType.SpecialMachineOperation ||
                stack.StackType.Value == StackType.SpecialConstructionPackage;

            // The four special item types and classification rows keep the code as a notation
            // code, while every other type shows it as the display code; the other code property
            // is left untouched.
            if (isNotationCode || stack.StackType.Value == StackType.Classification)
            {
                stack.NotationCode.Value = nameSpaceCode;
            }
            else
            {
                stack.DisplayCode.Value = nameSpaceCode;
            }

            stack.DisplaySubCode.Value = contents.NameSpaceSerialNumber;
            stack.Name.Value = contents.Name;
            stack.StandardName.Value = contents.Standard;
            stack.Unit.Value = contents.QuantityUnit;
            // Each summary becomes one line of the remarks, so three summaries give three lines
            // and an empty list gives an empty string.
            stack.Remarks.Value = string.Join(Environment.NewLine, contents.Summaries);
            // Only full grid rows carry a quantity, sundry-expense marks and a unit-price
            // correction; other content types skip these fields and keep whatever the stack
            // already had.
            if (contents is GridContentsCoreEntity gridEntity)
            {
                // The same text goes to both the current and the source quantity, so the two agree
                // right after import.
                stack.Quantity.Value = gridEntity.Quantity.Value.ToString();
                stack.SourceQuantity.Value = gridEntity.Quantity.Value.ToString();
                SyozappiMarkNumbersToSundryExpenseTarget(stack, gridEntity.SyozappiMarkNumbers);

                // The unit-price correction depends on the same option that controls the expense
                // and confirmed-correction steps below.
                if (importingOption.IsExpenseAggregateCorrectionMatching)
                {
                    UnitPriceCorrectionApplier.Apply(stack, gridEntity.AttachTankaHoseiInformation);
                }
            }

            // 単価年度設定
            if (stack is SystemUnitPriceStackEntity systemUnitPriceStackEntity)
            {
                // Year, month and revision all come from the construction's current unit-price
                // setting, so the imported item follows the construction rather than any value
                // from the file.
                systemUnitPriceStackEntity.BasicUnitPriceYear.Value = manager.Construction.UnitPriceYear.UnitPriceKindYear.Value;
                systemUnitPriceStackEntity.BasicUnitPriceMonth.Value = manager.Construction.UnitPriceYear.UnitPriceKindMonth.Value;
                systemUnitPriceStackEntity.BasicUnitPriceRevision.Value = manager.Construction.UnitPriceYear.UnitPriceKindRevision.Value;
            }

            // Expense aggregation runs before the confirmed correction, and both read the
            // construction through the manager.
            if (importingOption.IsExpenseAggregateCorrectionMatching)
            {
                // 経費集計の適応
                ExpenseKindAggregateApplier.Apply(stack, contents.AttachKanrikuInformations, manager);

                // 確定補正の適応
                CorrectionApplier.Apply(stack, contents.AttachConfirmHoseiInformation, manager);
            }
        }

        /// <summary>
        /// 諸費割対象番号を諸費への割り当てをするメソッド ※割り出し対象の取り出し
        /// </summary>
        /// <param name="stackEntity">スタックエンティティ</param>
        /// <param name="syozappiMarkNumbers">諸雑費対象のマーク番号</param>
        private static void SyozappiMarkNumbersToSundryExpenseTarget(IStack stackEntity, IEnumerable<int> syozappiMarkNumbers)
        {
            // NOTE:スタック画面側の見た目が従来通りになるように考慮
            var syozappiMark1 = new IsTargetElement(false);
            // All six flags start as false and every one is written back at the end, so any mark
            // missing from the list clears that flag on the stack; an empty list clears all six.
            var syozappiMark2 = new IsTargetElement(false);
            var syozappiMark3 = new IsTargetElement(false);
            var syozappiMark4 = new IsTargetElement(false);
            var syozappiMark5 = new IsTargetElement(false);
            var syozappiMark6 = new IsTargetElement(false);
            // Numbers outside 1 to 6 match no case and are ignored, and a repeated number simply
            // sets the same flag again.
            foreach (var no in syozappiMarkNumbers)
            {
                // For a sundry-expense item of the rate or rounded-rate kind, a mark equal to the
                // item's own sundry-expense number is skipped, so the item is never its own
                // target; for example, item number 3 with marks 1 and 3 ends with only flag 1 set.
                if (stackEntity is SundryExpenseStackEntity sundryExpense)
                {
                    switch (sundryExpense.SundryExpenseProcessType.Value)
                    {
                        //　諸経費割合および諸経費割合丸めは自分自身への諸経費割合を無効とする
                        case SundryExpenseProcessType.Rate:
                        case SundryExpenseProcessType.RateRound:
                            switch (no)
                            {
                                case 1:
                                    // This continue moves on to the next mark in the foreach loop
                                    // and skips the flag assignment, because a switch has no loop
                                    // of its own to continue.
                                    if (sundryExpense.SundryExpenseNumber.Value == 1) continue;
                                    syozappiMark1.Value = true;
                                    break;
                                case 2:
                                    if (sundryExpense.SundryExpenseNumber.Value == 2) continue;
                                    syozappiMark2.Value = true;
                                    break;
                                case 3:
                                    if (sundryExpense.SundryExpenseNumber.Value == 3) continue;
                                    syozappiMark3.Value = true;
                                    break;
                                case 4:
                                    if (sundryExpense.SundryExpenseNumber.Value == 4) continue;
                                    syozappiMark4.Value = true;
                                    break;
                                case 5:
                                    if (sundryExpense.SundryExpenseNumber.Value == 5) continue;
                                    syozappiMark5.Value = true;
                                    break;
                                case 6:
                                    if (sundryExpense.SundryExpenseNumber.Value == 6) continue;
                                    syozappiMark6.Value = true;
                                    break;
                            }
                            break;
                        // Other sundry-expense process types accept every mark, including their
                        // own number.
                        default:
                            switch (no)
                            {
                                case 1: syozappiMark1.Value = true; break;
                                case 2: syozappiMark2.Value = true; break;
                                case 3: syozappiMark3.Value = true; break;
                                case 4: syozappiMark4.Value = true; break;
                                case 5: syozappiMark5.Value = true; break;
                                case 6: syozappiMark6.Value = true; break;
                            }
                            break;
                    }

                    // Sundry-expense items are fully handled above, so the loop moves on before
                    // reaching the general case below.
                    continue;
                }

                // Items that are not sundry-expense items set the flag for every mark from 1 to 6.
                switch (no)
                {
                    case 1: syozappiMark1.Value = true; break;
                    case 2: syozappiMark2.Value = true; break;
                    case 3: syozappiMark3.Value = true; break;
                    case 4: syozappiMark4.Value = true; break;
                    case 5: syozappiMark5.Value = true; break;
                    case 6: syozappiMark6.Value = true; break;
                }
            }
            stackEntity.IsSundryExpenseTarget1.Value = syozappiMark1.Value;
            stackEntity.IsSundryExpenseTarget2.Value = syozappiMark2.Value;
            stackEntity.IsSundryExpenseTarget3.Value = syozappiMark3.Value;
            stackEntity.IsSundryExpenseTarget4.Value = syozappiMark4.Value;
            stackEntity.IsSundryExpenseTarget5.Value = syozappiMark5.Value;
            stackEntity.IsSundryExpenseTarget6.Value = syozappiMark6.Value;
        }

    }
}
