using System;

namespace Capture.Mobile.Shared.Utils
{
    /// <summary>
    /// Fee arithmetic shared by the payment code. All amounts are decimal, so there is no binary
    /// floating-point error.
    /// </summary>
    public static class PaymentCalculations
    {
        /// <summary>
        /// Calculates the absolute fee amount based on a specified fee %
        /// </summary>
        /// <param name="initialAmount">The absolute amount that requires a fee to be applied</param>
        /// <param name="feePercentage">The fee % to be applied</param>
        /// <param name="inclusiveOfTransactionFees">Whether the 'initialAmount' is inclusive of transaction fees</param>
        public static decimal CalculateAbsoluteFee(decimal initialAmount, decimal feePercentage, bool inclusiveOfTransactionFees, decimal additionalFixedFee = 0)
        {
            // Inclusive mode takes the fee back out of a gross amount. Example: 102 at 2% gives
            // 102 - 102/1.02 = 2.00, and the fixed fee is then added on top.
            if (inclusiveOfTransactionFees)
            {
                // Math.Round on a decimal with two places rounds midpoints to even, so 0.125
                // becomes 0.12, not 0.13. The fixed fee is added before rounding.
                return Math.Round(initialAmount - ((initialAmount) / ((100 + feePercentage) / 100)) + additionalFixedFee, 2);
            }
            else
            {
                // Exclusive mode charges the percentage on top of the amount. Example: 100 at 2%
                // with a fixed fee of 0.20 gives 2.20.
                return Math.Round((initialAmount) * feePercentage / 100 + additionalFixedFee, 2);
            }
        }

        /// <summary>
        /// Applies an optional floor to a total fee that has already been summed. Only summedFee
        /// and minimumFee affect the result.
        /// </summary>
        public static decimal CalculateAbsoluteTotalTransactionFee(decimal summedAmount, decimal summedFee, decimal? minimumFee)
        {
            // With no minimum set, the summed fee is returned unchanged, even when it is zero.
            if (minimumFee == null)
                return summedFee;
            else
            {
                var calculatedSummedTotal = summedFee;

                // The result is the larger of the two values. Example: a fee of 0.15 with a
                // minimum of 0.30 gives 0.30, and a fee of 0.50 stays 0.50.
                return minimumFee.Value < calculatedSummedTotal ? calculatedSummedTotal : minimumFee.Value;
            }
        }
    }
}
