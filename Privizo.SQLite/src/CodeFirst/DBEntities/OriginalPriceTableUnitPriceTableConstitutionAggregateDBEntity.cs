/*
 * Row of M_OriginalPriceTableUnitPriceTableConstitutionAggregates in a user store (Entity Framework).
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Privizo.SQLite.CodeFirst.DBEntities.Bases;
using Privizo.SQLite.DBEntities;

namespace Privizo.SQLite.CodeFirst.DBEntities
{
    /// <summary>
    /// Maps one row of M_OriginalPriceTableUnitPriceTableConstitutionAggregates, keyed by price
    /// table code, aggregate sequence and constitution sequence. Because of this key, one
    /// constitution sequence can appear under several aggregates. ToYardstick and
    /// ToMachineOperation copy the three key values across, and the price table code becomes the
    /// target entity's own code.
    /// </summary>
    [Table("M_OriginalPriceTableUnitPriceTableConstitutionAggregates")]
    public class OriginalPriceTableUnitPriceTableConstitutionAggregateDBEntity : BaseDBEntity
    {
        [Key]
        [Column(Order = 0)]
        public string PriceTableCode { get; set; }

        /// <summary>
        /// Both sequence numbers are assigned in code; DatabaseGeneratedOption.None stops Entity
        /// Framework from expecting the store to generate them.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [Column(Order = 1)]
        public short ConstitutionAggregateSequence { get; set; }

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [Column(Order = 2)]
        public short ConstitutionSequence { get; set; }

        public YardstickUnitPriceTableConstitutionAggregateDBEntity ToYardstick()
        {
            return new YardstickUnitPriceTableConstitutionAggregateDBEntity { YardstickCode = this.PriceTableCode, ConstitutionAggregateSequence = this.ConstitutionAggregateSequence, ConstitutionSequence = this.ConstitutionSequence };
        }

        /// <summary>
        /// Carries the same three values as ToYardstick; only the name of the code field differs.
        /// </summary>
        public MachineOperationUnitPriceTableConstitutionAggregateDBEntity ToMachineOperation()
        {
            return new MachineOperationUnitPriceTableConstitutionAggregateDBEntity { MachineOperationCode = this.PriceTableCode, ConstitutionAggregateSequence = this.ConstitutionAggregateSequence, ConstitutionSequence = this.ConstitutionSequence };
        }
    }
}
