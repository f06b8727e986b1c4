using Xunit;

namespace GarroRa.Tests
{
    // CReportContents.TrimLengthUnit: before a template's or header's parameter name is matched to a
    // report value (IsParaNameSimilar, FindValueIndex), its length unit is cut off.
    public class ReportContentsTests
    {
        [Theory]
        [InlineData("检测深度(m)", "检测深度")]
        [InlineData("孔(槽)深（m）", "孔(槽)深")]
        [InlineData("偏心距(mm)", "偏心距")]
        [InlineData("最大孔(槽)径（mm）", "最大孔(槽)径")]
        [InlineData("检测深度m", "检测深度")]
        [InlineData("偏心距mm", "偏心距")]
        [InlineData("垂直度%", "垂直度")]
        [InlineData("工程名称", "工程名称")]
        public void LengthUnitIsCutFromParameterName(string name, string trimmed)
        {
            Assert.Equal(trimmed, CReportContents.TrimLengthUnit(name));
        }

        [Fact]
        public void HeaderItemNameLosesBracketsEvenWhenTheCloseComesFirst()
        {
            // the name a header item is saved under in the custom report XML
            Assert.Equal("孔径mm", PrintContentInfo.CheckNodeName("孔径)mm("));
        }

    }
}
