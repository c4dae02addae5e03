/*
 * Turns a special construction-package item into a special basic unit price that the user can
 * edit. ToSpecialBasicUnitPrice is the public entry point and hands off to Convert. Convert builds
 * the new entity with expense categories from CoreContext.StackManager and the default aggregate
 * category from master data. It then copies the package's values, PDF source and cloned
 * corrections.
 */
using System.Collections.Generic;
using System.Linq;
using Privizo.Common.Utility;
using Privizo.Common;
using Privizo.Core;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Managers;
using Privizo.Types;

namespace Privizo.Model.DocumentRegistration
{
    public static class SpecialConstructionPackageExtension
    {
        private static ConstructionEntity Construction => CoreContext.Construction;

        private static StackManager StackManager => CoreContext.StackManager;

        public static SpecialBasicUnitPriceStackEntity ToSpecialBasicUnitPrice(this SpecialConstructionPackageStackEntity specialConstructionPackage)
        {
            return Convert(specialConstructionPackage);
        }

        private static SpecialBasicUnitPriceStackEntity Convert(SpecialConstructionPackageStackEntity stackEntity)
        {
            // Both base unit prices are taken from the package's UnitPrice. PDFSource is assigned
            // directly rather than copied value by value.
            var convertStack = new SpecialBasicUnitPriceStackEntity(
                StackManager.GetAllExpenseKindAggregates(StackManager.IsExistsUpperConstructionPackageDetail(stackEntity.StackId)),
                BasicUnitPriceType.BasicUnitPrice,
                Construction.DynamicMasterData.BasicUnitPriceAggregateMasterData.DefaultBasicUnitPriceAggregateCategoryCode)
            {
                NotationCode = { Value = GetNotationCode(stackEntity) },
                PDFSource = stackEntity.PDFSource,
                SourceQuantity = {Value = stackEntity.SourceQuantity.Value},
                Quantity = {Value = stackEntity.Quantity.Value},
                Unit = {Value = stackEntity.Unit.Value},
                Name = {Value = stackEntity.Name.Value},
                StandardName = {Value = stackEntity.StandardName.Value},
                SourceGeneralUnitPrice = {Value = stackEntity.SourceGeneralUnitPrice.Value},
                GeneralUnitPrice = {Value = stackEntity.GeneralUnitPrice.Value},
                SourceUnitPrice = {Value = stackEntity.SourceUnitPrice.Value},
                UnitPrice = {Value = stackEntity.UnitPrice.Value},
                SourceBaseUnitPrice = {Value = stackEntity.UnitPrice.Value},
                BaseUnitPrice = {Value = stackEntity.UnitPrice.Value},
                SourcePrice = {Value = stackEntity.SourcePrice.Value},
                Price = {Value = stackEntity.Price.Value},
                Summary = {Value = stackEntity.Summary.Value},
                Memo = {Value = stackEntity.Memo.Value},
                DisplaySubCode = { Value = stackEntity.DisplaySubCode.Value }
        };

            // The corrections are cloned, so changing them on the new item leaves the package's
            // corrections untouched.
            convertStack.Corrections.AddRange(stackEntity.Corrections.Clone());

            return convertStack;
        }

        /// <summary>
        /// Returns the notation code when it is set. Otherwise it joins a list that holds at most
        /// DisplayCode, so the " - " separator never appears. Example: DisplayCode B-2 gives B-2,
        /// and a missing display code gives an empty string.
        /// </summary>
        private static string GetNotationCode(SpecialConstructionPackageStackEntity stackEntity)
        {
            if (string.IsNullOrEmpty(stackEntity.NotationCode.Value))
            {
                var list = new List<string>();

                if (!string.IsNullOrEmpty(stackEntity.DisplayCode.Value))
                    list.Add(stackEntity.DisplayCode.Value);

                return string.Join(" - ", list);
            }

            return stackEntity.NotationCode.Value;
        }
    }
}
