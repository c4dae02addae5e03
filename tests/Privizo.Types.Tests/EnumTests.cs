/*
 * Tests of the enum helpers: display labels taken from attributes, conversion of numbers, strings
 * and nulls to enums with fallbacks, and conversion of domain codes to enums and back. The checks
 * are pure conversions and share no state.
 */
using System;
using System.ComponentModel;
using Xunit;

namespace Privizo.Types.Tests
{
    public class EnumTests
    {
        [Fact]
        public void GetDisplayName_GivesTheDisplayAttribute_ForAnAliasToo_ElseTheMemberName()
        {
            // Where a Display attribute is present its text is returned; the Restore case shows
            // that a member without one gives its own name.
            Assert.Equal("諸雑費(率＋まるめ)", BasicUnitPriceType.SundryExpenseRateRound.GetDisplayName());
            // 013 writes DiscountRound: the same value, so the same label.
            Assert.Equal("諸雑費(率＋まるめ)", BasicUnitPriceType.DiscountRound.GetDisplayName());
            Assert.Equal("Restore", BackupRestoreType.Restore.GetDisplayName());

            // The type converter is expected to give the same label as GetDisplayName, here called
            // with a null context and culture.
            var converter = new EnumDisplayTypeConverter(typeof(CorrectionType));
            Assert.Equal("表選択値", converter.ConvertTo(null, null, CorrectionType.TableSelect, typeof(string)));
        }

        [Fact]
        public void ToEnum_KeepsADefinedValue_ElseGivesTheDefault_ElseTheFirstDefinedValue()
        {
            Assert.Equal(CorrectionType.Switch, 60.ToEnum(CorrectionType.Constant));
            // 61 is not a member, so the given default comes back.
            Assert.Equal(CorrectionType.Constant, 61.ToEnum(CorrectionType.Constant));
            Assert.Equal(ConstructionPackageFormulaType.KEIHI_SIKYUHIN, ((short)4).ToEnum<ConstructionPackageFormulaType>());
            // No default given and 0 is not a member: the first defined value.
            Assert.Equal(ConstructionPackageFormulaType.DEFAULT, 99L.ToEnum<ConstructionPackageFormulaType>());
            Assert.Equal(LicenseKind.Data, "1".ToEnum(LicenseKind.System));
            // A null input also falls back to the default.
            Assert.Equal(LicenseKind.System, ((long?)null).ToEnum(LicenseKind.System));
            // A combination of defined flags is kept.
            Assert.Equal(ExpenseItemEditableType.ExpenseDetails | ExpenseItemEditableType.InverseCalculation, ((short)3).ToEnum<ExpenseItemEditableType>());
        }

        [Fact]
        public void DomainCodes_ConvertToTheirEnums_AndBack()
        {
            Assert.Equal(ConstructionPackageDetailType.K1, "K1".ToConstructionPackageDetailType());
            // A code outside the known set throws rather than returning a default.
            Assert.Throws<NotSupportedException>(() => "X9".ToConstructionPackageDetailType());
            Assert.Equal(CorrectionType.InputSelect, CorrectionTypeExtension.ToCorrectionType("入力／選択値"));
            Assert.Throws<NotSupportedException>(() => CorrectionTypeExtension.ToCorrectionType("定数"));

            Assert.Equal(QuantityRoundSettingKindType.Loss, BasicUnitPriceType.MachineLoss.ToQuantityRoundSettingKindType());
            // The mapping crosses names: MachineLoss maps to Loss, while Loss maps to WearLoss.
            Assert.Equal(QuantityRoundSettingKindType.WearLoss, BasicUnitPriceType.Loss.ToQuantityRoundSettingKindType());
            Assert.Equal(QuantityRoundSettingKindType.Labor, BasicUnitPriceType.LaborCost.ToQuantityRoundSettingKindType());
            // Material, a type with no specific kind, is expected to fall to Other.
            Assert.Equal(QuantityRoundSettingKindType.Other, BasicUnitPriceType.Material.ToQuantityRoundSettingKindType());

            Assert.Equal("K*t''", ConstructionPackageFreeLoanMachineFormulaType.Time.GetPlaceHolderValue());
            Assert.Equal("T*'", ConstructionPackageFreeLoanMachineFormulaType.TimeRepair.GetPlaceHolderValue());

            Assert.True(CorrectionOriginType.Coefficient.IsMarketUnitPriceOrigin());
            // The combination includes Coefficient but is expected false, so the check does not
            // accept a value just because Coefficient is one of its flags.
            Assert.False((CorrectionOriginType.SiteClosingCorrection | CorrectionOriginType.Coefficient).IsMarketUnitPriceOrigin());
        }
    }
}
