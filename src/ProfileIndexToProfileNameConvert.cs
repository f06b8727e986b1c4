/*
 * Turns a profile index into its axis label and a label back into its index. Indexes 0 to 4 map to
 * X, X', Y, Y' and Z in that order.
 */
using System;
using System.Windows.Data;
using System.Windows;

using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace GarroRa
{
    public  class ProfileIndexToProfileNameConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed byte; any other boxed type fails the unbox cast.
            byte profileindex = (byte)value;
            switch (profileindex)
            { 
                case 0:
                    return "X";

                case 1:
                    return "X'";
                    
                case 2:
                    return "Y";
                    
                case 3:
                    return "Y'";
                    
                case 4:
                    return "Z";
                   
                // Any index above 4 is shown as XXX.
                default:
                    return "XXX";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter,System.Globalization.CultureInfo culture) 
        {
            // Matching uses culture-aware, case-sensitive CompareTo. Any unknown label, XXX
            // included, gives 5, and the result is returned as an int, not a byte.
            string profileName = (string)value;
            if (profileName.CompareTo("X") == 0)
                return 0;
            else if (profileName.CompareTo("X'") == 0)
                return 1;
            else if (profileName.CompareTo("Y") == 0)
                return 2;
            else if (profileName.CompareTo("Y'") == 0)
                return 3;
            else if (profileName.CompareTo("Z") == 0)
                return 4;
            else return 5;
        }
    }
}
