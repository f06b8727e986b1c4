/*
 * Ordered list of report blocks that files each incoming bookmark item into the block it belongs
 * to, creating a new block when none matches. Items come in through Add(BookMarkItem), which asks
 * each block in order through IsBelongedTo and lets the first match absorb the item. Whole blocks
 * go through Add(CReportBlockInfo), which stores a clone or merges into the equal block.
 * ReportBlockList exposes the live inner list, and the bookmark page binds to it directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarroRa.Model.Report.BookMark
{
    public class CReportBlockInfoCollection : ICollection<CReportBlockInfo>, IEnumerable<CReportBlockInfo>
    {
        private List<CReportBlockInfo> _reportBlockInfos; //所有报表块信息
        public List<CReportBlockInfo> ReportBlockList { get { return _reportBlockInfos; } }

        public CReportBlockInfoCollection()
        {
            _reportBlockInfos = new List<CReportBlockInfo>();
        }
        ~CReportBlockInfoCollection()
        {
            if (null != _reportBlockInfos)
            {
                _reportBlockInfos.Clear();
            }
            _reportBlockInfos = null;
        }
        /// <summary>
        /// An out-of-range index returns null instead of throwing.
        /// </summary>
        public CReportBlockInfo this[int nIndex]
        {
            get
            {
                if (!IsValidIndex(nIndex))
                {
                    return null;
                }
                return _reportBlockInfos[nIndex];
            }
        }
        public bool IsValidIndex(int nIndex)
        {
            if (null == _reportBlockInfos)
            {
                return false;
            }
            if (0 > nIndex || Count <= nIndex)
            {
                return false;
            }
            return true;
        }

        public void Add(BookMarkItem markItem)
        {
            if (null == _reportBlockInfos)
            {
                return;
            }
            // The first item always starts a block.
            if (0 == _reportBlockInfos.Count)
            {
                _reportBlockInfos.Add(new CReportBlockInfo(markItem));
                return;
            }
            foreach (CReportBlockInfo item in _reportBlockInfos)
            {
                // A null entry ends the search, and the item is not added.
                if(null == item)
                {
                    return;
                }
                if (item.IsBelongedTo(markItem))
                {
                    item.UpdateContentType(markItem);
                    return;
                }
            }
            // Reached only when no block matched, so a new page, table, count group or range group
            // gets its own block.
            _reportBlockInfos.Add(new CReportBlockInfo(markItem));
        }

        public void Add(CReportBlockInfo item)
        {
            if (null == _reportBlockInfos || null == item)
            {
                return;
            }
            // Contains uses CReportBlockInfo.Equals, so matching is by page or table, count flag
            // and range flag, not by reference. A new block is stored as a clone, so later changes
            // to the caller's object do not reach the collection.
            if (!_reportBlockInfos.Contains(item))
            {
                _reportBlockInfos.Add(item.CloneTo());
                return;
            }
            int nIndex = _reportBlockInfos.IndexOf(item);
            if (-1 == nIndex)
            {
                return;
            }
            // The block with the same key is overwritten in place with the source's flags, rows
            // and cloned children, and keeps its position in the list.
            _reportBlockInfos[nIndex].Copy(item);
            item=null;
        }

        public void Clear()
        {
            if (null == _reportBlockInfos)
            {
                return;
            }
            // Each block's children are emptied before the blocks are dropped, so code still
            // holding a block sees it empty.
            foreach (CReportBlockInfo report in _reportBlockInfos)
            {
                if (null != report)
                {
                    report.Clear();
                }
            }
            _reportBlockInfos.Clear();
        }

        public bool Contains(CReportBlockInfo item)
        {
            if (null == _reportBlockInfos)
            {
                return false;
            }
            return _reportBlockInfos.Contains(item);
        }

        public void CopyTo(CReportBlockInfo[] array, int arrayIndex)
        {
            // A 5-slot array with arrayIndex 3 and 3 blocks needs 6 slots, so it throws.
            if (array.Length < (arrayIndex + _reportBlockInfos.Count))
            {
                throw new System.IO.InternalBufferOverflowException();
            }
            _reportBlockInfos.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get 
            { 
                if(null != _reportBlockInfos)
                {
                    return _reportBlockInfos.Count;
                }
                return 0;
            }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(CReportBlockInfo item)
        {
            if (null == _reportBlockInfos)
            {
                return false;
            }
            return _reportBlockInfos.Remove(item);
        }

        public IEnumerator<CReportBlockInfo> GetEnumerator()
        {
            // Iterates the inner list lazily; adding or removing blocks during enumeration makes
            // the list's enumerator throw.
            foreach (CReportBlockInfo report in _reportBlockInfos)
            {
                yield return report;
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            foreach (CReportBlockInfo report in _reportBlockInfos)
            {
                yield return report;
            }
        }
    }
}
