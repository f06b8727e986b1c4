/*
 * Shows a ushort with one decimal place and parses edited text back to a ushort, falling back to
 * 0.
 */
using System;
using System.Windows.Data;

namespace GarroRa
{
    /// <summary>
    /// UShort to Text
    /// </summary>
    public class UShort2TextConverter : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ushort m = (ushort) value;
            return m.ToString("0.0");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ushort tp = 0;
            // AllowDecimalPoint lets the "5.0" produced by Convert parse back to 5; text with a
            // nonzero fraction, a negative number, or a value over 65535 fails and yields 0.
            if (ushort.TryParse(value as string, System.Globalization.NumberStyles.Integer | System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.CurrentCulture, out tp))
            {
                return tp;
            }
            return (ushort)0;
        }

        #endregion
    }
}
