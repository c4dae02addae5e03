/*
 * Dispatches a keyword completion item by its concrete entity type, either a price table header or
 * a basic unit price header, to decide whether it counts toward a group total, build a new stack
 * or give a type label. Every public method throws NotSupportedException for any other
 * implementation. A basic unit price stack is attached under the construction package detail above
 * the selected stack. A price table looks up a location only when the priority type asks for a
 * specific standard.
 */
using Privizo.Core.Interfaces;
using Privizo.Core.Interfaces.Stack;
using Privizo.Types;
using Privizo.Core.StackData;
using Privizo.Core.Managers;
using System;
using Privizo.Model.Location.Utilities;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Location;
using Privizo.Core.Entities.BasicUnitPriceAggregates;
using Privizo.Core.Elements;

namespace Privizo.Model.DocumentRegistration
{
    public static class IKeywordComplementItemExtension
    {
        /// <summary>
        /// Price tables never count toward a group total. A basic unit price counts only when it
        /// carries information, and then the decision is passed to that information with the same
        /// key.
        /// </summary>
        public static bool IsBasicUnitPriceAggregateTarget(this IKeywordComplementItem keywordComplementItem, ItemGroupKey key)
        {
            if (keywordComplementItem is PriceTableHeaderEntity)
            {
                return false;
            }
            else if(keywordComplementItem is BasicUnitPriceHeaderEntity basicUnitPrice)
            {
                // A header without information gives false rather than throwing, unlike the stack
                // creation path below.
                if (basicUnitPrice.BasicUnitPriceInformation == null)
                {
                    return false;
                }

                return basicUnitPrice.BasicUnitPriceInformation.IsBasicUnitPriceAggregateTarget(key);
            }
            else
            {
                throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// selectedStackId is used only in the basic unit price branch, where it finds the upper
        /// construction package detail handed to the new stack.
        /// </summary>
        public static IStack CreateStackByKeywordComplement(
            this IKeywordComplementItem keywordComplementItem, 
            StackManager stackManager, 
            PriceTableStandardPriorityType priorityType,
            StackIdElement selectedStackId)
        {
            if (keywordComplementItem is PriceTableHeaderEntity priceTableHeader)
            {
                return CreatePriceTable(priceTableHeader, stackManager, priorityType);
            }
            else if (keywordComplementItem is BasicUnitPriceHeaderEntity basicUnitPrice)
            {
                // With the null-conditional, missing information leaves stack null, and the next
                // check turns that into an exception, just as it does a null result from
                // CreateStack.
                var stack = basicUnitPrice.BasicUnitPriceInformation?.CreateStack(stackManager, stackManager.GetUpperConstructionPackageDetail(selectedStackId, false));
                if (stack == null)
                {
                    throw new System.Exception();
                }

                return stack;
            }
            else
            {
                throw new System.NotSupportedException();
            }
        }

        private static IStack CreatePriceTable(PriceTableHeaderEntity priceTableHeader, StackManager stackManager, PriceTableStandardPriorityType priorityType)
        {
            // Only SpecificStandard looks up a location in the current construction. Every other
            // priority passes null, so the header builds its stack without a location.
            PriceTableLocationEntity? location = priorityType == PriceTableStandardPriorityType.SpecificStandard ?
                    LocationUtility.GetPriceTableLocation(stackManager.Construction, priceTableHeader)
                    : null;

            return priceTableHeader.CreateStack(stackManager, location);
        }

        /// <summary>
        /// Gives an empty string for Default price tables and for every basic unit price, so only
        /// non-default price tables show a label.
        /// </summary>
        public static string GetPriceTableTypeText(this IKeywordComplementItem keywordComplementItem)
        {
            if (keywordComplementItem is PriceTableHeaderEntity priceTableHeader)
            {
                if (priceTableHeader.PriceTableType == PriceTableType.Default)
                {
                    return string.Empty;
                }

                return priceTableHeader.PriceTableType.GetDisplayName();
            }
            else if (keywordComplementItem is BasicUnitPriceHeaderEntity basicUnitPrice)
            {
                return string.Empty;
            }
            else
            {
                throw new System.NotSupportedException();
            }
        }
    }
}
