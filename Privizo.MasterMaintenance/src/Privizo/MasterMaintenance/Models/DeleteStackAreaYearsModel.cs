/*
 * Deletes one stack area version row. The constructor fixes the year, month and revision, and
 * Execute passes them to StackAreaYearsDao.Delete inside ModelHelper.Write, so the object can be
 * built first and run later.
 */
using Privizo.MariaDB.Dao;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 積上領域年月の削除
    /// </summary>
    public class DeleteStackAreaYearsModel
    {
        private readonly string year;
        private readonly string month;
        private readonly short revision;

        public DeleteStackAreaYearsModel(string year, string month, short revision)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
        }

        public void Execute()
        {
            ModelHelper.Write((connection, transaction) => new StackAreaYearsDao(connection).Delete(year, month, revision));
        }
    }
}
