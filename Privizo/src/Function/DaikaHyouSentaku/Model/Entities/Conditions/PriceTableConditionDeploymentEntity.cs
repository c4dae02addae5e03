/*
 * Turns a deployment row of a yardstick, machine operation or construction package table into one
 * common shape. That shape names the target table, its stack type, its condition and its condition
 * item, plus the text value and material data to place there. The three constructors differ only
 * in which code column becomes PriceTableCode. PriceTableConditionSource reads this shape to fill
 * a target condition, with Deployment as its selection factor.
 */
using System;
using Privizo.Types;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.Conditions
{
    public class PriceTableConditionDeploymentEntity
    {
        /// <summary>
        /// Code of the table that owns the deployment row, taken from its yardstick, machine
        /// operation or construction package code column.
        /// </summary>
        public string PriceTableCode { get; }

        public string TargetPriceTableCode { get; }

        /// <summary>
        /// Decoded from the row's type string by GetTargetStackType; StackType.None when the string
        /// matches none of the known values.
        /// </summary>
        public StackType TargetStackType { get; }

        public string TargetConditionCode { get; }

        public string TargetConditionItemCode { get; }

        /// <summary>
        /// This and the material strings below are never null, because a null column becomes an
        /// empty string. The four code columns above throw ArgumentNullException instead when null.
        /// </summary>
        public string TextInputValue { get; }

        public string BasicUnitPriceCode { get; }

        public string Name { get; }

        public string StandardName { get; }

        public string Unit { get; }

        /// <summary>
        /// Quantity and UnitPrice are kept as decimals. PriceTableConditionSource turns both into
        /// text with decimal.ToString under the current culture.
        /// </summary>
        public decimal Quantity { get; }

        public decimal UnitPrice { get; }

        /// <summary>
        /// Reads the yardstick code as PriceTableCode. The column and null rules are repeated in
        /// the other two constructors, so a change to one rule has to be made in all three.
        /// </summary>
        public PriceTableConditionDeploymentEntity(Privizo.SQLite.DBEntities.YardstickConditionDeploymentDBEntity source)
        {
            this.PriceTableCode = source.YardstickCode ?? throw new ArgumentNullException();
            this.TargetPriceTableCode = source.TargetPriceTableCode ?? throw new ArgumentNullException();
            this.TargetStackType = GetTargetStackType(source.TargetPriceTableType);
            this.TargetConditionCode = source.TargetConditionCode ?? throw new ArgumentNullException();
            this.TargetConditionItemCode = source.TargetConditionItemCode ?? throw new ArgumentNullException();
            this.TextInputValue = source.TextInputValue ?? string.Empty;
            this.BasicUnitPriceCode = source.BasicUnitPriceCode ?? string.Empty;
            this.Name = source.Name ?? string.Empty;
            this.StandardName = source.StandardName ?? string.Empty;
            this.Unit = source.Unit ?? string.Empty;
            this.Quantity = source.Quantity;
            this.UnitPrice = source.UnitPrice;
        }

        /// <summary>
        /// Same mapping as the yardstick constructor, with the machine operation code as
        /// PriceTableCode.
        /// </summary>
        public PriceTableConditionDeploymentEntity(Privizo.SQLite.DBEntities.MachineOperationConditionDeploymentDBEntity source)
        {
            this.PriceTableCode = source.MachineOperationCode ?? throw new ArgumentNullException();
            this.TargetPriceTableCode = source.TargetPriceTableCode ?? throw new ArgumentNullException();
            this.TargetStackType = GetTargetStackType(source.TargetPriceTableType);
            this.TargetConditionCode = source.TargetConditionCode ?? throw new ArgumentNullException();
            this.TargetConditionItemCode = source.TargetConditionItemCode ?? throw new ArgumentNullException();
            this.TextInputValue = source.TextInputValue ?? string.Empty;
            this.BasicUnitPriceCode = source.BasicUnitPriceCode ?? string.Empty;
            this.Name = source.Name ?? string.Empty;
            this.StandardName = source.StandardName ?? string.Empty;
            this.Unit = source.Unit ?? string.Empty;
            this.Quantity = source.Quantity;
            this.UnitPrice = source.UnitPrice;
        }

        /// <summary>
        /// Same mapping as the yardstick constructor, with the construction package code as
        /// PriceTableCode.
        /// </summary>
        public PriceTableConditionDeploymentEntity(Privizo.SQLite.DBEntities.ConstructionPackageConditionDeploymentDBEntity source)
        {
            this.PriceTableCode = source.ConstructionPackageCode ?? throw new ArgumentNullException();
            this.TargetPriceTableCode = source.TargetPriceTableCode ?? throw new ArgumentNullException();
            this.TargetStackType = GetTargetStackType(source.TargetPriceTableType);
            this.TargetConditionCode = source.TargetConditionCode ?? throw new ArgumentNullException();
            this.TargetConditionItemCode = source.TargetConditionItemCode ?? throw new ArgumentNullException();
            this.TextInputValue = source.TextInputValue ?? string.Empty;
            this.BasicUnitPriceCode = source.BasicUnitPriceCode ?? string.Empty;
            this.Name = source.Name ?? string.Empty;
            this.StandardName = source.StandardName ?? string.Empty;
            this.Unit = source.Unit ?? string.Empty;
            this.Quantity = source.Quantity;
            this.UnitPrice = source.UnitPrice;
        }

        /// <summary>
        /// Maps "1" to Yardstick, "2" to MachineOperation and "3" to ConstructionPackage. The match
        /// is exact, so null, empty or padded values such as " 1" fall through to None.
        /// </summary>
        private static StackType GetTargetStackType(string targetType)
        {
            switch (targetType)
            {
                case "1":
                    return StackType.Yardstick;
                case "2":
                    return StackType.MachineOperation;
                case "3":
                    return StackType.ConstructionPackage;
                default:
                    return StackType.None;
            }
        }
    }
}
