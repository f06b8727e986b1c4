/*
 * SKELETON (lead): compile surface only; the views issue fills it (and may give it a .xaml).
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace GarroRa
{
    public class GridUnitStaff : UserControl
    {
        public event RoutedEventHandler DatasChanged;
        public event RoutedPropertyChangedEventHandler<object> ScrollBarPosChanged;
        public event RoutedPropertyChangedEventHandler<object> MyDataCopy;
        public event RoutedPropertyChangedEventHandler<object> MySelectItemChanged;
        public event RoutedEventHandler DoDeleteItems;

        public ListView listview { get; set; }
        public SingeWaveStaff singlewave_grid { get; set; }
        public SelreliaStaff selrelia_grid { get; set; }
        public int profileIndex { get; set; }

        public void InitialzedListViewContext(int profile) { throw new NotImplementedException("skeleton"); }
        public void SetCurSelect(int index) { throw new NotImplementedException("skeleton"); }
        public void SetEnableCopy(int profile, int a, int b) { throw new NotImplementedException("skeleton"); }
        public void RefreshGridView(int selectedIndex) { throw new NotImplementedException("skeleton"); }
        public void GetCurSelectedRanges(ref int start, ref int end) { throw new NotImplementedException("skeleton"); }
        public void DoDeleteSelectedItems() { throw new NotImplementedException("skeleton"); }
        public void RefreshSelectedContent() { throw new NotImplementedException("skeleton"); }
    }
}
