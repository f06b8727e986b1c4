/*
 * Tracks the display's device-pixel scale for the main window and converts sizes between design
 * units and device pixels with it. GetScreenScaleRate must run once the main window is shown to
 * capture the scale; until then the factor stays 1 and both conversions return their input
 * unchanged.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace GarroRa
{
    public class MyHelper
    {
        public static float PixelsPerDip => _fPixelsPerDip;
 

        public static void GetScreenScaleRate()
        {
            var source = PresentationSource.FromVisual(Application.Current.MainWindow);
            if (source == null)
                return;

            var target = source.CompositionTarget;
            if (target == null)
                return;

            double dpix = target.TransformToDevice.M11;
            double dpiy = target.TransformToDevice.M22;
            // The larger of the horizontal and vertical factors is kept, e.g. at 150% scaling M11
            // = 1.5 gives a factor of 1.5.
            _fPixelsPerDip = (float)Math.Max(dpix, dpiy);

        }
        public static double ScaleUIPixel(double nDesignPixel)
        {
            return nDesignPixel * _fPixelsPerDip;
        }

        public static double PixelIndependentdevice(double dPixel)
        {
            // A zero factor would divide by zero, so the pixel value is returned as given.
            if (MyMath.Equal(_fPixelsPerDip, 0.0))
                return dPixel;
            return dPixel / _fPixelsPerDip;
        }

        private static float _fPixelsPerDip = 1;

    }
}
