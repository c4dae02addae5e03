/*
 * Collects the rows, condition entries and branch-number entries of one grid section. The
 * constructor copies each sequence into a new list, or keeps null. Each Add method rebuilds its
 * list as the old items plus the new one and then swaps it in, so a sequence a caller already took
 * from a property is never changed underneath it.
 */
using System.Collections.Generic;
using XMLParserLibrary.Interfaces;

namespace XMLParserLibrary.Entities
{
    public class GridContentsEntity
    {
        public GridContentsEntity(
            IEnumerable<IGridContentsCoreEntity> gridContentsCoreEntities
            , IEnumerable<PDFConditionEntity> conditionEntities
            , IEnumerable<BranchNumberEntity> branchNumbersEntities
            )
        {
            GridContentsCoreEntities =
                gridContentsCoreEntities == null ? null : new List<IGridContentsCoreEntity>(gridContentsCoreEntities);
            ConditionEntities = conditionEntities == null ? null : new List<PDFConditionEntity>(conditionEntities);
            BranchNumbersEntities = branchNumbersEntities == null ? null : new List<BranchNumberEntity>(branchNumbersEntities);
        }
        public IEnumerable<IGridContentsCoreEntity> GridContentsCoreEntities { get; internal set; }
        public IEnumerable<PDFConditionEntity> ConditionEntities { get; set; }
        public IEnumerable<BranchNumberEntity> BranchNumbersEntities { get; internal set; }

        /// <summary>
        /// GridContentsCoreEntities must be non-null here, because List.AddRange throws
        /// ArgumentNullException on null; an entity built with a null sequence therefore cannot be
        /// added to. Each call copies the whole list, so n adds cost O(n²) element copies. The two
        /// methods below follow the same rules.
        /// </summary>
        public void AddGridContentsCoreElements(IGridContentsCoreEntity gridContentsCoreElement)
        {
            var list = new List<IGridContentsCoreEntity>();
            list.AddRange(GridContentsCoreEntities);
            list.Add(gridContentsCoreElement);
            GridContentsCoreEntities = list;
        }
        public void AddConditionElements(PDFConditionEntity conditionElement)
        {
            var list = new List<PDFConditionEntity>();
            list.AddRange(ConditionEntities);
            list.Add(conditionElement);
            ConditionEntities = list;
        }
        public void AddBranchNumbersElements(BranchNumberEntity branchNumbersElement)
        {
            var list = new List<BranchNumberEntity>();
            list.AddRange(BranchNumbersEntities);
            list.Add(branchNumbersElement);
            BranchNumbersEntities = list;
        }
    }
}
