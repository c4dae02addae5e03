/*
 * Bundles a grid's line entities with its condition entities and branch-number entities, each kept
 * as the sequence passed to the constructor.
 */
using System.Collections.Generic;

namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Entities
{
    /// <summary>
    /// 横浜市土木一式工事：グリッド内容用エンティティ
    /// </summary>
    class MimenixDobokuGridContentsEntity
    {
        /// <summary>
        /// グリッド内容のコア構造体
        /// </summary>
        internal IEnumerable<MimenixDobokuGridContentsCoreEntity> GridContentsCoreElements { get; set; }

        /// <summary>
        /// グリッド条件
        /// </summary>
        internal IEnumerable<MimenixDobokuConditionEntity> ConditionElements { get; private set; }

        /// <summary>
        /// 枝版
        /// </summary>
        internal IEnumerable<MimenixDobokuBranchNumberEntity> BranchNumbersElements { get; private set; }

        internal MimenixDobokuGridContentsEntity(
            IEnumerable<MimenixDobokuGridContentsCoreEntity> gridContentsCoreElements,
            IEnumerable<MimenixDobokuConditionEntity> conditionElements,
            IEnumerable<MimenixDobokuBranchNumberEntity> branchNumbersElements
        )
        {
            // GridContentsCoreElements is the only property here with a non-private setter. Code
            // holding the entity can replace the grid lines after construction, while conditions
            // and branch numbers stay fixed.
            this.GridContentsCoreElements = gridContentsCoreElements;
            this.ConditionElements = conditionElements;
            this.BranchNumbersElements = branchNumbersElements;
        }
    }
}
