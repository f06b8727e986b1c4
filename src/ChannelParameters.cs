/***********************************************
    通道参数管理
***********************************************/
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GarroRa
{
    /// <summary>
    /// Holds the settings of every channel and packs them into one buffer: a 5-byte header followed
    /// by one slot per channel.
    /// </summary>
    public class ChannelParameters
    {
        const int _segmentlength = 18;//单个通道参数占据的长度，方便操作多个通道参数
        /// <summary>
        /// 所有通道的参数信息
        /// </summary>
        List<ChannelPara> _chnnparalst;
        /// <summary>
        /// 通道数，1--0x7f
        /// </summary>
        byte _chnntotal = 5;
        /// <summary>
        /// 每个再分段的长度
        /// </summary>
        int _cbyte = _segmentlength;
        /// <summary>
        /// 构造
        /// </summary>
        public ChannelParameters()
        {
            _chnnparalst = null;
            _chnnparalst = new List<ChannelPara>();
        }
        public byte ChnnTotal
        {
            get
            {
                return _chnntotal;
            }
            set
            {
                // Setting the count discards every channel already in the list; GetBytes later
                // replaces the count with the list length.
                _chnntotal = value;
                _chnnparalst = null;
                _chnnparalst = new List<ChannelPara>();
            }
        }
        public int CByte
        {
            get
            {
                return _cbyte;
            }
            set
            {
                _cbyte = value;
            }
        }
        /// <summary>
        /// 通道参数信息
        /// </summary>
        public List<ChannelPara> ChnnParaLst
        {
            get
            {
                return _chnnparalst;
            }
            set
            {
                _chnnparalst = value;
            }
        }
        /// <summary>
        /// 获得所有字节
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public int GetBytes(ref byte[] bytes)
        {
            // The stored count is taken from the list length; Convert.ToByte throws
            // OverflowException for more than 255 channels.
            _chnntotal = Convert.ToByte(_chnnparalst.Count);
            // Byte 0 holds the count and bytes 1 to 4 the slot size; three channels of 18 bytes
            // need 5 + 3·18 = 59 bytes.
            int bytestemp = _cbyte * _chnntotal + 5;
            // A buffer that is too small is left unchanged and 0 is returned.
            if (Buffer.ByteLength(bytes)<bytestemp)
            {
                return 0;
            }
            // Clearing first keeps any slot bytes that a channel does not write at zero.
            Array.Clear(bytes, 0, bytestemp);
            bytes[0] = _chnntotal;
            MyBitConvert.Int32InBytes(_cbyte, bytes, 1);
            int indexstart = 0;
            int indexbytes;
            foreach (ChannelPara cpr in _chnnparalst)
            {
                // Channels are written in list order, the i-th one starting at 5 + i·_cbyte.
                indexbytes = 5 + indexstart * _cbyte;
                cpr.GetBytes(ref bytes, indexbytes);
                indexstart++;
            }
            return 5 + indexstart * _cbyte;
        }
        /// <summary>
        /// 清除
        /// </summary>
        public void Initialized()
        {
            // Empties the list, or creates it when it is null.
            if (_chnnparalst!=null)
            {
                _chnnparalst.Clear();
            }
            else
            {
                _chnnparalst = new List<ChannelPara>();
            }
        }
    }
}
