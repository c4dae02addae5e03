/*
 * Holds one detail row of a round setting. It has nine category strings, Category01 to Category09,
 * and three groups of Int32 values for yen stop, significant digits and rounding. Each group has a
 * length and a method, and the yen stop and significant digits groups also have an Is value.
 */
using System;

namespace Privizo.WebAPI.Entities.RoundSettings
{
    public class RoundSettingDetailEntity : CommonColumnEntity
    {
        /// <summary>
        /// Same field as RoundSettingEntity.RoundSettingCode, so detail rows can be matched to
        /// their header by it.
        /// </summary>
        public string RoundSettingCode { get; set; }

        public string Category01 { get; set; }

        public string Category02 { get; set; }

        public string Category03 { get; set; }

        public string Category04 { get; set; }

        public string Category05 { get; set; }

        public string Category06 { get; set; }

        public string Category07 { get; set; }

        public string Category08 { get; set; }

        public string Category09 { get; set; }

        public Int32 IsYenStop { get; set; }

        public Int32 YenStopLength { get; set; }

        public Int32 YenStopMethod { get; set; }

        public Int32 IsSignificantDigits { get; set; }

        public Int32 SignificantDigitsLength { get; set; }

        public Int32 SignificantDigitsMethod { get; set; }

        public Int32 RoundLength { get; set; }

        public Int32 RoundMethod { get; set; }
    }
}
