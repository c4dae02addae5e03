/*
 * Reads the correction input value rows from the correction database file that CorrectionDBFile
 * picks by year, month and revision, the same file type the other correction libraries open.
 * BaseDBLibrary owns the connection, and Select lends it to a new CorrectionInputValueDao on each
 * call. Because BaseDBLibrary is disposable, a caller can scope this library with using, as
 * ExpenseKindDBLibrary does with its own libraries.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 「補正係数値」DBライブラリ
    /// Libraries to manipulate the 「Correction Input Value」 database.
    /// </summary>
    public sealed class CorrectionInputValueDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// コンストラクタ
        /// Constructor.
        /// </summary>
        /// <param name="correctionYear">补正年份 补正 year.</param>
        /// <param name="correctionMonth">补正月账 补正 month.</param>
        /// <param name="correctionRevision">补正修正 补正 revision.</param>
        public CorrectionInputValueDBLibrary (string correctionYear
            , string correctionMonth
            , short correctionRevision
            )
            : base (new CorrectionDBFile (
                correctionYear: correctionYear, correctionMonth: correctionMonth
                , correctionRevision: correctionRevision
                ).DatabaseFilePath
                )
        { }

        /// <summary>
        /// リストの取得.
        /// Select list.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<CorrectionInputValueDBEntity> Select ()
        {
            var dao = new CorrectionInputValueDao (this.Connection);
            // The sequence the DAO produces is returned as is, with no filtering or ordering added
            // here.
            return dao.SelectList ();
        }
    }
}
