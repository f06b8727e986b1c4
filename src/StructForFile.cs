/*
 * Holds records read from device data: a file header, an upload parameter block decoded from a
 * fixed 112-byte layout, and the measurements of one sampled cross-section.
 */
using System;
using System.Text;
using System.Windows;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using System.Drawing.Imaging;
namespace GarroRa
{
    public struct APTFileHeader
    {
        public string companyflag { get; set; }//公司标志
        public string machinetype { get; set; }//设备类型
        public string fileversion { get; set; }//文件版本
        public string machinedate { get; set; }//机器日期
        public string org_machinetype { get; set; }// org_machinetype
        public override string ToString()
        {
            // machinetype is left out of the joined text, and a null part adds nothing between its
            // dashes.
            return companyflag + "-" + org_machinetype + "-" + fileversion + "-" + machinedate;
        }
    }
    /// <summary>
    /// 上传
    /// </summary>
    public class UpLoadPara
    {
        public UpLoadPara()
        {
        }

        /// <summary>
        /// 数据
        /// </summary>
        public void Initialized(byte[] bytes)
        {
            // A shorter buffer leaves every field unchanged, so strings stay null and numbers stay
            // 0 on a new instance.
            if (Buffer.ByteLength(bytes) < 112)
                return;

            //设置设备文件参数
            _longitude = BitConverter.ToSingle(bytes, 0);
            _latitude = BitConverter.ToSingle(bytes, 4);

            _machinenum = Encoding.UTF8.GetString(bytes,8, 40);//MachineNum
            // Text shorter than its field is padded with NUL bytes, which are trimmed so only the
            // text remains.
            _machinenum = _machinenum.TrimEnd(new char[]{'\0'});//缺省'\0'
            _serialnum = Encoding.UTF8.GetString(bytes, 48, 40);//serialnum
            _serialnum = _serialnum.TrimEnd(new char[] { '\0' });//缺省'\0'
            _IP = Encoding.UTF8.GetString(bytes, 88, 20);//IP
            _IP = _IP.TrimEnd(new char[] { '\0' });//缺省'\0'
            // BitConverter reads in machine byte order, the same order the MyBitConvert writers
            // use.
            _portnum = BitConverter.ToInt32(bytes, 108);//PortNum
        }

        //需要上传的参数
        private float _longitude;//经度
        private float _latitude;//纬度
        private string _machinenum;//机器编号
        private string _serialnum;//终端序列号
        private string _IP;//IP
        private int _portnum;//端口号号

        public float Longitude
        {
            get { return _longitude; }
            set { _longitude = value; }
        }

        public float Latitude
        {
            get { return _latitude; }
            set { _latitude = value; }
        }

        public string MachineNum
        {
            get { return _machinenum; }
            set { _machinenum = value; }
        }

        public string SerialNum
        {
            get { return _serialnum; }
            set { _serialnum = value; }
        }
        public string IP
        {
            get { return _IP; }
            set { _IP = value; }
        }
        public int PortNum
        {
            get { return _portnum; }
            set { _portnum = value; }
        }
    }

    /// <summary>
    /// 一次截面数据
    /// </summary>
    public class CSampleCrossSectionInfo
    {
        public CSampleCrossSectionInfo()
        {
            // Measurements start at 0.0 and both indices at -1, a value that differs from any
            // non-negative array index.
            m_dMaxDiameter = 0.0;
            m_dMinDiameter = 0.0;
            m_dAvgDiameter = 0.0;
            m_dMaxEccentricity = 0.0;
            m_dMaxVerticalDegree = 0.0;
            m_nStartIndex = -1;
            m_nEndIndex = -1;
        }

        /// <summary>
        /// Copies all seven values; they are doubles and ints, so the copy shares nothing with the
        /// source.
        /// </summary>
        public CSampleCrossSectionInfo(CSampleCrossSectionInfo others)
        {
            m_dMaxDiameter = others.m_dMaxDiameter;
            m_dMinDiameter = others.m_dMinDiameter;
            m_dAvgDiameter = others.m_dAvgDiameter;
            m_dMaxEccentricity = others.m_dMaxEccentricity;
            m_dMaxVerticalDegree = others.m_dMaxVerticalDegree;
            m_nStartIndex = others.m_nStartIndex;
            m_nEndIndex = others.m_nEndIndex;
        }

        /// <summary>
        /// 该界面内最大井径
        /// </summary>
        public double m_dMaxDiameter { get; set; }

        /// <summary>
        /// 该界面内最小井径
        /// </summary>
        public double m_dMinDiameter { get; set; }

        /// <summary>
        /// 该截面内平均井径
        /// </summary>
        public double m_dAvgDiameter { get; set; }

        /// <summary>
        /// 该界面内最大偏心度
        /// </summary>
        public double m_dMaxEccentricity { get; set; }

        /// <summary>
        /// 该界面内最大垂直度
        /// </summary>
        public double m_dMaxVerticalDegree { get; set; }

        /// <summary>
        /// 该界面开始位置
        /// </summary>
        public int m_nStartIndex { get; set; }

        /// <summary>
        /// 该界面结束位置
        /// </summary>
        public int m_nEndIndex { get; set; }
    }
}
