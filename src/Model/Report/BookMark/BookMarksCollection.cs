/*
 * Keeps report bookmarks as private copies. Add clones a new item, or copies a duplicate's values
 * into the stored one; LoadFromXml rebuilds the list from a BookMarkItems element, and SaveToXml
 * writes it back. Sort orders the items with BookMarkComparer. UpdateBlockInfoList refills
 * BlockInfoList from the items, so that list matches them only after the call. HasCurveGraph
 * records whether a Normal_Graph item has been added since the last Clear.
 */
using System;
using System.Collections.Generic;

namespace GarroRa.Model.Report.BookMark
{
    public class BookMarksCollection : ICollection<BookMarkItem>
    {
        private List<BookMarkItem> _bookMarkItems;

        private CReportBlockInfoCollection _blockInfoList;

        /// <summary>
        /// Set by Add and reset only by Clear.
        /// </summary>
        private bool _bHasCurveGraph;

        public CReportBlockInfoCollection BlockInfoList
        {
            get { return _blockInfoList; }
        }

        public bool HasCurveGraph
        {
            get { return _bHasCurveGraph; }
        }

        public BookMarksCollection()
        {
            _bHasCurveGraph = false;
            _bookMarkItems = new List<BookMarkItem>();
            _blockInfoList = new CReportBlockInfoCollection();
        }

        public int IndexOf(BookMarkItem item)
        {
            return _bookMarkItems.IndexOf(item);
        }

        public BookMarkItem this[int nIndex]
        {
            get
            {
                // An index outside 0 to Count - 1 gives null instead of throwing.
                if ( false == IsIndexValid(nIndex) )
                {
                    return null;
                }

                return _bookMarkItems[nIndex];
            }
        }

        public bool IsIndexValid(int nIndex)
        {
            if (null == _bookMarkItems)
            {
                return false;
            }

            if (0 > nIndex || _bookMarkItems.Count <= nIndex)
            {
                return false;
            }

            return true;
        }

        public void Sort()
        {
            // Lists with zero or one item are left as they are.
            if (null == _bookMarkItems || 1 >= _bookMarkItems.Count)
            {
                return;
            }

            _bookMarkItems.Sort(new BookMarkComparer());
        }

        public void SaveToXml(System.Xml.XmlDocument xmldoc,
            System.Xml.XmlElement root)
        {
            // With no items, the method returns before touching the XML, so an existing
            // BookMarkItems element keeps its old content.
            if (null == _bookMarkItems || 0 == _bookMarkItems.Count)
            {
                return;
            }

            System.Xml.XmlElement bookMarkName = xmlHelper.GetElement(root, "BookMarkItems");
            if (null == bookMarkName)
            {
                bookMarkName = xmldoc.CreateElement("BookMarkItems");
                root.AppendChild(bookMarkName);
            }
            else
            {
                // An existing element is reused; RemoveAll drops its children and attributes so
                // that items are not written twice.
                bookMarkName.RemoveAll();
            }

            foreach (BookMarkItem item in _bookMarkItems)
            {
                item.SaveToXml(xmldoc, bookMarkName);
            }
        }

        public void LoadFromXml(System.Xml.XmlElement root)
        {
            System.Xml.XmlElement bookmarRoot
                = xmlHelper.GetElement(root, "BookMarkItems");
            if (null == bookmarRoot)
            {
                return;
            }

            // GetElementsByTagName also matches BookMark elements nested at any depth below
            // BookMarkItems.
            System.Xml.XmlNodeList nodes = bookmarRoot.GetElementsByTagName("BookMark");
            // A present but empty element leaves the current items in place; the collection is
            // cleared only when items are found.
            if (0 == nodes.Count)
            {
                return;
            }

            // Clear also empties BlockInfoList and resets HasCurveGraph; Add then sets the flag
            // again and merges duplicates.
            Clear();

            foreach (System.Xml.XmlNode Node in nodes)
            {
                BookMarkItem item = new BookMarkItem();
                item.LoadFromXml(Node as System.Xml.XmlElement);
                Add(item);
            }
        }

        public void UpdateBlockInfoList()
        {
            if (null == _blockInfoList)
            {
                return;
            }

            // The block list is rebuilt from scratch, so after Sort or LoadFromXml it follows the
            // item order once this runs.
            _blockInfoList.Clear();

            if ( null == _bookMarkItems || 0 >= _bookMarkItems.Count )
            {
                return;
            }

            foreach ( BookMarkItem item in _bookMarkItems )
            {
                _blockInfoList.Add(item);
            }
        }

