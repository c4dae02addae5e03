/*
 * Checks two entity helpers. GroupByYears reduces categories of mixed subclasses to one
 * GeneralYears for each distinct set of the first three arguments. GetLicenseStatus places a
 * moment against a user's start and end dates.
 */
using System;
using System.Linq;
using Privizo.Types;
using Privizo.WebAPI.Entities.Generals;
using Privizo.WebAPI.Entities.Licenses;
using Xunit;

namespace Privizo.WebAPI.Entities.Tests
{
    public class EntityTests
    {
        [Fact]
        public void GroupByYears_GivesEachRevisionOnce_InTheOrderFirstSeen()
        {
            var categories = new GeneralCategory[]
            {
                new GeneralCategory("2023", "04", 1, "A"),
                new GeneralOrdererCategory("2022", "10", 2, "B"),
                new GeneralCategory("2023", "04", 1, "C"),
                new GeneralCategory("2023", "04", 2, "A"),
                new GeneralStandardCategory("2022", "10", 2, "B", "S1"),
            };

            var years = categories.GroupByYears().ToArray();

            // The order is that of first appearance: entries one, two and four give the results.
            // Entry three repeats entry one, and entry five, a standard category, repeats the
            // orderer one, so neither the subclass nor the last argument counts.
            Assert.Equal(new[]
            {
                new GeneralYears("2023", "04", 1),
                new GeneralYears("2022", "10", 2),
                new GeneralYears("2023", "04", 2),
            }, years);
        }

        [Fact]
        public void GetLicenseStatus_IsValidFromStartToEndInclusive()
        {
            var user = new LicenseUserEntity { ValidStartDate = new DateTime(2024, 4, 1), ValidEndDate = new DateTime(2025, 3, 31) };

            Assert.Equal(LicenseStatus.NotYetValid, user.GetLicenseStatus(new DateTime(2024, 3, 31, 23, 59, 59)));
            Assert.Equal(LicenseStatus.Valid, user.GetLicenseStatus(new DateTime(2024, 4, 1)));
            Assert.Equal(LicenseStatus.Valid, user.GetLicenseStatus(new DateTime(2025, 3, 31)));
            // One second past the end moment is already Expired, so the end is compared as a point
            // in time, not as a whole day.
            Assert.Equal(LicenseStatus.Expired, user.GetLicenseStatus(new DateTime(2025, 3, 31, 0, 0, 1)));

            user.ValidEndDate = null;
            // A null end date means the status stays Valid however late the moment is.
            Assert.Equal(LicenseStatus.Valid, user.GetLicenseStatus(new DateTime(2099, 1, 1)));
        }
    }
}
