/*
 * Holds one probe channel's settings and converts them to and from an 18-byte block. Byte 0 is the
 * channel number and byte 1 the on/off status, bytes 2–5 and 6–9 hold the center distance and gain
 * as Int32, and bytes 10–13 and 14–17 hold the delay and time zero as Single. The byte constructor
 * and Initialized read the block with BitConverter from offset 0 of their array. GetBytes writes
 * the block at any offset of a larger buffer, which is how ChannelParameters places each channel
 * after its header. Hole depth and the two filter values exist only in memory and never enter the
 * block.
 */
using System;

namespace GarroRa
{
    /// <summary>
    /// 通道参数
    /// </summary>
    public class ChannelPara
    {
        const int _segmentlength = 18;//参数占据18个字节
        private byte _chnnnum;          //通道序列号,0-n,和原始数据对应。写死在哪个通道就是哪个通道
        private byte _chnnstatus;       //通道状态，0：关；1：开
        private int _centerdistance;    //两换能器中心距离
        private int _gainamplitude;     //增益幅度
        private float _delaytime;       //延时
        private float _timezero;        //时间零点
        /// <summary>
        /// 虚成员:孔深//不存
        /// </summary>
        private float _holeDeep=40f;
        /// <summary>
        /// 虚成员:低通//不存
        /// </summary>
        private float _highfilter=1000;
        /// <summary>
        /// 虚成员：高通//不存
        /// </summary>
        private float _lowfilter= 20000;

        /// <summary>
        /// 通道参数构造
        /// </summary>
        public ChannelPara()
        {
            // These defaults apply only here; the byte constructor does not chain to this one.
            _chnnnum = 255;
            _chnnstatus = 0;
            _centerdistance = 1300;
            _gainamplitude = 1;
            _delaytime = 100;
            _timezero = 0;
        }
        /// <summary>
        /// 通道参数赋值构造
        /// </summary>
        /// <param name="bytes"></param>
        public ChannelPara(byte[] bytes)
        {
            // A null array throws ArgumentNullException. An array shorter than 18 bytes returns
            // early and leaves the serialized fields at zero rather than the defaults above.
            if (Buffer.ByteLength(bytes) < _segmentlength)
            {
                return;
            }

            _chnnnum = bytes[0];
            _chnnstatus = bytes[1];
            _centerdistance = BitConverter.ToInt32(bytes, 2);
            _gainamplitude = BitConverter.ToInt32(bytes, 6);
            _delaytime = BitConverter.ToSingle(bytes, 10);
            _timezero = BitConverter.ToSingle(bytes, 14);
        }
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="bytes"></param>
        public void Initialized(byte[] bytes)
        {
            // Unlike the constructor, a short array here leaves the current values as they were.
            if (Buffer.ByteLength(bytes) < _segmentlength)
            {
                return;
            }

            _chnnnum = bytes[0];
            _chnnstatus = bytes[1];
            _centerdistance = BitConverter.ToInt32(bytes, 2);
            _gainamplitude = BitConverter.ToInt32(bytes, 6);
            _delaytime = BitConverter.ToSingle(bytes, 10);
            _timezero = BitConverter.ToSingle(bytes, 14);
        }
        /// <summary>
        /// 获取字节集
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public int GetBytes(ref byte[] bytes, int startIndex)
        {
            // Returns 0 and writes nothing when the block would run past the buffer end; otherwise
            // clears and fills bytes startIndex to startIndex+17 and returns 18.
            if (Buffer.ByteLength(bytes) < (startIndex + _segmentlength))
            {
                return 0;
            }

            Array.Clear(bytes, startIndex, _segmentlength);

            bytes[startIndex + 0] = _chnnnum;
            bytes[startIndex + 1] = _chnnstatus;
            MyBitConvert.Int32InBytes(_centerdistance, bytes, 2 + startIndex);
            MyBitConvert.Int32InBytes(_gainamplitude, bytes, 6 + startIndex);
            MyBitConvert.SingleInBytes(_delaytime, bytes, 10 + startIndex);
            MyBitConvert.SingleInBytes(_timezero, bytes, 14 + startIndex);

            return _segmentlength;
        }
        public byte ChnnNum
        {
            get
            {
                return _chnnnum;
            }
            set
            {
                _chnnnum = value;
            }
        }
        public byte ChnnStatus
        {
            get
            {
                return _chnnstatus;
            }
            set
            {
                _chnnstatus = value;
            }
        }
        public int CenterDistance
        {
            get
            {
                return _centerdistance;
            }
            set
            {
                _centerdistance = value;
            }
        }
        public int GainAmplitude
        {
            get
            {
                return _gainamplitude;
            }
            set
            {
                _gainamplitude = value;
            }
        }
        public float DelayTime
        {
            get
            {
                return _delaytime;
            }
            set
            {
                _delaytime = value;
            }
        }
        public float TimeZero
        {
            get
            {
                return _timezero;
            }
            set
            {
                _timezero = value;
            }
        }
        public float HoleDeep
        {
            get
            {
                return _holeDeep;
            }
            set
            {
                _holeDeep = value;
            }
        }
        public float HighFilter
        {
            get
            {
                return _highfilter;
            }
            set
            {
                _highfilter = value;
            }
        }
        public float LowFilter
        {
            get
            {
                return _lowfilter;
            }
            set
            {
                _lowfilter = value;
            }
        }
        /// <summary>
        /// A read-only view of the same field that DelayTime sets.
        /// </summary>
        public float PositiveDelay
        {
            get
            {
                return _delaytime;
            }
        }
    }
}
