/*
 * Stand-in for Xceed.Wpf.Toolkit.ButtonSpinner (the toolkit is not served here): a content
 * control with an up and a down button that raise Spin with the direction pressed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public enum SpinDirection
    {
        Increase,
        Decrease
    }

    /// <summary>
    /// Xceed's SpinEventArgs also carries UsingMouseWheel; this one holds only Direction.
    /// </summary>
    public class SpinEventArgs : RoutedEventArgs
    {
        public SpinEventArgs(SpinDirection direction)
        {
            Direction = direction;
        }

        public SpinDirection Direction { get; private set; }
    }

    /// <summary>
    /// Unlike the Xceed control, this stub has no AllowSpin or ValidSpinDirection and does not spin
    /// on keys or the mouse wheel: each click or repeat of either button raises Spin.
    /// </summary>
    public class ButtonSpinner : ContentControl
    {
        public event EventHandler<SpinEventArgs> Spin;

        public ButtonSpinner()
        {
            FrameworkElementFactory grid = new FrameworkElementFactory(typeof(Grid));
            FrameworkElementFactory col0 = new FrameworkElementFactory(typeof(ColumnDefinition));
            FrameworkElementFactory col1 = new FrameworkElementFactory(typeof(ColumnDefinition));
            col1.SetValue(ColumnDefinition.WidthProperty, GridLength.Auto);
            grid.AppendChild(col0);
            grid.AppendChild(col1);
            grid.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));

            FrameworkElementFactory buttons = new FrameworkElementFactory(typeof(UniformGrid));
            buttons.SetValue(UniformGrid.ColumnsProperty, 1);
            buttons.SetValue(Grid.ColumnProperty, 1);
            buttons.AppendChild(CreateButton("\u25B2", SpinDirection.Increase));
            buttons.AppendChild(CreateButton("\u25BC", SpinDirection.Decrease));
            grid.AppendChild(buttons);
            Template = new ControlTemplate(typeof(ButtonSpinner)) { VisualTree = grid };
        }

        private FrameworkElementFactory CreateButton(string arrow, SpinDirection direction)
        {
            FrameworkElementFactory button = new FrameworkElementFactory(typeof(RepeatButton));
            button.SetValue(ContentProperty, arrow);
            button.SetValue(FontSizeProperty, 6.0);
            button.SetValue(PaddingProperty, new Thickness(0));
            button.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((s, e) => OnSpin(direction)));
            return button;
        }

        protected virtual void OnSpin(SpinDirection direction)
        {
            Spin?.Invoke(this, new SpinEventArgs(direction));
        }
    }
}
