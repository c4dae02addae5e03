/*
 * Each test builds one or more master files from their templates with the DAOs, as the updaters
 * fill them, then opens the matching DB library afresh and checks that a lookup returns the
 * written rows. Every test starts with TestFiles.Reset, so no file survives from another test.
 * Each library is disposed before the next one opens and reads only what the fill delegate
 * committed. Where one lookup feeds another, as with the round setting code, the value read first
 * becomes the key for the next library.
 */
using System;
using System.Linq;
using System.Threading;
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries;
using Privizo.Tests;
using Privizo.Types;
using Xunit;

namespace Privizo.SQLite.Tests
{
    /// <summary>
    /// Master files written as the updaters write them and read through the DB libraries that the
    /// client's screens and the core use.
    /// </summary>
    public class MasterReadTests
    {
        [SQLiteFact]
        public void RoundSettingOfAnOrdererIsFoundWithItsDetails()
        {
            TestFiles.Reset();
            // The orderer link, the setting and its detail go into one file in one committed
            // transaction, and the code R1 ties the three rows together.
            TestFiles.CreateMaster(DBFilePath.GetRoundSetting(), (c, t) =>
            {
                new OrdererToRoundSettingDao(c, t).Upsert(new OrdererToRoundSettingDBEntity { OrdererCode = "O1", RoundSettingCode = "R1" });
                new RoundSettingDao(c, t).Upsert(new RoundSettingDBEntity { RoundSettingCode = "R1", RoundSettingName = "Standard", IsEnableMultiSundryExpenseRound = true });
                new RoundSettingDetailDao(c, t).Upsert(new RoundSettingDetailDBEntity { RoundSettingCode = "R1", Category01 = "A", RoundLength = 3 });
            });

            string code;
            using (var library = new OrdererToRoundSettingDBLibrary())
            {
                // The code is taken from the orderer link rather than written literally, so a
                // wrong link also breaks the two lookups that follow.
                code = library.Select("O1").RoundSettingCode;
            }

            using (var library = new RoundSettingDBLibrary())
            {
                Assert.True(library.Select(code).IsEnableMultiSundryExpenseRound);
            }

            using (var library = new RoundSettingDetailDBLibrary())
            {
                // Assert.Single fails unless exactly one detail row comes back for the code, and
                // it returns that row, so the length 3 written above is checked on it.
                Assert.Equal(3, Assert.Single(library.Select(code)).RoundLength);
            }
        }

        [SQLiteFact]
        public void LicenceDistrictsOrderersAndYearsAreOfferedForANewConstruction()
        {
            TestFiles.Reset();
            TestFiles.CreateMaster(DBFilePath.GetLicense(), (c, t) =>
            {
                // Two districts with different project kinds let the kind filter below be seen
                // excluding one of them.
                new LicenseDistrictDao(c, t).Upsert(new LicenseDistrictDBEntity { LicenseDistrictCode = "L1", LicenseDistrictName = "North", ProjectKindCode = 1 });
                new LicenseDistrictDao(c, t).Upsert(new LicenseDistrictDBEntity { LicenseDistrictCode = "L2", LicenseDistrictName = "South", ProjectKindCode = 2 });
                new OrdererDao(c, t).Upsert(new OrdererDBEntity { OrdererCode = "O1", OrdererName = "City", DefaultStackViewType = default(StackViewType) });
                new LicenseDistrictToOrdererDao(c, t).Upsert(new LicenseDistrictToOrdererDBEntity { LicenseDistrictCode = "L1", OrdererCode = "O1" });
                new UnitPriceDistrictDao(c, t).Upsert(new UnitPriceDistrictDBEntity { UnitPriceDistrictCode = "U1", UnitPriceDistrictName = "Area 1" });
                new OrdererToUnitPriceDistrictDao(c, t).Upsert(new OrdererToUnitPriceDistrictDBEntity { OrdererCode = "O1", UnitPriceDistrictCode = "U1" });
                new UnitPriceYearsDao(c, t).Upsert(new UnitPriceYearsDBEntity { UnitPriceDistrictCode = "U1", UnitPriceYear = "2024", UnitPriceMonth = "04", UnitPriceRevision = 1, IsOldData = true });
            });

            using (var library = new LicenseDistrictDBLibrary())
            {
                // Asking for kind 1 must return L1 alone, because L2 was written with kind 2.
                Assert.Equal("L1", Assert.Single(library.SelectList(1)).LicenseDistrictCode);
            }

            using (var library = new OrdererDBLibrary())
            {
                // The orderer is reached through the district-to-orderer link written above, not
                // by its own code.
                Assert.Equal("City", Assert.Single(library.SelectList("L1")).OrdererName);
            }

            using (var library = new UnitPriceDistrictDBLibrary())
            {
                // The unit price district is likewise found through the orderer link, keyed by O1.
                Assert.Equal("U1", Assert.Single(library.SelectList("O1")).UnitPriceDistrictCode);
            }

            using (var library = new UnitPriceYearsDBLibrary())
            {
                // The year row keeps its IsOldData flag when it is read back by district.
                Assert.True(Assert.Single(library.Select("U1")).IsOldData);
            }
        }

