/*
 * Shows and edits the basic cross-hole test data: section choice, pile number, spacing, depth,
 * depth adjustment and angle. It also draws the section preview and shows the analysis results.
 * Text boxes are bound to a private ProfileInfo model, while App.myAppFile holds the file data;
 * UpdateProfileInfo copies values between the two in either direction. Enter in a text box starts
 * an edit of the four profiles in ExperimentData.ProfileDataLst. Each edit runs in the same order:
 * push all four profiles and the changed properties as one undo group, rewrite each profile, roll
 * back through Undo if a profile loses data, recompute the export depth range, then refresh the
 * main window. Test-shape and section combo changes rebuild the section list and notify listeners
 * through HoleTypeChangedEvent.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace GarroRa
{
    /// <summary>
    /// ProfileInfoStaff.xaml 的交互逻辑
    /// </summary>
    public partial class ProfileInfoStaff : UserControl
    {
        #region variables
        private const double PI = 3.14159;

        /// <summary>
        /// Binding source for the text boxes. It is separate from App.myAppFile, so edits made in
        /// the UI reach the file only through UpdateProfileInfo(false) or the correction methods.
        /// </summary>
        private ProfileInfo m_ProfileInfo;
        /// <summary>
        /// 断面偏转角度
        /// </summary>
        private int _Angle;
        /// <summary>
        /// 洞径指标索引号
        /// </summary>
        private int _HoleShapeIndex;

        /// <summary>
        /// 测试形状索引
        /// </summary>
        private int _testShapeIndex;
        /// <summary>
        ///界面绘图顺序
        /// </summary>
        private List<string> sProfileNums = new List<string>();
        /// <summary>
        /// Preview image hosted in canvasleft1. DrawLeft1ProfilePic replaces its Source on every
        /// redraw.
        /// </summary>
        private System.Windows.Controls.Image img_test = new System.Windows.Controls.Image();      
        /// <summary>
        /// Passed to DrawPilePic.DrawPic on every redraw. Its four slots line up with the four
        /// profiles handled throughout this class.
        /// </summary>
        private System.Windows.Rect[] smallCircles = new System.Windows.Rect[4];//每个小圆坐标
        /// <summary>
        /// Raised at the end of SwitchProfileNumByTestShape, so listeners hear about every rebuild
        /// of the section list.
        /// </summary>
        public event HoleTypeChangedHandler HoleTypeChangedEvent;
        #endregion

        #region initalize
        /// <summary>
        /// The model is created first and the bindings are made last, because
        /// BindingProfileInfoToUI needs both m_ProfileInfo and the named controls that
        /// InitializeComponent creates.
        /// </summary>
        public ProfileInfoStaff()
        {
            m_ProfileInfo = new ProfileInfo();
            this.InitializeComponent();
            BindingProfileInfoToUI();
        }

        /// <summary>
        /// 绑定UI上的监控信息到界面上.
        /// </summary>
        private void BindingProfileInfoToUI()
        {
            //截面编号
            sProfileNums.Clear();
            // These three entries match the list that SwitchProfileNumByTestShape builds for test
            // shape 0, so the default selection of index 2 means the combined X-X'andY-Y' section.
            sProfileNums.Add("X-X'");
            sProfileNums.Add("Y-Y'");
            sProfileNums.Add("X-X'andY-Y'");
            // The source is cleared before it is reassigned because sProfileNums is the same list
            // instance each time. Reassigning the same reference without clearing would not make
            // the combo box reload its items.
            combBoxProfileNum.ItemsSource = null;
            combBoxProfileNum.ItemsSource = sProfileNums;
            combBoxProfileNum.SelectedIndex = 2;
            // Distance and PileNum use the default TextBox binding, which writes typed text back
            // to the model.
            txtDistance.SetBinding(TextBox.TextProperty, new Binding() { Source = m_ProfileInfo, Path = new PropertyPath("Distance") });
            txtPileNum1.SetBinding(TextBox.TextProperty, new Binding() { Source = m_ProfileInfo, Path = new PropertyPath("PileNum") });
            // TestDeep and DeepAdjsut are OneWay, so typed text never reaches the model through
            // the binding. UpdateData parses these two boxes explicitly instead.
            txtDeep.SetBinding(TextBox.TextProperty, new Binding() { Source = m_ProfileInfo, Path = new PropertyPath("TestDeep"), Mode = BindingMode.OneWay, Converter = new FloatToTextConvert() });
            txtDeepAdjust.SetBinding(TextBox.TextProperty, new Binding() { Source = m_ProfileInfo, Path = new PropertyPath("DeepAdjsut"), Mode = BindingMode.OneWay, Converter = new FloatToTextConvert() });
            img_test.Margin = new Thickness(2, 2, 2, 2);
            img_test.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;//设置左右间距
            img_test.VerticalAlignment = System.Windows.VerticalAlignment.Center;//设置上下间距
            img_test.Stretch = Stretch.Fill; //图片拉伸模式
            // Width and Height are 4 less than the canvas, which leaves room for the 2-unit margin
            // on each side so the whole picture stays visible.
            img_test.Width = canvasleft1.Width - 4;//界面上展示的图片Left1，防止图片无法全部显示
            img_test.Height = canvasleft1.Height - 4;//界面上展示的图片Left1，防止图片无法全部显示
            canvasleft1.Children.Add(img_test);
            // Four matches the four profiles that every loop in this class walks through.
            m_ProfileInfo.ProfileCount = 4;
        }

        /// <summary>
        /// 通过画笔绘画图片Left1
        /// </summary>
        /// <param name="num">图片的索引</param>
        public void DrawLeft1ProfilePic(int num)
        {
            // The drawer is built from the current angle, hole-shape index, section index and
            // test-shape index. The preview must be redrawn whenever any of these changes, which
            // is why ChangeHoleShape, the angle edit and section changes all call this method.
            DrawPilePic profilePic = new DrawPilePic(_Angle, 176, 176, 12, _HoleShapeIndex, num, _testShapeIndex);
            img_test.Source = null;
            img_test.Source = profilePic.DrawPic(2, Colors.LightGray, smallCircles, true);
            profilePic = null;
        }
        #endregion

        #region event evaluator
        /// <summary>
        /// 窗口载入触发方法
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        #region backend function
        /// <summary>
        /// 手动更新跨孔基本信息u控件
        /// </summary>
        /// <param name="bFromFile">
        ///  1：表示从文件数据更新UI。 
        ///  0：表示更新UI数据到当前文件
        /// </param>
        public void UpdateProfileInfo(bool bFromFile)
        {
            // True copies file values into the UI; false copies the edited UI values back into the
            // file.
            if (bFromFile == true)
            {
                // The angle is loaded before the redraw at the end of this branch, so the picture
                // uses the file's angle and not the previous one.
                _Angle = App.myAppFile.Experimentpara.DeviateAngle;
                m_ProfileInfo.PileNum = App.myAppFile.ProjectInfoParameter.Holenum;
                combBoxProfileNum.SelectedIndex = App.DisplaySetting.ShowProfileNumI;
                m_ProfileInfo.TestDeep = App.myAppFile.Analysizeres.TestLength;
                m_ProfileInfo.DeepAdjsut = App.myAppFile.Analysizeres.DepthAdjust;
                m_ProfileInfo.Distance = App.myAppFile.Experimentpara.Distance;
                // Setting the index raises TestShape_Changed only if the value actually changes.
                // The explicit call below rebuilds the section list either way, using the stored
                // _testShapeIndex.
                combBoxTestShape.SelectedIndex = App.myAppFile.Analysizeres.nTestShape;
                SwitchProfileNumByTestShape(this._testShapeIndex);
                DrawLeft1ProfilePic(App.DisplaySetting.ShowProfileNumI);
                UpdateResultAna();
            }
            else
            {
                // Only these four values are written back. The angle and the section selection are
                // already stored in the file when they are edited.
                App.myAppFile.Analysizeres.TestLength = m_ProfileInfo.TestDeep;
                App.myAppFile.Analysizeres.DepthAdjust = m_ProfileInfo.DeepAdjsut;
                App.myAppFile.Experimentpara.Distance = m_ProfileInfo.Distance;
                App.myAppFile.ProjectInfoParameter.Holenum = m_ProfileInfo.PileNum;
            }
        }

        /// <summary>
        /// 手动更新跨孔分析结果.
        /// </summary>
        public void UpdateResultAna()
        {
            // Labels read straight from the file's analysis results, not from m_ProfileInfo, so
            // they only change when this method is called again.
            lbActualDepth.Content = string.Format("= {0}(m)", App.myAppFile.Analysizeres.TestLength);
            lbMaxDiameter.Content = string.Format("= {0}(mm)", App.myAppFile.Analysizeres.MaxRadius.ToString("f1"));
            lbMinDiameter.Content = string.Format("= {0}(mm)", App.myAppFile.Analysizeres.MinRadius.ToString("f1"));
            lbAvgDiameter.Content = string.Format("= {0}(mm)", App.myAppFile.Analysizeres.AvgRadius.ToString("f1"));
            lbVerticalDegre.Content = string.Format("= {0}%", App.myAppFile.Analysizeres.VerticalDegree.ToString("f2"));
        }
        /// <summary>
        /// 改变测量深度.
        /// </summary>
        public void ChangedTestDepth(float fTestDepth)
        {
            // The new depth reaches txtDeep through the OneWay binding; the file is not touched
            // here.
            m_ProfileInfo.TestDeep = fTestDepth;
        }

        /// <summary>
        /// 从界面获取数据
        /// </summary>
        /// <param name="bSaveAndValidate"></param>
        ///   如果为 true 则保存到内存。为 false 则检查对应项目
        private void UpdateData(bool bSaveAndValidate = true)
        {
            // With false nothing happens, so only the save direction is in effect. If a box fails
            // to parse, its previous model value is kept.
            if (bSaveAndValidate)
            {
                float fValue;
                if (float.TryParse(txtDeep.Text, out fValue)) m_ProfileInfo.TestDeep = fValue;
                if (float.TryParse(txtDeepAdjust.Text, out fValue)) m_ProfileInfo.DeepAdjsut = fValue;

            }
        }

        /// <summary>
        /// 改变波形文件编号时候触发的时间
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void ProfileNum_Changed(object sender, SelectionChangedEventArgs e)
        {
            ComboBox pileCombox = sender as ComboBox;
            int index = pileCombox.SelectedIndex;
            // When the items source is replaced, the selection briefly becomes -1. This guard
            // skips that state, so redraws and file updates only happen for a real entry.
            if (index >= 0 && index < pileCombox.Items.Count)
            {
                DrawLeft1ProfilePic(index);
                // The index is stored both in the model (used when the angle edit redraws) and in
                // the display settings (used by UpdateProfileInfo and TestShape_Changed). The
                // file's view and cross-section data are then rebuilt before the main window
                // switches its picture.
                m_ProfileInfo.ProfileNumI = index;
                App.DisplaySetting.ShowProfileNumI = index;
                App.myAppFile.AdjustProfileShow();
                App.myAppFile.UpdateCrossSectionInfo(true);
                //通知界面更新 (如图片显示)
                ((MainWindow)Application.Current.MainWindow).SwitchProfilePic(index);
            }
        }

        private void txtDistance_KeyDown(object sender, KeyEventArgs e)
        {
            bool bEnter = false;
            // Enter only commits a value while a file is open; otherwise the key falls through to
            // the key filter below.
            if (App.myAppFile.IsOpenFile)
            {
                if (e.Key == Key.Return)
                {
                    bEnter = true;
                }
            }
            if (bEnter)
            {
                float fDistance;
                // The upper limit is the file's Elevation times 1000. For example, Elevation 1.5
                // gives a limit of 1500, so 1600 or -1 is rejected and 0 is accepted.
                float fRange = App.myAppFile.Experimentpara.Elevation * 1000;
                if (!float.TryParse(txtDistance.Text, out fDistance) || fDistance < 0 || fDistance > fRange)
                {
                    ShareElement.ShowPromptMessage(CLanguageHelper.FromResourceDictionary("ViewActionMessage.PutInValueError"));
                    // A rejected entry restores the model from the file's Distance, which also
                    // resets the bound text box.
                    m_ProfileInfo.Distance = App.myAppFile.Experimentpara.Distance;
                    e.Handled = true;
                    return;
                }
                // A valid value goes only into the model. It is written to the file later, by
                // UpdateProfileInfo(false).
                m_ProfileInfo.Distance = fDistance;
            }
            //屏蔽非数字，小键盘的数字
            int nKey = Convert.ToInt32(e.Key);
            // The shifted forms of the minus and period keys are blocked separately, because the
            // code test below looks only at the key and ignores modifiers.
            if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                if (e.Key == Key.OemMinus || e.Key == Key.OemPeriod)
                {
                    e.Handled = true;
                    return;
                }
            }
            // The key code is compared with fixed ranges; any key outside them is marked handled
            // so it never reaches the text box.
            if ((nKey >= 34 && nKey <= 43) || (nKey >= 74 && nKey <= 83) || (nKey == 88) || (nKey == 144))
            {
            }
            else
            {
                e.Handled = true;
                return;
            }
            e.Handled = false;
        }
        /// <summary>
        /// 改变波形界面里的板厚、悬空长度、空口孔深的值
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProfileInfo_KeyDown(object sender, KeyEventArgs e)
        {
            // One handler serves several boxes and picks its branch by the control's Name, so
            // renaming a box in the XAML silently disables its branch.
            TextBox txtBox = sender as TextBox;
            bool bEnter = false;
            if (App.myAppFile.IsOpenFile)
            {
                if (e.Key == Key.Return)
                {
                    bEnter = true;
                }
            }
            //辅助修正
            if (bEnter)
            {
                //校正桩长，调整桩底标高
                if (txtBox.Name.CompareTo("txtDeep") == 0)
                {
                    float fDepth;
                    if (!float.TryParse(txtDeep.Text, out fDepth))
                    {
                        e.Handled = true;
                        ShareElement.ShowPromptMessage(CLanguageHelper.FromResourceDictionary("ViewActionMessage.PutInValueError"));
                        return;
                    }
                    // The typed depth is measured from the first depth sample of the first
                    // profile. For example, a first depth of 0.5 and an input of 10 ask
                    // PilelenCorrect for a pile length of 10.5.
                    float originDeep = App.myAppFile.ExperimentData.ProfileDataLst[0].GetDeepValueByIndex(0);
                    PilelenCorrect(fDepth + originDeep);
                }
                else if (txtBox.Name.CompareTo("txtDeepAdjust") == 0)
                {
                    float moveValue;
                    float fOriginDepth = App.myAppFile.Experimentpara.OriginDeep;
                    // The accepted range is (-OriginDeep, OriginDeep]. With OriginDeep 10, -10 is
                    // refused and 10 is accepted. On refusal the box shows the last accepted shift
                    // with two decimals.
                    if (!float.TryParse(txtBox.Text, out moveValue) || moveValue <= -1 * fOriginDepth || moveValue > fOriginDepth)
                    {
                        e.Handled = true;
                        txtBox.Text = m_ProfileInfo.DeepAdjsut.ToString("0.00");
                        ShareElement.ShowPromptMessage(CLanguageHelper.FromResourceDictionary("ViewActionMessage.PutInDetphOutRange"));
                        return;
                    }
                    // The shift is stored in the model and the file only when DepthCorrect reports
                    // success. DepthCorrect itself never writes DepthAdjust.
                    if (DepthCorrect(moveValue))
                    {
                        m_ProfileInfo.DeepAdjsut = moveValue;
                        App.myAppFile.Analysizeres.DepthAdjust = moveValue;
                    }
                }
                else if (txtBox.Name.CompareTo("txtAngle") == 0)
                {
                    float fAngle;
                    if (!float.TryParse(txtBox.Text, out fAngle))
                    {
                        e.Handled = true;
                        ShareElement.ShowPromptMessage(CLanguageHelper.FromResourceDictionary("ViewActionMessage.PutInValueError"));
                        return;
                    }
                    // Convert.ToInt32 rounds to the nearest even integer on ties, so 2.5 becomes 2
                    // and 3.5 becomes 4.
                    _Angle = Convert.ToInt32(fAngle);
                    App.myAppFile.Experimentpara.DeviateAngle = _Angle;
                    //通知界面更新图片，txt跟着变
                    DrawLeft1ProfilePic(m_ProfileInfo.ProfileNumI);
                }
                // Enter is consumed after any successful branch. The filter below can still set
                // Handled again depending on the key code.
                e.Handled = true;
            }
            //屏蔽非数字，小键盘的数字
            int nKey = Convert.ToInt32(e.Key);
            if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                if (e.Key == Key.OemMinus || e.Key == Key.OemPeriod)
                {
                    e.Handled = true;
                    return;
                }
            }
            // txtDeepAdjust also accepts two extra key codes that the other boxes reject.
            if ((nKey >= 34 && nKey <= 43) || (nKey >= 74 && nKey <= 83) || (nKey == 88) || (nKey == 144) ||
                                                        ((txtBox.Name.CompareTo("txtDeepAdjust") == 0) && (nKey == 87 || nKey == 143)))
            {
            }
            else
            {
                e.Handled = true;
                return;
            }
            e.Handled = false;
        }
        /// <summary>
        /// 修正桩的深度
        /// </summary>
        /// <param name="moveDepth">单位-米</param>
        /// <returns>数据将丢失而已撤销时为false</returns>
        bool DepthCorrect(float moveDepth)
        {
            // Returns false only when a profile loses data and the edit is undone. Every other
            // outcome, including a refused or zero shift, returns true.
            float fOriginDepth = App.myAppFile.Experimentpara.OriginDeep;

            if (moveDepth <= -1 * fOriginDepth || moveDepth > fOriginDepth)
            {
                ShareElement.ShowPromptMessage(CLanguageHelper.FromResourceDictionary("ViewActionMessage.PutInDetphOutRange"));
                return true;                
            }            
            float zeroHeigh = App.myAppFile.ExperimentData.InitHeight;
            bool isup = App.myAppFile.ExperimentData.IsUp;
            float test = App.myAppFile.Analysizeres.TestLength;

            float depthSpace = App.myAppFile.Analysizeres.DepthAdjust;
            float moveDep = moveDepth;
            int nFlag;

            // Distance times 0.001 gives the depth step that the shift is divided by.
            float space = App.myAppFile.Experimentpara.Distance * 0.001f;

            if (moveDep > 0)
            {
                // The number of whole steps the shift covers, truncated toward zero. The small
                // offset keeps exact multiples from falling short because of float error. For
                // example, with a step of 0.25, 0.6 gives 2 and -0.6 gives -2.
                nFlag = (int) ((moveDep + 0.000005) / space);
            }
            else if (moveDep < 0)
            {
                nFlag = (int) ((moveDep - 0.000005) / space);
            }
            else
            {
                return true;//脉冲深度不变
            }
            //undo or redo
            App.UndoOrRedo.UndoBeginOrEndPush(true);
            // All four profiles and the three properties are pushed before any change, so one Undo
            // can restore everything even if only a later profile fails.
            for (int i = 0; i < 4; i++)
            {
                App.UndoOrRedo.UndoPushType(UndoOrRedoType.ProfileData, App.myAppFile.ExperimentData.ProfileDataLst[i]);
            }
            App.UndoOrRedo.UndoPushType(UndoOrRedoType.PropertyValue, App.myAppFile.Experimentpara, fOriginDepth, fOriginDepth.GetType(), "OriginDeep");
            App.UndoOrRedo.UndoPushType(UndoOrRedoType.PropertyValue, App.myAppFile.Analysizeres, test, test.GetType(), "TestLength");
            App.UndoOrRedo.UndoPushType(UndoOrRedoType.PropertyValue, App.myAppFile.Analysizeres, depthSpace, depthSpace.GetType(), "DepthAdjust");
            App.UndoOrRedo.UndoBeginOrEndPush(false);

            for (int index = 0; index < 4; index++)
            {
                // A positive step count and a negative one use mirrored head/tail flags. Each
                // trims nFlag samples at one end, shifts the values by the negated move, and then
                // adds the same number of depths at the other end.
                if (nFlag > 0)//加前 增值
                {
                    App.myAppFile.ExperimentData.ProfileDataLst[index].DeleteHeadOrTail(nFlag, true);

                    App.myAppFile.ExperimentData.ProfileDataLst[index].AddValue(-1.0f * moveDep, space, zeroHeigh, isup);
                    App.myAppFile.ExperimentData.ProfileDataLst[index].AddDeepToHeadOrTail(space, nFlag, zeroHeigh, isup, false);
                }
                else//删前 进值
                {
                    App.myAppFile.ExperimentData.ProfileDataLst[index].DeleteHeadOrTail(-1 * nFlag, false);
                    App.myAppFile.ExperimentData.ProfileDataLst[index].AddValue(moveDep * -1.0f, space, zeroHeigh, isup);
                    App.myAppFile.ExperimentData.ProfileDataLst[index].AddDeepToHeadOrTail(space, nFlag * -1, zeroHeigh, isup, true);
                }
                // If a profile fails this test, the whole group is undone at once, so profiles
                // that were already rewritten are restored as well.
                if (!App.myAppFile.ExperimentData.ProfileDataLst[index].TestListNullCount())
                {
                    ShareElement.ShowPromptMessage(CLanguageHelper.FromResourceDictionary("ViewActionMessage.ParaErrorDatasLost"));
                    App.UndoOrRedo.Undo(false);
                    return false;
                }
                // Depths are rebased on the OriginDeep read at the start, because this method does
                // not change the pile length.
                App.myAppFile.ExperimentData.ProfileDataLst[index].AdjustDeepValueByHoleDepth(fOriginDepth, space);
                App.myAppFile.ExperimentData.ProfileDataLst[index].InitalizedProfile(true);
                App.myAppFile.ExperimentData.ProfileDataLst[index].CalcAnalysisData(true);
            }

            //从新取一次有效范围
            int fExportHead = 0;
            int fExportTail = 0;
            // The export range is recomputed after the edit, and the selected index is moved to
            // the range head if it now falls outside.
            App.myAppFile.GetExportDepthRange(out fExportHead, out fExportTail);
            App.WaveHandleHelper.InterceptionHeadI = fExportHead;
            App.WaveHandleHelper.InterceptionTailI = fExportTail;
            int nFlagIndex = App.myAppFile.SelectedIndex;
            if (nFlagIndex < fExportHead || nFlagIndex > fExportTail)
            {
                App.myAppFile.SelectedIndex = fExportHead;
            }
            App.myAppFile.UpdateCrossSectionInfo(true);
            App.SetModifiedFlag(true);
            //通知界面更新图片CURVES        
            ((MainWindow)Application.Current.MainWindow).UpdateView(3);
            return true;
        }
        /// <summary>
        /// 校正桩长，调整桩底标高
        /// </summary>
        /// <param name="correctPileLength"></param>
        void PilelenCorrect(float correctPileLength)
        {
            // Lengths must be in (0, 500]. Anything else is refused before an undo group is
            // opened.
            if (correctPileLength <= 0 || correctPileLength > 500)
            {
                ShareElement.ShowPromptMessage(CLanguageHelper.FromResourceDictionary("ViewActionMessage.PutInDetphOutRange"));
                return;
            }
            // The new length is passed as the zero height for any depths added at the tail.
            float zeroHeigh = correctPileLength;
            bool isup = App.myAppFile.ExperimentData.IsUp;

            float fOriginDeep = App.myAppFile.Experimentpara.OriginDeep;//旧的桩长
            float fTestLen = App.myAppFile.Analysizeres.TestLength;
            float fHoleBottomEleva = App.myAppFile.Analysizeres.HoleBottomEleva;
            float newPilePlace = correctPileLength;

            float space = App.myAppFile.Experimentpara.Distance * 0.001f;
            //保存原始数据
            App.UndoOrRedo.UndoBeginOrEndPush(true);
            for (int i = 0; i < 4; i++)
            {
                App.UndoOrRedo.UndoPushType(UndoOrRedoType.ProfileData, App.myAppFile.ExperimentData.ProfileDataLst[i]);
            }
            App.UndoOrRedo.UndoPushType(UndoOrRedoType.PropertyValue, App.myAppFile.Experimentpara, fOriginDeep, fOriginDeep.GetType(), "OriginDeep");
            App.UndoOrRedo.UndoPushType(UndoOrRedoType.PropertyValue, App.myAppFile.Analysizeres, fTestLen, fTestLen.GetType(), "TestLength");
            App.UndoOrRedo.UndoPushType(UndoOrRedoType.PropertyValue, App.myAppFile.Analysizeres, fHoleBottomEleva, fHoleBottomEleva.GetType(), "HoleBottomEleva");
            App.UndoOrRedo.UndoBeginOrEndPush(false);

            for (int index = 0; index < 4; index++)
            {
                // A shorter pile deletes the points between the new and the old length. A longer
                // one adds enough steps to reach the new length.
                if (newPilePlace <= fOriginDeep) //调低桩长
                {
                    App.myAppFile.ExperimentData.ProfileDataLst[index].Deletepoint(newPilePlace, fOriginDeep);
                }
                else
                {
                    // The step count is rounded up. For example, from 10 to 10.6 with a step of
                    // 0.25: 0.6 / 0.25 truncates to 2, then 10 + 2 * 0.25 = 10.5 is still short,
                    // so 3 steps are added.
                    int fFlagValue = (int)((newPilePlace - fOriginDeep) / space + 0.00005);
                    if (fOriginDeep + (fFlagValue) * space < newPilePlace)
                    {
                        fFlagValue++;
                    }

                    App.myAppFile.ExperimentData.ProfileDataLst[index].AddDeepToHeadOrTail(space, fFlagValue, zeroHeigh, isup, false);
                }

                // A profile that loses data undoes the whole group and returns without a prompt,
                // leaving OriginDeep and TestLength unchanged.
                if (!App.myAppFile.ExperimentData.ProfileDataLst[index].TestListNullCount())
                {
                    App.UndoOrRedo.Undo(false);
                    return;
                }
                App.myAppFile.ExperimentData.ProfileDataLst[index].AdjustDeepValueByHoleDepth(newPilePlace, space);
                App.myAppFile.ExperimentData.ProfileDataLst[index].InitalizedProfile(true);
                App.myAppFile.ExperimentData.ProfileDataLst[index].CalcAnalysisData(true);
            }

            //从新取一次有效范围
            int fExportHead = 0;
            int fExportTail = 0;
            App.myAppFile.GetExportDepthRange(out fExportHead, out fExportTail);
            App.WaveHandleHelper.InterceptionHeadI = fExportHead;
            App.WaveHandleHelper.InterceptionTailI = fExportTail;

            int nFlagIndex = App.myAppFile.SelectedIndex;
            if (nFlagIndex < fExportHead || nFlagIndex > fExportTail)
            {
                App.myAppFile.SelectedIndex = fExportHead;
            }
            // These assignments come after the profile loop, so they are made only when all four
            // profiles succeed. The pile length, hole-bottom value and test length all take the
            // new length.
            m_ProfileInfo.TestDeep = correctPileLength;
            App.myAppFile.Experimentpara.OriginDeep = correctPileLength;
            App.myAppFile.UpdateCrossSectionInfo(true);
            App.SetModifiedFlag(true);
            App.myAppFile.Analysizeres.HoleBottomEleva = m_ProfileInfo.TestDeep;
            App.myAppFile.Analysizeres.TestLength = m_ProfileInfo.TestDeep;
            MainWindow _MainWindows = ((MainWindow)Application.Current.MainWindow);
            _MainWindows.UpdateView(3);
            _MainWindows.UpdateLeftSide(1);
        }

        /// <summary>
        /// 改进修水平误差
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnBtnModify_Click(object sender, RoutedEventArgs e)
        {
            DoImproveErr();
        }

        /// <summary>
        /// The new hole-shape index is used at once in a redraw of the current section.
        /// </summary>
        public void ChangeHoleShape(int _HoleShapeI)
        {
            _HoleShapeIndex = _HoleShapeI;
            DrawLeft1ProfilePic(combBoxProfileNum.SelectedIndex);
        }

        /// <summary>
        /// 测试形状更改，
        /// </summary>
        private void TestShape_Changed(object sender, SelectionChangedEventArgs e)
        {
            // The new shape is written both to the analysis results and to the print settings,
            // which SwitchProfileNumByTestShape then reads for the event argument.
            ComboBox cmb = sender as ComboBox;
            App.myAppFile.Analysizeres.nTestShape = cmb.SelectedIndex;
            // Index 2 is the combined X-X'andY-Y' entry in the three-item list. In the seven-item
            // list for shape 1 that entry sits at index 6, so the selection is moved there.
            if (App.DisplaySetting.ShowProfileNumI == 2 && cmb.SelectedIndex == 1)
            {
                App.DisplaySetting.ShowProfileNumI = 6;
            }
            App.PrintContentInfo.nTestShape = App.myAppFile.Analysizeres.nTestShape;
            SwitchProfileNumByTestShape(cmb.SelectedIndex);
            App.myAppFile.UpdateCrossSectionInfo(true);
        }

        /// <summary>
        /// 通过测试形状切换 波形编号
        /// </summary>
        /// <param name="_testShape"></param>
        private void SwitchProfileNumByTestShape(int _testShape)
        {
            // The section index is read from the display settings before the list is rebuilt,
            // because replacing the items source changes the combo selection.
            sProfileNums.Clear();
            int nIndex = App.DisplaySetting.ShowProfileNumI;
            if (_testShape == 0)
            {
                sProfileNums.Add("X-X'");
                sProfileNums.Add("Y-Y'");
                sProfileNums.Add("X-X'andY-Y'");
                // Only the three-item list needs clamping. For example, index 6 from shape 1
                // becomes 2, which is again the combined section.
                nIndex = nIndex > 2 ? 2 : nIndex;
            }
            else if (_testShape == 1)
            {
                sProfileNums.Add("X-X'");
                sProfileNums.Add("Y-Y'");
                sProfileNums.Add("X-X'andY");
                sProfileNums.Add("X-X'andY'");
                sProfileNums.Add("Y-Y'andX");
                sProfileNums.Add("Y-Y'andX'");
                sProfileNums.Add("X-X'andY-Y'");
            }
            // The shape is stored before the items source is replaced, so the redraw that the new
            // selection triggers already uses it.
            _testShapeIndex = _testShape;
            combBoxProfileNum.ItemsSource = null;
            combBoxProfileNum.ItemsSource = sProfileNums;
            combBoxProfileNum.SelectedIndex = nIndex;

            if (HoleTypeChangedEvent != null)
            {
                // For shape 1 listeners always receive 1; otherwise they receive the shape stored
                // in the print settings.
                HoleTypeChangedEvent(_testShape == 1 ? 1 : App.PrintContentInfo.nTestShape);
            }
        }

        #endregion
        /// <summary>
        /// 改进修水平误差
        /// </summary>
        public void DoImproveErr()
        {
            // Pulls the typed depth and depth adjustment into the model first, because those boxes
            // are bound OneWay.
            UpdateData(true);

            int[] arrayNull = new int[4];
            int[] arrayLackNull = new int[4];
            for (int i = 0; i < 4; i++)
            {
                App.myAppFile.ExperimentData.ProfileDataLst[i].GetHeadAnTailNullCount(ref arrayLackNull[i], ref arrayNull[i]);
            }
            // Every pair of profiles must have the same number of empty samples at the head and at
            // the tail. The first mismatch is reported by the names of both profiles, and nothing
            // is changed.
            for (int j = 0; j < 4; j++)
            {
                for (int m = j; m < 4; m++)
                {
                    if (arrayNull[j] != arrayNull[m] || arrayLackNull[j] != arrayLackNull[m])//检查前后无数据的值是否一样
                    {
                        ShareElement.ShowPromptMessage(string.Format(CLanguageHelper.FromResourceDictionary("ImproveEmptyDatasInconformity"),
                                                                    App.ProfileName[j], App.ProfileName[m]));
                        return;
                    }
                }
            }

            //取得基本配置信息
            float space = App.myAppFile.Experimentpara.Distance;
            float fDepth = m_ProfileInfo.TestDeep;
            float fOriginDeep = App.myAppFile.Experimentpara.OriginDeep;//旧的桩长
            float fTestLen = App.myAppFile.Analysizeres.TestLength;
            float fHoleBottomEleva = App.myAppFile.Analysizeres.HoleBottomEleva;

            bool isup = App.myAppFile.ExperimentData.IsUp;
           
            App.UndoOrRedo.UndoBeginOrEndPush(true);
            for (int i = 0; i < 4; i++)
            {
                App.UndoOrRedo.UndoPushType(UndoOrRedoType.ProfileData, App.myAppFile.ExperimentData.ProfileDataLst[i]);
            }
            App.UndoOrRedo.UndoPushType(UndoOrRedoType.PropertyValue, App.myAppFile.Experimentpara, space, space.GetType(), "Distance");
            App.UndoOrRedo.UndoPushType(UndoOrRedoType.PropertyValue, App.myAppFile.Experimentpara, fOriginDeep, fOriginDeep.GetType(), "OriginDeep");
            App.UndoOrRedo.UndoPushType(UndoOrRedoType.PropertyValue, App.myAppFile.Analysizeres, fTestLen, fTestLen.GetType(), "TestLength");
            App.UndoOrRedo.UndoPushType(UndoOrRedoType.PropertyValue, App.myAppFile.Analysizeres, fHoleBottomEleva, fHoleBottomEleva.GetType(), "HoleBottomEleva");
            App.UndoOrRedo.UndoBeginOrEndPush(false);
            // Each profile has its empty samples removed and is rebuilt. Its step is then chosen
            // so that TailIndex steps cover the target depth, for example a depth of 12 over tail
            // index 48 gives 0.25. A tail index of 0 falls back to Distance times 0.001.
            for (int m = 0; m < 4; m++)
            {
                float beginDeep = 0;
                App.myAppFile.ExperimentData.ProfileDataLst[m].DeleteEmptyDeep(2);
                App.myAppFile.ExperimentData.ProfileDataLst[m].InitalizedProfile(true);
                int nHead = App.myAppFile.ExperimentData.ProfileDataLst[m].HeadIndex;
                int nTail = App.myAppFile.ExperimentData.ProfileDataLst[m].TailIndex;
                if (nTail > 0)
                {
                    space = fDepth / nTail;
                }
                else
                {
                    space = App.myAppFile.Experimentpara.Distance * 0.001f;
                }
                beginDeep = fDepth;
                App.myAppFile.ExperimentData.ProfileDataLst[m].AdjustDeepValue(space, nHead, 0, nTail, beginDeep, isup);
                App.myAppFile.ExperimentData.ProfileDataLst[m].CalcAnalysisData(true);
            }

            //从新取一次有效范围
            int fExportHead = 0;
            int fExportTail = 0;
            App.myAppFile.GetExportDepthRange(out fExportHead, out fExportTail);
            App.WaveHandleHelper.InterceptionHeadI = fExportHead;
            App.WaveHandleHelper.InterceptionTailI = fExportTail;

            int nFlagIndex = App.myAppFile.SelectedIndex;
            if (nFlagIndex < fExportHead || nFlagIndex > fExportTail)
            {
                App.myAppFile.SelectedIndex = fExportHead;
            }
            App.myAppFile.UpdateCrossSectionInfo(true);
            App.SetModifiedFlag(true);
            // Distance is taken from the step of the last profile in the loop, times 1000. The
            // step of 0.25 from the example becomes 250, and the model copy is updated to match.
            App.myAppFile.Experimentpara.Distance = space * 1000;
            m_ProfileInfo.Distance = App.myAppFile.Experimentpara.Distance;
            App.myAppFile.Analysizeres.TestLength = fDepth;
            // The pile length, test length, hole bottom and initial height all take the typed
            // depth, which keeps them consistent with the depths that were just rebuilt.
            App.myAppFile.Experimentpara.OriginDeep = fDepth;
            App.myAppFile.Analysizeres.HoleBottomEleva = fDepth;
            App.myAppFile.ExperimentData.InitHeight = fDepth;
            MainWindow _MainWindows = ((MainWindow)Application.Current.MainWindow);
            _MainWindows.UpdateView(3);
            _MainWindows.UpdateLeftSide(1);
        }
    }
}
