/*
 * Row of M_OriginalPriceTables in a user store (Entity Framework).
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Privizo.SQLite.CodeFirst.DBEntities.Bases;
using Privizo.SQLite.DBEntities;
using Privizo.Types;

namespace Privizo.SQLite.CodeFirst.DBEntities
{
    /// <summary>
    /// Maps one row of M_OriginalPriceTables, a user's own price table keyed by PriceTableCode.
    /// ElementType decides the row's kind through IsYardstick, IsMachineOperation and
    /// IsConstructionPackage. The To methods copy the shared columns into a yardstick, yardstick
    /// unit price table, machine operation or construction package entity, and none of them checks
    /// ElementType. The caller therefore has to test the kind first and pick the matching
    /// conversion; PriceRoundFormula is carried by none of them.
    /// </summary>
    [Table("M_OriginalPriceTables")]
    public class OriginalPriceTableDBEntity : BaseDBEntity
    {
        [Key]
        [Column(Order = 0)]
        public string PriceTableCode { get; set; }

        public string PriceTableDisplayCode { get; set; }

        public string PriceTableName { get; set; }

        public string PriceTableStandardName { get; set; }

        public short PriceTableType { get; set; }

        /// <summary>
        /// Stored as a short; each Is property compares it with a PriceTableElementType member cast
        /// to short.
        /// </summary>
        public short ElementType { get; set; }

        /// <summary>Whether the row is a yardstick (own or special); ElementType holds the number of a PriceTableElementType.</summary>
        public bool IsYardstick => ElementType == (short)PriceTableElementType.OriginalYardstick || ElementType == (short)PriceTableElementType.SpecialYardstick;

        /// <summary>
        /// True for either the own or the special machine operation element type, in the same way
        /// IsYardstick works for yardsticks.
        /// </summary>
        public bool IsMachineOperation => ElementType == (short)PriceTableElementType.OriginalMachineOperation || ElementType == (short)PriceTableElementType.SpecialMachineOperation;

        /// <summary>
        /// Same test for construction packages. A row whose ElementType matches none of the six
        /// members tested is false for all three properties.
        /// </summary>
        public bool IsConstructionPackage => ElementType == (short)PriceTableElementType.OriginalConstructionPackage || ElementType == (short)PriceTableElementType.SpecialConstructionPackage;

        /// <summary>
        /// Copied as UnitFormula into yardsticks and machine operations, but as Unit into
        /// construction packages and yardstick unit price tables.
        /// </summary>
        public string Unit { get; set; }

        public string UnitPriceRoundFormula { get; set; }

        public string PriceRoundFormula { get; set; }

        public string QuantitySurveyFormula { get; set; }

        public DateTime UpdateDate { get; set; }

        public string Remarks { get; set; }

        public long DisplayOrder { get; set; }

        /// <summary>
        /// Copies code, display code, names, price table type, unit, unit price rounding, update
        /// date, remarks and display order. QuantitySurveyFormula is not carried here; it goes to
        /// the yardstick's unit price table instead.
        /// </summary>
        public YardstickDBEntity ToYardstick()
        {
            return new YardstickDBEntity
            {
                YardstickCode = this.PriceTableCode,
                YardstickDisplayCode = this.PriceTableDisplayCode,
                YardstickName = this.PriceTableName,
                YardstickStandardName = this.PriceTableStandardName,
                PriceTableType = this.PriceTableType,
                UnitFormula = this.Unit,
                UnitPriceRoundFormula = this.UnitPriceRoundFormula,
                UpdateDate = this.UpdateDate,
                Remarks = this.Remarks,
                DisplayOrder = this.DisplayOrder,
            };
        }

        /// <summary>
        /// Gives only the code, name, quantity survey formula and unit. The price table name fills
        /// UnitPriceTableName.
        /// </summary>
        public YardstickUnitPriceTableDBEntity ToYardstickPriceTable()
        {
            return new YardstickUnitPriceTableDBEntity
            {
                YardstickCode = this.PriceTableCode,
                UnitPriceTableName = this.PriceTableName,
                QuantitySurveyFormula = this.QuantitySurveyFormula,
                Unit = this.Unit,
            };
        }

        /// <summary>
        /// Like ToYardstick but also carries QuantitySurveyFormula, since a machine operation has
        /// no separate unit price table entity here.
        /// </summary>
        public MachineOperationDBEntity ToMachineOperation()
        {
            return new MachineOperationDBEntity
            {
                MachineOperationCode = this.PriceTableCode,
                MachineOperationDisplayCode = this.PriceTableDisplayCode,
                MachineOperationName = this.PriceTableName,
                MachineOperationStandardName = this.PriceTableStandardName,
                PriceTableType = this.PriceTableType,
                QuantitySurveyFormula = this.QuantitySurveyFormula,
                UnitFormula = this.Unit,
                UnitPriceRoundFormula = this.UnitPriceRoundFormula,
                UpdateDate = this.UpdateDate,
                Remarks = this.Remarks,
                DisplayOrder = this.DisplayOrder,
            };
        }

        /// <summary>
        /// Carries no PriceTableType or QuantitySurveyFormula, and puts the unit in Unit rather
        /// than in a formula field.
        /// </summary>
        public ConstructionPackageDBEntity ToConstructionPackage()
        {
            return new ConstructionPackageDBEntity
            {
                ConstructionPackageCode = this.PriceTableCode,
                ConstructionPackageDisplayCode = this.PriceTableDisplayCode,
                ConstructionPackageName = this.PriceTableName,
                ConstructionPackageStandardName = this.PriceTableStandardName,
                Unit = this.Unit,
                UnitPriceRoundFormula = this.UnitPriceRoundFormula,
                UpdateDate = this.UpdateDate,
                Remarks = this.Remarks,
                DisplayOrder = this.DisplayOrder,
            };
        }
    }
}
