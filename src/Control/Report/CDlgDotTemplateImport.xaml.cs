/*
 * A dialog that imports a .dot template as a new custom report under a menu name. The name is
 * bound to ReportMenuItemName, and each change is checked against the existing report folders: a
 * clash shows a prompt, otherwise TemplateInfoPage is set up for the new name and its controls are
 * enabled. Picking a file loads the template into the page. OK needs a non-empty name and a
 * successful save, while Cancel, or closing without a DialogResult, removes the report directory.
 * Every way out restores the print content. Once the table header settings finish, the name box
 * becomes read-only.
 */
using System;
using System.Windows;

namespace GarroRa.Control.Report
{
    /// <summary>
    /// CDlgDotTemplateImport.xaml 的交互逻辑
    /// </summary>
    public partial class CDlgDotTemplateImport : Window
    {
        public string DotTemplatePath
        {
            get { return (string)this.GetValue(DotTemplatePathProperty); }
            set { this.SetValue(DotTemplatePathProperty, value); }
        }
        /// <summary>
        /// Holds the template file path chosen in OnBtnPath and defaults to "".
        /// </summary>
        public static readonly DependencyProperty DotTemplatePathProperty = DependencyProperty.Register("DotTemplatePath", typeof(string), typeof(CDlgDotTemplateImport), new UIPropertyMetadata(""));

        // Using a DependencyProperty as the backing store for ReportMenuItemName.  This enables animation, styling, binding, etc...
        public string ReportMenuItemName
        {
            get { return (string)this.GetValue(ReportMenuItemNameProperty); }
            set { this.SetValue(ReportMenuItemNameProperty, value); }
        }
        /// <summary>
        /// OnReportMenuItemNameChanged runs on every change of the value.
        /// </summary>
        public static readonly DependencyProperty ReportMenuItemNameProperty = DependencyProperty.Register("ReportMenuItemName", typeof(string), typeof(CDlgDotTemplateImport), new UIPropertyMetadata("", OnReportMenuItemNameChanged));

        public CDlgDotTemplateImport()
        {
            InitializeComponent();
            // Setting DataContext to the window itself lets the XAML bind to DotTemplatePath and
            // ReportMenuItemName.
            DataContext = this;

            TemplateInfoPage.FinishedTableHeanderSettingEvent += OnFinishedTableHeaderSettings;
        }

        public void ResetMenuItemName(string strNewMenuItemName)
        {
            // A null or empty name passes false for both flags, the same state the window starts
            // in when loaded.
            if (string.IsNullOrEmpty(strNewMenuItemName))
            {
                TemplateInfoPage.AdjustCtrlEnable(false, false);
                return;
            }

            TemplateInfoPage.ResetReportMenuItemName(strNewMenuItemName);

            TemplateInfoPage.AdjustCtrlEnable(true, true);
        }

        private void OnBtnPath(object sender, RoutedEventArgs e)
        {
            string strFilter = "模板文件(*.dot)|*.dot";
            string strDedfaultExt = ".dot";            
            string path = FileDialogHelper.GetOpenFilePath("导入报告模板", strFilter, strDedfaultExt);
            // A cancelled file dialog gives an empty path and leaves the current path unchanged.
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            DotTemplatePath = path;

            CustomWait wait = new CustomWait();
            wait.StartWait(this);
            TemplateInfoPage.LoadDotTemplate(DotTemplatePath, txtMenuItemName.Text);
            wait.CloseWait();
        }

        private static void OnReportMenuItemNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CDlgDotTemplateImport owner = d as CDlgDotTemplateImport;
            if (null == owner)
            {
                return;
            }

            // Clearing the box makes the new value null or empty. MenuItemNameIsExists returns
            // false for it, so the else branch calls ResetMenuItemName, which disables the page
            // controls.
            string strNewName = e.NewValue as string;
            // On a clash, the property keeps the clashing name and the page controls stay as they
            // were.
            if (CCustomReportMenuItemManager.MenuItemNameIsExists(strNewName))
            {
                string strPrompt = CLanguageHelper.FromResourceDictionary("CustomReportMessage.NameExisted");
                ShareElement.ShowPromptMessage("\"" + strNewName + "\"" + strPrompt);
            }
            else
            {
                owner.ResetMenuItemName(strNewName);
            }
        }

        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            TemplateInfoPage.AdjustCtrlEnable(false, false);
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            // Only emptiness is checked here; a name clash is not checked again.
            if (string.IsNullOrEmpty(ReportMenuItemName))
            {
                ShareElement.ShowPromptMessage(CLanguageHelper.FromResourceDictionary("CustomReportMessage.MemuNameEmpty"));
                return;
            }

            if (!TemplateInfoPage.SaveDotTemplateInfo())
            {
                return;
            }
            TemplateInfoPage.RestorePrintContent();
            DialogResult = true;
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            TemplateInfoPage.RemoveCustomReportDirectory();
            TemplateInfoPage.RestorePrintContent();
            DialogResult = false;
        }

        private void OnWindowClosed(object sender, EventArgs e)
        {
            // OnOk and OnCancel set DialogResult, and OnCancel has already done the cleanup. A
            // close from the title bar leaves DialogResult null, so the cleanup runs here.
            if (DialogResult.HasValue)
            {
                return;
            }
            TemplateInfoPage.RemoveCustomReportDirectory();
            TemplateInfoPage.RestorePrintContent();
        }

        private void OnFinishedTableHeaderSettings()
        {
            // Once the header is set up, the menu name is locked.
            txtMenuItemName.IsReadOnly = true;
        }
    }
}
