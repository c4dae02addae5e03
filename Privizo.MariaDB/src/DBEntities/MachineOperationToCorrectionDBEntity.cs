/*
 * Links a machine operation to a correction code, with a 16-bit default setting and a string
 * default value.
 */
using Privizo.MariaDB.DBEntities.Bases;
using System;

namespace Privizo.MariaDB.DBEntities
{
    public class MachineOperationToCorrectionDBEntity : BaseDBEntity
    {
        public String MachineOperationYear { get; set; }
        public String MachineOperationMonth { get; set; }
        public Int16 MachineOperationRevision { get; set; }
        public String MachineOperationOrdererCategoryCode { get; set; }
        public String MachineOperationStandardCategoryCode { get; set; }
        public String MachineOperationCode { get; set; }
        public String CorrectionCode { get; set; }
        /// <summary>
        /// DefaultSetting is numeric and its value is text, so the value's meaning is not fixed by
        /// this class.
        /// </summary>
        public Int16 DefaultSetting { get; set; }
        public String DefaultSettingValue { get; set; }

        public MachineOperationToCorrectionDBEntity() : base() { }
    }
}
