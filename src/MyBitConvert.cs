/*
 * Writes numeric values into a caller's byte array at a given offset using BitConverter's machine
 * byte order, and copies text into a fixed-size field without splitting characters.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using GarroRa;

namespace GarroRa
{
    public static class MyBitConvert
    {
        /// <summary>
        /// Int32写入字节数组
        /// </summary>
        public static int Int32InBytes(Int32 value, Byte[] bytes, int startIndex)
        {
            // A buffer too short for the four bytes leaves the array untouched and returns 0;
            // otherwise it returns the byte count written, so callers can advance their offset by
            // the result.
            if (Buffer.ByteLength(bytes) < startIndex + sizeof(Int32))
                return 0;

            int len = sizeof(Int32);

            BitConverter.GetBytes(value).CopyTo(bytes, startIndex);

            return len;

        }
        /// <summary>
        /// Single写入字节数组
        /// </summary>
        public static int SingleInBytes(Single value, Byte[] bytes, int startIndex)
        {
            if (Buffer.ByteLength(bytes) < startIndex + sizeof(Single))
                return 0;

            int len = sizeof(Single);

            BitConverter.GetBytes(value).CopyTo(bytes, startIndex);

            return len;
        }

        public static int DoubleInBytes(Double value, Byte[] bytes, int startIndex)
        {
            if (Buffer.ByteLength(bytes) < startIndex + sizeof(Double))
                return 0;

            int len = sizeof(Double);

            BitConverter.GetBytes(value).CopyTo(bytes, startIndex);

            return len;
        }

        public static int LongInBytes(Int64 value, Byte[] bytes, int startIndex)
        {
            if (Buffer.ByteLength(bytes) < startIndex + sizeof(Int64))
                return 0;

            int len = sizeof(Int64);

            BitConverter.GetBytes(value).CopyTo(bytes, startIndex);

            return len;
        }

        /// <summary>
        /// 无符号Int16写入字节数组
        /// </summary>
        public static int UInt16InBytes(UInt16 value, Byte[] bytes, int startIndex)
        {
            if (Buffer.ByteLength(bytes) < startIndex + sizeof(UInt16))
                return 0;

            int len = sizeof(UInt16);

            BitConverter.GetBytes(value).CopyTo(bytes, startIndex);

            return len;
        }

        /// <summary>
        /// 文本写入定长字段：只写入编码后不超过size字节的完整字符
        /// </summary>
        public static void StringInBytes(String value, Encoding encoding, Byte[] bytes, int startIndex, int size)
        {
            // Shrinks the character count one at a time until the encoded prefix fits in size
            // bytes. For example, "ab中" in UTF-8 with size 4 needs 5 bytes, so n drops to 2 and
            // only "ab" is written.
            int n = value.Length;
            while (n > 0 && encoding.GetByteCount(value.Substring(0, n)) > size)
                n--;
            // A prefix ending on a high surrogate would split a surrogate pair, so that character
            // is dropped too.
            if (n > 0 && char.IsHighSurrogate(value[n - 1]))
                n--;
            // Bytes of the field past the written text are not cleared and keep their earlier
            // contents.
            encoding.GetBytes(value, 0, n, bytes, startIndex);
        }
    }
}
