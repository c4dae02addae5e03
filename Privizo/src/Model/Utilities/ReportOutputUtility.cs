/*
 * Export helpers that build a save-dialog filter string and split a measurement text into its
 * number and its unit.
 */
using System;

namespace Privizo.Model.Utilities
{
    /// <summary>
    /// 総合印刷出力ユーティリティクラスです。
    /// </summary>
    public static class ReportOutputUtility
    {
        #region Public methods

        /// <summary>
        /// エクスポート用のSaveFileDialogのファイルフィルタを作成します。
        /// </summary>
        /// <param name="exportType"></param>
        /// <returns></returns>
        public static string GetSaveDialogFilter(string exportType)
            => "All Files |*.*|" + exportType + " files | *." + exportType;

        /// <summary>
        /// 指定したStringから数値と文字列を切り分けて返します。
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static (double retDouble, string unit) ConbertStrToDoubleAndUnit(string str)
        {
            const string cmUnit = "cm";

            double value;
            string unit;

            if (str.Contains(cmUnit))
            {
                value = Convert.ToDouble(str.Replace(cmUnit, string.Empty));
                unit = cmUnit;
            }
            else
            {
                throw new NotSupportedException();
            }

            return (value, unit);
        }

        #endregion
    }
}
