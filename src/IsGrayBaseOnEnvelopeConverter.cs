/*
 * Yields true only when the wave mode is Envelope and the display type is Gray or MutliColor.
 * Bindings can use it to switch on envelope-based color display.
 */
using System;
using System.Windows.Data;

namespace GarroRa
{
    public class IsGrayBaseOnEnvelopeConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Missing or null inputs give false rather than failing on the casts below.
            if (values == null || !(values[0] is DisplayType) || !(values[1] is SingleWaveMode))
                return false;

            DisplayType displayType = (DisplayType)values[0];
            SingleWaveMode waveMode = (SingleWaveMode)values[1];

            if (displayType == DisplayType.Gray)
            {
                if (waveMode == SingleWaveMode.Envelope)
                    return true;
            }
            else if (displayType == DisplayType.MutliColor)
            {
                if (waveMode == SingleWaveMode.Envelope)
                    return true;
            }

            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // The converter is one-way, so converting back throws.
            throw new NotSupportedException();
        }
    }
}
