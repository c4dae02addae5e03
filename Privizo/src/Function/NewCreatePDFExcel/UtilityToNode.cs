/*
 * Helpers for placing parsed statement data in the estimate. They pick the leaf rows of a
 * level-ordered breakdown list, choose the expense target area that matches a stack by name, and
 * choose the two stack areas a new stack belongs to. Each search falls back in a fixed order when
 * no direct match is found.
 */
using System.Linq;
using System.Collections.Generic;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Managers;
using XMLParserLibrary.Entities;
using System;
using Privizo.Core.Elements;

namespace Privizo.Function.NewCreatePDFExcel
{
    /// <summary>
    /// pdfから取り出した情報をスタックノードに登録する
    /// Nodeのリストを返す
    /// </summary>
    public static class UtilityToNode
    {
        /// <summary>
        /// 内訳書から取得した情報を再帰状態で一番深いところにある情報を取得する
        /// </summary>
        /// <param name="uchiwakeEntitys">内訳書エンティティ</param>
        /// <returns>葉ノードの内訳書エンティティを返す</returns>
        public static IEnumerable<UchiwakeEntity> RecursionGetLeafNode(List<UchiwakeEntity> uchiwakeEntitys)
        {
            // A row is a leaf when the next row is at the same or a shallower level, and the last
            // row always is; levels 1, 2, 2, 1, 2 give the rows at positions 1, 2 and 4, counting
            // from 0. Input order is kept, and an empty list gives an empty result.
            var uchiwakeEntityLeafNodes = new List<UchiwakeEntity>();
            for (var i = 0; i < uchiwakeEntitys.Count(); i++)
            {
                if (i + 1 < uchiwakeEntitys.Count())
                {
                    if (uchiwakeEntitys[i].Level >= uchiwakeEntitys[i + 1].Level)
                    {
                        uchiwakeEntityLeafNodes.Add(uchiwakeEntitys[i]);
                    }
                }
                else
                {
                    uchiwakeEntityLeafNodes.Add(uchiwakeEntitys[i]);
                }
            }
            return uchiwakeEntityLeafNodes;
        }

        /// <summary>
        /// 対象となる経費割合エリアを探します
        /// </summary>
        /// <param name="construction">構築エンティティ</param>
        /// <param name="stackName">スタックエンティティ名</param>
        /// <param name="expenseAreaInformations">経費割合エリアエンティティ</param>
        /// <returns></returns>
        public static ExpenseTargetAreaEntity FindExpenseTargetArea(ConstructionEntity construction, string stackName, IEnumerable<string> expenseAreaInformations)
        {
            // A match means the stack name or any of the area strings contains the area's name.
            // Names are tried on every area before any alias, so a name match on a later area wins
            // over an alias match on an earlier one.
            var expenseTargetArea = construction.Expense.ExpenseTargetAreas.FirstOrDefault(n => stackName.Contains(n.ExpenseTargetAreaName) || expenseAreaInformations.Any(x => x.Contains(n.ExpenseTargetAreaName)));
            if (expenseTargetArea == null)
            {
                expenseTargetArea = construction.Expense.ExpenseTargetAreas.FirstOrDefault(n => stackName.Contains(n.ExpenseTargetAreaNameAlias) || expenseAreaInformations.Any(x => x.Contains(n.ExpenseTargetAreaNameAlias)));
            }
            if (expenseTargetArea == null)
            {
                // With no name or alias match the first area is taken, and this throws when the
                // construction has no expense target areas.
                expenseTargetArea = construction.Expense.ExpenseTargetAreas.First();
            }
            return expenseTargetArea;
        }

        /// <summary>
        /// スタック割合エリア1とスタック割合エリア2を探します
        /// </summary>
        /// <param name="stackManager">構築エンティティ</param>
        /// <param name="parentStackId">スタックの親のスタックID</param>
        /// <param name="stackAreaName">スタック割合名</param>
        /// <param name="isFloatStack">フロートスタックかどうか</param>
        /// <returns></returns>
        public static (StackAreaEntity StackArea1, StackAreaEntity StackArea2) FindStackArea(StackManager stackManager, StackIdElement parentStackId, string stackAreaName, bool isFloatStack)
        {
            StackAreaEntity stackArea1;
            StackAreaEntity stackArea2;

            //スタックエンティティ情報の取得
            var parentStackEntity = (isFloatStack ? stackManager.Construction.PDFFloatedStackNodes : stackManager.Construction.StackNodes).GetStack(parentStackId) as BranchStackEntity;

            //名前でスタック割合エリア検索
            var foundArea = stackManager.Construction.Expense.StackAreas.FirstOrDefault(n => n.StackAreaName.Value == stackAreaName);

            // The parent is looked up in the floated nodes or in the main tree, matching where the
            // stack will be added; anything that is not a branch comes back null and falls through
            // to the name search. A non-root branch parent always passes down its first area. The
            // named area becomes the second area only when it sits directly under that first area;
            // otherwise the parent's second area is kept.
            if (parentStackEntity != null && parentStackEntity.StackType.Value != Types.StackType.Root)
            {
                stackArea1 = parentStackEntity.StackArea1;

                //割合エリア１の子なら見つかったエリアを2に,ちがうなら親の割合エリア2を2に
                stackArea2 = foundArea != null && foundArea.ParentNode.Value == stackArea1.Node.Value ? foundArea : parentStackEntity.StackArea2;
            }
            else if (foundArea != null)
            {
                // A found area whose parent node is 0 is top-level, so it becomes the first area
                // and the second is empty. A nested area becomes the second area under its parent,
                // which is found by node number; First throws if no such parent exists.
                if (foundArea.ParentNode.Value == 0)
                {
                    //ROOT
                    stackArea1 = foundArea;
                    stackArea2 = StackAreaEntity.Empty;
                }
                else
                {
                    //同じ割合エリアの1/2
                    stackArea1 = stackManager.Construction.Expense.StackAreas.Where(n => n.Node.Value == foundArea.ParentNode.Value).First();
                    stackArea2 = foundArea;
                }
            }
            else
            {
                // With no usable parent and no area of that name, the stack goes to the direct
                // construction cost area with an empty second area.
                stackArea1 = stackManager.Construction.Expense.DirectConstructionCostStackArea;
                stackArea2 = StackAreaEntity.Empty;
            }

            return (stackArea1, stackArea2);
        }

    }
}
