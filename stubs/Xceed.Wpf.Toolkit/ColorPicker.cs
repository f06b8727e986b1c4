/*
 * Stand-in for Xceed.Wpf.Toolkit.ColorPicker (the toolkit is not served here): a drop-down of the
 * named WPF colours, each shown as a swatch, whose choice is SelectedColor.
 */
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// This stub is a ComboBox of the named Colors only, unlike Xceed's ColorPicker, which also
    /// offers standard colours and an advanced picker; here a SelectedColor outside this list
    /// leaves no item selected.
    /// </summary>
    public class ColorPicker : ComboBox
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            "SelectedColor", typeof(Color?), typeof(ColorPicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedColorChanged));

        public ColorPicker()
        {
            foreach (PropertyInfo p in typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                Color c = (Color)p.GetValue(null, null);
                StackPanel item = new StackPanel { Orientation = Orientation.Horizontal, Tag = c, ToolTip = p.Name };
                item.Children.Add(new Rectangle { Width = 24, Height = 12, Fill = new SolidColorBrush(c), Stroke = Brushes.Gray });
                item.Children.Add(new TextBlock { Text = p.Name, Margin = new Thickness(4, 0, 0, 0) });
                Items.Add(item);
            }
            SelectionChanged += (s, e) =>
            {
                if (SelectedItem is FrameworkElement item)
                {
                    SelectedColor = (Color)item.Tag;
                }
            };
        }

        public Color? SelectedColor
        {
            get { return (Color?)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorPicker picker = (ColorPicker)d;
            picker.SelectedItem = picker.Items.OfType<FrameworkElement>().FirstOrDefault(i => Equals(i.Tag, e.NewValue));
        }
    }
}
