/*
 * Lets the user pick, rename and enable the table header items of a print layout, shown as three
 * ListBoxes (collstbox1..3) bound to the lists colLst1..3. Item n goes to a list by n modulo
 * MaxTableHeaderColumnsNum (0, 1, anything else) and to a row by n divided by it. The lists are
 * filled from the report parameter dictionaries, from App.PrintContentInfo.HeaderInfolst or from
 * XML, and written back through UpdatePrintContent or SaveToXml. Focusing a read-only name box
 * opens a modal HeaderCustom dialog, whose ChangeTextEvent either swaps in a parameter or unlocks
 * the boxes for typing, which OnTxtBox_LostFocus then checks. Repeated names get a red border
 * recorded in _lstMarkedCells, which exists only after the Loaded handler has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using GarroRa.View;

using System.Xml;

namespace GarroRa.View.CustomTableHeader
{
    /// <summary>
    /// Interaction logic for CCustomTableHeaderPage.xaml
    /// </summary>
    public partial class CCustomTableHeaderPage : UserControl
    {
        /// <summary>
        /// Row and column of a cell with a red border, kept so RemoveExceptionMark can set it back
        /// to gray later.
        /// </summary>
        private struct sGridCellId
        {
            public int nRowIndex;
            public int nColIndex;
            public sGridCellId(int nRow, int nCol)
            {
                nRowIndex = nRow;
                nColIndex = nCol;
            }
        }

        #region class members

        /// <summary>
        /// One list per header column, each holding that column's items in row order; colLst1 takes
        /// every index n with n % MaxTableHeaderColumnsNum == 0.
        /// </summary>
        private List<GridCellInfo> colLst1 = new List<GridCellInfo>();
        private List<GridCellInfo> colLst2 = new List<GridCellInfo>();
        private List<GridCellInfo> colLst3 = new List<GridCellInfo>();
        
        /// <summary>
        /// Name box of the cell being edited, set by OntxtName_GotFocus or
        /// OnHeaderItemEnableChecked; duplicate checks and border marking find the current cell by
        /// comparing against it.
        /// </summary>
        private TextBox clickTxtName;
        private TextBox customvalueTxtBox;      // The valute associated to the clicked name

        /// <summary>
        /// Set while the HeaderCustom dialog is open, so focus events raised meanwhile return at
        /// once and do not open a second dialog.
        /// </summary>
        private bool m_bHeaderCustoming = false;
        private bool m_bIsUserPutIn = false;        // true - user input value. false - programing update value by acode.
        
        private string m_strHeaderItemNameCopy = "";    //for restore the content of customvalueTxtBox.Text if repeated input happened

        //for parameter
        Dictionary<int, string> _dictionaryPara;
        /// <summary>
        /// Parameter values keyed by the same index as _dictionaryPara, so an index found by name
        /// in one reads the value in the other.
        /// </summary>
        Dictionary<int, string> Valuelst;
 
        private List<sGridCellId> _lstMarkedCells;  //save the cells which mark as error by red

        #endregion

        /// <summary>
        /// The value dictionary gets App.myAppFile only when a file is open and gets null
        /// otherwise.
        /// </summary>
        public CCustomTableHeaderPage()
        {
            InitializeComponent();

            _dictionaryPara = CReportContents.ReportParameterDictionary();
            Valuelst = CReportContents.ReportValueDictionary(App.myAppFile.IsOpenFile ? App.myAppFile : null);
       }
        /// <summary>
        /// Initializes the content with the items list to be displayed
        /// </summary>
        public void InitializedItemList()
        {
            // Both dictionaries need every key from 0 to MaxTableHeaderCount - 1, or the indexers
            // throw KeyNotFoundException.
            int nTableHeaderColNum = PrintContentInfo.MaxTableHeaderColumnsNum;
            for (int n = 0; n < PrintContentInfo.MaxTableHeaderCount; n++)
            {
                GridCellInfo item = new GridCellInfo
                {
                    ItemName = _dictionaryPara[n],
                    ItemValue = Valuelst[n],
                    IsEnable = true
                };

                // With 3 columns, n = 7 gives 7 % 3 = 1, so that item goes to colLst2.
                int nIndex = n % nTableHeaderColNum;
                if (0 == nIndex)
                {
                    colLst1.Add(item);
                }
                else if (1 == nIndex)
                {
                    colLst2.Add(item);
                }
                else
                {
                    colLst3.Add(item);
                }
            }

            // A List<T> raises no change notices, and setting ItemsSource to the instance it
            // already holds changes nothing, so clearing it first makes the ListBox rebuild its
            // rows.
            collstbox1.ItemsSource = null;
            collstbox1.ItemsSource = colLst1;
            collstbox2.ItemsSource = null;
            collstbox2.ItemsSource = colLst2;
            collstbox3.ItemsSource = null;
            collstbox3.ItemsSource = colLst3;
        }

        public bool CheckVaild()
        {
            // The page is valid only when at least one item is enabled and no enabled name appears
            // in two columns.
            int nHeaderItemCnt = EnableHeaderItemCount();
            if (0 == nHeaderItemCnt)
            {
                ShareElement.ShowPromptMessage(CLanguageHelper.FromResourceDictionary("CustomHeaderMessage.NoneHeaderItem"));      
                return false;
            }

            // No message is shown on this path, but the cell FindItemName matched keeps its red
            // border.
            if (HasRepeatedHeaderItem())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Number of enabled header items
        /// </summary>
        /// <returns></returns>
        private int EnableHeaderItemCount()
        {
            int nCnt = 0;
            // Assumes every column list has at least MaxTableHeaderRowsNum entries; a shorter list
            // makes the indexer throw.
            int nRowNum = PrintContentInfo.MaxTableHeaderRowsNum;
            for (int nRow = 0; nRow < nRowNum; nRow++)
            {
                if (colLst1[nRow].IsEnable)
                {
                    nCnt++;
                }

                if (colLst2[nRow].IsEnable)
                {
                    nCnt++;
                }

                if (colLst3[nRow].IsEnable)
                {
                    nCnt++;
                }
            }
            return nCnt;
        }

        /// <summary>
        /// Check whether has repeated header item
        /// </summary>
        /// <returns>
        /// isRepeated  - true
        /// notRepeated - false
        /// </returns>
        private bool HasRepeatedHeaderItem()
        {
            // Columns 0 and 1 are compared against the columns after them, giving the pairs (0,1),
            // (0,2) and (1,2); names within one column are not compared with each other.
            for (int m = 0; m < 2; m++)
            {
                List<GridCellInfo> source = ToColumnList(m);
                if (source != null)
                {
                    int nCount = source.Count;
                    if (0 != nCount)
                    {
                        for (int i = 0; i < nCount; i++)
                        {
                            for (int k = m + 1; k < 3; k++)
                            {
                                // FindItemName matches only enabled items whose ItemOtherName and
                                // ItemName both equal the text, and it marks any match red.
                                if (source[i].IsEnable && -1 != FindItemName(k, source[i].ItemOtherName))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// When ok button clicked, update the header item from ui
        /// </summary>
        public void UpdatePrintContent()
        {
            int nTableHeaderColNum = PrintContentInfo.MaxTableHeaderColumnsNum;
            int nTableHeaderRowNum = PrintContentInfo.MaxTableHeaderRowsNum;

            int nHeaderCount = PrintContentInfo.MaxTableHeaderCount;
            for (int n = 0; n < nHeaderCount; n++)
            {
                // Maps the flat index back to a cell; with 3 columns, n = 5 gives row 1 and column
                // 2, which is colLst3[1].
                int nColumnIndex = n % nTableHeaderColNum;
                int nRowIndex = n / nTableHeaderColNum;
                if ((0 <= nRowIndex) && (nTableHeaderRowNum > nRowIndex))
                {
                    GridCellInfo item = null;
                    if (0 == nColumnIndex)
                    {
                        item = colLst1[nRowIndex];
                    }
                    else if (1 == nColumnIndex)
                    {
                        item = colLst2[nRowIndex];
                    }
                    else
                    {
                        item = colLst3[nRowIndex];
                    }

                    // An existing entry receives the values through Copy, so the object stays the
                    // same; an empty slot stores the list item itself.
                    if (null != App.PrintContentInfo.HeaderInfolst[n])
                    {
                        App.PrintContentInfo.HeaderInfolst[n].Copy(item);
                    }
                    else
                    {
                        App.PrintContentInfo.HeaderInfolst[n] = item;
                    }
                }
            }
        }
        /// <summary>
        /// When open a xml file, or selected other printcontent item in the ui, update the header item ui
        /// </summary>
        public void RefeshColumListFromPrintContent()
        {
            // Lists are emptied first so that refilling gives exactly one item per header slot
            // within the row limit.
            colLst1.Clear();
            colLst2.Clear();
            colLst3.Clear();

            int nTableHeaderColNum = PrintContentInfo.MaxTableHeaderColumnsNum;
            int nTableHeaderRowNum = PrintContentInfo.MaxTableHeaderRowsNum;

            int nHeaderCount = PrintContentInfo.MaxTableHeaderCount;
            for (int n = 0; n < nHeaderCount; n++)
            {
                int nColumnIndex = n % nTableHeaderColNum;
                int nRowIndex = n / nTableHeaderColNum;
                if ((0 <= nRowIndex) && (nTableHeaderRowNum > nRowIndex))
                {
                    // Each slot of HeaderInfolst in range must be non-null, since CloneTo is
                    // called on it without a check.
                    GridCellInfo item = App.PrintContentInfo.HeaderInfolst[n].CloneTo();

                    if (0 == nColumnIndex)
                    {
                        colLst1.Add(item);
                    }
                    else if (1 == nColumnIndex)
                    {
                        colLst2.Add(item);
                    }
                    else
                    {
                        colLst3.Add(item);
                    }
                }
            }

            collstbox1.ItemsSource = null;
            collstbox1.ItemsSource = colLst1;
            collstbox2.ItemsSource = null;
            collstbox2.ItemsSource = colLst2;
            collstbox3.ItemsSource = null;
            collstbox3.ItemsSource = colLst3;
        }

        /// <summary>
        /// Save table header info to xml
        /// </summary>
        /// <param name="xmldoc"></param>
        /// <param name="root"></param>
        public void SaveToXml(XmlDocument xmldoc, XmlElement root)
        {
            // Writes row by row, taking columns 1, 2 and 3 in turn, so the elements follow the
            // flat index order LoadFromXml expects.
            for (int nIndex = 0; nIndex < PrintContentInfo.MaxTableHeaderRowsNum; nIndex++)
            {
                PrintContentInfo.AppendNewElem(xmldoc, root, colLst1[nIndex]);
                PrintContentInfo.AppendNewElem(xmldoc, root, colLst2[nIndex]);
                PrintContentInfo.AppendNewElem(xmldoc, root, colLst3[nIndex]);
            }
        }
        public void UpdateNodeInXml(XmlDocument xmldoc, XmlElement xmlNode)
        {
            if ((null == xmlNode) || (0 >= xmlNode.ChildNodes.Count))
            {
                return;
            }

            // RemoveAll drops attributes as well as children, so the Name attribute is read first
            // and set again before the items are rewritten.
            string strAttName = xmlNode.GetAttribute("Name");
            xmlNode.RemoveAll();
            xmlNode.SetAttribute("Name", strAttName);
            SaveToXml(xmldoc, xmlNode);
        }

        /// <summary>
        /// Load Table header info from xml
        /// </summary>
        /// <param name="root"></param>
        public void LoadFromXml(XmlElement root)
        {

            if (null == root)
            {
                return;
            }

            // GetElementsByTagName searches all descendants in document order; when none are
            // found, the current lists stay as they are.
            XmlNodeList xmlLst = root.GetElementsByTagName("HeaderItem");
            if (0 == xmlLst.Count)
            {
                return;
            }

            colLst1.Clear();
            colLst2.Clear();
            colLst3.Clear();

            int nColNum = PrintContentInfo.MaxTableHeaderColumnsNum;
            int nIndex = 0;
            foreach (XmlNode node in xmlLst)
            {
                GridCellInfo temp = new GridCellInfo();
                PrintContentInfo.ParseXmlNodeToCellItem(node as XmlElement, ref temp);

                // Elements are dealt out by position; with 3 columns, elements 0 to 5 give colLst1
                // {0,3}, colLst2 {1,4} and colLst3 {2,5}, which reverses SaveToXml.
                if (0 == (nIndex % nColNum))
                {
                    colLst1.Add(temp);
                }
                else if (1 == (nIndex % nColNum))
                {
                    colLst2.Add(temp);
                }
                else
                {
                    colLst3.Add(temp);
                }
                nIndex++;
            }
            collstbox1.ItemsSource = null;
            collstbox1.ItemsSource = colLst1;
            collstbox2.ItemsSource = null;
            collstbox2.ItemsSource = colLst2;
            collstbox3.ItemsSource = null;
            collstbox3.ItemsSource = colLst3;
        }

        #region control event & function

        private void OntxtName_GotFocus(object sender, RoutedEventArgs e)
        {
            // The dialog opens only for an enabled, read-only box named ParaName; an editable box
            // is in typing mode and is left alone.
            e.Handled = true;
            
            if (m_bHeaderCustoming)
            {
                return;
            }

            clickTxtName = (sender as TextBox);
            if (null == clickTxtName || !clickTxtName.IsEnabled || !clickTxtName.IsReadOnly)
            {
                return;
            }

            //only show the popwindow when the listbox item name is clicked
            if (clickTxtName.Name != "ParaName")
            {
                return;
            }
            
            //find the right textbox that user click
            customvalueTxtBox = FindTextBoxByNeighbor(clickTxtName, 1);
            // The box at child index 1 of the same StackPanel is treated as the value box, and
            // moving focus there takes it away from the name box.
            customvalueTxtBox.Focus();

            //show a special window, which user can select parameters
            m_bHeaderCustoming = true;
            // ShowDialog blocks until the dialog closes, and child_ChangeTextEvent runs during
            // that time with clickTxtName and customvalueTxtBox already set.
            HeaderCustom headerCustom = new HeaderCustom();
            headerCustom.ChangeTextEvent += new ChangeTextHandler(child_ChangeTextEvent);
            headerCustom.ShowDialog();

            m_bHeaderCustoming = false;
        }

        private void OnTxtBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            // Only boxes that are enabled and editable, which is typing mode, are handled; leaving
            // one locks it again whether or not it is the name box.
            if (null == txtBox || !txtBox.IsEnabled || txtBox.IsReadOnly)
            {
                return;
            }

            txtBox.IsReadOnly = true;

            //  后台程序自动更新时，不需要进行以下操作
            if (txtBox.Equals(clickTxtName) && m_bIsUserPutIn)
            {
                // From here on only a name the user typed after choosing option 16 or 17 is
                // checked. An empty name is marked, reported and unmarked, and the saved name is
                // put back.
                if (txtBox.Text == string.Empty)
                {
                    MarkClickedListBoxItemException();
                    ShareElement.ShowPromptMessage(CLanguageHelper.FromResourceDictionary("CustomHeaderMessage.HeaderItemEmpty"));
                    RemoveExceptionMark();

                    RestoreEditableTextBox();
                    return;
                }

                if (IsCurrentEditListBoxItemRepeated())
                {
                    RestoreEditableTextBox();
                    return;
                }

                //reset the value when the name changed
                if (!(customvalueTxtBox.IsReadOnly))
                {
                    //default, it will reset
                    int valueIndex = CReportContents.FindValueIndex(txtBox.Text, _dictionaryPara);
                    // When the value box was unlocked (option 17), a typed name that matches a
                    // known parameter takes that parameter's value and locks the box; an unknown
                    // name clears the value for the user to fill in.
                    if (-1 == valueIndex)
                    {
                        customvalueTxtBox.Text = "";
                    }
                    else
                    {
                        customvalueTxtBox.Text = Valuelst[valueIndex];
                        customvalueTxtBox.IsReadOnly = true;
                    }
                }

                ShareElement.UpdateTargetData(customvalueTxtBox, TextBox.TextProperty, true);
                // Clearing the flag stops later LostFocus events from checking the name again
                // until the dialog next unlocks it.
                m_bIsUserPutIn = false;
            }
        }
        /// <summary>
        /// Undoes a rejected typed name: locks the value box and puts back the name saved when
        /// typing began.
        /// </summary>
        private void RestoreEditableTextBox()
        {
            customvalueTxtBox.IsReadOnly = true;

            clickTxtName.Text = m_strHeaderItemNameCopy;
            ShareElement.UpdateTargetData(clickTxtName, TextBox.TextProperty, true);
            m_strHeaderItemNameCopy = "";
        }

        /// <summary>
        /// find the target textbox by neighbor's method
        /// </summary>
        /// <param name="sender">original filed.</param>
        /// <param name="nIndex">target field's relative index.</param>
        /// <returns>the target field.</returns>
        private TextBox FindTextBoxByNeighbor(FrameworkElement sender, int nIndex)
        {
            // nIndex is an absolute child index in the parent StackPanel, not an offset; the Count
            // > 1 test covers the only indexes used here, 0 and 1.
            if (null == sender)
            {
                return null;
            }

            StackPanel parent = sender.Parent as StackPanel;
            if ( (null != parent)
              && (1 < parent.Children.Count)
              && (parent.Children[nIndex] is TextBox) )
            {
                return parent.Children[nIndex] as TextBox;
            }
            return null;
        }

        private void child_ChangeTextEvent(string text, int valueIndex)
        {
            // Option codes from the dialog are 1 to 15 for a parameter, or 16 or 17 to allow
            // typing; any other code is ignored.
            if ((null == clickTxtName) || (null == customvalueTxtBox))
            {
                return;
            }

            if ((0 < valueIndex) && (16 > valueIndex))
            {
                //handle parameter operator
                string oldText = clickTxtName.Text;
                // Option codes start at 1, so code 1 reads Valuelst[0].
                valueIndex--;       //adjust the index

                // No change when either name is empty or the chosen parameter is already the one
                // shown.
                if (string.IsNullOrEmpty(oldText) || string.IsNullOrEmpty(text))
                {
                    return;
                }

                //if the parameter not be selected, or selected duplicated, no change
                if (oldText == text)
                {
                    return;
                }

                //Exception
                if (-1 != FindItemName(0, text)
                    || -1 != FindItemName(1, text)
                    || -1 != FindItemName(2, text))
                {
                    // A name already used by an enabled item in any column is refused.
                    // FindItemName marked that item red, and the mark is cleared once the prompt
                    // returns.
                    ShareElement.ShowPromptMessage(string.Format(CLanguageHelper.FromResourceDictionary("CustomHeaderMessage.HeaderItemExist"), text));
                    RemoveExceptionMark();
                    return;
                }

                clickTxtName.Text = text;

                customvalueTxtBox.Text = Valuelst[valueIndex];
                
                ShareElement.UpdateTargetData(clickTxtName, TextBox.TextProperty, true);
                ShareElement.UpdateTargetData(customvalueTxtBox, TextBox.TextProperty, true);

                // Makes ItemName equal ItemOtherName for this cell, since FindItemName matches a
                // cell only when both fields equal the searched text.
                UpdateClickedListBoxItemGeneralName();
            }
            else if ((16 == valueIndex) || (17 == valueIndex))
            {
                // Code 16 unlocks only the name box; code 17 also unlocks the value box, so
                // OnTxtBox_LostFocus will fill or clear the value from the typed name.
                customvalueTxtBox.IsReadOnly = (16 == valueIndex);
                clickTxtName.IsReadOnly = false;

                m_bIsUserPutIn = true;

                // The current name is saved so that RestoreEditableTextBox can put it back if the
                // typed name is rejected.
                m_strHeaderItemNameCopy = clickTxtName.Text;
            }
        }

        /// <summary>
        /// Determine the same item in a column
        /// </summary>
        /// <param name="nColumnIndex">column index, only one of 0, 1, 2 </param>
        /// <param name="text">item name</param>
        /// <param name="bTrimClick">default false, whether trim item that is use clicked</param>
        /// <returns>
        ///   If not found, return -1;
        ///   Otherwise, return the index of the found item.
        /// </returns>
        private int FindItemName(int nColumnIndex, string text, bool bTrimClick = false)
        {
            List<GridCellInfo> currentList = ToColumnList(nColumnIndex);
            if (null == currentList || 0 == currentList.Count)
            {
                return -1;
            }

            //find out duplicated
            int nCout = currentList.Count;
            for (int n = 0; n < nCout; n++)
            {
                GridCellInfo item = currentList[n];
                if (item.IsEnable)
                {
                    // With bTrimClick, the cell holding clickTxtName is skipped so an item is not
                    // reported as a duplicate of itself.
                    if (bTrimClick && ColListBoxBelongClickTxtBox(nColumnIndex, n))
                    {
                        continue;
                    }

                    if (item.ItemOtherName == text && item.ItemName == text)
                    {
                        MarkExceptionItems(nColumnIndex, n);
                        return n;
                    }
                }
            }

            return -1;
        }

        private bool ColListBoxBelongClickTxtBox(int nColumnIndex, int nRowIndex)
        {
            ListBox targetBox = ToColumnListBox(nColumnIndex);
            if (null == targetBox)
            {
                return false;
            }

            // ContainerFromIndex gives null for a row whose container has not been generated, and
            // such a row counts as not clicked.
            ListBoxItem item = targetBox.ItemContainerGenerator.ContainerFromIndex(nRowIndex) as ListBoxItem;
            if (null == item)
            {
                return false;
            }

            // The ParaName box is looked up in the ListBoxItem's template and compared by
            // reference with clickTxtName.
            TextBox targetTxtBox = item.Template.FindName("ParaName", item) as TextBox;
            if (null == targetTxtBox)
            {
                return false;
            }

            return targetTxtBox.Equals(clickTxtName);
        }

        /// <summary>
        /// Maps column 0, 1 or 2 to its list; any other index gives null, which callers treat as an
        /// empty column.
        /// </summary>
        private List<GridCellInfo> ToColumnList(int nIndex)
        {
            if (0 == nIndex)
            {
                return colLst1;
            }
            if (1 == nIndex)
            {
                return colLst2;
            }
            if (2 == nIndex)
            {
                return colLst3;
            }

            return null;
        }

        private ListBox ToColumnListBox(int nIndex)
        {
            if (0 == nIndex)
            {
                return collstbox1;
            }
            if (1 == nIndex)
            {
                return collstbox2;
            }
            if (2 == nIndex)
            {
                return collstbox3;
            }

            return null;
        }

        private void OnHeaderItemEnableChecked(object sender, RoutedEventArgs e)
        {
            CheckBox btn = sender as CheckBox;
            if (null == btn || true != btn.IsChecked)
            {
                return;
            }

            // The CheckBox's sibling at index 0 is taken as the name box and becomes clickTxtName.
            // The box is unchecked again if enabling it would repeat a name used by another
            // enabled item.
            clickTxtName = FindTextBoxByNeighbor(btn, 0);

            if (null == clickTxtName)
            {
                return;
            }

            if (IsCurrentEditListBoxItemRepeated())
            {
                btn.IsChecked = false;
            }
        }

        private void SetListBoxItemBorderBrush(int nColumnIndex, int nRowIndex, Brush _brush)
        {
            ListBox targetBox = ToColumnListBox(nColumnIndex);
            if (null == targetBox)
            {
                return;
            }

            ListBoxItem item = targetBox.ItemContainerGenerator.ContainerFromIndex(nRowIndex) as ListBoxItem;
            if (null == item)
            {
                return;
            }

            // The border is the template part named brLstBoxItem; a row with no generated
            // container or no such part is left unchanged.
            Border bd = item.Template.FindName("brLstBoxItem", item) as Border;
            if (null == bd)
            {
                return;
            }

            bd.BorderBrush = _brush;
        }

        private void MarkExceptionItems(int nColumnIndex, int nRowIndex)
        {
            SetListBoxItemBorderBrush(nColumnIndex, nRowIndex, Brushes.Red);

            // _lstMarkedCells is created in OnUserControlLoaded, so marking needs the control to
            // have loaded first.
            _lstMarkedCells.Add(new sGridCellId(nRowIndex, nColumnIndex));
        }

        private void RemoveExceptionMark()
        {
            int nCount = null == _lstMarkedCells ? 0 : _lstMarkedCells.Count;
            if (0 == nCount)
	        {
		        return;
	        }
            
            for (int n = 0; n < nCount; n++)
            {
                // Gray is the border every marked cell gets back, whatever it had before.
                SetListBoxItemBorderBrush(_lstMarkedCells[n].nColIndex, _lstMarkedCells[n].nRowIndex, Brushes.Gray);
            }
            
            _lstMarkedCells.Clear();
        }

        private bool GetClickCellInfo(ref int nRowIndex, ref int nColumnIndex)
        {
            nRowIndex = -1;
            nColumnIndex = -1;
            // Columns are scanned 0 to 2 and rows in order, and the first cell whose name box is
            // clickTxtName wins; when none matches, the result is false with both indexes at -1.
            for (int nIndex = 0; nIndex < 3; nIndex++)
            {
                ListBox targetBox = ToColumnListBox(nIndex);
                if (null != targetBox)
                {
                    int nCout = targetBox.Items.Count;
                    for (int n = 0; n < nCout; n++)
                    {
                        if (ColListBoxBelongClickTxtBox(nIndex, n))
                        {
                            nRowIndex = n;
                            nColumnIndex = nIndex;
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        private bool IsCurrentEditListBoxItemRepeated()
        {
            // Compares the clicked name with every enabled item in all three columns except the
            // clicked cell. On a match both cells are marked, the prompt is shown and the marks
            // are cleared.
            string strItemName = clickTxtName.Text;
            if (-1 != FindItemName(0, strItemName, true)
                || -1 != FindItemName(1, strItemName, true)
                || -1 != FindItemName(2, strItemName, true))
            {
                MarkClickedListBoxItemException();
                ShareElement.ShowPromptMessage(CLanguageHelper.FromResourceDictionary("CustomHeaderMessage.RepeatedHeaderItem"));
                RemoveExceptionMark();
                return true;
            }
            return false;
        }
        #endregion

        private void OnUserControlLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control rejoins the visual tree, and each time the
            // marked-cell list starts empty.
            _lstMarkedCells = new List<sGridCellId>();
        }
        /// <summary>
        /// Marks the cell holding clickTxtName, if one is found, so it is highlighted along with
        /// the item it repeats.
        /// </summary>
        private void MarkClickedListBoxItemException()
        {
            int nRowIndex = -1;
            int nColumnIndex = -1;
            if (GetClickCellInfo(ref nRowIndex, ref nColumnIndex))
            {
                MarkExceptionItems(nColumnIndex, nRowIndex);
            }
        }
        private void UpdateClickedListBoxItemGeneralName()
        {
            int nRowIndex = -1;
            int nColumnIndex = -1;
            if (GetClickCellInfo(ref nRowIndex, ref nColumnIndex))
            {
                List<GridCellInfo> currentList = ToColumnList(nColumnIndex);
                if ((null == currentList) || (0 > nRowIndex) || (currentList.Count <= nRowIndex))
                {
                    return;
                }
                // Sets ItemName to ItemOtherName for the clicked cell so that duplicate searches
                // can match it under its new name.
                currentList[nRowIndex].ItemName = currentList[nRowIndex].ItemOtherName;
            }
        }
    }
}
