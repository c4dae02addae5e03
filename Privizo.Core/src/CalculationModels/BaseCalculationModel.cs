/*
 * Base for calculation models: HasError is true once Errors holds any entry, and Errors starts as
 * an empty sequence.
 */
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Core.CalculationModels
{
    public abstract class BaseCalculationModel
    {
        public bool HasError { get { return this.Errors.Count() != 0; } }

        public IEnumerable<string> Errors { get; private set; } = Enumerable.Empty<string>();

        public BaseCalculationModel() { }
    }
}
