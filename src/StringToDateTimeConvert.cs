/*
 * Performs the same conversions as DateTimeToStringConvert with the directions swapped: it parses
 * year-month-day text into a DateTime and formats it back with the invariant culture.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarroRa
{
    /// <summary>
    /// String -> DateTime
    /// </summary>
    public class StringToDateTimeConvert : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var ti = (string) value;
            if (ti != null && !string.IsNullOrEmpty(ti))
            {
                var dtFormat = new DateTimeFormatInfo();
                dtFormat.ShortDatePattern = "yyyy-MM-dd";
                return System.Convert.ToDateTime(ti, dtFormat);
            }
            // Null or empty text yields the current local date and time, including the time of
            // day, rather than an error.
            return DateTime.Now;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((DateTime) value).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo);
        }

        #endregion
    }
}
