/*
 * Value converters for the numeric text boxes. Convert turns the bound value into a float for
 * display. ConvertBack parses the typed text and returns a string rounded to a fixed number of
 * decimals for each unit.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GarroRa
{
    /// <summary>
    /// 文本转浮点数（米）
    /// </summary>
    public class TextToFloatMConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Convert.ToSingle(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // "1.23456" becomes "1.235". Parsing uses the current culture rather than the culture
            // argument, and text that is not a number makes Convert.ToSingle throw
            // FormatException.
            return System.Convert.ToSingle(value).ToString("0.000");
        }
    }

    /// <summary>
    /// 文本转浮点数（厘米）
    /// </summary>
    public class TextToFloatcmConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Convert.ToSingle(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Two decimals, so "3.456" becomes "3.46".
            return System.Convert.ToSingle(value).ToString("0.00");
        }
    }

    /// <summary>
    /// 文本转浮点数（毫米）
    /// </summary>
    public class TextToFloatmmConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Convert.ToSingle(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // No decimals, so "1200.6" becomes "1201".
            return System.Convert.ToSingle(value).ToString("0");
        }
    }
}
