/*
 * Code-behind for a control that places an SelreliaStaff beside an EccentricityStaff and passes redraw
 * requests and the selected row on to the EccentricityStaff.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarroRa
{
    /// <summary>
    ///     偏心度曲线控件 
    /// </summary>
    public partial class EccentricityContol : UserControl
    {
        public EccentricityContol()
        {
            this.InitializeComponent();
        }

        public void UpdateView()
        {
            this.ecctriStaff.UpdateView = true;
        }
        public void SetSelectIndex(int _selIndex)
        {
            // The index is assigned only when it differs, so an unchanged selection causes no
            // extra set.
            if(_selIndex!=ecctriStaff.SelectedIndex)
                ecctriStaff.SelectedIndex = _selIndex;
        }
    }
}