        [SQLiteFact]
        public void NoticesOfTheDayUnitsAndDataVersionsAreRead()
        {
            TestFiles.Reset();
            // The two notices have separate publication windows, and only the first covers the
            // moment asked about below.
            TestFiles.CreateMaster(DBFilePath.GetNotification(), (c, t) =>
            {
                new NotificationDao(c, t).Upsert(new NotificationDBEntity { NotificationCode = "N1", Subject = "Now", PublicationStartDate = new DateTime(2024, 4, 1), PublicationEndDate = new DateTime(2024, 4, 30) });
                new NotificationDao(c, t).Upsert(new NotificationDBEntity { NotificationCode = "N2", Subject = "Later", PublicationStartDate = new DateTime(2024, 6, 1), PublicationEndDate = new DateTime(2024, 6, 30) });
            });
            // UnitDao.Insert is asynchronous, and Wait blocks so the rows exist before the fill's
            // transaction is committed.
            TestFiles.CreateMaster(DBFilePath.GetMaster(), (c, t) =>
                new UnitDao(c, t).Insert(new[] { new UnitDBEntity { Unit = "m", DisplayOrder = 2 }, new UnitDBEntity { Unit = "t", DisplayOrder = 1 } }, CancellationToken.None).Wait());
            TestFiles.CreateMaster(DBFilePath.GetVersion(), (c, t) => new VersionDao(c, t).Upsert(new VersionDBEntity { FileName = "License.sqlite3", Version = 7 }));

            using (var library = new NotificationDBLibrary())
            {
                // The moment queried is in the evening of N1's last publication day, while that
                // end is stored at midnight. N1 is still returned, so the end day counts in full.
                // N2's window has not yet begun.
                Assert.Equal("N1", Assert.Single(library.Select(new DateTime(2024, 4, 30, 18, 0, 0))).NotificationCode);
            }

            using (var library = new UnitDBLibrary())
            {
                // Units are sorted by name before the comparison, so the check covers which units
                // come back, not the display order they were written with.
                Assert.Equal(new[] { "m", "t" }, library.Select().Select(x => x.Unit).OrderBy(x => x));
            }

            using (var library = new VersionDBLibrary())
            {
                // The library reads, resets and reads again. The reset sets the stored version to
                // 0 rather than removing the row, and a file name with no row reads as null.
                Assert.Equal(7, library.Select("License.sqlite3").Version);
                library.ResetVersion("License.sqlite3");
                Assert.Equal(0, library.Select("License.sqlite3").Version);
                Assert.Null(library.Select("Other.sqlite3"));
            }
        }

        [SQLiteFact]
        public void ReportsPdfParsersMachineLossesAndStackAreasAreRead()
        {
            TestFiles.Reset();
            // The same four arguments go to the report libraries below, so writer and reader
            // resolve the same file path.
            TestFiles.CreateMaster(DBFilePath.GetReport("2024", "04", 1, "01"), (c, t) =>
            {
                // These are the report, the template and the constitution row that links R1 to T1,
                // and the template lookup by report code depends on that link.
                new ReportDao(c, t).Insert(new[] { new ReportDBEntity { ReportCode = "R1", ReportName = "Summary" } }, CancellationToken.None).Wait();
                new ReportTemplateDao(c, t).Insert(new[] { new ReportTemplateDBEntity { ReportTemplateCode = "T1", ReportTemplateName = "A4", ReportTemplateData = "x" } }, CancellationToken.None).Wait();
                new ReportConstitutionDao(c, t).Insert(new[] { new ReportConstitutionDBEntity { ReportCode = "R1", ReportTemplateCode = "T1" } }, CancellationToken.None).Wait();
            });
            TestFiles.CreateMaster(DBFilePath.GetPDF(), (c, t) =>
            {
                new PDFParserDao(c, t).Upsert(new PDFParserDBEntity { PDFParserType = 3, PDFParserName = "Format 3" });
                new OrdererToPDFParserDao(c, t).Upsert(new OrdererToPDFParserDBEntity { OrdererCode = "O1", PDFParserType = 3 });
            });
            TestFiles.CreateMaster(DBFilePath.GetMachineLoss("2024", "04", 1, "01"), (c, t) =>
                new MachineLossDetailDao(c, t).Insert(new[] { new MachineLossDetailDBEntity { MachineLossCode = "M1", MachineLossSequence = 1, BasePrice = "1000" } }, CancellationToken.None).Wait());
            // The stack area row and its hierarchy node share code S1, and the extension library
            // below joins them.
            TestFiles.CreateMaster(DBFilePath.GetStackArea("2024", "04", 1, "O1"), (c, t) =>
            {
                new StackAreaDao(c, t).InsertStackArea(new[] { new StackAreaDBEntity { StackAreaCode = "S1", StackAreaName = "Direct", StackAreaType = 1 } }, CancellationToken.None).Wait();
                new StackAreaDao(c, t).InsertStackAreaHierarchy(new[] { new StackAreaHierarchyDBEntity { Node = 1, ParentNode = 0, StackAreaCode = "S1" } }, CancellationToken.None).Wait();
            });

            using (var library = new ReportDBLibrary("2024", "04", 1, "01"))
            {
                Assert.Equal("R1", Assert.Single(library.SelectAll()).ReportCode);
            }

            using (var library = new ReportTemplateDBLibrary("2024", "04", 1, "01"))
            {
                Assert.Equal("A4", Assert.Single(library.SelectFromReportCode("R1")).ReportTemplateName);
            }

            using (var library = new PDFParserDBLibrary())
            {
                Assert.Equal("Format 3", Assert.Single(library.Select("O1")).PDFParserName);
            }

            using (var library = new MachineLossDetailDBLibrary("2024", "04", 1, "01"))
            {
                // The detail is found by code and sequence, and BasePrice comes back as text.
                Assert.Equal("1000", library.Select("M1", 1).BasePrice);
            }

            using (var library = new StackAreaHierarchyExtensionDBLibrary("2024", "04", 1, "O1"))
            {
                // The row is found through the hierarchy, but its type comes from the stack area
                // row, so this checks the join on S1. The stored integer 1 maps to the enum value
                // cast here.
                Assert.Equal((StackAreaType)1, Assert.Single(library.Select()).StackAreaType);
            }
        }
    }
}
