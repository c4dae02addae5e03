/*
 * Bundles stack area hierarchy rows and stack area rows together; both lists stay null until they
 * are assigned.
 */
using System.Collections.Generic;

namespace Privizo.WebAPI.Entities.StackAreas
{
    public class StackAreaResultEntity
    {
        public IList<StackAreaHierarchyEntity> StackAreaHierarchies { get; set; }

        public IList<StackAreaEntity> StackAreas { get; set; }
    }
}
