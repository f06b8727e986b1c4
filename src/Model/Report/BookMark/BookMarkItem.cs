/*
 * Describes one template bookmark: its name, the report parameter it maps to, the label text found
 * beside it, its position (page, table, row, column), where its value goes relative to the label,
 * and what kind of value it holds. The string constructor parses a bookmark name into the inner
 * parameter name and the value placement. The other members copy, validate, save to and load from
 * XML, and compare items. Only BookMark, OtherName and ParaName raise PropertyChanged when set;
 * every other field changes silently, including through Copy and LoadFromXml.
 */
using System;
using System.ComponentModel;
using System.Xml;
using GarroRa;

namespace GarroRa.Model.Report.BookMark
{
    public class BookMarkItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Where the value is written relative to its label. SaveToXml stores the integer value of
        /// each member, so reordering the members changes how saved templates load.
        /// </summary>
        public enum eValueLocation
        {
            RightOfLabel = 0, //标签右邻单元格右侧
            RightOfLabelCell,  //标签右邻单元格
            RightCellOfLabelCell,  //标签右侧同行单元格
            DownCellOfLabelCell  //标签下侧同列单元格
        }

        /// <summary>
        /// Kind of value the bookmark receives, stored as an integer in XML like eValueLocation, so
        /// member order must stay fixed. The string constructor only picks Normal_Text or
        /// MultiHole_Text; callers assign Count_Text, Normal_Graph and Range_Graph.
        /// </summary>
        public enum eValueType
        {
            Normal_Text = 0,  //正常文本
            MultiHole_Text,  //多个孔
            Count_Text,      //批次统计
            Normal_Graph,   //曲线
            Range_Graph
        }

        /// <summary>
        /// Stays -1 unless a cell position is parsed or loaded from XML; RowIndex and ColIndex
        /// follow the same rule.
        /// </summary>
        private int _tableIndex = -1; //位于第几张表
        public int TableIndex
        {
            get { return _tableIndex; }
            set { _tableIndex = value; }
        }

        private int _rowIndex = -1; //位于第几行
        public int RowIndex
        {
            get { return _rowIndex; }
            set { _rowIndex = value; }
        }

        private int _colIndex = -1;  //位于第几列
        public int ColIndex
        {
            get { return _colIndex; }
            set { _colIndex = value; }
        }

        private int _pageNum = -1; //第几页
        public int PageNum
        {
            get { return _pageNum; }
            set { _pageNum = value; }
        }

        private string _bookMark = "";  //书签
        public string BookMark
        {
            get { return _bookMark; }
            set
            {
                // Only a real change raises PropertyChanged, so assigning the same name twice
                // notifies once.
                if (_bookMark != value)
                {
                    _bookMark = value;
                    OnPropertyChanged("BookMark");
                }
            }
        }

        private string _otherName = "";  //模版中的其他名称
        public string OtherName
        {
            get { return _otherName;}
            set
            {
                if (_otherName != value)
                {
                    _otherName = value;
                    OnPropertyChanged("OtherName");
                }
            }
        }

        /// <summary>
        /// Value to write at the bookmark; it is set without raising PropertyChanged.
        /// </summary>
        private string _strText = ""; //模版值
        public string Text
        {
            get { return _strText; }
            set { _strText = value; }
        }

        private string _paraName = ""; //参数名称
        public string ParaName
        {
            get { return _paraName; }
            set
            {
                if (_paraName != value)
                {
                    _paraName = value;
                    OnPropertyChanged("ParaName");
                }
            }
        }

        /// <summary>
        /// Read-only from outside; it is filled only by the string constructor, the copy members
        /// and LoadFromXml.
        /// </summary>
        private string _innerParaName = ""; //内部参数名称
        public string InnerParaName
        {
            get { return _innerParaName; }
        }

        private eValueLocation _valueLocation; //标签单元格数据位置
        public eValueLocation ValueLocation
        {
            get { return _valueLocation; }
            set { _valueLocation = value; }
        }

        private eValueType _valueType; //数据类型
        public eValueType ValueType
        {
            get { return _valueType; }
            set { _valueType = value; }
        }

