/*
 * A one-way converter that doubles a boxed int radius into a diameter, so 15 becomes 30.
 * Converting back throws.
 */
using System;
using System.Windows.Data;

namespace GarroRa
{
    public class Radiu2DiamererConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A value that is not a boxed int fails the unbox cast.
            int radiu = (int)value;
            return radiu * 2;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
