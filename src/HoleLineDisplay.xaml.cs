/*
 * Code-behind for the hole outline view, with the outline staff in the middle and an axis staff on
 * each side. On load it binds the staff's smoothing and cant flags one-way from the shared
 * App.WaveHandleHelper. Its context menu opens the depth-adjust dialog, confirms the pipe-centre
 * offset, raises ImproveErrorEvent for the owner to handle, and crops the depth range. Cropping
 * first records undo entries for the crop indices and test length, then converts the chosen depths
 * to indices, stores them and asks the main window to refresh.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace GarroRa
{
    /// <summary>
    /// HoleLineDisplay.xaml 的交互逻辑
    /// </summary>
    public partial class HoleLineDisplay : UserControl
    {
        /// <summary>
        /// Raised with no arguments; the subscriber decides which correction runs.
        /// </summary>
        public event ImproveErrorHandler ImproveErrorEvent;
        public HoleLineDisplay()
        {
            InitializeComponent();
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Source is the shared App.WaveHandleHelper; OneWay means the staff never writes these
            // flags back.
            Binding tmpbinding1 = new Binding("IsSmooth");
            tmpbinding1.Source = App.WaveHandleHelper;
            tmpbinding1.Mode = BindingMode.OneWay;
            holelinestaff1.SetBinding(HoleLineStaff.IsSmoothProperty, tmpbinding1);

            Binding tmpbinding2 = new Binding("IsShowCant");
            tmpbinding2.Source = App.WaveHandleHelper;
            tmpbinding2.Mode = BindingMode.OneWay;
            holelinestaff1.SetBinding(HoleLineStaff.IsShowCantProperty, tmpbinding2);
        }

        /// <summary>
        /// 深度调整
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeepAdjustMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Window curveAdjustWin = new CurveAdjust();
            curveAdjustWin.Owner = Application.Current.MainWindow;
            curveAdjustWin.ShowDialog();
        }
        /// <summary>
        /// 误差分布确定按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SureMenuItem_Click(object sender, RoutedEventArgs e)
        {
            SureGuanXie();
            // After confirming, clears the shared IsGuanXieOKEnable flag.
            App.WaveHandleHelper.IsGuanXieOKEnable = false;
        }

        /// <summary>
        /// 大修正出问题是进一步的误差修正
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImproveErrMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (ImproveErrorEvent != null)
            {
                ImproveErrorEvent();
            }
        }
        /// <summary>
        /// 井径截取事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InterceptionMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Single orgLength = App.myAppFile.Analysizeres.TestLength;
            // The true and false calls bracket one undo group, so a single undo restores HeadIndex
            // and TailIndex of up to four profiles together with TestLength.
            App.UndoOrRedo.UndoBeginOrEndPush(true);
            ProfileDataCollections pdcTemp = null;
            for (int i = 0; i < 4; ++i)
            {
                pdcTemp = App.myAppFile.GetProfileDataByIndex(i);
                if (pdcTemp != null)
                {
                    App.UndoOrRedo.UndoPushType((int)enumUndoType.UndoEndPointType, pdcTemp, pdcTemp.HeadIndex, pdcTemp.HeadIndex.GetType(), "HeadIndex");
                    App.UndoOrRedo.UndoPushType((int)enumUndoType.UndoEndPointType, pdcTemp, pdcTemp.TailIndex, pdcTemp.TailIndex.GetType(), "TailIndex");
                }
            }
            App.UndoOrRedo.UndoPushType((int)enumUndoType.UndoEndPointType, App.myAppFile.Analysizeres, orgLength, orgLength.GetType(), "TestLength");
            App.UndoOrRedo.UndoBeginOrEndPush(false);


            // Crop indices times the step give the depths the dialog starts with; the total length
            // is (count - 1) * step, e.g. 101 depths at 0.01 give 1.0.
            Single startPos = App.WaveHandleHelper.InterceptionHeadI * App.myAppFile.ShiftStep;
            Single endPos = App.WaveHandleHelper.InterceptionTailI * App.myAppFile.ShiftStep;
            Single totalLength = (App.myAppFile.DeepCount() - 1) * App.myAppFile.ShiftStep;
            winInterception winDeepInterception = new winInterception(startPos, endPos, totalLength, winInterception.eInterceptionMode.HoleLine_Interception);
            winDeepInterception.Owner = Application.Current.MainWindow;
            winDeepInterception.ShowInTaskbar = false;
            Nullable<Boolean> result = winDeepInterception.ShowDialog();
            // Only an OK result changes the crop; a cancelled dialog leaves the indices as they
            // were.
            if (result == true)
            {
                Single fStartDepth = 0.0f;
                Single fEndDepth = 0.0f;

                winDeepInterception.GetInterceptionDepthRange(out fStartDepth, out fEndDepth);

                HandlerDepthIntercaption(fStartDepth, fEndDepth);
            }
        }

        private void HandlerDepthIntercaption(Single fStartDepth, Single fEndDepth)
        {
            float shiftStep = App.myAppFile.ShiftStep;
            // Depths are rounded to the nearest index: 0.257 at step 0.01 gives 26.2, which
            // becomes 26.
            int headIndex = (int)((fStartDepth / shiftStep) + 0.5);
            int tailIndex = (int)((fEndDepth / shiftStep) + 0.5);

            int nDepthCount = App.myAppFile.DeepCount();
            if (tailIndex >= nDepthCount)
            {
                // The tail is clamped to the last depth index.
                tailIndex = nDepthCount - 1;
            }
            // Equal head and tail are treated as an empty range and change nothing.
            if (headIndex == tailIndex)
            {
                return;
            }
            App.WaveHandleHelper.InterceptionHeadI = headIndex;
            App.WaveHandleHelper.InterceptionTailI = tailIndex;

            // SetInterception applies the stored indices; the refresh then redraws only for the
            // new crop.
            App.myAppFile.SetInterception();

            //更新界面
            (Application.Current.MainWindow as MainWindow).UpdateView((int)enumUpdateParm.enumUpdatePara_OnlyWaveDataInterception);
        }
        /// <summary>
        /// 确认管心偏移设置
        /// </summary>
        public void SureGuanXie()
        {
            holelinestaff1.SureGuanXie();
        }
        public void InitializedDataContext(int leftIndex, int RightIndex)
        {
            // Only profile indexes 0–3 are accepted; any other value is ignored without notice.
            if (leftIndex < 0 || leftIndex > 3 || RightIndex < 0 || RightIndex > 3)
            {
                return;
            }
            holelinestaff1.InitializedDataContext(leftIndex, RightIndex);
        }
        public void SetSelreliaStaffName(int leftIndex, int RightIndex)
        {
            // The indexes go straight into App.ProfileName with no range check here.
            selrelia1.StaffName = App.ProfileName[leftIndex];
            selrelia2.StaffName = App.ProfileName[RightIndex];
        }
        public void ShowHoleLine(bool bShowL, bool bShowR)
        {
            holelinestaff1.ShowHoleLine(bShowL, bShowR);
        }
    }

    public class MenuVisibleToLstConvert : IMultiValueConverter
    {

        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Visible only when values[0] is a non-empty List<HoleLineData>; any other value,
            // including null, gives Collapsed.
            List<HoleLineData> lst1 = values[0] as List<HoleLineData>;
            List<HoleLineData> lst2 = values[0] as List<HoleLineData>;
            if (lst1 == null || lst1.Count == 0 || lst2 == null || lst2.Count == 0)
            {
                return Visibility.Collapsed;
            }
            return Visibility.Visible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // The converter works one way only; converting back throws.
            throw new NotSupportedException();
        }
        #endregion
    }
}
