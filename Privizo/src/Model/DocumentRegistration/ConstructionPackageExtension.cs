/*
 * Converts a construction package into a special standard unit-price entry. The public extension
 * passes the package to Convert, which reads the current construction and stack manager from the
 * shared CoreContext. Convert builds the entry with the expense-kind aggregates for the package's
 * stack and the default aggregate category, copies the price-table fields one by one, and then
 * appends the corrections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.Common.Utility;
using Privizo.Common;
using Privizo.Core;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.Managers;
using Privizo.Types;


namespace Privizo.Model.DocumentRegistration
{
    public static class ConstructionPackageExtension
    {
        static ConstructionEntity Construction => CoreContext.Construction;

        static StackManager StackManager => CoreContext.StackManager;

        public static SpecialBasicUnitPriceStackEntity ToSpecialBasicUnitPrice(this ConstructionPackageStackEntity constructionPackage)
        {
            return Convert(constructionPackage);
        }

        static SpecialBasicUnitPriceStackEntity Convert(PriceTableStackEntity priceTableStackEntity)
        {
            // The expense-kind aggregates come from the stack manager's answer for this package's
            // stack id, called with false as the second argument.
            var result = new SpecialBasicUnitPriceStackEntity(StackManager.GetAllExpenseKindAggregates(StackManager.IsExistsUpperConstructionPackageDetail(priceTableStackEntity.StackId, false)), BasicUnitPriceType.BasicUnitPrice, Construction.DynamicMasterData.BasicUnitPriceAggregateMasterData.DefaultBasicUnitPriceAggregateCategoryCode)
            {
                // Both SourceBaseUnitPrice and BaseUnitPrice are seeded from the package's current
                // UnitPrice, not from SourceUnitPrice, so the base starts equal to the price in
                // effect.
                NotationCode = { Value = GetNotationCode(priceTableStackEntity) },
                PDFSource = priceTableStackEntity.PDFSource,
                SourceQuantity = { Value = priceTableStackEntity.SourceQuantity.Value },
                Quantity = { Value = priceTableStackEntity.Quantity.Value },
                Unit = { Value = priceTableStackEntity.Unit.Value },
                Name = { Value = priceTableStackEntity.Name.Value },
                StandardName = { Value = priceTableStackEntity.StandardName.Value },
                SourceGeneralUnitPrice = { Value = priceTableStackEntity.SourceGeneralUnitPrice.Value },
                GeneralUnitPrice = { Value = priceTableStackEntity.GeneralUnitPrice.Value },
                SourceUnitPrice = { Value = priceTableStackEntity.SourceUnitPrice.Value },
                UnitPrice = { Value = priceTableStackEntity.UnitPrice.Value },
                SourceBaseUnitPrice = { Value = priceTableStackEntity.UnitPrice.Value },
                BaseUnitPrice = { Value = priceTableStackEntity.UnitPrice.Value },
                SourcePrice = { Value = priceTableStackEntity.SourcePrice.Value },
                Price = { Value = priceTableStackEntity.Price.Value },
                Summary = { Value = priceTableStackEntity.Summary.Value },
                Memo = { Value = priceTableStackEntity.Memo.Value },
                DisplaySubCode = { Value = priceTableStackEntity.DisplaySubCode.Value }
            };

            // Corrections are appended after the initializer because this list is filled with
            // AddRange rather than assigned.
            result.Corrections.AddRange(priceTableStackEntity.Corrections.Clone());

            return result;
        }

        static string GetNotationCode(PriceTableStackEntity priceTableStackEntity)
        {
            // With no notation code, the display code is the fallback. Joining a list of at most
            // one item gives that code alone, for example "A1" for display code "A1". If the
            // display code is also empty, the result is an empty string.
            if (string.IsNullOrEmpty(priceTableStackEntity.NotationCode.Value))
            {
                var codes = new List<string>();
                if (!string.IsNullOrEmpty(priceTableStackEntity.DisplayCode.Value))
                {
                    codes.Add(priceTableStackEntity.DisplayCode.Value);
                }
                return string.Join(" - ", codes);
            }
            else
            {
                return priceTableStackEntity.NotationCode.Value;
            }
        }
    }
}
