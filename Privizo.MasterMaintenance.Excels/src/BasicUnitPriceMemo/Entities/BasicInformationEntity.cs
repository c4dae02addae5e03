/*
 * Carries the nine values read from the 基本情報 sheet, each wrapped in its own element type.
 * BasicUnitPriceMemoExcel builds it only after the code, name and update date have passed its
 * checks. Its Code and DisplayCode properties read the Value of two of these elements.
 */
using Privizo.Elements;

namespace Privizo.MasterMaintenance.Excels.BasicUnitPriceMemo.Entities
{
    /// <summary>
    /// All properties have private setters and only the constructor assigns them, so no code
    /// outside this class can change an instance after it is built.
    /// </summary>
    public sealed class BasicInformationEntity
    {
        /// <summary>
        /// 基礎単価コード
        /// </summary>
        public BasicUnitPriceCodeElement BasicUnitPriceCode { get; private set; }

        /// <summary>
        /// 基礎単価表示コード
        /// </summary>
        public BasicUnitPriceDisplayCodeElement BasicUnitPriceDisplayCode { get; private set; }

        /// <summary>
        /// 基礎単価名称
        /// </summary>
        public BasicUnitPriceNameElement BasicUnitPriceName { get; private set; }

        /// <summary>
        /// 基礎単価名称カナ
        /// </summary>
        public BasicUnitPriceNameKanaElement BasicUnitPriceNameKana { get; private set; }

        /// <summary>
        /// 基礎単価名称別名
        /// </summary>
        public BasicUnitPriceNameAliasElement BasicUnitPriceNameAlias { get; private set; }

        /// <summary>
        /// 基礎単価規格名称
        /// </summary>
        public BasicUnitPriceStandardNameElement BasicUnitPriceStandardName { get; private set; }

        /// <summary>
        /// 単位
        /// </summary>
        public UnitElement Unit { get; private set; }

        /// <summary>
        /// 更新日
        /// </summary>
        public UpdateDateElement UpdateDate { get; private set; }

        /// <summary>
        /// 備考
        /// </summary>
        public BasicUnitPriceRemarksElement Remarks { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="basicUnitPriceCode"></param>
        /// <param name="basicUnitPriceDisplayCode"></param>
        /// <param name="basicUnitPriceName"></param>
        /// <param name="basicUnitPriceNameKana"></param>
        /// <param name="basicUnitPriceNameAlias"></param>
        /// <param name="basicUnitPriceStandardName"></param>
        /// <param name="unit"></param>
        /// <param name="updateDate"></param>
        /// <param name="remarks"></param>
        public BasicInformationEntity(
            BasicUnitPriceCodeElement basicUnitPriceCode,
            BasicUnitPriceDisplayCodeElement basicUnitPriceDisplayCode,
            BasicUnitPriceNameElement basicUnitPriceName,
            BasicUnitPriceNameKanaElement basicUnitPriceNameKana,
            BasicUnitPriceNameAliasElement basicUnitPriceNameAlias,
            BasicUnitPriceStandardNameElement basicUnitPriceStandardName,
            UnitElement unit,
            UpdateDateElement updateDate,
            BasicUnitPriceRemarksElement remarks)
        {
            // Arguments are stored as given with no null checks. Parameter order follows the
            // sheet's label rows A1 to A9, with the display code second.
            BasicUnitPriceCode = basicUnitPriceCode;
            BasicUnitPriceDisplayCode = basicUnitPriceDisplayCode;
            BasicUnitPriceName = basicUnitPriceName;
            BasicUnitPriceNameKana = basicUnitPriceNameKana;
            BasicUnitPriceNameAlias = basicUnitPriceNameAlias;
            BasicUnitPriceStandardName = basicUnitPriceStandardName;
            Unit = unit;
            // In the reader this wraps the date parsed from B8 with DateTime.TryParse.
            UpdateDate = updateDate;
            Remarks = remarks;
        }
    }
}
