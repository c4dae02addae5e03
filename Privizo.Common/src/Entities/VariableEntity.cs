/*
 * Pairs a variable name with its value, both fixed at construction because the setters are
 * private.
 */
using Privizo.Elements;

namespace Privizo.Entities
{
    /// <summary>
    /// 変数名（例 "[A]"）とその値です。
    /// </summary>
    public class VariableEntity
    {
        public VariableElement Variable { get; private set; }
        public VariableValueElement VariableValue { get; private set; }

        public VariableEntity(VariableElement variable, VariableValueElement variableValue)
        {
            Variable = variable;
            VariableValue = variableValue;
        }

        /// <summary>
        /// Wraps the raw text in elements, so ("[A]", "3") gives a VariableElement "[A]" and a
        /// VariableValueElement "3".
        /// </summary>
        public VariableEntity(string variable, string variableValue)
            : this(new VariableElement(variable), new VariableValueElement(variableValue))
        {
        }
    }
}
