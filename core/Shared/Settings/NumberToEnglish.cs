/*
 * Spells a rupee amount in words. The amount text is parsed, its sign set aside and its absolute
 * value rounded to two places; ToWords then spells the whole rupees and, when nonzero, the paisa.
 * ToWords peels off crores (recursing on the crore count), then lakhs, thousands and hundreds, and
 * hands each group under a hundred to BelowHundred. The two read-only word tables are shared by
 * both helpers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace SelviNex.Shared.Settings
{
    /// <summary>
    /// Writes an amount of rupees in English words with Indian grouping (thousand, lakh, crore),
    /// e.g. "123456.50" gives "One Lakh Twenty Three Thousand Four Hundred Fifty Six Rupees and
    /// Fifty Paisa Only".
    /// </summary>
    public class NumberToEnglish
    {
        /// <summary>
        /// Indexed by values 0 to 19; BelowHundred and the hundreds step index it directly, so no
        /// larger value may reach it.
        /// </summary>
        private static readonly string[] Ones =
        {
            "Zero", "One", "Two", "Three", "Four", "Five", "Six", "Seven", "Eight", "Nine", "Ten",
            "Eleven", "Twelve", "Thirteen", "Fourteen", "Fifteen", "Sixteen", "Seventeen", "Eighteen", "Nineteen"
        };

        /// <summary>
        /// Indexed by the tens digit; slots 0 and 1 stay empty because values below 20 come from
        /// Ones.
        /// </summary>
        private static readonly string[] Tens =
        {
            "", "", "Twenty", "Thirty", "Forty", "Fifty", "Sixty", "Seventy", "Eighty", "Ninety"
        };

        /// <summary>
        /// The amount text ("123456.5", "1,23,456.50", a decimal's ToString()) in words. The paisa
        /// are rounded to two places; empty text counts as zero.
        /// </summary>
        public string changeCurrencyToWords(string amount)
        {
            decimal value = ParseAmount(amount);
            // The sign is captured before Abs, so a negative amount reads "Minus ... Rupees".
            string sign = value < 0 ? "Minus " : "";
            // Rounding away from zero turns 10.005 into 10.01, not 10.00.
            value = Math.Round(Math.Abs(value), 2, MidpointRounding.AwayFromZero);

            decimal rupees = Math.Truncate(value);
            // After two-place rounding the fraction times 100 is whole: 123456.50 gives rupees
            // 123456 and paisa 50.
            int paisa = (int)((value - rupees) * 100);

            string words = sign + ToWords(rupees) + " Rupees";
            // Zero paisa drops the paisa phrase, so 100.00 reads "One Hundred Rupees Only".
            if (paisa > 0)
            {
                words += " and " + ToWords(paisa) + " Paisa";
            }
            return words + " Only";
        }

        private static decimal ParseAmount(string amount)
        {
            // Null, empty or blank text gives "Zero Rupees Only".
            if (string.IsNullOrWhiteSpace(amount))
            {
                return 0m;
            }

            string text = amount.Trim();
            // The invariant culture is tried only when the current culture rejects the text; text
            // that both reject ends in a FormatException.
            if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out decimal value)
                || decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            throw new FormatException($"'{amount}' is not an amount.");
        }

        private static string ToWords(decimal number)
        {
            // Only a whole value of zero says "Zero"; zero groups further down add no part, so
            // 1000 yields just "One Thousand".
            if (number == 0)
            {
                return Ones[0];
            }

            var parts = new List<string>();
            // The crore count recurses, so 1,000,000,000 is 100 crore and reads "One Hundred
            // Crore".
            if (number >= 10000000)
            {
                parts.Add(ToWords(Math.Truncate(number / 10000000)) + " Crore");
                number %= 10000000;
            }

            // The remainder here is below 10,000,000, so the int cast cannot overflow.
            int rest = (int)number;
            if (rest >= 100000)
            {
                // rest / 100000 is at most 99, within BelowHundred's range; 123456 gives "One
                // Lakh" and leaves 23456.
                parts.Add(BelowHundred(rest / 100000) + " Lakh");
                rest %= 100000;
            }
            if (rest >= 1000)
            {
                parts.Add(BelowHundred(rest / 1000) + " Thousand");
                rest %= 1000;
            }
            if (rest >= 100)
            {
                parts.Add(Ones[rest / 100] + " Hundred");
                rest %= 100;
            }
            if (rest > 0)
            {
                parts.Add(BelowHundred(rest));
            }
            return string.Join(" ", parts);
        }

        private static string BelowHundred(int number)
        {
            if (number < 20)
            {
                return Ones[number];
            }
            // Splits into tens and units: 45 gives "Forty Five", 40 just "Forty".
            return number % 10 == 0 ? Tens[number / 10] : Tens[number / 10] + " " + Ones[number % 10];
        }
    }
}
