/*
 * Plain value structs: a gray color paired with its pixel count, and a line segment given by two
 * float endpoints.
 */
using System.Windows;
using System.Windows.Media;


namespace GarroRa
{
    public struct GrayRectangle
    {
        public System.Windows.Media.Color GrayValue { get; set; }

        public int PixelCount { get; set; }
    }

    public struct MyLine
    {
        public float X1 { get;set;}

        public float Y1{get;set;}

        public float X2{get;set;}

        public float Y2{get;set;}
    }
}
