/*
 * Builds the top-level price-table item for a catalogue price-table header. CreateStack reads the
 * header's element type and picks one of two routes. For standard yardstick, machine-operation and
 * construction-package headers, it builds a new entity and copies the header's fields onto it. For
 * the three Original types, it asks DocumentRegistrationUtility for the item by price-table code.
 * Every entity built here is marked as a root price table. Each one is given the rounding setting
 * held by the current construction, reached through the passed StackManager.
 */
using System;
using Privizo.Core.Entities.RoundSetting;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.Managers;
using Privizo.Core.StackData;

namespace Privizo.Model.DocumentRegistration
{
    public static class PriceTableHeaderExtension
    {
        /// <summary>
        /// Returns a new item that matches priceTable.ElementType. The location is handed to the
        /// constructor of every standard entity. The Original branches use only PriceTableCode and
        /// ignore stackManager and location. Any element type that is not listed throws
        /// NotSupportedException, so adding a new PriceTableElementType needs a new case here.
        /// </summary>
        public static IStack CreateStack(this PriceTableHeaderEntity priceTable, StackManager stackManager, Core.Entities.Location.PriceTableLocationEntity location)
        {
            IStack stack;
            switch (priceTable.ElementType)
            {
                case Types.PriceTableElementType.Yardstick:
                    stack = CreateYardstickStack(priceTable, stackManager, location);
                    break;
                case Types.PriceTableElementType.MachineOperation:
                    stack = CreateMachineOperationStack(priceTable, stackManager, location);
                    break;
                case Types.PriceTableElementType.ConstructionPackage:
                    stack = CreateConstructionPackageStack(priceTable, stackManager, location);
                    break;
                case Types.PriceTableElementType.OriginalYardstick:
                    // If the utility returns null for this code, a plain Exception is thrown
                    // instead of returning null. Callers therefore never get a null item from
                    // CreateStack.
                    stack = DocumentRegistrationUtility.CreateOriginalYardstickStack(priceTable.PriceTableCode) ?? throw new Exception();
                    break;
                case Types.PriceTableElementType.OriginalMachineOperation:
                    stack = DocumentRegistrationUtility.CreateOriginalMachineOperationStack(priceTable.PriceTableCode) ?? throw new Exception();
                    break;
                case Types.PriceTableElementType.OriginalConstructionPackage:
                    stack = DocumentRegistrationUtility.CreateOriginalConstructionPackageStack(priceTable.PriceTableCode) ?? throw new Exception();
                    break;

                default:
                    throw new NotSupportedException();
            }

            return stack;
        }

        private static YardstickStackEntity CreateYardstickStack(PriceTableHeaderEntity priceTable, StackManager stackManager, Core.Entities.Location.PriceTableLocationEntity location)
        {
            // The rounding setting is looked up by the header's PriceTableType, so two yardstick
            // headers of different table types may round differently. The header's year,
            // month, revision and category codes go into the Yardstick-prefixed fields.
            // PriceTableCode becomes YardstickCode. IsRootPriceTable is set to true because this
            // item is the top of its price table.
            return new YardstickStackEntity(stackManager.Construction.RoundSetting.GetYardstickRoundSetting(priceTable.PriceTableType), Types.StackType.Yardstick, location)
            {
                YardstickYear = { Value = priceTable.Year },
                YardstickMonth = { Value = priceTable.Month },
                YardstickRevision = { Value = priceTable.Revision },
                YardstickOrdererCategoryCode = { Value = priceTable.OrdererCategoryCode },
                YardstickStandardCategoryCode = { Value = priceTable.StandardCategoryCode },
                YardstickCode = { Value = priceTable.PriceTableCode },
                DisplayCode = { Value = priceTable.DisplayCode },
                DisplaySubCode = { Value = priceTable.DisplaySubCode },
                Name = { Value = priceTable.Name },
                StandardName = { Value = priceTable.StandardName },
                PriceTableType = { Value = priceTable.PriceTableType },
                Unit = { Value = priceTable.Unit },
                UpdateDate = { Value = priceTable.UpdateDate },
                StatementYearMonth = { Value = priceTable.StatementYearMonth },
                Remarks = { Value = priceTable.Remarks },
                IsRootPriceTable = { Value = true }
            };
        }

        private static MachineOperationStackEntity CreateMachineOperationStack(PriceTableHeaderEntity priceTable, StackManager stackManager, Core.Entities.Location.PriceTableLocationEntity location)
        {
            // This mirrors the yardstick mapping, with the header's year, month, revision and codes going to
            // MachineOperation-prefixed fields. Rounding comes from the machine-operation setting
            // for the header's PriceTableType.
            return new MachineOperationStackEntity(stackManager.Construction.RoundSetting.GetMachineOperationRoundSetting(priceTable.PriceTableType), Types.StackType.MachineOperation, location)
            {
                MachineOperationYear = { Value = priceTable.Year },
                MachineOperationMonth = { Value = priceTable.Month },
                MachineOperationRevision = { Value = priceTable.Revision },
                MachineOperationOrdererCategoryCode = { Value = priceTable.OrdererCategoryCode },
                MachineOperationStandardCategoryCode = { Value = priceTable.StandardCategoryCode },
                MachineOperationCode = { Value = priceTable.PriceTableCode },
                DisplayCode = { Value = priceTable.DisplayCode },
                DisplaySubCode = { Value = priceTable.DisplaySubCode },
                Name = { Value = priceTable.Name },
                StandardName = { Value = priceTable.StandardName },
                PriceTableType = { Value = priceTable.PriceTableType },
                Unit = { Value = priceTable.Unit },
                UpdateDate = { Value = priceTable.UpdateDate },
                StatementYearMonth = { Value = priceTable.StatementYearMonth },
                Remarks = { Value = priceTable.Remarks },
                IsRootPriceTable = { Value = true }
            };
        }

        private static ConstructionPackageStackEntity CreateConstructionPackageStack(PriceTableHeaderEntity priceTable, StackManager stackManager, Core.Entities.Location.PriceTableLocationEntity location)
        {
            // Unlike the other two builders, this one takes the single ConstructionPackages
            // rounding setting with no PriceTableType lookup. It also does not copy PriceTableType
            // from the header. All other header fields go to the ConstructionPackage-prefixed
            // fields or to the shared display, name, unit and remark fields.
            return new ConstructionPackageStackEntity(stackManager.Construction.RoundSetting.ConstructionPackages, Types.StackType.ConstructionPackage, location)
            {
                ConstructionPackageYear = { Value = priceTable.Year },
                ConstructionPackageMonth = { Value = priceTable.Month },
                ConstructionPackageRevision = { Value = priceTable.Revision },
                ConstructionPackageOrdererCategoryCode = { Value = priceTable.OrdererCategoryCode },
                ConstructionPackageStandardCategoryCode = { Value = priceTable.StandardCategoryCode },
                ConstructionPackageCode = { Value = priceTable.PriceTableCode },
                DisplayCode = { Value = priceTable.DisplayCode },
                DisplaySubCode = { Value = priceTable.DisplaySubCode },
                Name = { Value = priceTable.Name },
                StandardName = { Value = priceTable.StandardName },
                Unit = { Value = priceTable.Unit },
                UpdateDate = { Value = priceTable.UpdateDate },
                StatementYearMonth = { Value = priceTable.StatementYearMonth },
                Remarks = { Value = priceTable.Remarks },
                IsRootPriceTable = { Value = true }
            };
        }
    }
}
