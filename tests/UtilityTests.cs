/*
 * Pins down the utility helpers through xUnit facts: ID-number parsing of birth date, sex and age
 * with sentinel results for bad input, full-month age counting, and the phone, MAC and four-part
 * version checks.
 */
using System;
using SyreTia.Utility;
using Xunit;

namespace Tests
{
    public class IDCardTests
    {
        [Fact]
        public void EighteenDigitNumberGivesBirthDateAgeAndSex()
        {
            // Digits 7 to 14 carry the birth date 19491231, so the year, month and day come back
            // as strings with leading zeros kept.
            const string id = "11010519491231002X";
            Assert.True(IDCardNoHelper.IsCorrectFormat(id));
            Assert.Equal("1949", IDCardNoHelper.GetYearOfBirth(id));
            Assert.Equal("12", IDCardNoHelper.GetMonthOfBirth(id));
            Assert.Equal("31", IDCardNoHelper.GetDateOfBirth(id));
            Assert.Equal(2, IDCardNoHelper.GetSex(id));
            // Age goes up on the birthday itself: 30 December 2024 gives 74 and 31 December gives
            // 75.
            Assert.Equal(74, IDCardNoHelper.GetAge(id, new DateTime(2024, 12, 30)));
            Assert.Equal(75, IDCardNoHelper.GetAge(id, new DateTime(2024, 12, 31)));
        }

        [Fact]
        public void FifteenDigitNumberIsReadAsNineteenHundreds()
        {
            // The 15-digit form has a two-digit year, 67, which must be read as 1967.
            const string id = "130503670401001";
            Assert.Equal("1967", IDCardNoHelper.GetYearOfBirth(id));
            Assert.Equal("04", IDCardNoHelper.GetMonthOfBirth(id));
            Assert.Equal("01", IDCardNoHelper.GetDateOfBirth(id));
            Assert.Equal(1, IDCardNoHelper.GetSex(id));
            Assert.Equal(57, IDCardNoHelper.GetAge(id, new DateTime(2024, 4, 1)));
        }

        [Fact]
        public void MalformedNumberOrImpossibleDateIsRejected()
        {
            // Month 13 fails the format check, and each getter then returns its malformed
            // sentinel: -2 for numbers and an empty string for text.
            const string badMonth = "110105194913310021";
            Assert.False(IDCardNoHelper.IsCorrectFormat(badMonth));
            Assert.Equal(-2, IDCardNoHelper.GetAge(badMonth, DateTime.Now));
            Assert.Equal(-2, IDCardNoHelper.GetSex(badMonth));
            Assert.Equal("", IDCardNoHelper.GetYearOfBirth(badMonth));
            // 30 February passes the pattern but is no date.
            Assert.Equal(-1, IDCardNoHelper.GetAgeMonth("110105194902300021", DateTime.Now));
        }

        [Fact]
        public void AgeInMonthsCountsOnlyFullMonths()
        {
            // Only completed months count, so 20 May to 10 June is 0 and 10 May 2023 to 9 May 2024
            // stops at 11.
            Assert.Equal(0, AgeUtil.GetAgeMonth(new DateTime(2024, 5, 10), new DateTime(2024, 5, 20)));
            Assert.Equal(0, AgeUtil.GetAgeMonth(new DateTime(2024, 5, 20), new DateTime(2024, 6, 10)));
            Assert.Equal(1, AgeUtil.GetAgeMonth(new DateTime(2024, 5, 10), new DateTime(2024, 6, 10)));
            Assert.Equal(11, AgeUtil.GetAgeMonth(new DateTime(2023, 5, 10), new DateTime(2024, 5, 9)));
        }
    }

    public class FormatTests
    {
        [Fact]
        public void PhoneNumberNeedsElevenDigitsAndAKnownPrefix()
        {
            // Prefixes 13, 16 and 19 pass and 12 fails; ten digits fail even with a passing
            // prefix.
            Assert.True(RegexDeal.CheckPhoneNo("13812345678"));
            Assert.True(RegexDeal.CheckPhoneNo("16612345678"));
            Assert.True(RegexDeal.CheckPhoneNo("19112345678"));
            Assert.False(RegexDeal.CheckPhoneNo("12812345678"));
            Assert.False(RegexDeal.CheckPhoneNo("1381234567"));
        }

        [Fact]
        public void MacAddressTakesDashesOrColons()
        {
            Assert.True(MACHelper.IsCorrectFormat("00-1a-2B-3c-4D-5e"));
            Assert.True(MACHelper.IsCorrectFormat("00:1A:2B:3C:4D:5E"));
            Assert.False(MACHelper.IsCorrectFormat("00-1A-2B-3C-4D"));
            Assert.False(MACHelper.IsCorrectFormat(null));
        }

        [Fact]
        public void FourPartVersionsCompareByEachPart()
        {
            // Parts compare as numbers, so 10 beats 9, and an earlier part decides before any
            // later one.
            Assert.True(VersionHelper.VersionCompare("1.2.10.0", "1.2.9.9") > 0);
            Assert.True(VersionHelper.VersionCompare("1.2.9.9", "1.3.0.0") < 0);
            Assert.Equal(0, VersionHelper.VersionCompare("2.0.0.1", "2.0.0.1"));
        }
    }
}
