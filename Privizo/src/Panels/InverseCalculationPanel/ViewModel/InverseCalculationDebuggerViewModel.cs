/*
 * Collects statistics for a reverse price calculation. Each calculation-starting event overwrites
 * the elapsed time and increments the run counter. While debug mode is on, it also appends a
 * record of the trial to a history collection, which WPF bindings can read across threads through
 * a shared lock. Clear resets all three.
 */
using System;
using System.Diagnostics;
using System.Windows.Data;
using System.Collections.ObjectModel;
using Reactive.Bindings;
using Prism.Mvvm;
using Privizo.Core.CalculationModels.InverseCalculation;

namespace Privizo.Panels.InverseCalculationPanel.ViewModel
{
    public class InverseCalculationDebuggerViewModel
        : BindableBase
    {
        /// <summary>
        /// Guards history inserts and is handed to WPF, so bound views take the same lock when
        /// reading the collection.
        /// </summary>
        private readonly Object HistoryInsertLock = new Object();

        public ObservableCollection<CalculationHistoryViewModel> CalculationHistories { get; } =
            new ObservableCollection<CalculationHistoryViewModel>();

        public ReactiveProperty<Int32> RpCalculationCount { get; } =
            new ReactiveProperty<int>();

        public ReactiveProperty<TimeSpan> RpCalculationTime { get; } =
            new ReactiveProperty<TimeSpan>();

        public ReactiveProperty<Boolean> RpIsDebugMode { get; } =
            new ReactiveProperty<Boolean>(false);


        public class CalculationHistoryViewModel : BindableBase
        {
            public decimal TrialPrice { get; set; }
            public decimal ResultPrice { get; set; }
            public string ResultText { get; set; }
        }


        public InverseCalculationDebuggerViewModel()
        {
            // With this registration, handlers running off the UI thread can add items without
            // cross-thread binding errors, provided they hold HistoryInsertLock.
            BindingOperations.EnableCollectionSynchronization(
                CalculationHistories,
                HistoryInsertLock);
        }

        public void OnCalculationModelCalculationStarting(Object sender, InverseCalculationModel.CalculationStartingEventArgs e)
        {
            if (sender == null) { throw new ArgumentNullException(nameof(sender)); }

            RpCalculationTime.Value = e.Elapsed;
            // Counts every trial, whether or not debug mode is on.
            RpCalculationCount.Value++;

            if (RpIsDebugMode.Value == true)
            {
                lock (HistoryInsertLock)
                {
                    CalculationHistories.Add(new CalculationHistoryViewModel()
                    {
                        TrialPrice = e.TrialPrice,
                        ResultPrice = e.ResultPrice,
                        ResultText = e.IsSuccess ? "〇" : "×"
                    });
                }
            }
        }

        public void Clear()
        {
            RpCalculationTime.Value = TimeSpan.Zero;
            lock (HistoryInsertLock)
            {
                CalculationHistories.Clear();
            }
            RpCalculationCount.Value = 0;
        }

        /// <summary>
        /// Calls to this method are compiled only when the DEBUG symbol is defined.
        /// </summary>
        [Conditional("DEBUG")]
        private void StartDebug()
        {
            RpIsDebugMode.Value = true;
        }
    }
}
