/*
 * Keeps PartialFormula objects keyed by their Name and reaches each one by that name to read its
 * reverse Polish notation text (plain or with rounding), to store or read its computed result, and
 * to clear results. Lookups by an unknown name return null, or an ErrorFactor from GetResult, and
 * SetResult ignores them, while adding a name already present throws. Names and Formulas return
 * array copies, whereas enumeration walks the live dictionary values.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Privizo.Common.Calculator.Factors;

namespace Privizo.Common.Calculator.Formulas
{
    /// <summary>
    /// PartialFormulaのセット。
    /// </summary>
    public class FormulaSet : IEnumerable<PartialFormula>
    {
        /// <summary>
        /// Keyed by each formula's Name; Dictionary.Add throws on a repeated or null key, so every
        /// stored name is unique.
        /// </summary>
        private Dictionary<string, PartialFormula> _formulas = new Dictionary<string, PartialFormula>();

        /// <summary>PartialFormulaの名前の一覧</summary>
        public IEnumerable<string> Names { get { return _formulas.Keys.ToArray(); } }
        /// <summary>内包するPartialFormulaの一覧</summary>
        public IEnumerable<PartialFormula> Formulas { get { return _formulas.Values.ToArray(); } }
        /// <summary>内包するPartialFormulaの数</summary>
        public int Count { get { return _formulas.Count; } }
        /// <summary>内包するPartialFormulaが空かどうか</summary>
        public bool IsEmpty { get { return !_formulas.Any(); } }
        /// <summary>式の中で利用している変数</summary>
        public IEnumerable<string> VariableNames {
            // Collects every formula's variables into one list; Distinct then drops duplicates
            // lazily, when the returned sequence is enumerated.
            get {
                var retVal = new List<string>();
                foreach (var f in _formulas.Values)
                {
                    retVal.AddRange(f.VariableNames);
                }
                return retVal.Distinct();
            }
        }

        /// <summary>コンストラクタ（空）</summary>
        public FormulaSet()
        {	}

        /// <summary>コンストラクタ（引数あり）</summary>
        /// <param name="formulas">PartialFormulaの配列</param>
        public FormulaSet(IEnumerable<PartialFormula> formulas)
        {
            foreach (var f in formulas)
            {
                // A repeated Name in the input throws, so no set is built from a list with
                // duplicate names.
                this._formulas.Add(f.Name, f);
            }
        }

        /// <summary>
        /// Throws if a formula with the same Name is already present.
        /// </summary>
        public void Add(PartialFormula formula)
        {
            _formulas.Add(formula.Name, formula);
        }

        public PartialFormula Get(string name)
        {
            // Returns null for an unknown name instead of throwing.
            if (!_formulas.ContainsKey(name)) return null;
            return _formulas[name];
        }

        /// <summary>PartialFormulaが存在するかを調べる</summary>
        /// <param name="name">名前</param>
        public bool IsExist(string name) { return _formulas.ContainsKey(name); }

        /// <summary>丸め処理付きのFormulaを取得する</summary>
        /// <param name="name">数式の名前</param>
        public string GetStringWithRounded(string name)
        {
           // Returns exactly what GetFormula returns.
           return GetFormula(name);
        }

        /// <summary>丸め処理付きのFormulaを取得する</summary>
        /// <param name="name">数式の名前</param>
        public string GetFormula(string name)
        {
            if (!_formulas.ContainsKey(name)) return null;
            // Reads the form that carries the rounding part; GetString reads the plain notation.
            return _formulas[name].ReversePolishNotationFormulaWithRoundFormula.Value;
        }

        /// <summary>RevercePolishNotation形式のFormulaを取得する</summary>
        /// <param name="name">数式の名前</param>
        public string GetString(string name)
        {
            if (!_formulas.ContainsKey(name)) return null;
            return _formulas[name].ReversePolishNotationFormula.Value;
        }

        /// <summary>計算結果を上書きする</summary>
        /// <param name="name">名前</param>
        /// <param name="value">値</param>
        public void SetResult(string name, Factor value)
        {
            // An unknown name is ignored, so nothing is stored and nothing is raised.
            if (_formulas.ContainsKey(name))
            {
                _formulas[name].SetResult(value);
            }
        }

        /// <summary>計算結果を取得する</summary>
        /// <param name="name">名前</param>
        public Factor GetResult(string name)
        {
            if (_formulas.ContainsKey(name))
            {
                return _formulas[name].Result;
            }
            else
            {
                // Unknown names give a new ErrorFactor rather than null, unlike Get and GetString.
                return new ErrorFactor(-1, "no name", 0);
            }
        }

        /// <summary>
        /// Walks the live values, so adding a formula during this enumeration makes it throw; Names
        /// and Formulas hand out copies instead.
        /// </summary>
        public IEnumerator<PartialFormula> GetEnumerator() { return _formulas.Values.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        /// <summary>計算結果をクリアする</summary>
        public void ClearResult()
        {
            foreach (var f in _formulas.Values)
            {
                f.ClearResult();
            }
        }
    }

}
