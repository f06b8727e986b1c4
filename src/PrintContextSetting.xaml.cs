/*
 * Edits the shared print-content settings in App.PrintContentInfo in place: most controls are
 * bound straight to its properties, while the angle, direction and shape controls write to it from
 * event handlers and redraw a pile preview image. The constructor takes a copy of the settings
 * after the bindings are set. When the window closes without OK having been pressed, including
 * through the title-bar close button, that copy is written back with Copy, so all edits are
 * undone. Rows per page come from an ObjectDataProvider that calls CalcTotalRowCountPage with the
 * two group text boxes as its parameters.
 */
namespace GarroRa
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// PrintContextSetting.xaml 的交互逻辑
    /// </summary>
    public partial class PrintContextSetting : Window
    {
        /// <summary>
        /// Gray clarity levels "0" to "8". The combo box binds SelectedIndex to GrayClarity, so
        /// each item's index and its text are the same number.
        /// </summary>
        private List<string> GrayQXLst = new List<string>();
        private PrintContentInfo _printcontentBK = null;
        /// <summary>
        /// Only OnOK sets this to true. OnWindow_Closed restores the backup whenever it is still
        /// false.
        /// </summary>
        private bool _ispressedOk = false;

        public PrintContextSetting()
        {
            this.InitializeComponent();

            for (int i = 0; i < 9; i++)
            {
                GrayQXLst.Add(i.ToString());
            }
            cmbBoxQX.ItemsSource = GrayQXLst;

            //显示等级
            Binding bindSelectIndex = new Binding("GrayClarity");
            bindSelectIndex.Source = App.PrintContentInfo;
            cmbBoxQX.SetBinding(ComboBox.SelectedIndexProperty, bindSelectIndex);
            //显示
            ObjectDataProvider od = new ObjectDataProvider();
            // The provider calls CalcTotalRowCountPage on this window with its two
            // MethodParameters, seeded as strings from the current group count and rows per group.
            od.ObjectInstance = this;
            od.MethodName = "CalcTotalRowCountPage";
            od.MethodParameters.Add(App.PrintContentInfo.GridGroupNum.ToString());
            od.MethodParameters.Add(App.PrintContentInfo.GroupRow.ToString());
            Binding b1 = new Binding("MethodParameters[0]");
            b1.Source = od;
            // BindsDirectlyToSource makes b1 and b2 write into the provider's parameters instead
            // of its result. With PropertyChanged, each keystroke in txtGroup or txtGroupRow
            // changes a parameter, the provider calls the method again, and b3 carries the new
            // return value to txtPageRow.
            b1.BindsDirectlyToSource = true;
            b1.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

            Binding b2 = new Binding("MethodParameters[1]");
            b2.Source = od;
            b2.BindsDirectlyToSource = true;
            b2.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            Binding b3 = new Binding(".");
            b3.Source = od;
            // OneWay because b3 shows the method's return value, which has nothing to write back
            // to.
            b3.Mode = BindingMode.OneWay;
            txtGroup.SetBinding(TextBox.TextProperty, b1);
            txtGroupRow.SetBinding(TextBox.TextProperty, b2);
            txtPageRow.SetBinding(TextBox.TextProperty, b3);

            // The text box shows only the magnitude. The sign of PrintAngle follows the direction
            // combo box: index 0 means positive and any other index means negative (see
            // cmbDirectSelectChanged).
            int absAngle = Math.Abs(App.PrintContentInfo.PrintAngle);

            txtAngle.Text = absAngle.ToString();
            cmbBoxDirect.SelectedIndex = App.PrintContentInfo.nClockDirectI;


            //保存基本信息
            _printcontentBK = new PrintContentInfo(App.PrintContentInfo);

            //动态生成 试桩形状
            cmbBoxShape.ItemsSource = null;
            cmbBoxShape.ItemsSource = App.myHoleTypes;
            //显示（下拉项就绪后再选中）
            cmbBoxShape.SelectedIndex = App.PrintContentInfo.nTestShape;

            //打印内容
            checkbox1.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsPrintCurve") { Source = App.PrintContentInfo });
            checkbox2.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsPrintWave") { Source = App.PrintContentInfo });
            checkbox3.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsPrintGray") { Source = App.PrintContentInfo });
            checkbox6.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsPrintGrid") { Source = App.PrintContentInfo });
            checkbox9.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsPrintGrayGrid") { Source = App.PrintContentInfo });
            checkbox10.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsPrintPilePic") { Source = App.PrintContentInfo });
            checkbox11.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsPrintGridLine") { Source = App.PrintContentInfo });
            checkbox12.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsPrintDiameter") { Source = App.PrintContentInfo });
            checkbox13.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsPrintEccentrity") { Source = App.PrintContentInfo });
            checkbox14.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsPrintWaveCurveGraph") { Source = App.PrintContentInfo });

            //绘图：页面样式（无比例尺时）、线宽、声时轨迹、仪器、依据、每页剖面数、比例尺、固定网格
            cmbBox1.ItemsSource = new string[] { "One page", "20 m/page", "30 m/page" };
            // StyleIndex is only free while the ruler scale is "None". For any real scale,
            // ComboBoxSelectChanged_RulerScale forces it to 0 and disables this box.
            cmbBox1.SetBinding(ComboBox.SelectedIndexProperty, new Binding("StyleIndex") { Source = App.PrintContentInfo });
            txtlineW.SetBinding(TextBox.TextProperty, new Binding("LineWidth") { Source = App.PrintContentInfo, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            checkbox7.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsPrintVoiceT") { Source = App.PrintContentInfo });
            // The list has a single instrument entry, so index 0 is the only YIQIModel value this
            // box can show.
            cmbboxYIQI.ItemsSource = new string[] { myAppVersionInfo.AppShortName };
            cmbboxYIQI.SetBinding(ComboBox.SelectedIndexProperty, new Binding("YIQIModel") { Source = App.PrintContentInfo });
            cmbboxYIJU.ItemsSource = App.TestStandards;
            cmbboxYIJU.SetBinding(ComboBox.SelectedIndexProperty, new Binding("ReportIndex") { Source = App.PrintContentInfo });
            cmbBox2.ItemsSource = new string[] { "2", "4" };
            // ProfilePerPageIndex 0 selects 2 profiles per page and 1 selects 4.
            cmbBox2.SetBinding(ComboBox.SelectedIndexProperty, new Binding("ProfilePerPageIndex") { Source = App.PrintContentInfo });
            comBox3.ItemsSource = new string[] { "1:20", "1:50", "1:100", "1:150", "1:200", "1:300", "None" };
            // RulerScaleIndex 0 to 5 are real scales and 6 means no ruler.
            comBox3.SetBinding(ComboBox.SelectedIndexProperty, new Binding("RulerScaleIndex") { Source = App.PrintContentInfo });
            checkbox4.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsFixGridWidth") { Source = App.PrintContentInfo });
            checkbox5.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsFixGridHeight") { Source = App.PrintContentInfo });

            //表格
            IsHeader.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsPrintHeader") { Source = App.PrintContentInfo });
            txtBorder.SetBinding(TextBox.TextProperty, new Binding("WordBorder") { Source = App.PrintContentInfo, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            txtGrid.SetBinding(TextBox.TextProperty, new Binding("WordGrid") { Source = App.PrintContentInfo, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            checkbox8.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsPrintSedimentThickness") { Source = App.PrintContentInfo });

            // Only the English Singapore build relabels the eccentricity check box; other builds
            // keep the label set in XAML.
            if (App.AppLanguage == ELanguage.English &&
                myAppVersionInfo.AppVersionType == myAppVersionInfo.eVersionType.VER_SINGAPORE)
            {
                checkbox13.Content = "PrintEccentricity";
            }

        }
        //计算总的行数和每组行数
        public string CalcTotalRowCountPage(string GroupNum, string RowNumInGroup)
        {
            int GridGroupNum;
            int GroupRow;

            // Both strings must parse as integers. If either fails, nothing is stored and "Input
            // Error" is returned for txtPageRow, leaving the previous settings as they were.
            if (int.TryParse(GroupNum, out GridGroupNum))
            {
                if (int.TryParse(RowNumInGroup, out GroupRow))
                {
                    // Rows per page is the product of the two inputs, e.g. 3 groups of 4 rows give
                    // 12. It is stored together with both inputs.
                    int PagePerRow = GridGroupNum * GroupRow;
                    App.PrintContentInfo.GridGroupNum = GridGroupNum;
                    App.PrintContentInfo.GroupRow = GroupRow;
                    App.PrintContentInfo.PagePerRow = PagePerRow;

                    return PagePerRow.ToString();
                }
            }
            return "Input Error";
        }

        private void OnOK(object sender, RoutedEventArgs e)
        {
            _ispressedOk = true;
            // Close raises the Closed event, where the flag set just above decides whether the
            // backup is restored.
            this.Close();
            e.Handled = true;
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            // Left false so that OnWindow_Closed puts the backup back.
            _ispressedOk = false;
            this.Close();
            e.Handled = true;
        }

        private void OnWindow_Closed(object sender, EventArgs e)
        {
            // Any close that did not come through OnOK copies the backup into the shared settings
            // object. This undoes both bound edits and the changes made by the handlers.
            if (_ispressedOk == false)
            {
                //恢复原来的配置
                App.PrintContentInfo.Copy(_printcontentBK);
            }
        }

        //仅用法变换尺度相关的
        private void ComboBoxSelectChanged_RulerScale(object sender, SelectionChangedEventArgs e)
        {
            // Indices 0 to 5 are fixed scales, so the page style is forced to "One page" (index 0)
            // and locked. Only "None" (index 6) lets the user pick a style; e.g. choosing "1:100"
            // (index 2) locks it.
            if ((sender as ComboBox).SelectedIndex < 6)
            {
                cmbBox1.SelectedIndex = 0; //标尺精度
                cmbBox1.IsEnabled = false;
            }
            else
            {
                cmbBox1.IsEnabled = true;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The shape can only be changed when the analysed file's shape is not 1.
            this.cmbBoxShape.IsEnabled = (App.myAppFile.Analysizeres.nTestShape == 1) ? false : true;
        }

        private void txtAngle_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (e.Key == Key.Return)
            {
                // The angle is committed on Return, and only for the text box named txtAngle.
                if (tb.Name.CompareTo("txtAngle") == 0)
                {
                    string strText = tb.Text;
                    double nExactAngle;
                    if (!string.IsNullOrEmpty(strText) && double.TryParse(strText, out nExactAngle))
                    {
                        // The value is truncated to an int and reduced with %, which keeps the
                        // sign of the dividend, so 725.6 becomes 5 and -370 becomes -10. The sign
                        // is then set from the clock direction, so 725.6 ends as -5 when the
                        // direction index is not 0.
                        App.PrintContentInfo.PrintAngle = (int)(nExactAngle) % (360);
                        if (App.PrintContentInfo.nClockDirectI == 0)
                        {
                            App.PrintContentInfo.PrintAngle = Math.Abs(App.PrintContentInfo.PrintAngle);
                        }
                        else
                        {
                            App.PrintContentInfo.PrintAngle = Math.Abs(App.PrintContentInfo.PrintAngle) * (-1);
                        }
                        DrawPilePic();
                    }
                }
                // Execution continues into the key filter below, which also marks Return as
                // handled because it is not a digit key.
                e.Handled = true;
            }

            //判断数值
            Key k = e.Key;
            // Shift combined with the minus or period key produces a different character, so it is
            // rejected.
            if (((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift))
            {
                if (e.Key == Key.OemMinus || e.Key == Key.OemPeriod)
                {
                    e.Handled = true;
                    return;
                }
            }

            // Only top-row and keypad digits, the keypad decimal point and the period key pass.
            // Every other key is marked handled and goes no further.
            if (k != Key.Decimal && k != Key.OemPeriod && (k < Key.NumPad0 || k > Key.NumPad9) && (k < Key.D0 || k > Key.D9))
            {
                e.Handled = true;
                return;
            }

            e.Handled = false;
        }

        private void cmbShapeSelectChanged(object sender, SelectionChangedEventArgs e)
        {
            int shapeinx = cmbBoxShape.SelectedIndex;
            // The selected index is stored as the shape code the preview and the print settings
            // use.
            App.PrintContentInfo.nTestShape = shapeinx;

            DrawPilePic();
        }
        private void cmbDirectSelectChanged(object sender, SelectionChangedEventArgs e)
        {
            App.PrintContentInfo.nClockDirectI = cmbBoxDirect.SelectedIndex;
            // Re-signs the stored angle to match the new direction: index 0 keeps it positive and
            // any other index makes it negative, e.g. 30 becomes -30.
            if (App.PrintContentInfo.nClockDirectI == 0)
            {
                App.PrintContentInfo.PrintAngle = Math.Abs(App.PrintContentInfo.PrintAngle);
            }
            else
            {
                App.PrintContentInfo.PrintAngle = Math.Abs(App.PrintContentInfo.PrintAngle) * (-1);
            }
            DrawPilePic();
        }
        //绘图
        private void DrawPilePic()
        {
            int nAngle = App.PrintContentInfo.PrintAngle;
            int nCurrenttest = App.PrintContentInfo.nTestShape;
            int nCurrentShow = App.DisplaySetting.ShowProfileNumI;
            int nanalysisshape = App.myAppFile.Analysizeres.nTestShape;

            // The preview combines the signed angle, the chosen shape, the profile number
            // currently shown in the display settings and the analysed file's shape.
            DrawPilePic dpileroundpic = new DrawPilePic(nAngle, 110, 110, 9, nCurrenttest, nCurrentShow, nanalysisshape);

            imgPilePic.Source = null;
            // The new picture replaces the old one each time the angle, direction or shape
            // changes.
            imgPilePic.Source = dpileroundpic.DrawPic(1, Colors.WhiteSmoke, null, false);

            dpileroundpic = null;
        }

    }
}
