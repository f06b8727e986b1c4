/*
 * Maps four bound display-type values to one selector index and back, so a single index control
 * drives four display-type properties together.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace GarroRa
{
    public class DisplayTMultiBindingConvert:IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A display type picks an index only when all four inputs are equal. Any disagreement
            // gives index 2, the same index the default case gives to types not listed, such as
            // Gray.
            if (object.Equals(values[0], values[1]) && object.Equals(values[1], values[2]) && object.Equals(values[2], values[3]))
            {
                switch ((DisplayType)values[0])
                {
                    case DisplayType.WindingDisk:
                        return 0;
                    case DisplayType.Curve:
                        return 1;
                    case DisplayType.MutliColor:
                        return 3;
                    case DisplayType.CompassInfomation:
                        return 4;
                    default:
                        return 2;
                }
            }
            return 2;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any index other than 0, 1, 3 or 4, including 2, maps back to Gray. A value that is
            // not a boxed int fails the unbox cast below.
            DisplayType displayT = DisplayType.Gray;
            int nIndex = (int)value;
            if (nIndex == 0)
                displayT = DisplayType.WindingDisk;
            else if (nIndex == 1)
                displayT = DisplayType.Curve;
            else if (nIndex == 3)
                displayT = DisplayType.MutliColor;
            else if (nIndex == 4)
                displayT = DisplayType.CompassInfomation;
            // The same type is written back to all four sources, which keeps them in agreement.
            return new object[] { displayT, displayT, displayT, displayT };
        }

    }
}
