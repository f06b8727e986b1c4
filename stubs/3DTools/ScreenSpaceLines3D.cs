/*
 * Stand-in for _3DTools.ScreenSpaceLines3D (3DTools is not served here).
 * SKELETON: the views issue fills the drawing.
 */
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace _3DTools
{
    public class ScreenSpaceLines3D : ModelVisual3D
    {
        public Point3DCollection Points { get; set; } = new Point3DCollection();

        public Color Color { get; set; }

        public double Thickness { get; set; }
    }
}
