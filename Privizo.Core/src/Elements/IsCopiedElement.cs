/*
 * Flags whether an item was copied, accepting an int or a bool at construction.
 */
namespace Privizo.Core.Elements
{
    public class IsCopiedElement : BoolValueBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public IsCopiedElement()
        {
        }

        public IsCopiedElement(int value) : base(value)
        {
        }

        public IsCopiedElement(bool value) : base(value)
        {
        }
    }
}
