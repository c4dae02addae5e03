/*
 * Changes a basic unit price item's unit to one taken from a stored factor table, or returns it to
 * its source unit, each as one undoable step. LoadUnits fills Units with the table rows for the
 * item's price code. The database is chosen by the item's price year, month, revision and category
 * code. Convert and ConvertBack each snapshot four unit fields: unit, converted flag, factor and
 * rounding formula. Each registers a redo action that writes new values and an undo action that
 * restores the snapshot, with both recalculating through StackManager. This happens inside a
 * single transaction tagged as a unit conversion.
 */
using Privizo.Common;
using Privizo.Core;
using static Privizo.Core.CoreContext;
using Privizo.Core.Entities.Stack;
using Privizo.Core.UndoRedo;
using static Privizo.Core.UndoRedo.UndoRedoHistoryAction;
using Privizo.SQLite.DBLibraries;
using Privizo.Types;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using Reactive.Bindings;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using Privizo.Common.Utility;

namespace Privizo.Function.PropertyPanel.Kisotanka.ViewModel
{
    public class UnitConversionViewModel : BindableBase
    {
        /// <summary>
        /// The item whose unit fields are read and written; every undo and redo closure captures
        /// it.
        /// </summary>
        private readonly BasicUnitPriceStackEntity stack;

        public InteractionRequest<MessageBoxConfirmation> ShowMessageRequest { get; }

        public InteractionRequest<Notification> CloseWindowRequest { get; }

        public ReactiveCommand RcConvert { get; }
        public ReactiveCommand RcConvertBack { get; }
        public ReactiveCommand RcClose { get; }

        public ObservableCollection<UnitViewModel> Units { get; }
        public ReactivePropertySlim<UnitViewModel> RpSelectdUnit { get; }
        /// <summary>
        /// Factor that Convert stores; it starts from the selected row's factor but is its own
        /// property, so the value it holds when Convert runs is the one written.
        /// </summary>
        public ReactivePropertySlim<decimal> RpFactor { get; }

        /// <summary>
        /// For the given item; the table is read by LoadUnits when the window opens.
        /// </summary>
        public UnitConversionViewModel(BasicUnitPriceStackEntity stack)
        {
            this.stack = stack;
            this.ShowMessageRequest = new InteractionRequest<MessageBoxConfirmation>();
            this.CloseWindowRequest = new InteractionRequest<Notification>();
            this.Units = new ObservableCollection<UnitViewModel>();
            this.RpSelectdUnit = new ReactivePropertySlim<UnitViewModel>();
            this.RpFactor = new ReactivePropertySlim<decimal>();
            this.RpSelectdUnit.Subscribe(this.OnSelectdUnitChanged);
            this.RcConvert = this.RpSelectdUnit.Select(x => x != null).ToReactiveCommand().WithSubscribe(this.Convert);
            this.RcConvertBack = new ReactiveCommand().WithSubscribe(this.ConvertBack);
            this.RcClose = new ReactiveCommand().WithSubscribe(this.Close);
        }

        private void OnSelectdUnitChanged(UnitViewModel unit)
        {
            // A null selection leaves the factor as it was.
            if (unit != null)
            {
                this.RpFactor.Value = unit.Factor;
            }
        }

        private void Convert()
        {
            // Opens a transaction so the undo entry added below and ExitTransactionMode form one
            // step; the returned key is handed back when it is closed.
            Guid? beforeTransactionKeyGuid = UndoRedo.StartTransactionMode();


            // Display and selected stack ids are read before the change and again at exit, so the
            // entry records the view both before and after.
            var beforeDisplayStackId = App.RpConstructionManager.Value.Construction.RpDisplayStackId.Clone().Value;
            var beforeSelectedStackId = App.RpConstructionManager.Value.Construction.RpSelectedStackId.Clone().Value;

            // Redo/Undoリストに追加処理
            {
                // Snapshot taken now, before the redo action writes anything, so undo restores the
                // fields as they were at the moment of conversion.
                var beforeUnitValue = String.Copy(stack.Unit.Value);
                var beforeIsUnitConvertedValue = stack.IsUnitConverted.Clone().Value;
                var beforeUnitConversionFactorValue = stack.UnitConversionFactor.Clone().Value;
                var beforeUnitConversionRoundFormulaValue = stack.UnitConversionRoundFormula.Clone().Value;
                var afterUnitValue = this.RpSelectdUnit.Value.Unit;
                var afterUnitConversionFactorValue = this.RpFactor.Value;
                var afterUnitConversionRoundFormulaValue = this.RpSelectdUnit.Value.RoundFormula;

                UndoRedo.AddUndo(
                    redo: new RecordableAction(() =>
                    {
                        // The selected row and factor are read when this action is registered, so
                        // a later redo writes the same ones; e.g. a row with factor 1000 sets
                        // IsUnitConverted to true and stores 1000 as UnitConversionFactor.
                        stack.Unit.Value = afterUnitValue;
                        stack.IsUnitConverted.Value = true;
                        stack.UnitConversionFactor.Value = afterUnitConversionFactorValue;
                        stack.UnitConversionRoundFormula.Value = afterUnitConversionRoundFormulaValue;

                        // Called after all four fields are written, in redo and undo alike, so the
                        // recalculation sees them changed together.
                        CoreContext.StackManager.CalculateUpper(stack.StackId);
                    }),

                    undo: new RecordableAction(() =>
                    {
                        stack.Unit.Value = beforeUnitValue;
                        stack.IsUnitConverted.Value = beforeIsUnitConvertedValue;
                        stack.UnitConversionFactor.Value = beforeUnitConversionFactorValue;
                        stack.UnitConversionRoundFormula.Value = beforeUnitConversionRoundFormulaValue;

                        CoreContext.StackManager.CalculateUpper(stack.StackId);
                    }),
                    AddUndoStackReasonType.None);
            }


            // Closes the transaction under the unit-conversion reason with the view state before
            // and after.
            UndoRedo.ExitTransactionMode(
                beforeTransactionKeyGuid,
                Types.AddUndoStackReasonType.BasicUnitPriceUnitConversion,
                new UndoRedoStackView(
                    App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value,
                    Types.DocumentViewType.Stack,
                    beforeDisplayStackId,
                    beforeSelectedStackId,
                    App.RpConstructionManager.Value.Construction.RpDisplayStackId.Value,
                    App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value));

            // Convert closes the dialog once the step is recorded; ConvertBack leaves it open.
            this.Close();
        }

