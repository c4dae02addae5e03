/*
 * Collects the statuses (a type plus a code) for one price table, identified by a sequence number,
 * and hands them out with duplicates merged. One constructor starts with an empty list that
 * SetStatus then fills one entry at a time. The other seeds the list with at most one summary
 * entry built from lower-level statuses. ToStatus builds a fresh collection on every call, so
 * callers never get the internal list.
 */
using Privizo.Core.Elements;
using Privizo.Core.Entities;
using static Privizo.Types.StatusType;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
namespace Privizo.Function.DaikaHyouSentaku.Model.Errors
{
    public class PriceTableError
    {
        /// <summary>
        /// Set only by the constructors; the class never reads it itself.
        /// </summary>
        public short Sequence { get; private set; }

        private ObservableCollection<StatusEntity> Status { get; set; }

        public PriceTableError(short sequence)
        {
            Sequence = sequence;
            Status = new ObservableCollection<StatusEntity>();
        }

        public PriceTableError(short sequence, ObservableCollection<StatusEntity> lowerStatus)
        {
            Sequence = sequence;
            // The lower statuses collapse to one entry at most. For example, lower entries
            // (Warning, X) and (Error, Y) become the single entry (Error, C00001), and an empty or
            // null input leaves the list empty.
            Status = new ObservableCollection<StatusEntity>(ConvertToSummaryStatus(lowerStatus));
        }

        public void SetStatus(EnumStatusType statusType, string statusCode)
        {
            Status.Add(new StatusEntity(new StatusTypeElement(statusType), new StatusCodeElement(statusCode)));
        }

        public ObservableCollection<StatusEntity> ToStatus()
        {
            return new ObservableCollection<StatusEntity>(GetGroupingValues(Status));
        }

        private IEnumerable<StatusEntity> ConvertToSummaryStatus(ObservableCollection<StatusEntity> collection)
        {
            var results = new List<StatusEntity>();

            if (collection is null || collection.Count() is 0)
            {
                return results.ToArray();
            }

            // Error is tested before Warning, so any error hides all warnings. If no entry is an
            // error or a warning, no summary entry is added.
            if (collection.Any(x => x.StatusType.Value is EnumStatusType.Error))
            {
                results.Add(new StatusEntity
                     (new StatusTypeElement(EnumStatusType.Error),
                      new StatusCodeElement("C00001")));
            }
            else if (collection.Any(x => x.StatusType.Value is EnumStatusType.Warning))
            {
                results.Add(new StatusEntity
                    (new StatusTypeElement(EnumStatusType.Warning),
                     new StatusCodeElement("C01001")));
            }
            return results.ToArray();
        }

        private IEnumerable<StatusEntity> GetGroupingValues(ObservableCollection<StatusEntity> collection)
        {
            if (collection is null || collection.Count() is 0)
            {
                return new List<StatusEntity>().ToArray();
            }

            // Grouping works on the raw type and code values rather than on the StatusEntity
            // objects, so equal pairs merge even when they are different instances.
            var valueTuples = new List<Tuple<EnumStatusType, string>>();
            foreach (var value in collection)
            {
                valueTuples.Add(Tuple.Create(value.StatusType.Value, value.StatusCode.Value));
            }

            // The anonymous-type key compares both members by value. Adding (Error, A) twice and
            // (Error, B) once gives two groups, and each group yields one rebuilt StatusEntity in
            // first-seen order.
            var grouping = valueTuples.GroupBy(x => new { Item1 = x.Item1, Item2 = x.Item2 });

            return grouping.Select(x => new StatusEntity
                                          (new StatusTypeElement(x.Key.Item1),
                                           new StatusCodeElement(x.Key.Item2))).ToArray();
        }
    }
}
