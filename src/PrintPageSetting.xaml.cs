/*
 * Lets the user edit the shared App.PrintPageInfo in place and undoes the edits unless the dialog
 * is closed with OK. The constructor snapshots the settings, and the spinner handlers step
 * margins, gutter and start page through the notifying setters. Window_Closed copies the snapshot
 * back whenever OK was not pressed, so Cancel, Escape and the title-bar close all discard changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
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
