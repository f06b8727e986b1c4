/*
 * Maps a gain to a 0–100 slider position and back, piecewise, with each gain band using its own
 * coefficient; inside a band the position is the gain times that coefficient.
 */
using System;
using System.Windows.Data;

namespace GarroRa
{
    /// <summary>
    /// 单路增益 转成slider值
    /// </summary>
    public class SingleGainToSliderValueConvert : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double result = 0;
            double gain = (double) value;
            if (gain > 11.875 && gain <= 12.5)
            {
                double stepCoff = 8.0;
                // Together with the final 100 - result, this returns gain*coefficient: gain 3.0
                // falls in the 15 band, result is 55, and the position is 45.
                result = 1.0*(100.0 - gain*stepCoff);
            }
            if (gain > 9.0 && gain <= 9.5)
            {
                double stepCoff = 10.0;
                result = 1.0*(100.0 - gain*stepCoff);
            }
            if (gain > 5.0 && gain <= 7.5)
            {
                double stepCoff = 12;
                result = 1.0*(100.0 - gain*stepCoff);
            }
            if (gain > 2.0 && gain <= 4.0)
            {
                double stepCoff = 15.0;
                result = 1.0*(100.0 - gain*stepCoff);
            }
            if ((gain > 0.0) && (gain <= 1.5))
            {
                double stepCoff = 20.0;
                result = 1.0*(100.0 - gain*stepCoff);
            }
            // This overrides the 0–1.5 band, which would give 0.2, so 0.01 maps to position 0; a
            // gain outside every band keeps result at 0 and maps to 100.
            if (gain == 0.01)
            {
                result = 100.0;
            }
            return 100 - result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double gain = 0;
            // The bands here mirror those in Convert: position 45 gives slider 55, which is in the
            // 40–70 band, so gain is 45/15 = 3.0; position 0 falls to the else branch and gives
            // 0.01.
            double slider = 100 - (double) value;

            if (slider >= 0.0 && slider < 5.0)
            {
                gain = (100 - slider)/8.0;
            }
            else if (slider >= 5.0 && slider < 10.0)
            {
                gain = (100 - slider)/10.0;
            }
            else if (slider >= 10.0 && slider < 40.0)
            {
                gain = (100 - slider)/12.0;
            }
            else if (slider >= 40.0 && slider < 70.0)
            {
                gain = (100 - slider)/15.0;
            }
            else if (slider >= 70.0 && slider < 100.0)
            {
                gain = (100 - slider)/20.0;
            }
            else
            {
                gain = 0.01;
            }
            return gain;
        }

        #endregion
    }
}
