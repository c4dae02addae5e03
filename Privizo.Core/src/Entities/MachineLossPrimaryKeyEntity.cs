/*
 * The key of one machine loss master: its period (year, month, revision) and its category. The
 * price-table calculator opens the machine loss details through it. It lives in Privizo.Entities,
 * where its callers look for it, but in Core, whose elements it holds.
 */
using Privizo.Core.Elements;

namespace Privizo.Entities
{
    public class MachineLossPrimaryKeyEntity
    {
        /// <summary>The period of the master.</summary>
        public class MachineLossYearsEntity
        {
            public MachineLossYearElement MachineLossYear { get; }
            public MachineLossMonthElement MachineLossMonth { get; }
            public MachineLossRevisionElement MachineLossRevision { get; }

            public MachineLossYearsEntity(MachineLossYearElement machineLossYear, MachineLossMonthElement machineLossMonth, MachineLossRevisionElement machineLossRevision)
            {
                MachineLossYear = machineLossYear;
                MachineLossMonth = machineLossMonth;
                MachineLossRevision = machineLossRevision;
            }
        }

        public MachineLossYearsEntity MachineLossYears { get; }
        public MachineLossCategoryCodeElement MachineLossCategoryCode { get; }

        public MachineLossPrimaryKeyEntity(MachineLossYearElement machineLossYear, MachineLossMonthElement machineLossMonth, MachineLossRevisionElement machineLossRevision,
            MachineLossCategoryCodeElement machineLossCategoryCode)
        {
            MachineLossYears = new MachineLossYearsEntity(machineLossYear, machineLossMonth, machineLossRevision);
            MachineLossCategoryCode = machineLossCategoryCode;
        }
    }
}
