/*
 * Records one year, month and revision combination for machine loss data, with year and month as
 * strings and revision as a 16-bit integer.
 */
using Privizo.MariaDB.DBEntities.Bases;
using System;

namespace Privizo.MariaDB.DBEntities
{
    public class MachineLossYearsDBEntity : CommonColumnDBEntity
    {
        public String MachineLossYear { get; set; }
        public String MachineLossMonth { get; set; }
        public Int16 MachineLossRevision { get; set; }

        public MachineLossYearsDBEntity() : base() { }
    }
}
