/*
 * Keeps a project's descriptive record (project name, hole number, detecting and constructing
 * units, inspector, detection date and time) and converts it to and from a fixed 418-byte block.
 * The five text fields take 80 bytes each at offsets 0 to 399 in GB2312. The date takes 10 bytes
 * at 400 and the time 8 bytes at 410, both as UTF-8. Initialized reads this layout and GetBytes
 * writes it, so the two must keep the same offsets.
 */
using System;
using System.Text;

namespace GarroRa
{
    /// <summary>
    /// 工程基本信息
    /// </summary>
    public class ProjectInfoParameter
    {
        private string _proname = "";//工程名称
        private string _holenum = "";//工程孔号
        private string _detectUnit = "";//检测单位
        private string _constructUnit = "";//施工单位
        private string _detectPerson = "";//检测人员
        /// <summary>
        /// These defaults stay until Initialized reads a buffer; the 10- and 8-character forms
        /// match the byte widths reserved for date and time.
        /// </summary>
        private string _detectdate = "2015-07-07";//检测日期
        private string _detecttime = "09:25:30";//检测时间

        public ProjectInfoParameter()
        {
        }

        /// <summary>
        /// 初始化参数
        /// </summary>
        /// <param name="_bytes"></param>
        public void Initialized(byte[] _bytes)
        {
            // A buffer shorter than 418 bytes is ignored, and every field keeps its previous
            // value; a null buffer throws from Buffer.ByteLength.
            if (Buffer.ByteLength(_bytes) < 418)
            {
                return;
            }
            // Text fields are padded with spaces when written, so only trailing spaces are
            // trimmed; leading and embedded spaces stay.
            _proname = Encoding.GetEncoding("gb2312").GetString(_bytes, 0, 80).TrimEnd(new char[] { ' ' });
            _holenum = Encoding.GetEncoding("gb2312").GetString(_bytes, 80, 80).TrimEnd(new char[] { ' ' });
            _detectUnit = Encoding.GetEncoding("gb2312").GetString(_bytes, 160, 80).TrimEnd(new char[] { ' ' });
            _constructUnit = Encoding.GetEncoding("gb2312").GetString(_bytes, 240, 80).TrimEnd(new char[] { ' ' });
            _detectPerson = Encoding.GetEncoding("gb2312").GetString(_bytes, 320, 80).TrimEnd(new char[] { ' ' });
            // Date and time are decoded as UTF-8 from exactly 10 and 8 bytes and lose trailing NUL
            // characters rather than spaces.
            _detectdate = Encoding.UTF8.GetString(_bytes, 400, 10).TrimEnd(new char[] { '\0' });
            _detecttime = Encoding.UTF8.GetString(_bytes, 410, 8).TrimEnd(new char[] { '\0' });
        }

        /// <summary>
        /// Fills the caller's array in place from index 0 and returns 418, or returns 0 without
        /// writing when the array holds fewer than 418 bytes; ref does not replace the array.
        /// </summary>
        public int GetBytes(ref byte[] bytes)
        {
            if (Buffer.ByteLength(bytes) < 418)
            {
                return 0;
            }
            // memset is given byte 32, the space character, over all 418 bytes first, so any field
            // shorter than its width is left space-padded for Initialized to trim.
            ArrayInitalize.memset(bytes, 32, 418);
            // Null fields are skipped and stay as padding; each text field is passed its 80-byte
            // width so StringInBytes knows its slot.
            if (_proname != null)
            {
                MyBitConvert.StringInBytes(_proname, Encoding.GetEncoding("gb2312"), bytes, 0, 80);
            }
            if (_holenum != null)
            {
                MyBitConvert.StringInBytes(_holenum, Encoding.GetEncoding("gb2312"), bytes, 80, 80);
            }
            if (_detectUnit != null)
            {
                MyBitConvert.StringInBytes(_detectUnit, Encoding.GetEncoding("gb2312"), bytes, 160, 80);
            }
            if (_constructUnit != null)
            {
                MyBitConvert.StringInBytes(_constructUnit, Encoding.GetEncoding("gb2312"), bytes, 240, 80);
            }
            if (_detectPerson != null)
            {
                MyBitConvert.StringInBytes(_detectPerson, Encoding.GetEncoding("gb2312"), bytes, 320, 80);
            }
            if (_detectdate != null)
            {
                // Date and time are encoded at their full string length with no width limit. A
                // date longer than 10 bytes runs into offset 410 and is then partly overwritten by
                // the time. A time whose bytes pass offset 418 in a 418-byte array makes GetBytes
                // throw.
                Encoding.UTF8.GetBytes(_detectdate, 0, _detectdate.Length, bytes, 400);
            }
            if (_detecttime != null)
            {
                Encoding.UTF8.GetBytes(_detecttime, 0, _detecttime.Length, bytes, 410);
            }
            return 418;
        }

        #region Property

        public string ProName
        {
            get
            {
                return _proname;
            }
            set
            {
                _proname = value;
            }
        }

        public string Holenum
        {
            get
            {
                return _holenum;
            }
            set
            {
                _holenum = value;
            }
        }

        public string DetectUnit
        {
            get
            {
                return _detectUnit;
            }
            set
            {
                _detectUnit = value;
            }
        }

        public string ConstructUnit
        {
            get
            {
                return _constructUnit;
            }
            set
            {
                _constructUnit = value;
            }
        }

        public string DetectPerson
        {
            get
            {
                return _detectPerson;
            }
            set
            {
                _detectPerson = value;
            }
        }

        public string DetectDate
        {
            get
            {
                return _detectdate;
            }
            set
            {
                _detectdate = value;
            }
        }

        public string DetectTime
        {
            get
            {
                return _detecttime;
            }
            set
            {
                _detecttime = value;
            }
        }
        #endregion
    }
}
