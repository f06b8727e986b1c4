/*
 * Keeps four profile tables (grid1 to grid4, positions 0 to 3) and two hole-shape plots
 * (holelinepic1 for profiles 0 and 1, holelinepic2 for profiles 2 and 3) in step. The constructor
 * subscribes to events from each table, its waveform and both plots. Each handler takes a change
 * from one child (selected row, scroll offset, copy range, delete, waveform mouse point, data
 * edit) and passes it to the others. The shared selection is held in App.myAppFile.SelectedIndex.
 * After a file loads, HandleOpenFile must bind the tables and plots before SwicthGrid and
 * UpdateView have data to show.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;

namespace GarroRa
{
    /// <summary>
    /// GridPicStaff.xaml 的交互逻辑
    /// </summary>
    public partial class GridPicStaff : UserControl
    {
        public GridPicStaff()
        {
            InitializeComponent();
            // The same position i picks the table, its waveform and its ruler, so position,
            // StaffNumber and profile index all match for one column.
            for (int i = 0; i < 4; ++i)
            {
                //设定信号图曲线
                SingeWaveStaff curveDisplayControl = GetSingleStaffByPos(i);
                if (curveDisplayControl != null)
                {
                    curveDisplayControl.MyMousePointChanged += new RoutedPropertyChangedEventHandler<object>(OnMyMousePointChanged);
                    curveDisplayControl.VoiceTChanged += new RoutedPropertyChangedEventHandler<object>(OnVoiceTChanged);
                    // StaffNumber is read later by OnMyMousePointChanged to pick same or mirrored
                    // X by parity, and by OnVoiceTChanged to find the profile data.
                    curveDisplayControl.StaffNumber = i;
                }

                SelreliaStaff unitControl = GetSelreliaStaffByPos(i);
                if (unitControl != null)
                {
                    // App.ProfileName is indexed 0 to 3 here, so it must hold at least four names
                    // when this control is built.
                    unitControl.StaffName = App.ProfileName[i];
                }

                //设定数据图
                GridUnitStaff gridUnitControl = GetGridUnitStaff(i);
                if (gridUnitControl != null)
                {
                    //用于重新计算
                    gridUnitControl.DatasChanged += new RoutedEventHandler(OnDatasChanged);
                    //用于同步滚动
                    gridUnitControl.ScrollBarPosChanged += new RoutedPropertyChangedEventHandler<object>(OnSrollBarPosChanged);
                    //复制事件
                    gridUnitControl.MyDataCopy += new RoutedPropertyChangedEventHandler<object>(OnHandleDataCopy);
                    //选中行事件
                    gridUnitControl.MySelectItemChanged += new RoutedPropertyChangedEventHandler<object>(OnMySelectItemChanged);
                    gridUnitControl.DoDeleteItems += new RoutedEventHandler(OnDeleteItems);
                }
            }

            //设定孔状图标尺
            holelinepic1.SetSelreliaStaffName(0, 1);
            // Each plot gets a fixed profile pair, which is why OnDatasChanged and OnVoiceTChanged
            // route profiles below 2 to holelinepic1 and the rest to holelinepic2.
            holelinepic2.SetSelreliaStaffName(2, 3);

            //设定孔状图选中行事件
            holelinepic1.holelinestaff1.SelectedIndexChanged += new RoutedPropertyChangedEventHandler<object>(OnSelectedIndexChanged);
            // Both plots share one handler, which tells them apart by sender.
            holelinepic2.holelinestaff1.SelectedIndexChanged += new RoutedPropertyChangedEventHandler<object>(OnSelectedIndexChanged);
        }

        /// <summary>
        /// Each table is bound to the profile whose index equals its position. The plots are bound
        /// to their pairs, and the saved layout is then applied without a refresh.
        /// </summary>
        public void HandleOpenFile()
        {
            grid1.InitialzedListViewContext(0);
            grid2.InitialzedListViewContext(1);
            grid3.InitialzedListViewContext(2);
            grid4.InitialzedListViewContext(3);

            holelinepic1.InitializedDataContext(0, 1);
            holelinepic2.InitializedDataContext(2, 3);
            // bRefresh is false, so UpdateView is not called here; the caller must refresh the
            // view if it needs it.
            SwicthGrid(App.DisplaySetting.ShowProfileNumI, false);
        }

        //数据表格中的行被选择
        private void OnMySelectItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            GridUnitStaff staff = sender as GridUnitStaff;
            // The row comes from e.OldValue, while e.NewValue is only tested for null. A missing
            // or non-integer OldValue would throw at the cast below.
            if (null == staff || e.NewValue == null)
            {
                return;
            }
            int iOld = (int)e.OldValue;
            for (int i = 0; i < 4; ++i)
            {
                GridUnitStaff gridUnitControl = GetGridUnitStaff(i);
                // The sender is skipped so its own selection is not set again.
                if (gridUnitControl != null && gridUnitControl != staff)//不为自己
                {
                    gridUnitControl.SetCurSelectedRows(staff);
                }
            }
            int exportShallow, exportDynamic;
            App.myAppFile.GetExportDepthRange(out exportShallow, out exportDynamic);
            // Table rows count from the start of the export depth range, while plots and the file
            // use absolute indices. For example, with row 5 and exportShallow 100, both plots and
            // the file get 105.
            holelinepic1.holelinestaff1.SelectedIndex = iOld + exportShallow;
            holelinepic2.holelinestaff1.SelectedIndex = iOld + exportShallow;

            //设定文件的选择索引
            App.myAppFile.SelectedIndex = iOld + exportShallow;
            e.Handled = true;
        }

        //孔状图的选择行被选择
        private void OnSelectedIndexChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            HoleLineStaff holeLineControl = sender as HoleLineStaff;
            if (null == holeLineControl)
            {
                return;
            }

            // The handler acts only when the index really changed and is not null. Setting the
            // other plot's SelectedIndex can raise this handler again with that plot as sender.
            if (e.NewValue != e.OldValue && e.NewValue != null)
            {
                if (holelinepic1.holelinestaff1 != holeLineControl)
                {
                    holelinepic1.holelinestaff1.SelectedIndex = (int)e.NewValue;
                }
                if (holelinepic2.holelinestaff1 != holeLineControl)
                {
                    holelinepic2.holelinestaff1.SelectedIndex = (int)e.NewValue;
                }
                //修改数据的索引，但不能产生事件递归重新进入这里
                int curSelectedIndex = (int)e.NewValue;

                int exportShallow, exportDynamic;
                App.myAppFile.GetExportDepthRange(out exportShallow, out exportDynamic);
                // Converts the absolute plot index back to a table row. For example, 105 with
                // exportShallow 100 gives row 5.
                curSelectedIndex = curSelectedIndex - exportShallow;
                for (int i = 0; i < 4; ++i)
                {
                    GridUnitStaff curgrid = GetGridUnitStaff(i);
                    if (curgrid != null)
                    {
                        // The grid selection is queued on the dispatcher, so it runs after this
                        // handler has returned rather than inside the current event.
                        curgrid.Dispatcher.BeginInvoke(new SelectedChangedByUserDelegate(curgrid.SetCurSelect), curSelectedIndex);
                    }
                }

                // The scroll offset is one less than the row when the row is above 0, so row 5
                // scrolls to offset 4 and row 0 stays at 0.
                if (curSelectedIndex > 0)
                {
                    --curSelectedIndex;
                }
                // -1 matches no position, so every visible table scrolls.
                ScrollListView((double)curSelectedIndex, -1);
                // The value stored is the absolute plot index (105 in the example), as
                // OnMySelectItemChanged stores it.
                App.myAppFile.SelectedIndex = (int)e.NewValue;
            }
            e.Handled = true;
            // Focus goes back to the plot that raised the event.
            holeLineControl.Focus();
        }

        /// <summary>
        /// ProfileNum 0 shows grid1 and grid2, each two columns wide, with holelinepic1 alone.
        /// ProfileNum 1 does the same with grid3, grid4 and holelinepic2. Any other value gives
        /// each table one column and shows both plots side by side.
        /// </summary>
        public void SwicthGrid(int ProfileNum, bool bRefresh = true)
        {
            //根据显示的数据Profile数目和具体的Profile.
            grid1.SetEnableCopy(-1, 0, 0);
            // A source of -1 with an empty range clears any pending copy target in every table
            // before the layout changes.
            grid2.SetEnableCopy(-1, 0, 0);
            grid3.SetEnableCopy(-1, 0, 0);
            grid4.SetEnableCopy(-1, 0, 0);
            //非管
            if (ProfileNum == 0)
            {
                //最外层网格
                grid3.Visibility = Visibility.Collapsed;
                grid4.Visibility = Visibility.Collapsed;
                if (grid1.Visibility != Visibility.Visible)
                {
                    grid1.Visibility = Visibility.Visible;
                }

                if (grid2.Visibility != Visibility.Visible)
                {
                    grid2.Visibility = Visibility.Visible;
                }
                //第一行的网格
                Grid.SetColumn(grid1, 0);
                // Column spans of 2 make each of the two shown tables fill half of the four-column
                // row.
                Grid.SetColumnSpan(grid1, 2);
                Grid.SetColumn(grid2, 2);
                Grid.SetColumnSpan(grid2, 2);

                //孔状图
                holelinepic2.Visibility = Visibility.Collapsed;
                if (holelinepic1.Visibility != Visibility.Visible)
                {
                    holelinepic1.Visibility = Visibility.Visible;
                }
                holelinepic1.ShowHoleLine(true, true);
                Grid.SetColumn(holelinepic1, 0);
                // The single plot spans both columns of the lower grid.
                Grid.SetColumnSpan(holelinepic1, 2);
            }
            else if (ProfileNum == 1)//管
            {
                grid1.Visibility = Visibility.Collapsed;
                grid2.Visibility = Visibility.Collapsed;
                if (grid3.Visibility != Visibility.Visible)
                {
                    grid3.Visibility = Visibility.Visible;
                }
                if (grid4.Visibility != Visibility.Visible)
                {
                    grid4.Visibility = Visibility.Visible;
                }
                //第一行的网格
                Grid.SetColumn(grid3, 0);
                Grid.SetColumnSpan(grid3, 2);
                Grid.SetColumn(grid4, 2);
                Grid.SetColumnSpan(grid4, 2);

                //孔状图
                holelinepic1.Visibility = Visibility.Collapsed;
                if (holelinepic2.Visibility != Visibility.Visible)
                {
                    holelinepic2.Visibility = Visibility.Visible;
                }
                holelinepic2.ShowHoleLine(true, true);
                Grid.SetColumn(holelinepic2, 0);
                Grid.SetColumnSpan(holelinepic2, 2);
            }
            else//比较或者内管和外管
            {
                // Table visibility by ProfileNum: 2 shows grid1 to grid3; 3 shows grid1, grid2 and
                // grid4; 4 shows grid1, grid3 and grid4; 5 shows grid2 to grid4; 6 shows all four.
                // Any other value reaching this branch, such as 7, hides all four tables.
                bool bGLGC = ProfileNum == 2 || ProfileNum == 3 || ProfileNum == 4 || ProfileNum == 6;
                bool bGLIC = ProfileNum == 2 || ProfileNum == 3 || ProfileNum == 5 || ProfileNum == 6;
                bool bILIC = ProfileNum == 2 || ProfileNum == 4 || ProfileNum == 5 || ProfileNum == 6;
                bool bOLOC = ProfileNum == 3 || ProfileNum == 4 || ProfileNum == 5 || ProfileNum == 6;
                //比较跟偏心带式显示器跟偏心内管一样
                if (App.myAppFile.Analysizeres.nTestShape == 0 && ProfileNum == 2)
                {
                    // With nTestShape 0 and ProfileNum 2, grid4 is also shown, so all four tables
                    // appear.
                    bOLOC = true;
                }

                // Visibility is assigned only when it differs from the wanted state, so a table
                // already in that state is left untouched.
                if (bGLGC && grid1.Visibility != Visibility.Visible)
                {
                    grid1.Visibility = Visibility.Visible;
                }
                else if (!bGLGC && grid1.Visibility == Visibility.Visible)
                {
                    grid1.Visibility = Visibility.Collapsed;
                }

                if (bGLIC && grid2.Visibility != Visibility.Visible)
                {
                    grid2.Visibility = Visibility.Visible;
                }
                else if (!bGLIC && grid2.Visibility == Visibility.Visible)
                {
                    grid2.Visibility = Visibility.Collapsed;
                }

                if (bILIC && grid3.Visibility != Visibility.Visible)
                {
                    grid3.Visibility = Visibility.Visible;
                }
                else if (!bILIC && grid3.Visibility == Visibility.Visible)
                {
                    grid3.Visibility = Visibility.Collapsed;
                }

                if (bOLOC && grid4.Visibility != Visibility.Visible)
                {
                    grid4.Visibility = Visibility.Visible;
                }
                else if (!bOLOC && grid4.Visibility == Visibility.Visible)
                {
                    grid4.Visibility = Visibility.Collapsed;
                }

                // Spans are reset to 1 because modes 0 and 1 leave them at 2.
                Grid.SetColumn(grid1, 0);
                Grid.SetColumnSpan(grid1, 1);
                Grid.SetColumn(grid2, 1);
                Grid.SetColumnSpan(grid2, 1);

                Grid.SetColumn(grid3, 2);
                Grid.SetColumnSpan(grid3, 1);
                Grid.SetColumn(grid4, 3);
                Grid.SetColumnSpan(grid4, 1);

                //孔状图
                if (holelinepic1.Visibility != Visibility.Visible)
                {
                    holelinepic1.Visibility = Visibility.Visible;
                }
                Grid.SetColumn(holelinepic1, 0);
                Grid.SetColumnSpan(holelinepic1, 1);
                // Each plot shows only the halves whose tables are visible: holelinepic1 covers
                // grid1 and grid2, and holelinepic2 covers grid3 and grid4.
                holelinepic1.ShowHoleLine(bGLGC, bGLIC);
                if (holelinepic2.Visibility != Visibility.Visible)
                {
                    holelinepic2.Visibility = Visibility.Visible;
                }
                Grid.SetColumn(holelinepic2, 1);
                Grid.SetColumnSpan(holelinepic2, 1);
                holelinepic2.ShowHoleLine(bILIC, bOLOC);
            }
            // Ruler units are set for the new mode before the layout pass.
            SetSelreliaStaffUnit(ProfileNum);
            // Forces a layout pass so the new columns and visibility are measured before
            // UpdateView redraws.
            this.UpdateLayout();
            if (bRefresh)
            {
                UpdateView(2);
            }
        }
        //得到相对位置的ListView控件
        private ListView GetListViewByPos(int pos_zero)
        {
            // Maps positions 0 to 3 to the tables' list views and returns null for any other
            // value. The scroll helpers loop only over 0 to 3, so they never receive null.
            switch (pos_zero)
            {
                case 0:
                    return grid1.listview;
                case 1:
                    return grid2.listview;
                case 2:
                    return grid3.listview;
                case 3:
                    return grid4.listview;
                default:
                    return null;
            }
        }
        //通过相对位置得到GridStaff控件
        private GridUnitStaff GetGridUnitStaff(int pos_zero)
        {
            switch (pos_zero)
            {
                case 0:
                    return grid1;
                case 1:
                    return grid2;
                case 2:
                    return grid3;
                case 3:
                    return grid4;
                default:
                    return null;
            }
        }
        //通过相对位置得到SignleStaff控件
        private SingeWaveStaff GetSingleStaffByPos(int pos_zero)
        {
            switch (pos_zero)
            {
                case 0:
                    return grid1.singlewave_grid;
                case 1:
                    return grid2.singlewave_grid;
                case 2:
                    return grid3.singlewave_grid;
                case 3:
                    return grid4.singlewave_grid;
                default:
                    return null;
            }
        }
        /// <summary>
        /// Returns the ruler inside the table at that position. SetSelreliaStaffUnit uses the result
        /// without a null check, so it passes only 0 to 3.
        /// </summary>
        private SelreliaStaff GetSelreliaStaffByPos(int pos_zero)
        {
            switch (pos_zero)
            {
                case 0:
                    return grid1.selrelia_grid;
                case 1:
                    return grid2.selrelia_grid;
                case 2:
                    return grid3.selrelia_grid;
                case 3:
                    return grid4.selrelia_grid;
                default:
                    return null;
            }
        }

        /// <summary>
        /// iType 0 refreshes only the tables, 1 only the plots, and 2 (the default) both. Each uses
        /// App.myAppFile.SelectedIndex as it stands.
        /// </summary>
        public void UpdateView(int iType = 2)
        {
            //仅仅更新信号信息
            if (iType == 0 || iType == 2)
            {
                // Every table gets the same stored index, whatever its visibility.
                grid1.RefreshGridView(App.myAppFile.SelectedIndex);
                grid2.RefreshGridView(App.myAppFile.SelectedIndex);
                grid3.RefreshGridView(App.myAppFile.SelectedIndex);
                grid4.RefreshGridView(App.myAppFile.SelectedIndex);
            }

            if (iType == 1 || iType == 2)
            {
                // The plots' depth span (m), depth step (mm) and radius range follow the open file.
                int exportShallow, exportDynamic;
                App.myAppFile.GetExportDepthRange(out exportShallow, out exportDynamic);
                foreach (HoleLineStaff staff in new HoleLineStaff[] { holelinepic1.holelinestaff1, holelinepic2.holelinestaff1 })
                {
                    staff.HoleDeep = (exportDynamic - exportShallow) * App.myAppFile.ShiftStep;
                    staff.HoleDeepStep = App.myAppFile.ShiftStep * 1000;
                    staff.RadiuValue = App.DisplaySetting.MaxRadiu;
                }
                //未知原因，为了更新孔状图和信号图，必须设定为-1，再设定为某个值，才进行刷新信号图和孔状位置
                holelinepic1.holelinestaff1.SelectedIndex = -1;
                holelinepic1.holelinestaff1.SelectedIndex = App.myAppFile.SelectedIndex;
                holelinepic2.holelinestaff1.SelectedIndex = -1;
                holelinepic2.holelinestaff1.SelectedIndex = App.myAppFile.SelectedIndex;
            }
        }

        //数据修改
        private void OnDatasChanged(object sender, RoutedEventArgs e)
        {
            //1.系数关系，分析结果，偏心度
            //2.通明或者孔状图的重画
            GridUnitStaff gridUnitControl = sender as GridUnitStaff;
            // Only the plot that holds the edited profile is flagged. The redraw itself is left to
            // the plot's UpdateView flag.
            if (gridUnitControl.profileIndex < 2)
            {
                holelinepic1.holelinestaff1.UpdateView = true;
            }
            else
            {
                holelinepic2.holelinestaff1.UpdateView = true;
            }
        }

        //内外管偏心关系确定完后
        public void SureGuanXie()
        {
            // Both plots are told, whatever the current layout.
            holelinepic1.SureGuanXie();
            holelinepic2.SureGuanXie();
        }

        //在信号图上按下
        private void OnMyMousePointChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            //信号图同步
            if (sender.GetType().ToString() == "GarroRa.SingeWaveStaff")
            {
                // Each other waveform gets the clicked X. Those with the same StaffNumber parity
                // get the same value, and the rest get the mirror SampleLen - X. For example, with
                // SampleLen 512 and X 100 from staff 0, staff 2 gets 100 and staffs 1 and 3 get
                // 412.
                if (e.NewValue == null)
                {
                    return;
                }
                SingeWaveStaff wavestaff = sender as SingeWaveStaff;
                if (wavestaff == null)
                {
                    return;
                }
                for (int i = 0; i < 4; ++i)
                {
                    SingeWaveStaff staff = GetSingleStaffByPos(i);
                    if (staff != null && staff.StaffNumber != wavestaff.StaffNumber)
                    {
                        if (staff.StaffNumber % 2 == wavestaff.StaffNumber % 2)
                        {
                            staff.CurMouseX = (int)e.NewValue;
                        }
                        else
                        {
                            staff.CurMouseX = App.myAppFile.Machinepara.SampleLen - (int)e.NewValue;
                        }
                        // The flag is set after CurMouseX so each receiving waveform can tell this
                        // value came from another staff.
                        staff.IsFromOtherStaff = 1;//设为干扰事件
                    }
                }
            }
            e.Handled = true;
        }

        //得到的值过程中有累积误差，可能表格中显示的行没有刚好处于居中，还需进一步处理
        private void OnSrollBarPosChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {

            GridUnitStaff gridStaff = sender as GridUnitStaff;
            // The offset applied to the other tables is e.OldValue.
            double old_value = (double)e.OldValue;
            double new_value = (double)e.NewValue;
            for (int i = 0; i < 4; ++i)
            {
                ListView listView = GetListViewByPos(i);
                // The sender's own list view and collapsed tables are skipped.
                if (listView.Equals(gridStaff.listview) == false && listView.Visibility == Visibility.Visible)
                {
                    // The ScrollViewer inside a ListView is reached through its automation peer.
                    // The Scroll pattern returns a ScrollViewerAutomationPeer whose Owner is that
                    // ScrollViewer. If any step yields null, that table is not scrolled.
                    ListViewAutomationPeer vPeer = new ListViewAutomationPeer(listView);
                    ScrollViewerAutomationPeer rPeer = null;
                    ScrollViewer targetScroll = null;
                    if (vPeer != null)
                    {
                        rPeer = vPeer.GetPattern(PatternInterface.Scroll) as ScrollViewerAutomationPeer;
                        if (rPeer != null)
                        {
                            targetScroll = rPeer.Owner as ScrollViewer;
                        }
                    }
                    if (rPeer != null && targetScroll != null)
                    {
                        targetScroll.ScrollToVerticalOffset(old_value);
                    }
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Moves every visible table except position NostaffNumber to the same vertical offset,
        /// through the same peer path as OnSrollBarPosChanged.
        /// </summary>
        private void ScrollListView(double Verticaloffset, int NostaffNumber)
        {
            for (int i = 0; i < 4; ++i)
            {
                if (i != NostaffNumber)
                {
                    ListView listView = GetListViewByPos(i);
                    if (listView.Visibility == Visibility.Visible)
                    {
                        ListViewAutomationPeer vPeer = new ListViewAutomationPeer(listView);
                        ScrollViewerAutomationPeer rPeer = null;
                        ScrollViewer targetScroll = null;
                        if (vPeer != null)
                        {
                            rPeer = vPeer.GetPattern(PatternInterface.Scroll) as ScrollViewerAutomationPeer;
                            if (rPeer != null)
                            {
                                targetScroll = rPeer.Owner as ScrollViewer;
                            }
                        }
                        if (rPeer != null && targetScroll != null)
                        {
                            targetScroll.ScrollToVerticalOffset(Verticaloffset);
                        }
                    }
                }
            }
        }

        #region 设定相应单位
        /// <summary>
        /// Modes 0 and 2 put "us" on the ruler of table 0 and "mm" on holelinepic1's ruler. All
        /// other modes put "us" on table 2 and "mm" on holelinepic2. The counterpart rulers are
        /// cleared to empty strings.
        /// </summary>
        private void SetSelreliaStaffUnit(int showType)
        {
            if (showType == 0 || showType == 2)
            {
                GetSelreliaStaffByPos(0).StaffUnit = "us";
                GetSelreliaStaffByPos(2).StaffUnit = "";
                holelinepic1.selrelia1.StaffUnit = "mm";
                holelinepic2.selrelia1.StaffUnit = "";
            }
            else
            {
                GetSelreliaStaffByPos(2).StaffUnit = "us";
                GetSelreliaStaffByPos(1).StaffUnit = "";
                holelinepic1.selrelia1.StaffUnit = "";
                holelinepic2.selrelia1.StaffUnit = "mm";
            }
        }
        #endregion

        // 数据被复制
        private void OnHandleDataCopy(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            GridUnitStaff gsender = sender as GridUnitStaff;
            // The copy event packs the start row into e.OldValue and the row count into
            // e.NewValue. For example, grid2 copying rows 10 to 14 sends (10, 5).
            int startIndex = (int)e.OldValue;
            int count = (int)e.NewValue;
            // A visible table showing a different profile receives the sender's profile index as
            // the copy source, for example grid1 gets (1, 10, 5). The sender and hidden tables get
            // -1 with the same range.
            if (grid1.Visibility == Visibility.Visible && grid1.profileIndex != gsender.profileIndex)
            {
                grid1.SetEnableCopy(gsender.profileIndex, startIndex, count);
            }
            else
            {
                grid1.SetEnableCopy(-1, startIndex, count);
            }

            if (grid2.Visibility == Visibility.Visible && grid2.profileIndex != gsender.profileIndex)
            {
                grid2.SetEnableCopy(gsender.profileIndex, startIndex, count);
            }
            else
            {
                grid2.SetEnableCopy(-1, startIndex, count);
            }

            if (grid3.Visibility == Visibility.Visible && grid3.profileIndex != gsender.profileIndex)
            {
                grid3.SetEnableCopy(gsender.profileIndex, startIndex, count);
            }
            else
            {
                grid3.SetEnableCopy(-1, startIndex, count);
            }

            if (grid4.Visibility == Visibility.Visible && grid4.profileIndex != gsender.profileIndex)
            {
                grid4.SetEnableCopy(gsender.profileIndex, startIndex, count);
            }
            else
            {
                grid4.SetEnableCopy(-1, startIndex, count);
            }
        }

        //删除事件
        private void OnDeleteItems(object sender, RoutedEventArgs e)
        {
            GridUnitStaff staff = sender as GridUnitStaff;
            if (staff == null)
            {
                return;
            }

            int startRow = -1;
            int endRow = 0;
            // GetCurSelectedRanges fills startRow and endRow for the sender's selection. endRow is
            // then compared with 1 to decide whether to ask the question.
            staff.GetCurSelectedRanges(ref startRow, ref endRow);
            bool bCurProfile = true;
            // The question is asked only when endRow is above 1. Answering OK limits the delete to
            // the sender's profile.
            if (endRow > 1)
            {
                string szInfo = CLanguageHelper.FromResourceDictionary("ViewActionMessage.OnlyDeleteCurrentProfile");
                bCurProfile = IxremexMessageBoxResult.Result_Ok == ShareElement.ShowQuesitionMessage(szInfo);
            }
            // When endRow is 1 or less, bCurProfile stays true, so the multi-profile branch is
            // reached only with endRow above 1.
            if (bCurProfile)
            {
                staff.DoDeleteSelectedItems();
            }
            else
            {
                int otherStartRow = -1;
                int otherEndRow = 0;
                //删除四个Profile
                for (int i = 0; i < 4; ++i)
                {
                    GridUnitStaff gridUnitControl = GetGridUnitStaff(i);
                    if (gridUnitControl != null)
                    {
                        gridUnitControl.GetCurSelectedRanges(ref otherStartRow, ref otherEndRow);
                        if ((endRow == 1 && otherEndRow == 1) || otherEndRow > 1)
                        {
                            gridUnitControl.DoDeleteSelectedItems();
                        }
                    }
                }
            }
        }

        private void OnVoiceTChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            SingeWaveStaff singlestaff = sender as SingeWaveStaff;
            // Focus moves to this control before the profile data is recalculated.
            this.Focus();
            int profileindex = singlestaff.StaffNumber;
            // StaffNumber selects the profile data, so the waveform's position must match its
            // profile index.
            ProfileDataCollections pdc = App.myAppFile.GetProfileDataByIndex(singlestaff.StaffNumber);
            if (pdc != null)
            {
                // Recalculates the hole-line values at the shared selected index using the machine
                // interval. The eccentricity at that depth is then recalculated, so the order
                // matters.
                pdc.UpdateHoleLineInfo(App.myAppFile.SelectedIndex, App.myAppFile.Machinepara.Interval, true, false);
                App.myAppFile.UpdateSpeclDeepEccentrity(App.myAppFile.SelectedIndex);
            }

            //内管深度变化
            GridUnitStaff gridStaff = GetGridUnitStaff(profileindex);
            if (gridStaff != null)
            {
                // Only the row of the changed profile's table is refreshed.
                gridStaff.RefreshSelectedContent();
            }


            // The plot that holds the changed profile is flagged for redraw, following the same
            // pair split as OnDatasChanged.
            if (profileindex < 2)
            {
                holelinepic1.holelinestaff1.UpdateView = true;
            }
            else
            {
                holelinepic2.holelinestaff1.UpdateView = true;
            }
        }
    }
}
