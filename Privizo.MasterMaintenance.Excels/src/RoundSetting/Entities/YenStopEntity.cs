/*
 * Yen-stop rule shared by every round-setting row type: an on/off flag, a length and a method,
 * stored independently, so length and method survive when the flag is off.
 */
using Privizo.Elements;

namespace Privizo.MasterMaintenance.Excels.RoundSetting.Entities
{
    /// <summary>
    /// 円止め
    /// </summary>
    public sealed class YenStopEntity
    {
        public IsYenStopElement IsYenStop { get; }

        public YenStopLengthElement YenStopLength { get; }

        public YenStopMethodElement YenStopMethod { get; }

        public YenStopEntity(IsYenStopElement isYenStop, YenStopLengthElement yenStopLength, YenStopMethodElement yenStopMethod)
        {
            IsYenStop = isYenStop;
            YenStopLength = yenStopLength;
            YenStopMethod = yenStopMethod;
        }
    }
}
