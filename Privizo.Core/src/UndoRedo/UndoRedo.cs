/*
 * The undo/redo history of the open estimate. AddUndo runs the forward action at once and records
 * the pair; between StartTransactionMode and ExitTransactionMode the pairs gather into one history
 * step. While an undo or redo runs, or IsNotAddUndoMode is set, actions run without being recorded.
 */
using Privizo.Core.Elements;
using Privizo.Types;
using Reactive.Bindings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Privizo.Core.UndoRedo
{
    /// <summary>
    /// The kind carried by UndoRedoStateChanged. AddUndo is raised whenever a step is pushed,
    /// including one closed by ExitTransactionMode, and Initialize is raised when the history is
    /// cleared.
    /// </summary>
    public enum UndoRedoEventType
    {
        AddUndo,
        Undo,
        Redo,
        Initialize,
    }

    /// <summary>
    /// Holds one recorded pair. Its constructor is internal, so pairs are only made by the
    /// recording code below.
    /// </summary>
    public class UndoRedoHistoryAction
    {
        /// <summary>
        /// An action whose own AddUndo calls are recorded as part of the step it belongs to.
        /// </summary>
        public class RecordableAction
        {
            /// <summary>
            /// The AddUndo overload that takes these unwraps both actions and forwards them, so
            /// they run and are recorded exactly as plain actions are.
            /// </summary>
            internal Action Action { get; }

            public RecordableAction(Action action)
            {
                this.Action = action;
            }
        }

        internal Action Redo { get; }
        internal Action Undo { get; }

        internal UndoRedoHistoryAction(Action redo, Action undo)
        {
            this.Redo = redo;
            this.Undo = undo;
        }
    }

    /// <summary>
    /// The document view and stack ids before and after a step, handed back in the state-changed
    /// event on undo, redo and push.
    /// </summary>
    public class UndoRedoStackView
    {
        public DocumentViewType BeforeDocumentViewType { get; }
        public DocumentViewType CurrentDocumentViewType { get; }
        public StackIdElement BeforeDisplayStackId { get; }
        public StackIdElement BeforeSelectedStackId { get; }
        public StackIdElement CurrentDisplayStackId { get; }
        public StackIdElement CurrentSelectedStackId { get; }

        /// <summary>
        /// Before and current are the same view.
        /// </summary>
        public UndoRedoStackView(DocumentViewType current) : this(current, current) { }

        /// <summary>
        /// All four stack ids are null.
        /// </summary>
        public UndoRedoStackView(DocumentViewType before, DocumentViewType current) : this(before, current, null, null, null, null) { }

        public UndoRedoStackView(DocumentViewType before, DocumentViewType current, StackIdElement beforeDisplayStackId, StackIdElement beforeSelectedStackId, StackIdElement currentDisplayStackId, StackIdElement currentSelectedStackId)
        {
            this.BeforeDocumentViewType = before;
            this.CurrentDocumentViewType = current;
            this.BeforeDisplayStackId = beforeDisplayStackId;
            this.BeforeSelectedStackId = beforeSelectedStackId;
            this.CurrentDisplayStackId = currentDisplayStackId;
            this.CurrentSelectedStackId = currentSelectedStackId;
        }
    }

    /// <summary>
    /// One step of the history: the recorded pairs, undone newest first.
    /// </summary>
    public class UndoRedoStack
    {
        /// <summary>
        /// Pairs in the order they were recorded. Redo runs them in this order.
        /// </summary>
        internal List<UndoRedoHistoryAction> Actions { get; } = new List<UndoRedoHistoryAction>();
        public AddUndoStackReasonType Reason { get; internal set; }
        public UndoRedoStackView View { get; internal set; }
    }

    public class UndoRedoStateChangedEventArgs : EventArgs
    {
        public UndoRedoEventType EventType { get; }
        public UndoRedoStackView View { get; }

        public UndoRedoStateChangedEventArgs(UndoRedoEventType eventType, UndoRedoStackView view)
        {
            this.EventType = eventType;
            this.View = view;
        }
    }

    public class PrivizoUndoRedoHistory
    {
        /// <summary>
        /// True from StartTransactionMode until the step is exited, broken or cleared by
        /// UndoRedoInitialize.
        /// </summary>
        public ReactivePropertySlim<bool> IsTransacting { get; } = new ReactivePropertySlim<bool>();
        /// <summary>
        /// At most this many steps are kept; Push trims the oldest beyond it, and a value below 1
        /// is treated as 1.
        /// </summary>
        public ReactivePropertySlim<int> UndoRedoLength { get; } = new ReactivePropertySlim<int>(100);
        /// <summary>
        /// Index of the last step done; -1 when everything is undone.
        /// </summary>
        public ReactivePropertySlim<int> CurrentStackIndex { get; } = new ReactivePropertySlim<int>(-1);
        public ObservableCollection<UndoRedoStack> UndoRedoStacks { get; } = new ObservableCollection<UndoRedoStack>();
        /// <summary>
        /// Raised after each push, undo, redo and initialize, once the index is updated.
        /// </summary>
        public event EventHandler UndoRedoStacksOrCurrentStackIndexChanged;

        internal void RaiseChanged() => UndoRedoStacksOrCurrentStackIndexChanged?.Invoke(this, EventArgs.Empty);
    }

    public static class UndoRedo
    {
        /// <summary>
        /// The id of the open step. ExitTransactionMode acts only for this id, and it is null when
        /// no step is open.
        /// </summary>
        private static Guid? transactionId;
        private static UndoRedoStack transaction;
        /// <summary>
        /// True only while Run executes undo or redo actions, so AddUndo calls made by them are not
        /// recorded.
        /// </summary>
        private static bool isRunning;

        public static PrivizoUndoRedoHistory PrivizoUndoRedoHistory { get; } = new PrivizoUndoRedoHistory();
        public static bool IsNotAddUndoMode { get; set; }
        public static event EventHandler<UndoRedoStateChangedEventArgs> UndoRedoStateChanged;

        /// <summary>
        /// Redo runs before recording, so if it throws nothing is recorded. AddUndo calls made
        /// inside redo are recorded first. Outside a transaction they become their own steps ahead
        /// of this one; inside one, their pairs come before this pair and are undone after it.
        /// </summary>
        public static void AddUndo(Action redo, Action undo, AddUndoStackReasonType reason = AddUndoStackReasonType.Undefined, UndoRedoStackView view = null)
        {
            redo();
            Record(redo, undo, reason, view);
        }

        public static void AddUndo(UndoRedoHistoryAction.RecordableAction redo, UndoRedoHistoryAction.RecordableAction undo, AddUndoStackReasonType reason = AddUndoStackReasonType.Undefined, UndoRedoStackView view = null)
        {
            AddUndo(redo.Action, undo.Action, reason, view);
        }

        private static void Record(Action redo, Action undo, AddUndoStackReasonType reason, UndoRedoStackView view)
        {
            // The action has already run; only its recording is skipped.
            if (isRunning || IsNotAddUndoMode)
            {
                return;
            }

            // Inside a transaction the pair joins the open step and no event is raised until the
            // step is exited.
            if (transaction != null)
            {
                transaction.Actions.Add(new UndoRedoHistoryAction(redo, undo));
                return;
            }

            // Reason and view are set at once, unlike a transaction step, which gets them at exit.
            var step = new UndoRedoStack { Reason = reason, View = view };
            step.Actions.Add(new UndoRedoHistoryAction(redo, undo));
            Push(step);
        }

        private static void Push(UndoRedoStack step)
        {
            var history = PrivizoUndoRedoHistory;
            // A new step drops the steps that were undone.
            while (history.UndoRedoStacks.Count > history.CurrentStackIndex.Value + 1)
            {
                // Steps after the current index are dropped before the new one is added. Example:
                // five steps with index 2 drops steps 3 and 4, adds the new step, and leaves four
                // steps with index 3.
                history.UndoRedoStacks.RemoveAt(history.UndoRedoStacks.Count - 1);
            }
            history.UndoRedoStacks.Add(step);
            // Trims from the front. With length 100 and 101 steps, the oldest is removed and the
            // index stays pointing at the new last step.
            while (history.UndoRedoStacks.Count > Math.Max(1, history.UndoRedoLength.Value))
            {
                history.UndoRedoStacks.RemoveAt(0);
            }
            history.CurrentStackIndex.Value = history.UndoRedoStacks.Count - 1;
            history.RaiseChanged();
            UndoRedoStateChanged?.Invoke(null, new UndoRedoStateChangedEventArgs(UndoRedoEventType.AddUndo, step.View));
        }

        /// <summary>
        /// Opens a step; returns null when one is already open, so that only the outer caller closes it.
        /// </summary>
        public static Guid? StartTransactionMode()
        {
            // A nested caller gets null. Its ExitTransactionMode(null, ...) then returns at once,
            // leaving the outer step open.
            if (transaction != null)
            {
                return null;
            }
            transaction = new UndoRedoStack();
            // A fresh id for each step, so an id kept from an earlier, already closed step no
            // longer matches.
            transactionId = Guid.NewGuid();
            PrivizoUndoRedoHistory.IsTransacting.Value = true;
            return transactionId;
        }

        public static void ExitTransactionMode(Guid? id, AddUndoStackReasonType reason, UndoRedoStackView view)
        {
            // Ignored after BreakTransactionMode or UndoRedoInitialize closed the step, since
            // transactionId is then null.
            if (id == null || id != transactionId)
            {
                return;
            }
            // Taken before EndTransaction clears the field.
            var step = transaction;
            EndTransaction();
            // A step with no pairs is not pushed and raises no event, though the transaction is
            // still closed.
            if (step.Actions.Count > 0)
            {
                step.Reason = reason;
                step.View = view;
                Push(step);
            }
        }

        /// <summary>
        /// Closes the open step without recording it.
        /// </summary>
        public static void BreakTransactionMode()
        {
            // Actions already run in the step stay applied, and their pairs are dropped, so they
            // cannot be undone.
            EndTransaction();
        }

        private static void EndTransaction()
        {
            transaction = null;
            transactionId = null;
            PrivizoUndoRedoHistory.IsTransacting.Value = false;
        }

        /// <summary>
        /// Undoes the last step done and gives its reason (None when there is none).
        /// </summary>
        public static AddUndoStackReasonType Undo()
        {
            var history = PrivizoUndoRedoHistory;
            // Index -1 means nothing is left to undo.
            if (history.CurrentStackIndex.Value < 0)
            {
                return AddUndoStackReasonType.None;
            }
            var step = history.UndoRedoStacks[history.CurrentStackIndex.Value];
            // The reversed list is copied before running. Run sets isRunning, so AddUndo calls
            // inside undo actions still run their redo but are not recorded. If an action throws,
            // the index below is not moved.
            Run(() => step.Actions.AsEnumerable().Reverse().ToList().ForEach(x => x.Undo()));
            // Moves only after every undo action has run.
            history.CurrentStackIndex.Value--;
            history.RaiseChanged();
            UndoRedoStateChanged?.Invoke(null, new UndoRedoStateChangedEventArgs(UndoRedoEventType.Undo, step.View));
            return step.Reason;
        }

        /// <summary>
        /// Redoes the next step and gives its reason (None when there is none).
        /// </summary>
        public static AddUndoStackReasonType Redo()
        {
            var history = PrivizoUndoRedoHistory;
            // Example: with three steps and index 2 there is no next step, so this returns None.
            if (history.CurrentStackIndex.Value + 1 >= history.UndoRedoStacks.Count)
            {
                return AddUndoStackReasonType.None;
            }
            var step = history.UndoRedoStacks[history.CurrentStackIndex.Value + 1];
            // Runs pairs in recorded order, the reverse of Undo.
            Run(() => step.Actions.ForEach(x => x.Redo()));
            history.CurrentStackIndex.Value++;
            history.RaiseChanged();
            UndoRedoStateChanged?.Invoke(null, new UndoRedoStateChangedEventArgs(UndoRedoEventType.Redo, step.View));
            return step.Reason;
        }

        /// <summary>
        /// Undoes or redoes until the given step is the last one done.
        /// </summary>
        public static void SpecifiedUndoRedo(UndoRedoStack target)
        {
            // A target not in the history gives -1, which undoes every step. Example: with index 4
            // and the target at 1, Undo runs three times; with index 4 and the target at 6, Redo
            // runs twice.
            var index = PrivizoUndoRedoHistory.UndoRedoStacks.IndexOf(target);
            while (PrivizoUndoRedoHistory.CurrentStackIndex.Value > index) { Undo(); }
            while (PrivizoUndoRedoHistory.CurrentStackIndex.Value < index) { Redo(); }
        }

        public static void SetUndoRedoLength(int length)
        {
            // Only stores the length; existing steps are trimmed on the next Push, not here.
            PrivizoUndoRedoHistory.UndoRedoLength.Value = length;
        }

        /// <summary>
        /// Clears the history, as when an estimate is opened.
        /// </summary>
        public static void UndoRedoInitialize(DocumentViewType documentViewType, StackIdElement displayStackId, StackIdElement selectedStackId)
        {
            // Drops any open step, so an ExitTransactionMode with its old id is ignored
            // afterwards.
            EndTransaction();
            PrivizoUndoRedoHistory.UndoRedoStacks.Clear();
            PrivizoUndoRedoHistory.CurrentStackIndex.Value = -1;
            PrivizoUndoRedoHistory.RaiseChanged();
            // The event's before and current views are the same, since no step exists yet.
            UndoRedoStateChanged?.Invoke(null, new UndoRedoStateChangedEventArgs(UndoRedoEventType.Initialize,
                new UndoRedoStackView(documentViewType, documentViewType, displayStackId, selectedStackId, displayStackId, selectedStackId)));
        }

        /// <summary>
        /// The finally block clears the flag even when an action throws, so later AddUndo calls are
        /// recorded again.
        /// </summary>
        private static void Run(Action action)
        {
            isRunning = true;
            try { action(); }
            finally { isRunning = false; }
        }
    }
}
