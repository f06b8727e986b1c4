/*
 * Holds the pile and project details entered before a test result is exported, and keeps them in
 * step with the shared App.myAppFile record and the header list in App.PrintContentInfo. The
 * constructor binds most input controls to a private AnalyzeExportInfo model. It then fills the
 * header-mode combo from the custom-header XML file, upgrading that file in place when its root
 * lacks a version attribute. UpdateAnlizedInfo(true) copies the loaded file into the model and
 * history combos, and UpdateAnlizedInfo(false) copies the screen back; UpdateHeaderInfo and
 * OnBtnCustomHeader run that write-back first. Choosing a header mode above index 0 reloads the
 * XML and overwrites the header slots from that mode.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
namespace GarroRa
{
    /// <summary>
    /// AnalizedExportStaff.xaml 的交互逻辑
    /// </summary>
    public partial class AnalizedExportStaff : UserControl
    {
        /// <summary>
        /// Raised from OnHoleTypeChanged with the newly selected hole-type index; nothing is raised
        /// when no handler is subscribed.
        /// </summary>
        public event HoleTypeChangedHandler HoleTypeChangedEvent;

        /// <summary>
        /// Items of the header-mode combo: UpdateLanguage puts the localized general entry at index
        /// 0, followed by the Name of each Mode element in the config file, so a combo index maps
        /// directly into this list.
        /// </summary>
        private List<string> printModeLst = new List<string>();  

        /// <summary>
        /// Binding source for the bound controls; UpdateAnlizedInfo moves its values to and from
        /// App.myAppFile.
        /// </summary>
        AnalyzeExportInfo m_AnalyzeExportInfo;
        /// <summary>
        /// Path of the custom-header XML file, refreshed from App.SelfHeadConfigPath each time
        /// UpdateLanguage runs; IsSelfHeadConfigFileValid saves to this field and SwicthToNodeName
        /// loads from it.
        /// </summary>
        string saveFileName;
        //存储上一次的桩型
        private int _lastHoleTypeI;
       
        //构造函数
        public AnalizedExportStaff()
        {
            // InitializeComponent must run before the binding setup, because that setup uses the
            // named controls created from the XAML.
            InitializeComponent();
            BindingAnlazeExportInfoToUI();
        }

        //初始化绑定UI控件
        private void BindingAnlazeExportInfoToUI()
        {
            // A new model is created here, so until UpdateAnlizedInfo(true) runs the controls show
            // the model's initial values.
            m_AnalyzeExportInfo = new AnalyzeExportInfo();
            this.chcklock.SetBinding(CheckBox.IsCheckedProperty, new Binding("LockProInfo") { Source = m_AnalyzeExportInfo });
            this.txtPileNum.SetBinding(TextBox.TextProperty, new Binding("PileNum") { Source = m_AnalyzeExportInfo });
            // The hole-type items are assigned before SelectedIndex is bound, so PileType is read
            // as an index into App.myHoleTypes.
            combBoxHoleType.ItemsSource = App.myHoleTypes;
            this.combBoxHoleType.SetBinding(ComboBox.SelectedIndexProperty, new Binding("PileType") { Source = m_AnalyzeExportInfo });
            // Numeric fields pass through the unit converters from ValueConvert.cs: metre fields
            // keep three decimals on the way back, the diameter none and the sediment thickness
            // two.
            this.txtPileLen.SetBinding(TextBox.TextProperty, new Binding("PileLength")
            { Source = m_AnalyzeExportInfo, Converter = new TextToFloatMConvert() });
            this.txtDesPileDm.SetBinding(TextBox.TextProperty, new Binding("DesDiameter")
            { Source = m_AnalyzeExportInfo, Converter = new TextToFloatmmConvert() });
            this.txtPileHeadH.SetBinding(TextBox.TextProperty, new Binding("PileHeadH")
            { Source = m_AnalyzeExportInfo, Converter = new TextToFloatMConvert() });
            this.txtPileBottomH.SetBinding(TextBox.TextProperty, new Binding("PileBottomH")
            { Source = m_AnalyzeExportInfo, Converter = new TextToFloatMConvert() });
            this.txtMudSurfeDepth.SetBinding(TextBox.TextProperty, new Binding("MudSurfeToPortHole")
            { Source = m_AnalyzeExportInfo, Converter = new TextToFloatMConvert() });
            txtTestLength.SetBinding(TextBox.TextProperty, new Binding("TestLength")
            { Source = m_AnalyzeExportInfo, Converter = new TextToFloatMConvert() });
            this.txtsedimentthickness.SetBinding(TextBox.TextProperty, new Binding("Sedimentthickness")
            { Source = m_AnalyzeExportInfo, Converter = new TextToFloatcmConvert() });
            dateAffusion.SetBinding(DatePicker.SelectedDateProperty, new Binding("AffusionDate")
            { Source = m_AnalyzeExportInfo, Converter = new StringToDateTimeConvert() });
            dateTest.SetBinding(DatePicker.SelectedDateProperty, new Binding("TestDate")
            { Source = m_AnalyzeExportInfo, Converter = new StringToDateTimeConvert() });
            this.combBoxStandard.ItemsSource = null;
            combBoxStandard.ItemsSource = App.TestStandards;
            this.combBoxStandard.SetBinding(ComboBox.SelectedIndexProperty, new Binding("StandardIndex") { Source = m_AnalyzeExportInfo });
            // The print-mode index is bound to the shared App.PrintContentInfo rather than the
            // local model, so the choice is stored where UpdateHeaderInfo reads it.
            combBoxPrintMode.SetBinding(ComboBox.SelectedIndexProperty, new Binding("PrintModeIndex") { Source = App.PrintContentInfo });
            //完整性类别 I~IV（PileLevelIndex 0~3）
            List<string> levelLst = new List<string>();
            // ShareElement.DecToRoman supplies the display text, and UpdateAnlizedInfo uses the
            // same helper to write the level back, so the stored text matches what is shown.
            for (int i = 1; i <= 4; i++)
            {
                levelLst.Add(ShareElement.DecToRoman(i));
            }
            combBoxLevel.ItemsSource = levelLst;
            combBoxLevel.SetBinding(ComboBox.SelectedIndexProperty, new Binding("PileLevelIndex") { Source = m_AnalyzeExportInfo});
            // Builds the header-mode list for the first time; because the method is public, the
            // same rebuild can be run again later.
            UpdateLanguage();
        }
        /// <summary>
        /// Appends the Name of each Mode element to ModeNameLst; nothing is added when the file is
        /// missing, fails validation (the file is then deleted) or has no Mode elements. The
        /// validity check saves to the saveFileName field, not to this parameter, so both need to
        /// hold the same path, as they do when UpdateLanguage calls this.
        /// </summary>
        private void LoadRecentHeader(ref  List<string> ModeNameLst, string saveFileName)
        {
            if (false == File.Exists(saveFileName))
            {
                return;
            }

            XmlDocument xmldoc = new XmlDocument();
            // With a null XmlResolver the loader does not fetch external DTDs or entities
            // referenced by the file.
            xmldoc.XmlResolver = null;
            xmldoc.Load(saveFileName);
            if (false == IsSelfHeadConfigFileValid(xmldoc))
            {
                // A file that fails the check is removed from disk, so the list is left with only
                // the general entry.
                xmldoc.RemoveAll();
                File.Delete(saveFileName);
                return;
            }
            // "//Mode" matches Mode elements at any depth, not only direct children of the root.
            XmlNodeList xmlModelist = xmldoc.SelectNodes("//Mode");
            if (xmlModelist.Count == 0)
            {
                return;
            }
            foreach (XmlElement ele in xmlModelist)
            {
                ModeNameLst.Add(ele.GetAttribute("Name"));
            }
        }
        /// <summary>
        /// 检查自定义表头的有效性
        /// </summary>
        /// <returns></returns>
        private bool IsSelfHeadConfigFileValid(XmlDocument xmldoc)
        {
            XmlElement docRoot = xmldoc.DocumentElement;
            // The file is accepted only if its root element is HeaderMode; a document with no root
            // element also fails.
            if (null == docRoot || "HeaderMode" != docRoot.Name)
            {
                return false;
            }
            // A file without a version is converted, stamped with App.SelfHeadVersion and saved,
            // so the upgrade runs only once per file; files that already carry a version are
            // accepted without looking at their modes.
            if (false == docRoot.HasAttribute("version"))
            {
                //之前的老版本的没有版本号这一项
                if (false == UpgradeSelfHeadItems(xmldoc, docRoot))
                {
                    return false;
                }
                docRoot.SetAttribute("version", App.SelfHeadVersion);
                xmldoc.Save(saveFileName);
            }
            return true;
        }
        /// <summary>
        /// 由于新版本的表头中增加了，类型属性，所以这里强制更新一次
        /// </summary>
        /// <param name="xmldoc"></param>
        /// <param name="xmlRoot"></param>
        /// <returns></returns>
        private bool UpgradeSelfHeadItems(XmlDocument xmldoc, XmlElement xmlRoot)
        {
            // Returns false only when there are no Mode elements; a mode whose conversion yields
            // no cells is left as it is, and the method still reports success.
            XmlNodeList modeLst = xmlRoot.GetElementsByTagName("Mode");
            if (0 == modeLst.Count)
            {
                return false;
            }
            foreach (XmlElement modeEle in modeLst)
            {
                string strMode = modeEle.GetAttribute("Name");
                List<GridCellInfo> cellInfo = GetCellNodeFromOldModeNode(modeEle);
                if (0 < cellInfo.Count)
                {
                    // RemoveAll also clears the element's attributes, which is why the name read
                    // above is set again straight after it.
                    modeEle.RemoveAll();
                    modeEle.SetAttribute("Name", strMode);
                    foreach (GridCellInfo cell in cellInfo)
                    {
                        // Each converted cell is written back in the current layout by
                        // PrintContentInfo.AppendNewElem.
                        PrintContentInfo.AppendNewElem(xmldoc, modeEle, cell);
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// 获取元素节点，
        /// </summary>
        /// <param name="xmlMode"></param>
        /// <returns></returns>
        private List<GridCellInfo> GetCellNodeFromOldModeNode(XmlElement xmlMode)
        {
            // Old mode elements store each item as two siblings: a node whose name is the label
            // and whose text is the value, then a node whose text is the enable flag. The loop
            // steps two children at a time and stops after 12 items, so 8 children give 4 cells
            // and 30 children still give only 12.
            List<GridCellInfo> lstCell = new List<GridCellInfo>();
            string strHole = CLanguageHelper.FromResourceDictionary("CReportContents.Hole");
            string strHoleTrench = CLanguageHelper.FromResourceDictionary("CReportContents.Hole-Trench");
            string strTmpVal = "";
            int itemCount = xmlMode.ChildNodes.Count;
            for (int i = 0, index = 0; (i < itemCount) && (index < 12); i += 2, index++)
            {
                GridCellInfo cell = new GridCellInfo();
                XmlNode node = xmlMode.ChildNodes[i];
                cell.ItemName = node.Name;
                strTmpVal = cell.ItemName;
                //修改孔名为沟名的special case
                if (null != node.Attributes && 0 < node.Attributes.Count)
                {
                    // OtherName swaps the localized hole text in the label for the hole-trench
                    // text, and Unit appends its value in brackets: a node named Depth with
                    // Unit="m" becomes "Depth(m)". Attributes are applied in document order.
                    foreach (XmlAttribute attr in node.Attributes)
                    {
                        if ("OtherName" == attr.Name)
                        {
                            strTmpVal = strTmpVal.Replace(strHole, strHoleTrench);
                        }
                        else if ("Unit" == attr.Name)
                        {
                            strTmpVal = strTmpVal + "(" + attr.Value + ")";
                        }
                    }
                }
                cell.ItemName = strTmpVal;
                cell.ItemValue = node.InnerText;
                // The flag sibling's text must parse as a boolean such as "True" or "False"; for
                // other text Convert.ToBoolean throws FormatException.
                cell.IsEnable = Convert.ToBoolean(xmlMode.ChildNodes[i + 1].InnerText);
                lstCell.Add(cell);
            }
            return lstCell;
        }
        // 自定义抬头按钮按下
        private void OnBtnCustomHeader(object sender, RoutedEventArgs e)
        {
            // The current screen values are written to App.myAppFile before the dialog opens.
            UpdateAnlizedInfo(false);
            CustomHeaderSetting dlg = new CustomHeaderSetting();
            dlg.Owner = Application.Current.MainWindow;
            // Through this subscription the dialog can add or remove entries in printModeLst by
            // way of ChangeModeName.
            dlg.ChangeModeNameEvent += ChangeModeName;   //注册回到函数
            bool? result = dlg.ShowDialog();
            if (true == result)
            {
                // The index is captured first because SelectedIndex binds two-way to
                // PrintModeIndex, so setting -1 also writes -1 there. Going through -1 makes
                // SelectionChanged fire even when the index is unchanged, which reloads that
                // mode's header items.
                int index = App.PrintContentInfo.PrintModeIndex;
                combBoxPrintMode.SelectedIndex = -1;
                combBoxPrintMode.SelectedIndex = index;
            }
        }
        //更新分析试验UI信息
        public void UpdateAnlizedInfo(bool bFromFile)
        {

            // true copies App.myAppFile into the model and combos; false copies the screen back
            // into App.myAppFile.
            if (bFromFile)
            {
                // A history list only gains the file's value when it is not already in it, so the
                // lists collect distinct entries across loads.
                AddTextToLst(m_AnalyzeExportInfo.ProNameLst, App.myAppFile.ProjectInfoParameter.ProName);
                AddTextToLst(m_AnalyzeExportInfo.TestUnitLst, App.myAppFile.ProjectInfoParameter.DetectUnit);
                AddTextToLst(m_AnalyzeExportInfo.TestPersonLst, App.myAppFile.ProjectInfoParameter.DetectPerson);
                AddTextToLst(m_AnalyzeExportInfo.ConUintLst, App.myAppFile.Analysizeres.EntrustUnit);
                AddTextToLst(m_AnalyzeExportInfo.DecUintLst, App.myAppFile.Analysizeres.SupervisionUnit);
                AddTextToLst(m_AnalyzeExportInfo.ProjectSite, App.myAppFile.Analysizeres.ProjectSite);
                m_AnalyzeExportInfo.PileNum = App.myAppFile.ProjectInfoParameter.Holenum;
                // The shape name is turned into an index and kept in _lastHoleTypeI as well as in
                // the model.
                _lastHoleTypeI = App.HoleTypeIndex(App.myAppFile.Analysizeres.HoleShape); 
                m_AnalyzeExportInfo.PileType = _lastHoleTypeI;
                m_AnalyzeExportInfo.PileLength =App.myAppFile.Experimentpara.Holedeep;
                m_AnalyzeExportInfo.DesDiameter = App.myAppFile.Experimentpara.HoleDiameter;
                m_AnalyzeExportInfo.PileHeadH = App.myAppFile.Analysizeres.HoleCrestEleva;
                m_AnalyzeExportInfo.PileBottomH = App.myAppFile.Analysizeres.HoleBottomEleva;
                m_AnalyzeExportInfo.MudSurfeToPortHole = App.myAppFile.Analysizeres.MudSurfaceToPortHole;
                m_AnalyzeExportInfo.TestLength = App.myAppFile.Analysizeres.TestLength;
                m_AnalyzeExportInfo.Sedimentthickness = App.myAppFile.Analysizeres.SedimentThickness;
                m_AnalyzeExportInfo.AffusionDate = App.myAppFile.Analysizeres.CastDate;
                m_AnalyzeExportInfo.TestDate = App.myAppFile.ProjectInfoParameter.DetectDate;
                // A standard string that matches no entry gets index 4 from TestStandardToIndex.
                m_AnalyzeExportInfo.StandardIndex = TestStandardToIndex(App.myAppFile.Experimentpara.TestStandard);
                // The level text becomes an index: "III" gives 3 and then 2. Any result outside 0
                // to 3 becomes -1, which leaves the combo with no selection.
                m_AnalyzeExportInfo.PileLevelIndex = ShareElement.RomanToDec(App.myAppFile.Analysizeres.IntegrityLevel) - 1;
                if (m_AnalyzeExportInfo.PileLevelIndex < 0 || m_AnalyzeExportInfo.PileLevelIndex > 3)
                {
                    m_AnalyzeExportInfo.PileLevelIndex = -1;
                }

                if (m_AnalyzeExportInfo.ProNameLst.Count > 0)
                {
                    // The combo is detached first so that assigning the same List instance again
                    // makes it re-read the items; then the last entry is selected.
                    combBoxProName.ItemsSource = null;
                    combBoxProName.ItemsSource = m_AnalyzeExportInfo.ProNameLst;
                    combBoxProName.SelectedIndex = m_AnalyzeExportInfo.ProNameLst.Count - 1;
                }
                if (m_AnalyzeExportInfo.TestUnitLst.Count > 0)
                {
                    combBoxTestUint.ItemsSource = null;
                    combBoxTestUint.ItemsSource = m_AnalyzeExportInfo.TestUnitLst;
                    combBoxTestUint.SelectedIndex = m_AnalyzeExportInfo.TestUnitLst.Count - 1;
                }
                if (m_AnalyzeExportInfo.TestPersonLst.Count > 0)
                {
                    combBoxTestPerson.ItemsSource = null;
                    combBoxTestPerson.ItemsSource = m_AnalyzeExportInfo.TestPersonLst;
                    combBoxTestPerson.SelectedIndex = m_AnalyzeExportInfo.TestPersonLst.Count - 1;
                }
                if (m_AnalyzeExportInfo.ConUintLst.Count > 0)
                {
                    combBoxConUint.ItemsSource = null;
                    combBoxConUint.ItemsSource = m_AnalyzeExportInfo.ConUintLst;
                    combBoxConUint.SelectedIndex = m_AnalyzeExportInfo.ConUintLst.Count - 1;
                }
                if (m_AnalyzeExportInfo.DecUintLst.Count > 0)
                {
                    combBoxDecUint.ItemsSource = null;
                    combBoxDecUint.ItemsSource = m_AnalyzeExportInfo.DecUintLst;
                    combBoxDecUint.SelectedIndex = m_AnalyzeExportInfo.DecUintLst.Count - 1;
                }
                if (m_AnalyzeExportInfo.ProjectSite.Count > 0)
                {
                    combBoxProSite.ItemsSource = null;
                    combBoxProSite.ItemsSource = m_AnalyzeExportInfo.ProjectSite;
                    combBoxProSite.SelectedIndex = m_AnalyzeExportInfo.ProjectSite.Count - 1;
                }
            }
            else//从UI控件界面读数据
            {
                // The numeric text boxes are passed through UpdateData before any model values are
                // read.
                UpdateData(true);
                // Combo text is copied only when that history list has entries; otherwise
                // App.myAppFile keeps its existing value.
                if (m_AnalyzeExportInfo.ProNameLst.Count > 0)
                {
                    App.myAppFile.ProjectInfoParameter.ProName = combBoxProName.Text;
                }
                if (m_AnalyzeExportInfo.TestUnitLst.Count > 0)
                {
                    App.myAppFile.ProjectInfoParameter.DetectUnit = combBoxTestUint.Text;
                }
                if (m_AnalyzeExportInfo.TestPersonLst.Count > 0)
                {
                    App.myAppFile.ProjectInfoParameter.DetectPerson = combBoxTestPerson.Text;
                }
                if (m_AnalyzeExportInfo.ConUintLst.Count > 0)
                {
                    App.myAppFile.Analysizeres.EntrustUnit = combBoxConUint.Text;
                }
                if (m_AnalyzeExportInfo.DecUintLst.Count > 0)
                {
                    App.myAppFile.Analysizeres.SupervisionUnit = combBoxDecUint.Text;
                }
                if (m_AnalyzeExportInfo.ProjectSite.Count > 0)
                {
                    App.myAppFile.Analysizeres.ProjectSite = combBoxProSite.Text;
                }

                App.myAppFile.ProjectInfoParameter.Holenum = m_AnalyzeExportInfo.PileNum;

                // Only indices 0 and 1 are kept; anything else, such as 3 or -1 for no selection,
                // becomes 0 before it indexes App.myHoleTypes.
                m_AnalyzeExportInfo.PileType = (m_AnalyzeExportInfo.PileType > 1 || m_AnalyzeExportInfo.PileType < 0) ? 0 : m_AnalyzeExportInfo.PileType;
                App.myAppFile.Analysizeres.HoleShape = App.myHoleTypes[m_AnalyzeExportInfo.PileType];
                App.myAppFile.Experimentpara.Holedeep = m_AnalyzeExportInfo.PileLength;
                App.myAppFile.Experimentpara.HoleDiameter = m_AnalyzeExportInfo.DesDiameter;
                App.myAppFile.Analysizeres.HoleCrestEleva = m_AnalyzeExportInfo.PileHeadH;
                App.myAppFile.Analysizeres.HoleBottomEleva = m_AnalyzeExportInfo.PileBottomH;
                App.myAppFile.Analysizeres.MudSurfaceToPortHole = m_AnalyzeExportInfo.MudSurfeToPortHole;
                App.myAppFile.Analysizeres.TestLength = m_AnalyzeExportInfo.TestLength;
                App.myAppFile.Analysizeres.SedimentThickness = m_AnalyzeExportInfo.Sedimentthickness;
                App.myAppFile.Analysizeres.CastDate = m_AnalyzeExportInfo.AffusionDate;
                App.myAppFile.ProjectInfoParameter.DetectDate = m_AnalyzeExportInfo.TestDate;
                // The standard is stored as the combo's display text, which TestStandardToIndex
                // maps back to an index on the next load.
                App.myAppFile.Experimentpara.TestStandard = combBoxStandard.Text;
                // Index 2 is written as "III"; an index of -1 passes 0 to DecToRoman.
                App.myAppFile.Analysizeres.IntegrityLevel = ShareElement.DecToRoman(m_AnalyzeExportInfo.PileLevelIndex + 1);
            }
        }
        /// <summary>
        /// 更新表头信息
        /// </summary>
        public void UpdateHeaderInfo()
        {   
            // UpdateAnlizedInfo(false) runs first so App.myAppFile holds the current input before
            // any header values are taken from it.
            UpdateAnlizedInfo(false);
            //使用默认通用表头 0 为自定义
            if (App.PrintContentInfo.PrintModeIndex == 0)
            {
                // Index 0 is the general entry at the head of printModeLst. A custom mode's items
                // were already loaded by SwicthToNodeName when that mode was selected, so nothing
                // is filled for it here.
                App.PrintContentInfo.DefaultHeaderList();
                FillGeneralValue();
            }
        }
        /// <summary>
        /// Writes into fixed slots 0, 1, 3, 4, 6, 7, 9 and 10 of HeaderInfolst, so it depends on
        /// the order set by DefaultHeaderList and needs to run after it; slots 2, 5 and 8 keep
        /// their default values.
        /// </summary>
        private void FillGeneralValue()
        {

            App.PrintContentInfo.HeaderInfolst[0].ItemValue = this.combBoxProName.Text;
            App.PrintContentInfo.HeaderInfolst[1].ItemValue = this.combBoxStandard.Text;
            App.PrintContentInfo.HeaderInfolst[3].ItemValue = this.combBoxTestUint.Text;
            App.PrintContentInfo.HeaderInfolst[4].ItemValue = App.myAppFile.APTFileHeader.machinetype;
            App.PrintContentInfo.HeaderInfolst[6].ItemValue = this.txtPileNum.Text;
            // Slot 7 holds the test date, a space, then the detect time stored in App.myAppFile.
            App.PrintContentInfo.HeaderInfolst[7].ItemValue = m_AnalyzeExportInfo.TestDate + " ";
            App.PrintContentInfo.HeaderInfolst[7].ItemValue += App.myAppFile.ProjectInfoParameter.DetectTime;
            // The length gets two decimals, so 12.5 becomes "12.50"; the diameter uses default
            // number formatting.
            App.PrintContentInfo.HeaderInfolst[9].ItemValue = m_AnalyzeExportInfo.PileLength.ToString("0.00");
            App.PrintContentInfo.HeaderInfolst[10].ItemValue = m_AnalyzeExportInfo.DesDiameter.ToString();
        }
        /// <summary>
        /// 如果是有接桩的处理
        /// </summary>
        /// <param name="iCurSel"></param>
        public void HandleHoleTypeChanged(int iCurSel)
        {
            m_AnalyzeExportInfo.PileType = iCurSel;
            //如果是接桩的则此处禁止更改桩型
            if (App.myAppFile.Analysizeres.nTestShape == 1)
            {
                combBoxHoleType.IsEnabled = false;
            }
            else
            {
                combBoxHoleType.IsEnabled = true;
            }
        }
        //更改测试长度
        public void ChangedTestDepth(float fTestDepth)
        {
            m_AnalyzeExportInfo.TestLength = fTestDepth;
        }

        //添加字符串到分析试验类的lst中
        private bool AddTextToLst(List<string> lst, string Text)
        {
            // The duplicate check is an exact, case-sensitive string match; it returns true only
            // when Text was appended.
            if (lst.IndexOf(Text) == -1)
            {
                lst.Add(Text);
                return true;
            }
            return false;
        }

        // combBoxPrintMode Change
        private void OnPrintModeSelectedChange(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 is the general entry and -1 means no selection; neither loads anything, and
            // only custom modes are looked up in the file by name.
            int index = combBoxPrintMode.SelectedIndex;
            if (index > 0)
            {
                SwicthToNodeName(printModeLst[index]);
            }
        }
        /// <summary>
        /// 根据选择点击下拉菜单中的项目来显示相应的节点
        /// </summary>
        /// <param name="NodeName"></param>
        private void SwicthToNodeName(string NodeName)
        {
            // The file is read again on every selection, so modes saved since the list was built
            // are found. Unlike LoadRecentHeader, this path does not upgrade old files.
            if (false == File.Exists(saveFileName))
            {
                return;
            }

            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.Load(saveFileName);
            XmlElement docRoot = xmldoc.DocumentElement;
            // Only the root name is checked here; a file with the right root is read as it stands.
            if (null == docRoot || "HeaderMode" != docRoot.Name)
            {
                xmldoc.RemoveAll();
                File.Delete(saveFileName);
                return;
            }
            XmlNodeList modeLst = docRoot.GetElementsByTagName("Mode");
            foreach (XmlElement modeEle in modeLst)
            {
                string strMode = modeEle.GetAttribute("Name");
                // The first Mode with a matching name wins; when none matches, the header list is
                // left unchanged.
                if (NodeName == strMode)
                    {
                        ParseSelectModeHeaderItems(modeEle);
                        break;
                    }
            }
            xmldoc.RemoveAll();
        }
        /// <summary>
        /// 从选择的模式节点中的元素，
        /// </summary>
        /// <param name="ele"></param>
        private void ParseSelectModeHeaderItems(XmlElement ele)
        {
            // Items are written into HeaderInfolst from slot 0 in document order, up to
            // PrintContentInfo.MaxTableHeaderCount. When the mode has fewer items, the later slots
            // keep their earlier values, and a mode with no HeaderItem leaves the list untouched.
            XmlNodeList HeaderLst = ele.GetElementsByTagName("HeaderItem");
            if (0 == HeaderLst.Count)
            {
                return;
            }
            int itemCount = PrintContentInfo.MaxTableHeaderCount;
            int Index = 0;
            //修正前10项 ，用于生成word和excel
            foreach (XmlNode node in HeaderLst)
            {
                GridCellInfo HeadrItemInfo = new GridCellInfo();
                PrintContentInfo.ParseXmlNodeToCellItem(node as XmlElement, ref HeadrItemInfo);
                App.PrintContentInfo.HeaderInfolst[Index++] = HeadrItemInfo;
                if (Index >= itemCount)
                {
                    break;
                }
            }
        }

        // 改变combox 模式名称
        private void ChangeModeName(string ModeName, bool bAdd)//  动态更新自定义表头的模式选择下拉菜单项
        {
            // With bAdd the name is appended and the selection reset to the general entry.
            // Otherwise the named entry is removed and the selection is kept on the same item
            // where it still exists.
            if (bAdd)
            {
                printModeLst.Add(ModeName);
                //设置绑定
                combBoxPrintMode.ItemsSource = null;
                combBoxPrintMode.ItemsSource = printModeLst;
                combBoxPrintMode.SelectedIndex = 0;
            }
            else
            {

                int Index = printModeLst.IndexOf(ModeName);
                if (Index != -1)
                {
                    // The selection is read before ItemsSource is cleared, because clearing it
                    // drops the selection to -1.
                    int curIndex = combBoxPrintMode.SelectedIndex;
                    printModeLst.Remove(ModeName);
                    combBoxPrintMode.ItemsSource = null;
                    combBoxPrintMode.ItemsSource = printModeLst;
                    //如果删除项是当前的，则设置combox选择为 0
                    if ((Index == curIndex) || (curIndex >= printModeLst.Count))
                    {
                        combBoxPrintMode.SelectedIndex = 0;
                    }
                    else
                    {
                        // Removing an item above the selection shifts the selection down by one:
                        // in [General, A, B, C] with C selected at 3, removing A leaves C selected
                        // at 2.
                        combBoxPrintMode.SelectedIndex = (Index < curIndex) ? curIndex - 1 : curIndex;
                    }
                }
            }
        }
        // 桩型选择改变
        private void OnHoleTypeChanged(object sender, SelectionChangedEventArgs e)
        {
            // The new index is written to App.myAppFile, App.PrintContentInfo.nTestShape and
            // _lastHoleTypeI before the event is raised, so handlers see the updated values.
            ComboBox cbHoletype = sender as ComboBox;
            if (cbHoletype != null)
            {
                int cursel = cbHoletype.SelectedIndex;
                App.myAppFile.Analysizeres.HoleShape = App.myHoleTypes[cursel];
                App.PrintContentInfo.nTestShape = cursel;
                _lastHoleTypeI = cursel;
                //委托出去到analizedstaff类处理
                if (HoleTypeChangedEvent != null)
                {
                    HoleTypeChangedEvent(cursel);
                }
            }
        }

        /// <summary>
        /// Does nothing when bSaveAndValidate is false. With true, each numeric text box is passed
        /// with its Text property to ShareElement.UpdateTargetData; the date pickers and combos are
        /// not included.
        /// </summary>
        private void UpdateData(bool bSaveAndValidate)
        {
            if (bSaveAndValidate == true)
            {
                ShareElement.UpdateTargetData(txtPileLen, TextBox.TextProperty, true);
                ShareElement.UpdateTargetData(txtDesPileDm, TextBox.TextProperty, true);
                ShareElement.UpdateTargetData(txtPileHeadH, TextBox.TextProperty, true);
                ShareElement.UpdateTargetData(txtPileBottomH, TextBox.TextProperty, true);
                ShareElement.UpdateTargetData(txtTestLength, TextBox.TextProperty, true);
                ShareElement.UpdateTargetData(txtsedimentthickness, TextBox.TextProperty, true);
            }
        }
        // 字符串检查标准是否相同
        private int TestStandardToIndex(string strStandard)
        {
            // Compares for an exact string match against App.TestStandards; the first match wins,
            // and no match gives 4.
            for (int i = 0; i < App.TestStandards.Length; i++)
            {
                if (strStandard == App.TestStandards[i])
                {
                    return i;
                }
            }
            return 4;
        }

        //换语言畸形自定义表头相关的东西
        public void UpdateLanguage()
        {
            // Rebuilds the list from scratch: the general entry in the current language first,
            // then the mode names from the file.
            printModeLst.Clear();
            saveFileName = App.SelfHeadConfigPath;
            string strGeneral = CLanguageHelper.FromResourceDictionary("AnalizedExportStaff.CustomHeader.General");
            printModeLst.Add(strGeneral);
            LoadRecentHeader(ref printModeLst, saveFileName);

            // Going through -1 makes SelectionChanged fire and writes 0 to
            // App.PrintContentInfo.PrintModeIndex through the two-way binding, so a rebuild
            // returns to the general header.
            combBoxPrintMode.ItemsSource = null;
            combBoxPrintMode.ItemsSource = printModeLst;
            combBoxPrintMode.SelectedIndex = -1;
            combBoxPrintMode.SelectedIndex = 0;
        }
    }//end of class AnalizedExportStaff
}
