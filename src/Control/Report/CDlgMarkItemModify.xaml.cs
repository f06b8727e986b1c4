/*
 * A dialog for editing the text of a bookmark item. The constructor fills the boxes with the
 * bookmark, its other name and its text. Only the value box is written back, and only when the
 * caller passes an item to UpdateBookItem. OK and Cancel only set DialogResult.
 */
using GarroRa.Model.Report.BookMark;
using System.Windows;

namespace GarroRa.Control.Report
{
    /// <summary>
    /// CDlgMarkItemModify.xaml 的交互逻辑
    /// </summary>
    public partial class CDlgMarkItemModify : Window
    {
        public CDlgMarkItemModify(BookMarkItem markItem)
        {
            InitializeComponent();

            txtPrompt.Text = CLanguageHelper.FromResourceDictionary("MarkItemModify.Description");
            txtOtherName.Text = CLanguageHelper.FromResourceDictionary("MarkItemModify.Extend"); ;
            _markItem = markItem.CloneTo();
            txtBookMark.Text = markItem.BookMark;
            txtOtherName.Text = markItem.OtherName;
            txtValue.Text = markItem.Text;
        }

        public void UpdateBookItem(BookMarkItem markItem)
        {
            // Only Text is copied; the bookmark and the other name on the item stay unchanged.
            markItem.Text = txtValue.Text;           
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private BookMarkItem _markItem = null;
    }
}
