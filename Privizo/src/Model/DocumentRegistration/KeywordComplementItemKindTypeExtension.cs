/*
 * Maps kinds and existing stacks to keyword completion item kinds. ToInt gives the enum's
 * underlying integer, IsBasicUnitPrice groups the three basic unit price kinds, and the stack
 * method classifies a stack first by interface and then by its current StackType value.
 */
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Types;
using System;

namespace Privizo.Model.DocumentRegistration
{
    public static class KeywordComplementItemKindTypeExtension
    {
        public static int ToInt(this KeywordComplementItemKindType kind)
        {
            return (int)kind;
        }

        /// <summary>
        /// Standard, registered and original basic unit price kinds all count, and every other kind
        /// gives false.
        /// </summary>
        public static bool IsBasicUnitPrice(this KeywordComplementItemKindType kind)
        {
            return kind switch
            {
                KeywordComplementItemKindType.BASIC_UNIT_PRICE => true,
                KeywordComplementItemKindType.REGISTRATION_BASIC_UNIT_PRICE => true,
                KeywordComplementItemKindType.ORIGINAL_BASIC_UNIT_PRICE => true,
                _ => false,
            };
        }

        /// <summary>
        /// 工種の区別を返します
        /// </summary>
        /// <exception cref="NotSupportedException"></exception>
        public static KeywordComplementItemKindType GetKeywordComplementItemKind(this IBaseStack stack)
        {
            // Arms are tried in order, so a stack implementing more than one of these interfaces
            // takes the earliest matching arm. Each family splits into its original or standard
            // kind by reading StackType.Value at call time. Basic unit prices check registration
            // first, then original, and anything else becomes BASIC_UNIT_PRICE. Sundry expense,
            // rate detail and memo stacks all map to SYSTEM_UNIT_PRICE, and any other stack
            // throws.
            return stack switch
            {
                IYardstickStack yardstick => yardstick.StackType.Value == StackType.OriginalYardstick ? KeywordComplementItemKindType.ORIGINAL_YARDSTICK : KeywordComplementItemKindType.YARDSTICK,
                IMachineOperationStack machineOperation => machineOperation.StackType.Value == StackType.OriginalMachineOperation ? KeywordComplementItemKindType.ORIGINAL_MACHINE_OPERATION : KeywordComplementItemKindType.MACHINE_OPERATION,
                IConstructionPackageStack constructionPackage => constructionPackage.StackType.Value == StackType.OriginalConstructionPackage ? KeywordComplementItemKindType.ORIGINAL_CONSTRUCTION_PACKAGE : KeywordComplementItemKindType.CONSTRUCTION_PACKAGE,
                IBasicUnitPriceStack basicUnitPrice => basicUnitPrice.StackType.Value == StackType.RegistrationBasicUnitPrice
                                                        ? KeywordComplementItemKindType.REGISTRATION_BASIC_UNIT_PRICE
                                                        : basicUnitPrice.StackType.Value == StackType.OriginalBasicUnitPrice
                                                            ? KeywordComplementItemKindType.ORIGINAL_BASIC_UNIT_PRICE
                                                            : KeywordComplementItemKindType.BASIC_UNIT_PRICE,
                ISundryExpenseStack sundryExpense => KeywordComplementItemKindType.SYSTEM_UNIT_PRICE,

                RateDetailStackEntity => KeywordComplementItemKindType.SYSTEM_UNIT_PRICE,
                MemoStackEntity => KeywordComplementItemKindType.SYSTEM_UNIT_PRICE,

                _ => throw new NotSupportedException()
            };
        }
    }
}
