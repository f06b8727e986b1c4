/*
 * Base WPF control for a staff view that holds selection, depth and colour settings as dependency
 * properties and turns their changes into batched, dispatcher-queued redraws. Each property
 * registered with CRefreshStaffMetadata carries a refresh option. OnPropertyChanged hands that
 * metadata to RefreshStaff, which sets one of three dirty flags and queues DrawWriteableBitmap
 * only if that flag was clear. The virtual DrawWriteableBitmap clears the flags, resets UpdateView
 * and ends the left-press state, so later changes can queue a new redraw. Size changes skip the
 * flags and queue a partial redraw each time.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GarroRa
{
    /// <summary>
    /// DataTrackerStaff的详细基类
    /// </summary>
    public class MyBaseStaff : System.Windows.Controls.Control
    {
        //成员变量
        protected bool _isleftpressed;
        /// <summary>
        /// Pending-redraw flags, indexed 0 for OnlyInvalidate, 1 for OverrideAll and 2 for
        /// OverridePart; null until OnInitialized runs.
        /// </summary>
        protected bool[] _bIsMetaDataStatusDirtys;
        protected RefreshStaffMetadataOptions _lastOptions;
        /// <summary>
        /// Depth record for the current SelectedIndex on the current StaffNumber, reloaded from the
        /// open file each time SelectedIndex changes.
        /// </summary>
        protected DataElement CurrentSelDeep;
        protected object _signalLock;

        /// <summary>
        /// Defaults to -1; a change reloads CurrentSelDeep and queues a partial redraw through its
        /// OverridePart metadata.
        /// </summary>
        public int SelectedIndex {
            get {return (int)GetValue(SelectedIndexProperty);}
            set { SetValue(SelectedIndexProperty, value); }
        }
        public float HoleDeep {
            get {return (float)GetValue(HoleDeepProperty);}
            set { SetValue(HoleDeepProperty, value); }
        }
        public float HoleDeepStep {
            get {return (float)GetValue(HoleDeepStepProperty);}
            set { SetValue(HoleDeepStepProperty, value); }
        }
        /// <summary>
        /// Setting this to true queues a full (OverrideAll) redraw; the redraw sets it back to
        /// false, and that change is ignored, so setting true again asks for another full redraw.
        /// </summary>
        public bool UpdateView {
            get {return (bool)GetValue(UpdateViewProperty);}
            set { SetValue(UpdateViewProperty, value); }
        }
        public int StaffNumber {
            get {return (int)GetValue(StaffNumberProperty);}
            set { SetValue(StaffNumberProperty, value); }
        }
        public Color ClrVoiceT {
            get {return (Color)GetValue(ClrVoiceTProperty);}
            set { SetValue(ClrVoiceTProperty, value); }
        }
        public Color ClrVoiceA {
            get {return (Color)GetValue(ClrVoiceAProperty);}
            set { SetValue(ClrVoiceAProperty, value); }
        }

        //依赖属性
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(MyBaseStaff), 
            new CRefreshStaffMetadata(-1, RefreshStaffMetadataOptions.OverridePart, new PropertyChangedCallback(OnUpdateSelectedIndex)));
        /// <summary>
        /// HoleDeep and HoleDeepStep use plain UIPropertyMetadata, so RefreshStaff finds no
        /// CRefreshStaffMetadata and changing them queues no redraw by itself.
        /// </summary>
        public static readonly DependencyProperty HoleDeepProperty = DependencyProperty.Register("HoleDeep", typeof(float), typeof(MyBaseStaff), 
            new UIPropertyMetadata(20.0f));
        public static readonly DependencyProperty HoleDeepStepProperty = DependencyProperty.Register("HoleDeepStep", typeof(float), typeof(MyBaseStaff), 
            new UIPropertyMetadata(20.0f));
      
        //需要采取固定刷新动作的属性
        public static readonly DependencyProperty UpdateViewProperty = DependencyProperty.Register("UpdateView", typeof(bool), typeof(MyBaseStaff),
            new CRefreshStaffMetadata(false, RefreshStaffMetadataOptions.OverrideAll));
        /// <summary>
        /// Defaults to -1 and queues no redraw; it is the first argument when CurrentSelDeep is
        /// looked up.
        /// </summary>
        public static readonly DependencyProperty StaffNumberProperty = DependencyProperty.Register("StaffNumber", typeof(int), typeof(MyBaseStaff), 
            new UIPropertyMetadata(-1));
        /// <summary>
        /// Both voice colours trigger a partial redraw. For example, changing ClrVoiceT then
        /// ClrVoiceA before the redraw runs sets flag 2 once, so only one redraw is queued.
        /// </summary>
        public static readonly DependencyProperty ClrVoiceTProperty = DependencyProperty.Register("ClrVoiceT", typeof(Color), typeof(MyBaseStaff), 
            new CRefreshStaffMetadata(Colors.Red, RefreshStaffMetadataOptions.OverridePart));
        public static readonly DependencyProperty ClrVoiceAProperty = DependencyProperty.Register("ClrVoiceA", typeof(Color), typeof(MyBaseStaff), 
            new CRefreshStaffMetadata(Colors.Blue, RefreshStaffMetadataOptions.OverridePart));


        //事件
        public event RoutedPropertyChangedEventHandler<object> MyMousePointChanged
        {
            add { AddHandler(MyMousePointChangedEvent, value); }
            remove { RemoveHandler(MyMousePointChangedEvent, value); }

        }
        public static readonly RoutedEvent MyMousePointChangedEvent = EventManager.RegisterRoutedEvent("MyMousePointChanged", 
            RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(DeepDisplayStaff));

        public event RoutedPropertyChangedEventHandler<object> SelectedIndexChanged
        {
            add { AddHandler(SelectedIndexChangedEvent, value); }
            remove { RemoveHandler(SelectedIndexChangedEvent, value); }
        }
        public static readonly RoutedEvent SelectedIndexChangedEvent = EventManager.RegisterRoutedEvent("SelectedIndexChanged",
            RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(DeepDisplayStaff));

        /// <summary>
        /// Raises the bubbling mouse-point event with whatever old and new values the caller
        /// supplies; nothing here checks that they differ.
        /// </summary>
        public void OnMyMousePointChanged(object oldValue, object newValue)
        {
            RoutedPropertyChangedEventArgs<Object> args = new RoutedPropertyChangedEventArgs<Object>(oldValue, newValue, MyMousePointChangedEvent);
            RaiseEvent(args);
        }

        /// <summary>
        /// Raises SelectedIndexChanged only while _isleftpressed is set, so selection changes made
        /// in code after a redraw has cleared that state stay silent.
        /// </summary>
        private static void OnUpdateSelectedIndex(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MyBaseStaff ctl = d as MyBaseStaff;
            if (e.NewValue!=e.OldValue && ctl._isleftpressed)
                ctl.OnSelectedIndexChanged(e.OldValue, e.NewValue);
        }
        public void OnSelectedIndexChanged(object oldValue, object newValue)
        {
            RoutedPropertyChangedEventArgs<Object> args = new RoutedPropertyChangedEventArgs<Object>(oldValue, newValue, SelectedIndexChangedEvent);
            RaiseEvent(args);
        }

        /// <summary>
        /// Builds label text in the zh-cn culture, Microsoft YaHei at size 10, in black; the caller
        /// chooses only the text and flow direction.
        /// </summary>
        protected FormattedText GetFormattedText(string text, FlowDirection flowd = FlowDirection.LeftToRight)
        {
            return new FormattedText(text, System.Globalization.CultureInfo.GetCultureInfo("zh-cn"), flowd,
                                        new Typeface("Microsoft YaHei"), 10.0, Brushes.Black);
        }

        //是否能绘制
        protected bool IsDrawVaild()
        {
            // True only when the application has a file object and that file is open.
            return (App.myAppFile != null && App.myAppFile.IsOpenFile);
        }

        /// <summary>
        /// Draws one open path through the points in order, starting at the first point.
        /// </summary>
        protected void DrawPolyLine(Point[] pts, int nPtLen, DrawingContext drawingcontext, Pen pen)
        {
            if (null == pts) return;

            PathFigure pathFigure = new PathFigure();
            pathFigure.StartPoint = pts[0];
            PolyLineSegment pLine = new PolyLineSegment(pts, true);
            pathFigure.Segments.Add(pLine);
            PathGeometry pathGeometry = new PathGeometry();
            pathGeometry.Figures.Add(pathFigure);
            // The transparent fill leaves any enclosed area invisible, so only the pen stroke
            // shows.
            drawingcontext.DrawGeometry(Brushes.Transparent, pen, pathGeometry);
            pLine = null;
            pathGeometry = null;
            pathFigure = null;
        }

        private int _isFromOtherStaff;
        public int IsFromOtherStaff
        {
            get { return _isFromOtherStaff; }
            set { _isFromOtherStaff = value; }
        }
        /// <summary>
        /// Until this runs, the flag array is null, so RefreshStaff and ClearMetaDataStatus return
        /// at once and property changes queue no flag-based redraw.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            _bIsMetaDataStatusDirtys = new bool[3];
            _signalLock = new object();
        }
        /// <summary>
        /// 更新属性
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.NewValue == e.OldValue) return;

            if (e.Property.Name == "ActualWidth" || e.Property.Name == "ActualHeight")
            {
                // Layout size changes always queue a partial redraw, even when one is already
                // pending, because they bypass the dirty flags.
                this.Dispatcher.BeginInvoke(new RefreshStaffOptionsChangedHandler(DrawWriteableBitmap), RefreshStaffMetadataOptions.OverridePart);
                return;
            }

            //强制刷新显示
            if (e.Property.Name == "UpdateView" && !(bool)UpdateView)
                return;

            // Must run before RefreshStaff so the queued redraw sees the new depth record.
            if (e.Property.Name == "SelectedIndex")
                CurrentSelDeep = App.myAppFile.GetDepthData(StaffNumber, SelectedIndex);

            //刷新状态RefreshStaffMetadataOptions.OnlyInvalidate由DataTrackerView自己控制
            RefreshStaff(e.Property.GetMetadata(typeof(MyBaseStaff)));
        }

        /// <summary>
        /// Queues at most one redraw per option kind until DrawWriteableBitmap clears the flags.
        /// Metadata that is not CRefreshStaffMetadata does nothing.
        /// </summary>
        protected void RefreshStaff(PropertyMetadata propertymetadata)
        {
            CRefreshStaffMetadata metadata = propertymetadata as CRefreshStaffMetadata;
            if (null == metadata || null == this._bIsMetaDataStatusDirtys) return;

            bool flag = false;
            // Options are tested in order OnlyInvalidate, OverrideAll, OverridePart, and only the
            // first matching branch runs. An OverrideAll change while flag 1 is set queues
            // nothing, even if flag 2 is clear, unless its options also include OverridePart.
            if (metadata.Options.HasFlag(RefreshStaffMetadataOptions.OnlyInvalidate) && !_bIsMetaDataStatusDirtys[0])
            {
                this._bIsMetaDataStatusDirtys[0] = true;
                flag = true;
            }
           else if (metadata.Options.HasFlag(RefreshStaffMetadataOptions.OverrideAll) && !_bIsMetaDataStatusDirtys[1])
            {
                this._bIsMetaDataStatusDirtys[1] = true;
                flag = true;
            }
            else if (metadata.Options.HasFlag(RefreshStaffMetadataOptions.OverridePart) && !_bIsMetaDataStatusDirtys[2])
            {
                this._bIsMetaDataStatusDirtys[2] = true;
                flag = true;
           }

            if (flag)
            {
               // The full option set of the triggering property reaches the redraw, not just the
               // flag that was marked.
               this.Dispatcher.BeginInvoke(new RefreshStaffOptionsChangedHandler(DrawWriteableBitmap), metadata.Options);
            }
        }
        protected void ClearMetaDataStatus()
        {
            if (null == _bIsMetaDataStatusDirtys) return;

            _bIsMetaDataStatusDirtys[0] = false;
            this._bIsMetaDataStatusDirtys[1] = false;
            this._bIsMetaDataStatusDirtys[2] = false;
        }

        /// <summary>
        /// 重绘
        /// </summary>
        public virtual void DrawWriteableBitmap(RefreshStaffMetadataOptions option)
        {
            // Clearing first lets changes made during this redraw queue a fresh one. An override
            // that skips this base method leaves the flags set and blocks later flag-based
            // redraws.
            ClearMetaDataStatus();
            // The guard avoids a needless change when the value is already false, and the change
            // to false returns early in OnPropertyChanged.
            if (UpdateView) UpdateView = false;
            // Ends the press state, so further SelectedIndex changes raise no event until it is
            // set again.
            _isleftpressed = false;
        }

        protected static bool _isOverrideSize = false;
    }
}
