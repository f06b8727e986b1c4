/*
 * Modal dialog that asks for a rotation direction. The clockwise button closes it with
 * DialogResult true and the anticlockwise button with false, so ShowDialog's return tells the
 * caller which was chosen.
 */
namespace GarroRa
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// RotationDlg.xaml 的交互逻辑
    /// </summary>
    public partial class RotationDlg : Window
    {
        public RotationDlg()
        {
            InitializeComponent();
        }

        private void clockwise_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void anticlockwise_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
