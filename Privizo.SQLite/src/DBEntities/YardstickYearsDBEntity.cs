/*
 * Holds a yardstick year, month and revision number, with year and month kept as strings.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class YardstickYearsDBEntity : BaseDBEntity
    {
        public string YardstickYear { get; set; }

        public string YardstickMonth { get; set; }

        public short YardstickRevision { get; set; }

        /// <summary>
        /// Empty constructor that lets a caller or mapper create the instance first and set its
        /// properties afterwards.
        /// </summary>
        public YardstickYearsDBEntity()
        {
        }

        public YardstickYearsDBEntity(string yardstickYear, string yardstickMonth, short yardstickRevision)
        {
            YardstickYear = yardstickYear;
            YardstickMonth = yardstickMonth;
            YardstickRevision = yardstickRevision;
        }
    }
}
