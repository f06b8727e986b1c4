/*
 * Pairs each of five WaveMode values with one DisplayType value in both directions, so the two
 * enums can be bound to each other; any unlisted value, in either direction, becomes Gray.
 */
using System;
using System.Windows.Data;

namespace GarroRa
{
    public class WaveModeToDisplayTypeConvert : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            WaveMode wv = (WaveMode) value;
            switch (wv)
            {
                // The names differ in two pairs: FanDisk pairs with WindingDisk, and CompassLog
                // pairs with CompassInfomation.
                case WaveMode.FanDisk:
                    return DisplayType.WindingDisk;

                case WaveMode.Curve:
                    return DisplayType.Curve;
                case WaveMode.Gray:
                    return DisplayType.Gray;
                case WaveMode.MultiColor:
                    return DisplayType.MutliColor;
                case WaveMode.CompassLog:
                    return DisplayType.CompassInfomation;
                default:
                    // Gray is also the fallback, so an unlisted WaveMode round-trips to
                    // WaveMode.Gray rather than to itself.
                    return DisplayType.Gray;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Each case mirrors a case in Convert, so both switches must change together when a
            // mode is added.
            DisplayType ty = (DisplayType) value;
            switch (ty)
            {
                case DisplayType.WindingDisk:
                    return WaveMode.FanDisk;

                case DisplayType.Curve:
                    return WaveMode.Curve;
                case DisplayType.Gray:
                    return WaveMode.Gray;
                case DisplayType.MutliColor:
                    return WaveMode.MultiColor;
                case DisplayType.CompassInfomation:
                    return WaveMode.CompassLog;
                default:
                    return WaveMode.Gray;
            }
        }

        #endregion
    }
}