        private void ConvertBack()
        {
            Guid? beforeTransactionKeyGuid = UndoRedo.StartTransactionMode();

            var beforeDisplayStackId = App.RpConstructionManager.Value.Construction.RpDisplayStackId.Clone().Value;
            var beforeSelectedStackId = App.RpConstructionManager.Value.Construction.RpSelectedStackId.Clone().Value;

            // Redo/Undoリストに追加処理
            {
                var beforeUnitValue = String.Copy(stack.Unit.Value);
                var beforeIsUnitConvertedValue = stack.IsUnitConverted.Clone().Value;
                var beforeUnitConversionFactorValue = stack.UnitConversionFactor.Clone().Value;
                var beforeUnitConversionRoundFormulaValue = stack.UnitConversionRoundFormula.Clone().Value;

                UndoRedo.AddUndo(
                    redo: new RecordableAction(() =>
                    {
                        // Returning restores SourceUnit, clears the flag, resets the factor to 1
                        // and the rounding formula to null; e.g. an item converted with factor
                        // 1000 goes back to factor 1.
                        stack.Unit.Value = stack.SourceUnit.Value;
                        stack.IsUnitConverted.Value = false;
                        stack.UnitConversionFactor.Value = 1M;
                        stack.UnitConversionRoundFormula.Value = null;

                        CoreContext.StackManager.CalculateUpper(stack.StackId);
                    }),

                    undo: new RecordableAction(() =>
                    {
                        // Undo writes back the snapshot, which may itself be a converted state if
                        // the item was already converted before.
                        stack.Unit.Value = beforeUnitValue;
                        stack.IsUnitConverted.Value = beforeIsUnitConvertedValue;
                        stack.UnitConversionFactor.Value = beforeUnitConversionFactorValue;
                        stack.UnitConversionRoundFormula.Value = beforeUnitConversionRoundFormulaValue;

                        CoreContext.StackManager.CalculateUpper(stack.StackId);
                    }),
                    AddUndoStackReasonType.None);
            }

            UndoRedo.ExitTransactionMode(
                beforeTransactionKeyGuid,
                Types.AddUndoStackReasonType.BasicUnitPriceUnitConversion,
                new UndoRedoStackView(
                    App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value,
                    Types.DocumentViewType.Stack,
                    beforeDisplayStackId,
                    beforeSelectedStackId,
                    App.RpConstructionManager.Value.Construction.RpDisplayStackId.Value,
                    App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value));
        }

        private void Close()
        {
            // The close request is raised with no content.
            this.CloseWindowRequest.Raise(null);
        }

        public void LoadUnits()
        {
            try
            {
                // The database file is picked by the item's year, month, revision and category
                // code, and rows are looked up by its price code.
                using (var dbLibrary = new BasicUnitPriceUnitConversionDBLibrary(
                    this.stack.BasicUnitPriceYear.Value,
                    this.stack.BasicUnitPriceMonth.Value,
                    this.stack.BasicUnitPriceRevision.Value,
                    this.stack.BasicUnitPriceCategoryCode.Value))
                {
                    var entities = dbLibrary.Select(this.stack.BasicUnitPriceCode.Value);
                    // Units is replaced only when rows are found; with no rows, or when the
                    // database file is missing and FileNotFoundException is swallowed, the
                    // previous list stays.
                    if (entities.Any())
                    {
                        this.Units.Clear();
                        this.Units.AddRange(entities.Select(x => new UnitViewModel(x.Unit, x.Factor, x.RoundFormula)));
                    }
                }
            }
            catch (FileNotFoundException)
            {
            }
        }

        /// <summary>
        /// One row of the conversion table: target unit, factor and rounding formula, all fixed at
        /// construction.
        /// </summary>
        public class UnitViewModel : BindableBase
        {
            public UnitViewModel(string unit, decimal factor, string roundFormula)
            {
                this.Unit = unit;
                this.Factor = factor;
                this.RoundFormula = roundFormula;
            }

            public string Unit
            {
                get;
            }

            public decimal Factor
            {
                get;
            }
            public string RoundFormula
            {
                get;
            }
        }
    }
}
