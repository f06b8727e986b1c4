/*
 * Lets the user save, edit, delete and pick named table-header layouts, kept as Mode elements in
 * one XML file, and reports the chosen layout to the print settings. The embedded
 * pageCustomTableHeader editor holds the layout being worked on: it validates it, writes it into a
 * Mode element, updates an existing element, or loads one back. ModeNameLst mirrors the file's
 * Mode names, and the combo box is rebound after each change. pressedEdit and m_strEditNodeName
 * decide whether Save overwrites the edited mode or creates a new one. Additions and deletions are
 * announced through ChangeModeNameEvent, and OK writes the selection to
 * App.PrintContentInfo.PrintModeIndex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Xml;
using GarroRa.View.CustomTableHeader;

namespace GarroRa
{
    /// <summary>
    /// CustomHeaderSetting.xaml 的交互逻辑
    /// </summary>
    public partial class CustomHeaderSetting : Window
    {
        /// <summary>
        /// Path of the XML file that holds all saved modes, set from App.SelfHeadConfigPath in the
        /// constructor; every load and save below uses it.
        /// </summary>
        string saveFileName;
        /// <summary>
        /// Raised with the mode name and true after a new mode is saved, or with the name and false
        /// after one is deleted.
        /// </summary>
        public event ChangeModeNameHandler ChangeModeNameEvent;
        /// <summary>
        /// Mode names in file order; combo box indexes map directly into this list.
        /// </summary>
        private List<string> ModeNameLst = new List<string>();
        /// <summary>
        /// Name of the mode last loaded by Edit. Pressing Edit again on the same mode keeps the
        /// editor's current content instead of reloading it from the file.
        /// </summary>
        private string m_strEditNodeName = "";
        /// <summary>
        /// True between Edit and the next Save; while set, Save overwrites the edited mode instead
        /// of asking for a new name.
        /// </summary>
        private bool pressedEdit = false;
        public CustomHeaderSetting()
        {
            InitializeComponent();
            pageCustomTableHeader.InitializedItemList();
            saveFileName = App.SelfHeadConfigPath;
            LoadRecentHeader();
            // The combo controls are hidden when no mode was found; otherwise the last mode in
            // file order is selected.
            if (ModeNameLst.Count == 0)
            {
                RecentHeaderVisible(Visibility.Hidden);
            }
            else
            {
                // Setting ItemsSource to null first forces the combo box to re-read the list.
                // Assigning the same List instance again would not count as a change, and
                // List<string> raises no change notifications.
                cmbBoxHeaderName.ItemsSource = null;
                cmbBoxHeaderName.ItemsSource = ModeNameLst;
                cmbBoxHeaderName.SelectedIndex = ModeNameLst.Count - 1;
            }
        }

        private void OnBtnDel(object sender, RoutedEventArgs e)
        {
            int nIndex = cmbBoxHeaderName.SelectedIndex;
            // Deletes the mode from the file and then from the list, rebinds, and selects the new
            // last entry. For example, deleting index 1 of three modes leaves two and selects
            // index 1.
            string strNodeName = ModeNameLst[nIndex];
            DelNode(strNodeName);
            ModeNameLst.RemoveAt(nIndex);
            cmbBoxHeaderName.ItemsSource = null;
            cmbBoxHeaderName.ItemsSource = ModeNameLst;
            cmbBoxHeaderName.SelectedIndex = ModeNameLst.Count - 1;
            if (ModeNameLst.Count == 0)
            {
               RecentHeaderVisible(Visibility.Hidden); 
            }
            if (ChangeModeNameEvent != null)
            {
                ChangeModeNameEvent(strNodeName,false);
            }

        }
        private void OnBtnEdit(object sender, RoutedEventArgs e)
        {
            int nIndex = cmbBoxHeaderName.SelectedIndex;
            // With no valid selection there is nothing to edit.
            if (0 > nIndex || ModeNameLst.Count <= nIndex)
            {
                return;
            }
            if (m_strEditNodeName != ModeNameLst[nIndex])
            {
                SwicthToNodeName(ModeNameLst[nIndex]);
            }
            // Locks the combo box, Delete and Edit during editing, so the selection, and with it
            // the name Save will update, cannot change.
            RecentHeaderEnable(false);
            pressedEdit = true;
            m_strEditNodeName = ModeNameLst[nIndex];
        }
        private void OnBtnSave(object sender, RoutedEventArgs e)
        {
            // CheckVaild gates both Save and OK, so a layout the editor rejects is never written.
            if (!pageCustomTableHeader.CheckVaild())
            {
                return ;
            }
            if (pressedEdit)
            {
                // The combo box has been disabled since Edit, so SelectedIndex still points at the
                // mode being edited.
                int nIndex = cmbBoxHeaderName.SelectedIndex;
                // Update
                UpdateNodeName(ModeNameLst[nIndex]);
                RecentHeaderEnable(true);
                pressedEdit = false;
                return;
            }
            HeaderCostomNameSetting CustomHeaderNamePage = new HeaderCostomNameSetting();
            CustomHeaderNamePage.Owner = this;
            CustomHeaderNamePage.ShowDialog();
            // An IResult of 0 ends the save without writing anything.
            if (CustomHeaderNamePage.IResult == 0)
            {
                return;
            }
            // SaveCurrentMode returns false when a Mode with this name already exists; the file
            // then keeps its content and a localized message is shown.
            if (!SaveCurrentMode(CustomHeaderNamePage.ModeName))
            {
                ShareElement.ShowPromptMessage(CLanguageHelper.FromResourceDictionary("CustomHeaderMessage.ModeNameExist"));
                return ;
            }

            ModeNameLst.Add(CustomHeaderNamePage.ModeName);
            // The combo controls are hidden when this is the first saved mode, so they are shown
            // before the list is rebound and the new last entry selected.
            if (cmbBoxHeaderName.Visibility != Visibility.Visible)
            {
                RecentHeaderVisible(Visibility.Visible);
            }
            cmbBoxHeaderName.ItemsSource = null;
            cmbBoxHeaderName.ItemsSource = ModeNameLst;
            cmbBoxHeaderName.SelectedIndex = ModeNameLst.Count - 1;
            
            if (ChangeModeNameEvent != null)
            {
                ChangeModeNameEvent(CustomHeaderNamePage.ModeName, true);
            }
        }
        private void OnBtnOK(object sender, RoutedEventArgs e)
        {
            if (!pageCustomTableHeader.CheckVaild())
            {
                return;
            }

            // The question is skipped only while an edit is in progress, the one case where Edit
            // is visible but disabled. Answering Yes returns without closing so the user can save
            // first; No goes on to close.
            if (!btnEdit.IsVisible || btnEdit.IsEnabled)
            {
                MessageBoxResult result = System.Windows.MessageBoxResult.No;
                result = myMessageBox.Show("是否需要保存此表头？","提示",MessageBoxButton.YesNo);

                if (System.Windows.MessageBoxResult.Yes == result)
                {
                    return ;

                }
            }
           
            // Stores a one-based mode index, with 0 when there are no saved modes. With three
            // modes and the second selected (index 1), PrintModeIndex becomes 2.
            App.PrintContentInfo.PrintModeIndex = cmbBoxHeaderName.Items.Count == 0 ? 0 : cmbBoxHeaderName.SelectedIndex + 1;
            this.DialogResult = true;
        }

        private void OnBtnCancel(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void RecentHeaderVisible(Visibility _visible)
        {
            cmbBoxHeaderName.Visibility = _visible;
            btnDel.Visibility = _visible;
            btnEdit.Visibility = _visible;
        }

        private void RecentHeaderEnable(bool bEnable)
        {
            cmbBoxHeaderName.IsEnabled = bEnable;
            btnDel.IsEnabled = bEnable;
            btnEdit.IsEnabled = bEnable;
        }
 
        #region 保存表头配置文件

        private void CreateNewHeaderSetting(string NodeName)
        {
            XmlDocument saveXmlDoc = new XmlDocument();
            // Called from SaveCurrentMode when the file does not exist. It writes a new file with
            // a GB2312 declaration and a HeaderMode root tagged with App.SelfHeadVersion, holding
            // a single Mode.
            XmlDeclaration xmldecl = saveXmlDoc.CreateXmlDeclaration("1.0", "GB2312", null);
            saveXmlDoc.AppendChild(xmldecl);

            XmlElement m_config_element = saveXmlDoc.CreateElement("HeaderMode");
            m_config_element.SetAttribute("version", App.SelfHeadVersion);
            saveXmlDoc.AppendChild(m_config_element);

            XmlElement modeInfoEle = saveXmlDoc.CreateElement("Mode");
            modeInfoEle.SetAttribute("Name", NodeName);
            // The editor fills the Mode element with the current layout before the element is
            // attached to the root.
            pageCustomTableHeader.SaveToXml(saveXmlDoc, modeInfoEle);
            m_config_element.AppendChild(modeInfoEle);
            saveXmlDoc.Save(saveFileName);
        }

        private bool SaveCurrentMode(string NodeName)
        {
            if (!File.Exists(saveFileName))
            {
                CreateNewHeaderSetting(NodeName);
                return true;
            }
            
            XmlDocument document = new XmlDocument();
            // With XmlResolver set to null, no external DTDs or entities are fetched while
            // loading.
            document.XmlResolver = null;
            document.Load(saveFileName);
            XmlNodeList NodeList = document.SelectNodes("//Mode");
            foreach (XmlElement node in NodeList)
            {
                string strTempName = node.GetAttribute("Name");
                // String.Compare here is case-sensitive, so "A" and "a" count as different modes;
                // a match returns false and adds nothing.
                if (String.Compare(strTempName, NodeName) == 0)
                {
                    document.Save(saveFileName);
                    return false;
                }
            }
            XmlElement modeInfoEle = document.CreateElement("Mode");
            modeInfoEle.SetAttribute("Name", NodeName);
            pageCustomTableHeader.SaveToXml(document, modeInfoEle);
            // New modes are appended after the existing ones, which keeps the file order equal to
            // the ModeNameLst order.
            document.DocumentElement.AppendChild(modeInfoEle);
            document.Save(saveFileName);

            return true;
        }

        private bool LoadRecentHeader()
        {
            if (!File.Exists(saveFileName))
            {
                return false;
            }

            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(saveFileName);
            XmlNodeList NodeList = document.SelectNodes("//Mode");
            if (NodeList.Count == 0)
            {
                return false;
            }
            // The list is cleared only once the file is known to hold at least one Mode; otherwise
            // it stays as it was.
            ModeNameLst.Clear();
            foreach (XmlElement node in NodeList)
            {
                string strTempName = node.GetAttribute("Name");
                ModeNameLst.Add(strTempName);
            }
            document.Save(saveFileName);
            return true;
        }

        private bool DelNode(string strNodeName)
        {
            if (!File.Exists(saveFileName))
            {
                return false;
            }
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(saveFileName);
            XmlNodeList NodeList = document.SelectNodes("//Mode");
            foreach (XmlElement node in NodeList)
            {
                string strTempName = node.GetAttribute("Name");
                // Only the first Mode with a matching name is removed, returning true; false means
                // the file is missing or no Mode has that name.
                if (strNodeName == strTempName && node.ParentNode!=null)
                {
                    node.ParentNode.RemoveChild(node);
                    document.Save(saveFileName);
                    return true;
                }
            }
            document.Save(saveFileName);
            return false;
        }

        private void UpdateNodeName(string strNodeName)
        {
            if (!File.Exists(saveFileName))
            {
                return;
            }
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(saveFileName);
            XmlNodeList NodeList = document.SelectNodes("//Mode");
            foreach (XmlElement node in NodeList)
            {
                string strTempName = node.GetAttribute("Name");
                if (strNodeName == strTempName)
                {
                    // The editor rewrites the first matching Mode element; if no Mode has the
                    // name, the file is saved without changes.
                    pageCustomTableHeader.UpdateNodeInXml(document, node);
                    break;
                }
            }
            document.Save(saveFileName);
        }

        private void SwicthToNodeName(string strNodeName)
        {
            if (!File.Exists(saveFileName))
            {
                return;
            }
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(saveFileName);
            XmlNodeList NodeList = document.SelectNodes("//Mode");
            foreach (XmlElement node in NodeList)
            {
                string strTempName = node.GetAttribute("Name");
                if (strNodeName == strTempName)
                {
                    // Loads the first Mode with this name into the editor; the editor is left
                    // alone if the file is missing or the name is not found.
                    pageCustomTableHeader.LoadFromXml(node);
                    break;
                }
            }
            document.Save(saveFileName);
        }

        #endregion
    }
}
