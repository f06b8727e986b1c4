/*
 * Shows report blocks in one list and the bookmark items of the selected block in a second list,
 * and lets the user edit extend-type items through a dialog. LoadReportBlocks fills the first list
 * and selects its first entry. That selection change fills the second list and selects its first
 * item, and that item's name decides whether the Modify button is enabled. The Modify handler
 * edits the currently selected bookmark in place.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using GarroRa.Model.Report.BookMark;

namespace GarroRa.Control.Report
{
    /// <summary>
    /// CBookMarkInfoPage.xaml 的交互逻辑
    /// </summary>
    public partial class CBookMarkInfoPage : UserControl
    {
        public CBookMarkInfoPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns false for a null collection and leaves both lists unchanged; otherwise rebinds
        /// the block list to the collection's live inner list.
        /// </summary>
        public bool LoadReportBlocks(CReportBlockInfoCollection reportBlocks)
        {
            if (null == reportBlocks)
            {
                return false;
            }
            // Clearing ItemsSource before reassigning makes the list rebind even when the same
            // List instance is passed again, because a plain List raises no change notifications.
            ReportBlockListView.ItemsSource = null;
            ReportBlockListView.ItemsSource = reportBlocks.ReportBlockList;
            ReportBlockListView.Items.Refresh();
            // Selecting index 0 raises SelectionChanged, so the bookmark list fills without a
            // click; -1 clears the selection when the collection is empty.
            ReportBlockListView.SelectedIndex = (0 < reportBlocks.Count ? 0 : -1);
            return true;
        }

        private void OnReportBlockSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A pure deselection adds no items, so the bookmark list keeps what it showed.
            if (null == e.AddedItems || 0 >= e.AddedItems.Count)
            {
                return;
            }
            if (!(e.AddedItems[0] is CReportBlockInfo))
            {
                return;
            }
            CReportBlockInfo selectArea = (e.AddedItems[0] as CReportBlockInfo);
            if (null == selectArea || null == selectArea.Children)
            {
                return;
            }
            BookMarkListView.ItemsSource = null;
            BookMarkListView.ItemsSource = selectArea.Children;
            BookMarkListView.Items.Refresh();
            BookMarkListView.SelectedIndex = (0 < selectArea.Children.Count ? 0 : -1);
        }

        private void OnBookMarkSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (null == e.AddedItems || 0 >= e.AddedItems.Count)
            {
                return;
            }
            if (!(e.AddedItems[0] is BookMarkItem))
            {
                return;
            }
            BookMarkItem item = (e.AddedItems[0] as BookMarkItem);
            if (null == item)
            {
                return;
            }
            string strExtand = CLanguageHelper.FromResourceDictionary("MarkItemModify.Extend");
            // Only names that begin with the localized extend label can be edited; this is the
            // same label ParaNameOf puts in front of names starting with "Extend".
            BtnModify.IsEnabled = (item.ParaName.StartsWith(strExtand) ? true : false);
        }

        private void OnModifyClicked(object sender, RoutedEventArgs e)
        {
            BookMarkItem item = (BookMarkListView.SelectedItem as BookMarkItem);
            if (null == item)
            {
                return;
            }
            CDlgMarkItemModify dlg = new CDlgMarkItemModify(item);
            Window win = Xceed.Wpf.AvalonDock.Controls.Extentions.FindVisualAncestor<Window>(this);
            if (null != win)
            {
                dlg.Owner = win;
            }
            // ShowDialog returns bool?, so both false and null skip the update; the item changes
            // only when the dialog is accepted.
            if (true != dlg.ShowDialog())
            {
                return;
            }
            dlg.UpdateBookItem(item);
        }
    }
}
