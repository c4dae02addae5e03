/*
 * Holds an int index; Initialize steps it through -1 so the reset to 0 is always a change.
 */
namespace Privizo.Core.Elements
{
    public  class IndexElement : IntValueBaseElement
    {
        public IndexElement(int value):base(value)
        {
        }

        public void Initialize()
        {
            Value = -1;
            Value = 0;
        }
    }
}
