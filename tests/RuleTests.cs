/*
 * Checks the booking rules that need no service: NIF validation, how CustomParse reads typed
 * amounts, the recommended hours ServiceViewModel derives from JSON answers, and the total
 * BookingCheckoutViewModel gives after credits and tax. Each test builds its object directly and
 * asserts on returned values.
 */
using System.Collections.Generic;
using BelnoVel.Classes;
using BelnoVel.Droid.Views;
using BelnoVel.ViewModels;
using Newtonsoft.Json;
using Xunit;

namespace BelnoVel.Tests
{
    /// <summary>
    /// The rules the booking jobs rest on that need no service.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void ValidateNIFChecksLengthPrefixAndCheckDigit()
        {
            Assert.True(UtilsMobile.ValidateNIF("123456789"));
            Assert.True(UtilsMobile.ValidateNIF("501964843"));
            Assert.False(UtilsMobile.ValidateNIF("123456780"));
            Assert.False(UtilsMobile.ValidateNIF("12345678"));
            Assert.False(UtilsMobile.ValidateNIF("12345678A"));
            Assert.False(UtilsMobile.ValidateNIF("423456784"));
        }

        [Fact]
        public void CustomParseReadsTwoDecimalsWhateverTheSeparators()
        {
            var Activity = new BookingDetailActivity();
            // The last two digits are read as cents whatever the separators: "1.234,50" gives
            // 1234.5, a bare "12" gives 0.12, and text with no number gives 0.
            Assert.Equal(1234.5, Activity.CustomParse("1.234,50"));
            Assert.Equal(12.5, Activity.CustomParse("12,50"));
            Assert.Equal(0.12, Activity.CustomParse("12"));
            Assert.Equal(0, Activity.CustomParse("abc"));
        }

        /// <summary>
        /// The recommended hours for two answers: detail 1 takes an hour a unit, detail 2 half an
        /// hour, and the options run from 2 to 8 hours.
        /// </summary>
        private static decimal Recommended(int SubTypeID, string Value1, string Value2)
        {
            // Both answers have a zero minimum, and the detail IDs match the PropertyIDs 1 and 2,
            // so each answer is multiplied by its own detail's minutes.
            var Model = new ServiceViewModel
            {
                ServiceSubTypeID = SubTypeID,
                HasRecommendHours = true,
                Details = JsonConvert.SerializeObject(new List<RangeModel>
                {
                    new RangeModel { PropertyID = 1, Value = Value1, MinValue = "0" },
                    new RangeModel { PropertyID = 2, Value = Value2, MinValue = "0" }
                }),
                SDetails = new List<ServiceDetails>
                {
                    new ServiceDetails { ServiceDetailID = 1, Time = 60 },
                    new ServiceDetails { ServiceDetailID = 2, Time = 30 }
                },
                HoursToBook = new List<HoursBookModel> { new HoursBookModel { Value = 2 }, new HoursBookModel { Value = 8 } }
            };
            Model.CalculateTotalRecommendHours();
            return Model.RecommendedHours;
        }

        [Fact]
        public void CalculateTotalRecommendHoursSumsClampsAndScalesSubType10()
        {
            // 3 × 60 + 2 × 30 = 240 minutes, which is 4 hours. 60 minutes is raised to the 2-hour
            // floor and 600 is cut to the 8-hour cap. "x" adds nothing. For sub type 10, 50 units
            // come to 5 rather than the cap, so its sum is scaled.
            Assert.Equal(4, Recommended(1, "3", "2"));
            Assert.Equal(2, Recommended(1, "1", "0"));
            Assert.Equal(8, Recommended(1, "7", "6"));
            Assert.Equal(5, Recommended(1, "5", "x"));
            Assert.Equal(5, Recommended(10, "50", "0"));
        }

        private static decimal Total(decimal Credits)
        {
            var Model = new BookingCheckoutViewModel { ServicePrice = 100, Duration = 2, TaxPercentage = "23%", UserCredits = Credits, LExtras = new List<DropdownModel>() };
            return Model.UpdatePrice().Item3;
        }

        [Fact]
        public void UpdatePriceTaxesWhatTheCreditsLeaveToPay()
        {
            // 86.1 is (100 − 30) × 1.23: credits come off the price before the 23% tax. Credits
            // above the price leave 0 to pay.
            Assert.Equal(86.1m, Total(30));
            Assert.Equal(0m, Total(150));
        }
    }
}
