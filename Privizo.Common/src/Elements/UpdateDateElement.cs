/*
 * Holds the update date and time as a DateTime through ValueBaseElement<DateTime>.
 */
using System;
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 更新日時です。
    /// </summary>
    public class UpdateDateElement : ValueBaseElement<DateTime>
    {
        public UpdateDateElement() { }
        public UpdateDateElement(DateTime value) : base(value) { }
    }
}
