/*
 * Links a machine operation's condition to a target price table and condition item. The row
 * carries the basic unit price code, name, standard, unit, quantity and unit price to deploy.
 */
using Privizo.MariaDB.DBEntities.Bases;
using System;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// 条件別代価テーブル整備マスタ<para />
    /// 2019/12/26時点<para />
    /// </summary>
    public class MachineOperationConditionDeploymentDBEntity : CommonColumnDBEntity
    {
        public String MachineOperationYear { get; set; }
        public String MachineOperationMonth { get; set; }
        public Int16 MachineOperationRevision { get; set; }
        public String MachineOperationOrdererCategoryCode { get; set; }
        public String MachineOperationStandardCategoryCode { get; set; }
        public String MachineOperationCode { get; set; }
        /// <summary>
        /// The four Target columns name the price table, its type, and the condition and item that
        /// the row applies to, all as strings.
        /// </summary>
        public String TargetPriceTableCode { get; set; }
        public String TargetPriceTableType { get; set; }
        public String TargetConditionCode { get; set; }
        public String TargetConditionItemCode { get; set; }
        public String TextInputValue { get; set; }
        public String BasicUnitPriceCode { get; set; }
        public String Name { get; set; }
        public String StandardName { get; set; }
        public String Unit { get; set; }
        /// <summary>
        /// Quantity and UnitPrice are Decimal, so base-10 amounts such as 0.1 are held exactly,
        /// unlike with binary floating types.
        /// </summary>
        public Decimal Quantity { get; set; }
        public Decimal UnitPrice { get; set; }

        public MachineOperationConditionDeploymentDBEntity() : base() { }
    }
}