        public BookMarkItem()
        {}
        /// <summary>
        /// A name without the header expected for its context keeps only BookMark set and
        /// InnerParaName empty, so IsValid later rejects it unless it is a graph.
        /// </summary>
        public BookMarkItem(string strBookMark, bool bIsInCell)
        {
            _bookMark = strBookMark;
            if (!IsBookMarkHeaderValid(strBookMark, bIsInCell))
            {
                return;
            }

            // The three identical separators act as one '_'. Every underscore splits, and
            // consecutive underscores produce empty entries that still count toward the length.
            char[] split = new char[] {'_', '_', '_'};
            string[] splitWordsArray = strBookMark.Split(split);
            if(3 > splitWordsArray.Length )
            {
                return;
            }
            // Example: "IXREMEX_T_Depth_D" splits into IXREMEX, T, Depth and D, giving
            // InnerParaName Depth, DownCellOfLabelCell and Normal_Text.
            _innerParaName = splitWordsArray[2];
            // Exactly four parts means a placement suffix. A fourth part other than R, D or DM
            // leaves both enums at their default members, RightOfLabel and Normal_Text.
            if (4 == splitWordsArray.Length)
            {
                if ("R" == splitWordsArray[3])
                {
                    _valueLocation = eValueLocation.RightCellOfLabelCell;
                }
                if ("D" == splitWordsArray[3] || "DM" == splitWordsArray[3])
                {
                    _valueLocation = eValueLocation.DownCellOfLabelCell;
                    _valueType = ("D" == splitWordsArray[3] ? eValueType.Normal_Text : eValueType.MultiHole_Text);
                }
            }
            else
            {
                // Three parts, or five or more, land here: the value goes right of the label, as a
                // cell or inline depending on where the bookmark sits.
                _valueLocation = bIsInCell ? eValueLocation.RightOfLabelCell : eValueLocation.RightOfLabel;
            }
        }
        /// <summary>
        /// Cell bookmarks must start with the IXREMEX_T header and paragraph bookmarks with
        /// IXREMEX_P; a name with the wrong header for its location stays unparsed.
        /// </summary>
        private bool IsBookMarkHeaderValid(string strBookMark, bool bIsInCell)
        {
            if ((bIsInCell && strBookMark.StartsWith("IXREMEX_T"))
                || (!bIsInCell && strBookMark.StartsWith("IXREMEX_P")))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Copies field by field; a null source leaves every field at its initial value.
        /// PropertyChanged subscribers of the source are not copied.
        /// </summary>
        public BookMarkItem(BookMarkItem otherItem)
        {
            if (null == otherItem)
            {
                return;
            }
            _tableIndex = otherItem.TableIndex;
            _rowIndex = otherItem.RowIndex;
            _colIndex = otherItem.ColIndex;
            _pageNum = otherItem.PageNum;
            _bookMark = otherItem.BookMark;
            _innerParaName = otherItem.InnerParaName;
            _paraName = otherItem.ParaName;
            _otherName = otherItem.OtherName;
            _strText = otherItem.Text;
            _valueLocation = otherItem.ValueLocation;
            _valueType = otherItem.ValueType;
        }

        /// <summary>
        /// Overwrites every data field from another item without raising PropertyChanged, so bound
        /// views are not told of the change. A null source changes nothing.
        /// </summary>
        public void Copy(BookMarkItem otherItem)
        {
            if (null == otherItem)
            {
                return;
            }
            _tableIndex = otherItem.TableIndex;
            _rowIndex = otherItem.RowIndex;
            _colIndex = otherItem.ColIndex;
            _pageNum = otherItem.PageNum;
            _bookMark = otherItem.BookMark;
            _innerParaName = otherItem.InnerParaName;
            _paraName = otherItem.ParaName;
            _otherName = otherItem.OtherName;
            _strText = otherItem.Text;
            _valueLocation = otherItem.ValueLocation;
            _valueType = otherItem.ValueType;
        }

        /// <summary>
        /// Builds a new, separate item through the copy constructor; it starts with no event
        /// subscribers.
        /// </summary>
        public BookMarkItem CloneTo()
        {
            return new BookMarkItem(this);
        }

        /// <summary>
        /// A usable item needs a bookmark name. Graph items need nothing more; all others also need
        /// both an inner parameter name and a mapped parameter name.
        /// </summary>
        public bool IsValid()
        {
            if (string.IsNullOrEmpty(_bookMark))
            {
                return false;
            }
            if (eValueType.Normal_Graph == _valueType || eValueType.Range_Graph == _valueType)
            {
                return true;
            }
            if (string.IsNullOrEmpty(_innerParaName) || string.IsNullOrEmpty(_paraName))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Appends one BookMark element named after the bookmark, with one child per field; the
        /// enums are written as integers, which LoadFromXml casts back.
        /// </summary>
        public void SaveToXml(XmlDocument xmldoc, XmlElement root)
        {
            XmlElement itemRoot = xmldoc.CreateElement("BookMark");
            itemRoot.SetAttribute("Name", _bookMark);
            xmlHelper.CreateElement(xmldoc, itemRoot, "InnerParaName", _innerParaName);
            xmlHelper.CreateElement(xmldoc, itemRoot, "ParaName", _paraName);
            xmlHelper.CreateElement(xmldoc, itemRoot, "OtherName", _otherName);
            xmlHelper.CreateElement(xmldoc, itemRoot, "Value", _strText);
            xmlHelper.CreateElement(xmldoc, itemRoot, "PageTableIndex", _tableIndex);
            xmlHelper.CreateElement(xmldoc, itemRoot, "RowIndex", _rowIndex);
            xmlHelper.CreateElement(xmldoc, itemRoot, "ColumnIndex", _colIndex);
            xmlHelper.CreateElement(xmldoc, itemRoot, "ValueLocation", (int)_valueLocation);
            xmlHelper.CreateElement(xmldoc, itemRoot, "PageNum", _pageNum);
            xmlHelper.CreateElement(xmldoc, itemRoot, "ValueType", (int)_valueType);

            root.AppendChild(itemRoot);
        }

        /// <summary>
        /// Reads the layout written by SaveToXml from a BookMark element. The integers are cast to
        /// the enums without a range check, so an unknown number yields an enum value with no named
        /// member.
        /// </summary>
        public void LoadFromXml(XmlElement root)
        {
            _bookMark = root.GetAttribute("Name");
            xmlHelper.GetElementValue(root, "InnerParaName", out _innerParaName);
            xmlHelper.GetElementValue(root, "ParaName", out _paraName);
            xmlHelper.GetElementValue(root, "OtherName", out _otherName);
            xmlHelper.GetElementValue(root, "Value", out _strText);
            xmlHelper.GetElementValue(root, "PageTableIndex", out _tableIndex);
            xmlHelper.GetElementValue(root, "RowIndex", out _rowIndex);
            xmlHelper.GetElementValue(root, "ColumnIndex", out _colIndex);
            int valueLocation = -1;
            xmlHelper.GetElementValue(root, "ValueLocation", out valueLocation);
            _valueLocation = (eValueLocation)valueLocation;
            xmlHelper.GetElementValue(root, "PageNum", out _pageNum);
            int valueType = 0;
            xmlHelper.GetElementValue(root, "ValueType", out valueType);
            _valueType = (eValueType)valueType;
        }
        /// <summary>
        /// Hands off to the typed overload; an object that is not a BookMarkItem becomes null there
        /// and compares unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (null == obj)
            {
                return false;
            }
            return Equals(obj as BookMarkItem);
        }
        /// <summary>
        /// Two items are equal when bookmark name and parameter name match; positions, label, value
        /// and types are ignored. The cast to object keeps the null test from calling the
        /// overloaded operator ==.
        /// </summary>
        public bool Equals(BookMarkItem others)
        {
            if (null == (object)others)
            {
                return false;
            }
            return (_bookMark == others.BookMark
                && _paraName == others.ParaName);
        }

        /// <summary>
        /// Two nulls are equal and a single null is not; otherwise the typed Equals decides. The
        /// object casts keep this operator from calling itself.
        /// </summary>
        public static bool operator ==(BookMarkItem leftItem, BookMarkItem rightItem)
        {
            if (null == (object)leftItem && null == (object)rightItem)
            {
                return true;
            }
            if (null == (object)leftItem || null == (object)rightItem)
            {
                return false;
            }
            return leftItem.Equals(rightItem);
        }

        public static bool operator !=(BookMarkItem leftItem, BookMarkItem rightItem)
        {
            return (!(leftItem == rightItem));
        }
        /// <summary>
        /// Summary of names, page, table and cell for display; unset positions show as -1.
        /// </summary>
        public override string ToString()
        {
            return string.Format("内部名称:{0},参数名称:{1},标签名称:{2},页码:{3:D},表-{4:D},单元格({5:D},{6:D})",
                _innerParaName, _paraName, _otherName, _pageNum,
                _tableIndex, _rowIndex, _colIndex);
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copies the delegate to a local before the null check, so a handler removed on another
        /// thread between check and call cannot leave a null to invoke.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
