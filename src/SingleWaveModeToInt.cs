/*
 * Maps the three SingleWaveMode values to the integers 0, 1 and 2, and maps those integers back.
 */
using System;
using System.Windows.Data;

namespace GarroRa
{
    public class SingleWaveModeToInt : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var wv = (SingleWaveMode) value;
            switch (wv)
            {
                case SingleWaveMode.WavePic:
                    return 0;
                case SingleWaveMode.SpectrumPic:
                    return 1;
                case SingleWaveMode.Envelope:
                    return 2;
                // Any other mode value falls back to 0, the same index as WavePic, so passing the
                // result to ConvertBack yields WavePic.
                default:
                    return 0;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var index = (int) value;

            // Preset to WavePic so that an index outside 0–2, such as -1, comes back as WavePic
            // instead of failing.
            SingleWaveMode mode = SingleWaveMode.WavePic;
            switch (index)
            {
                case 0:
                    mode = SingleWaveMode.WavePic;
                    break;
                case 1:
                    mode = SingleWaveMode.SpectrumPic;
                    break;
                case 2:
                    mode = SingleWaveMode.Envelope;
                    break;
            }
            return mode;
        }

        #endregion
    }
}
