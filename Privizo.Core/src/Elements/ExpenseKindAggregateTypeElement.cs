/*
 * Holds an ExpenseKindAggregateType that only the class itself can set, and writes it out as its
 * number.
 */
using Privizo.Types;
using System;

namespace Privizo.Core.Elements
{

    // 区分[DataBase用]
    // ExpenseKindAggregateTypeElement
    public class ExpenseKindAggregateTypeElement : BaseElement
    {
        public ExpenseKindAggregateType Value
        {
            get { return value; }
            private set { this.SetProperty(ref this.value, value); }
        }

        private ExpenseKindAggregateType value;

        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public ExpenseKindAggregateTypeElement(ExpenseKindAggregateType value)
        {
            Value = value;
        }

        public ExpenseKindAggregateTypeElement(int value)
        {
            // Enum.ToObject does not check that the number names a defined member, so any int is
            // kept as given.
            Value = (ExpenseKindAggregateType)Enum.ToObject(typeof(ExpenseKindAggregateType), value);
        }

        public override string ToString()
        {
            // Numeric text pairs with the int constructor: an element built from 3 prints "3".
            return ((int)Value).ToString();
        }
    }
}
