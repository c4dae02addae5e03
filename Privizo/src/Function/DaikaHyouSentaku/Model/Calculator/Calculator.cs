/*
 * Expands each row's formulas into full row references, then resolves every machine-rental
 * reference of the form [L.name.sequence.column] into a variable before evaluation. The
 * constructor expands the formulas first, then scans them against the rate tables, then hands this
 * instance to the shared executor and keeps its results. The scan extends Variables and fills
 * Errors as it goes. A reference that cannot be resolved gets the value "0", so evaluation can
 * still proceed.
 */
using Privizo.Elements;
using Privizo.Entities;
using Privizo.SQLite.DBLibraries;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Privizo.Function.DaikaHyouSentaku.Model.Calculator
{
    public class Calculator : Privizo.Common.Calculator.Interfaces.ICalculation, Privizo.Common.Calculator.Interfaces.ICalculationResult
    {
        public IEnumerable<VariableEntity> Variables { get; private set; }

        public IEnumerable<FormulaEntity> Formulas { get; private set; }

        public IEnumerable<Privizo.Common.Calculator.Entities.CalculationResultEntity> CalculationResults { get; private set; }

        /// <summary>
        /// True as soon as any reference was recorded as an error, even though every failed
        /// reference still received a "0" variable.
        /// </summary>
        public bool HasError { get { return Errors.Count() > 0; } }

        public MachineLossPrimaryKeyEntity MachineLossPrimaryKey { get; private set; }

        public List<ErrorEntity> Errors { get; private set; } = new List<ErrorEntity>();

        private bool isMachineLossLogWritten;


        /// <summary>
        /// All work happens here, so a constructed instance already holds its results and errors.
        /// Any variables passed in take precedence over rate lookups for references with the same
        /// text.
        /// </summary>
        public Calculator(IEnumerable<VariableEntity> variables,
            IEnumerable<FormulaEntity> formulas,
            MachineLossPrimaryKeyEntity machineLossPrimaryKey,
            bool isLogEnabled = true)
        {
            Variables = variables ?? new VariableEntity[] { };
            // Short references are expanded before the rate scan runs. The executor therefore only
            // ever sees full row references.
            Formulas = formulas.Select(x => ReplaceOmittedString(x)).ToArray();
            MachineLossPrimaryKey = machineLossPrimaryKey;

            // This must run before the executor is created so that it receives the added
            // machine-rental variables.
            GetReferenceDataMachineLosses();

            var executor = new Privizo.Common.Calculator.Executor(this, isLogEnabled);
            this.CalculationResults = executor.CalculationResults;
        }

        private void GetReferenceDataMachineLosses()
        {
            // A mutable copy lets each formula see variables added by earlier formulas, so a
            // reference repeated across rows is looked up only once.
            var variables = Variables.ToList();
            foreach (var item in Formulas)
            {
                GetReferenceDataMachineLosses(variables, item.Formula);
            }
            Variables = variables;
        }

        /// <summary>
        /// Appends one variable to the list for each machine-rental reference that has no variable
        /// yet. Errors go to Errors, and resolved pairs are logged.
        /// </summary>
        private void GetReferenceDataMachineLosses(List<VariableEntity> variables, FormulaElement formula)
        {
            if (formula == null) { new ArgumentNullException(); }

            var unknownVariables = new StringBuilder();
            // The match is lazy, so it stops at the first closing bracket. For example,
            // "[L.A.2.9]+[L.B.1.3]" yields two separate matches.
            foreach (var match in Regex.Matches(formula.Value, @"\[L\..*?\]"))
            {
                // Matches are compared by their full bracketed text. Because every branch below
                // adds a variable, a reference seen before is skipped, including a failed one.
                if (variables.Where(x => x.Variable.Value == match.ToString()).Count() == 0)
                {
                    // The split must give exactly the prefix, machine name, sequence and column.
                    // For example, "[L.A.2.9]" gives L, A, 2 and 9, while a machine name
                    // containing a dot gives more than four parts and is rejected.
                    var components = match.ToString().Replace("[", "").Replace("]", "").Split('.');
                    if (components.Length != 4)
                    {
                        this.Errors.Add(new ErrorEntity(new ErrorElement(match.ToString()), new ErrorMessageElement("機械損料参照式が不正です。")));
                        // The reference becomes a zero-valued variable so the formula remains
                        // evaluable despite the error.
                        variables.Add(new VariableEntity(new VariableElement(match.ToString()), new VariableValueElement("0")));
                        continue;
                    }

                    var machineName = components[1];
                    // The sequence must fit in a short. Any text that does not parse, or falls
                    // outside the short range, is reported instead of being looked up.
                    short machineLossSequence = short.MinValue;
                    if (!short.TryParse(components[2], out machineLossSequence))
                    {
                        this.Errors.Add(new ErrorEntity(new ErrorElement(match.ToString()), new ErrorMessageElement("機械損料参照式の機械損料シーケンスが不正です。")));
                        variables.Add(new VariableEntity(new VariableElement(match.ToString()), new VariableValueElement("0")));
                        continue;
                    }
                    short referencedColumnNumber = short.MinValue;
                    if (!short.TryParse(components[3], out referencedColumnNumber))
                    {
                        this.Errors.Add(new ErrorEntity(new ErrorElement(match.ToString()), new ErrorMessageElement("機械損料参照式の列番号が不正です。")));
                        variables.Add(new VariableEntity(new VariableElement(match.ToString()), new VariableValueElement("0")));
                        continue;
                    }

                    // A new library is built for each unresolved reference. It is keyed by year,
                    // month, revision and category code from the primary key, so
                    // MachineLossPrimaryKey must not be null.
                    var db = new MachineLossDetailDBLibrary(this.MachineLossPrimaryKey.MachineLossYears.MachineLossYear.Value,
                        this.MachineLossPrimaryKey.MachineLossYears.MachineLossMonth.Value,
                        this.MachineLossPrimaryKey.MachineLossYears.MachineLossRevision.Value,
                        this.MachineLossPrimaryKey.MachineLossCategoryCode.Value);
                    // A null result means no row matches this machine name and sequence under that
                    // key.
                    var data = db.Select(machineName, machineLossSequence);
                    if (data == null)
                    {
                        this.Errors.Add(new ErrorEntity(new ErrorElement(match.ToString()), new ErrorMessageElement("データが存在しませんでした。")));
                        variables.Add(new VariableEntity(new VariableElement(match.ToString()), new VariableValueElement("0")));
                        continue;
                    }

                    string value = string.Empty;
                    // Columns -1 through 17 map to fields of the row, and the field's string is
                    // used unchanged as the variable value. For example, "[L.A.2.9]" takes
                    // RunningLoss.
                    switch (referencedColumnNumber)
                    {
                        case -1:
                            value = data.EngineOutput;
                            break;
                        case 0:
                            value = data.MachineWeight;
                            break;
                        case 1:
                            value = data.BasePrice;
                            break;
                        case 2:
                            value = data.StandardUseYears;
                            break;
                        case 3:
                            value = data.StandardRunningTime;
                            break;
                        case 4:
                            value = data.StandardRunningDate;
                            break;
                        case 5:
                            value = data.StandardCommonUseDate;
                            break;
                        case 6:
                            value = data.MaintenanceRepairCostRate;
                            break;
                        case 7:
                            value = data.AnnualControlCostRate;
                            break;
                        case 8:
                            value = data.RunningLossRate;
                            break;
                        case 9:
                            value = data.RunningLoss;
                            break;
                        case 10:
                            value = data.CommonUseLossRate;
                            break;
                        case 11:
                            value = data.CommonUseLoss;
                            break;
                        case 12:
                            value = data.RunningConversionLossRate;
                            break;
                        case 13:
                            value = data.RunningConversionLoss;
                            break;
                        case 14:
                            value = data.CommonUseConversionLossRate;
                            break;
                        case 15:
                            value = data.CommonUseConversionLoss;
                            break;
                        case 16:
                            value = data.FuelConsumptionRate;
                            break;
                        case 17:
                            value = data.FuelConsumption;
                            break;
                        // A column outside -1 to 17 is reported and treated as zero, and it is not
                        // logged.
                        default:
                            this.Errors.Add(new ErrorEntity(new ErrorElement(match.ToString()), new ErrorMessageElement("サポートしていない欄が指定されています。")));
                            variables.Add(new VariableEntity(new VariableElement(match.ToString()), new VariableValueElement("0")));
                            continue;
                    }
                    variables.Add(new VariableEntity(new VariableElement(match.ToString()), new VariableValueElement(value)));
                    // Only successfully resolved references are logged, one "reference TAB value"
                    // line each.
                    unknownVariables.AppendLine($"{match}\t{value}");
                }
            }

            if (unknownVariables.Length > 0)
            {
                try
                {
                    // The relative path depends on the working directory. The file is written as
                    // UTF-16, and any failure to write it is ignored so that evaluation continues.
                    using (var writer = new StreamWriter(@".\Logs\_03_機械損料変数.log", isMachineLossLogWritten, Encoding.Unicode))
                    {
                        writer.Write(unknownVariables);
                        isMachineLossLogWritten = true;
                    }
                }
                catch (Exception) { }
            }
        }

        public static FormulaEntity ReplaceOmittedString(FormulaEntity value)
        {
            // A null entity is rejected with ArgumentException. The row number is reused both for
            // the entity and for expanding both of its formulas.
            if (value == null) { throw new ArgumentException(); }
            return new FormulaEntity(value.RowNumber, ReplaceOmittedString(value.RowNumber.Value, value.Formula), ReplaceOmittedString(value.RowNumber.Value, value.RoundFormula));
        }

        /// <summary>
        /// Expands the six bare tokens into row-qualified ones. For example, in row 7, "[Q]*[U]"
        /// becomes "[Q.7]*[U.7]", while an already qualified "[Q.3]" is left unchanged.
        /// </summary>
        public static FormulaElement ReplaceOmittedString(int rowNumber, FormulaElement formula)
        {
            // Both null and empty formula text yield an empty formula instead of a null one.
            if (string.IsNullOrEmpty(formula.Value))
            {
                return new FormulaElement("");
            }
            return new FormulaElement(formula.Value
                .Replace("[Q]", $"[Q.{rowNumber.ToString()}]")
                .Replace("[U]", $"[U.{rowNumber.ToString()}]")
                .Replace("[P]", $"[P.{rowNumber.ToString()}]")
                .Replace("[R]", $"[R.{rowNumber.ToString()}]")
                .Replace("[N]", $"[N.{rowNumber.ToString()}]")
                .Replace("[S]", $"[S.{rowNumber.ToString()}]"));
        }
    }
}
