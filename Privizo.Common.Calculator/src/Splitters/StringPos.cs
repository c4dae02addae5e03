/*
 * Pairs a token's text with its position, the item type of Parser's token lists.
 */
namespace Privizo.Common.Calculator.Splitters
{
    public class StringPos
    {
        public string Str { get; }
        public int Pos { get; }

        public StringPos(string str, int pos)
        {
            this.Str = str;
            this.Pos = pos;
        }
    }
}
