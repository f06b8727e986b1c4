/*
 * Holds one table cell's position, row and column span, content, content type and style index as
 * plain mutable data. A copy constructor and a Copy method move all seven of these values from
 * another cell, so a cell can be cloned or an existing instance refilled. No value is checked on
 * the way in.
 */
namespace GarroRa
{
    /// <summary>
    /// Parameter column content
    /// </summary>
    public class ParameterTableCellItem
    {
        /// <summary>
        /// Text is 0, so it is the default for this enum and the initial content type of a new
        /// cell.
        /// </summary>
        public enum IXREMEXCellContentType
        {
            Text = 0,
            Image = 1
        }
        #region Data members
        /// <summary>
        /// 行号
        /// </summary>
        private int _nRowIndex = 0;
        /// <summary>
        /// 列号
        /// </summary>
        private int _nColumnIndex = 0;
        /// <summary>
        /// 行横跨个数
        /// </summary>
        private int _nRowSpans = 1;
        /// <summary>
        /// 列横跨个数
        /// </summary>
        private int _nColumnSpans = 1;
        /// <summary>
        /// 单元格内容值
        /// </summary>
        private string _strCellContent = "";
        /// <summary>
        /// 单元格内容类型
        /// </summary>
        private IXREMEXCellContentType _contentType = IXREMEXCellContentType.Text;
        /// <summary>
        /// 单元格使用的样式对象索引，参考Word Styles
        /// </summary>
        private int _cellStyleIndex = 0;

        #endregion

        public int RowIndex
        {
            get
            {
                return _nRowIndex;
            }
            set
            {
                _nRowIndex = value;
            }
        }
        public int ColumnIndex
        {
            get
            {
                return _nColumnIndex;
            }
            set
            {
                _nColumnIndex = value;
            }
        }
        /// <summary>
        /// A span counts the cell itself, so the default of 1 means no merging; the setter accepts
        /// zero or negative values without a check.
        /// </summary>
        public int RowSpans
        {
            get
            {
                return _nRowSpans;
            }
            set
            {
                _nRowSpans = value;
            }
        }
        public int ColumnSpans
        {
            get
            {
                return _nColumnSpans;
            }
            set
            {
                _nColumnSpans = value;
            }
        }
        /// <summary>
        /// The setter stores null as given, so a cell starts with an empty string but may later
        /// hold null.
        /// </summary>
        public string CellContent
        {
            get
            {
                return _strCellContent;
            }
            set
            {
                _strCellContent = value;
            }
        }
        public IXREMEXCellContentType ContentType
        {
            get { return _contentType; }
            set { _contentType = value; }
        }

        public int CellStyleIndex
        {
            get { return _cellStyleIndex; }
            set { _cellStyleIndex = value; }
        }
        public ParameterTableCellItem()
        {
        }
        /// <summary>
        /// Reads each property of others without a null check, so passing null throws
        /// NullReferenceException. The content string is shared, which is harmless because strings
        /// are immutable.
        /// </summary>
        public ParameterTableCellItem(ParameterTableCellItem others)
        {
            _nRowIndex = others.RowIndex;
            _nRowSpans = others.RowSpans;
            _nColumnIndex = others.ColumnIndex;
            _nColumnSpans = others.ColumnSpans;
            _strCellContent = others.CellContent;
            _contentType = others.ContentType;
            _cellStyleIndex = others.CellStyleIndex;
        }
        /// <summary>
        /// Assigns the same seven values as the copy constructor, but onto an instance that already
        /// exists, so it needs no new allocation.
        /// </summary>
        public void Copy(ParameterTableCellItem others)
        {
            _nRowIndex = others.RowIndex;
            _nRowSpans = others.RowSpans;
            _nColumnIndex = others.ColumnIndex;
            _nColumnSpans = others.ColumnSpans;
            _strCellContent = others.CellContent;
            _contentType = others.ContentType;
            _cellStyleIndex = others.CellStyleIndex;
        }
    }
}
