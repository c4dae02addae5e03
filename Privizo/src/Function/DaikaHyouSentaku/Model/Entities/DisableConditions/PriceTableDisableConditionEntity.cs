/*
 * Brings disable-condition rows from yardstick, machine operation and construction package tables
 * into one shape. That shape is the owning table code, the condition's sequence number, its
 * formula text, and the condition and item codes it refers to. Each constructor throws
 * ArgumentNullException on null input and copies the columns unchanged, so these instances only
 * carry data. The formula is stored as text and never evaluated or checked here.
 */
using Privizo.SQLite.DBEntities;
using System;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.DisableConditions
{
    /// <summary>
    /// 使用禁止条件エンティティクラスです。
    /// </summary>
    public class PriceTableDisableConditionEntity
    {
        #region 列情報プロパティ

        /// <summary>
        /// 与条件送りコード(ENT)を取得します。
        /// </summary>
        public string PriceTablekCode { get; }

        /// <summary>
        /// 使用禁止条件順序(ENT)を取得します。
        /// </summary>
        public short DisableConditionSequence { get; }

        /// <summary>
        /// 使用禁止条件計算式(CHAR64)を取得します。
        /// </summary>
        public string DisableConditionFormula { get; }

        /// <summary>
        /// 使用禁止条件コード(ENT)を取得します。
        /// </summary>
        public string DisableConditionCode { get; }

        /// <summary>
        /// 使用禁止条件項目コード(ENT)を取得します。
        /// </summary>
        public string DisableConditionItemCode { get; }

        #endregion

        #region パブリック メソッド

        /// <summary>
        /// 目地材料調整拡張ＤＢエンティティクラスからオブジェクトを生成します。
        /// </summary>
        /// <param name="yardstick">目地材料調整拡張ＤＢエンティティクラスを指定します。</param>
        /// <exception cref="ArgumentNullException">目地材評価条件ＤＢエンティティクラスがNULLの場合に例外が発生します。</exception>
        public PriceTableDisableConditionEntity(YardstickConditionDisableConditionDBEntity yardstick)
        {
            //引数チェック
            if (yardstick == null) { throw new ArgumentNullException(); }

            // The yardstick code is stored under PriceTablekCode, the table key that all three
            // sources share.
            this.PriceTablekCode = yardstick.YardstickCode;
            // The sequence is copied as stored. Nothing here checks that sequence values are
            // unique or ordered.
            this.DisableConditionSequence = yardstick.DisableConditionSequence;
            // The formula is kept as raw text, and nulls in the row pass through because the
            // property has no initializer.
            this.DisableConditionFormula = yardstick.DisableConditionFormula;
            this.DisableConditionCode = yardstick.DisableConditionCode;
            this.DisableConditionItemCode = yardstick.DisableConditionItemCode;
        }

        /// <summary>
        /// 機械経費条件拡張ＤＢエンティティクラスからオブジェクトを生成します。
        /// </summary>
        /// <param name="machineOperation">機械経費条件拡張ＤＢエンティティクラスを指定します。</param>
        /// <exception cref="ArgumentNullException">機械経費条件継承元条件ＤＢエンティティクラスがNULLの場合に例外が発生します。</exception>
        public PriceTableDisableConditionEntity(MachineOperationConditionDisableConditionDBEntity machineOperation)
        {
            //引数チェック
            if (machineOperation == null) { throw new ArgumentNullException(); }

            // The machine operation code becomes the shared table key.
            this.PriceTablekCode = machineOperation.MachineOperationCode;
            this.DisableConditionSequence = machineOperation.DisableConditionSequence;
            this.DisableConditionFormula = machineOperation.DisableConditionFormula;
            this.DisableConditionCode = machineOperation.DisableConditionCode;
            this.DisableConditionItemCode = machineOperation.DisableConditionItemCode;
        }

        /// <summary>
        /// 施工箇所別条件ＤＢエンティティクラスからオブジェクトを生成します。
        /// </summary>
        /// <param name="constructionPackage">施工箇所別条件ＤＢエンティティクラスを指定します。</param>
        /// <exception cref="ArgumentNullException">施工箇所条件継承元条件ＤＢエンティティクラスがNULLの場合に例外が発生します。</exception>
        public PriceTableDisableConditionEntity(ConstructionPackageConditionDisableConditionDBEntity constructionPackage)
        {
            //引数チェック
            if (constructionPackage == null) { throw new ArgumentNullException(); }

            // The construction package code becomes the shared table key.
            this.PriceTablekCode = constructionPackage.ConstructionPackageCode;
            this.DisableConditionSequence = constructionPackage.DisableConditionSequence;
            this.DisableConditionFormula = constructionPackage.DisableConditionFormula;
            this.DisableConditionCode = constructionPackage.DisableConditionCode;
            this.DisableConditionItemCode = constructionPackage.DisableConditionItemCode;
        }

        #endregion
    }
}
