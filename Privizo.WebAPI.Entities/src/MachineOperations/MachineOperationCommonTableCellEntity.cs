/*
 * Common table cell record holding a table code, a cell, an Int16 type and a value, sent by
 * MessagePack as an integer-keyed array.
 */
using MessagePack;
using System;

namespace Privizo.WebAPI.Entities.MachineOperations
{
    [MessagePackObject(false)]
    public class MachineOperationCommonTableCellEntity
    {
        /// <summary>
        /// Keys start at 5, so slots 0 to 4 are written as nil. Changing a key number moves the
        /// value to a different slot.
        /// </summary>
        [Key(5)]
        public string CommonTableCode { get; set; }

        [Key(6)]
        public string CommonTableCell { get; set; }

        [Key(7)]
        public Int16 CommonTableCellType { get; set; }

        [Key(8)]
        public string CommonTableCellValue { get; set; }
    }
}
