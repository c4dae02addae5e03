using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.Stack;
using Privizo.Core.UndoRedo;
using Privizo.Types;
using Xunit;

namespace Privizo.Tests
{
    public class MainWindowTests
    {
        /// <summary>
        /// The edit menu's undo and redo are enabled from the history as MainWindowViewModel reads
        /// it when UndoRedo reports a change (its Undo/Redo run only while enabled). The view model
        /// itself is not built: its constructor takes the search panel from the container and its
        /// handler navigates through the region manager, which need WPF that Mono lacks.
        /// </summary>
        [Fact]
        public void UndoAndRedoAreEnabledAsTheHistoryAllows()
        {
            var manager = Estimate.Open();
            var history = UndoRedo.PrivizoUndoRedoHistory;
            var states = new List<(bool Undo, bool Redo)>();
            EventHandler<UndoRedoStateChangedEventArgs> read = (s, e) =>
                states.Add((history.CurrentStackIndex.Value >= 0, history.CurrentStackIndex.Value + 1 < history.UndoRedoStacks.Count));
            void AddHeading()
            {
                var id = UndoRedo.StartTransactionMode();
                manager.StackManager.Add(manager.Construction.StackNodes.RootStackId, new ClassificationStackEntity(manager.Construction.RoundSetting.Classification, Enumerable.Empty<ExpenseKindAggregateEntity>()));
                UndoRedo.ExitTransactionMode(id, AddUndoStackReasonType.StackInsert, null);
            }

            UndoRedo.UndoRedoStateChanged += read;
            try
            {
                UndoRedo.UndoRedoInitialize(DocumentViewType.Stack, null, null);
                AddHeading();
                UndoRedo.Undo();
                AddHeading();
            }
            finally
            {
                UndoRedo.UndoRedoStateChanged -= read;
            }

            // Opened: nothing; edited: undo; undone: redo; a new edit drops what was undone.
            Assert.Equal(new[] { (false, false), (true, false), (false, true), (true, false) }, states);
        }
    }
}
