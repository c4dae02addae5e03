/*
 * Replaces one rounding setting, identified by the code on the basic information sheet, with the
 * contents of a workbook, and does all of this work in the constructor. The header row is built
 * from the basic information, classification and other sheets. One detail row is built for each
 * rounding entry of five sheets, plus one for the single unit price correction entry. ToDetail
 * builds each detail row and reads the entries by property name, because they are different entity
 * types collected as plain objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.Elements;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels.RoundSetting;
using Privizo.MasterMaintenance.Excels.RoundSetting.Entities;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 端数設定読み込みのモデル（生成時に読み込みます）
    /// </summary>
    public class LoadRoundSettingModel
    {
        /// <summary>
        /// 端数設定と、各シートの分類ごとの円止め・有効数字・丸めを置き換えます。
        /// シートの分類 Category00～08 は明細の Category01～09 に入ります。
        /// </summary>
        public LoadRoundSettingModel(string path, RoundSettingExcelVersion excelVersion, int userCode, DateTime now)
        {
            var excel = new RoundSettingExcel(new FilePathElement(path), excelVersion);
            var code = excel.BasicInformation.RoundSettingCode.Value;
            // The list is typed as object because the sheets yield different entity types.
            // ToDetail reads them by reflection, so every entry added here must expose YenStop,
            // SignificantDigits and Round properties.
            var settings = new List<object>();
            settings.AddRange(excel.Classification.RoundSettings);
            settings.AddRange(excel.Yardstick.RoundSettings);
            settings.AddRange(excel.MachineOperation.RoundSettings);
            settings.AddRange(excel.ConstructionPackage.RoundSettings);
            settings.AddRange(excel.MarketUnitPrice.RoundSettings);
            settings.Add(excel.UnitPriceCorrection);

            ModelHelper.Write((connection, transaction) =>
            {
                var settingDao = new RoundSettingDao(connection);
                var detailDao = new RoundSettingDetailDao(connection);
                // Both the header and the details for this code are deleted before anything is
                // inserted, so detail rows that are no longer in the workbook do not survive.
                settingDao.Delete(code);
                detailDao.Delete(code);
                settingDao.Insert(new RoundSettingDBEntity
                {
                    RoundSettingCode = code,
                    RoundSettingName = excel.BasicInformation.RoundSettingName.Value,
                    IsAdvancedSetting = excel.BasicInformation.IsAdvancedSetting.Value ? 1 : 0,
                    IsDivideLevel = excel.Classification.IsDivideLevel.Value ? 1 : 0,
                    IsAddUp1Yen = excel.Other.IsAddUp1Yen.Value ? 1 : 0,
                    IsRateOnlyCalculation = excel.Other.IsRateOnlyCalculation.Value ? 1 : 0,
                    IsEnableMultiSundryExpenseRound = excel.Other.IsEnableMultiSundryExpenseRound.Value,
                    MinusRoundDirection = (int)excel.Other.MinusRoundDirection.Value,
                    Remarks = excel.BasicInformation.Remarks.Value,
                    Enabled = true,
                    UpdateUserCode = userCode,
                    UpdateTimestamp = now,
                });
                // Writes one detail row per collected entry, in the order the sheets were added
                // above.
                foreach (var setting in settings)
                {
                    detailDao.Insert(ToDetail(code, setting, userCode, now));
                }
            });
        }

        private static RoundSettingDetailDBEntity ToDetail(string code, object setting, int userCode, DateTime now)
        {
            var type = setting.GetType();
            // Formats n with two digits, so Category(3) reads the property "Category03". When an
            // entry type has no such property, or the element is null, that column is stored as
            // null.
            string Category(int n) => ((CategoryElement)type.GetProperty($"Category{n:00}")?.GetValue(setting))?.Value;
            // These three lookups have no null check, unlike the categories, so an entry type that
            // lacks one of them throws here and nothing is inserted for it.
            var yenStop = (YenStopEntity)type.GetProperty("YenStop").GetValue(setting);
            var significantDigits = (SignificantDigitsEntity)type.GetProperty("SignificantDigits").GetValue(setting);
            var round = (RoundEntity)type.GetProperty("Round").GetValue(setting);
            // Booleans are stored as 1 or 0, and the method values are cast to their integer form.
            return new RoundSettingDetailDBEntity
            {
                RoundSettingCode = code,
                Category01 = Category(0),
                Category02 = Category(1),
                Category03 = Category(2),
                Category04 = Category(3),
                Category05 = Category(4),
                Category06 = Category(5),
                Category07 = Category(6),
                Category08 = Category(7),
                Category09 = Category(8),
                IsYenStop = yenStop.IsYenStop.Value ? 1 : 0,
                YenStopLength = (int)yenStop.YenStopLength.Value,
                YenStopMethod = (int)yenStop.YenStopMethod.Value,
                IsSignificantDigits = significantDigits.IsSignificantDigits.Value ? 1 : 0,
                SignificantDigitsLength = significantDigits.SignificantDigitsLength.Value,
                SignificantDigitsMethod = (int)significantDigits.SignificantDigitsMethod.Value,
                RoundLength = round.RoundLength.Value,
                RoundMethod = (int)round.RoundMethod.Value,
                Enabled = true,
                UpdateUserCode = userCode,
                UpdateTimestamp = now,
            };
        }
    }
}
