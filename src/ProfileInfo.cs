/*
 * Holds the profile panel's values for binding. Distance, PileNum, TestDeep and DeepAdjsut raise
 * PropertyChanged with their own names, so bound text boxes refresh. ProfileCount and ProfileNumI
 * raise nothing, so the view does not see their changes.
 */
using System.ComponentModel;

namespace GarroRa
{
    /// <summary>
    /// 剖面信息面板的数据（绑定到界面上的文本框）
    /// </summary>
    public class ProfileInfo : INotifyPropertyChanged
    {
        private float _distance;
        private string _pileNum;
        private float _testDeep;
        private float _deepAdjsut;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>测距</summary>
        public float Distance
        {
            get { return _distance; }
            set { _distance = value; OnPropertyChanged("Distance"); }
        }

        /// <summary>桩号</summary>
        public string PileNum
        {
            get { return _pileNum; }
            set { _pileNum = value; OnPropertyChanged("PileNum"); }
        }

        /// <summary>测试深度</summary>
        public float TestDeep
        {
            get { return _testDeep; }
            set { _testDeep = value; OnPropertyChanged("TestDeep"); }
        }

        /// <summary>深度修正</summary>
        public float DeepAdjsut
        {
            get { return _deepAdjsut; }
            set { _deepAdjsut = value; OnPropertyChanged("DeepAdjsut"); }
        }

        /// <summary>剖面个数</summary>
        public int ProfileCount { get; set; }

        /// <summary>当前剖面序号</summary>
        public int ProfileNumI { get; set; }

        private void OnPropertyChanged(string name)
        {
            // With no subscriber nothing happens; the name passed must match the property name
            // exactly, spelling included.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
