/*
 * Turns a flat list of estimating conditions into one readable line per root condition. Roots are
 * conditions whose ParentNode is 0, and each root gathers every condition that shares its code.
 * The selected non-root conditions in each group are formatted by input type and joined with line
 * breaks, and each line also carries the selection factor of the last selected condition. The
 * result is fixed at construction in Items.
 */
using NLog;
using Prism.Mvvm;
using Privizo.Common;
using Privizo.Core.Entities;
using Privizo.Model.Corrections;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.Function.PropertyPanel.Common.ViewModel
{
    public class GenJyoukenViewModel : BindableBase
    {
        public IEnumerable<GenJyoukenViewLineModel> Items { get; }

        public GenJyoukenViewModel(IEnumerable<ConditionEntity> conditions)
        {
            if (conditions == null)
            {
                throw new ArgumentNullException();
            }

            // Root codes are listed in input order, which sets the order of Items.
            var rootConditionCodes = conditions
                .Where(x => x.ParentNode.Value == 0)
                .Select(x => x.ConditionCode.Value)
                .ToArray();

            // Formats a referenced material as five labelled lines; the code line reads "code -
            // subcode" only when the sub code is non-empty.
            string GetMaterialString(ConditionEntity e)
            {
                return
                    string.IsNullOrEmpty(e.MaterialDisplaySubCode.Value)
                    ? "コード：" + e.MaterialDisplayCode.Value + Environment.NewLine +
                        "名称　：" + e.MaterialName.Value + Environment.NewLine +
                        "規格　：" + e.MaterialStandardName.Value + Environment.NewLine +
                        "単位　：" + e.MaterialUnit.Value + Environment.NewLine +
                        "単価　：" + Util.FormatNumeric(e.MaterialUnitPrice.Value)
                    : "コード：" + e.MaterialDisplayCode.Value + " - " + e.MaterialDisplaySubCode.Value + Environment.NewLine +
                        "名称　：" + e.MaterialName.Value + Environment.NewLine +
                        "規格　：" + e.MaterialStandardName.Value + Environment.NewLine +
                        "単位　：" + e.MaterialUnit.Value + Environment.NewLine +
                        "単価　：" + Util.FormatNumeric(e.MaterialUnitPrice.Value);
            }

            var result = new List<GenJyoukenViewLineModel>();
            foreach (var rootConditionCode in rootConditionCodes)
            {
                var rootConditionSplitGroups = conditions
                    .Where(x => x.ConditionCode.Value == rootConditionCode)
                    .ToArray();

                if (rootConditionSplitGroups.Any())
                {
                    var rootConditions = rootConditionSplitGroups
                        .Where(x => x.ParentNode.Value == 0)
                        .ToArray();
                    // Single requires exactly one root per code, so a second root with the same
                    // code throws InvalidOperationException.
                    var rootCondition = rootConditions.Single();
                    // Except removes the root, which leaves only its selected children, kept in
                    // input order.
                    var selectedConditions = rootConditionSplitGroups
                        .Except(rootConditions)
                        .Where(x => x.IsSelected.Value)
                        .ToArray();

                    var title = rootCondition.ConditionTitle.Value;
                    var inputConditions = new StringBuilder();
                    // Only the last selected condition's factor is shown; when nothing is selected
                    // this is an empty string, which the line model accepts.
                    var selectionFactor = selectedConditions.Any() ? (selectedConditions.Last().ConditionSelectionFactor.Value.GetDisplayName()) : string.Empty;
                    foreach (var selectedCondition in selectedConditions)
                    {
                        if (inputConditions.Length != 0)
                        {
                            inputConditions.Append(Environment.NewLine);
                        }

                        // An Input condition fills a "{0}" placeholder with its value padded by
                        // spaces, so the title "W={0}mm" with the value "300" gives "W= 300 mm".
                        // Without a placeholder or a value, it gives the title, followed by the
                        // value on a new line when there is one. Any unknown input type throws
                        // NotSupportedException.
                        var conditionStr = selectedCondition.InputType.Value switch
                        {
                            ConditionInputType.Selection => selectedCondition.ConditionTitle.Value,
                            ConditionInputType.Input =>
                                 selectedCondition.ConditionTitle.Value.Contains("{0}") && !string.IsNullOrEmpty(selectedCondition.ConditionItemValue.Value)
                                     ? selectedCondition.ConditionTitle.Value.Replace("{0}", " " + selectedCondition.ConditionItemValue.Value + " ")
                                     : (!string.IsNullOrEmpty(selectedCondition.ConditionTitle.Value) ? selectedCondition.ConditionTitle.Value : string.Empty) +
                                       (!string.IsNullOrEmpty(selectedCondition.ConditionItemValue.Value) ? Environment.NewLine + selectedCondition.ConditionItemValue.Value : string.Empty),
                            ConditionInputType.Reference => GetMaterialString(selectedCondition),
                            _ => throw new NotSupportedException(),
                        };
                        inputConditions.Append(conditionStr);
                    }

                    result.Add(new GenJyoukenViewLineModel(title, inputConditions.ToString(), selectionFactor));
                }
            }

            // Copied to an array so that Items never changes after construction.
            Items = result.ToArray();
        }
    }

    public class GenJyoukenViewLineModel : BindableBase
    {
        public string JyoukenTitle { get; }
        public string NyuuryokuJyouken { get; }
        public string Youin { get; }

        /// <summary>
        /// All three texts must be non-null, though empty strings are allowed.
        /// </summary>
        public GenJyoukenViewLineModel(string title, string jyouken, string youin)
        {
            JyoukenTitle = title ?? throw new ArgumentNullException();
            NyuuryokuJyouken = jyouken ?? throw new ArgumentNullException();
            Youin = youin ?? throw new ArgumentNullException();
        }
    }
}
