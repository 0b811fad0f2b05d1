using System;
using System.Globalization;

namespace SelviNex.Shared.Settings
{
    /// <summary>
    /// Converts dates between the Gregorian calendar (AD) and Bikram Sambat (BS). BS month
    /// lengths are not computable by a formula, so they are kept in a table, one row per BS year.
    /// Dates outside the table throw ArgumentOutOfRangeException.
    /// </summary>
    public static class ConvertNE
    {
        private const int FirstYear = 2070;
        private const int AnchorYear = 2081;

        // BS 2081-01-01 (1 Baishakh 2081) fell on AD 2024-04-13.
        private static readonly DateTime AnchorDate = new DateTime(2024, 4, 13);

        // Days in Baishakh .. Chaitra for each BS year from FirstYear on. The rows are the same
        // as the table of the Nepali date picker the client ships, so both agree on every date.
        private static readonly int[][] MonthDays =
        {
            new[] { 31, 31, 31, 32, 31, 31, 29, 30, 30, 29, 30, 30 }, // 2070
            new[] { 31, 31, 32, 31, 31, 31, 30, 29, 30, 29, 30, 30 }, // 2071
            new[] { 31, 32, 31, 32, 31, 30, 30, 29, 30, 29, 30, 30 }, // 2072
            new[] { 31, 32, 31, 32, 31, 30, 30, 30, 29, 29, 30, 31 }, // 2073
            new[] { 31, 31, 31, 32, 31, 31, 30, 29, 30, 29, 30, 30 }, // 2074
            new[] { 31, 31, 32, 31, 31, 31, 30, 29, 30, 29, 30, 30 }, // 2075
            new[] { 31, 32, 31, 32, 31, 30, 30, 30, 29, 29, 30, 30 }, // 2076
            new[] { 31, 32, 31, 32, 31, 30, 30, 30, 29, 30, 29, 31 }, // 2077
            new[] { 31, 31, 31, 32, 31, 31, 30, 29, 30, 29, 30, 30 }, // 2078
            new[] { 31, 31, 32, 31, 31, 31, 30, 29, 30, 29, 30, 30 }, // 2079
            new[] { 31, 32, 31, 32, 31, 30, 30, 30, 29, 29, 30, 30 }, // 2080
            new[] { 31, 32, 31, 32, 31, 30, 30, 30, 29, 30, 29, 31 }, // 2081
            new[] { 31, 31, 32, 31, 31, 31, 30, 29, 30, 29, 30, 30 }, // 2082
            new[] { 31, 31, 32, 31, 31, 31, 30, 29, 30, 29, 30, 30 }, // 2083
            new[] { 31, 31, 32, 31, 31, 30, 30, 30, 29, 30, 30, 30 }, // 2084
            new[] { 31, 32, 31, 32, 30, 31, 30, 30, 29, 30, 30, 30 }, // 2085
            new[] { 30, 32, 31, 32, 31, 30, 30, 30, 29, 30, 30, 30 }, // 2086
            new[] { 31, 31, 32, 31, 31, 31, 30, 30, 29, 30, 30, 30 }, // 2087
            new[] { 30, 31, 32, 32, 30, 31, 30, 30, 29, 30, 30, 30 }, // 2088
            new[] { 30, 32, 31, 32, 31, 30, 30, 30, 29, 30, 30, 30 }, // 2089
            new[] { 30, 32, 31, 32, 31, 30, 30, 30, 29, 30, 30, 30 }, // 2090
        };

        private static int LastYear => FirstYear + MonthDays.Length - 1;

        /// <summary>AD date to BS text "yyyy-MM-dd".</summary>
        public static string ConvertEToNWithDash(DateTime date)
        {
            return Format(date, '-');
        }

        /// <summary>AD date to BS text "yyyy/MM/dd".</summary>
        public static string ConvertEToNWithSlash(DateTime date)
        {
            return Format(date, '/');
        }

        /// <summary>AD date to BS text "yyyy/MM/dd", the form the date picker shows.</summary>
        public static string ConvertEToN(DateTime date)
        {
            return Format(date, '/');
        }

