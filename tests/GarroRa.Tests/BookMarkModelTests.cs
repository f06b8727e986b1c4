/*
 * Tests of BookMarkItem and BookMarksCollection. They check what an item derives from its bookmark
 * name and cell flag, that a collection comes back whole from a saved XML document, how
 * UpdateBlockInfoList groups the reloaded items into report blocks, and the order Sort gives. The
 * Item helper sets the label and the page, table, row and column place on each item.
 */
using System.Linq;
using System.Xml;
using GarroRa.Model.Report.BookMark;
using Xunit;

namespace GarroRa.Tests
{
    // The bookmark model that the report-template jobs rest on: CQueryBookMarkFromDot names each
    // template bookmark into a BookMarkItem, CDotTemplateInfoPage saves the collection to the
    // custom report's XML, and ExportCustomReport reads it back and groups it into blocks.
    public class BookMarkModelTests
    {
        // (the plain, _R, _DM and line names are read from a template in ReportTemplateTests)
        [Theory]
        [InlineData("IXREMEX_T_HoleNo_D", true, "HoleNo", BookMarkItem.eValueLocation.DownCellOfLabelCell)]
        // a table bookmark outside a cell, a line bookmark inside a cell and a foreign bookmark are not read
        [InlineData("IXREMEX_T_HoleNo", false, "", BookMarkItem.eValueLocation.RightOfLabel)]
        [InlineData("IXREMEX_P_ProjectName", true, "", BookMarkItem.eValueLocation.RightOfLabel)]
        [InlineData("_GoBack", false, "", BookMarkItem.eValueLocation.RightOfLabel)]
        public void BookmarkNameGivesParameterAndValuePlace(string name, bool inCell, string inner,
            BookMarkItem.eValueLocation location)
        {
            // The item gets its inner name and value place from the name and the cell flag alone;
            // for example, "IXREMEX_T_HoleNo_D" inside a cell gives "HoleNo" and
            // DownCellOfLabelCell, while every row here gives Normal_Text.
            BookMarkItem item = new BookMarkItem(name, inCell);

            Assert.Equal(name, item.BookMark);
            Assert.Equal(inner, item.InnerParaName);
            Assert.Equal(location, item.ValueLocation);
            Assert.Equal(BookMarkItem.eValueType.Normal_Text, item.ValueType);
        }

        [Fact]
        public void SavedTemplateBookmarksReadBackIntoReportBlocks()
        {
            BookMarksCollection saved = new BookMarksCollection();
            // The items cover pages 1 to 3; the two _DM items share table 1, row 2, in columns 0
            // and 1.
            saved.Add(Item("IXREMEX_P_ProjectName", false, "工程名称", 1, -1, -1, -1));
            saved.Add(Item("IXREMEX_T_HoleNo", true, "孔(槽)号", 1, 0, 1, 0));
            saved.Add(Item("IXREMEX_T_No_DM", true, "序号", 2, 1, 2, 0));
            saved.Add(Item("IXREMEX_T_MaxDepth_DM", true, "实测孔(槽)深(m)", 2, 1, 2, 1));
            BookMarkItem graph = Item("IXREMEX_P_Graph", false, "", 3, -1, -1, -1);
            // ValueType is set by hand, so the collection has a graph item that must survive the
            // reload and show up in HasCurveGraph and in a graph block.
            graph.ValueType = BookMarkItem.eValueType.Normal_Graph;
            saved.Add(graph);

            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("CustomReport");
            doc.AppendChild(root);
            saved.SaveToXml(doc, root);
            // Parsing the saved text again means LoadFromXml only sees what SaveToXml actually
            // wrote, not the nodes still held in memory.
            XmlDocument reread = new XmlDocument();
            reread.LoadXml(doc.OuterXml);

            BookMarksCollection loaded = new BookMarksCollection();
            loaded.LoadFromXml(reread.DocumentElement);
            loaded.UpdateBlockInfoList();

            Assert.Equal(5, loaded.Count);
            Assert.True(loaded.HasCurveGraph);
            BookMarkItem maxDepth = loaded.First(i => i.BookMark == "IXREMEX_T_MaxDepth_DM");
            // Item never sets the inner name, value place or value type, so "MaxDepth",
            // DownCellOfLabelCell and MultiHole_Text all come from the name
            // "IXREMEX_T_MaxDepth_DM".
            Assert.Equal("MaxDepth", maxDepth.InnerParaName);
            Assert.Equal("实测孔(槽)深(m)", maxDepth.ParaName);
            Assert.Equal(new[] { 1, 2, 1 }, new[] { maxDepth.TableIndex, maxDepth.RowIndex, maxDepth.ColIndex });
            Assert.Equal(BookMarkItem.eValueLocation.DownCellOfLabelCell, maxDepth.ValueLocation);
            Assert.Equal(BookMarkItem.eValueType.MultiHole_Text, maxDepth.ValueType);

            // page 1 text, table 0, table 1 (the multi-hole rows, filled from the row under the labels), page 3 graph
            CReportBlockInfoCollection blocks = loaded.BlockInfoList;
            // ProjectName and HoleNo are both on page 1, yet they land in different blocks because
            // HoleNo sits in table 0.
            Assert.Equal(4, blocks.Count);
            Assert.True(blocks[0].HasBasicItem && !blocks[0].IsTable);
            Assert.True(blocks[1].HasBasicItem && blocks[1].IsTable && 0 == blocks[1].PageTableIndex);
            Assert.True(blocks[2].HasMultiFileColumn);
            Assert.Equal(2, blocks[2].Children.Count);
            // The value row is 3, one below the labels' row 2, which matches DownCellOfLabelCell.
            Assert.Equal(3, blocks[2].MultiFileValueRow);
            Assert.True(blocks[3].HasGraphItem);
        }

        [Fact]
        public void Sort_BookmarksWithoutPageKeepTableOrderAfterPagedOnes()
        {
            BookMarksCollection items = new BookMarksCollection();
            items.Add(Item("IXREMEX_T_HoleNo", true, "孔(槽)号", -1, 0, 1, 0));
            items.Add(Item("IXREMEX_T_No_DM", true, "序号", -1, 1, 2, 0));
            items.Add(Item("IXREMEX_P_ProjectName", false, "工程名称", 1, -1, -1, -1));
            // ProjectName is added last but comes first because it has a page; the two items on
            // page -1 keep table 0 ahead of table 1.
            items.Sort();

            Assert.Equal(new[] { "IXREMEX_P_ProjectName", "IXREMEX_T_HoleNo", "IXREMEX_T_No_DM" },
                items.Select(i => i.BookMark).ToArray());
        }

        /// <summary>
        /// In these tests, -1 stands for no page, table, row or column.
        /// </summary>
        private static BookMarkItem Item(
string name, bool inCell, string paraName, int page, int table, int row, int col)
        {
            return new BookMarkItem(name, inCell)
            {
                ParaName = paraName,
                PageNum = page,
                TableIndex = table,
                RowIndex = row,
                ColIndex = col,
            };
        }
    }
}
