/*
 * Routed event arguments that carry a staff number, a slider flag and a slider index. The second
 * constructor also sets the routed event the arguments belong to.
 */
using System.Windows;

namespace GarroRa
{
    public class CInterceptionRoutedEventArgs: RoutedEventArgs
    {

        /// <summary>
        /// When this constructor is used, RoutedEvent must be assigned before the arguments are
        /// raised.
        /// </summary>
        public CInterceptionRoutedEventArgs(int staffNum, int _sliderflag, int _sliderIndex)
        {
            StaffNumber = staffNum;
            SliderFlag = _sliderflag;
            SliderIndex = _sliderIndex;
        }

        public CInterceptionRoutedEventArgs(int staffNum, int _sliderflag, int _sliderIndex, RoutedEvent routedEvent): base(routedEvent)
        {
            StaffNumber = staffNum;
            SliderFlag = _sliderflag;
            SliderIndex = _sliderIndex;
        }

        public int StaffNumber { set; get; }

        public int SliderFlag { set; get; }

        public int SliderIndex { set; get; }
    }
}
