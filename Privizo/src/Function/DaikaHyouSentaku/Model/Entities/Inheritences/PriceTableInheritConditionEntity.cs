/*
 * Brings inheritance rows from three kinds of price table (yardstick, machine operation and
 * construction package) into one shape. That shape is the owning table, condition and item codes,
 * plus the type, table code, condition code and item code of the table they inherit from. Each
 * constructor throws ArgumentNullException on null input, maps its source's own table-code column
 * onto PriceTableCode, and converts the stored inherited table type with None given as the default
 * value. Because all three sources produce the same properties, later code can read inherited
 * conditions without knowing which kind of table they came from.
 */
using Privizo.Function.DaikaHyouSentaku.Model.Types;
using Privizo.SQLite.DBEntities;
using Privizo.Types;
using System;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.Inheritences
{
    /// <summary>
    /// 継承元価格表条件エンティティクラスです。
    /// </summary>
    public class PriceTableInheritConditionEntity
    {
        #region 列情報プロパティ

        /// <summary>
        /// 与条件送りコード(ENT)を取得します。
        /// </summary>
        public string PriceTableCode { get; }

        /// <summary>
        /// 条件コード(ENT)を取得します。
        /// </summary>
        public string ConditionCode { get; }

        /// <summary>
        /// 条件項目コード(ENT)を取得します。
        /// </summary>
        public string ConditionItemCode { get; }

        /// <summary>
        /// 継承元価格表種別を取得します。
        /// </summary>
        public InheritedPriceTableType InheritedPriceTableType { get; }

        /// <summary>
        /// 継承元価格表コード(ENT)を取得します。
        /// </summary>
        public string InheritedPriceTableCode { get; }

        /// <summary>
        /// 継承元条件コード(ENT)を取得します。
        /// </summary>
        public string InheritedConditionCode { get; }

        /// <summary>
        /// 継承元条件項目コード(ENT)を取得します。
        /// </summary>
        public string InheritedConditionItemCode { get; }

        #endregion

        #region パブリック メソッド

        /// <summary>
        /// 目地材料調整拡張ＤＢエンティティクラスからオブジェクトを生成します。
        /// </summary>
        /// <param name="yardstick">目地材料調整拡張ＤＢエンティティクラスを指定します。</param>
        /// <exception cref="ArgumentNullException">目地材評価条件ＤＢエンティティクラスがNULLの場合に例外が発生します。</exception>
        public PriceTableInheritConditionEntity(YardstickConditionInheritedConditionDBEntity yardstick)
        {
            //引数チェック
            if (yardstick == null) { throw new ArgumentNullException(); }

            // The yardstick code becomes PriceTableCode, giving all three sources the same key
            // property.
            this.PriceTableCode = yardstick.YardstickCode;
            this.ConditionCode = yardstick.ConditionCode;
            this.ConditionItemCode = yardstick.ConditionItemCode;
            // The stored inherited table type is converted to the enum, with
            // InheritedPriceTableType.None given as the default value.
            this.InheritedPriceTableType = yardstick.InheritedPriceTableType.ToEnum<InheritedPriceTableType>(InheritedPriceTableType.None);
            // The inherited codes have no initializers, so null values in the row stay null here.
            this.InheritedPriceTableCode = yardstick.InheritedPriceTableCode;
            this.InheritedConditionCode = yardstick.InheritedConditionCode;
            this.InheritedConditionItemCode = yardstick.InheritedConditionItemCode;
        }

        /// <summary>
        /// 機械経費条件拡張ＤＢエンティティクラスからオブジェクトを生成します。
        /// </summary>
        /// <param name="machineOperation">機械経費条件拡張ＤＢエンティティクラスを指定します。</param>
        /// <exception cref="ArgumentNullException">機械経費条件継承元条件ＤＢエンティティクラスがNULLの場合に例外が発生します。</exception>
        public PriceTableInheritConditionEntity(MachineOperationConditionInheritedConditionDBEntity machineOperation)
        {
            //引数チェック
            if (machineOperation == null) { throw new ArgumentNullException(); }

            // The machine operation code fills PriceTableCode, in the same way the yardstick
            // constructor fills it.
            this.PriceTableCode = machineOperation.MachineOperationCode;
            this.ConditionCode = machineOperation.ConditionCode;
            this.ConditionItemCode = machineOperation.ConditionItemCode;
            // The conversion is the same as for yardstick rows, with None given as the default
            // value.
            this.InheritedPriceTableType = machineOperation.InheritedPriceTableType.ToEnum<InheritedPriceTableType>(InheritedPriceTableType.None);
            this.InheritedPriceTableCode = machineOperation.InheritedPriceTableCode;
            this.InheritedConditionCode = machineOperation.InheritedConditionCode;
            this.InheritedConditionItemCode = machineOperation.InheritedConditionItemCode;
        }

        /// <summary>
        /// 施工箇所別条件ＤＢエンティティクラスからオブジェクトを生成します。
        /// </summary>
        /// <param name="constructionPackage">施工箇所別条件ＤＢエンティティクラスを指定します。</param>
        /// <exception cref="ArgumentNullException">施工箇所条件継承元条件ＤＢエンティティクラスがNULLの場合に例外が発生します。</exception>
        public PriceTableInheritConditionEntity(ConstructionPackageConditionInheritedConditionDBEntity constructionPackage)
        {
            //引数チェック
            if (constructionPackage == null) { throw new ArgumentNullException(); }

            // The construction package code fills PriceTableCode.
            this.PriceTableCode = constructionPackage.ConstructionPackageCode;
            this.ConditionCode = constructionPackage.ConditionCode;
            this.ConditionItemCode = constructionPackage.ConditionItemCode;
            // The conversion is the same as in the other two constructors, with None given as the
            // default value.
            this.InheritedPriceTableType = constructionPackage.InheritedPriceTableType.ToEnum<InheritedPriceTableType>(InheritedPriceTableType.None);
            this.InheritedPriceTableCode = constructionPackage.InheritedPriceTableCode;
            this.InheritedConditionCode = constructionPackage.InheritedConditionCode;
            this.InheritedConditionItemCode = constructionPackage.InheritedConditionItemCode;
        }

        #endregion
    }
}
