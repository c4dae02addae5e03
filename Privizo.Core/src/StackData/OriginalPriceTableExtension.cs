/*
 * Extension methods that decide whether a standard category or a type value belongs to one of
 * three original price tables: yardstick, machine operation standard or construction package. For
 * a StandardCategoryEntity, the check compares year, month, revision, orderer category code and
 * standard category code against constants in OriginalPriceTableConstant. For StackType and
 * PriceTableElementType, it matches three enum members. IsOriginalPriceTableStandard combines the
 * three entity checks into one answer.
 */
using Privizo.Core.Entities;
using Privizo.Types;

using StackType = Privizo.Types.StackType;

namespace Privizo.Core.StackData
{
    public static class OriginalPriceTableExtension
    {
        /// <summary>
        /// Returns true only when all five fields equal the yardstick constants; a mismatch in any
        /// one of them, such as the revision, makes it false.
        /// </summary>
        public static bool IsOriginalYardstickStandard(this StandardCategoryEntity value)
        {
            return value.Year == Entities.OriginalPriceTableConstant.OriginalYardstickYear &&
                 value.Month == Entities.OriginalPriceTableConstant.OriginalYardstickMonth &&
                 value.Revision == Entities.OriginalPriceTableConstant.OriginalYardstickRevision &&
                 value.OrdererCategoryCode == Entities.OriginalPriceTableConstant.OriginalYardstickOrdererCategoryCode &&
                 value.StandardCategoryCode == Entities.OriginalPriceTableConstant.OriginalYardstickStandardCategoryCode;
        }

        /// <summary>
        /// Uses the same five-field comparison, against the machine operation constants.
        /// </summary>
        public static bool IsOriginalMachineOperationStandard(this StandardCategoryEntity value)
        {
            return value.Year == Entities.OriginalPriceTableConstant.OriginalMachineOperationYear &&
                 value.Month == Entities.OriginalPriceTableConstant.OriginalMachineOperationMonth &&
                 value.Revision == Entities.OriginalPriceTableConstant.OriginalMachineOperationRevision &&
                 value.OrdererCategoryCode == Entities.OriginalPriceTableConstant.OriginalMachineOperationOrdererCategoryCode &&
                 value.StandardCategoryCode == Entities.OriginalPriceTableConstant.OriginalMachineOperationStandardCategoryCode;
        }

        public static bool IsOriginalConstructionPackageStandard(this StandardCategoryEntity value)
        {
            return value.Year == Entities.OriginalPriceTableConstant.OriginalConstructionPackageYear &&
                 value.Month == Entities.OriginalPriceTableConstant.OriginalConstructionPackageMonth &&
                 value.Revision == Entities.OriginalPriceTableConstant.OriginalConstructionPackageRevision &&
                 value.OrdererCategoryCode == Entities.OriginalPriceTableConstant.OriginalConstructionPackageOrdererCategoryCode &&
                 value.StandardCategoryCode == Entities.OriginalPriceTableConstant.OriginalConstructionPackageStandardCategoryCode;
        }

        /// <summary>
        /// Evaluated with || from left to right, so it returns true at the first table that matches
        /// and skips the remaining checks.
        /// </summary>
        public static bool IsOriginalPriceTableStandard(this StandardCategoryEntity value)
        {
            return
                IsOriginalYardstickStandard(value) ||
                IsOriginalMachineOperationStandard(value) ||
                IsOriginalConstructionPackageStandard(value);
        }

        /// <summary>
        /// Only the three original stack types return true; every other StackType, including
        /// RegistrationBasicUnitPrice, falls to default and returns false.
        /// </summary>
        public static bool IsOriginalPriceTable(this StackType type)
        {
            switch (type)
            {
                case StackType.OriginalYardstick:
                case StackType.OriginalMachineOperationStandard:
                case StackType.OriginalConstructionPackage:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Applies the same rule to PriceTableElementType: the three original members give true,
        /// and any other member gives false.
        /// </summary>
        public static bool IsOriginalPriceTable(this PriceTableElementType type)
        {
            switch (type)
            {
                case PriceTableElementType.OriginalYardstick:
                case PriceTableElementType.OriginalMachineOperationStandard:
                case PriceTableElementType.OriginalConstructionPackage:
                    return true;
                default:
                    return false;
            }
        }
    }
}
