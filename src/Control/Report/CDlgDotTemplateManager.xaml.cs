/*
 * A dialog that manages the existing custom report templates in the list the caller passes in.
 * Selecting an entry that has a template file loads its details into TemplateInfoPage by menu
 * name. OK closes only when UpdateDotTemplateInfo succeeds, and every close restores the print
 * content. Deleting removes the entry from the shared list, selects a neighbouring entry, and
 * raises DeleteCustomReportMenuItemEvent with the deleted name.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace GarroRa.Control.Report
{
    /// <summary>
    /// CDlgDotTemplateManager.xaml 的交互逻辑
    /// </summary>
    public partial class CDlgDotTemplateManager : Window
    {
        /// <summary>
        /// The accessors wrap the private delegate field that OnDel invokes.
        /// </summary>
        public event DeleteCustomReportMenuItemHandler DeleteCustomReportMenuItemEvent
        {
            add { _deleteCustomReportMenuItemHandler += value; }
            remove { _deleteCustomReportMenuItemHandler -= value; }
        }

        private List<sDotTemplateInfo> _lstDotTemplateInfo;
        private DeleteCustomReportMenuItemHandler _deleteCustomReportMenuItemHandler;
        public CDlgDotTemplateManager(List<sDotTemplateInfo> lstDotTemplateInfo)
        {
            InitializeComponent();
            // The list is kept by reference, so removals made in OnDel are visible to the caller.
            _lstDotTemplateInfo = lstDotTemplateInfo;
            listViewDotTemplate.ItemsSource = null;
            listViewDotTemplate.ItemsSource = _lstDotTemplateInfo;
            // The first entry is preselected; with an empty list nothing ends up selected.
            listViewDotTemplate.SelectedIndex = 0;
        }

        private void OnDotTemplateSelectedChanged(object sender, SelectionChangedEventArgs e)
        {
            if (null == e.AddedItems || 0 >= e.AddedItems.Count)
            {
                return;
            }

            // The cast unboxes a copy of the struct.
            sDotTemplateInfo info = (sDotTemplateInfo)e.AddedItems[0];
            // Entries whose folder holds no .dot file have an empty path and are skipped, so the
            // page keeps whatever was shown before.
            if (string.IsNullOrEmpty(info.strDotTemplatePath))
            {
                return;
            }
            TemplateInfoPage.LoadDotTemplateInfoFromXml(info.strMenuItemName);
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            if (!TemplateInfoPage.UpdateDotTemplateInfo())
            {
                return;
            }
            DialogResult = true;
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        //选中模板时表头载入了 App.PrintContentInfo，关闭时还原（同导入对话框）
        protected override void OnClosed(EventArgs e)
        {
            TemplateInfoPage.RestorePrintContent();
            base.OnClosed(e);
        }

        private void OnDel(object sender, RoutedEventArgs e)
        {
            if (null == _lstDotTemplateInfo || 0 >= _lstDotTemplateInfo.Count)
            {
                return;
            }

            int nSelectIndex = listViewDotTemplate.SelectedIndex;
            if (0 > nSelectIndex || _lstDotTemplateInfo.Count <= nSelectIndex)
            {
                return;
            }

            string strDelMenuItem = _lstDotTemplateInfo[nSelectIndex].strMenuItemName;
            _lstDotTemplateInfo.RemoveAt(nSelectIndex);

            // List<T> raises no change notifications, so the view has to be refreshed by hand.
            listViewDotTemplate.Items.Refresh();
            // Resetting to -1 first makes selecting the same index a real change, so the entry
            // that moved into that slot gets loaded. For example, deleting index 2 of 3 selects
            // index 1, while deleting index 0 selects index 0, which now holds the old second
            // entry.
            listViewDotTemplate.SelectedIndex = -1;
            listViewDotTemplate.SelectedIndex = (nSelectIndex >= _lstDotTemplateInfo.Count) ? _lstDotTemplateInfo.Count - 1 : nSelectIndex;
            // The event is raised only after the list and the selection have been updated.
            if (null != _deleteCustomReportMenuItemHandler)
            {
                _deleteCustomReportMenuItemHandler.Invoke(strDelMenuItem);
            }
        }
    }

    /// <summary>
    /// Holds the menu name, which is also the report folder name, the template file name, and a
    /// remark. Because it is a struct, items taken from the list are copies.
    /// </summary>
    public struct sDotTemplateInfo
    {
        public string strMenuItemName { get; set; }
        public string strDotTemplatePath { get; set; }
        public string strRemark { get; set; }
    }
}
