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
            Assert.Equal(1234.5, Activity.CustomParse("1.234,50"));
            Assert.Equal(12.5, Activity.CustomParse("12,50"));
            Assert.Equal(0.12, Activity.CustomParse("12"));
            Assert.Equal(0, Activity.CustomParse("abc"));
        }

        private static ServiceViewModel Model(int SubTypeID, string Value1, string Value2)
        {
            return new ServiceViewModel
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
        }

        [Fact]
        public void CalculateTotalRecommendHoursSumsClampsAndScalesSubType10()
        {
            var Within = Model(1, "3", "2");
            Within.CalculateTotalRecommendHours();
            Assert.Equal(4, Within.RecommendedHours);

            var Low = Model(1, "1", "0");
            Low.CalculateTotalRecommendHours();
            Assert.Equal(2, Low.RecommendedHours);

            var High = Model(1, "7", "6");
            High.CalculateTotalRecommendHours();
            Assert.Equal(8, High.RecommendedHours);

            var Skipped = Model(1, "5", "x");
            Skipped.CalculateTotalRecommendHours();
            Assert.Equal(5, Skipped.RecommendedHours);

            var Office = Model(10, "50", "0");
            Office.CalculateTotalRecommendHours();
            Assert.Equal(5, Office.RecommendedHours);
        }
    }
}
