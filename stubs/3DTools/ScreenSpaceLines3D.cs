/*
 * Stand-in for _3DTools.ScreenSpaceLines3D (3DTools is not served here): own code written from the
 * callers (src/Utility.cs), only the members they use. Each pair of Points (0-1, 2-3, ...) is drawn
 * as a line segment of Color, Thickness pixels wide: a flat strip turned towards the camera. The
 * strip width comes from the camera of the Viewport3D that holds the visual and from the viewport's
 * width; on each rendered frame the strips are built again when the camera, the viewport width,
 * the points, the colour or the thickness have changed. Points are taken as world coordinates
 * (transforms of the visual and of its parents are not applied); a segment seen end-on is left out.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace _3DTools
{
    public class ScreenSpaceLines3D : ModelVisual3D
    {
        private readonly GeometryModel3D _model = new GeometryModel3D();
        // what the strips were last built for
        private Point3D _builtCamera;
        private double _builtPerPixel;
        private int _builtCount = -1;
        private Color _builtColor;
        private double _builtThickness;

        public ScreenSpaceLines3D()
        {
            Points = new Point3DCollection();
            Color = Colors.Black;
            Thickness = 1;
            Content = _model;
        }

        public Point3DCollection Points { get; set; }

        public Color Color { get; set; }

        public double Thickness { get; set; }

        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);
            CompositionTarget.Rendering -= OnRendering;
            if (VisualTreeHelper.GetParent(this) != null)
            {
                CompositionTarget.Rendering += OnRendering;
            }
        }

        private void OnRendering(object sender, EventArgs e)
        {
            DependencyObject parent = VisualTreeHelper.GetParent(this);
            while (parent != null && !(parent is Viewport3DVisual))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            Viewport3DVisual viewport = parent as Viewport3DVisual;
            ProjectionCamera camera = viewport == null ? null : viewport.Camera as ProjectionCamera;
            if (camera == null || viewport.Viewport.Width <= 0)
            {
                return;
            }

            Point3D position = camera.Transform == null ? camera.Position : camera.Transform.Transform(camera.Position);
            // world units per pixel: at unit distance for a perspective camera, everywhere for an orthographic one
            PerspectiveCamera perspective = camera as PerspectiveCamera;
            double perPixel = perspective != null
                ? 2 * Math.Tan(perspective.FieldOfView * Math.PI / 360) / viewport.Viewport.Width
                : ((OrthographicCamera)camera).Width / viewport.Viewport.Width;

            if (position == _builtCamera && perPixel == _builtPerPixel && Points.Count == _builtCount
                && Color == _builtColor && Thickness == _builtThickness)
            {
                return;
            }
            _builtCamera = position;
            _builtPerPixel = perPixel;
            _builtCount = Points.Count;
            _builtColor = Color;
            _builtThickness = Thickness;

            MeshGeometry3D mesh = new MeshGeometry3D();
            for (int i = 0; i + 1 < Points.Count; i += 2)
            {
                Point3D p0 = Points[i];
                Point3D p1 = Points[i + 1];
                Vector3D side = Vector3D.CrossProduct(p1 - p0, position - (p0 + (p1 - p0) / 2));
                if (side.Length == 0)
                {
                    continue;
                }
                side.Normalize();
                double half0 = Thickness / 2 * perPixel * (perspective != null ? (position - p0).Length : 1);
                double half1 = Thickness / 2 * perPixel * (perspective != null ? (position - p1).Length : 1);
                int n = mesh.Positions.Count;
                mesh.Positions.Add(p0 + side * half0);
                mesh.Positions.Add(p0 - side * half0);
                mesh.Positions.Add(p1 - side * half1);
                mesh.Positions.Add(p1 + side * half1);
                mesh.TriangleIndices.Add(n);
                mesh.TriangleIndices.Add(n + 1);
                mesh.TriangleIndices.Add(n + 2);
                mesh.TriangleIndices.Add(n + 2);
                mesh.TriangleIndices.Add(n + 3);
                mesh.TriangleIndices.Add(n);
            }
            // black diffuse under an emissive colour gives the plain colour whatever the lights
            MaterialGroup material = new MaterialGroup();
            material.Children.Add(new DiffuseMaterial(Brushes.Black));
            material.Children.Add(new EmissiveMaterial(new SolidColorBrush(Color)));
            _model.Geometry = mesh;
            _model.Material = material;
            _model.BackMaterial = material;
        }
    }
}
