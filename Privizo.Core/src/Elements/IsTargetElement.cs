/*
 * Holds per-condition target flags and a read-only int-keyed map of them whose flags can still be
 * changed. TurnOffAll sets every flag to false directly, while CopyFrom hands each key's change to
 * UndoRedo.AddUndo as a do and undo pair.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Privizo.Core.UndoRedo;
namespace Privizo.Core.Elements
{
    public class IsTargetElement : BoolValueBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public IsTargetElement()
        {
        }

        public IsTargetElement(bool value) : base(value)
        {
        }
    }

    public class IsTargetElementDictionary : ReadOnlyDictionary<int, IsTargetElement>
    { 
        public IsTargetElementDictionary(IDictionary<int, IsTargetElement> dictionary) : base(dictionary) { }

        /// <summary>
        /// 全ての抽出条件を対象外にする処理
        /// </summary>
        public void TurnOffAll()
        {
            foreach (var isTargetElement in Values)
            {
                isTargetElement.Value = false;
            }
        }

        public void CopyFrom(IsTargetElementDictionary other)
        {
            // Each key here must exist in other, or the lookup on other throws when the action
            // runs.
            foreach (var kv in this)
            {
                // Captured at registration, whereas the value from other is read only when the
                // first action runs.
                var beforeValue = kv.Value.Value;
                UndoRedo.UndoRedo.AddUndo(
                    () => kv.Value.Value = other[kv.Key].Value,
                    () => kv.Value.Value = beforeValue
                );
            }
        }
    }
}
