/*
 * Lets the user edit the shared App.PrintPageInfo in place and undoes the edits unless the dialog
 * is closed with OK. The constructor snapshots the settings and binds the page-number, margin
 * and gutter controls to them, and the spinner handlers step margins, gutter and start page
 * through the notifying setters, so the boxes show each step. Window_Closed copies the snapshot
 * back whenever OK was not pressed, so Cancel, Escape and the title-bar close all discard changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Xceed.Wpf.Toolkit;
using System.Printing;

namespace GarroRa
{
    /// <summary>
    /// PrintPageSetting.xaml 的交互逻辑
    /// </summary>
    public partial class PrintPageSetting : Window
    {
        /// <summary>
        /// Only OnOk sets this; every other way of closing leaves it false and triggers the
        /// restore.
        /// </summary>
        private bool _isPressedOk = false;
        private PrintPageInfo _printPageInfoBK;
        public PrintPageSetting()
        {
            InitializeComponent();
            // Must be taken before any edits, because the dialog changes App.PrintPageInfo
            // directly; the copy constructor also gives the snapshot its own font list.
            _printPageInfoBK = new PrintPageInfo(App.PrintPageInfo);

            // 页码：是否打印、位置（左中右）、起始页、格式（PageNumType 0~4）
            checkNum.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsPrintNumber") { Source = App.PrintPageInfo });
            cmbBoxPageNumPos.ItemsSource = new string[] { "Left", "Center", "Right" };
            cmbBoxPageNumPos.SetBinding(ComboBox.SelectedIndexProperty, new Binding("NumberPosIndex") { Source = App.PrintPageInfo });
            txtStartPage.SetBinding(TextBox.TextProperty, new Binding("StartPageNum") { Source = App.PrintPageInfo });
            cmbBoxPageNumType.ItemsSource = new string[] { "1", ".1.", "-1-", "第1页", "第1页，共N页" };
            cmbBoxPageNumType.SetBinding(ComboBox.SelectedIndexProperty, new Binding("PageNumType") { Source = App.PrintPageInfo });

            // 页边距与装订线（mm）
            txtTop.SetBinding(TextBox.TextProperty, new Binding("TopMargin") { Source = App.PrintPageInfo });
            txtLeft.SetBinding(TextBox.TextProperty, new Binding("LeftMargin") { Source = App.PrintPageInfo });
            txtBottom.SetBinding(TextBox.TextProperty, new Binding("BottomMargin") { Source = App.PrintPageInfo });
            txtRight.SetBinding(TextBox.TextProperty, new Binding("RightMargin") { Source = App.PrintPageInfo });
            txtBinding.SetBinding(TextBox.TextProperty, new Binding("Gutter") { Source = App.PrintPageInfo });
            cmbBoxBindPos.ItemsSource = new string[] { "Left", "Top" };
            cmbBoxBindPos.SetBinding(ComboBox.SelectedIndexProperty, new Binding("GutterPos") { Source = App.PrintPageInfo });
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            this._isPressedOk = true;
            this.Close();
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            this._isPressedOk = false;
            this.Close();
        }

        private void OnSpin_StartPage(object sender, SpinEventArgs e)
        {
            if (e.Direction == SpinDirection.Decrease)
            {
                // Decrements only from 1 or more, so spinning down stops at 0, while increments
                // have no upper limit; the margin and gutter handlers below keep the same rule.
                if (App.PrintPageInfo.StartPageNum >= 1)
                {
                    --App.PrintPageInfo.StartPageNum;
                }
            }
            else
            {
                ++App.PrintPageInfo.StartPageNum;
            }
        }

        private void OnSpin_Top(object sender, SpinEventArgs e)
        {
            if (e.Direction == SpinDirection.Decrease)
            {
                if (App.PrintPageInfo.TopMargin >= 1)
                {
                    --App.PrintPageInfo.TopMargin;
                }
            }
            else
            {
                ++App.PrintPageInfo.TopMargin;
            }
        }

        private void OnSpin_Left(object sender, SpinEventArgs e)
        {
            if (e.Direction == SpinDirection.Decrease)
            {
                if (App.PrintPageInfo.LeftMargin >= 1)
                {
                    --App.PrintPageInfo.LeftMargin;
                }
            }
            else
            {
                ++App.PrintPageInfo.LeftMargin;
            }
        }

        private void OnSpin_Bind(object sender, SpinEventArgs e)
        {
            if (e.Direction == SpinDirection.Decrease)
            {
                if (App.PrintPageInfo.Gutter >= 1)
                {
                    --App.PrintPageInfo.Gutter;
                }
            }
            else
            {
                ++App.PrintPageInfo.Gutter;
            }
        }

        private void OnSpin_Bottom(object sender, SpinEventArgs e)
        {
            if (e.Direction == SpinDirection.Decrease)
            {
                if (App.PrintPageInfo.BottomMargin >= 1)
                {
                    --App.PrintPageInfo.BottomMargin;
                }
            }
            else
            {
                ++App.PrintPageInfo.BottomMargin;
            }
        }

        private void OnSpin_Right(object sender, SpinEventArgs e)
        {
            if (e.Direction == SpinDirection.Decrease)
            {
                if (App.PrintPageInfo.RightMargin >= 1)
                {
                    --App.PrintPageInfo.RightMargin;
                }
            }
            else
            {
                ++App.PrintPageInfo.RightMargin;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            if (!_isPressedOk)
            {
                // Copy writes the fields without raising PropertyChanged.
                App.PrintPageInfo.Copy(_printPageInfoBK);
            }
        }
    }
}
