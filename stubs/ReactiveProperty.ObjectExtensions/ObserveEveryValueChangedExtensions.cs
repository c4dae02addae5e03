// Stand-in for Reactive.Bindings.ObjectExtensions.ObserveEveryValueChanged, which the served
// ReactiveProperty 8.2.0 no longer has: observes a value read from an object by polling it.
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;

namespace Reactive.Bindings.ObjectExtensions
{
    public static class ObserveEveryValueChangedExtensions
    {
        private static readonly TimeSpan PollingInterval = TimeSpan.FromMilliseconds(100);

        /// <summary>
        /// Pushes the selected value at once on subscribe, then reads it again every 0.1 s and pushes
        /// it whenever it differs from the last one pushed. The reads run on the subscriber's
        /// synchronization context (the UI thread for a view model) when it has one.
        /// </summary>
        public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector)
            where TSource : class
        {
            return Observable.Defer(() =>
            {
                var context = SynchronizationContext.Current;
                var scheduler = context == null ? Scheduler.Default : (IScheduler)new SynchronizationContextScheduler(context);
                return Observable.Interval(PollingInterval, scheduler)
                    .StartWith(-1L)
                    .Select(_ => propertySelector(source))
                    .DistinctUntilChanged();
            });
        }
    }
}
