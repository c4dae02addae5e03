/*
 * Turns a unit-price information record into a stack entry, compares it with aggregate keys, and
 * builds its category. CreateStack takes the first source that applies: a registered
 * price, then an original price, then an item group already entered in the stack manager's input
 * tables, and finally the price database. Only the last two receive the upper construction-package
 * detail. GetCategory uses the same year, month, revision and category fields as the database
 * path.
 */
using System;
using Privizo.Core.Entities;
using Privizo.Core.Entities.BasicUnitPriceAggregates;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.Managers;
using Privizo.Core.StackData;
using Privizo.Model.Utilities;
using Privizo.Types;


namespace Privizo.Model.DocumentRegistration
{
    public static class BasicUnitPriceInformationExtension
    {
        public static IStack CreateStack(this BasicUnitPriceInformationEntity info, StackManager stackManager, IConstructionPackageDetailStack upperIConstructionPackageDetailStack)
        {
            if (info.IsRegistrated)
            {
                return DocumentRegistrationUtility.CreateRegistrationBasicUnitPriceStack(stackManager, info.BasicUnitPriceCode);
            }
            else if (info.IsOriginalBasicUnitPrice)
            {
                return DocumentRegistrationUtility.CreateOriginalBasicUnitPriceStack(stackManager, info.BasicUnitPriceCode);
            }
            else
            {
                var itemGroup = InputItemGroup.Get(stackManager.InputItemTable);
                // The item group table is keyed by the unit-price code. A hit reuses the entered
                // group and its detail rows and does not read the database.
                if (itemGroup.Entity.ItemGroups.TryGetValue(info.BasicUnitPriceCode, out var valuse))
                {
                    var detailGroup = InputItemDetailGroup.GetInputItemDetailsByKeys(stackManager.InputItemDetailTable, valuse.Keys);
                    return DocumentRegistrationUtility.CreateBasicUnitPriceStack(stackManager, detailGroup.Entity, valuse.Entity, info.BasicUnitPriceCode, upperIConstructionPackageDetailStack);
                }
                else
                {
                    var category = new BasicUnitPriceCategoryEntity(info.BasicUnitPriceYear, info.BasicUnitPriceMonth, info.BasicUnitPriceRevision, info.BasicUnitPriceCategoryCode);
                    // A missing database record throws a bare Exception, so callers need a valid
                    // year, month, revision, category and code.
                    var basicUnitPriceData = DBUtility.GetBasicUnitPriceData(info.BasicUnitPriceYear, info.BasicUnitPriceMonth, info.BasicUnitPriceRevision, info.BasicUnitPriceCategoryCode, info.BasicUnitPriceCode)
                        ?? throw new Exception();
                    return DocumentRegistrationUtility.CreateBasicUnitPriceStack(stackManager, basicUnitPriceData, category, info.BasicUnitPriceCode, upperIConstructionPackageDetailStack);
                }
            }
        }

        public static bool IsBasicUnitPriceAggregateTarget(this BasicUnitPriceInformationEntity info, ItemGroupKey key)
        {
            // Builds a key from this record with the fifth argument fixed to false. It then
            // compares that key through the dedicated equality comparer, not by reference.
            var temp = new ItemGroupKey(info.BasicUnitPriceCode, info.UnitPriceType, info.AggregateCategoryCode, info.DisplayCode, false, info.Name, info.StandardName, info.Unit, info.UnitPrice);
            var comparer = new ItemGroupKeyEqualityComparer();

            return comparer.Equals(temp, key);
        }

        public static BasicUnitPriceCategoryEntity GetCategory(this BasicUnitPriceInformationEntity info)
        {
            return new BasicUnitPriceCategoryEntity(info.BasicUnitPriceYear, info.BasicUnitPriceMonth, info.BasicUnitPriceRevision, info.BasicUnitPriceCategoryCode);
        }
    }
}
