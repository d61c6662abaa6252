/*
 * Converts between decimal values and currency text for bindings; Convert formats with the current
 * thread culture's C pattern, and ConvertBack reads only the digits as cents.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace VelriTor.Util
{
    public class DecimalConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Decimal.Parse(value.ToString()).ToString("C");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string digitsOnly = Regex.Replace(value.ToString(), @"[^\d]", "");

            if (digitsOnly.Length <= 0)
                return Decimal.Zero;

            long cents;

            if (!Int64.TryParse(digitsOnly, out cents))
                return Decimal.Zero;

            if (cents <= 0)
                return Decimal.Zero;

            // Digits count as cents: "12,34" strips to 1234 and yields 12.34.
            return (Decimal)cents / 100;
        }
    }
}
