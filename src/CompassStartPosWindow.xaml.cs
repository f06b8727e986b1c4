/*
 * Modal dialog for choosing the compass start position: Top sets DialogResult to false and Bottom
 * sets it to true, which closes the window and becomes the ShowDialog result.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarroRa
{
    /// <summary>
    /// CompassStartPosWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CompassStartPosWindow : Window
    {
        public CompassStartPosWindow()
        {
            InitializeComponent();
        }

        private void OnRadioTop(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void OnRadioBottom(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
