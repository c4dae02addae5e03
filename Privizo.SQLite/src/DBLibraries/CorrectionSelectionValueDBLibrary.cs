/*
 * Lists the correction selection values stored in the correction database for one year, month and
 * revision. The constructor builds the file path with CorrectionDBFile and passes it to
 * BaseDBLibrary. Select then creates a CorrectionSelectionValueDao on the inherited connection and
 * returns every row it yields.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 「補正選択肢値」DBライブラリ
    /// Libraries to manipulate the 「Correction Selection Value」 database.
    /// </summary>
    public sealed class CorrectionSelectionValueDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// コンストラクタ
        /// Constructor.
        /// </summary>
        /// <param name="correctionYear">补正年份 补正 year.</param>
        /// <param name="correctionMonth">补正月账 补正 month.</param>
        /// <param name="correctionRevision">补正修正 补正 revision.</param>
        public CorrectionSelectionValueDBLibrary (string correctionYear
            , string correctionMonth
            , short correctionRevision
            )
            : base (
                new CorrectionDBFile (correctionYear: correctionYear, correctionMonth: correctionMonth
                , correctionRevision: correctionRevision
                ).DatabaseFilePath
                )
        { }

        /// <summary>
        /// リストの取得.
        /// Select list.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<CorrectionSelectionValueDBEntity> Select ()
        {
            // The DAO is created per call and not kept, so the library carries no state beyond the
            // base connection and Select may be called repeatedly.
            var dao = new CorrectionSelectionValueDao (this.Connection);
            return dao.SelectList ();
        }
    }
}
