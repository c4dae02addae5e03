/*
 * Holds one layer of unit price table selection conditions whose four get-only values are set once
 * in the constructor; being a record, it compares equal by all four values and prints them in its
 * generated ToString.
 */
using System;
using Privizo.Types;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.Conditions
{
    /// <summary>
    /// Represents a layer of daika table current conditions.
    /// </summary>
    public record PriceTableCurrentConditionLayer
    {
        public bool Recommend { get; }

        public bool IsAppliedLearning { get; }

        /// <summary>
        /// Never null after construction because the constructor rejects null, though an empty
        /// string is accepted.
        /// </summary>
        public string ConditionString { get; }

        /// <summary>
        /// Part of value equality, so layers with identical text but different factor types are
        /// unequal.
        /// </summary>
        public PriceTableConditionSelectionFactorType FactorType { get; }

        /// <param name="recommend">Indicates whether the condition is recommended.</param>
        /// <param name="isAppliedLearning">Indicates whether learned data is applied.</param>
        /// <param name="conditionString">String representation of the condition.</param>
        /// <param name="factorType">Type of factor affecting the condition.</param>
        /// <exception cref="ArgumentNullException">
        /// Thrown if <paramref name="conditionString"/> is null.
        /// </exception>
        public PriceTableCurrentConditionLayer(
            bool recommend,
            bool isAppliedLearning,
            string conditionString,
            PriceTableConditionSelectionFactorType factorType)
        {
            Recommend = recommend;
            IsAppliedLearning = isAppliedLearning;
            // The exception carries no parameter name, so its message does not identify
            // conditionString.
            ConditionString = conditionString ?? throw new ArgumentNullException();
            FactorType = factorType;
        }
    }
}
