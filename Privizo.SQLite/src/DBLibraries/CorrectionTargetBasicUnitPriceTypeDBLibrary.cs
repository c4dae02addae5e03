/*
 * Reads correction target basic unit price types from the correction code database.
 * CorrectionCodeDBFile builds that path with no year, month or revision, so every instance opens
 * the same file.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 「補正対象歩掛種別」DBライブラリ
    /// Libraries to manipulate the 「Correction Target Basic Unit Price Type」 database.
    /// </summary>
    public class CorrectionTargetBasicUnitPriceTypeDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// コンストラクタ
        /// Constructor.
        /// </summary>
        public CorrectionTargetBasicUnitPriceTypeDBLibrary ()
            : base (new CorrectionCodeDBFile ().DatabaseFilePath)
        {
        }

        /// <summary>
        /// 補正対象歩掛種別一覧取得
        /// Select Correction Target Basic Unit Price Types.
        /// </summary>
        public IEnumerable<CorrectionTargetBasicUnitPriceTypeDBEntity> Select ()
        {
            // Unlike the correction libraries, this calls the DAO's Select rather than SelectList,
            // and it returns the result unchanged.
            CorrectionTargetBasicUnitPriceTypeDao dao = new CorrectionTargetBasicUnitPriceTypeDao (this.Connection);
            return dao.Select ();
        }
    }
}