        public bool HasCountBookMarkItem()
        {
            // Returns true as soon as one item has the Count_Text value type.
            foreach ( BookMarkItem item in _bookMarkItems )
            {
                if ( BookMarkItem.eValueType.Count_Text == item.ValueType )
                {
                    return true;
                }
            }
            return false;
        }

        #region ICollection<BookMarkItem> 成员
        public void Add(BookMarkItem item)
        {
            if (null == _bookMarkItems || null == item)
            {
                return;
            }

            // The flag is set even when the item turns out to be a duplicate.
            if ( BookMarkItem.eValueType.Normal_Graph == item.ValueType )
            {
                _bHasCurveGraph = true;
            }

            // Contains uses the list's default equality on BookMarkItem, so whether two items
            // count as duplicates depends on how BookMarkItem defines equality.
            if (false == Contains(item))
            {
                // A clone is stored, so the caller's later changes to item do not reach the
                // collection.
                _bookMarkItems.Add(item.CloneTo());
            }
            else
            {
                int nIndex = _bookMarkItems.IndexOf(item);
                if ( -1 == nIndex )
                {
                    return;
                }
                // The duplicate's values are copied into the stored item, which keeps its position
                // in the list.
                _bookMarkItems[nIndex].Copy(item);
                item = null;
            }
        }

        public void Clear()
        {
            if (null != _bookMarkItems)
            {
                _bookMarkItems.Clear();
            }

            _blockInfoList.Clear();
            _bHasCurveGraph = false;
        }

        public bool Contains(BookMarkItem item)
        {
            if (null == _bookMarkItems)
            {
                return false;
            }

            return _bookMarkItems.Contains(item);
        }

        public void CopyTo(BookMarkItem[] array, int arrayIndex)
        {
            if (null == _bookMarkItems)
            {
                return;
            }

            // For example, 3 items with an array of length 5 and arrayIndex 3 need 6 slots, so the
            // exception is thrown.
            if (array.Length < arrayIndex + _bookMarkItems.Count)
            {
                throw new System.IO.InternalBufferOverflowException();
            }

            _bookMarkItems.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get 
            {
                if (null != _bookMarkItems)
                {
                    return _bookMarkItems.Count;
                }
                return 0;
            }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(BookMarkItem item)
        {
            if (null == _bookMarkItems)
            {
                return false;
            }

            return _bookMarkItems.Remove(item);
        }

        #endregion

        #region IEnumerable<BookMarkItem> 成员

        public System.Collections.Generic.IEnumerator<BookMarkItem> GetEnumerator()
        {
            // Iterates the live list, so adding or removing items inside a foreach makes the
            // list's enumerator throw.
            foreach ( BookMarkItem item in _bookMarkItems )
            {
                yield return item;
            }
        }

        #endregion

        #region IEnumerable 成员

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            foreach (BookMarkItem item in _bookMarkItems)
            {
                yield return item;
            }
        }

        #endregion
    }

    /// <summary>
    /// Orders bookmarks for Sort: nulls go last and numbered pages come in ascending order. Items
    /// with page -1 follow numbered ones and are ordered among themselves by table, row and column.
    /// </summary>
    public class BookMarkComparer : System.Collections.Generic.IComparer<BookMarkItem>
    {
        public BookMarkComparer()
        {
            
        }

        #region IComparer<BookMarkItem> 成员
        public int Compare(BookMarkItem x, BookMarkItem y)
        {
            if ((null == x) && (null == y)) return 0;
            else if (null == x) return 1;
            else if (null == y) return -1;

            // When both pages are known, only the page number counts; items on the same page
            // compare equal whatever their table, row or column.
            if (-1 != x.PageNum && -1 != y.PageNum)
            {
                if (x.PageNum != y.PageNum)
                {
                    return ( x.PageNum < y.PageNum ) ? -1 : 1;
                }

                return 0;
            }

            // Here at least one page is -1. For example, x on page -1 and y on page 3 gives 1, so
            // the -1 item sorts after the numbered one.
            if (x.PageNum != y.PageNum)
            {
                return (x.PageNum < y.PageNum) ? 1 : -1;
            }

            // Both pages are -1 here, so table, then row, then column decide in ascending order.
            // For example, rows 2 and 1 in table 0 put row 1 first.
            if (x.TableIndex != y.TableIndex)
            {
                return (x.TableIndex < y.TableIndex) ? -1 : 1;
            }

            if (x.RowIndex != y.RowIndex)
            {
                return (x.RowIndex < y.RowIndex) ? -1 : 1;
            }
            if (x.ColIndex != y.ColIndex)
            {
                return (x.ColIndex < y.ColIndex) ? -1 : 1;
            }

            return 0;

        }
        #endregion
    }
}
