/*
 * Reads, replaces and deletes the single price table kind row that is keyed by year, month,
 * revision and orderer category. Both write paths go through Execute. Execute turns any exception
 * into a message on the returned ModelResult, so callers check the result instead of catching.
 */
using System;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 代価表種類（代価表に使う歩掛・施工パッケージの版）登録のモデル
    /// </summary>
    public class RegistrationPriceTableKindModel
    {
        public PriceTableKindDBEntity GetPriceTableKind(string year, string month, short revision, string ordererCategoryCode)
        {
            return ModelHelper.Read(connection => new PriceTableKindDao(connection).Select(year, month, revision, ordererCategoryCode));
        }

        /// <summary>
        /// Deletes any row with the entity's four key values and then inserts the entity. The same
        /// call therefore registers a new kind or overwrites an existing one.
        /// </summary>
        public ModelResult EntryPriceTableKind(PriceTableKindDBEntity entity)
        {
            return Execute(dao =>
            {
                dao.Delete(entity.PriceTableYear, entity.PriceTableMonth, entity.PriceTableRevision, entity.PriceTableOrdererCategoryCode);
                dao.Insert(entity);
            });
        }

        /// <summary>
        /// Removes only the price table kind row for these four keys.
        /// </summary>
        public ModelResult DeletePriceTableYears(string year, string month, short revision, string ordererCategoryCode)
        {
            return Execute(dao => dao.Delete(year, month, revision, ordererCategoryCode));
        }

        /// <summary>
        /// Any exception from the DAO or from ModelHelper.Write is caught and its message is added
        /// to the result. Nothing is added when no exception is thrown.
        /// </summary>
        private static ModelResult Execute(Action<PriceTableKindDao> action)
        {
            var result = new ModelResult();
            try
            {
                ModelHelper.Write((connection, transaction) => action(new PriceTableKindDao(connection)));
            }
            catch (Exception ex)
            {
                result.Add(ex.Message);
            }
            return result;
        }
    }
}
