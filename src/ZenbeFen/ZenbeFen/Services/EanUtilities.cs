using System.Linq;
using System.Text.RegularExpressions;

namespace ZenbeFen.Services
{
    public class EanUtilities : IEanUtilities
    {
        /// <summary>
        /// Accepts only 8 or 12 to 15 digits; other lengths such as 13 with spaces fail here.
        /// </summary>
        static Regex _gtinRegex = new Regex("^(\\d{8}|\\d{12,15})$"); // GTIN (Global Trade Item Number)
        public bool IsValidEanOrGtin(string code)
        {
            if (string.IsNullOrWhiteSpace(code))
                return false;

            if (!_gtinRegex.IsMatch(code))
                return false;

            return IsValidEanCheckSum(code);
        }


        /// <summary>
        /// Weights alternate 3,1 from the left after padding to 14, so the check digit gets weight
        /// 1. Example, 4006381333931 padded to 04006381333931 sums to 90, which is valid.
        /// </summary>
        private bool IsValidEanCheckSum(string code)
        {
            // Ensure the string is 14 digits by padding with leading zeros
            code = code.PadLeft(14, '0');

            // Calculate the sum of digits
            int sum = code.Select((c, i) => (c - '0') * (i % 2 == 0 ? 3 : 1)).Sum();

            // Check if the sum is evenly divisible by 10
            return (sum % 10) == 0;
        }
    }
}
