/*
 * Lets the user turn a Word .dot report template into a named custom report entry and reopen that
 * entry later. Loading a template reads its bookmarks into a collection. That collection feeds the
 * bookmark sub-page and decides whether the curve options are enabled. Saving writes the
 * bookmarks, the header settings held in the shared App.PrintContentInfo and the three curve flags
 * into <menu name>.xml, inside a folder named after the menu entry, and copies the template into
 * that folder. Every path comes from the menu name, so LoadDotTemplate, ResetReportMenuItemName or
 * LoadDotTemplateInfoFromXml must set it before any save.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.AvalonDock.Controls;
using GarroRa;
using GarroRa.Model.Report.BookMark;
using GarroRa.Model.Report.CustomTemplate;
using System.Xml;

namespace GarroRa.Control.Report
{
    public partial class CDotTemplateInfoPage : UserControl
    {
        /// <summary>
        /// Static, so every page instance adds to and fires the same handler list; the event
        /// accessors below write here, and OnSetTableHeaders invokes it after the header dialog is
        /// accepted.
        /// </summary>
        private static NotifyFinishedTableHeaderSettingHandler _finishedTableHeaderSettingHandler = null;
            
        /// <summary>
        /// Default true, matching the reset in LoadDotTemplate and the fallback in
        /// LoadPrintGraphContentFromXml; the XAML checkbox binds to it two-way through the
        /// DataContext set in the constructor.
        /// </summary>
        public static readonly DependencyProperty IsPrintHoleLineCurveProperty = DependencyProperty.Register(
             "IsPrintHoleLineCurve",
             typeof(bool),
             typeof(CDotTemplateInfoPage),
             new UIPropertyMetadata(true)
        ); // 是否打印穿心曲线

        public bool IsPrintHoleLineCurve
        {
            get { return (bool)GetValue(IsPrintHoleLineCurveProperty); }
            set { SetValue(IsPrintHoleLineCurveProperty, value); }
        }

        /// <summary>
        /// Default false; together with the hole-line flag it decides whether CheckSaveValidly lets
        /// a save through, since at least one of the two must be on when the curve group is
        /// enabled.
        /// </summary>
        public static readonly DependencyProperty IsPrintGrayCurveProperty = DependencyProperty.Register(
            "IsPrintGrayCurve",
            typeof(bool),
            typeof(CDotTemplateInfoPage),
            new UIPropertyMetadata(false)
        ); // 是否打印灰度图曲线

        public bool IsPrintGrayCurve
        {
            get { return (bool)GetValue(IsPrintGrayCurveProperty); }
            set { SetValue(IsPrintGrayCurveProperty, value); }
        }

        /// <summary>
        /// Default true; stored in and read from the PrintGraphContent element like the other two
        /// flags, but it does not count toward the at-least-one-curve rule in CheckSaveValidly.
        /// </summary>
        public static readonly DependencyProperty IsPrintTubeWiringGraphProperty = DependencyProperty.Register(
             "IsPrintTubeWiringGraph",
             typeof(bool),
             typeof(CDotTemplateInfoPage),
             new UIPropertyMetadata(true)
        ); // 是否打印管线布局图

        public bool IsPrintTubeWiringGraph
        {
            get { return (bool)GetValue(IsPrintTubeWiringGraphProperty); }
            set { SetValue(IsPrintTubeWiringGraphProperty, value); }
        }

        /// <summary>
        /// Bookmarks of the current template, filled either from the .dot file or from the saved
        /// XML, and written back into the XML root element on save.
        /// </summary>
        BookMarksCollection _bookMarkItems;
        /// <summary>
        /// Taken once, at construction; RestorePrintContent copies it back and then drops it, so it
        /// serves a single restore.
        /// </summary>
        PrintContentInfo _printContentInfoBK;  // 备份表头信息，如果自定义打印修改了，则要还原

        /// <summary>
        /// Folder, XML path and template path all derive from the menu name; they stay empty until
        /// a non-empty menu name is set.
        /// </summary>
        private string _strCustomDir = "";
        private string _strCustomReportXml = "";
        private string _strMenuItemName = "";
        private string _strCustomDotPath = "";

        public CDotTemplateInfoPage()
        {
            this.InitializeComponent();

            _bookMarkItems = new BookMarksCollection();
            // The copy is taken before any dialog on this page edits the shared header settings,
            // so a cancel can put them back.
            _printContentInfoBK = new PrintContentInfo(App.PrintContentInfo);

            // Binds the XAML checkboxes to this control's own dependency properties.
            this.DataContext = this;
        }

        /// <summary>
        ///  加载Dot模板文件
        /// </summary>
        /// <param name="strDotPath">Dot模板文件路径</param>
        /// <param name="strMenuItemName">模板在下拉菜单中的项目名称</param>
        public void LoadDotTemplate(string strDotPath, string strMenuItemName)
        {
            // Paths are recomputed first, so a later save goes to this menu entry's folder even if
            // the bookmark query below fails.
            _strMenuItemName = strMenuItemName;
            ParseCustomReportPath();

            CQueryBookMarkFromDot queryBookMarks = new CQueryBookMarkFromDot();
            _bookMarkItems.Clear();
            // On failure the method returns early: the bookmark collection stays empty, the
            // buttons keep their state and the previous template path stays in place.
            if (false == queryBookMarks.QueryBookMarks(strDotPath, _bookMarkItems))
            {
                return;
            }
            // Both buttons stay disabled for a freshly loaded template; loading from XML enables
            // them, and closing the header dialog enables preview.
            AdjustCtrlEnable(false, false);

            // 加载书签信息
            RefreshBookMarkInfoPage();

            // The curve flags go back to their registered defaults for each new template.
            IsPrintHoleLineCurve = true;
            IsPrintGrayCurve = false;
            IsPrintTubeWiringGraph = true;
            _strCustomDotPath = strDotPath;

        }

        private void RefreshBookMarkInfoPage()
        {
            // The block list is rebuilt from the bookmarks before the sub-page reads it, so this
            // must follow any change to _bookMarkItems.
            _bookMarkItems.UpdateBlockInfoList();
            this.bookMarkInfoPage.LoadReportBlocks(_bookMarkItems.BlockInfoList);

            // Curve options are offered only when the template has a curve graph; a disabled group
            // also makes CheckSaveValidly skip the curve check.
            groupBoxCurveInfoSettings.IsEnabled = _bookMarkItems.HasCurveGraph;
        }

        /// <summary>
        /// 重新设定报告菜单名称
        /// </summary>
        /// <param name="strMenuItemName">新的菜单名称</param>
        public void ResetReportMenuItemName(string strMenuItemName)
        {
            // Only the paths change; nothing is moved or saved, so a later save writes under the
            // new name's folder.
            _strMenuItemName = strMenuItemName;
            ParseCustomReportPath();
        }
        
        /// <summary>
        /// 调整按钮为有效或无效性
        /// </summary>
        public void AdjustCtrlEnable(bool bEnableTableHeaderBtn, bool bEnablePreviewBtn)
        {
            this.BtnTableHeader.IsEnabled = bEnableTableHeaderBtn;
            this.BtnPreview.IsEnabled = bEnablePreviewBtn;
        }

        /// <summary>
        ///  保存自定义模板的信息
        /// </summary>
        /// <returns>保存是否成功</returns>
        public bool SaveDotTemplateInfo()
        {
            if (!CheckSaveValidly())
            {
                return false;
            }

            string strDotTemplateName = "";
            // The template file name is the text after the last backslash, so a path ending in
            // \T\a.dot gives a.dot; with no backslash the default <menu name>.dot is used.
            int iPos = _strCustomDotPath.LastIndexOf("\\");
            if (iPos == -1)
            {
                strDotTemplateName = DefaultDotFileName();
            }
            else
            {
                strDotTemplateName = _strCustomDotPath.Substring(iPos + 1);
            }

            // The XML is written before the copy, so a failed XML save leaves the folder without
            // the template.
            if (!SaveCustomReportInfoToXml(strDotTemplateName))
            {
                return false;
            }

            string strDotFile = CustomReportDirectory() + "\\" + strDotTemplateName;
            // Copies the template into the menu entry's folder under the name stored in the XML;
            // File.Copy is called without overwrite, so the target name must not already exist
            // there.
            File.Copy(_strCustomDotPath, strDotFile);

            return true;
        }

        /// <summary>
        ///  更新自定义模板的信息
        /// </summary>
        /// <returns>保存是否成功</returns>
        public bool UpdateDotTemplateInfo()
        {
            if (!CheckSaveValidly())
            {
                return false;
            }

            // No template name is passed, so the stored Custom element and the copied template are
            // left as they are; only headers, curve flags and bookmarks are rewritten.
            SaveCustomReportInfoToXml();

            return true;
        }

        /// <summary>
        /// Add and remove go to the static field, so a handler attached through one page is called
        /// when any page finishes the header dialog.
        /// </summary>
        public event NotifyFinishedTableHeaderSettingHandler FinishedTableHeanderSettingEvent
        {
            add
            {
                _finishedTableHeaderSettingHandler += value;
            }
            remove
            {
                _finishedTableHeaderSettingHandler -= value;
            }
        }

        /// <summary>
        /// 保存自定义打印信息到XML文档
        /// </summary>
        /// <param name="strDotTemplateName">dot模板名字</param>
        /// <returns>保存是否成功</returns>
        private bool SaveCustomReportInfoToXml(string strDotTemplateName = "")
        {
            // An existing file is loaded and its sections are replaced in place, so elements this
            // method does not touch survive; a new document gets a CustomReport root.
            XmlDocument xmlDoc = new XmlDocument();
            // A null XmlResolver keeps the load from fetching external resources such as DTDs.
            xmlDoc.XmlResolver = null;
            System.Xml.XmlElement rootElement = null;
            if (File.Exists(_strCustomReportXml))
            {
                xmlDoc.Load(_strCustomReportXml);
                rootElement = xmlDoc.DocumentElement;

                if (null == rootElement)
                {
                    return false;
                }
            }
            else
            {
                rootElement = xmlDoc.CreateElement("CustomReport");
                xmlDoc.AppendChild(rootElement);
            }

            //保存dot模板的信息
            if (false == string.IsNullOrEmpty(strDotTemplateName))
            {
                // The Custom section is written only when SaveDotTemplateInfo passes the template
                // name; an existing one is emptied before the name is added again.
                System.Xml.XmlElement DotTemplateElement = xmlHelper.GetElement(rootElement, "Custom");
                if (null == DotTemplateElement)
                {
                    DotTemplateElement = xmlDoc.CreateElement("Custom");
                    rootElement.AppendChild(DotTemplateElement);
                }
                else
                {
                    DotTemplateElement.RemoveAll();
                }

                xmlHelper.CreateElement(xmlDoc, DotTemplateElement, "DotTemplateName", strDotTemplateName);
            }

            //保存设置的表头
            System.Xml.XmlElement elementTableHeader = xmlHelper.GetElement(rootElement, "tableHeaderItems");
            // The MenuItemName attribute is set when this element is created here; an existing
            // element is emptied with RemoveAll, given the attribute again and then refilled.
            if (null == elementTableHeader)
            {
                elementTableHeader = xmlDoc.CreateElement("tableHeaderItems");
                elementTableHeader.SetAttribute("MenuItemName", _strMenuItemName);
                rootElement.AppendChild(elementTableHeader);
            }
            else
            {
                elementTableHeader.RemoveAll();
                elementTableHeader.SetAttribute("MenuItemName", _strMenuItemName);
            }

            // Header settings come from the shared App.PrintContentInfo, which holds whatever the
            // header dialog left there, not from a copy held by this page.
            App.PrintContentInfo.SaveToXml(xmlDoc, elementTableHeader);

            // 打印图形内容保存
            System.Xml.XmlElement PrintGraphContentElement = xmlHelper.GetElement(rootElement, "PrintGraphContent");
            if (null == PrintGraphContentElement)
            {
                PrintGraphContentElement = xmlDoc.CreateElement("PrintGraphContent");
                rootElement.AppendChild(PrintGraphContentElement);
            }
            else
            {
                PrintGraphContentElement.RemoveAll();
            }

            // These element names must match the ones LoadPrintGraphContentFromXml reads back.
            xmlHelper.CreateElement(xmlDoc, PrintGraphContentElement, "PrintHoleLineCurve", IsPrintHoleLineCurve);
            xmlHelper.CreateElement(xmlDoc, PrintGraphContentElement, "PrintGrayCurve", IsPrintGrayCurve);
            xmlHelper.CreateElement(xmlDoc, PrintGraphContentElement, "PrintTubeWiringGraph", IsPrintTubeWiringGraph);

            // 书签信息保存
            _bookMarkItems.SaveToXml(xmlDoc, rootElement);

            // 保存到文档
            xmlDoc.Save(_strCustomReportXml);

            // Reached only after a successful save; XmlDocument.Save reports failure by throwing,
            // not through this return value.
            return true;
        }

        /// <summary>
        /// Checks run in this order: the menu name is set, the folder exists (it is created if
        /// needed), and then, only when the curve group is enabled, at least one of hole-line and
        /// gray curve is chosen. Each failure shows a localized prompt and returns false.
        /// </summary>
        private bool CheckSaveValidly()
        {
            if (string.IsNullOrEmpty(_strMenuItemName))
            {
                ShareElement.ShowPromptMessage(CLanguageHelper.FromResourceDictionary("CustomReportMessage.MemuNameEmpty"));
                return false;
            }

            if (!Directory.Exists(_strCustomDir))
            {
                // Validation therefore has a side effect: the menu entry's folder exists after any
                // call that passes the name check.
                Directory.CreateDirectory(_strCustomDir);
            }
            if (!Directory.Exists(_strCustomDir))
            {
                ShareElement.ShowPromptMessage(CLanguageHelper.FromResourceDictionary("CustomReportMessage.MenuNameInvalid"));
                return false;
            }

            // Without a curve graph the curve flags have no effect, so they are not checked.
            if (!groupBoxCurveInfoSettings.IsEnabled)
            {
                return true;
            }

            // 曲线打印与否控制
            if (!IsPrintHoleLineCurve && !IsPrintGrayCurve)
            {
                // Example: hole-line off, gray off and tube wiring on still fails, because the
                // tube wiring graph alone is not accepted.
                ShareElement.ShowPromptMessage(CLanguageHelper.FromResourceDictionary("CustomReportMessage.SelectNoneGraph"));
                return false;
            }

            return true;
        }

        /// <summary>
        /// 从XML文件加载自定义报告的相关信息
        /// </summary>
        /// <param name="strMenuItemName">菜单项</param>
        /// <returns>加载是否成功</returns>
        public bool LoadDotTemplateInfoFromXml(string strMenuItemName)
        {
            // The menu name and paths are set even when the file turns out to be missing, so a
            // false return still leaves the page pointing at this entry's folder.
            _strMenuItemName = strMenuItemName;
            ParseCustomReportPath();
            if (!File.Exists(_strCustomReportXml))
            {
                return false;
            }

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            // XmlDocument.Load throws on malformed XML; only a missing root element becomes a
            // false return.
            xmlDoc.Load(_strCustomReportXml);
            System.Xml.XmlElement rootElement = xmlDoc.DocumentElement;
            if (null == rootElement)
            {
                return false;
            }

            System.Xml.XmlElement DotTemplateRoot = xmlHelper.GetElement(rootElement, "Custom");  //Dot模板相关信息
            System.Xml.XmlElement elementTableHeader = xmlHelper.GetElement(rootElement, "tableHeaderItems");
            if (null != elementTableHeader)
            {
                // This overwrites the shared App.PrintContentInfo, so the header dialog and
                // preview then start from the saved headers.
                App.PrintContentInfo.LoadFromXml(elementTableHeader);
            }
            if (null == DotTemplateRoot)
            {
                // With no Custom section, the template name falls back to <menu name>.dot.
                _strCustomDotPath = CustomReportDirectory() + "\\" + DefaultDotFileName();
            }
            else
            {
                string strDotTemplateName = "";
                xmlHelper.GetElementValue(DotTemplateRoot, "DotTemplateName", out strDotTemplateName);
                _strCustomDotPath = CustomReportDirectory() + "\\" + strDotTemplateName;
            }

            System.Xml.XmlElement rootPrintContent = xmlHelper.GetElement(rootElement, "PrintGraphContent");
            bool bVisible = true, bGray = false, bTubeWiringGraph = false;

            // The static method always assigns its out parameters, so the values that apply when
            // PrintGraphContent is missing are its own: hole-line on, gray off, tube wiring on.
            LoadPrintGraphContentFromXml(rootElement, out bVisible, out bGray, out bTubeWiringGraph);
            IsPrintHoleLineCurve = bVisible;
            IsPrintGrayCurve = bGray;
            IsPrintTubeWiringGraph = bTubeWiringGraph;

            _bookMarkItems.Clear();
            // Bookmarks are read from the same root that SaveCustomReportInfoToXml wrote them to.
            _bookMarkItems.LoadFromXml(rootElement);
            // This clears only the in-memory document; the file on disk is not saved again and
            // keeps its content.
            rootElement.RemoveAll();

            // A saved entry already has headers, so header setup and preview are both enabled.
            this.AdjustCtrlEnable(true, true);

            // 刷新BookMarkInfoPage
            this.RefreshBookMarkInfoPage();

            return true;
        }

        /// <summary>
        /// 清除自定义文件夹中的自定义模板栏目名称文件夹
        /// </summary>
        public void RemoveCustomReportDirectory()
        {
            // Does nothing when the folder is absent, for example when no menu name was ever set
            // and the path is empty.
            if (!Directory.Exists(_strCustomDir))
            {
                return;
            }

            ShareElement.EmptyDirectory(_strCustomDir, true);
        }

        /// <summary>
        /// 返回修改前的备份数据（自定义打印报告，类似取消）
        /// </summary>
        public void RestorePrintContent()
        {
            // Copies the construction-time backup into the shared settings and then drops the
            // reference, so only the first call restores from a backup.
            App.PrintContentInfo.Copy(_printContentInfoBK);
            _printContentInfoBK = null;
        }

        private void OnSetTableHeaders(object sender, RoutedEventArgs e)
        {
            // The dialog receives the current entry's XML path, which is empty if no menu name has
            // been set yet.
            CDlgCustomReportTableHeader dlg = new CDlgCustomReportTableHeader(_strCustomReportXml);
            // The owner is the nearest Window in the visual tree, which keeps the dialog above the
            // host window; if there is none, the dialog shows without an owner.
            Window window = this.FindVisualAncestor<Window>();
            if (null != window)
            {
                dlg.Owner = window;
            }
            dlg.ShowInTaskbar = false;
            // ShowDialog returns a nullable bool, so subscribers are notified only when the dialog
            // is accepted (true); cancelling or closing notifies no one.
            if (true == dlg.ShowDialog())
            {
                if (null != _finishedTableHeaderSettingHandler)
                {
                    _finishedTableHeaderSettingHandler();
                }
            }

            // Preview is enabled once the dialog closes, whatever its result.
            this.BtnPreview.IsEnabled = true;
        }

        private void OnPreviewCurve(object sender, RoutedEventArgs e)
        {
            // Pushes the current checkbox values into the shared App.PrintContentInfo before the
            // report is built; the values stay there after the preview closes.
            App.PrintContentInfo.SetCustomReportContentInfo(IsPrintHoleLineCurve, IsPrintGrayCurve, IsPrintTubeWiringGraph);

            ReportSingle report = new ReportSingle();
            report.PrepareData(ReportCarrierTypes.PrintPreview, App.myAppFile);
            PrintPreviewWindow sampleWindow = new PrintPreviewWindow("\\Control\\Print\\ReportDocument.xaml", report.PageItems, new ReportDocumentRenderer());
            // The owner is set only when the direct logical Parent is a Window, unlike the header
            // dialog, which searches the visual ancestors.
            if (Parent is Window)
            {
                sampleWindow.Owner = Parent as Window;
            }

            sampleWindow.ShowInTaskbar = false;
            sampleWindow.ShowDialog();
        }

        private void ParseCustomReportPath()
        {
            // With an empty name, the previous paths are kept unchanged.
            if (string.IsNullOrEmpty(_strMenuItemName))
            {
                return;
            }

             // Example: menu name Well1 with App.CustomReportDirectory R gives the folder R\Well1
             // and the XML R\Well1\Well1.xml.
             _strCustomDir = CustomReportDirectory();
             _strCustomReportXml = _strCustomDir + "\\" + _strMenuItemName + ".xml";
        }

        public string CustomReportDirectory()
        {
            // An empty menu name gives an empty string rather than the root custom-report folder.
            if (string.IsNullOrEmpty(_strMenuItemName))
            {
                return "";
            }

            return App.CustomReportDirectory + "\\" + _strMenuItemName;
        }

        public string DefaultDotFileName()
        {
            // The default template name mirrors the XML name, so Well1 gives Well1.dot; an empty
            // name gives an empty string.
            if (string.IsNullOrEmpty(_strMenuItemName))
            {
                return "";
            }

            return _strMenuItemName + ".dot";
        }

        /// <summary>
        /// Static, so it needs no page instance; it returns false and leaves the defaults
        /// (hole-line on, gray off, tube wiring on) when the root has no PrintGraphContent element.
        /// </summary>
        public static bool LoadPrintGraphContentFromXml(XmlElement root, out bool bPrintHoleLine, out bool bPrintGrayGraph, out bool bPrintTubeWiringGraph)
        {
            bPrintHoleLine = true;
            bPrintGrayGraph = false;
            bPrintTubeWiringGraph = true;

            XmlElement PrintGraphContent = xmlHelper.GetElement(root, "PrintGraphContent");
            if (null == PrintGraphContent)
            {
                return false;
            }

            // Each flag is read by the element name that SaveCustomReportInfoToXml writes.
            xmlHelper.GetElementValue(PrintGraphContent, "PrintHoleLineCurve", out bPrintHoleLine);
            xmlHelper.GetElementValue(PrintGraphContent, "PrintGrayCurve", out bPrintGrayGraph);
            xmlHelper.GetElementValue(PrintGraphContent, "PrintTubeWiringGraph", out bPrintTubeWiringGraph);

            return true;
        }
    }
}
