/*
 * One profile's table in the grid view: a time ruler, the profile's single wave and the list of the
 * profile's depths in the export range (row, depth from the range start, first arrival, wall
 * distance, first-wave amplitude, mud speed). GridPicStaff places four of them and keeps them in
 * step through the events raised here: a row chosen by the user (MySelectItemChanged, the row in
 * OldValue), a scroll (ScrollBarPosChanged, the new offset in OldValue), a copy (MyDataCopy, the
 * start row in OldValue and the row count in NewValue), a delete request (DoDeleteItems) and data
 * changed by a paste or a delete (DatasChanged). Rows count from the export start; the file, the
 * wave and the profile lists use absolute indices (row + export start).
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace GarroRa
{
    /// <summary>
    /// GridUnitStaff.xaml 的交互逻辑
    /// </summary>
    public partial class GridUnitStaff : UserControl
    {
        //可粘贴的复制源剖面，-1 为不可粘贴
        private int _copyProfile = -1;
        /// <summary>
        /// Start row (counted from the export start) and row count of the block that can be pasted;
        /// SetEnableCopy sets them and PasteMenuItem_Click adds _headIndex to reach absolute
        /// depths.
        /// </summary>
        private int _copyStart = 0;
        private int _copyCount = 0;
        //导出范围的开始下标
        private int _headIndex = 0;
        //由程序设定选择行时不产生事件
        private bool _bSetBySelf = false;

        public GridUnitStaff()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 表格显示的剖面
        /// </summary>
        public int profileIndex { get; set; }

        #region 事件
        /// <summary>
        /// Raised after a delete or a paste has changed this profile's data, once the table has
        /// already been refilled; bubbling lets a parent control react to it.
        /// </summary>
        public static readonly RoutedEvent DatasChangedEvent = EventManager.RegisterRoutedEvent("DatasChanged",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(GridUnitStaff));
        public event RoutedEventHandler DatasChanged
        {
            add { AddHandler(DatasChangedEvent, value); }
            remove { RemoveHandler(DatasChangedEvent, value); }
        }

        /// <summary>
        /// OldValue carries the new absolute vertical offset and NewValue the change, so a listener
        /// can scroll the other tables straight to OldValue.
        /// </summary>
        public static readonly RoutedEvent ScrollBarPosChangedEvent = EventManager.RegisterRoutedEvent("ScrollBarPosChanged",
            RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(GridUnitStaff));
        public event RoutedPropertyChangedEventHandler<object> ScrollBarPosChanged
        {
            add { AddHandler(ScrollBarPosChangedEvent, value); }
            remove { RemoveHandler(ScrollBarPosChangedEvent, value); }
        }

        /// <summary>
        /// OldValue is the first selected row and NewValue the number of selected rows, as
        /// GetCurSelectedRanges reports them.
        /// </summary>
        public static readonly RoutedEvent MyDataCopyEvent = EventManager.RegisterRoutedEvent("MyDataCopy",
            RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(GridUnitStaff));
        public event RoutedPropertyChangedEventHandler<object> MyDataCopy
        {
            add { AddHandler(MyDataCopyEvent, value); }
            remove { RemoveHandler(MyDataCopyEvent, value); }
        }

        /// <summary>
        /// OldValue is the row counted from the export start; NewValue is the selected
        /// GridUnitItem.
        /// </summary>
        public static readonly RoutedEvent MySelectItemChangedEvent = EventManager.RegisterRoutedEvent("MySelectItemChanged",
            RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(GridUnitStaff));
        public event RoutedPropertyChangedEventHandler<object> MySelectItemChanged
        {
            add { AddHandler(MySelectItemChangedEvent, value); }
            remove { RemoveHandler(MySelectItemChangedEvent, value); }
        }

        /// <summary>
        /// This control only raises the request; rows are cleared when DoDeleteSelectedItems is
        /// called on each table.
        /// </summary>
        public static readonly RoutedEvent DoDeleteItemsEvent = EventManager.RegisterRoutedEvent("DoDeleteItems",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(GridUnitStaff));
        public event RoutedEventHandler DoDeleteItems
        {
            add { AddHandler(DoDeleteItemsEvent, value); }
            remove { RemoveHandler(DoDeleteItemsEvent, value); }
        }
        #endregion

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The single wave follows the display settings one way: its mode and gate colours.
            Binding bindWaveMode = new Binding("SingleWaveMode") { Source = App.DisplaySetting, Mode = BindingMode.OneWay, Converter = new SingleWaveModeToInt() };
            singlewave_grid.SetBinding(SingeWaveStaff.WaveDisplyStyleProperty, bindWaveMode);
            Binding bindClrT = new Binding("ClrVoiceT") { Source = App.DisplaySetting, Mode = BindingMode.OneWay };
            singlewave_grid.SetBinding(MyBaseStaff.ClrVoiceTProperty, bindClrT);
            Binding bindClrA = new Binding("ClrVoiceA") { Source = App.DisplaySetting, Mode = BindingMode.OneWay };
            singlewave_grid.SetBinding(MyBaseStaff.ClrVoiceAProperty, bindClrA);
        }

        /// <summary>
        /// 文件打开后绑定剖面：偶数剖面的波形从右到左，与波列图（DrawImage）一致
        /// </summary>
        public void InitialzedListViewContext(int profile)
        {
            // profileIndex must be set before FillRows, which reads it to pick the profile.
            profileIndex = profile;
            singlewave_grid.RadialDirection = profile % 2 == 0 ? RadialDirection.RightToLeft : RadialDirection.leftToRight;
            // Clears any paste offered before this profile was bound.
            SetEnableCopy(-1, 0, 0);
            FillRows();
        }

        /// <summary>
        /// 重新读取剖面数据并选中 selectedIndex（绝对下标）所在的行
        /// </summary>
        public void RefreshGridView(int selectedIndex)
        {
            // With no open file nothing below runs, so the ruler and the single wave keep what
            // they showed.
            if (!FillRows())
            {
                return;
            }
            float interval = App.myAppFile.Machinepara.Interval;
            singlewave_grid.SampleInterval = interval;
            //时间标尺：0 到信号图的总时长
            selrelia_grid.GraduationBeg = 0;
            // Example: interval 0.5, 1000 valid samples and a 200-sample maximum delay give an end
            // of 600 and a step of 150.
            selrelia_grid.GraduationEnd = interval * (App.myAppFile.VaildSampleLen + App.myAppFile.GetMaxDelayTimeLength(profileIndex));
            selrelia_grid.GraduationStep = selrelia_grid.GraduationEnd / 4;
            //先设为-1再设定，信号图才按新数据重画（同 GridPicStaff.UpdateView）
            singlewave_grid.SelectedIndex = -1;
            // Turns the absolute index into a row; if it falls outside the table, SetCurSelect
            // changes nothing and the wave stays at -1.
            SetCurSelect(selectedIndex - _headIndex);
        }

        /// <summary>
        /// 选中一行（从导出范围开始算起），不产生 MySelectItemChanged
        /// </summary>
        public void SetCurSelect(int index)
        {
            // Rows out of range, including -1, leave both the list and the wave as they were.
            if (index < 0 || index >= listview.Items.Count)
            {
                return;
            }
            // The flag makes listview_SelectionChanged return early, so a selection made from
            // outside does not raise MySelectItemChanged again.
            _bSetBySelf = true;
            listview.SelectedIndex = index;
            _bSetBySelf = false;
            // The wave takes the absolute index, so the export start is added back.
            singlewave_grid.SelectedIndex = index + _headIndex;
        }

        /// <summary>
        /// 选中与 source 表格相同的行（多选时各表格删除同样的行），不产生 MySelectItemChanged
        /// </summary>
        public void SetCurSelectedRows(GridUnitStaff source)
        {
            // Rows are matched by Row number, since each table holds its own GridUnitItem objects;
            // rows past this table's length are skipped.
            _bSetBySelf = true;
            listview.SelectedItems.Clear();
            foreach (GridUnitItem item in source.listview.SelectedItems)
            {
                if (item.Row < listview.Items.Count)
                {
                    listview.SelectedItems.Add(listview.Items[item.Row]);
                }
            }
            _bSetBySelf = false;
            singlewave_grid.SelectedIndex = source.listview.SelectedIndex + _headIndex;
        }

        /// <summary>
        /// profile 为 -1 时取消粘贴，否则可从剖面 profile 粘贴 start 行起的 count 行
        /// </summary>
        public void SetEnableCopy(int profile, int start, int count)
        {
            // Paste stays enabled only while a source profile other than -1 is held.
            _copyProfile = profile;
            _copyStart = start;
            _copyCount = count;
            menuPaste.IsEnabled = profile != -1;
        }

        /// <summary>
        /// start 为所选的第一行（无选择为 -1），end 为所选的行数
        /// </summary>
        public void GetCurSelectedRanges(ref int start, ref int end)
        {
            // start becomes the smallest selected Row and end the count of selected rows, not a
            // last row; rows 7, 3 and 5 give start 3 and end 3.
            start = -1;
            end = listview.SelectedItems.Count;
            foreach (GridUnitItem item in listview.SelectedItems)
            {
                if (start == -1 || item.Row < start)
                {
                    start = item.Row;
                }
            }
        }

        /// <summary>
        /// 删除所选行：清空这些深度的数据，深度本身保留，各剖面的下标仍一一对应
        /// </summary>
        public void DoDeleteSelectedItems()
        {
            ProfileDataCollections pdc = App.myAppFile.GetProfileDataByIndex(profileIndex);
            if (pdc == null || listview.SelectedItems.Count == 0)
            {
                return;
            }
            // One snapshot of the whole profile, pushed between the begin and end markers before
            // any row changes, lets a single undo restore every cleared row.
            App.UndoOrRedo.UndoBeginOrEndPush(true);
            App.UndoOrRedo.UndoPushType(UndoOrRedoType.ProfileData, pdc);
            App.UndoOrRedo.UndoBeginOrEndPush(false);
            foreach (GridUnitItem item in listview.SelectedItems)
            {
                // Rows count from the export start; the profile lists are absolute.
                int i = item.Row + _headIndex;
                // Both lists are checked because the data element and the hole line are cleared
                // together.
                if (i < pdc.DataElementLst.Count && i < pdc.HoleLineLst.Count)
                {
                    pdc.DataElementLst[i].Empty();
                    // The depth stays in the lists, marked not valid, so GridUnitItem shows blanks
                    // and indices in every profile still match.
                    pdc.HoleLineLst[i].IsVaild = false;
                    // Each cleared depth has its eccentricity recomputed on its own.
                    App.myAppFile.UpdateSpeclDeepEccentrity(i);
                }
            }
            App.SetModifiedFlag(true);
            // Refills the rows from the file and selects the current depth again.
            RefreshGridView(App.myAppFile.SelectedIndex);
            RaiseEvent(new RoutedEventArgs(DatasChangedEvent));
        }

        /// <summary>
        /// 当前深度（App.myAppFile.SelectedIndex）的首波改变后，刷新该行
        /// </summary>
        public void RefreshSelectedContent()
        {
            // Only the row of the current depth is told to reread; rows outside this table are
            // ignored.
            int row = App.myAppFile.SelectedIndex - _headIndex;
            if (row >= 0 && row < listview.Items.Count)
            {
                ((GridUnitItem)listview.Items[row]).Refresh();
            }
        }

        /// <summary>
        /// 表格行：剖面在导出范围内的孔壁数据
        /// </summary>
        private bool FillRows()
        {
            // No open file: the old rows stay bound and callers stop.
            if (App.myAppFile == null || !App.myAppFile.IsOpenFile)
            {
                return false;
            }
            int tailIndex;
            // _headIndex is re-read on every fill, so later row-to-index conversions follow the
            // current export range.
            App.myAppFile.GetExportDepthRange(out _headIndex, out tailIndex);
            List<GridUnitItem> rows = new List<GridUnitItem>();
            ProfileDataCollections pdc = App.myAppFile.GetProfileDataByIndex(profileIndex);
            // When the profile is missing or the start lies outside its list, an empty list is
            // bound and the method still returns true.
            if (pdc != null && pdc.HoleLineLst != null && _headIndex >= 0 && _headIndex < pdc.HoleLineLst.Count)
            {
                // Depths are shown from the first depth of the range; a start of 12.50 and a depth
                // of 13.75 show as 1.25.
                float startDeep = pdc.HoleLineLst[_headIndex].DeepValue;
                // Stops at the range end or at the end of this profile's list, whichever comes
                // first.
                for (int i = _headIndex; i <= tailIndex && i < pdc.HoleLineLst.Count; i++)
                {
                    rows.Add(new GridUnitItem(i - _headIndex, pdc.HoleLineLst[i], startDeep));
                }
            }
            // Replacing ItemsSource changes the selection, and the flag keeps that from raising
            // MySelectItemChanged.
            _bSetBySelf = true;
            listview.ItemsSource = rows;
            _bSetBySelf = false;
            return true;
        }

        private void listview_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int row = listview.SelectedIndex;
            // row is -1 when the selection is cleared; no event is raised then.
            if (_bSetBySelf || row < 0)
            {
                return;
            }
            singlewave_grid.SelectedIndex = row + _headIndex;
            RaiseEvent(new RoutedPropertyChangedEventArgs<object>(row, listview.SelectedItem, MySelectItemChangedEvent));
        }

        private void listview_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            //只同步纵向滚动；OldValue 为其他表格要滚到的位置
            if (e.VerticalChange != 0)
            {
                // VerticalOffset goes in OldValue, VerticalChange in NewValue.
                RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.VerticalOffset, e.VerticalChange, ScrollBarPosChangedEvent));
            }
        }

        private void listview_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                RaiseEvent(new RoutedEventArgs(DoDeleteItemsEvent));
                // Marked handled so the key is not processed further.
                e.Handled = true;
            }
        }

        private void CopyMenuItem_Click(object sender, RoutedEventArgs e)
        {
            int start = -1, count = 0;
            GetCurSelectedRanges(ref start, ref count);
            // No selection means nothing is offered for pasting.
            if (count > 0)
            {
                RaiseEvent(new RoutedPropertyChangedEventArgs<object>(start, count, MyDataCopyEvent));
            }
        }

        /// <summary>
        /// 粘贴：复制源剖面同一深度的孔壁数据，再写回本剖面的波形数据
        /// </summary>
        private void PasteMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ProfileDataCollections src = App.myAppFile.GetProfileDataByIndex(_copyProfile);
            ProfileDataCollections dst = App.myAppFile.GetProfileDataByIndex(profileIndex);
            // Either profile missing ends the paste with no undo entry pushed.
            if (src == null || dst == null)
            {
                return;
            }
            App.UndoOrRedo.UndoBeginOrEndPush(true);
            App.UndoOrRedo.UndoPushType(UndoOrRedoType.ProfileData, dst);
            App.UndoOrRedo.UndoBeginOrEndPush(false);
            // Rows land at the same absolute depths they were copied from; start 3, export start
            // 10 and count 2 copy indices 13 and 14.
            for (int i = _copyStart + _headIndex; i < _copyStart + _headIndex + _copyCount; i++)
            {
                // Stops at the end of the shorter profile list.
                if (i >= src.HoleLineLst.Count || i >= dst.HoleLineLst.Count)
                {
                    break;
                }
                HoleLineData from = src.HoleLineLst[i];
                HoleLineData to = dst.HoleLineLst[i];
                // Only these four values are copied; the destination keeps its own depth and other
                // fields.
                to.HolelineT = from.HolelineT;
                to.HoleLineTA = from.HoleLineTA;
                to.HoleLineM = from.HoleLineM;
                to.Amplitude = from.Amplitude;
                // The destination depth is then brought up to date from the copied values with the
                // current sample interval.
                dst.UpdateHoleLineInfo(i, App.myAppFile.Machinepara.Interval, false);
                App.myAppFile.UpdateSpeclDeepEccentrity(i);
            }
            // A copy can be pasted once; paste is disabled afterwards.
            SetEnableCopy(-1, 0, 0);
            App.SetModifiedFlag(true);
            RefreshGridView(App.myAppFile.SelectedIndex);
            RaiseEvent(new RoutedEventArgs(DatasChangedEvent));
        }

        private void DeleteMenuItem_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(DoDeleteItemsEvent));
        }
    }

    /// <summary>
    /// 表格中的一行：一个深度的孔壁数据，深度从导出范围的开始算起；已删除（无效）的深度不显示数值
    /// </summary>
    public class GridUnitItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the file's own HoleLineData, so getters read live values; changes to it reach the
        /// table only through Refresh.
        /// </summary>
        private HoleLineData _data;
        private float _startDeep;

        public GridUnitItem(int row, HoleLineData data, float startDeep)
        {
            Row = row;
            _data = data;
            _startDeep = startDeep;
        }

        public int Row { get; private set; }

        /// <summary>
        /// Depth relative to the export start, two decimals.
        /// </summary>
        public string Deep { get { return (_data.DeepValue - _startDeep).ToString("0.00"); } }

        /// <summary>
        /// A depth marked not valid shows an empty cell instead of a number.
        /// </summary>
        public string HolelineT { get { return _data.IsVaild ? _data.HolelineT.ToString("0.0") : ""; } }

        public string HoleLineM { get { return _data.IsVaild ? _data.HoleLineM.ToString("0.0") : ""; } }

        public string Amplitude { get { return _data.IsVaild ? _data.Amplitude.ToString("0.0") : ""; } }

        public string MudVoiceSpeed { get { return _data.IsVaild ? _data.MudVoiceSpeed.ToString("0.000") : ""; } }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 数据改变后通知表格重读整行
        /// </summary>
        public void Refresh()
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                // An empty property name tells WPF bindings that every property of the row may
                // have changed.
                handler(this, new PropertyChangedEventArgs(string.Empty));
            }
        }
    }
}
