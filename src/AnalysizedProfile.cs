/*
 * Holds one profile's channel number and stores it in a 46-byte record, of which only the first
 * byte is read or written. 255 is the value when no channel is given or the record is rejected.
 */
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Windows.Media.Media3D;

namespace GarroRa
{
    public class AnalysizedProfile
    {
        private byte _chnnnum = 255;

        public AnalysizedProfile()
        {
            _chnnnum = 255;
        }

        public AnalysizedProfile(byte chnnnum)
        {
            _chnnnum = chnnnum;
        }

        /// <summary>
        /// An array under 46 bytes, or isTestResult true, leaves the channel at 255.
        /// </summary>
        public AnalysizedProfile(byte[] bytes, bool isTestResult)
        {
            int _minbytelength = 46;
            if (bytes.Length < _minbytelength)
            {
                return;
            }
            if (isTestResult)
            {
                return;
            }
            _chnnnum = bytes[0];
        }

        public void Initialized(byte[] bytes)
        {
            int _minbytelength = 46;
            if (bytes.Length < _minbytelength)
            {
                return;
            }            
            _chnnnum = bytes[0];
        }

        public void Clear(bool IsDestory = false)
        {
            
        }

        public int GetTotalBytes()
        {
            int _length = 46;//此过程规定每个文件流共需要(46)byte【此为侧壁数据主文件含更新版】

            return _length;
        }

        /// <summary>
        /// Needs startIndex plus 46 bytes and returns 0 otherwise. Only the first byte is written,
        /// so the other 45 keep whatever the caller's array held.
        /// </summary>
        public int GetBytes(ref byte[] bytes, int startIndex)
        {
            int _totalbytes = GetTotalBytes();
            if (bytes.Length < _totalbytes + startIndex)
            {
                return 0;
            }
            bytes[startIndex] = _chnnnum;

            return _totalbytes;
        }

        /// <summary>
        /// Writes the number as decimal text with no separator; for example, 255 is written as
        /// "255".
        /// </summary>
        public void Save(StreamWriter sw)
        {
            sw.Write((int)_chnnnum);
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
    }
}
