/*
 * Tests the first and last rows of the gray and jet tables that ColorMap builds, where each row
 * holds alpha followed by three colour values.
 */
using GarroRa;
using Xunit;

namespace GarroRa.Tests
{
    public class ColorMapTests
    {
        // 与 DrawImage.DrawGray 相同的参数：15 级，透明度 128，灰度 255..1
        private static readonly ColorMap Map = new ColorMap(15, 128, 255, 1);

        private static int[] Row(int[,] map, int i)
        {
            return new[] { map[i, 0], map[i, 1], map[i, 2], map[i, 3] };
        }

        [Fact]
        public void Gray_RowZeroLightest_LastRowMinimum()
        {
            int[,] gray = Map.Gray();
            Assert.Equal(15, gray.GetLength(0));
            // The first gray row is 238, not the upper bound of 255, while row 14 reaches the
            // lower bound of 1 exactly.
            Assert.Equal(new[] { 128, 238, 238, 238 }, Row(gray, 0));
            Assert.Equal(new[] { 128, 1, 1, 1 }, Row(gray, 14));
        }

        [Fact]
        public void Jet_RunsFromDarkBlueToDarkRed()
        {
            int[,] jet = new ColorMap(15, 255, 255, 0).Jet();
            Assert.Equal(15, jet.GetLength(0));
            // With alpha 255 the jet table runs from dark blue (0, 0, 128) to dark red (128, 0,
            // 0).
            Assert.Equal(new[] { 255, 0, 0, 128 }, Row(jet, 0));    // alpha, R, G, B
            Assert.Equal(new[] { 255, 128, 0, 0 }, Row(jet, 14));
        }
    }
}
