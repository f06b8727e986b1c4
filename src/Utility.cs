/*
 * Static helpers that turn corner points into WPF 3D content and add it straight to a Viewport3D
 * or ModelVisual3D. Faces get a solid diffuse material and outlines are ScreenSpaceLines3D. No
 * state is kept between calls, so the caller must remove whatever it added. GetNormalize is a
 * separate pure helper that maps a point from a bounding box into the cube from -1 to 1.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using _3DTools;
using System.Windows.Resources;
using System.IO.Compression;

namespace GarroRa
{
    public class Utility
    {
        //创建三角面
        public static void CreateTriangleFace(Point3D p0, Point3D p1, Point3D p2, Color color, bool isWireframe, Viewport3D viewport)
        {
            // Only Material is set and BackMaterial is not, so the face shows only from the side
            // where p0, p1, p2 run counter-clockwise.
            MeshGeometry3D triangleMesh = new MeshGeometry3D();
            triangleMesh.Positions.Add(p0);
            triangleMesh.Positions.Add(p1);
            triangleMesh.Positions.Add(p2);
            //线框有面和不是面之分，要设置三维顶点的索引
            triangleMesh.TriangleIndices.Add(0);
            triangleMesh.TriangleIndices.Add(1);
            triangleMesh.TriangleIndices.Add(2);
            //定义材料
            Material material = new DiffuseMaterial(
                            new SolidColorBrush() { Color = color });
            GeometryModel3D geometricmodel = new GeometryModel3D(triangleMesh, material);
            ModelUIElement3D model = new ModelUIElement3D();
            model.Model = geometricmodel;
            viewport.Children.Add(model);
            if (isWireframe)
            {
                // ScreenSpaceLines3D draws one segment per pair of points, so each corner is added
                // twice. The outline is always black and 2 thick, whatever the color argument.
                ScreenSpaceLines3D line = new ScreenSpaceLines3D();
                line.Points.Add(p0);
                line.Points.Add(p1);
                line.Points.Add(p1);
                line.Points.Add(p2);
                line.Points.Add(p2);
                line.Points.Add(p0);
                line.Color = Colors.Black;
                line.Thickness = 2;
                viewport.Children.Add(line);
            }
        }

        //建立矩形面
        public static void CreateRectangleFace(Point3D p0, Point3D p1, Point3D p2, Point3D p3, Color surfaceColor, Viewport3D viewport)
        {
            MeshGeometry3D triangleMesh = new MeshGeometry3D();
            triangleMesh.Positions.Add(p0);
            triangleMesh.Positions.Add(p1);
            triangleMesh.Positions.Add(p2);
            triangleMesh.Positions.Add(p3);
            //线框有面和不是面之分，要设置三维顶点的索引
            triangleMesh.TriangleIndices.Add(0);
            triangleMesh.TriangleIndices.Add(1);
            triangleMesh.TriangleIndices.Add(2);
            triangleMesh.TriangleIndices.Add(2);
            triangleMesh.TriangleIndices.Add(3);
            triangleMesh.TriangleIndices.Add(0);
            //定义材料
            Material material = new DiffuseMaterial(
                               new SolidColorBrush() { Color = surfaceColor });
            GeometryModel3D geometricmodel = new GeometryModel3D(triangleMesh, material);
            ModelVisual3D model = new ModelVisual3D();
            model.Content = geometricmodel;
            viewport.Children.Add(model);
        }

        //======================
        // 生成四边形的线框
        //======================
        public static void CreateWireframe(Point3D p0, Point3D p1, Point3D p2, Point3D p3, Color lineColor, Viewport3D viewport)
        {
            ScreenSpaceLines3D line = new ScreenSpaceLines3D();
            line.Points.Add(p0);
            line.Points.Add(p1);
            line.Points.Add(p1);
            line.Points.Add(p2);
            line.Points.Add(p2);
            line.Points.Add(p3);
            line.Points.Add(p3);
            line.Points.Add(p0);
            line.Color = lineColor;
            line.Thickness = 2;
            viewport.Children.Add(line);
        }

        //======================
        // 生成三角形的线框
        //======================
        public static void CreateWireframe(Point3D p0, Point3D p1, Point3D p2, Color lineColor, ModelVisual3D modelvisual3D)
        {
            // This is the same three-edge outline, but it is added to a ModelVisual3D's children,
            // so it follows that visual's transform.
            ScreenSpaceLines3D line = new ScreenSpaceLines3D();
            line.Points.Add(p0);
            line.Points.Add(p1);
            line.Points.Add(p1);
            line.Points.Add(p2);
            line.Points.Add(p2);
            line.Points.Add(p0);
            line.Color = lineColor;
            line.Thickness = 2;
            modelvisual3D.Children.Add(line);
        }

        //对其点进行归一化
        public static Point3D GetNormalize(Point3D pt, double xmin, double xmax, double ymin, double ymax, double zmin, double zmax)
        {
            //归一化
            pt.X = -1 + 2 * (pt.X - xmin) / (xmax - xmin);
            // Each axis maps its min to -1 and its max to 1. With xmin 0 and xmax 10, an X of 0, 5
            // or 10 becomes -1, 0 or 1, and 15 becomes 2 because nothing is clamped. If a max
            // equals its min, the double division gives infinity or NaN instead of throwing.
            pt.Y = -1 + 2 * (pt.Y - ymin) / (ymax - ymin);
            pt.Z = -1 + 2 * (pt.Z - zmin) / (zmax - zmin);
            // Point3D is a struct, so only this copy changes and the caller's point is untouched
            // unless it assigns the result.
            return pt;
        }
    }
}
