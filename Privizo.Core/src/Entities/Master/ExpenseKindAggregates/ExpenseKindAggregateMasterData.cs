/*
 * The expense kind aggregates of an estimate, the patterns that find them in imported documents,
 * and which of them a heading row takes by default.
 */
using Privizo.Core.Elements;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Core.Entities.Master.ExpenseKindAggregates
{
    /// <summary>The default setting of a master row.</summary>
    public enum DefaultSetting
    {
        /// <summary>
        /// The numbers are set explicitly, so a stored or serialized 0 or 1 keeps its meaning even
        /// if the members are reordered.
        /// </summary>
        IsNotDefault = 0,
        IsDefault = 1,
    }

    /// <summary>An expense kind aggregate.</summary>
    public class ExpenseKindAggregate
    {
        /// <summary>
        /// Year, month, revision and code also appear on
        /// ExpenseKindAggregatePDFMatchingRegularExpression, so a pattern and an aggregate can be
        /// compared field by field.
        /// </summary>
        public ExpenseKindAggregateYearElement ExpenseKindAggregateYear { get; }
        public ExpenseKindAggregateMonthElement ExpenseKindAggregateMonth { get; }
        public ExpenseKindAggregateRevisionElement ExpenseKindAggregateRevision { get; }
        public ExpenseKindAggregateCodeElement ExpenseKindAggregateCode { get; }
        public ExpenseKindAggregateNameElement ExpenseKindAggregateName { get; }
        public RemarksElement Remarks { get; }
        public DisplayOrderElement DisplayOrder { get; }
        public ExpenseKindAggregateTypeElement ExpenseKindAggregateType { get; }

        /// <summary>
        /// Newtonsoft builds the object through this constructor, matching JSON property names to
        /// parameter names without regard to case. This is how the get-only properties get their
        /// values when a saved estimate is read back.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public ExpenseKindAggregate(ExpenseKindAggregateYearElement expenseKindAggregateYear, ExpenseKindAggregateMonthElement expenseKindAggregateMonth, ExpenseKindAggregateRevisionElement expenseKindAggregateRevision, ExpenseKindAggregateCodeElement expenseKindAggregateCode, ExpenseKindAggregateNameElement expenseKindAggregateName, RemarksElement remarks, DisplayOrderElement displayOrder, ExpenseKindAggregateTypeElement expenseKindAggregateType)
        {
            ExpenseKindAggregateYear = expenseKindAggregateYear;
            ExpenseKindAggregateMonth = expenseKindAggregateMonth;
            ExpenseKindAggregateRevision = expenseKindAggregateRevision;
            ExpenseKindAggregateCode = expenseKindAggregateCode;
            ExpenseKindAggregateName = expenseKindAggregateName;
            Remarks = remarks;
            DisplayOrder = displayOrder;
            ExpenseKindAggregateType = expenseKindAggregateType;
        }

        /// <summary>The aggregate as a row's choice, not selected.</summary>
        public Privizo.Core.Entities.Expenses.ExpenseKindAggregateEntity ToSelectableEntity()
            => new Privizo.Core.Entities.Expenses.ExpenseKindAggregateEntity(false, false, ExpenseKindAggregateCode.Value, ExpenseKindAggregateType.Value);
    }

    /// <summary>A pattern that finds an aggregate in an imported document.</summary>
    public class ExpenseKindAggregatePDFMatchingRegularExpression
    {
        public ReadOnlyElement<string> ExpenseKindAggregateYear { get; }
        public ReadOnlyElement<string> ExpenseKindAggregateMonth { get; }
        public ReadOnlyElement<short> ExpenseKindAggregateRevision { get; }
        /// <summary>
        /// A sequence number beside the code lets several patterns exist for one aggregate code and
        /// still be told apart.
        /// </summary>
        public ReadOnlyElement<short> ExpenseKindAggregateRegexSequence { get; }
        /// <summary>
        /// The pattern is kept as plain text; nothing here compiles or checks it, so an invalid
        /// expression only fails where it is used.
        /// </summary>
        public ReadOnlyElement<string> ExpenseKindAggregateRegex { get; }
        public ReadOnlyElement<string> ExpenseKindAggregateCode { get; }

        [Newtonsoft.Json.JsonConstructor]
        public ExpenseKindAggregatePDFMatchingRegularExpression(ReadOnlyElement<string> expenseKindAggregateYear, ReadOnlyElement<string> expenseKindAggregateMonth, ReadOnlyElement<short> expenseKindAggregateRevision, ReadOnlyElement<short> expenseKindAggregateRegexSequence, ReadOnlyElement<string> expenseKindAggregateRegex, ReadOnlyElement<string> expenseKindAggregateCode)
        {
            ExpenseKindAggregateYear = expenseKindAggregateYear;
            ExpenseKindAggregateMonth = expenseKindAggregateMonth;
            ExpenseKindAggregateRevision = expenseKindAggregateRevision;
            ExpenseKindAggregateRegexSequence = expenseKindAggregateRegexSequence;
            ExpenseKindAggregateRegex = expenseKindAggregateRegex;
            ExpenseKindAggregateCode = expenseKindAggregateCode;
        }
    }

    /// <summary>Whether heading rows take an aggregate by default.</summary>
    public class DetailToExpenseKindAggregate
    {
        public ExpenseKindAggregateCodeElement ExpenseKindAggregateCode { get; }
        /// <summary>
        /// Only the code links this row to an ExpenseKindAggregate; it carries no year, month or
        /// revision, so one row matches the aggregates of that code in every period held.
        /// </summary>
        public Element<bool> IsDefault { get; }

        [Newtonsoft.Json.JsonConstructor]
        public DetailToExpenseKindAggregate(ExpenseKindAggregateCodeElement expenseKindAggregateCode, Element<bool> isDefault)
        {
            ExpenseKindAggregateCode = expenseKindAggregateCode;
            IsDefault = isDefault;
        }
    }

    public class ExpenseKindAggregateMasterData
    {
        /// <summary>
        /// All three sequences start empty rather than null, so a master loaded without them can be
        /// enumerated at once. Their getters have no fallback, unlike those of
        /// SiteClosingCorrectionMasterData, so a null assigned through a setter is returned as is.
        /// </summary>
        public IEnumerable<ExpenseKindAggregate> ExpenseKindAggregates { get; set; } = Enumerable.Empty<ExpenseKindAggregate>();
        public IEnumerable<ExpenseKindAggregatePDFMatchingRegularExpression> ExpenseKindAggregatePDFMatchingRegularExpressions { get; set; } = Enumerable.Empty<ExpenseKindAggregatePDFMatchingRegularExpression>();
        /// <summary>
        /// The property name does not follow its element type, but Newtonsoft serializes under the
        /// property name by default, so renaming it changes how saved estimates are read.
        /// </summary>
        public IEnumerable<DetailToExpenseKindAggregate> ClassificationsToExpenseKindAggregates { get; set; } = Enumerable.Empty<DetailToExpenseKindAggregate>();
    }
}
