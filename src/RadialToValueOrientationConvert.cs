/*
 * Translates between RadialDirection and RulerValueOrientation by numeric value, reducing each
 * enum to two cases.
 */
using System;
using System.Windows.Data;

namespace GarroRa
{
    public class RadialToValueOrientationConvert : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // leftToRight gives orientation value 0, and any other direction gives value 1.
            return (RulerValueOrientation) ((RadialDirection) value == RadialDirection.leftToRight ? 0 : 1);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Asc gives direction value 0, and any other orientation gives value 1.
            return (RadialDirection) ((RulerValueOrientation) value == RulerValueOrientation.Asc ? 0 : 1);
        }

        #endregion
    }
}
