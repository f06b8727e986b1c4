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
            if (ushort.TryParse(value as string, out tp))
            {
                return tp;
            }
            return 0;
        }

        #endregion
    }
}
