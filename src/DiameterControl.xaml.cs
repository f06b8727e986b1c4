/*
 * A user control that wraps a diameter staff. It passes redraw requests to the staff and changes
 * the staff's selected index only when the new index differs from the current one.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarroRa
{
    /// <summary>
    /// DiameterControl.xaml 的交互逻辑
    /// </summary>
    public partial class DiameterControl : UserControl
    {
        public DiameterControl()
        {
            InitializeComponent();
        }

        public void UpdateView()
        {
            this.diaStaff.UpdateView = true;
        }

        public void SetSelectIndex(int _selIndex)
        {
            if (_selIndex != this.diaStaff.SelectedIndex)
                this.diaStaff.SelectedIndex = _selIndex;
        }
    }
}
