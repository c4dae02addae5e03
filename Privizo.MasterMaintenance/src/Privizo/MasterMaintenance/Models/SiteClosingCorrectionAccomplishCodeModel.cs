/*
 * Returns every site closing correction accomplish code row, through a single ModelHelper.Read
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 現場閉所補正達成種別コードのモデル
    /// </summary>
    public class SiteClosingCorrectionAccomplishCodeModel
    {
        public List<SiteClosingCorrectionAccomplishCodeDBEntity> GetSiteClosingCorrectionAccomplishCodes()
        {
            return ModelHelper.Read(connection => new SiteClosingCorrectionAccomplishCodeDao(connection).Select());
        }
    }
}
