/*
 * A dialog for editing the custom report's table header through CustomTableHeaderPage. The header
 * is taken from App.PrintContentInfo only when the given file exists and the header is not the
 * default; otherwise the page starts from its initial item list. OK writes the page back into the
 * print content before closing.
 */
using GarroRa.View.CustomTableHeader;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace GarroRa.Control.Report
{
    /// <summary>
    /// CDlgCustomReportTableHeader.xaml 的交互逻辑
    /// </summary>
    public partial class CDlgCustomReportTableHeader : Window
    {
        private string _strCustomReportPath = "";
        public CDlgCustomReportTableHeader(string strXmlPath)
        {
            InitializeComponent();
            // Only the existence of this path is checked; the header items themselves come from
            // App.PrintContentInfo, not from the file.
            _strCustomReportPath = strXmlPath;
            if (!LoadTableHeaderItemsFromFile())
            {
                CustomTableHeaderPage.InitializedItemList();
            }
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            CustomTableHeaderPage.UpdatePrintContent();
            DialogResult = true;
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private bool LoadTableHeaderItemsFromFile()
        {
            if (!File.Exists(_strCustomReportPath))
            {
                return false;
            }
            // A default header counts as nothing to load, so the constructor falls back to
            // InitializedItemList.
            if (App.PrintContentInfo.IsTableHeaderDefault())
            {
                return false;
            }
            CustomTableHeaderPage.RefeshColumListFromPrintContent();
            return true;
        }
    }
}
