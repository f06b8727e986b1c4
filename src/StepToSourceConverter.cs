/*
 * Value converters for WPF bindings: one scales a float by 1/1000, others show floats with two
 * decimals or ints as text, and the last two parse text into Int32 or double with fallbacks for
 * empty input. Most Convert and ConvertBack methods unbox their value with a direct cast, so the
 * bound value must already be of that type or an InvalidCastException results.
 */
using System;
using System.Windows.Data;

namespace GarroRa
{
    //range-->depth
    public class StepToSourceConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A float times a double gives a double, so 1500 becomes 1.5; ConvertBack multiplies
            // by 1000 and gives back a float.
            return (float)value * 0.001;
        }
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo cultue)
        {
            return (float)(System.Convert.ToDouble(value) * 1000.0);
        }
    }
    //item2-->verticality
    public class FloatToTextConvert : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // For example, 1.234f is shown as "1.23".
            return ((float)value).ToString("0.00");
        }
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Convert.ToSingle(value);
        }
    }
    public class IntToTextConvert : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((int)value).ToString();
        }
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Convert.ToInt32(value);
        }
    }
    public class Text2Int32Convert : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null or empty text gives 1; other non-numeric text makes Convert.ToInt32 throw
            // FormatException.
            if (!string.IsNullOrEmpty((string)value))
            {
                return System.Convert.ToInt32(value);
            }
            return 1;
        }
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value.ToString();
        }
    }
    public class TextToDoubleInt32Convert : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string strValue = (string)value;
            // Null, empty or unparsable text gives 0.0, so bad input never throws.
            if (string.IsNullOrEmpty(strValue))
            {
                return 0.0;
            }
            double dbValue = 0.0;
            if (double.TryParse(strValue, out dbValue))
            {
                return dbValue;
            }
            return 0.0;
        }
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Converts back to text with one decimal, so 2.36 gives "2.4".
            return ((double)value).ToString("0.0");
        }
    }
    public class DoubleToTextInt32Convert : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Shows a slider value as a whole number, so 2.6 gives "3".
            return System.Convert.ToInt32((double)value).ToString();
        }
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Convert.ToDouble(value);
        }
    }
}
