/*
 * The wave-train view that the SwitchViewMode command shows in place of the grid view
 * (DisplaySetting.DeepShowMode WaveMode). One column per profile, held as a ProfilePicGroup: a time
 * ruler, the profile's single wave, its wave train (DeepDisplayStaff) and a second time ruler; the
 * same position picks the column, StaffNumber and profile index. A column shows only while its
 * profile's Show flag is set. A depth clicked in a wave train becomes the selection of every column
 * and of the file; a first arrival set on a single wave updates the profile's hole line and the
 * depth's eccentricity as the grid view does. After a file loads, HandleOpenFile binds the columns;
 * UpdateView redraws them with App.myAppFile.SelectedIndex as it stands.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace GarroRa
{
    /// <summary>
    /// DeepPicStaff.xaml 的交互逻辑
    /// </summary>
    public partial class DeepPicStaff : UserControl
    {
        private ProfilePicGroup[] _groups;
        private Grid[] _columns;

        public DeepPicStaff()
        {
            InitializeComponent();
            _columns = new Grid[] { column1, column2, column3, column4 };
            _groups = new ProfilePicGroup[]
            {
                new ProfilePicGroup() { upSelrelia = upSelrelia1, singleStaff = singleStaff1, deepStaff = deepStaff1, downSelrelia = downSelrelia1 },
                new ProfilePicGroup() { upSelrelia = upSelrelia2, singleStaff = singleStaff2, deepStaff = deepStaff2, downSelrelia = downSelrelia2 },
                new ProfilePicGroup() { upSelrelia = upSelrelia3, singleStaff = singleStaff3, deepStaff = deepStaff3, downSelrelia = downSelrelia3 },
                new ProfilePicGroup() { upSelrelia = upSelrelia4, singleStaff = singleStaff4, deepStaff = deepStaff4, downSelrelia = downSelrelia4 }
            };
            for (int i = 0; i < _groups.Length; ++i)
            {
                _groups[i].singleStaff.StaffNumber = i;
                _groups[i].deepStaff.StaffNumber = i;
                _groups[i].upSelrelia.StaffName = App.ProfileName[i];
                _groups[i].upSelrelia.StaffUnit = "us";
                _groups[i].deepStaff.SelectedIndexChanged += new RoutedPropertyChangedEventHandler<object>(OnSelectedIndexChanged);
                _groups[i].singleStaff.VoiceTChanged += new RoutedPropertyChangedEventHandler<object>(OnVoiceTChanged);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The single waves follow the display settings one way, as in the grid view.
            foreach (ProfilePicGroup group in _groups)
            {
                group.singleStaff.SetBinding(SingeWaveStaff.WaveDisplyStyleProperty,
                    new Binding("SingleWaveMode") { Source = App.DisplaySetting, Mode = BindingMode.OneWay, Converter = new SingleWaveModeToInt() });
                group.singleStaff.SetBinding(MyBaseStaff.ClrVoiceTProperty, new Binding("ClrVoiceT") { Source = App.DisplaySetting, Mode = BindingMode.OneWay });
                group.singleStaff.SetBinding(MyBaseStaff.ClrVoiceAProperty, new Binding("ClrVoiceA") { Source = App.DisplaySetting, Mode = BindingMode.OneWay });
            }
        }

        /// <summary>
        /// 文件打开后：偶数剖面的波形从右到左（与 DrawImage 的波列相同），标尺随之倒序
        /// </summary>
        public void HandleOpenFile()
        {
            for (int i = 0; i < _groups.Length; ++i)
            {
                bool bRightToLeft = i % 2 == 0;
                _groups[i].singleStaff.RadialDirection = bRightToLeft ? RadialDirection.RightToLeft : RadialDirection.leftToRight;
                _groups[i].upSelrelia.RulerValueOrientation = bRightToLeft ? RulerValueOrientation.Des : RulerValueOrientation.Asc;
                _groups[i].downSelrelia.RulerValueOrientation = _groups[i].upSelrelia.RulerValueOrientation;
            }
            UpdateView();
        }

        /// <summary>
        /// 重画各剖面：显示的剖面、时间标尺、信号图及波列图
        /// </summary>
        public void UpdateView()
        {
            if (App.myAppFile == null || !App.myAppFile.IsOpenFile)
            {
                return;
            }
            float interval = App.myAppFile.Machinepara.Interval;
            for (int i = 0; i < _groups.Length; ++i)
            {
                ProfileDataCollections pdc = App.myAppFile.GetProfileDataByIndex(i);
                _columns[i].Visibility = (pdc != null && pdc.Show) ? Visibility.Visible : Visibility.Collapsed;

                float totalTime = interval * (App.myAppFile.VaildSampleLen + App.myAppFile.GetMaxDelayTimeLength(i));
                foreach (SelreliaStaff ruler in new SelreliaStaff[] { _groups[i].upSelrelia, _groups[i].downSelrelia })
                {
                    ruler.GraduationBeg = 0;
                    ruler.GraduationEnd = totalTime;
                    ruler.GraduationStep = totalTime / 4;
                }

                _groups[i].singleStaff.SampleInterval = interval;
                //先设为-1再设定，信号图才按新数据重画（同 GridPicStaff.UpdateView）
                _groups[i].singleStaff.SelectedIndex = -1;
                _groups[i].singleStaff.SelectedIndex = App.myAppFile.SelectedIndex;
                _groups[i].deepStaff.SelectedIndex = App.myAppFile.SelectedIndex;
                _groups[i].deepStaff.UpdateView = true;
            }
        }

        //波列图上选择了深度
        private void OnSelectedIndexChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (e.NewValue == null)
            {
                return;
            }
            int index = (int)e.NewValue;
            App.myAppFile.SelectedIndex = index;
            foreach (ProfilePicGroup group in _groups)
            {
                if (group.deepStaff != sender)
                {
                    group.deepStaff.SelectedIndex = index;
                }
                group.singleStaff.SelectedIndex = index;
            }
            e.Handled = true;
        }

        //信号图上改变了首波
        private void OnVoiceTChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            SingeWaveStaff singlestaff = sender as SingeWaveStaff;
            ProfileDataCollections pdc = App.myAppFile.GetProfileDataByIndex(singlestaff.StaffNumber);
            if (pdc != null)
            {
                pdc.UpdateHoleLineInfo(App.myAppFile.SelectedIndex, App.myAppFile.Machinepara.Interval, true, false);
                App.myAppFile.UpdateSpeclDeepEccentrity(App.myAppFile.SelectedIndex);
            }
            //波列图上的声时轨迹随之重画
            _groups[singlestaff.StaffNumber].deepStaff.UpdateView = true;
            e.Handled = true;
        }
    }
}
