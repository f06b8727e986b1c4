/*
 * Checks static helpers of ShareElement and FileStatus: maximum search over short, float and
 * double arrays, the variants that take a start and length, Roman numeral conversion, the
 * integral-multiple check, folder emptying and the file-in-use probe. The file tests use random
 * names under the system temp folder and remove what they create.
 */
using System.IO;
using GarroRa;
using Xunit;

namespace GarroRa.Tests
{
    public class ShareElementTests
    {
        [Fact]
        public void GetMaxValue_GivesIndexOfMaximumWithinLength_OrMinusOneWithoutData()
        {
            short[] s = { 3, -7, 9, 2 };
            short smax = 0;
            // Returns the index of the maximum and writes its value through ref; len is capped at
            // the array length, so 100 scans all four values.
            Assert.Equal(2, ShareElement.GetMaxValue(s, 4, ref smax));
            Assert.Equal(9, smax);
            Assert.Equal(0, ShareElement.GetMaxValue(s, 2, ref smax));   // 只看前 len 个
            Assert.Equal(3, smax);
            Assert.Equal(2, ShareElement.GetMaxValue(s, 100, ref smax)); // len 超出数组长度
            // smax is preset so the calls with len 0 and a null array show that they leave it
            // unchanged.
            smax = 5;
            Assert.Equal(-1, ShareElement.GetMaxValue(s, 0, ref smax));
            Assert.Equal(-1, ShareElement.GetMaxValue((short[])null, 4, ref smax));
            Assert.Equal(5, smax);

            float fmax = 0;
            Assert.Equal(1, ShareElement.GetMaxValue(new float[] { 0.5f, 2.5f, 1f }, 3, ref fmax));
            Assert.Equal(2.5f, fmax);
            double dmax = 0;
            // With all values negative the result is the true largest, −1 at index 2, not zero.
            Assert.Equal(2, ShareElement.GetMaxValue(new double[] { -3, -2, -1 }, 3, ref dmax));
            Assert.Equal(-1, dmax);
        }

        [Fact]
        public void GetMaxValueFromStart_AndGetAbsMaxValue_TakeLenValuesFromStart()
        {
            short[] s = { 3, -7, 5, 9 };
            // This overload takes the length before the start and returns a value, not an index.
            // With true it compares magnitudes, so |−7| = 7 beats 3 and 5; with false, the plain
            // maximum of 3, −7 and 5 is 5.
            Assert.Equal(7, ShareElement.GetMaxValue(s, 3, 0, true));
            Assert.Equal(5, ShareElement.GetMaxValue(s, 3, 0, false));
            Assert.Equal(9, ShareElement.GetMaxValue(s, 2, 2, false));
            // The magnitude of short.MinValue, 32768, does not fit in a short, so the result is
            // capped at short.MaxValue.
            Assert.Equal(short.MaxValue, ShareElement.GetMaxValue(new short[] { short.MinValue }, 1, 0, true));
            // A length of zero returns 0.
            Assert.Equal(0, ShareElement.GetMaxValue(s, 0, 0, true));

            double[] d = { 1, -4.5, 2, -8 };
            Assert.Equal(4.5, ShareElement.GetAbsMaxValue(d, 3, 0));
            Assert.Equal(8, ShareElement.GetAbsMaxValue(d, 2, 2));
            // A length past the end stops at the array's end: from index 1, the values −4.5, 2 and
            // −8 give 8.
            Assert.Equal(8, ShareElement.GetAbsMaxValue(d, 10, 1));
            Assert.Equal(0, ShareElement.GetAbsMaxValue(d, 0, 0));
        }

        [Fact]
        public void RomanNumerals_ConvertBothWays_InvalidGivesZero()
        {
            string[] levels = { "I", "II", "III", "IV" };
            for (int i = 0; i < levels.Length; i++)
            {
                Assert.Equal(i + 1, ShareElement.RomanToDec(levels[i]));
                Assert.Equal(levels[i], ShareElement.DecToRoman(i + 1));
            }
            // Input is trimmed and read without regard to case; a non-standard form like IIII, a
            // foreign letter, an empty string or null each give 0.
            Assert.Equal(2, ShareElement.RomanToDec(" ii "));
            Assert.Equal(0, ShareElement.RomanToDec("IIII"));
            Assert.Equal(0, ShareElement.RomanToDec("IA"));
            Assert.Equal(0, ShareElement.RomanToDec(""));
            Assert.Equal(0, ShareElement.RomanToDec(null));
            Assert.Equal("", ShareElement.DecToRoman(0));   // 未选择类别（PileLevelIndex -1）
        }

        [Fact]
        public void IsIntegralMultiple_TrueOnlyForPositiveWholeMultiples()
        {
            Assert.True(ShareElement.IsIntegralMultiple(300, 100));
            Assert.True(ShareElement.IsIntegralMultiple(100, 100));
            // In double arithmetic 0.3 × 3 × 1000 comes out as 899.9999999999999, so the check
            // must allow a small rounding error.
            Assert.True(ShareElement.IsIntegralMultiple(0.3 * 3 * 1000, 900));
            Assert.False(ShareElement.IsIntegralMultiple(250, 100));
            Assert.False(ShareElement.IsIntegralMultiple(50, 100));
            // Zero as the value or as the divisor gives false, not an error or a trivial true.
            Assert.False(ShareElement.IsIntegralMultiple(0, 100));
            Assert.False(ShareElement.IsIntegralMultiple(100, 0));
        }

        [Fact]
        public void EmptyDirectory_EmptiesFolder_OrRemovesItWhenAsked()
        {
            string dir = Path.Combine(Path.GetTempPath(), "GarroRaTests_" + Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(dir, "Image"));
            File.WriteAllText(Path.Combine(dir, "a.bmp"), "x");
            File.WriteAllText(Path.Combine(dir, "Image", "b.bmp"), "x");

            // Without the flag the folder stays, and its files and subfolders go, Image/b.bmp
            // included; with true the folder itself is removed.
            ShareElement.EmptyDirectory(dir);
            Assert.True(Directory.Exists(dir));
            Assert.Empty(Directory.GetFileSystemEntries(dir));

            File.WriteAllText(Path.Combine(dir, "c.bmp"), "x");
            ShareElement.EmptyDirectory(dir, true);
            Assert.False(Directory.Exists(dir));

            ShareElement.EmptyDirectory(dir, true);   // 文件夹不存在时不处理
        }

        [Fact]
        public void FileIsOpen_OneInUse_ZeroFree_MinusOneAbsent()
        {
            string path = Path.Combine(Path.GetTempPath(), "GarroRaTests_" + Path.GetRandomFileName());
            // The codes are −1 for a missing file, 0 when the file is free, and 1 while another
            // stream holds it open with only read sharing.
            Assert.Equal(-1, FileStatus.FileIsOpen(path));
            File.WriteAllText(path, "x");
            try
            {
                Assert.Equal(0, FileStatus.FileIsOpen(path));
                using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    Assert.Equal(1, FileStatus.FileIsOpen(path));
                }
            }
            finally
            {
                // The file is deleted in finally, so a failed assertion still leaves no temporary
                // file.
                File.Delete(path);
            }
        }
    }
}
