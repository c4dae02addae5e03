/*
 * A construction-package screen source: it also hands on the package's display formulas.
 */
using System.Collections.Generic;
using Privizo.SQLite.DBEntities;
using Privizo.Types;

namespace Privizo.Function.DaikaHyouSentaku.Model.Interfaces
{
    /// <summary>
    /// 施工パッケージ価格表選択画面ソース
    /// </summary>
    public interface IPriceTableSelectionConstructionPackageScreenSource : IPriceTableSelectionScreenSource
    {
        Dictionary<ConstructionPackageFormulaType, ConstructionPackageFormulaTypeDBEntity> DBConstructionPackageDisplayFormulas { get; }
    }
}
