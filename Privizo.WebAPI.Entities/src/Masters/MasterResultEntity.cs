/*
 * Wraps the unit rows; the list is null until it is assigned.
 */
using System.Collections.Generic;

namespace Privizo.WebAPI.Entities.Masters
{
    public class MasterResultEntity
    {
        public IList<UnitEntity> Units { get; set; }
    }
}
