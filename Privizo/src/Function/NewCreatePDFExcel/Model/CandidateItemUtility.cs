/*
 * Chooses output templates for a grid row or a stack: both public overloads reduce their input to
 * a code, sub-code and name, and pass them to Filtering, which returns either one exact match
 * flagged true or a name-based list flagged false.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Privizo.Core.Interfaces.Stack;
using Privizo.Core.StackData;

using XMLParserLibrary.Interfaces;

namespace Privizo.Function.NewCreatePDFExcel.Model
{
    public static class CandidateItemUtility
    {
        /// <summary>
        /// Null input on either side gives no match and an empty sequence; an empty code and a null
        /// sub-code or name become empty strings, which Filtering treats as absent.
        /// </summary>
        public static (bool IsCandidateExists, IEnumerable<IPDFCandidate> CandidateItems) GetTargetCandidateItems(IGridContentsCoreEntity gridContentsCoreEntity, IEnumerable<IPDFCandidate> candidateItems)
        => gridContentsCoreEntity == null || candidateItems == null
            ? (false, Enumerable.Empty<IPDFCandidate>())
            : Filtering(!string.IsNullOrEmpty(gridContentsCoreEntity.NameSpaceCode) ? gridContentsCoreEntity.NameSpaceCode : string.Empty, gridContentsCoreEntity.NameSpaceSerialNumber ?? string.Empty, gridContentsCoreEntity.Name ?? string.Empty, candidateItems);
        /// <summary>
        /// Same null handling, but the stack's values are passed as they are.
        /// </summary>
        public static (bool IsCandidateExists, IEnumerable<IPDFCandidate> CandidateItems) GetTargetCandidateItems(IStack stack, IEnumerable<IPDFCandidate> candidateItems)
        => stack == null || candidateItems == null
            ? (false, Enumerable.Empty<IPDFCandidate>())
            : Filtering(stack.DisplayCode.Value, stack.DisplaySubCode.Value, stack.Name.Value, candidateItems);

        private static (bool hasMatch, IEnumerable<IPDFCandidate> matchedItems) Filtering(string displayCode, string displaySubCode, string name, IEnumerable<IPDFCandidate> candidateItems)
        {
            var candidatedItems = new List<IPDFCandidate>();

            // A code shared by several candidates is not unique, so this step is skipped and the
            // sub-code decides.
            if ((!string.IsNullOrEmpty(displayCode)) && candidateItems.Where(x => x.DisplayCode == displayCode).Count() == 1)
            {
                candidatedItems.Add(candidateItems.Where(x => (x.DisplayCode == displayCode)).First());
                return (true, candidatedItems);
            }
            // Example: candidates coded A, A with sub-code 1, and A with sub-code 2; code A with
            // sub-code 2 fails the step above (three matches) and picks the third here.
            if ((!string.IsNullOrEmpty(displayCode)) && (!string.IsNullOrEmpty(displaySubCode)) && candidateItems.Where(x => x.DisplayCode == displayCode).Count() > 1 && candidateItems.Any(x => (!string.IsNullOrEmpty(x.DisplaySubCode)) && x.DisplayCode == displayCode && x.DisplaySubCode == displaySubCode))
            {
                candidatedItems.Add(candidateItems.Where(x => (!string.IsNullOrEmpty(x.DisplaySubCode)) && x.DisplayCode == displayCode && x.DisplaySubCode == displaySubCode).First());
                return (true, candidatedItems);
            }
            if (!string.IsNullOrEmpty(name))
            {
                // Ordinal, case-sensitive substring match that may return many candidates or none.
                candidatedItems.AddRange(candidateItems.Where(x => x.Name.Contains(name)));
                return (false, candidatedItems);
            }
            return (false, candidatedItems);
        }
    }
}
