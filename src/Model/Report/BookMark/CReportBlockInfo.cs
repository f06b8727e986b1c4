/*
 * Groups bookmark items into report blocks, one per page or table, split further by whether the
 * items are count items or graph-range items. A block's identity is the tuple IsTable,
 * PageTableIndex, HasCountInfoItem and HasGraphRange. IsBelongedTo tests an item against it and
 * Equals compares two blocks on it, which is how the collection decides whether to merge or add.
 * UpdateContentType sets the content flags and adds the item, counting it as valid or unknown; the
 * copy paths deep-clone children and recount. BlockName and the two counts raise PropertyChanged
 * for binding.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace GarroRa.Model.Report.BookMark
{
    public class CReportBlockInfo:INotifyPropertyChanged
    {
        /// <summary>
        /// Table index when IsTable is true, otherwise the page number; -1 until set.
        /// </summary>
        private int _nPageTableIndex = -1;
        public int PageTableIndex 
        {
            get { return _nPageTableIndex; }
            set { _nPageTableIndex = value; }
        }

        private bool _bIsTable = false;
        public bool IsTable
        {
            get { return _bIsTable; }
            set { _bIsTable = value; }
        }

        /// <summary>
        /// Set once a count item has been added; it is part of the block's identity.
        /// </summary>
        private bool _bHasCountInfoItem = false;
        public bool HasCountInfoItem
        {
            get { return _bHasCountInfoItem; }
            set { _bHasCountInfoItem = value; }
        }

        private bool _bHasMultiFileColumn = false;
        public bool HasMultiFileColumn 
        {
            get { return _bHasMultiFileColumn; }
            set { _bHasMultiFileColumn = value; }
        }

        private bool _bHasGraphItem = false;
        public bool HasGraphItem 
        {
            get { return _bHasGraphItem; }
            set { _bHasGraphItem = value; }
        }

        /// <summary>
        /// Set by a graph-range item and part of the block's identity, so range items on a page
        /// form a block apart from that page's other items.
        /// </summary>
        private bool _bHasGraphRange = false;
        public bool HasGraphRange 
        {
            get { return _bHasGraphRange; }
            set { _bHasGraphRange = value; }
        }

        /// <summary>
        /// True only when none of the count, multi-file, graph or graph-range flags is set.
        /// </summary>
        public bool HasBasicItem
        {
            get { 
                if (false == _bHasCountInfoItem
                    && false == _bHasMultiFileColumn 
                    && false == _bHasGraphItem
                    && false == _bHasGraphRange)//只有基本信息
                {
                    return true;
                }
                return false;
            }

        }

        private int _nBlankRowsNum = -1; //表中空行的索引
        public int BlankRowsNum
        {
            get { return _nBlankRowsNum; }
            set { _nBlankRowsNum = value; }
        }

        private int _nMultiFileRow = -1; //表中多个孔数据在表中行索引
        public int MultiFileRow 
        {
            get { return _nMultiFileRow; }
            set { _nMultiFileRow = value; }
        }

        private int _nMultiFileValueRow = -1; //表中多个孔数据在表中行的值索引
        public int MultiFileValueRow
        {
            get { return _nMultiFileValueRow; }
            set { _nMultiFileValueRow = value; }
        }

        /// <summary>
        /// Exposed without a setter, but callers can still add to or clear the returned list
        /// directly.
        /// </summary>
        private List<BookMarkItem> _children = new List<BookMarkItem>();
        public List<BookMarkItem> Children 
        {
            get { return _children; }
        }

        private string _strBlockName = "";
        public string BlockName
        {
            get { return _strBlockName; }
            set
            {
                if (_strBlockName != value)
                {
                    _strBlockName = value;
                    OnPropertyChanged("BlockName");
                }
            }
        }

        /// <summary>
        /// Number of children whose IsValid returns true; UnknowItemsCount holds the rest.
        /// </summary>
        private int _nNormalItemsCount = 0;
        public int NormalItemsCount
        {
            get { return _nNormalItemsCount; }
            set 
            {
                if (_nNormalItemsCount != value)
                {
                    _nNormalItemsCount = value;
                    OnPropertyChanged("NormalItemsCount");
                }
            }
        }

        private int _nUnknowItemsCount = 0;
        public int UnknowItemsCount
        {
            get { return _nUnknowItemsCount; }
            set
            {
                if (_nUnknowItemsCount != value)
                {
                    _nUnknowItemsCount = value;
                    OnPropertyChanged("UnknowItemsCount");
                }
            }
        }

        /// <summary>
        /// Deep copy: flags, rows and name are copied, and the counts are recomputed from the
        /// cloned children. A null source leaves every default, and a source without children
        /// leaves both counts at 0.
        /// </summary>
        public CReportBlockInfo(CReportBlockInfo others)
        {
            if (null == others)
            {
                return;
            }
            _nPageTableIndex = others.PageTableIndex;
            _bIsTable = others.IsTable;
            _bHasMultiFileColumn = others.HasMultiFileColumn;
            _bHasCountInfoItem = others.HasCountInfoItem;
            _bHasGraphItem = others.HasGraphItem;
            _strBlockName = others.BlockName;
            _nBlankRowsNum = others.BlankRowsNum;
            _nMultiFileRow = others.MultiFileRow;
            _nMultiFileValueRow = others.MultiFileValueRow;
            _bHasGraphRange = others.HasGraphRange;

            if (null == _children)
            {
                return;
            }
            _children.Clear();
            if (null == others.Children || 0 >= others.Children.Count)
            {
                return;
            }
            // Each child is cloned, so the two blocks share no items.
            foreach (BookMarkItem item in others.Children)
            {
                _children.Add(item.CloneTo());
            }

            CountChildrenValidity();
        }
        /// <summary>
        /// Builds a block keyed by the given item. For a multi-hole item on row 4, the multi-file
        /// row is 4 and the value row is 5. UpdateContentType then sets the flags and adds this
        /// item as the first child.
        /// </summary>
        public CReportBlockInfo(BookMarkItem markItem)
        {
            // A TableIndex of -1 means the item is not in a table, so its page number is used
            // instead.
            _nPageTableIndex = (-1 == markItem.TableIndex ? markItem.PageNum : markItem.TableIndex);
            _bIsTable = (-1 == markItem.TableIndex ? false : true);
            if (BookMarkItem.eValueType.MultiHole_Text == markItem.ValueType)
            {
                _nMultiFileRow = markItem.RowIndex;
                _nMultiFileValueRow = _nMultiFileRow + 1;
            }
            UpdateContentType(markItem);
            // Labels the block with the page number or the table index, so table 2 gets the table
            // label with "2".
            _strBlockName = (-1 == markItem.TableIndex 
                ? string.Format("第{0:D}页", markItem.PageNum)
                : string.Format("表{0:D}", markItem.TableIndex));
        }
        /// <summary>
        /// Finalizer empties the child list.
        /// </summary>
        ~CReportBlockInfo()
        {
            Clear();
        }
        /// <summary>
        /// Reuses this instance instead of building a new one. Counts are reset first and children
        /// are replaced by clones of the source's children, so an empty source leaves zero counts.
        /// </summary>
        public void Copy(CReportBlockInfo others)
        {
            if (null == others)
            {
                return;
            }
            _nPageTableIndex = others.PageTableIndex;
            _bIsTable = others.IsTable;
            _bHasCountInfoItem = others.HasCountInfoItem;
            _bHasMultiFileColumn = others.HasMultiFileColumn;
            _bHasGraphItem = others.HasGraphItem;
            _nBlankRowsNum = others.BlankRowsNum;
            _nMultiFileRow = others.MultiFileRow;
            _nMultiFileValueRow = others.MultiFileValueRow;
            _bHasGraphRange = others.HasGraphRange;

            if (null == _children)
            {
                return;
            }
            _children.Clear();
            CountChildrenValidity();
            if (null == others.Children || 0 >= others.Children.Count)
            {
                return;
            }
            foreach (BookMarkItem item in others.Children)
            {
                _children.Add(item.CloneTo());
            }
            CountChildrenValidity();
        }
        public CReportBlockInfo CloneTo()
        {
            return new CReportBlockInfo(this);
        }

        /// <summary>
        /// Uses the same four fields as Equals, so an item belongs here exactly when a block built
        /// from it would equal this one. A count item in table 2 does not belong to the block of
        /// normal items in table 2 and gets its own block. Multi-hole and normal-graph items join
        /// the normal items of their page or table.
        /// </summary>
        public bool IsBelongedTo(BookMarkItem markItem)
        {
            int nPageTableIndex = (-1 == markItem.TableIndex ? markItem.PageNum : markItem.TableIndex);
            bool bIsTable = (-1 == markItem.TableIndex ? false : true);
            bool bHasCountInfoItem = (BookMarkItem.eValueType.Count_Text == markItem.ValueType);
            bool bHasGraphRange = (BookMarkItem.eValueType.Range_Graph == markItem.ValueType);
            if ((bIsTable == _bIsTable)
                && (_nPageTableIndex == nPageTableIndex)
                && (_bHasCountInfoItem == bHasCountInfoItem)
                && _bHasGraphRange == bHasGraphRange)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Flags are only ever set, never cleared. The first multi-hole row seen is kept, and the
        /// value row is always the row after it. An item already in Children, by its Equals, is
        /// neither added nor counted again.
        /// </summary>
        public void UpdateContentType(BookMarkItem markItem)
        {
            if (BookMarkItem.eValueType.MultiHole_Text == markItem.ValueType)
            {
                _bHasMultiFileColumn = true;
                _nMultiFileRow = (-1 == _nMultiFileRow ? markItem.RowIndex : _nMultiFileRow);
                _nMultiFileValueRow = _nMultiFileRow + 1;
            }
            if (BookMarkItem.eValueType.Count_Text == markItem.ValueType)
            {
                _bHasCountInfoItem = true;
            }
            if(BookMarkItem.eValueType.Normal_Graph == markItem.ValueType)
            {
                _bHasGraphItem = true;
            }
            if (BookMarkItem.eValueType.Range_Graph == markItem.ValueType)
            {
                _bHasGraphRange = true;
            }

            if (null == _children)
            {
                return;
            }
            if (!_children.Contains(markItem))
            {
                _children.Add(markItem);
                CountMarkItemValidity(markItem);
            }
        }

        /// <summary>
        /// Only the child list is emptied; flags, rows and counts stay as they were.
        /// </summary>
        public void Clear()
        {
            if (null == _children)
            {
                return;
            }
            _children.Clear();
        }

        /// <summary>
        /// Recounts from scratch by resetting both counters. It writes the backing fields, so no
        /// PropertyChanged is raised for the counts.
        /// </summary>
        public void CountChildrenValidity()
        {
            _nNormalItemsCount = 0;
            _nUnknowItemsCount = 0;
            foreach (BookMarkItem item in _children)
            {
                CountMarkItemValidity(item);
            }
        }
        /// <summary>
        /// Each child lands in exactly one of the two counts, so after a full recount their sum
        /// equals Children.Count.
        /// </summary>
        private void CountMarkItemValidity(BookMarkItem markItem)
        {
            if (markItem.IsValid())
            {
                _nNormalItemsCount++;
            }
            else
            {
                _nUnknowItemsCount++;
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            // The delegate is copied first, so a handler removed between the null test and the
            // call cannot lead to a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public override bool Equals(object obj)
        {
            if (null == obj)
            {
                return false;
            }
            if (!(obj is CReportBlockInfo))
            {
                return false;
            }
            return Equals((CReportBlockInfo)obj);
        }
        public bool Equals(CReportBlockInfo others)
        {
            // Casting to object tests the reference directly and avoids the overloaded ==, which
            // itself calls Equals.
            if (null == (object)others)
            {
                return false;
            }
            // Children, name, counts and multi-file rows take no part in equality.
            return (_bIsTable == others._bIsTable && _nPageTableIndex == others.PageTableIndex
                && _bHasCountInfoItem == others.HasCountInfoItem && _bHasGraphRange==others.HasGraphRange);
        }
        /// <summary>
        /// Two null references are equal and one null is unequal to anything; otherwise the key
        /// comparison in Equals decides.
        /// </summary>
        public static bool operator ==(CReportBlockInfo leftBlockInfo, CReportBlockInfo rightBlockInfo)
        {
            if (null == (object)leftBlockInfo && null == (object)rightBlockInfo)
            {
                return true;
            }
            if (null == (object)leftBlockInfo || null == (object)rightBlockInfo)
            {
                return false;
            }
            return leftBlockInfo.Equals(rightBlockInfo);
        }
        public static bool operator !=(CReportBlockInfo leftBlockInfo, CReportBlockInfo rightBlockInfo)
        {
            return (!(leftBlockInfo == rightBlockInfo));
        }
    }
}
