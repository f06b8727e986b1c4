/*
 * Shows a DateTime as year-month-day text with the invariant culture and parses such text back.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarroRa
{
    public class DateTimeToStringConvert : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((DateTime) value).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var ti = (string) value;
            var dtFormat = new DateTimeFormatInfo();
            dtFormat.ShortDatePattern = "yyyy-MM-dd";
            // Text that cannot be parsed makes Convert.ToDateTime throw a FormatException;
            // date-only text gives a time of midnight.
            return System.Convert.ToDateTime(ti, dtFormat);
        }

        #endregion
    }
}
