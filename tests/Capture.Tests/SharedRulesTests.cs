/*
 * Unit tests of shared rules. One class checks the fee arithmetic in PaymentCalculations; the
 * other checks that a list of IDiaryEntry read from JSON gets the concrete type its "Type" field
 * names, given as a name or a number.
 */
using System.Collections.Generic;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.ReadModels;
using Capture.Mobile.Shared.Utils;
using Newtonsoft.Json;
using Xunit;

namespace Capture.Tests
{
    public class PaymentCalculationsTests
    {
        [Theory]
        // exclusive: the percentage on top, plus the fixed fee
        [InlineData(100, 2, false, 0.20, 2.20)]
        // inclusive: the fee taken back out of a gross amount, then the fixed fee
        [InlineData(102, 2, true, 0, 2.00)]
        [InlineData(102, 2, true, 0.20, 2.20)]
        // midpoints round to even at two places
        [InlineData(12.5, 1, false, 0, 0.12)]
        public void AbsoluteFee(decimal amount, decimal percent, bool inclusive, decimal fixedFee, decimal expected)
        {
            // Worked through: 2% of 100 is 2.00, plus 0.20 gives 2.20; inside a gross of 102 the
            // 2% fee is 2.00; 1% of 12.5 is 0.125, which rounds to 0.12.
            Assert.Equal(expected, PaymentCalculations.CalculateAbsoluteFee(amount, percent, inclusive, fixedFee));
        }

        [Theory]
        [InlineData(0.15, null, 0.15)]
        [InlineData(0.15, 0.30, 0.30)]
        [InlineData(0.50, 0.30, 0.50)]
        public void TotalFeeHasAnOptionalFloor(decimal summedFee, double? minimum, decimal expected)
        {
            // The minimum arrives as a double because attribute arguments can't be decimal, so it
            // is cast here; a fee of 0.15 is raised to a floor of 0.30, while 0.50 is left as it
            // is.
            Assert.Equal(expected, PaymentCalculations.CalculateAbsoluteTotalTransactionFee(10m, summedFee, (decimal?)minimum));
        }
    }

    public class DiaryEntryJsonConverterTests
    {
        [Fact]
        public void EntriesComeBackAsTheirConcreteTypes()
        {
            // Type may be a name or a number; here the number 3 is expected to read as a departure
            // entry.
            var json = "[{\"Type\":\"Food\",\"Description\":\"Soup\",\"FoodQuantity\":1}," +
                       "{\"Type\":3},{\"Type\":\"Nappy\"},{\"Type\":\"Sleep\"},{\"Type\":\"Arrival\"}]";
            var entries = JsonConvert.DeserializeObject<List<IDiaryEntry>>(json);

            var food = Assert.IsType<DiaryFoodEntry>(entries[0]);
            Assert.Equal("Soup", food.Description);
            Assert.IsType<DiaryDepartureEntry>(entries[1]);
            Assert.IsType<DiaryNappyEntry>(entries[2]);
            Assert.IsType<DiarySleepEntry>(entries[3]);
            Assert.IsType<DiaryArrivalEntry>(entries[4]);
        }

        [Fact]
        public void MissingOrUnknownTypeReadsAsGeneral()
        {
            // Both an unknown name and a missing Type field fall back to a general entry.
            var entries = JsonConvert.DeserializeObject<List<IDiaryEntry>>("[{\"Type\":\"Painting\"},{}]");

            Assert.All(entries, e => Assert.Equal(DiaryEntryType.General, Assert.IsType<DiaryGeneralEntry>(e).Type));
        }
    }
}