        /// <summary>
        /// BS text such as "2081/05/07", "2081-5-7" or "2081/5/01" to the AD date at midnight.
        /// </summary>
        public static DateTime convertNepaliToEnglish(string nepaliDate)
        {
            if (string.IsNullOrWhiteSpace(nepaliDate))
            {
                throw new ArgumentNullException(nameof(nepaliDate));
            }

            string[] parts = nepaliDate.Trim().Split('/', '-');
            if (parts.Length != 3)
            {
                throw new FormatException($"'{nepaliDate}' is not a BS date of the form yyyy/MM/dd.");
            }

            return ToAd(ParseNumber(parts[0]), ParseNumber(parts[1]), ParseNumber(parts[2]));
        }

        /// <summary>
        /// The AD date of the last day of the given BS month, as "M/dd/yyyy" (e.g. "5/13/2024").
        /// </summary>
        public static string GetMonthClosing(int bsYear, int bsMonth)
        {
            CheckYearAndMonth(bsYear, bsMonth);
            int lastDay = MonthDays[bsYear - FirstYear][bsMonth - 1];
            return ToAd(bsYear, bsMonth, lastDay).ToString("M/dd/yyyy", CultureInfo.InvariantCulture);
        }

        private static string Format(DateTime date, char separator)
        {
            int days = (date.Date - AnchorDate).Days + DaysBeforeYear(AnchorYear);
            if (days >= 0)
            {
                for (int y = 0; y < MonthDays.Length; y++)
                {
                    for (int m = 0; m < 12; m++)
                    {
                        if (days < MonthDays[y][m])
                        {
                            return string.Format(CultureInfo.InvariantCulture, "{0:D4}{3}{1:D2}{3}{2:D2}",
                                FirstYear + y, m + 1, days + 1, separator);
                        }
                        days -= MonthDays[y][m];
                    }
                }
            }

            throw new ArgumentOutOfRangeException(nameof(date), date,
                $"Only dates from BS {FirstYear} to BS {LastYear} can be converted.");
        }

        private static DateTime ToAd(int year, int month, int day)
        {
            CheckYearAndMonth(year, month);
            int[] months = MonthDays[year - FirstYear];
            if (day < 1 || day > months[month - 1])
            {
                throw new ArgumentOutOfRangeException(nameof(day), day,
                    $"BS {year}/{month:D2} has {months[month - 1]} days.");
            }

            int days = DaysBeforeYear(year) - DaysBeforeYear(AnchorYear) + day - 1;
            for (int m = 0; m < month - 1; m++)
            {
                days += months[m];
            }
            return AnchorDate.AddDays(days);
        }

        private static void CheckYearAndMonth(int year, int month)
        {
            if (year < FirstYear || year > LastYear)
            {
                throw new ArgumentOutOfRangeException(nameof(year), year,
                    $"Only BS years {FirstYear} to {LastYear} can be converted.");
            }
            if (month < 1 || month > 12)
            {
                throw new ArgumentOutOfRangeException(nameof(month), month, "A BS month is 1 to 12.");
            }
        }

        // Days from BS FirstYear-01-01 to BS year-01-01.
        private static int DaysBeforeYear(int year)
        {
            int days = 0;
            for (int y = FirstYear; y < year; y++)
            {
                foreach (int length in MonthDays[y - FirstYear])
                {
                    days += length;
                }
            }
            return days;
        }

        // Reads ASCII or Devanagari digits ("२०८१" as well as "2081").
        private static int ParseNumber(string text)
        {
            text = text.Trim();
            if (text.Length == 0 || text.Length > 4)
            {
                throw new FormatException($"'{text}' is not a BS date part.");
            }

            int value = 0;
            foreach (char c in text)
            {
                if (!char.IsDigit(c))
                {
                    throw new FormatException($"'{text}' is not a BS date part.");
                }
                value = value * 10 + (int)char.GetNumericValue(c);
            }
            return value;
        }
    }
}
