/*
 * Checks how Season parses years and season spellings and how seasons order and compare, and how
 * MultiWeek.CalculateRepeatDay places a date within a rotation of days.
 */
using GaltaRa.Common.Environment.DateTime;
using GaltaRa.Common.FlightSimulator.Times;
using Xunit;

namespace GaltaRa.Tests.Flightplans
{
    public class SeasonTests
    {
        [Fact]
        public void Season_OrdersWithinAYearAndMatchesAllSpellings()
        {
            Season summer = new Season(2023, "Su");
            // The two-digit year 23 becomes 2023.
            Season winter = new Season(23, "winter");

            Assert.Equal(2023, winter.Year);
            // Spring comes before Summer, which comes before FA and Winter within the same year;
            // Su and FA are accepted as short forms.
            Assert.True(summer.TimeOfYear < winter.TimeOfYear);
            Assert.True(new Season(2023, "Spring").TimeOfYear < summer.TimeOfYear);
            Assert.True(summer.TimeOfYear < new Season(2023, "FA").TimeOfYear);
            Assert.Equal(summer, new Season(2023, "Summer"));
            Assert.NotEqual(summer, new Season(2024, "Summer"));
            Assert.Equal("Winter 2023", winter.ToString());
            // A default Season prints as an empty string.
            Assert.Equal("", new Season().ToString());
        }

        [Theory]
        [InlineData(2024, 1, 7, 7, 6)]   // a Sunday
        [InlineData(2024, 1, 7, 1, 0)]
        [InlineData(2024, 1, 15, 14, 7)] // two-week cycles counted from Monday 1 Jan 0001
        public void CalculateRepeatDay_CountsFromMonday(int year, int month, int day, int rotation, int expected)
        {
            // Jan 15 2024 is day 738899 counted from Monday 1 Jan 0001, and 738899 mod 14 = 7; a
            // rotation of 1 always gives 0.
            Assert.Equal(expected, MultiWeek.CalculateRepeatDay(new System.DateTime(year, month, day, 23, 59, 0), rotation));
        }
    }
}
