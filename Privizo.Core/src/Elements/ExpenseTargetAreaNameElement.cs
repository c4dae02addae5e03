/*
 * Holds an expense target area display name as a plain string, with no null or length checks here.
 */
namespace Privizo.Core.Elements
{
    // 区分[DataBase用]
    // 表示名
    public sealed class ExpenseTargetAreaNameElement : StringValueBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public ExpenseTargetAreaNameElement()
        {
        }

        public ExpenseTargetAreaNameElement(string value) : base(value)
        {
        }
    }
}
