/*
 * Maintains the tree that arranges user-defined basic unit prices under categories in the original
 * basic unit price database file. Each row is a node with a parent node, an element type, a
 * category or basic unit price code, and a display order. Creating the table also seeds one
 * top-level category node per aggregate passed in. The other methods update nodes, send given
 * basic unit prices back to parent node 0, and read or delete nodes, all through
 * OriginalBasicUnitPriceHierarchyDao on the shared Connection.
 */
using System.Collections.Generic;
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using System.Data.SQLite;

namespace Privizo.SQLite.DBLibraries
{
    public sealed class OriginalBasicUnitPriceHierarchyDBLibrary : BaseDBLibrary
    {

        public OriginalBasicUnitPriceHierarchyDBLibrary() : base(OriginalBasicUnitPriceDBFile.DatabaseFilePath) { }
        public OriginalBasicUnitPriceHierarchyDBLibrary(SQLiteConnection connection) : base(connection) { }

        /// <summary>
        /// ノードの最大値(ツリー構造の末端部分のIDに当たるが、上部構造も共通に含む)
        /// </summary>
        /// <returns></returns>
        public int GetMaxNode()
        {
            var dao = new OriginalBasicUnitPriceHierarchyDao(Connection);
            return dao.GetMaxNode();
        }

        /// <summary>
        /// 上水道、工業用水道など工法区分以上の構造用のデータを含む基本単価階層テーブルの作成
        /// </summary>
        /// <param name="aggregates"></param>
        public void CreateTable(IEnumerable<BasicUnitPriceAggregateDBEntity> aggregates)
        {
            var dao = new OriginalBasicUnitPriceHierarchyDao(Connection);
            // The table has to exist before the seed rows are inserted, so the dao's CreateTable
            // runs first and RegistDefaultHierarchy runs second.
            dao.CreateTable();
            RegistDefaultHierarchy(aggregates);
        }

        /// <summary>
        /// 基本単価表と紐づけるためのテーブルの初期状態を登録する
        /// </summary>
        /// <param name="registData"></param>
        public void Regist(IEnumerable<BasicUnitPriceHierarchyDBEntity> registData)
        {
            var dao = new OriginalBasicUnitPriceHierarchyDao(Connection);
            dao.Regist(registData);
        }

        /// <summary>
        /// 基本単価表と紐づいていない工法区分の登録
        /// </summary>
        /// <param name="aggregates"></param>
        private void RegistDefaultHierarchy(IEnumerable<BasicUnitPriceAggregateDBEntity> aggregates)
        {

            // Aggregates are not deduplicated. Two aggregates with the same category code give two
            // nodes, and an empty sequence leads to Regist being called with an empty list.
            var registData = new List<BasicUnitPriceHierarchyDBEntity>();
            foreach (var aggregate in aggregates)
            {
                // Node and DisplayOrder both use the list's count plus 1, so they start at 1 and
                // rise by one per aggregate in input order. For example, three aggregates become
                // nodes 1, 2 and 3 with display orders 1, 2 and 3. ParentNode 0 puts every seeded
                // category at the top level, the same value that UpdateFromDBEntity uses.
                // BasicUnitPriceCode stays null because these are category nodes.
                var hierarchy = new BasicUnitPriceHierarchyDBEntity()
                {
                    Node = registData.Count + 1,
                    ParentNode = 0,
                    ElementType = (short)BasicUnitPriceHierarchyDBEntity.ElementTypes.Category,
                    CategoryCode = aggregate.BasicUnitPriceAggregateCategoryCode,
                    CategoryName = aggregate.BasicUnitPriceAggregateCategoryName,
                    BasicUnitPriceCode = null,
                    DisplayOrder = registData.Count + 1,
                };
                registData.Add(hierarchy);
            }

            Regist(registData);
        }

        /// <summary>
        /// 基本単価階層を更新
        /// </summary>
        /// <param name="updateData"></param>
        public void UpdateRecord(IEnumerable<BasicUnitPriceHierarchyDBEntity> updateData)
        {
            var dao = new OriginalBasicUnitPriceHierarchyDao(Connection);
            dao.UpdateRecord(updateData);
        }

        /// <summary>
        /// 指定の基本単価表のIDが紐付いているレコードがあれば、根の階層に戻す
        /// </summary>
        /// <param name="updateData"></param>
        public void UpdateFromDBEntity(IEnumerable<OriginalBasicUnitPriceDBEntity> updateData)
        {
            var hierarchyData = new List<BasicUnitPriceHierarchyDBEntity>();
            foreach (var update in updateData)
            {
                // Every listed basic unit price is moved to parent node 0, whatever parent it had
                // before.
                var parentNode = 0;
                // Only ParentNode and BasicUnitPriceCode are set. Node, ElementType, the category
                // fields and DisplayOrder keep their defaults, and the dao decides which columns
                // the update writes.
                var data = new BasicUnitPriceHierarchyDBEntity()
                {
                    ParentNode = parentNode,
                    BasicUnitPriceCode = update.BasicUnitPriceCode,
                };
                hierarchyData.Add(data);
            }

            var dao = new OriginalBasicUnitPriceHierarchyDao(Connection);
            dao.UpdateRecord(hierarchyData);
        }

        /// <summary>
        /// 指定の基本単価に紐づく基本単価階層を検索
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="elementType"></param>
        /// <returns></returns>
        public IEnumerable<BasicUnitPriceHierarchyDBEntity> Select(long parentNode, short elementType)
        {
            var dao = new OriginalBasicUnitPriceHierarchyDao(Connection);
            // Both parentNode and elementType are passed to the dao, so the children of one node
            // can be requested one element type at a time, such as only categories.
            return dao.SelectList(parentNode, elementType);
        }

        /// <summary>
        /// すべての基本単価に紐づく基本単価階層をリストで返す
        /// </summary>
        /// <returns></returns>
        public IEnumerable<BasicUnitPriceHierarchyDBEntity> SelectAll()
        {
            var dao = new OriginalBasicUnitPriceHierarchyDao(Connection);
            return dao.SelectAll();
        }

        /// <summary>
        /// カテゴリコードで基本単価階層を検索
        /// </summary>
        /// <param name="categoryCode"></param>
        /// <returns></returns>
        public BasicUnitPriceHierarchyDBEntity SelectFromCategoryCode(string categoryCode)
        {
            var dao = new OriginalBasicUnitPriceHierarchyDao(Connection);
            return dao.SelectFromCategoryCode(categoryCode);
        }

        /// <summary>
        /// 指定基本単価識別コードリストのレコードを削除
        /// </summary>
        /// <param name="deleteCodeList"></param>
        public void DeleteRecord(IEnumerable<string> deleteCodeList)
        {
            var dao = new OriginalBasicUnitPriceHierarchyDao(Connection);
            // Deletion goes through Chunks with SqlParamMaxCount and calls the dao once per batch,
            // in the same way as the basic unit price library's DeleteRecord.
            foreach (var chunkOrdererList in Chunks(deleteCodeList, SqlParamMaxCount))
                dao.DeleteRecord(chunkOrdererList);
        }


    }
}
