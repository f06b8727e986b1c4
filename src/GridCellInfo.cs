/*
 * Holds one table cell's item name, value and enabled flag, plus a second name. That second name
 * follows ItemName whenever ItemName is set, but can be changed separately afterwards. CloneTo and
 * Copy carry all four values across.
 */
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Controls;

namespace GarroRa
{
    public class GridCellInfo
    {
        private string _strItemName = "";
        #region 项目名
        public string ItemName
        {
            get
            {
                return _strItemName;
            }
            set
            {
                // Setting ItemName also resets ItemOtherName to the same text, so any different
                // ItemOtherName must be assigned after ItemName.
                _strItemName = value;
                ItemOtherName = _strItemName;
            }
        }
        #endregion

        #region 项目值
        public string ItemValue { get; set; }
        #endregion

        #region 是否可用
        public bool IsEnable { get; set; }
        #endregion

        #region 备用 记录项目名称名
        public string ItemOtherName { get; set; }
        #endregion

        /// <summary>
        /// Leaves ItemName empty but ItemValue and ItemOtherName null.
        /// </summary>
        public GridCellInfo() { }
        #region 构造函数
        public GridCellInfo(string Name, string Value, bool bEnale)
        {
            this.ItemName = Name;
            this.ItemValue = Value;
            this.IsEnable = bEnale;
        }
        #endregion
        #region 克隆
        public GridCellInfo CloneTo()
        {
            // The initializer assigns values in the order listed, with ItemOtherName after
            // ItemName, so the clone keeps the source's ItemOtherName instead of the value the
            // ItemName setter wrote.
            GridCellInfo newObj = new GridCellInfo() { IsEnable = this.IsEnable, ItemName = this.ItemName, ItemValue = this.ItemValue, ItemOtherName = this.ItemOtherName };
            return newObj;
        }
        #endregion

        #region 赋值
        public void Copy(GridCellInfo others)
        {
            this.IsEnable = others.IsEnable;
            this.ItemValue = others.ItemValue;
            // ItemName must stay before ItemOtherName; in the other order, the ItemName setter
            // would replace the copied ItemOtherName.
            this.ItemName = others.ItemName;
            this.ItemOtherName = others.ItemOtherName;
        }
        #endregion

    }
}
